/*
 * Builds the tables that turn internal CO, archive, message, camera archive, scene and sequence
 * ids into project ids, read from pipe-separated .lst files under \transfer. It also works out
 * which user groups may reach each CO, scene, sequence and timer. GetCOs is the entry point and
 * fixes the order: co.lst must be loaded into InternalToExternalCOs first, because every CO pass
 * looks ids up there, and the other lists are read afterwards. User groups are ulong bitmasks:
 * references to the same id are ORed together, and the building walk ANDs masks down from floors
 * to rooms to devices. The tables are static properties that stay null until GetCOs runs.
 */
using System.Collections.Generic;
using System.Linq;

using Quadconverter.Datatypes;
using Quadconverter.OutputFiles;

namespace Quadconverter
{
    /// <summary>
    /// All state is static and shared process-wide; a second GetCOs call builds every table anew
    /// instead of merging into the old ones, but Floor and Room masks already narrowed by the first
    /// walk stay narrowed.
    /// </summary>
    static class Converter // the name of Converter class is unclear, cause it isnt't really a converter, it maps things
    {

        /// <summary>
        /// Relative paths that FileIO.ReadFromFile prefixes with Program.ProjectPath; a missing
        /// file yields an empty table rather than an error.
        /// </summary>
        private const string koList_filename = @"\transfer\co.lst";
        private const string archList_filename = @"\transfer\archive.lst";
        private const string msgList_filename = @"\transfer\msg.lst";
        private const string camArchList_filename = @"\transfer\ca.lst";
        private const string scene_filename = @"\transfer\scene.lst";
        private const string sequence_filename = @"\transfer\seq.lst";

        /// <summary>
        /// Keyed by external CO id, unlike the scene, sequence and timer tables below, which are
        /// keyed by the ids found in the device slots. Values are OR-merged user-group bitmasks.
        /// </summary>
        internal static Dictionary<long, ulong> COsToUsergroups { get; private set; }
        internal static Dictionary<long, ulong> ScenesToUsergroups { get; private set; }
        internal static Dictionary<long, ulong> SequencesToUsergroups { get; private set; }
        /// <summary>
        /// Filled from the .lst files: the key is the second field of a row, the value the first.
        /// </summary>
        internal static Dictionary<long, long> InternalToExternalCOs { get; private set; }
        internal static Dictionary<long, long> InternalToExternalArchives { get; private set; }
        /// <summary>
        /// Column count per internal archive id, taken from the third field of archive.lst and
        /// keyed like InternalToExternalArchives.
        /// </summary>
        internal static Dictionary<long, long> InternalArchivesToColumns { get; private set; }
        internal static Dictionary<long, long> InternalToExternalMessages { get; private set; }
        internal static Dictionary<long, long> InternalToExternalCamArchives { get; private set; }
        internal static Dictionary<long, long> InternalToExternalScenes { get; private set; }
        internal static Dictionary<long, long> InternalToExternalSequences { get; private set; }
        internal static Dictionary<long, ulong> TimerToUsergroups { get; private set; }


        /// <summary>
        /// reads in cos from the file and maps Device-specific Co Semantics to project-specific Co Ids
        /// </summary>
        public static void GetCOs()
        {
            // Has to run before the mapping, which reads this table for every CO lookup and would
            // otherwise hit a null dictionary.
            InternalToExternalCOs = TranslateInternalToExternalCOs();
            MapCOsToUserGroups();
            // Does not depend on the user-group tables; it only reads the remaining list files.
            MapInternalToExternalCOs();
        }

