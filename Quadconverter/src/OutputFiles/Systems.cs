/*
 * Builds the pipe-separated text files in the quad system folder. They map objects to user-group
 * values and internal IDs to external ones, and they hold the user and index registries. Write
 * builds every file except index_fix in one pass, reading the ID maps on Converter, the group maps
 * on Plugins, the device list and the users from Reader. Register builds index_fix from the Files
 * and PublicFiles lists, which other code fills (Templates adds each client_templates.xml it
 * writes), so index_fix holds only the paths added before Register runs. Each writer collects its
 * lines in memory and passes them with its target path to FileIO.WriteToFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// Die Klasse enthält alle Dateien welche für die Systemverwaltung von Bedeutung
    /// sind.
    /// </summary>
    internal static class Systems 
    {
        /// <summary>
        /// Gibt das Verzeichnis an wo sich alle Systemdateien befinden.
        /// </summary>
        internal const string SystemDir = "\\hsupload\\quad\\system\\";

        /// <summary>
        /// Each constant is the full path of one output file under SystemDir; the writer of the
        /// same name passes it to FileIO.WriteToFile.
        /// </summary>
        private const string user_ko_file          = SystemDir + "user_ko.txt";
        private const string user_arch_file        = SystemDir + "user_arch.txt";
        private const string user_msg_file         = SystemDir + "user_msg.txt";
        private const string user_camarch_file     = SystemDir + "user_camarch.txt";
        private const string user_scene_file       = SystemDir + "user_szene.txt";
        private const string user_sequence_file    = SystemDir + "user_sequenz.txt";
        private const string trans_ko_file         = SystemDir + "trans_ko.txt";
        private const string trans_arch_file       = SystemDir + "trans_arch.txt";
        private const string trans_msg_file        = SystemDir + "trans_msg.txt";
        private const string trans_camarch_file    = SystemDir + "trans_camarch.txt";
        private const string trans_scene_file      = SystemDir + "trans_szene.txt";
        private const string trans_sequence_file   = SystemDir + "trans_sequenz.txt";
        private const string user_stamm_file        = SystemDir + "user_stamm.txt";
        private const string index_var_file        = SystemDir + "index_var.txt";
        private const string index_fix_file        = SystemDir + "index_fix.txt";
        private const string user_uhr_file         = SystemDir + "user_uhr.txt";

        static Systems()
        {
            // Both lists start empty and keep the same instance for the whole run, because their
            // setters are private and only set here; other code adds to them directly.
            Files = new List<String>();
            PublicFiles = new List<String>();
        }

        /// <summary>
        /// Enthält alle Dateien welche veröffentlicht werden.
        /// </summary>
        internal static List<String> Files
        {
            get; private set;
        }

        /// <summary>
        /// Enthält alle der Öffentlichkeitsberechtigung unterliegenden Dateien.
        /// </summary>
        internal static List<String> PublicFiles
        {
            get; private set;
        }

        /// <summary>
        /// Gibt alle Systemdateien aus.
        /// </summary>
        public static void Write()
        {
            // user_ko.txt
            Systems.write_user_ko(Converter.COsToUsergroups);
            // trans_ko.txt
            Systems.write_trans_ko(Converter.COsToUsergroups);
            // trans_arch.txt
            Systems.write_trans_arch(Plugins.ArchivesToUserGroups);
            // user_arch.txt
            Systems.write_user_arch(Plugins.ArchivesToUserGroups);
            // trans_msg.txt
            Systems.write_trans_msg(Plugins.MessagesToUserGroups);
            // user_msg.txt
            Systems.write_user_msg(Plugins.MessagesToUserGroups);
            // trans_camarch.txt
            Systems.write_trans_camarch(Plugins.CameraArchivesToUserGroups);
            // user_camarch.txt
            Systems.write_user_camarch(Plugins.CameraArchivesToUserGroups);
            // trans_szene.txt
            Systems.write_trans_scene(Converter.ScenesToUsergroups);
            // user_szene.txt
            Systems.write_user_scenes(Converter.ScenesToUsergroups);
            // trans_sequenz.txt
            Systems.write_trans_sequence(Converter.SequencesToUsergroups);
            // user_sequenz.txt
            Systems.write_user_sequences(Converter.SequencesToUsergroups);
            // user_stamm.txt
            Systems.write_user_stamm(Reader.Users);
            // index_var.txt
            Systems.write_index_var(Reader.Users);
            // user_uhr.txt
            Systems.write_user_uhr();
        }

        /// <summary>
        /// Gibt noch die Registrierungsdatei aus.
        /// </summary>
        public static void Register()
        {
            // index_fix.txt
            Systems.write_index_fix(Reader.Users);
        }

        /// <summary>
        /// Writes one line per object id as internalID|groups|groups, with the same group value in
        /// both columns. After those come one line per generated logic slot of each device that has
        /// HSLogic, with a fixed constant in both group columns.
        /// </summary>
        private static void write_user_ko(Dictionary<long, ulong> kosToUsergroups)
        {
            var output = new List<String>();
            long internalID;

            // An id with no match in InternalToExternalCOs is written with internal ID 0. If
            // several internal keys map to the same external id, the last one enumerated wins. The
            // whole map is scanned for each id, so the cost grows with the product of the two
            // sizes.
            foreach (long id in kosToUsergroups.Keys)
            {
                // Reset for each id so that a match from the previous id is not carried over.
                internalID = 0;
                // Interne ID suchen, weil sich eventuell welche geändert haben könnten
                foreach (long key in Converter.InternalToExternalCOs.Keys)
                {
                    if (Converter.InternalToExternalCOs[key] == id)
                        internalID = key;
                }
                output.Add(String.Join(
                    "|",
                    new string[] { internalID.ToString(), kosToUsergroups[id].ToString(), kosToUsergroups[id].ToString() }
                ));
            }
            // Slots skip the ID lookup and use their own id directly.
            foreach (Device device in Devices.Instances)
            {
                if (device.HSLogic != null)
                {
                    foreach(GeneratedSlot slot in device.HSLogic.slotList)
                    {
                        output.Add(String.Join(
                        "|",
                        new string[] { slot.id.ToString(), 1152921504606846975.ToString(), 1152921504606846975.ToString() }
                        ));
                    }
                }
            }
            FileIO.WriteToFile(output, user_ko_file);
        }

        /// <summary>
        /// Writes id|groups|groups for each key in dictionary order; ids are written as given, with
        /// no translation to internal IDs.
        /// </summary>
        private static void write_user_arch(Dictionary<long, ulong> archivesToUsergroups)
        {
            var output = new List<String>();

            foreach (long id in archivesToUsergroups.Keys)
            {
                output.Add(String.Join(
                    "|",
                    new string[] { id.ToString(), archivesToUsergroups[id].ToString(), archivesToUsergroups[id].ToString() }
                ));
            }
            FileIO.WriteToFile(output, user_arch_file);
        }

        /// <summary>
        /// Same line layout as the archive file, for message entries.
        /// </summary>
        private static void write_user_msg(Dictionary<long, ulong> messagesToUsergroups)
        {
            var output = new List<String>();

            foreach (long id in messagesToUsergroups.Keys)
            {
                output.Add(String.Join(
                    "|",
                    new string[] { id.ToString(), messagesToUsergroups[id].ToString(), messagesToUsergroups[id].ToString() }
                ));
            }
            FileIO.WriteToFile(output, user_msg_file);
        }

        /// <summary>
        /// Same line layout, for camera archive entries.
        /// </summary>
        private static void write_user_camarch(Dictionary<long, ulong> cameraArchivesToUsergroups)
        {
            var output = new List<String>();

            foreach (long id in cameraArchivesToUsergroups.Keys)
            {
                output.Add(String.Join(
                    "|",
                    new string[] { id.ToString(), cameraArchivesToUsergroups[id].ToString(), cameraArchivesToUsergroups[id].ToString() }
                ));
            }
            FileIO.WriteToFile(output, user_camarch_file);
        }

        /// <summary>
        /// Same line layout, for scene entries.
        /// </summary>
        private static void write_user_scenes(Dictionary<long, ulong> scenesToUsergroups)
        {
            var output = new List<String>();

            foreach (long id in scenesToUsergroups.Keys)
            {
                output.Add(String.Join(
                    "|",
                    new string[] { id.ToString(), scenesToUsergroups[id].ToString(), scenesToUsergroups[id].ToString() }
                ));
            }
            FileIO.WriteToFile(output, user_scene_file);
        }

        /// <summary>
        /// Same line layout, for sequence entries.
        /// </summary>
        private static void write_user_sequences(Dictionary<long, ulong> sequencesToUsergroups)
        {
            var output = new List<String>();

            foreach (long id in sequencesToUsergroups.Keys)
            {
                output.Add(String.Join(
                    "|",
                    new string[] { id.ToString(), sequencesToUsergroups[id].ToString(), sequencesToUsergroups[id].ToString() }
                ));
            }
            FileIO.WriteToFile(output, user_sequence_file);
        }

        /// <summary>
        /// Writes internalID|externalID pairs using the same reverse search as write_user_ko, so an
        /// unmatched id again appears as 0. Each generated slot maps to itself; slot 1234, for
        /// example, gives 1234|1234.
        /// </summary>
        private static void write_trans_ko(Dictionary<long, ulong> kosToUsergroups)
        {
            var output = new List<String>();
            long internalID;

            foreach (long id in kosToUsergroups.Keys)
            {
                // Interne ID suchen, weil sich eventuell welche geändert haben könnten
                internalID = 0;
                foreach (long key in Converter.InternalToExternalCOs.Keys)
                {
                    if (Converter.InternalToExternalCOs[key] == id)
                        internalID = key;
                }
                output.Add(String.Join(
                    "|",
                    new string[] { internalID.ToString(), id.ToString() }
                ));
            }
            foreach (Device device in Devices.Instances)
            {
                if (device.HSLogic != null)
                {
                    foreach (GeneratedSlot slot in device.HSLogic.slotList)
                    {
                        output.Add(String.Join(
                        "|",
                        new string[] { slot.id.ToString(), slot.id.ToString() }
                        ));
                    }
                }
            }
            FileIO.WriteToFile(output, trans_ko_file);
        }

        /// <summary>
        /// The group map is keyed by message-level IDs. Integer division by 100 drops the last two
        /// digits to get the archive, so 4203 and 4217 both give archive 42, which is written once.
        /// </summary>
        private static void write_trans_arch(Dictionary<long, ulong> archivesToUsergroups)
        {
            var output = new List<String>();
            var archiveIDs = new List<long>();
            long archiveID;

            foreach (long messageID in archivesToUsergroups.Keys)
            {
                archiveID = messageID / (long)Math.Pow(10, 2);
                // The list keeps the order in which archives first appear and drops repeats, so
                // each archive gets exactly one line.
                if (!archiveIDs.Contains(archiveID))
                    archiveIDs.Add(archiveID);
            }
            foreach (long id in archiveIDs)
            {
                if (Converter.InternalToExternalArchives.ContainsKey(id))
                {
                    output.Add(String.Join(
                             "|",
                             new string[] { id.ToString(), Converter.InternalToExternalArchives[id].ToString() }
                         ));
                }
                else
                {
                    // An archive with no external ID is logged as fatal and left out of the file,
                    // and the loop goes on with the remaining archives.
                    Logger.LogError("Konnte Archiv " + id.ToString() + " nicht finden.", Logger.ErrorType.Fatal, "kfarcnf2", Logger.ItemType.Archive, id);
                }
            }
            FileIO.WriteToFile(output, trans_arch_file);
        }

        /// <summary>
        /// Unlike archives, message keys are looked up directly; a key with no external ID is
        /// logged as fatal and skipped.
        /// </summary>
        private static void write_trans_msg(Dictionary<long, ulong> messagesToUsergroups)
        {
            var output = new List<String>();
            foreach (long id in messagesToUsergroups.Keys)
            {
                if (Converter.InternalToExternalMessages.ContainsKey(id))
                {
                    output.Add(String.Join(
                             "|",
                             new string[] { id.ToString(), Converter.InternalToExternalMessages[id].ToString() }
                         ));
                }
                else
                {
                    Logger.LogError("Konnte Nachrichtenarchiv " + id.ToString() + " nicht finden.", Logger.ErrorType.Fatal, "kfmsgnf2", Logger.ItemType.MsgArchive, id);
                }
            }
            FileIO.WriteToFile(output, trans_msg_file);

        }

        /// <summary>
        /// A camera archive with no external ID is skipped without any log entry.
        /// </summary>
        private static void write_trans_camarch(Dictionary<long, ulong> cameraArchivesToUsergroups)
        {
            var output = new List<String>();
            foreach (long id in cameraArchivesToUsergroups.Keys)
            {
                if (Converter.InternalToExternalCamArchives.ContainsKey(id))
                {
                    output.Add(String.Join(
                        "|",
                        new string[] { id.ToString(), Converter.InternalToExternalCamArchives[id].ToString() }
                    ));
                }
            }
            FileIO.WriteToFile(output, trans_camarch_file);
        }

        /// <summary>
        /// A scene with no external ID is logged as fatal, with no item type, and left out.
        /// </summary>
        private static void write_trans_scene(Dictionary<long, ulong> scenesToUsergroups)
        {
            var output = new List<String>();
            foreach (long id in scenesToUsergroups.Keys)
            {
                if (Converter.InternalToExternalScenes.ContainsKey(id))
                {
                    output.Add(String.Join(
                        "|",
                        new string[] { id.ToString(), Converter.InternalToExternalScenes[id].ToString() }
                    ));
                }
                else
                {
                    Logger.LogError("Konnte Szene " + id.ToString() + " nicht finden.", Logger.ErrorType.Fatal, "kfscenf", Logger.ItemType.None, id);
                }
            }
            FileIO.WriteToFile(output, trans_scene_file);
        }

        /// <summary>
        /// A sequence with no external ID is logged as fatal, with no item type, and left out.
        /// </summary>
        private static void write_trans_sequence(Dictionary<long, ulong> sequencesToUsergroups)
        {
            var output = new List<String>();
            foreach (long id in sequencesToUsergroups.Keys)
            {
                if (Converter.InternalToExternalSequences.ContainsKey(id))
                {
                    output.Add(String.Join(
                         "|",
                         new string[] { id.ToString(), Converter.InternalToExternalSequences[id].ToString() }
                     ));
                }
                else
                {
                    Logger.LogError("Konnte Sequenz " + id.ToString() + " nicht finden.", Logger.ErrorType.Fatal, "kfseqnf", Logger.ItemType.None, id);
                }
            }
            FileIO.WriteToFile(output, trans_sequence_file);

        }

        /// <summary>
        /// Writes "name"|"password"|group|su|rsu|rsy|rno for each user, each flag as 1 or 0; a user
        /// with only su set, for example, ends in |1|0|0|0. Name and password are wrapped in quotes
        /// exactly as they are.
        /// </summary>
        private static void write_user_stamm(ICollection<User> users)
        {
            var output = new List<String>();
            foreach (User user in users)
            {
                if (!String.IsNullOrEmpty(user.Name))
                {
                    output.Add(
                        String.Join(
                             "|",
                             new string[] { "\"" + user.Name + "\"", "\"" + user.Password + "\"", user.UserGroup.ToString(), user.su ? "1" : "0", user.rsu ? "1" : "0", user.rsy ? "1" : "0", user.rno ? "1" : "0" }
                         )
                    );
                }
                else
                {
                    // A user with no name is logged as fatal and gets no line, so the file can
                    // have fewer lines than there are users.
                    Logger.LogError("Benutzername für " + user.Caption + " ist nicht definiert.", Logger.ErrorType.Fatal, "kfusernd", Logger.ItemType.User, user.ID);
                }
            }
            FileIO.WriteToFile(output, user_stamm_file);
        }

        /// <summary>
        /// For each distinct user group, in the order the groups first appear, writes four registry
        /// lines (favorites, settings, urls, registeredsettings) with the group's bit mask in both
        /// columns. It then writes one line per plugin instance for that instance's userdef file.
        /// </summary>
        private static void write_index_var(ICollection<User> users)
        {
            var usedUserGroups = new List<ulong>();
            var output = new List<String>();

            // Benutzergruppenregistry
            foreach (User user in users)
            {
                // The mask is 2 to the power of the group number, shifted right once, so group g
                // sets bit g-1: group 1 gives 1, group 3 gives 8>>1 = 4, and group 0 gives 0.
                if (!usedUserGroups.Contains(user.UserGroup))
                {
                    output.Add(String.Join(
                        "|",
                        new string[] { "\"" + "favorites/usergroup_" + user.UserGroup.ToString() + ".xml\"", ((ulong)(Math.Pow(2, user.UserGroup))>>1).ToString(), ((ulong)(Math.Pow(2, user.UserGroup))>>1).ToString() }
                    ));
                    output.Add(String.Join(
                        "|",
                        new string[] { "\"" + "settings/usergroup_" + user.UserGroup.ToString() + ".xml\"", ((ulong)(Math.Pow(2, user.UserGroup)) >> 1).ToString(), ((ulong)(Math.Pow(2, user.UserGroup)) >> 1).ToString() }
                    ));
                    output.Add(String.Join(
                        "|",
                        new string[] { "\"" + "urls/usergroup_" + user.UserGroup.ToString() + ".xml\"", ((ulong)(Math.Pow(2, user.UserGroup)) >> 1).ToString(), ((ulong)(Math.Pow(2, user.UserGroup)) >> 1).ToString() }
                    ));
                    output.Add(String.Join(
                        "|",
                        new string[] { "\"" + "registeredsettings/usergroup_" + user.UserGroup.ToString() + ".xml\"", ((ulong)(Math.Pow(2, user.UserGroup)) >> 1).ToString(), ((ulong)(Math.Pow(2, user.UserGroup)) >> 1).ToString() }
                    ));
                    // Recording the group here stops later users of the same group from repeating
                    // the four lines.
                    usedUserGroups.Add(user.UserGroup);
                }

            }

            // Benutzerdefinierter Teil
            foreach (PluginInstance instance in Plugins.Instances)
            {
                // The instance's UserGroups value is written unchanged in both columns; no shift
                // is applied to it here.
                output.Add(String.Join(
                    "|",
                    new string[] { "\"" + "plugins/userdef/userdef" + instance.ID.ToString() + ".dat" + "\"", instance.UserGroups.ToString(), instance.UserGroups.ToString() }
                ));
            }
            FileIO.WriteToFile(output, index_var_file);

        }

        /// <summary>
        /// Builds one combined mask from every user's group and writes each registered file with
        /// it; public files get -1 in place of the mask.
        /// </summary>
        private static void write_index_fix(ICollection<User> users)
        {
            ulong all = 0;
            var output = new List<String>();

            foreach (User user in users)
            {
                // ORs in each group's bit using the same formula as write_index_var: users in
                // groups 1 and 3 give 1|4 = 5, and repeated groups change nothing.
                all |= ((ulong)Math.Pow(2, (user.UserGroup)))>>1;
            }


            foreach (string file in Systems.Files)
            {
                // Removes every \hsupload\ segment and turns backslashes into slashes, so
                // \hsupload\quad\client\d\client_templates.xml becomes
                // quad/client/d/client_templates.xml.
                output.Add(String.Join(
                        "|",
                        new string[] { "\"" + file.Replace("\\hsupload\\", "").Replace('\\', '/') + "\"", all.ToString() }
                    ));
            }
            // A file that is in both lists gets two lines, one with the mask and one with -1.
            foreach (string file in Systems.PublicFiles)
            {
                output.Add(String.Join(
                        "|",
                        new string[] { "\"" + file.Replace("\\hsupload\\", "").Replace('\\', '/') + "\"", "-1" }
                    ));
            }
            FileIO.WriteToFile(output, index_fix_file);

        }

        /// <summary>
        /// Writes timerID|groups|groups for each device that has a timer whose TimerID has an entry
        /// in TimerToUsergroups. Other timers are skipped without a log entry, and each device that
        /// shares a TimerID adds its own line.
        /// </summary>
        private static void write_user_uhr()
        {
            var output = new List<string>();

            foreach (Device device in Devices.Instances)
            {
                if (device.HasTimer)
                {
                    if (Converter.TimerToUsergroups.ContainsKey(device.TimerID))
                    {
                        output.Add(String.Join(
                            "|",
                            new string[] { device.TimerID.ToString(), Converter.TimerToUsergroups[device.TimerID].ToString(), Converter.TimerToUsergroups[device.TimerID].ToString() }
                        ));
                    }
                }
            }
            FileIO.WriteToFile(output, user_uhr_file);
        }
    }
}
