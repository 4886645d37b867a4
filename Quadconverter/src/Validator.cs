/*
 * Checks the loaded project for consistency before output and reports problems through Logger
 * rather than stopping at the first one. Validate() passes the shared OutputFiles collections and
 * the read users to the private overload. The overload runs its checks in a fixed sequence:
 * designs, users, templates, floors, rooms, devices, functions, menus, plugins, MyTouch buttons
 * and browsers. It folds their results into one flag, though some checks only write to the log and
 * leave that flag unchanged. ValidateXML separately checks that a file loads as XML.
 */
using System;
using System.Collections.Generic;

using System.Globalization;
using System.Xml;
using Selsatia.Common.Core;
using Quadconverter.Datatypes;

namespace Quadconverter
{
    /// <summary>
    /// Holds no state besides the shared password validator instance.
    /// </summary>
    internal static class Validator
    {
        /// <summary>
        /// One instance serves every user checked below.
        /// </summary>
        private static readonly IPasswordValidator PasswordValidator = new PasswordValidator();

        /// <summary>
        /// Validate the complete project.
        /// </summary>
        /// <returns>Returns true if data are valid.</returns>
        internal static bool Validate()
        {
            // The result comes only from the overload; the log lines around the call frame its
            // messages.
            bool valid = false;

            Logger.LogInfo("START Validation");

            if (Validate(OutputFiles.Devices.Instances, OutputFiles.BuildingStructure.Floors
                                      , OutputFiles.BuildingStructure.Rooms, OutputFiles.Templates.Availables, Reader.Users))
            {
                Logger.LogInfo("Validation OK");
                valid = true;
            }
            else
            {
                Logger.LogInfo("Validation FAILED");
            }

            return valid;
        }

