/*
 * Keeps the global device list read from XML and writes every device inside one <devices> element
 * in read order. Other output classes iterate Devices.Instances, so Read must run before them.
 */
using System.Collections.Generic;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    public static class Devices
    {
        #region Static Constructor
        static Devices()
        {
            Instances = new List<Device>();
        }
        #endregion

        #region Properties
        public static IList<Device> Instances { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Each device element found below the current node becomes a new Device that parses itself
        /// from the reader. Devices are appended in document order without merging duplicates.
        /// </summary>
        internal static void Read(XmlReader xml)
        {
            xml.MoveToContent();
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "device":
                                Device device = new Device();
                                device.Read(xml);
                                Instances.Add(device);
                                Logger.LogInfo("READ device: " + device.ToString());
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        internal static void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("devices");
            // Write all devices of company
            foreach (Device device in Devices.Instances)
            {
                device.Write(xml);
            }
            xml.WriteEndElement();
        }
        #endregion
    }
}
