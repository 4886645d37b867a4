/*
 * Writes two files under the system folder, a pipe-separated timer list and an XML list of device
 * logics, and adds each file's relative name to Systems.Files. Both read only Devices.Instances
 * and the data already attached to each device, so the devices, their templates and their slot
 * numbers must be in place before either is called.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// Writes the timer list and the logic file of the devices into the system folder.
    /// </summary>
    internal static class CTemp
    {
        /// <summary>
        /// Both paths are relative to the system folder; the logic file gets Program.OutputPath put
        /// in front when it is opened.
        /// </summary>
        private const string timer_file = Systems.SystemDir + "timer.txt";
        private const string logic_file = Systems.SystemDir + "logic.xml";

        /// <summary>
        /// Lines read "timerID|deviceID|enableKO", one per device that uses a timer.
        /// </summary>
        internal static void write_timer_txt()
        {
            var output = new List<string>();
            foreach (Device device in Devices.Instances)
            {
                if (device.HasTimer)
                {
                    // For example, timer 5 on device 12 with activation KO 300 gives "5|12|300".
                    output.Add(string.Join("|", new string[] { device.TimerID.ToString(), device.ID.ToString(), device.COActivate.ToString() }));
                }
            }
            FileIO.WriteToFile(output, timer_file);
            Systems.Files.Add(timer_file);
        }

        /// <summary>
        /// One logic element per device with logic: its generated slots and the KO the device
        /// connects to each configured slot.
        /// </summary>
        internal static void write_logic_xml()
        {
            // Called before the writer opens the file, since the XmlTextWriter constructor fails
            // when the folder is missing.
            FileIO.CheckDirectory(Program.OutputPath + logic_file);
            using (XmlTextWriter xml = new XmlTextWriter(Program.OutputPath + logic_file, Encoding.UTF8))
            {
                xml.Formatting = Formatting.Indented;
                xml.WriteStartDocument();
                xml.WriteStartElement("logics");
                foreach (Device device in Devices.Instances)
                {
                    // The logic id comes from the template, so a device with HSLogic data needs a
                    // template with HSLogic too.
                    if (device.HSLogic == null)
                    {
                        continue;
                    }
                    xml.WriteStartElement("logic");
                    xml.WriteAttributeString("id", device.Tpl.HSLogic.id);
                    xml.WriteAttributeString("device", device.ID.ToString());
                    foreach (GeneratedSlot slot in device.HSLogic.slotList)
                    {
                        xml.WriteStartElement("slot");
                        xml.WriteAttributeString("name", slot.name);
                        xml.WriteAttributeString("ko", slot.id.ToString());
                        xml.WriteEndElement();
                    }
                    foreach (ConfiguredSlot configured in device.Tpl.HSLogic.configured_slots)
                    {
                        // Stays 0 when no template slot has the configured slot ID; when several
                        // match, the last one wins.
                        long ko = 0;
                        foreach (Slot slot in device.TplToSlotIDs.Keys)
                        {
                            if (slot.ID == configured.slot_id)
                            {
                                ko = device.TplToSlotIDs[slot];
                            }
                        }
                        xml.WriteStartElement("configured");
                        xml.WriteAttributeString("logic", configured.logic_node);
                        xml.WriteAttributeString("slot", configured.slot_id);
                        xml.WriteAttributeString("ko", ko.ToString());
                        xml.WriteEndElement();
                    }
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            // Registered only after the using block has closed the file.
            Systems.Files.Add(logic_file);
        }
    }
}