        /// <summary>
        /// Pass order is building tree, function devices, cover header COs, plugins, menus, MyTouch
        /// buttons, then the CO table is logged. Only positive ids are checked against co.lst.
        /// </summary>
        private static void MapCOsToUserGroups()
        {
            // New dictionaries each call, so masks from an earlier call are dropped, not merged.
            COsToUsergroups = new Dictionary<long, ulong>();
            ScenesToUsergroups = new Dictionary<long, ulong>();
            SequencesToUsergroups = new Dictionary<long, ulong>();
            TimerToUsergroups = new Dictionary<long, ulong>();

            // Each root floor starts with its own mask; the root floor is never narrowed itself,
            // only its descendants.
            foreach (Floor f in BuildingStructure.RootFloors)
                MapCOsToUserGroups(f, f.UserGroups);

            foreach (Function function in Functions.Instances)
            {
                // Function devices contribute only device.UserGroups, without the floor and room
                // masks the building walk applies.
                foreach (FunctionDevice device in function.FunctionDevices)
                {
                    // A value of zero or less means no visibility CO is set. A positive id missing
                    // from co.lst is logged as a mapping error.
                    if (device.VisibleSlot > 0 && !InternalToExternalCOs.ContainsKey(device.VisibleSlot))
                    {
                        LogCOMappingError(CONumberUsage.DeviceVisible, Logger.ItemType.FunctionDevice, device.ID, device.VisibleSlot);
                    }
                    else if (device.VisibleSlot > 0)
                    {
                        long visibleSlot = InternalToExternalCOs[device.VisibleSlot];
                        // OR-merge: if one device grants 0b0011 and another 0b0100 for the same
                        // external CO, the entry becomes 0b0111.
                        if (COsToUsergroups.ContainsKey(visibleSlot))
                            COsToUsergroups[visibleSlot] = COsToUsergroups[visibleSlot] | device.UserGroups;
                        else
                            COsToUsergroups[visibleSlot] = device.UserGroups;
                    }

                    //functions dont have pushbuttons,lightscenes,pause,..., those belong  to devices
                    if (device.Device != null)
                    {
                        // Only reached when the function device has an underlying device;
                        // otherwise it adds nothing beyond its visibility CO.
                        foreach (Slot slot in device.Device.TplToSlotIDs.Keys)
                        {
                            // Only CONum and COText slots are KO ids that need translation.
                            // Scene and sequence slots are keyed by their internal id.
                            if ((slot.Type == Slot.SlotType.CONum) || (slot.Type == Slot.SlotType.COText))
                            {
                                // A zero or negative slot value means unassigned and is skipped
                                // without an error.
                                if (device.Device.TplToSlotIDs[slot] > 0)
                                {
                                    if (InternalToExternalCOs.ContainsKey(device.Device.TplToSlotIDs[slot]))
                                    {
                                        long translatedID = InternalToExternalCOs[device.Device.TplToSlotIDs[slot]];
                                        if (COsToUsergroups.ContainsKey(translatedID))
                                            COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | device.UserGroups;
                                        else
                                            COsToUsergroups[translatedID] = device.UserGroups;
                                    }
                                    else
                                    {
                                        // Error numbers passed in this method: 1 function-device
                                        // slots, 2 plugins, 3 menus and timer activation COs, 4
                                        // MyTouch buttons, 5 room-device slots.
                                        LogCOMappingError(1, Logger.ItemType.FunctionDevice, device.ID, device.Device.TplToSlotIDs[slot]);
                                    }
                                }
                            }

                            // Scene and sequence entries have no positive-id check, so a slot
                            // value of 0 still gets an entry.
                            if (slot.Type == Slot.SlotType.Scene)
                            {
                                if (ScenesToUsergroups.ContainsKey(device.Device.TplToSlotIDs[slot]))
                                    ScenesToUsergroups[device.Device.TplToSlotIDs[slot]] = ScenesToUsergroups[device.Device.TplToSlotIDs[slot]] | device.UserGroups;
                                else
                                    ScenesToUsergroups[device.Device.TplToSlotIDs[slot]] = device.UserGroups;
                            }
                            if (slot.Type == Slot.SlotType.Sequence)
                            {
                                if (SequencesToUsergroups.ContainsKey(device.Device.TplToSlotIDs[slot]))
                                    SequencesToUsergroups[device.Device.TplToSlotIDs[slot]] = SequencesToUsergroups[device.Device.TplToSlotIDs[slot]] | device.UserGroups;
                                else
                                    SequencesToUsergroups[device.Device.TplToSlotIDs[slot]] = device.UserGroups;
                            }

                        }
                        // Once per device, also for a device without slots.
                        if (device.Device.HasTimer)
                        {
                            // Same OR-merge as the COs, keyed by the device's timer id.
                            if (TimerToUsergroups.ContainsKey(device.Device.TimerID))
                                TimerToUsergroups[device.Device.TimerID] = TimerToUsergroups[device.Device.TimerID] | device.UserGroups;
                            else
                                TimerToUsergroups[device.Device.TimerID] = device.UserGroups;
                        }
                    }
                }
            }

            // Both cover header COs get a fixed mask with the top four bits clear, assigned rather
            // than ORed, so it replaces whatever the earlier passes gathered for those ids; the
            // plugin, menu and MyTouch passes after it can still OR more bits in.
            if (InternalToExternalCOs.ContainsKey(Cover.QCHeader_co1))
            {
                long id = InternalToExternalCOs[Cover.QCHeader_co1];
                COsToUsergroups[id] = 0x0FFFFFFFFFFFFFFF;
            }

            if (InternalToExternalCOs.ContainsKey(Cover.QCHeader_co2))
            {
                long id = InternalToExternalCOs[Cover.QCHeader_co2];
                COsToUsergroups[id] = 0x0FFFFFFFFFFFFFFF;
            }

            foreach (PluginInstance pi in Plugins.Instances)
            {
                // The plugin call CO takes the plugin instance's own mask.
                if (pi.CoCallPlugIn > 0)
                {
                    if (InternalToExternalCOs.ContainsKey(pi.CoCallPlugIn))
                    {
                        long translatedID = InternalToExternalCOs[pi.CoCallPlugIn];
                        if (COsToUsergroups.ContainsKey(translatedID))
                            COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | pi.UserGroups;
                        else
                            COsToUsergroups[translatedID] = pi.UserGroups;
                    }
                    else
                    {
                        LogCOMappingError(2, Logger.ItemType.PluginInstance, pi.ID, pi.CoCallPlugIn);
                    }
                }
            }

            foreach (Menu menu in Menus.Instances)
            {
                if (menu.CO > 0)
                {
                    if (InternalToExternalCOs.ContainsKey(menu.CO))
                    {
                        long translatedID = InternalToExternalCOs[menu.CO];
                        if (COsToUsergroups.ContainsKey(translatedID))
                            COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | menu.UserGroups;
                        else
                            COsToUsergroups[translatedID] = menu.UserGroups;
                    }
                    else
                    {
                        LogCOMappingError(3, Logger.ItemType.Menu, menu.ID, menu.CO);
                    }
                }

                if (menu.COState > 0)
                {
                    if (InternalToExternalCOs.ContainsKey(menu.COState))
                    {
                        long translatedID = InternalToExternalCOs[menu.COState];
                        if (COsToUsergroups.ContainsKey(translatedID))
                            COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | menu.UserGroups;
                        else
                            COsToUsergroups[translatedID] = menu.UserGroups;
                    }
                    else if (Program.Mode == Mode.Submit)
                    {
                        // Unlike the other checks, a missing state CO is logged directly, only in
                        // Submit mode and always as fatal; in any other mode it is dropped
                        // silently.
                        Logger.LogError("(3) Konnte internes KO '" + menu.COState + "' nicht in ein externes übersetzen", Logger.ErrorType.Fatal, "kfkotrans", Logger.ItemType.Menu, menu.ID);
                    }
                }

                if (menu.COStateColor > 0)
                {
                    if (InternalToExternalCOs.ContainsKey(menu.COStateColor))
                    {
                        long translatedID = InternalToExternalCOs[menu.COStateColor];
                        if (COsToUsergroups.ContainsKey(translatedID))
                            COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | menu.UserGroups;
                        else
                            COsToUsergroups[translatedID] = menu.UserGroups;
                    }
                    else
                    {
                        LogCOMappingError(3, Logger.ItemType.Menu, menu.ID, menu.COStateColor);
                    }
                }
            }

            foreach (MyTouchButtons mt in MyTouch.Instances)
            {
                foreach (MyTouchButton mtb in mt.Buttons)
                {
                    if (mtb.CO > 0)
                    {
                        if (InternalToExternalCOs.ContainsKey(mtb.CO))
                        {
                            long translatedID = InternalToExternalCOs[mtb.CO];
                            // Every button uses the mask of its container mt, not a mask of its
                            // own, while errors name the button's id.
                            if (COsToUsergroups.ContainsKey(translatedID))
                                COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | mt.UserGroups;
                            else
                                COsToUsergroups[translatedID] = mt.UserGroups;
                        }
                        else
                        {
                            LogCOMappingError(4, Logger.ItemType.MyTouchButtons, mtb.ID, mtb.CO);
                        }
                    }
                }
            }

            // Logs the final external CO table, one line per entry.
            foreach (long key in COsToUsergroups.Keys)
            {
                Logger.LogInfo("KO id:" + key + " usergrp:" + COsToUsergroups[key]);
            }
        }