        /// <summary>
        /// Validate Template, Building Structure, Devices and Users with each other.
        /// </summary>
        /// <param name="devices">ICollection of <see cref="Device">Device </see>to validate</param>
        /// <param name="floors">ICollection of <see cref="Floor">Floor </see>to validate</param>
        /// <param name="rooms">ICollection of <see cref="Room">Room </see>to validate</param>
        /// <param name="templates">ICollection of <see cref="Template">Template </see>to validate</param>
        /// <param name="users">ICollection of <see cref="User">User </see>to validate</param>
        /// <returns>Returns true if data are valid.</returns>
        private static bool Validate(ICollection<Device> devices, ICollection<Floor> floors, ICollection<Room> rooms, ICollection<Template> templates, ICollection<User> users)
        {
            // Starts true and is only ever set to false, so one failing check makes the result
            // false even if every later check passes.
            bool valid = true;

            Logger.LogInfo("START validate designs");

            // With no design selected, the project is invalid.
            if (!Design.UseDesign.Any)
            {
                Logger.LogError("Keine Designs ausgewählt.", Logger.ErrorType.Fatal, "kfnodesign");
                valid = false;
            }

            Logger.LogInfo("START validate users");
            if (users != null && users.Count > 0)
            {
                // With IgnorePasswordPolicy set, the password check still runs and logs, but as a
                // warning and without affecting the result.
                Logger.ErrorType passwordError = Program.IgnorePasswordPolicy ? Logger.ErrorType.Warning : Logger.ErrorType.Fatal;
                foreach (User user in users)
                {
                    // User groups must lie in 1 to 60, which matches the 60 group bits counted in
                    // the plugin, MyTouch and browser checks below.
                    if (user.UserGroup <= 0 || user.UserGroup > 60)
                    {
                        Logger.LogError("Benutzergruppe '" + user.UserGroup + "' liegt außerhalb des Gültigkeitsbereichs bei Benutzer '" + user.ToString() + "'.", Logger.ErrorType.Fatal, "kfusergoor", Logger.ItemType.User, user.ID);
                        valid = false;
                    }

                    bool passwordValid = ValidatePassword(user, passwordError);
                    if (!Program.IgnorePasswordPolicy)
                    {
                        // Only a failing password is copied into valid, and only while valid is
                        // still true, so this can only turn the result to false.
                        if (valid && !passwordValid)
                        {
                            valid = passwordValid;
                        }
                    }
                }
            }
            else
            {
                // An empty or null user list is logged as a warning yet still makes the project
                // invalid. Templates, floors, rooms, devices and menus below follow the same rule.
                Logger.LogError("Keine Benutzer vorhanden.", Logger.ErrorType.Warning, "kwnousers");
                valid = false;
            }


            Logger.LogInfo("START validate templates");
            if (templates == null || templates.Count == 0)
            {
                Logger.LogError("Keine Templates vorhanden.", Logger.ErrorType.Warning, "kwnotempl");
                valid = false;
            }

            Logger.LogInfo("START validate floors");
            if (floors != null && floors.Count > 0)
            {

                #region Validate floors

                // All floors must have a valid parent floor.
                List<long> floorIDList = new List<long>();

                // Each ID is checked against those seen so far, so the IDs 5, 5, 5 produce two
                // duplicate reports.
                foreach (Floor floor in floors)
                {
                    if (floorIDList.Contains(floor.ID))
                    {
                        Logger.LogError("FloorID (" + floor.ID + ") ist doppelt.", Logger.ErrorType.Fatal, "kfdoubfloo", Logger.ItemType.Floor, floor.ID);
                        valid = false;
                    }
                    floorIDList.Add(floor.ID);

                    // ParentID 0 marks a top-level floor, which must then appear among RootFloors.
                    // Any other parent must be one of the given floors.
                    if (floor.ParentID == 0)
                    {
                        if (Floor.GetFloorByID(floor.ID, OutputFiles.BuildingStructure.RootFloors) == null)
                        {
                            Logger.LogError("Floor " + floor + ": Elternfloor nicht registriert", Logger.ErrorType.Fatal, "kffloopar", Logger.ItemType.Floor, floor.ID);
                            valid = false;
                        }
                    }
                    else
                    {
                        if (Floor.GetFloorByID(floor.ParentID, floors) == null)
                        {
                            Logger.LogError("Floor " + floor + ": Elternfloor nicht gefunden", Logger.ErrorType.Fatal, "kffloopar", Logger.ItemType.Floor, floor.ID);
                            valid = false;
                        }
                    }
                    // A floor that names itself as parent passes the lookup above, so this case
                    // needs its own check.
                    if (floor.ID == floor.ParentID)
                    {
                        Logger.LogError("Floor " + floor + ": darf kein eigener Elternfloor sein", Logger.ErrorType.Fatal, "kfflooown", Logger.ItemType.Floor, floor.ID);
                        valid = false;
                    }
                }

                // All floors must not contain rooms and floors!
                foreach (Floor floor in floors)
                {
                    // Recurses into child floors and only logs; it does not change valid.
                    CheckFloorsRecursive(floor);
                }

                #endregion

            }
            else
            {
                Logger.LogError("Keine Floors vorhanden.", Logger.ErrorType.Warning, "kwnofloo");
                valid = false;
            }

            Logger.LogInfo("START validate rooms");

            #region Validate rooms
            if (rooms != null && rooms.Count > 0)
            {
                // All rooms must have a valid parent floor.
                List<long> roomIDList = new List<long>();

                foreach (Room room in rooms)
                {
                    if (roomIDList.Contains(room.ID))
                    {
                        Logger.LogError("RaumID (" + room.ID + ") ist doppelt.", Logger.ErrorType.Fatal, "kfdoubroom", Logger.ItemType.Room, room.ID);
                        valid = false;
                    }
                    roomIDList.Add(room.ID);

                    // A room's FloorID must match one of the given floors.
                    if (Floor.GetFloorByID(room.FloorID, floors) == null)
                    {
                        Logger.LogError("Raum " + room + ": Elternraum nicht gefunden.", Logger.ErrorType.Fatal, "kfroompar", Logger.ItemType.Room, room.ID);
                        valid = false;
                    }
                }
                // All floors must not contain rooms and floors!
                foreach (Floor floor in floors)
                {
                    CheckFloorsRecursive(floor);
                }
            }
            else
            {
                Logger.LogError("Keine Räume vorhanden.", Logger.ErrorType.Warning, "kwnoroom");
                valid = false;
            }

            #endregion

            Logger.LogInfo("START validate devices");

            #region Validate Devices

            if (devices != null && devices.Count > 0)
            {
                foreach (Device device in devices)
                {
                    foreach (Slot slot in device.TplToSlotIDs.Keys)
                    {
                        // Only required slots stored with ID 0 fail. Slots skipped with "-" never
                        // reach this loop, and optional slots may stay 0.
                        if (device.TplToSlotIDs[slot] == 0 && slot.Required)
                        {
                            Logger.LogError("Slot " + slot.ToString() + " im Gerät " + device.ToString() + " ist nicht verbunden.", Logger.ErrorType.Fatal, "kwslotcon", Logger.ItemType.Device, device.ID);
                            valid = false;
                        }
                    }

                    // Check if parameter values are between it's min/max 
                    // contraints
                    foreach (Parameter parameter in device.Tpl2Params.Keys)
                    {

                        if (parameter.Type == Quadconverter.Datatypes.Parameter.ParameterType.Float ||
                            parameter.Type == Quadconverter.Datatypes.Parameter.ParameterType.Integer)
                        {
                            double paramValue = 0;

                            // Values are parsed with the invariant culture, so "1.5" reads the
                            // same on any machine, and values that don't parse are skipped. An
                            // out-of-range value, e.g. "150" with MaxValue 100, gives only a
                            // warning and leaves valid unchanged.
                            if (double.TryParse(device.Tpl2Params[parameter], NumberStyles.Float, NumberFormatInfo.InvariantInfo ,out paramValue))
                            {
                                if (paramValue < parameter.MinValue ||
                                    paramValue > parameter.MaxValue)
                                {
                                    Logger.LogError("Wert " + parameter.ID + " im Gerät " + device.ToString() + " nicht in den Min/Max Grenzen.( " + parameter.MinValue.ToString() + " <= " + paramValue + " <= " + parameter.MaxValue.ToString() + " )",
                                                    Logger.ErrorType.Warning, "kwparamvalueminmax", Logger.ItemType.Device, device.ID);
                                }
                            }
                        }
                    }

                    // Device.Read leaves TimerID at 0 when timerid is missing or unparsable, which
                    // is fatal once the timer is switched on.
                    if(device.HasTimer && 0 == device.TimerID)
                    {
                        Logger.LogError("TimerID=0 in Gerät: " + device.ToString(), Logger.ErrorType.Fatal, "kfdevtim", Logger.ItemType.Device, device.ID);
                        valid = false;
                    }

                }
            }
            else
            {
                Logger.LogError("Keine Geräte vorhanden.", Logger.ErrorType.Warning, "kwnodev");
                valid = false;
            }

            #endregion

            Logger.LogInfo("START validate functions");

            #region Validate Functions

            // Functions are checked only when the collection exists; unlike devices or menus, an
            // absent list is not an error.
            if (OutputFiles.Functions.Instances != null)
            {
                foreach (Function function in OutputFiles.Functions.Instances)
                {
                    if (function.FunctionDevices != null)
                        foreach (FunctionDevice functiondevice in function.FunctionDevices)
                        {
                            // Each function device must point at an ID present in the device
                            // collection.
                            if (Device.GetDeviceByID(functiondevice.DeviceID, devices) == null)
                            {
                                Logger.LogError("Konnte Gerät '" + functiondevice.DeviceID + "' für Funktion '" + function.Caption + "' nicht finden.", Logger.ErrorType.Fatal, "kffundevnf", Logger.ItemType.Function, function.ID);
                                valid = false;
                            }
                        }
                }
            }


            #endregion

            Logger.LogInfo("START validate menus");

            #region Validate Menus

            if (OutputFiles.Menus.Instances != null && OutputFiles.Menus.Instances.Count > 0)
            {
                foreach (Datatypes.Menu menu in OutputFiles.Menus.Instances )
                {
                    // The reference that must exist depends on List: 2 needs the room, 3 the
                    // function and 4 the floor. For other List values the lookup still runs, but
                    // its result is ignored.
                    if (Room.GetRoomByID(menu.RoomID, rooms) == null && menu.List==2)
                    {
                        Logger.LogError("Menue " + menu.ToString() + ": Raum nicht gefunden.", Logger.ErrorType.Fatal, "kfmenuroom", Logger.ItemType.Menu, menu.ID);
                        valid = false;
                    }
                    if (Floor.GetFloorByID(menu.FloorID, floors) == null && menu.List == 4)
                    {
                        Logger.LogError("Menue " + menu.ToString() + ": Gebäudeteil nicht gefunden.", Logger.ErrorType.Fatal, "kfmenufloor", Logger.ItemType.Menu, menu.ID);
                        valid = false;
                    }
                    // The function is looked up by the string form of its ID.
                    if (Function.GetFunctionByID(menu.FunctionID.ToString(), OutputFiles.Functions.Instances) == null && menu.List == 3)
                    {
                        Logger.LogError("Menue " + menu.ToString() + ": Funktion nicht gefunden.", Logger.ErrorType.Fatal, "kfmenufunc", Logger.ItemType.Menu, menu.ID);
                        valid = false;
                    }
                    if (menu.Icon == null || menu.Icon == "")
                    {
                        Logger.LogError("Menue " + menu.ToString() + ": Symbol fehlt.", Logger.ErrorType.Fatal, "kfmenusymnf", Logger.ItemType.Menu, menu.ID);
                        valid = false;
                    }
                    // An empty url0 in URL mode 1 is logged as fatal but does not change valid;
                    // the MyTouch and browser checks below do the same.
                    if (menu.UrlMode == 1)
                    {
                        if ((menu.Url0 == null) || (menu.Url0 == ""))
                        {
                            Logger.LogError("URL des Browser ist ungültig", Logger.ErrorType.Fatal, "kfbrowsempty", Logger.ItemType.Menu, menu.ID);
                        }
                    }
                }
            }
            else
            {
                Logger.LogError("Kein Menü vorhanden.", Logger.ErrorType.Warning, "kwnomenu");
                valid = false;
            }

            #endregion

            Logger.LogInfo("START validate plugins");

            #region Validate Plugins

            if ((OutputFiles.Plugins.ProjectPlugins != null) && (OutputFiles.Plugins.ProjectPlugins.Count > 0))
            {
                foreach (Plugin pi in OutputFiles.Plugins.ProjectPlugins)
                {

                    // Plugins with an instance count of 0 are not checked.
                    if (pi.InstanceCount > 0)
                    {
                        // Index n counts the instances whose usergroup bit n-1 is set. Index 0
                        // tests the mask (2 << -1) / 2 and is skipped by the loop over indices
                        // 1 to 60 below.
                        int[] ug = new int[61];
                        int ugMax = 0;

                        for (int i = 0; i < ug.Length; i++)
                            ug[i] = 0;

                        foreach (PluginInstance pii in OutputFiles.Plugins.Instances)
                        {
                            // Only instances whose ParentPlugin is this very plugin object are
                            // counted.
                            if (pii.ParentPlugin == pi)
                            {
                                for (int n = 0; n < ug.Length; n++)
                                    ug[n] += (pii.UserGroups & ((ulong)2 << n - 1) / 2) > 0 ? 1 : 0;
                            }
                        }
                        string messageUG = "";

                        // Collects each group whose count exceeds the limit and tracks the highest
                        // count. For example, limit 2 with three instances in group 3 gives
                        // ug[3]=3, messageUG "3, " and ugMax 3.
                        for (int i = 1; i < ug.Length; i++)
                        {
                            if (ugMax < ug[i])
                                ugMax = ug[i];
                            if (ug[i] > pi.InstanceCount)
                                messageUG += i.ToString() + ", ";
                        }
                        // When ugMax is above the limit, at least one group was listed, so
                        // messageUG ends in ", " and trimming those two characters cannot go
                        // negative. Every instance of the plugin is reported, including those
                        // outside the listed groups.
                        if (ugMax > pi.InstanceCount)
                        {
                            foreach (PluginInstance pii in OutputFiles.Plugins.Instances)
                            {
                                if (pii.ParentPlugin == pi)
                                {
                                    Logger.LogError("Maximale Anzahl bei Instanzen eines Plugins überschritten", Logger.ErrorType.Fatal, "kfmaxplug", Logger.ItemType.Plugin, pii.ID, messageUG.Substring(0, messageUG.Length - 2));
                                }
                            }
                        }
                    }
                }
            }

            #endregion

            Logger.LogInfo("START validate MyTouchButtons");

            #region Validate MyTouch

            if ((OutputFiles.MyTouch.Instances != null) && (OutputFiles.MyTouch.Instances.Count > 0))
            {
                // Counts, for each group from 1 to 60, how many MyTouch definitions include it,
                // using the same bit mapping as the plugin check.
                int[] ug = new int[61];
                ulong multiMyTouch = 0;

                for (int i = 0; i < ug.Length; i++)
                    ug[i] = 0;

                foreach (MyTouchButtons mtb in OutputFiles.MyTouch.Instances)
                {
                    for (int n = 0; n < ug.Length; n++)
                        ug[n] += (mtb.UserGroups & ((ulong)2 << n - 1) / 2) > 0 ? 1 : 0;

                    foreach (Datatypes.MyTouchButton btn in mtb.Buttons)
                    {
                        if (btn.Icon == null || btn.Icon == "")
                        {
                            Logger.LogError("MyTouchbutton " + btn.ToString() + ": Symbol fehlt.", Logger.ErrorType.Fatal, "kfmytosymnf", Logger.ItemType.MyTouchButton, btn.ID);
                            valid = false;
                        }
                        if (btn.UrlMode == 1)
                        {
                            if ((btn.Url0 == null) || (btn.Url0 == ""))
                            {
                                Logger.LogError("URL des Browser ist ungültig", Logger.ErrorType.Fatal, "kfbrowsempty", Logger.ItemType.MyTouchButton, btn.ID);
                            }
                        }
                    }
                }
                for (int i = 1; i < ug.Length; i++)
                {
                    // Groups held by more than one definition get their bit set; e.g. two
                    // definitions that both hold group 3 set bit 2, value 4.
                    if (ug[i] > 1)
                        multiMyTouch |= ((ulong)2 << i - 1) / 2;
                }

                if (multiMyTouch >= 1)
                {
                    // Every definition that shares any over-assigned group is reported, so both
                    // sides of a clash get an entry.
                    foreach (MyTouchButtons mtb in OutputFiles.MyTouch.Instances)
                    {
                        if ((mtb.UserGroups & multiMyTouch) != 0)
                            Logger.LogError("Mehr als ein MyTouch pro Benutzer definiert", Logger.ErrorType.Fatal, "kfmaxmyto", Logger.ItemType.MyTouchButton, mtb.ID);
                    }
                }
            }

            #endregion

            Logger.LogInfo("START validate Browsers");

            #region Validate Browsers

            if ((OutputFiles.Browsers.Instances != null) && (OutputFiles.Browsers.Instances.Count > 0))
            {
                // Counts browsers per user group the same way as for MyTouch: at most one browser
                // per group is allowed.
                int[] ug = new int[61];
                ulong multiBrowserInstances = 0;

                for (int i = 0; i < ug.Length; i++)
                    ug[i] = 0;

                foreach (Browser b in OutputFiles.Browsers.Instances)
                {
                    for (int n = 0; n < ug.Length; n++)
                        ug[n] += (b.UserGroups & ((ulong)2 << n - 1) / 2) > 0 ? 1 : 0;
                    if (b.UrlMode == 1)
                    {
                        if ((b.Url0 == null) || (b.Url0 == ""))
                        {
                            Logger.LogError("URL des Browser ist ungültig", Logger.ErrorType.Fatal, "kfbrowsempty", Logger.ItemType.Browser, b.ID);
                        }
                    }
                }
                for (int i = 1; i < ug.Length; i++)
                {
                    if (ug[i] > 1)
                        multiBrowserInstances |= ((ulong)2 << i - 1) / 2;
                }

                // The mask is nonzero exactly when some group has two or more browsers.
                if (multiBrowserInstances >= 1)
                {
                    foreach (Browser b in OutputFiles.Browsers.Instances)
                    {
                        if ((b.UserGroups & multiBrowserInstances) != 0)
                            Logger.LogError("Mehr als ein Browser pro Benutzer definiert", Logger.ErrorType.Fatal, "kfmaxbrow", Logger.ItemType.Browser, b.ID);
                    }
                }
            }
            #endregion

            return valid;
        }

