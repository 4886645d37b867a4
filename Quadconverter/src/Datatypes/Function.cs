/*
 * Reads a function element: its caption, ID, room-text flag and background image come from the
 * attributes, then one FunctionDevice is built per nested "functiondevice" element, which callers
 * see only through the read-only FunctionDevices view.
 */
using System.Collections.Generic;
using System.Xml;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quadconverter.Datatypes
{
	public class Function
	{
		List<FunctionDevice> functionDevices;
		bool useRoomText;

		public Function ()
		{
			functionDevices = new List<FunctionDevice> ();
			// The read-only view wraps the same list that Read appends to, so devices added later
			// show through it.
			FunctionDevices = new ReadOnlyCollection<FunctionDevice> (functionDevices);
		}

		internal string ID { get; private set; }

		internal string Caption { get; private set; }

		internal string BackgroundImage { get; private set; }

		internal bool UseRoomText { get { return useRoomText; } }

		internal ReadOnlyCollection<FunctionDevice> FunctionDevices { get; private set; }

		public static Function GetFunctionByID (string id, ICollection<Function> functions)
		{
			if (functions == null) {
				return null;
			}

			return functions.FirstOrDefault (x => x.ID == id);
		}

		internal void Read (XmlReader xml)
		{
			xml.MoveToContent ();

			if (xml.HasAttributes) {
				Caption = xml.GetAttribute ("caption");
				ID = xml.GetAttribute ("id");
				bool.TryParse (xml.GetAttribute ("useroomtext"), out useRoomText);
				BackgroundImage = xml.GetAttribute ("bg");
			}

			// Reads until the reader is exhausted, so the reader must cover only this function's
			// element, or devices from later elements are collected too.
			while (xml.Read ()) {
				switch (xml.NodeType) {
				case XmlNodeType.Element:
					switch (xml.Name) {
					case "functiondevice":
						FunctionDevice fd = new FunctionDevice ();
						fd.Read (xml);
						functionDevices.Add (fd);
						break;
					}
					break;
				}
			}
		}
	}
}
