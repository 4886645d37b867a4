/*
 * Holds one button of a touch page: Read takes its caption, icon, list target, plugin slots,
 * operation and URL settings from attributes, and Write emits them as a "btn" element with nested
 * cmd elements. The caller passes its page mode and the button's running position into Write.
 */
using System.Xml;

namespace Quadconverter.Datatypes
{
	public class MyTouchButton
	{
		string val;

		long functionID;
		long floorID;
		long roomID;
		long plugin1ID;
		long plugin1Pos;
		long plugin2ID;
		long plugin2Pos;
		long plugin3ID;
		long plugin3Pos;
		long op;
		long co;

		ulong userGroups;

		int list;
		int urlMode;

		bool close;
		bool sb;

		public MyTouchButton ()
		{
		}

		internal string ID { get; private set; }

		internal string Caption { get; private set; }

		internal string Icon { get; private set; }

		internal string Url0 { get; set; }

		internal string Url1 { get; set; }

		internal string Url2 { get; set; }

		internal string Url3 { get; set; }

		internal string Url4 { get; set; }

		internal string Url5 { get; set; }

		internal long CO{ get { return co; } }

		internal int UrlMode { get { return urlMode; } }

		internal void Read (XmlReader xml)
		{
			if (xml.HasAttributes) {
				ID = xml.GetAttribute ("id");
				Caption = xml.GetAttribute ("caption");
				Icon = xml.GetAttribute ("img");
				// Missing or non-numeric values parse to zero, which Write treats as no list,
				// plugin, operation or URL command.
				int.TryParse (xml.GetAttribute ("list"), out list);
				ulong.TryParse (xml.GetAttribute ("usergrps"), out userGroups);
				long.TryParse (xml.GetAttribute ("function"), out functionID);
				long.TryParse (xml.GetAttribute ("room"), out roomID);
				long.TryParse (xml.GetAttribute ("floor"), out floorID);
				long.TryParse (xml.GetAttribute ("plugin1"), out plugin1ID);
				long.TryParse (xml.GetAttribute ("pos1"), out plugin1Pos);
				long.TryParse (xml.GetAttribute ("plugin2"), out plugin2ID);
				long.TryParse (xml.GetAttribute ("pos2"), out plugin2Pos);
				long.TryParse (xml.GetAttribute ("plugin3"), out plugin3ID);
				long.TryParse (xml.GetAttribute ("pos3"), out plugin3Pos);
				long.TryParse (xml.GetAttribute ("op"), out op);
				long.TryParse (xml.GetAttribute ("co"), out co);
				val = xml.GetAttribute ("val");
				// A missing "close" leaves the button open.
				close = xml.GetAttribute ("close")?.ToLower () == "true";

				int.TryParse (xml.GetAttribute ("urlmode"), out urlMode);
				Url0 = xml.GetAttribute ("url0");
				Url1 = xml.GetAttribute ("url1");
				Url2 = xml.GetAttribute ("url2");
				Url3 = xml.GetAttribute ("url3");
				Url4 = xml.GetAttribute ("url4");
				Url5 = xml.GetAttribute ("url5");

				// sb is true only for a value bool.TryParse accepts as true; "1" or a missing
				// attribute leave it false.
				bool.TryParse (xml.GetAttribute ("sb"), out sb);
			}
		}

		internal void Write (XmlTextWriter xml, int mode, int position)
		{			
			xml.WriteStartElement ("btn");
			// Mode 0 writes every button at position 0; any other mode writes the position the
			// caller passes in.
			xml.WriteAttributeString ("pos", mode == 0 ? "0" : position.ToString ());
			xml.WriteAttributeString ("ico_up", Icon);
			// Derives the pressed icon by dropping every ".xaml" in Icon and appending
			// "_down.xaml", e.g. "lamp.xaml" gives "lamp_down.xaml"; Icon must not be null here,
			// since Replace is called on it.
			xml.WriteAttributeString ("ico_down", Icon.Replace (".xaml", "") + "_down.xaml");
			xml.WriteAttributeString ("text", Caption);
			xml.WriteAttributeString ("close", close ? "1" : "0");
			// List codes are renumbered as in Menu.Write (1 stays 1, 2 becomes 3, 3 becomes 4, 4
			// becomes 7) but without a hierarchic attribute; a code of 5 or more gives a cmd
			// element with no attributes.
			if (list > 0) {
				xml.WriteStartElement ("cmd");
				if (list == 1) {
					xml.WriteAttributeString ("type", list.ToString ());
				}
				if (list == 2) { // ein Raum
					xml.WriteAttributeString ("type", (list + 1).ToString ());
					xml.WriteAttributeString ("room", roomID.ToString ());
				}
				if (list == 3) { // eine Funktion
					xml.WriteAttributeString ("type", (list + 1).ToString ());
					xml.WriteAttributeString ("device_group", functionID.ToString ());
				}
				if (list == 4) { // eine Ebene
					xml.WriteAttributeString ("type", (list + 3).ToString ());
					xml.WriteAttributeString ("floor", floorID.ToString ());
				}

				xml.WriteEndElement ();
			}
			// Each plugin slot with a positive ID adds a separate type 2 command with its
			// position.
			if (plugin1ID > 0) {				
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "2");
				xml.WriteAttributeString ("plugin_id", plugin1ID.ToString ());
				xml.WriteAttributeString ("pos", plugin1Pos.ToString ());
				xml.WriteEndElement ();
			}
			if (plugin2ID > 0) {				
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "2");
				xml.WriteAttributeString ("plugin_id", plugin2ID.ToString ());
				xml.WriteAttributeString ("pos", plugin2Pos.ToString ());
				xml.WriteEndElement ();
			}
			if (plugin3ID > 0) {				
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "2");
				xml.WriteAttributeString ("plugin_id", plugin3ID.ToString ());
				xml.WriteAttributeString ("pos", plugin3Pos.ToString ());
				xml.WriteEndElement ();
			}

			// An op of 1 writes "set" and any larger op "toggle", against the CO tag with the val
			// string as read.
			if (op > 0) {
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "5");
				xml.WriteAttributeString ("tag", CO.ToString ());
				xml.WriteAttributeString ("op", op == 1 ? "set" : "toggle");
				xml.WriteAttributeString ("value", val);
				xml.WriteEndElement ();
			}

			// URL mode 1 writes only url0, any other positive mode url1 to url5; the button ID
			// goes out as the key.
			if (UrlMode > 0) {
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "6");
				xml.WriteAttributeString ("urlmode", UrlMode.ToString ());
				xml.WriteAttributeString ("key", ID);
				xml.WriteAttributeString ("sb", sb ? "1" : "0");

				if (UrlMode == 1) {
					xml.WriteAttributeString ("url0", Url0);
				} else {
					xml.WriteAttributeString ("url1", Url1);
					xml.WriteAttributeString ("url2", Url2);
					xml.WriteAttributeString ("url3", Url3);
					xml.WriteAttributeString ("url4", Url4);
					xml.WriteAttributeString ("url5", Url5);
				}

				xml.WriteEndElement ();
			}
			// Closes btn, so every cmd above nests inside it.
			xml.WriteEndElement ();
		}
	}
}
