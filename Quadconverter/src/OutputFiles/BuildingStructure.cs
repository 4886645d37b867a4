/*
 * Reads floors and rooms from the rooms section, links them into a floor tree with rooms under
 * their floors, resolves each room's device IDs to Device objects, and writes both the tree and
 * one device group per room. Read fills Floors and Rooms, and Prepare needs Devices.Instances
 * already loaded. Write and WriteDeviceGroups see only what Prepare built: the tree for Write, and
 * the Device-keyed room maps for WriteDeviceGroups. Prepare appends without clearing, so a second
 * call adds every floor and room again.
 */
using System.Collections.Generic;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// Holds the floors and rooms read from the rooms section; Prepare builds the floor tree and
    /// links the room devices.
    /// </summary>
    public static class BuildingStructure
    {
        #region Static Constructor
        static BuildingStructure()
        {
            // All three lists live for the process; Read appends to Floors and Rooms, and Prepare
            // appends to RootFloors.
            Floors = new List<Floor>();
            Rooms = new List<Room>();
            RootFloors = new List<Floor>();
        }
        #endregion

        #region Properties
        public static ICollection<Floor> Floors { get; private set; }
        public static ICollection<Room> Rooms { get; private set; }
        public static ICollection<Floor> RootFloors { get; private set; }
        #endregion

        #region Methods
        #region Prepare
        /// <summary>
        /// Floors with parent 0 become root floors, the others children of their parent; rooms go
        /// to their floor, and the Device-keyed room maps are filled for the devices found.
        /// </summary>
        internal static void Prepare()
        {
            // A parent is looked up in the whole Floors list, so a child may come before its
            // parent in the input.
            foreach (Floor floor in Floors)
            {
                if (floor.ParentID == 0)
                {
                    RootFloors.Add(floor);
                }
                else
                {
                    // When the lookup gives null, the floor lands in neither RootFloors nor any
                    // child list, so WriteFloor never reaches it.
                    Floor parent = Floor.GetFloorByID(floor.ParentID, Floors);
                    // A floor that is its own parent is left out of the tree; the validator reports it.
                    if (parent != null && parent != floor)
                    {
                        parent.ChildFloors.Add(floor);
                        floor.IsChild = true;
                    }
                }
            }
            foreach (Room room in Rooms)
            {
                // A room without a matching floor stays in Rooms: it gets a device_group from
                // WriteDeviceGroups but no room element in the tree.
                Floor floor = Floor.GetFloorByID(room.FloorID, Floors);
                if (floor != null)
                {
                    floor.ChildRooms.Add(room);
                }
                // Each of the other five ID maps must hold every key of DeviceIDsToUsergroup, or
                // its indexer throws KeyNotFoundException.
                foreach (long id in room.DeviceIDsToUsergroup.Keys)
                {
                    Device device = Device.GetDeviceByID(id, Devices.Instances);
                    // IDs with no matching device are dropped here, so those devices appear in no
                    // device group.
                    if (device != null)
                    {
                        // Assigning through the indexer replaces any entry already held for the
                        // device.
                        room.DevicesToUsergroup[device] = room.DeviceIDsToUsergroup[id];
                        room.DevicesToCaption[device] = room.DeviceIDsToCaption[id];
                        room.DevicesToQCVisibility[device] = room.DeviceIDsToQCVisibility[id];
                        room.DevicesToIphoneVisibility[device] = room.DeviceIDsToIphoneVisibility[id];
                        room.DevicesToAndroidVisibility[device] = room.DeviceIDsToAndroidVisibility[id];
                        room.DevicesToVisibility[device] = room.DeviceIDsToVisibility[id];
                    }
                }
            }
        }
        #endregion

        internal static void Read(XmlReader xml)
        {
            xml.MoveToContent();
            // Takes every floor and room element anywhere below the current node, whatever its
            // nesting.
            while (xml.Read())
            {
                if (xml.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                switch (xml.Name)
                {
                    case "floor":
                        Floor floor = new Floor();
                        // Floor.Read gets the main reader itself, unlike Room.Read.
                        floor.Read(xml);
                        Floors.Add(floor);
                        Logger.LogInfo("READ floor: " + floor.ToString());
                        break;
                    case "room":
                        Room room = new Room();
                        // Room.Read reads to the end of its reader, so it gets this room only.
                        using (XmlReader sub = xml.ReadSubtree())
                        {
                            room.Read(sub);
                        }
                        Rooms.Add(room);
                        Logger.LogInfo("READ room: " + room.ToString());
                        break;
                }
            }
        }

        internal static void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("rooms");
            // The attribute is left out when no background image is set.
            if (Cover.RoomsBackgroundImage != null)
            {
                xml.WriteAttributeString("bg_img", Cover.RoomsBackgroundImage);
            }
            // Only root floors start the walk; nested floors come from the recursion in
            // WriteFloor.
            foreach (Floor floor in RootFloors)
            {
                WriteFloor(xml, floor);
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Writes a floor with its child floors nested inside, then its rooms, so the recursion
        /// depth equals the nesting depth. A loop such as floor 1 under floor 2 and floor 2 under
        /// floor 1 never reaches RootFloors, so the recursion cannot enter it.
        /// </summary>
        static void WriteFloor(XmlTextWriter xml, Floor floor)
        {
            xml.WriteStartElement("floor");
            xml.WriteAttributeString("id", floor.ID.ToString());
            xml.WriteAttributeString("text", floor.Text);
            xml.WriteAttributeString("group", floor.UserGroups.ToString());
            // Booleans are written as "1" or "0".
            xml.WriteAttributeString("visibleinqc", floor.VisibleInQC ? "1" : "0");
            xml.WriteAttributeString("visibleiniphone", floor.VisibleInIPhone ? "1" : "0");
            xml.WriteAttributeString("visibleinandroid", floor.VisibleInAndroid ? "1" : "0");
            foreach (Floor child in floor.ChildFloors)
            {
                WriteFloor(xml, child);
            }
            foreach (Room room in floor.ChildRooms)
            {
                xml.WriteStartElement("room");
                xml.WriteAttributeString("id", room.ID.ToString());
                xml.WriteAttributeString("text", room.Text);
                xml.WriteAttributeString("group", room.UserGroups.ToString());
                xml.WriteAttributeString("bg_img", room.BackgroundImage);
                xml.WriteAttributeString("visibleinqc", room.VisibleInQC ? "1" : "0");
                xml.WriteAttributeString("visibleiniphone", room.VisibleInIPhone ? "1" : "0");
                xml.WriteAttributeString("visibleinandroid", room.VisibleInAndroid ? "1" : "0");
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// One device_group per room, with one device per room device as FunctionDevice.Write
        /// writes it.
        /// </summary>
        internal static void WriteDeviceGroups(XmlTextWriter xml)
        {
            // Runs over every room in read order, including rooms whose floor was not found.
            foreach (Room room in Rooms)
            {
                xml.WriteStartElement("device_group");
                xml.WriteAttributeString("id", room.ID.ToString());
                xml.WriteAttributeString("title", room.Text);
                xml.WriteAttributeString("bg_img", room.BackgroundImage);
                // Only the devices resolved in Prepare are listed.
                foreach (Device device in room.DevicesToUsergroup.Keys)
                {
                    xml.WriteStartElement("device");
                    xml.WriteAttributeString("id", device.ID.ToString());
                    xml.WriteAttributeString("text", room.DevicesToCaption[device]);
                    xml.WriteAttributeString("group", room.DevicesToUsergroup[device].ToString());
                    xml.WriteAttributeString("visibleiniphone", room.DevicesToIphoneVisibility[device] ? "1" : "0");
                    xml.WriteAttributeString("visibleinqc", room.DevicesToQCVisibility[device] ? "1" : "0");
                    xml.WriteAttributeString("visibleinandroid", room.DevicesToAndroidVisibility[device] ? "1" : "0");
                    long visibleSlot = room.DevicesToVisibility[device];
                    // A slot of 0 or less writes nothing and logs nothing.
                    if (visibleSlot > 0)
                    {
                        // Once the map knows the slot, the internal number itself is written. For
                        // example, slot 12 missing from InternalToExternalCOs is logged, and the
                        // device is written without visible_slot.
                        if (Converter.InternalToExternalCOs.ContainsKey(visibleSlot))
                        {
                            xml.WriteAttributeString("visible_slot", visibleSlot.ToString());
                        }
                        else
                        {
                            Converter.LogCOMappingError(CONumberUsage.DeviceVisible, Logger.ItemType.Device, device.ID, visibleSlot);
                        }
                    }
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
        }
        #endregion
    }
}