        /// <summary>
        /// Only checks that the file loads as well-formed XML; the loaded document is discarded.
        /// </summary>
        internal static bool ValidateXML(string filename)
        {
            // Try to load the given XML file to check for validity
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the load from fetching external resources such as
                // referenced DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(filename);
            }
            catch (Exception e)
            {
                // Any exception, including a missing file, is logged with its full text and
                // returns false.
                Logger.LogError("XML- Datei '" + filename + "' ist ungültig (" + e.ToString() + ")", Logger.ErrorType.Fatal, "kfxmlval");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A Floor must not contain both child floors and rooms
        /// </summary>
        /// <param name="floor"></param>
        private static void CheckFloorsRecursive(Floor floor)
        {
            // Logs only; the caller's result is not affected. The check asks only whether this
            // floor holds both child floors and rooms.
            if ((floor.ChildFloors.Count > 0) && (floor.ChildRooms.Count > 0))
            {
                Logger.LogError("Ebene enthält Ebenen und Räume", Logger.ErrorType.Fatal, "kfflooroom", Logger.ItemType.Floor, floor.ID);
            }

            // Recursion depth follows the nesting of floors.
            foreach (Floor subFloor in floor.ChildFloors)
            {
                CheckFloorsRecursive(subFloor);
            }
        }

        /// <summary>
        /// Validates if the users password is complex enough.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="errorType">Type of the error.</param>
        /// <returns>
        /// Returns if the password is valid.
        /// </returns>
        private static bool ValidatePassword(User user, Logger.ErrorType errorType = Logger.ErrorType.Fatal)
        {
            PasswordStrength passwordStrength = PasswordValidator.Validate(user.Password, user.Name);
            // Any strength above Invalid is accepted.
            bool isPasswordValid = passwordStrength > PasswordStrength.Invalid;

            if (false == isPasswordValid)
            {
                // errorType decides whether the entry is a warning or fatal; the caller decides
                // separately whether the result counts.
                Logger.LogError("Password invalid!", errorType, "kfpwdinvalid", Logger.ItemType.User, user.ID);
            }

            return isPasswordValid;
        }
    }
}
