/*
 * Reads a touch page element's background, user groups, mode and ID, collects one MyTouchButton
 * per nested "mytouchbtn" element, and writes the page as a "mytouch" element whose buttons follow
 * in read order.
 */
using System.Collections.Generic;
using System.Xml;

namespace Quadconverter.Datatypes
{
	public class MyTouchButtons
	{
		string bg;
		long id;

		ulong userGroups;

		int mode;

		public MyTouchButtons ()
		{
			Buttons = new List<MyTouchButton> ();
		}

		internal List<MyTouchButton> Buttons { get; private set; }

		internal long ID { get { return id; } }

		internal ulong UserGroups { get { return userGroups; } }

		internal void Read (XmlReader xml)
		{
			xml.MoveToContent ();

			if (xml.HasAttributes) {
				bg = xml.GetAttribute ("bg");
				ulong.TryParse (xml.GetAttribute ("usergrps"), out userGroups);
				int.TryParse (xml.GetAttribute ("mode"), out mode);

				long.TryParse (xml.GetAttribute ("id"), out id);
			}

			// Runs until the reader is exhausted, so the reader must be limited to this page's
			// element, or buttons of later pages are added too.
			while (xml.Read ()) {
				switch (xml.NodeType) {
				case XmlNodeType.Element:
					switch (xml.Name) {
					case "mytouchbtn":
						MyTouchButton myTouchBtn = new MyTouchButton ();
						myTouchBtn.Read (xml);
						Buttons.Add (myTouchBtn);
						break;					
					}
					break;
				}
			}
		}

		internal void Write (XmlTextWriter xml)
		{
			xml.WriteStartElement ("mytouch");

			xml.WriteAttributeString ("multi", mode.ToString ());
			xml.WriteAttributeString ("bg_img", bg);
			xml.WriteAttributeString ("group", userGroups.ToString ());

			// Positions count from 1 in list order, e.g. three buttons get 1, 2 and 3, though mode
			// 0 makes each button write 0 instead.
			int position = 1;
			foreach (MyTouchButton button in Buttons) {
				button.Write (xml, mode, position++);
			}

			xml.WriteEndElement ();
		}
	}
}
