/*
 * Reads one menu item from an XML element's attributes and writes it back as an "mnu_item" element
 * in another format. Write emits texts, icon, group and visibility first, then optional children
 * in fixed order: a state element, a list command, up to three plugin commands, an operation
 * command and a URL command, each only when its driving value is positive. The private fields are
 * used only by Read and Write, so Read must run first for them to carry anything but defaults.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Quadconverter.Datatypes
{
	public class Menu
	{
		string line1;
		string line2;
		string val;
		string appURL_iPhone;
		string downloadURL_iPhone;
		string appURL_iPad;
		string downloadURL_iPad;
		string appURL_Android;
		string downloadURL_Android;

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
		long coState;
		long coStateColor;

		ulong userGroups;

		int list;
		int urlMode;

		int state_type;
		int color_on;
		int color_off;
		int value_red;
		int value_green;
		int value_blue;
		int value_yellow;
		int value_white;
		int value_orange;
		int counter_type;

		bool hierarchic;
		bool sb;
		bool visibleInAndroid;
		bool visibleInIPhone;
		bool visibleInQC;

		/// <summary>
		/// Read overwrites these defaults whenever the element has attributes; without attributes
		/// the item stays visible only in QC.
		/// </summary>
		public Menu ()
		{
			visibleInAndroid = false;
			visibleInIPhone = false;
			visibleInQC = true;
		}

		/// <summary>
		/// Chains to the public constructor so the visibility defaults also apply to items built
		/// directly from an ID, caption and icon.
		/// </summary>
		Menu (string id, string caption, string icon) : this ()
		{
			ID = id;
			line1 = caption;
			Icon = icon;
		}

		/// <summary>
		/// ID stays the string as read, with no parsing, unlike the numeric IDs below.
		/// </summary>
		internal string ID { get; private set; }

		internal string Caption { get { return line1; } }

		internal string Icon { get; private set; }

		internal ulong UserGroups { get { return userGroups; } }

		internal Function Function { get; set; }

		internal Floor Floor { get; set; }

		internal Room Room { get; set; }

		internal string Url0 { get; set; }

		internal string Url1 { get; set; }

		internal string Url2 { get; set; }

		internal string Url3 { get; set; }

		internal string Url4 { get; set; }

		internal string Url5 { get; set; }

		internal long FunctionID { get { return functionID; } }

		internal long FloorID { get { return floorID; } }

		internal long RoomID { get { return roomID; } }

		internal long CO { get { return co; } }

		internal long COState { get { return coState; } }

		internal long COStateColor { get { return coStateColor; } }

		internal int List { get { return list; } }

		internal int UrlMode { get { return urlMode; } }

		internal void Read (XmlReader xml)
		{
			if (xml.HasAttributes) {
				ID = xml.GetAttribute ("id");
				line1 = xml.GetAttribute ("line1");
				line2 = xml.GetAttribute ("line2");
				Icon = xml.GetAttribute ("img");
				// Numeric attributes that are missing or not numbers parse to zero, which Write
				// treats as absent for list, plugins, op, urlmode and state.
				int.TryParse (xml.GetAttribute ("list"), out list);
				ulong.TryParse (xml.GetAttribute ("usergrps"), out userGroups);
				long.TryParse (xml.GetAttribute ("function"), out functionID);
				long.TryParse (xml.GetAttribute ("room"), out roomID);
				long.TryParse (xml.GetAttribute ("floor"), out floorID);

				string att;

				// A missing "hierarchic" counts as true; a present one is true only when it reads
				// "true" in any case.
				att = xml.GetAttribute ("hierarchic");
				hierarchic = att == null || att.ToLower () == "true";

				long.TryParse (xml.GetAttribute ("plugin1"), out plugin1ID);
				long.TryParse (xml.GetAttribute ("pos1"), out plugin1Pos);
				long.TryParse (xml.GetAttribute ("plugin2"), out plugin2ID);
				long.TryParse (xml.GetAttribute ("pos2"), out plugin2Pos);
				long.TryParse (xml.GetAttribute ("plugin3"), out plugin3ID);
				long.TryParse (xml.GetAttribute ("pos3"), out plugin3Pos);
				long.TryParse (xml.GetAttribute ("op"), out op);
				long.TryParse (xml.GetAttribute ("co"), out co);

				// Same rule as hierarchic for QC and iPhone; a missing "gac" takes the iPhone
				// result instead, so an element with neither "gipc" nor "gac" is visible on both.
				att = xml.GetAttribute ("qc");
				visibleInQC = att == null || att.ToLower () == "true";

				att = xml.GetAttribute ("gipc");
				visibleInIPhone = att == null || att.ToLower () == "true";

				att = xml.GetAttribute ("gac");
				visibleInAndroid = att == null ? visibleInIPhone : att.ToLower () == "true";

				val = xml.GetAttribute ("val");
				int.TryParse (xml.GetAttribute ("urlmode"), out urlMode);

				Url0 = xml.GetAttribute ("url0");
				Url1 = xml.GetAttribute ("url1");
				Url2 = xml.GetAttribute ("url2");
				Url3 = xml.GetAttribute ("url3");
				Url4 = xml.GetAttribute ("url4");
				Url5 = xml.GetAttribute ("url5");

				// bool.TryParse leaves sb false for a missing value or anything it does not accept
				// as a boolean, such as "1".
				bool.TryParse (xml.GetAttribute ("sb"), out sb);

				appURL_iPhone = xml.GetAttribute ("app_url_iphone");
				downloadURL_iPhone = xml.GetAttribute ("app_download_iphone");
				appURL_iPad = xml.GetAttribute ("app_url_ipad");
				downloadURL_iPad = xml.GetAttribute ("app_download_ipad");
				appURL_Android = xml.GetAttribute ("app_url_android");
				downloadURL_Android = xml.GetAttribute ("app_download_android");

				int.TryParse (xml.GetAttribute ("state"), out state_type);
				long.TryParse (xml.GetAttribute ("co_state"), out coState);
				long.TryParse (xml.GetAttribute ("co_state_color"), out coStateColor);
				int.TryParse (xml.GetAttribute ("color_on"), out color_on);
				int.TryParse (xml.GetAttribute ("color_off"), out color_off);
				int.TryParse (xml.GetAttribute ("value_led_red"), out value_red);
				int.TryParse (xml.GetAttribute ("value_led_green"), out value_green);
				int.TryParse (xml.GetAttribute ("value_led_blue"), out value_blue);
				int.TryParse (xml.GetAttribute ("value_led_yellow"), out value_yellow);
				int.TryParse (xml.GetAttribute ("value_led_white"), out value_white);
				int.TryParse (xml.GetAttribute ("value_led_orange"), out value_orange);
				int.TryParse (xml.GetAttribute ("counter_type"), out counter_type);
			}
		}

		internal void Write (XmlTextWriter xml)
		{
			xml.WriteStartElement ("mnu_item");

			// Caption and txt1 both come from line1; line2 reaches the output only here.
			xml.WriteAttributeString ("txt1", line1);
			xml.WriteAttributeString ("txt2", line2);
			xml.WriteAttributeString ("ico", Icon);
			xml.WriteAttributeString ("group", UserGroups.ToString ());

			xml.WriteAttributeString ("visibleinqc", visibleInQC ? "1" : "0");
			xml.WriteAttributeString ("visibleiniphone", visibleInIPhone ? "1" : "0");
			xml.WriteAttributeString ("visibleinandroid", visibleInAndroid ? "1" : "0");

			// state_type selects which values follow type and tag: 1 writes on/off colours, 2 the
			// six LED values, 3 the counter type, 5 the colour tag plus LED values; any other
			// positive type, such as 4, writes only type and tag.
			if (state_type > 0) {
				xml.WriteStartElement ("state");
				xml.WriteAttributeString ("type", state_type.ToString ());
				// The tag is COState, read from "co_state", not the CO used by the operation
				// command below.
				xml.WriteAttributeString ("tag", COState.ToString ());
				switch (state_type) {
				case 1:
					xml.WriteAttributeString ("color_on", color_on.ToString ());
					xml.WriteAttributeString ("color_off", color_off.ToString ());
					break;
				case 2:
					xml.WriteAttributeString ("value_red", value_red.ToString ());
					xml.WriteAttributeString ("value_green", value_green.ToString ());
					xml.WriteAttributeString ("value_blue", value_blue.ToString ());
					xml.WriteAttributeString ("value_yellow", value_yellow.ToString ());
					xml.WriteAttributeString ("value_white", value_white.ToString ());
					xml.WriteAttributeString ("value_orange", value_orange.ToString ());
					break;
				case 3:
					xml.WriteAttributeString ("counter_type", counter_type.ToString ());
					break;
				case 5:
					xml.WriteAttributeString ("color_tag", COStateColor.ToString ());
					xml.WriteAttributeString ("value_red", value_red.ToString ());
					xml.WriteAttributeString ("value_green", value_green.ToString ());
					xml.WriteAttributeString ("value_blue", value_blue.ToString ());
					xml.WriteAttributeString ("value_yellow", value_yellow.ToString ());
					xml.WriteAttributeString ("value_white", value_white.ToString ());
					xml.WriteAttributeString ("value_orange", value_orange.ToString ());
					break;
				}
				xml.WriteEndElement ();
			}

			// The list code is renumbered for the output type: 1 stays 1, 2 becomes 3, 3 becomes
			// 4, 4 becomes 7 and 5 becomes 8; a list of 6 or more writes a cmd element with no
			// attributes.
			if (List > 0) {
				xml.WriteStartElement ("cmd");
				if (List == 1) {
					xml.WriteAttributeString ("type", List.ToString ());
					// bool.ToString writes "True" or "False" here, not the "1"/"0" used for the
					// other flags.
					xml.WriteAttributeString ("hierarchic", hierarchic.ToString ());
				}
				if (List == 2) { // ein Raum
					xml.WriteAttributeString ("type", (List + 1).ToString ());
					xml.WriteAttributeString ("room", RoomID.ToString ());
				}
				if (List == 3) { // eine Funktion
					xml.WriteAttributeString ("type", (List + 1).ToString ());
					xml.WriteAttributeString ("device_group", FunctionID.ToString ());
				}
				if (List == 4) {
					// Floor lists carry the hierarchic flag like list 1, while room and function
					// lists do not.
					xml.WriteAttributeString ("type", (List + 3).ToString ());
					xml.WriteAttributeString ("floor", FloorID.ToString ());
					xml.WriteAttributeString ("hierarchic", hierarchic.ToString ());
				}
				if (List == 5) {
					xml.WriteAttributeString ("type", (List + 3).ToString ());
					xml.WriteAttributeString ("app_url_iphone", appURL_iPhone);
					xml.WriteAttributeString ("app_download_iphone", downloadURL_iPhone);
					xml.WriteAttributeString ("app_url_ipad", appURL_iPad);
					xml.WriteAttributeString ("app_download_ipad", downloadURL_iPad);
					xml.WriteAttributeString ("app_url_android", appURL_Android);
					xml.WriteAttributeString ("app_download_android", downloadURL_Android);
				}
				xml.WriteEndElement ();
			}

			// Each plugin slot with a positive ID becomes its own type 2 command carrying its
			// position, so one item can emit up to three of them.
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

			// An op of 1 writes "set" and any larger op writes "toggle", both against the CO tag
			// with the val string as read.
			if (op > 0) {
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "5");
				xml.WriteAttributeString ("tag", CO.ToString ());
				xml.WriteAttributeString ("op", op == 1 ? "set" : "toggle");
				xml.WriteAttributeString ("value", val);
				xml.WriteEndElement ();
			}

			// URL mode 1 writes only url0; any other positive mode writes url1 through url5 and
			// leaves url0 out. The item ID goes out as the key.
			if (UrlMode > 0) {
				xml.WriteStartElement ("cmd");
				xml.WriteAttributeString ("type", "6");
				xml.WriteAttributeString ("urlmode", UrlMode.ToString ());
				xml.WriteAttributeString ("sb", sb ? "1" : "0");

				xml.WriteAttributeString ("key", ID);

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
			// Closes mnu_item, so every child command above ends up nested inside it.
			xml.WriteEndElement ();
		}

		public override string ToString()
		{
			return line1 + " [" + ID + "]";
		}
	}
}