        /// <summary>
        /// userGroup is the AND of all ancestor floor masks down to this floor. Child floors are
        /// walked first, then this floor's rooms; afterwards the narrowed masks are written back
        /// onto child floors and rooms, so their UserGroups change in place. Example: root 0b1110,
        /// child floor 0b0111, so the child is walked with 0b0110; a room there with 0b0011 gives
        /// 0b0011 &amp; 0b0111 &amp; 0b0110 = 0b0010, and a device in it with 0b1111 yields 0b0010
        /// for its slot COs.
        /// </summary>
        public static void MapCOsToUserGroups(Floor floor, ulong userGroup)
        {
            foreach (Floor childFloor in floor.ChildFloors)
            {
                // The child is walked before its own UserGroups is narrowed, so inside the call
                // floor.UserGroups is still the raw value; userGroup already carries the
                // narrowing, so the AND comes out the same.
                MapCOsToUserGroups(childFloor, userGroup & childFloor.UserGroups);

                //Beim ersten Durchlauf auf dem Root Floor bekommt dieses den Wert 0xFFFFFFFFFFFFFFFF respektive die passende Roles/User Gruppe, bei allen darauf folgenden Aufrufen werden aber die Werte der Usergruppen an den FloorChilds geupdated, wo notwendig.
                childFloor.UserGroups = childFloor.UserGroups & (userGroup & childFloor.UserGroups);
            }
            foreach (Room r in floor.ChildRooms)
            {
                // Visibility COs use the room and floor masks but not the per-device mask from
                // DevicesToUsergroup.
                foreach (long visibleCO in r.DevicesToVisibility.Values)
                {
                    if (visibleCO > 0 && !InternalToExternalCOs.ContainsKey(visibleCO))
                    {
                        // Like the visible slot above, a positive visibility CO missing from
                        // co.lst is logged.
                        LogCOMappingError(CONumberUsage.DeviceVisible, Logger.ItemType.Room, r.ID, visibleCO);
                    }
                    else if (visibleCO > 0)
                    {
                        // The room mask narrowed by its floors, as for the slots below.
                        long translatedID = InternalToExternalCOs[visibleCO];
                        if (COsToUsergroups.ContainsKey(translatedID))
                            COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | (r.UserGroups & floor.UserGroups & userGroup);
                        else
                            COsToUsergroups[translatedID] = r.UserGroups & floor.UserGroups & userGroup;
                    }
                }
                // Each device's own mask comes from DevicesToUsergroup and is ANDed with the room,
                // floor and inherited masks.
                foreach (Device d in r.DevicesToUsergroup.Keys)
                {
                    if (d.HasTimer)
                    {
                        //this is not a KO-Mapping since no KOs are involved, well not at this point atleast...
                        if (TimerToUsergroups.ContainsKey(d.TimerID))
                            TimerToUsergroups[d.TimerID] = TimerToUsergroups[d.TimerID] | (r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup); //conglomerate the userroles
                        else
                            TimerToUsergroups[d.TimerID] = r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup;
                        // The activation CO is checked only for timer devices and, unlike the
                        // timer entry, leaves out the per-device mask.
                        if (d.COActivate > 0)
                        {
                            if (InternalToExternalCOs.ContainsKey(d.COActivate))
                            {
                                long translatedID = InternalToExternalCOs[d.COActivate];
                                if (COsToUsergroups.ContainsKey(translatedID))
                                    COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | (r.UserGroups & floor.UserGroups & userGroup);
                                else
                                    COsToUsergroups[translatedID] = r.UserGroups & floor.UserGroups & userGroup;
                            }
                            else
                            {
                                LogCOMappingError(3, Logger.ItemType.Device, d.ID, d.COActivate);
                            }
                        }
                    }
                    foreach (Slot slot in d.TplToSlotIDs.Keys)
                    {
                        if ((slot.Type == Slot.SlotType.CONum) || (slot.Type == Slot.SlotType.COText))
                        {
                            if (d.TplToSlotIDs[slot] > 0)
                            {
                                if (InternalToExternalCOs.ContainsKey(d.TplToSlotIDs[slot]))
                                {
                                    //returns the current external co for the slot, meaning "translate"
                                    long translatedID = InternalToExternalCOs[d.TplToSlotIDs[slot]];
                                    if (COsToUsergroups.ContainsKey(translatedID))
                                        COsToUsergroups[translatedID] = COsToUsergroups[translatedID] | (r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup); //conglomerate the userroles
                                    else
                                        COsToUsergroups[translatedID] = r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup;
                                }
                                else
                                {
                                    LogCOMappingError(5, Logger.ItemType.Device, d.ID, d.TplToSlotIDs[slot]);
                                }
                            }
                        }

                        // Keyed by the slot value as stored, without translation or a positive-id
                        // check.
                        if (slot.Type == Slot.SlotType.Scene)
                        {
                            if (ScenesToUsergroups.ContainsKey(d.TplToSlotIDs[slot]))
                                ScenesToUsergroups[d.TplToSlotIDs[slot]] = ScenesToUsergroups[d.TplToSlotIDs[slot]] | (r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup); //conglomerate the userroles
                            else
                                ScenesToUsergroups[d.TplToSlotIDs[slot]] = r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup;
                        }
                        if (slot.Type == Slot.SlotType.Sequence)
                        {
                            if (SequencesToUsergroups.ContainsKey(d.TplToSlotIDs[slot]))
                                SequencesToUsergroups[d.TplToSlotIDs[slot]] = SequencesToUsergroups[d.TplToSlotIDs[slot]] | (r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup); //conglomerate the userroles
                            else
                                SequencesToUsergroups[d.TplToSlotIDs[slot]] = r.DevicesToUsergroup[d] & r.UserGroups & floor.UserGroups & userGroup;
                        }

                    }
                }
                //Beim ersten Durchlauf auf dem Root Floor bekommt dieses den Wert 0xFFFFFFFFFFFFFFFF respektive die passende Roles/User Gruppe, bei allen darauf folgenden Aufrufen werden aber die Werte der Usergruppen an den Rooms geupdated, wo notwendig.
                r.UserGroups = r.UserGroups & floor.UserGroups & userGroup;
            }
        }

