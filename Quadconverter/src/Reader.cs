/*
 * Loads the project XML into the output modules and the user list. Prepare points the template and
 * plugin modules at their data folders and must run before Read. Read only checks that the file
 * exists; ReadProject then walks the file once with a forward-only XmlReader. Each recognized
 * section goes to its module through a subtree reader, and each user element becomes a User. Read
 * returns true whenever the file exists, even when parsing then fails, because such failures are
 * logged as fatal and only end the walk early.
 */
namespace  Quadconverter {
using Datatypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

    public static class Reader {
        /// <summary>
        /// Nothing here clears Users, so each call to Read appends to the same collection.
        /// </summary>
        static Reader() {
            Users = new List<User>();
        }

        public static ICollection<User> Users { get; private set; }

        public static void Prepare() {
            // Both folders end in "data\", e.g. C:\a\quad\templates\data\; Path.Combine supplies
            // the separator for PluginPath, which has no trailing backslash.
            OutputFiles.Templates.ReadTemplatesPath(Path.Combine(
                    Program.TemplatePath, "data\\"));
            OutputFiles.Plugins.ReadPluginsPath(Path.Combine(Program.PluginPath,
                    "data\\"));
        }

        public static bool Read(string file) {
            var success = false;
            if (File.Exists(file)) {
                Logger.LogInfo("START ReadProject (" + file + ")");
                ReadProject(file);
                success = true;
            }
            return success;
        }

        private static void ReadProject(string file) {
            try {
                using (var reader = XmlReader.Create(file)) {
                    reader.MoveToContent();
                    // An empty root element has nothing to walk, so reading stops at once.
                    if (!reader.IsEmptyElement) {
                        while (reader.Read()) {
                            // Names are matched case-sensitively. Disposing a subtree reader
                            // leaves the main reader on the section's end tag, so elements inside
                            // a handled section never reach this switch.
                            if (reader.NodeType == XmlNodeType.Element) {
                                switch (reader.Name) {
                                case "user": {
                                    // Unlike the sections, a user element is read from the main
                                    // reader itself, not from a subtree.
                                    var user = User.Create(reader);
                                    Users.Add(user);
                                    Logger.LogInfo("READ user: "
                                            + user.ToString());
                                }
                                break;
                                case "devices":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.Devices.Read(subReader);
                                    }
                                    break;
                                case "rooms":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.BuildingStructure.Read(
                                                subReader);
                                    }
                                    break;
                                case "menues":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.Menus.Read(subReader);
                                    }
                                    break;
                                case "functions":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.Functions.Read(subReader);
                                    }
                                    break;
                                case "plugins":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.Plugins.Read(subReader);
                                    }
                                    break;
                                case "system":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.Cover.Read(subReader);
                                    }
                                    break;
                                case "mytouch":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.MyTouch.Read(subReader);
                                    }
                                    break;
                                case "browsers":
                                    using (var subReader = reader
                                            .ReadSubtree()) {
                                        OutputFiles.Browsers.Read(subReader);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Any exception ends the walk at that point and is recorded as fatal, which also
                // sets the global status to Errors; Read still returns true.
                Logger.LogError("Fehler beim Einlesen der project.xml ["
                        + file + "]: "
                        + ex.ToString(), Logger.ErrorType.Fatal,
                        "kfexcproj", Logger.ItemType.None, 0);
            }
        }
    }
}
