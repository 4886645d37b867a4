/*
 * Keeps the functions read from XML and writes each one as a <device_group>. Prepare links each
 * function device to its Device and must follow Devices.Read. WriteDeviceGroups relies on those
 * links and on BuildingStructure.Rooms. With room text enabled, devices that belong to no room
 * come first. They are followed by per-room sections, each headed by a placeholder device carrying
 * the room text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Quadconverter.Datatypes;
using System.Collections;

namespace Quadconverter.OutputFiles
{
    public static class Functions
    {
        #region Properties
        public static ICollection<Function> Instances { get; private set; }
        #endregion

        #region Methods

        #region Static constructor
        static Functions()
        {
            Instances = new List<Function>();
        }
        #endregion

        #region Prepare
        /// <summary>
        /// Resolves each function device's DeviceID against Devices.Instances; unresolved IDs keep
        /// their current Device.
        /// </summary>
        internal static void Prepare()
        {
            foreach (Function fkt in Instances)
            {
                if (fkt.FunctionDevices != null)
                {
                    foreach (FunctionDevice functionDevice in fkt.FunctionDevices)
                    {
                        Device device = Device.GetDeviceByID(functionDevice.DeviceID, Devices.Instances);
                        if (device != null)
                        {
                            functionDevice.Device = device;
                        }
                    }
                }
            }
        }
        #endregion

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
                            case "function":
                                Function function = new Function();
                                // ReadSubtree confines Function.Read to this element; disposing it
                                // leaves the outer reader at the element's end so the loop
                                // continues with the next sibling.
                                using (XmlReader sub = xml.ReadSubtree())
                                {
                                    function.Read(sub); 
                                }
                                Instances.Add(function);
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

        internal static void WriteDeviceGroups(XmlTextWriter xml)
        {
            foreach (Function fkt in Instances)
            {
                xml.WriteStartElement("device_group");
                xml.WriteAttributeString("id", fkt.ID);
                xml.WriteAttributeString("title", fkt.Caption);
                xml.WriteAttributeString("bg_img", fkt.BackgroundImage);
                // Room-text branch: only function devices with a resolved Device take part.
                if (fkt.UseRoomText)
                {
                    // Forward map from entry to device, and a reverse map that keeps only the last
                    // entry when one device is listed twice.
                    Dictionary<FunctionDevice, Device> functionsToDevices = new Dictionary<FunctionDevice, Device>();
                    Dictionary<Device, FunctionDevice> functionsDevicesWithUsertext = new Dictionary<Device, FunctionDevice>();
                    foreach (FunctionDevice functionDevice in fkt.FunctionDevices)
                    {
                        if (functionDevice.Device != null)
                        {
                            functionsToDevices[functionDevice] = functionDevice.Device;
                            functionsDevicesWithUsertext[functionDevice.Device] = functionDevice;
                        }
                    }

                    // Remove all functions which apply to room devices
                    foreach (Room room in BuildingStructure.Rooms)
                    {
                        foreach (Device roomDevice in room.DevicesToUsergroup.Keys)
                        {
                            if (new List<Device>(functionsDevicesWithUsertext.Keys).Contains(roomDevice))
                            {
                                functionsDevicesWithUsertext.Remove(roomDevice);
                            }
                        }
                    }
                    // Remove all already written functions
                    foreach (FunctionDevice functionDevice in functionsDevicesWithUsertext.Values)
                    {
                        // Dropping those roomless entries leaves functionsToDevices with just the
                        // devices that belong to rooms, for the per-room pass below.
                        functionsToDevices.Remove(functionDevice);
                    }
                    // Write all functions which we found above
                    foreach (FunctionDevice functionDevice in functionsDevicesWithUsertext.Values)
                    {
                        // Roomless entries are written first, before any room header.
                        functionDevice.Write(xml);
                    }
                    // Now write all the company devices
                    List<Device> writtenRoomDevices = new List<Device>(); // Store all written devices; prevents us from writing from them again in the next foreach
                    // Rooms are visited in order, and a room's first matching device triggers a
                    // header device with id 0, the room's text and that device's usergroup.
                    // writtenRoomDevices keeps a device shared by several rooms under the first
                    // one only. A room whose devices were all written earlier gets no header.
                    foreach (Room room in BuildingStructure.Rooms)
                    {
                        bool deviceOfCurrentRoomWasWritten = false;// stores the status of this function
                        foreach (Device roomDevice in room.DevicesToUsergroup.Keys)
                        {
                            if (new List<Device>(functionsToDevices.Values).Contains(roomDevice) // This device is the company's
                                && !writtenRoomDevices.Contains(roomDevice)) // We don't want to store it twice!
                            {
                                // Write user text header if we didn't already do so
                                if (!deviceOfCurrentRoomWasWritten)
                                {
                                    xml.WriteStartElement("device");
                                    xml.WriteAttributeString("id", "0");
                                    xml.WriteAttributeString("text", room.FText);
                                    xml.WriteAttributeString("group", room.DevicesToUsergroup[roomDevice].ToString());
                                    xml.WriteEndElement();
                                    deviceOfCurrentRoomWasWritten = true;
                                }
                                FunctionDevice functionDevice = null;
                                // Get the critical functionDevice using the room device as the key
                                foreach (var fkd in functionsToDevices.Keys)
                                {
                                    // Matching is by device ID; if several entries refer to the
                                    // same device, the last one enumerated is written.
                                    if (functionsToDevices[fkd].ID == roomDevice.ID)
                                    {
                                        functionDevice = fkd;
                                    }
                                }
                                // Write it!
                                functionDevice.Write(xml);
                                writtenRoomDevices.Add(functionDevice.Device); // Store this device to prevent writing it out twice
                            }
                        }
                    }
                }
                else
                {
                    // Without room text, every entry is written in list order, whether or not its
                    // Device was resolved.
                    foreach (FunctionDevice functionDevice in fkt.FunctionDevices)
                    {
                        functionDevice.Write(xml);
                    }
                }
                xml.WriteEndElement();
            }
        }

        #endregion
    }
}