        /// <summary>
        /// reads in the archive.lst, ca.lst, msg.lst, and maps Device-specific Semantics to project-specifiy ids
        /// </summary>
        private static void MapInternalToExternalCOs()
        {
            // Each call replaces one table with a freshly built one; none reads another, so their
            // order is free.
            TranslateInternalToExternalArchives();
            TranslateInternalToExternalMessages();
            TranslateInternalToExternalCamArchives();
            TranslateInternalToExternalScenes();
            TranslateInternalToExternalSequences();
        }

        #region read list files
        /// <summary>
        /// reads in the co.lst
        /// </summary>
        private static Dictionary<long, long> TranslateInternalToExternalCOs()
        {
            // Each row is split on '|': field 1 is the internal id and key, field 0 the external
            // id and value, and further fields are ignored; a row '17|4711' maps 4711 to 17. Rows
            // with fewer than two fields are skipped, a field that fails to parse becomes 0, and a
            // repeated internal id keeps the last row's value.
            Dictionary<long, long> dict = new Dictionary<long, long>();

            foreach (string row in FileIO.ReadFromFile(koList_filename))
            {
                string[] rowValues = row.Split('|');
                if (rowValues.Length > 1)
                {
                    long co = 0;
                    long slot = 0;
                    long.TryParse(rowValues[1], out co);
                    long.TryParse(rowValues[0], out slot);
                    dict[co] = slot;
                }
            }

            return dict;
        }

