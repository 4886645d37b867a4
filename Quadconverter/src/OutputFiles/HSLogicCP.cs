using System.Collections.Generic;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// The cp logic of a template, read from its hslogic element.
    /// </summary>
    public class HSLogicCPInterfaceData : HSLogicInterfaceData
    {
        /// <summary>
        /// Reads id, ko_min and ko_max from the hslogic element, each connection element's
        /// "element.attribute" id and value, and each configured_slot element's logic node and slot.
        /// </summary>
        public override void ReadXml(XmlReader xml)
        {
            xml.MoveToContent();
            id = xml.GetAttribute("id");
            long.TryParse(xml.GetAttribute("ko_min"), out ko_min);
            long.TryParse(xml.GetAttribute("ko_max"), out ko_max);
            while (xml.Read())
            {
                if (xml.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                switch (xml.Name)
                {
                    case "connection":
                        HSLogicConnection connection = new HSLogicConnection(xml.GetAttribute("id"));
                        connection.Value = xml.GetAttribute("value");
                        ConnectionList.Add(connection);
                        break;
                    case "configured_slot":
                        configured_slots.Add(new ConfiguredSlot(xml.GetAttribute("logic"), xml.GetAttribute("slot")));
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The generated slots of one device.
    /// </summary>
    public class HSLogicDeviceData
    {
        public List<GeneratedSlot> slotList = new List<GeneratedSlot>();

        /// <summary>
        /// Returns the number of the generated slot named by the connector, 0 when there is none.
        /// </summary>
        public long GetSlotID(string connector)
        {
            foreach (GeneratedSlot slot in slotList)
            {
                if (slot.name == connector)
                {
                    return slot.id;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// One generated slot per generated slot of the template, named by its connector.
    /// </summary>
    public class HSLogicCPDeviceData : HSLogicDeviceData
    {
        public HSLogicCPDeviceData(Template template)
        {
            foreach (Slot slot in template.Slots)
            {
                if (slot.Generated)
                {
                    slotList.Add(new GeneratedSlot(0, slot.Connector));
                }
            }
        }

        /// <summary>
        /// Numbers the slots from next on and returns the next free number.
        /// </summary>
        public long GenerateSlotIDs(long next)
        {
            foreach (GeneratedSlot slot in slotList)
            {
                slot.id = next++;
            }
            return next;
        }
    }
}
