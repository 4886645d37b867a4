/*
 * Carries one device entry of a function: Read takes its caption, IDs, user groups, visibility
 * slot and platform flags from attributes, and Write emits them as a "device" element. The Device
 * property must be set between the two calls, since Write takes the ID from Device rather than
 * from the parsed deviceid.
 */
using System.Xml;

namespace Quadconverter.Datatypes
{
	public class FunctionDevice
	{
		long id;
		long deviceID;
		long visible_slot;

		ulong userGroups;
		bool visibleInAndroid;
		bool visibleInIPhone;
		bool visibleInQC;

		public FunctionDevice ()
		{
			visibleInAndroid = false;
			visibleInIPhone = false;
			visibleInQC = true;
		}

		internal Device Device { get; set; }

		internal long ID { get { return id; } }

		internal long DeviceID { get { return deviceID; } }

		internal ulong UserGroups { get { return userGroups; } }

		internal string Caption { get; private set; }

		internal long VisibleSlot { get { return visible_slot; } }

		internal void Read (XmlReader xml)
		{
			if (xml.HasAttributes) {
				Caption = xml.GetAttribute ("caption");
				long.TryParse (xml.GetAttribute ("id"), out id);
				long.TryParse (xml.GetAttribute ("deviceid"), out deviceID);
				ulong.TryParse (xml.GetAttribute ("usergrps"), out userGroups);

				long.TryParse (xml.GetAttribute ("coVisible"), out visible_slot);

				string att;

				att = xml.GetAttribute ("qc");
				// A missing "qc" or "gipc" counts as visible, while a missing "gac" copies the
				// iPhone flag; any present value other than "true" in any case, such as "1",
				// counts as hidden.
				visibleInQC = att == null || att.ToLower () == "true";

				att = xml.GetAttribute ("gipc");
				visibleInIPhone = att == null || att.ToLower () == "true";

				att = xml.GetAttribute ("gac");
				visibleInAndroid = att == null ? visibleInIPhone : att.ToLower () == "true";
			}
		}

		internal void Write (XmlWriter xml)
		{
			xml.WriteStartElement ("device");

			xml.WriteAttributeString ("id", Device.ID.ToString ());
			xml.WriteAttributeString ("text", Caption);
			xml.WriteAttributeString ("group", userGroups.ToString ());

			xml.WriteAttributeString ("visibleiniphone", visibleInIPhone ? "1" : "0");
			xml.WriteAttributeString ("visibleinqc", visibleInQC ? "1" : "0");
			xml.WriteAttributeString ("visibleinandroid", visibleInAndroid ? "1" : "0");

			// A slot of zero or less writes nothing; a positive slot without an entry in
			// Converter.InternalToExternalCOs is passed to LogCOMappingError with the device ID
			// and left out of the element.
			if (visible_slot > 0) {
				if (Converter.InternalToExternalCOs.ContainsKey (visible_slot)) {
					xml.WriteAttributeString ("visible_slot", visible_slot.ToString ());
				} else {
					Converter.LogCOMappingError (CONumberUsage.DeviceVisible, Logger.ItemType.Device, deviceID, visible_slot);
				}
			}

			xml.WriteEndElement ();
		}
	}
}