        /// <summary>
        /// reads in the archive.lst
        /// </summary>
        private static void TranslateInternalToExternalArchives()
        {
            Dictionary<long, long> dict = new Dictionary<long, long>();
            // Published at once, while the translation table is only assigned at the end.
            InternalArchivesToColumns = new Dictionary<long, long>();

            foreach (string row in FileIO.ReadFromFile(archList_filename))
            {
                string[] rowValues = row.Split('|');
                // Needs three fields: '3|120|8' maps internal 120 to external 3 with 8 columns. A
                // two-field row is skipped entirely, unlike in the other lists.
                if (rowValues.Length > 2)
                {
                    long co = 0;
                    long slot = 0;
                    long columns = 0;
                    long.TryParse(rowValues[1], out co);
                    long.TryParse(rowValues[0], out slot);
                    long.TryParse(rowValues[2], out columns);
                    dict[co] = slot;
                    InternalArchivesToColumns[co] = columns;
                }
            }

            InternalToExternalArchives = dict;
        }

        /// <summary>
        /// reads in the msg.lst
        /// </summary>
        private static void TranslateInternalToExternalMessages()
        {
            // Same row format and rules as co.lst.
            Dictionary<long, long> dict = new Dictionary<long, long>();

            foreach (string row in FileIO.ReadFromFile(msgList_filename))
            {
                string[] rowValues = row.Split('|');
                if (rowValues.Length > 1)
                {
                    long co = 0;
                    long slot = 0;
                    long.TryParse(rowValues[1], out co);
                    long.TryParse(rowValues[0], out slot);
                    dict[co] = slot;
                }
            }

            InternalToExternalMessages = dict;
        }

        /// <summary>
        /// reads in the ca.lst
        /// </summary>
        private static void TranslateInternalToExternalCamArchives()
        {
            // Same row format and rules as co.lst.
            Dictionary<long, long> dict = new Dictionary<long, long>();

            foreach (string row in FileIO.ReadFromFile(camArchList_filename))
            {
                string[] rowValues = row.Split('|');
                if (rowValues.Length > 1)
                {
                    long co = 0;
                    long slot = 0;
                    long.TryParse(rowValues[1], out co);
                    long.TryParse(rowValues[0], out slot);
                    dict[co] = slot;
                }
            }

            InternalToExternalCamArchives = dict;
        }

        private static void TranslateInternalToExternalScenes()
        {
            // Same row format and rules as co.lst; the result goes to InternalToExternalScenes.
            Dictionary<long, long> dict = new Dictionary<long, long>();

            foreach (string row in FileIO.ReadFromFile(scene_filename))
            {
                string[] rowValues = row.Split('|');
                if (rowValues.Length > 1)
                {
                    long co = 0;
                    long slot = 0;
                    long.TryParse(rowValues[1], out co);
                    long.TryParse(rowValues[0], out slot);
                    dict[co] = slot;
                }
            }

            InternalToExternalScenes = dict;
        }
        private static void TranslateInternalToExternalSequences()
        {
            // Same row format and rules as co.lst; the result goes to InternalToExternalSequences.
            Dictionary<long, long> dict = new Dictionary<long, long>();

            foreach (string row in FileIO.ReadFromFile(sequence_filename))
            {
                string[] rowValues = row.Split('|');
                if (rowValues.Length > 1)
                {
                    long co = 0;
                    long slot = 0;
                    long.TryParse(rowValues[1], out co);
                    long.TryParse(rowValues[0], out slot);
                    dict[co] = slot;
                }
            }

            InternalToExternalSequences = dict;
        }

        #endregion


        #region error handling
        /// <summary>
        /// Turns a numeric item id into text; no is the number shown in parentheses and tag the
        /// internal id that could not be translated.
        /// </summary>
        internal static void LogCOMappingError(int no, Logger.ItemType itemType, long id, long tag)
        {
            LogCOMappingError(no, itemType, id.ToString(), tag);
        }

        private static void LogCOMappingError(int no, Logger.ItemType itemType, string id, long tag)
        {
            // Fatal with code kfkotrans by default; Preview mode downgrades it to a warning with
            // code kwkotrans.
            Logger.ErrorType errorType = Logger.ErrorType.Fatal;
            string errorCode = "kfkotrans";
            if (Program.Mode == Mode.Preview)
            {
                errorType = Logger.ErrorType.Warning;
                errorCode = "kwkotrans";
            }
            Logger.LogError(string.Format("({0}) Konnte internes KO '{1}' nicht in ein externes übersetzen.", no, tag), errorType, errorCode, itemType, id);
        }
        #endregion
    }
}
