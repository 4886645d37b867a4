/*
 * Builds the client output. It merges per-design icon archives from the client folder and from
 * each used template into one archive per design and extension. It checks menu and MyTouch button
 * icons against the merged entries and merges language keys into one XML file. It also copies
 * design files and writes the project XML by calling each section writer in a fixed order.
 * Generated paths are recorded in Systems.Files relative to Program.OutputPath. The static
 * commonIcons set is filled from the design_0 XAML common archive while a non-zero design is
 * processed, and CheckMenuIcons treats its entries as present in any design.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Linq;

using ICSharpCode.SharpZipLib.Zip;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    public static class Client
    {
        #region Fields
        /// <summary>
        /// Relative client folder beneath the output root; prefixing Program.OutputPath gives the
        /// absolute path, while the relative form is what Systems.Files receives.
        /// </summary>
        internal const string ClientDir = "\\hsupload\\quad\\client\\";
        const string ProjectFile = "\\hsupload\\quad\\client\\client_project.xml";
        const string LanguageFile = "\\hsupload\\quad\\client\\client_language.xml";
        const string IconsArchive = "\\client_icons";
        const string IconsArchiveExtension = ".zip";
        /// <summary>
        /// Entry names from the design_0 XAML common-icons archive, filled by AddCommonIcons and
        /// consulted by CheckMenuIcons; static and never cleared here, so it accumulates over all
        /// processed designs.
        /// </summary>
        static ICollection<string> commonIcons = new HashSet<string>();
        #endregion
        
        #region Methods

        #region MergeIcons
        /// <summary>
        /// For each design, chooses the archive suffixes: design_0 gets five, producing separate
        /// archives such as icons.svg.zip and icons.png.zip, and every other design gets one empty
        /// suffix (icons.zip). For each suffix it collects the design's own archive plus each used
        /// template's matching archive under data\&lt;ID&gt;\&lt;design&gt;, skipping any that do
        /// not exist, and passes the list to the private overload for merging and checking.
        /// </summary>
        public static void MergeIcons(ICollection<Template> usedTemplates)
        {
            List<string> allIcons = new List<string>();
            List<string> extensions = new List<string>();
            string filename = "";
            string designFolder, targetFile;
            foreach (string design in Design.Designs)
            {
                allIcons.Clear();
                extensions.Clear();
                designFolder = Path.Combine(Program.ClientPath, design);
                // design_0 is split by format, so each format's icons end up in their own merged
                // archive.
                if (design == "design_0")
                {
                    extensions.Add(".svg");
                    extensions.Add(".xaml");
                    extensions.Add(".png");
                    extensions.Add(".ipad");
                    extensions.Add(".iphone");
                }
                else
                {
                    // An empty suffix makes the name icons.zip. Non-zero designs also pick up the
                    // common XAML icons from design_0: the archive is copied to the output only if
                    // the target is absent, and its entries are registered as common on every
                    // pass.
                    extensions.Add("");
                    // Replace swaps the design folder name for design_0, pointing at the sibling
                    // design_0 folder that holds the common archive.
                    filename = Path.Combine(designFolder.Replace(design, "design_0"), Program.XamlCommonIconsArchive);
                    if (File.Exists(filename))
                    {
                        targetFile = Program.OutputPath + ClientDir + "design_0" + "\\client_" + Program.XamlCommonIconsArchive;
                        if (!File.Exists(targetFile))
                        {
                            FileIO.CheckDirectory(targetFile);
                            File.Copy(filename, targetFile, true);
                        }
                        AddCommonIcons(filename, "design_0", ".xaml");
                    }
                }
                foreach (string extension in extensions)
                {
                    // allIcons is already cleared at the top of each design; design_0 also clears
                    // it per suffix so each format's archive gets only its own sources.
                    if (design == "design_0")
                    {
                        allIcons.Clear();
                    }
                    // Example: design_0 with suffix .png looks for <design folder>\icons.png.zip.
                    filename = Path.Combine(designFolder, "icons" + extension + IconsArchiveExtension);
                    if (File.Exists(filename))
                    {
                        allIcons.Add(filename);
                    }
                    
                    // merge Icons of each used template
                    foreach (Template template in usedTemplates)
                    {
                        filename = Path.Combine(Program.TemplatePath, "data\\" + template.ID + "\\" + design + "\\" + "icons" + extension + IconsArchiveExtension);
                        if (File.Exists(filename))
                        {
                            allIcons.Add(filename);
                        }
                    }
                    MergeIcons(allIcons, design, extension);
                }
            }
        }

        /// <summary>
        /// Merges the archives into
        /// &lt;ClientDir&gt;&lt;folder&gt;\client_icons&lt;extension&gt;.zip (design_0 with .svg
        /// gives ...\design_0\client_icons.svg.zip), records that path, and checks menu and MyTouch
        /// icons against the entry names returned by the merge.
        /// </summary>
        static void MergeIcons(ICollection<string> archives, string folder, string extension)
        {
            string targetFile = Path.Combine(Client.ClientDir, folder + IconsArchive + extension + IconsArchiveExtension);
            ICollection<string> allIcons = FileIO.MergeArchives(archives, targetFile);
            Systems.Files.Add(targetFile);
            CheckMenuIcons(Menus.Instances, allIcons, targetFile, folder, extension);
            CheckMyTouchIcons(MyTouch.Instances, allIcons, targetFile, folder);
        }

        /// <summary>
        /// Checks only when the archive path contains design_1 to design_6, or design_0 followed
        /// somewhere by svg. The other design_0 archives (xaml, png, ipad, iphone) return 0
        /// unchecked. Returns the number of menus whose derived icon name is neither common nor in
        /// this archive, logging a warning for each.
        /// </summary>
        static int CheckMenuIcons(ICollection<Menu> menus, ICollection<string> designIcons, string archive, string design, string extension)
        {
            int result = 0;
            if (Regex.IsMatch(archive, @"^.*\\design_[1-6].*$", RegexOptions.Compiled)
                || Regex.IsMatch(archive, @"^.*\\design_0.*svg.*$", RegexOptions.Compiled))
            {
                Logger.LogInfo("CHECK Menu icons");
                string iconname;
                foreach (Menu menu in menus)
                {
                    iconname = menu.Icon;
                    // reset extension to PNG to fix icon file detection
                    if (design == "design_5" || design == "design_6")
                    {
                        iconname = Path.ChangeExtension(menu.Icon, "png");
                    }
                    // For non-zero designs the extension is empty and this switch is skipped.
                    // Otherwise .svg yields an SVG name; .png, .ipad and .iphone all map to .png,
                    // replacing the name chosen above. Any other suffix keeps that name.
                    if (!string.IsNullOrEmpty(extension))
                    {
                        switch (extension)
                        {
                            case ".svg":
                                iconname = Path.ChangeExtension(menu.Icon, "svg");
                                break;
                            case ".png":
                                iconname = Path.ChangeExtension(menu.Icon, "png");
                                break;
                            case ".ipad":
                                iconname = Path.ChangeExtension(menu.Icon, "png");
                                break;
                            case ".iphone":
                                iconname = Path.ChangeExtension(menu.Icon, "png");
                                break;
                            default:
                                break;
                        }
                    }
                    Logger.LogInfo("Check Menu-Icon: " + iconname);
                    // An icon counts as found if it is in the common XAML set or among this
                    // archive's entries.
                    if (!commonIcons.Contains(iconname)
                        && !designIcons.Contains(iconname))
                    {
                        Logger.LogError("Konnte Icon '" + iconname + "' in Design '" + design + "' für Menu '" + menu.Caption + "' nicht finden.", Logger.ErrorType.Warning, "kwmenimgnf",
                            Logger.ItemType.Menu, menu.ID);
                        result++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks only archives whose path contains design_1 to design_4; for all others it returns
        /// 0. Button icon names are compared as stored, with no extension rewrite and without
        /// consulting commonIcons.
        /// </summary>
        static int CheckMyTouchIcons(ICollection<MyTouchButtons> myTouchButtons, ICollection<string> designIcons, string archive, string design)
        {
            int result = 0;
            if (Regex.IsMatch(archive, @"^.*\\design_[1234].*$", RegexOptions.Compiled))
            {
                Logger.LogInfo("CHECK MyTouch buttons");
                string iconname;
                foreach (MyTouchButtons buttonSet in myTouchButtons)
                {
                    foreach (MyTouchButton button in buttonSet.Buttons)
                    {
                        iconname = button.Icon;
                        if (!designIcons.Contains(iconname))
                        {
                            Logger.LogError("Konnte Icon '" + iconname + "' ' in Design '" + design + "' für Button '" + button.Caption + "' nicht finden.", Logger.ErrorType.Warning, "kwbutimgnf",
                             Logger.ItemType.Menu, button.ID);
                            result++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the names of the file entries in the given zip to commonIcons; directory entries
        /// are skipped. It also registers
        /// &lt;ClientDir&gt;&lt;folder&gt;\client_icons&lt;extension&gt;.zip once, since this runs
        /// for every non-zero design.
        /// </summary>
        static void AddCommonIcons(string archive, string folder, string extension)
        {
            string targetFile = Path.Combine(Client.ClientDir, folder + IconsArchive + extension + IconsArchiveExtension);
            using (ZipFile zipFile = new ZipFile(archive))
            {
                foreach (ZipEntry entry in zipFile)
                {
                    if (entry.IsFile)
                    {
                        commonIcons.Add(entry.Name);
                    }
                }
            }
            if (!Systems.Files.Contains(targetFile))
            {
                Systems.Files.Add(targetFile);
            }
        }

        #endregion

        #region MergeLanguageResources
        /// <summary>
        /// Writes a single &lt;language&gt; document. Keys from the client language.xml come first,
        /// then keys from each used template's language.xml in collection order. The shared keys
        /// set makes the first occurrence of a key win.
        /// </summary>
        public static void MergeLanguageResources(ICollection<Template> usedTemplates)
        {
            HashSet<string> keys = new HashSet<string>();
            using (XmlTextWriter xml = new XmlTextWriter(Program.OutputPath + LanguageFile, Encoding.UTF8))
            {
                xml.Formatting = Formatting.Indented;
                xml.WriteStartDocument();
                xml.WriteStartElement("language");

                WriteLanguageFile(xml, keys);
                WriteTemplatesLanguageFile(usedTemplates, xml, keys);

                xml.WriteEndElement();
            }
            Systems.Files.Add(LanguageFile);
        }

        static void WriteLanguageFile(XmlTextWriter xml, HashSet<string> keys)
        {
            string filename = Path.Combine(Program.ClientPath, "language.xml");
            if (File.Exists(filename))
            {
                WriteKeys(filename, xml, keys);
            }
        }

        static void WriteTemplatesLanguageFile(ICollection<Template> usedTemplates, XmlTextWriter xml, HashSet<string> keys)
        {
            string filename;
            foreach (Template template in usedTemplates)
            {
                filename = Path.Combine(Program.TemplatePath, "data\\" + template.ID + "\\language.xml");
                if (File.Exists(filename))
                {
                    WriteKeys(filename, xml, keys);
                }
            }
        }

        /// <summary>
        /// Loads the file with no XmlResolver, so external resources are not resolved. It then
        /// copies each direct child element of the root unchanged when its key is new. Elements
        /// without a key attribute get the empty string from GetAttribute, so only the first of
        /// them is copied. Non-element children are dropped. A load or read error is logged as
        /// fatal, and elements already written stay in the output.
        /// </summary>
        static void WriteKeys(string file, XmlTextWriter xml, HashSet<string> keys)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file);
                XmlElement root = doc.DocumentElement;
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    if (root.ChildNodes[i] is XmlElement)
                    {
                        XmlElement textElement = (XmlElement)root.ChildNodes[i];
                        if (textElement.GetAttribute("key") != null)
                        {
                            string key = textElement.GetAttribute("key");
                            if (keys.Add(key))
                            {
                                textElement.WriteTo(xml);
                            }
                            else
                            {
                                Logger.LogError(string.Format("Duplicate L10N key [{0}] in file 'language.xml'; source [{1}].", key, file), Logger.ErrorType.Warning, "kwlangdkey", Logger.ItemType.None, 0L);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error reading L10N file [{1}]{0}{2}", Environment.NewLine, file, ex), Logger.ErrorType.Fatal, "kfexcproj", Logger.ItemType.None, 0L);
            }
        }        
        #endregion

        /// <summary>
        /// Copies client_design.xml for every design, then the design_0 plugin and timer template
        /// files when design 0 is in use.
        /// </summary>
        internal static void CopyDesignContent()
        {
            CopyDesignFiles();
            CopyDesign0AdditionalFiles();
        }

        static void CopyDesignFiles()
        {
            foreach (string design in Design.Designs)
            {
                CopyFile(design, "client_design.xml");
            }
        }

        static void CopyDesign0AdditionalFiles()
        {
            if (Design.UseDesign[0])
            {
                CopyFile("design_0", "plugin_templates.xml");
                CopyFile("design_0", "timer_templates.xml");
            }
        }

        /// <summary>
        /// Copies the XAML components archive with a client_ prefix, but only when UseDesign.IsQC
        /// holds and the archive exists in the client design_0 folder.
        /// </summary>
        internal static void CopyXamlComponents()
        {
            if (Design.UseDesign.IsQC)
            {
                string filename = Path.Combine(Path.Combine(Program.ClientPath, "design_0"), Program.XamlComponentsArchive);
                if (File.Exists(filename))
                {
                    CopyFile("design_0", Program.XamlComponentsArchive, "client_");
                }
            }
        }

        static void CopyFile(string design, string name)
        {
            CopyFile(design, name, null);
        }

        /// <summary>
        /// Copies &lt;ClientPath&gt;\&lt;design&gt;\&lt;name&gt; to
        /// &lt;OutputPath&gt;&lt;ClientDir&gt;&lt;design&gt;\&lt;prefix&gt;&lt;name&gt;,
        /// overwriting. Example: design_0, prefix client_ gives ...\design_0\client_&lt;name&gt;.
        /// The relative path is recorded before copying, so it is listed even if the copy throws.
        /// </summary>
        static void CopyFile(string design, string name, string prefix)
        {
            string filename = Client.ClientDir + design + "\\" + (prefix??string.Empty) + name;
            string filepath = Program.OutputPath + filename;
            Systems.Files.Add(filename);
            FileIO.CheckDirectory(filepath);
            Logger.LogInfo("CopyClientFile [" + design + "]: " + Path.Combine(Path.Combine(Program.ClientPath, design), name) + " --> " + filepath);
            File.Copy(Path.Combine(Path.Combine(Program.ClientPath, design), name), filepath, true);
        }

        /// <summary>
        /// Creates the output directory and writes one &lt;project&gt; root. Each section writer
        /// appends its element in the order called, which fixes the element order in the file. The
        /// sections read state filled earlier, such as Devices.Instances and Cover's header values.
        /// </summary>
        public static void WriteProject(ICollection<Floor> rootFloors)
        {
            FileIO.CheckDirectory(Program.OutputPath + Client.ProjectFile);
            using (XmlTextWriter xml = new XmlTextWriter(Program.OutputPath + Client.ProjectFile, Encoding.UTF8))
            {
                xml.Formatting = Formatting.Indented;
                // Start writing project file
                Systems.Files.Add(Client.ProjectFile);
                xml.WriteStartDocument();
                xml.WriteStartElement("project");
                Menus.Write(xml);
                BuildingStructure.Write(xml);
                Client.WriteClocks(xml);
                Client.WriteTags(xml);
                Client.WriteDeviceGroups(xml);
                Devices.Write(xml);
                Cover.Write(xml);
                MyTouch.Write(xml);
                Browsers.Write(xml);
                Versions.Write(xml);
                xml.WriteEndElement();
                xml.WriteEndDocument();
                // End writing project file
            }
        }

        /// <summary>
        /// Writes one &lt;uhr&gt; per device that has a timer, using TimerID as both id and key.
        /// </summary>
        static void WriteClocks(XmlTextWriter xml)
        {
            xml.WriteStartElement("uhren");
            long i = 1;
            foreach (Device device in Devices.Instances)
            {
                if (device.HasTimer)
                {
                    xml.WriteStartElement("uhr");
                    xml.WriteAttributeString("id", device.TimerID.ToString());
                    xml.WriteAttributeString("key", device.TimerID.ToString());
                    xml.WriteEndElement();
                    i++;
                }
            }
            xml.WriteEndElement();
        }
        
        /// <summary>
        /// First writes a tag for each internal CO whose mapped external CO is a key of
        /// Converter.COsToUsergroups, using the internal id for both attributes. Example: internal
        /// 12 maps to external 5000, and 5000 has a usergroup entry, giving &lt;tag id="12"
        /// ko="12"/&gt;. It then writes one tag per generated logic slot of each device; the two
        /// passes are not deduplicated.
        /// </summary>
        static void WriteTags(XmlTextWriter xml)
        {
            xml.WriteStartElement("tags");
            List<long> externalCOs = new List<long>(Converter.COsToUsergroups.Keys);
            bool co_is_external;
            foreach (long ko in Converter.InternalToExternalCOs.Keys)
            {
                co_is_external = externalCOs.Contains(Converter.InternalToExternalCOs[ko]);
                if (co_is_external)
                {
                    xml.WriteStartElement("tag");
                    xml.WriteAttributeString("id", ko.ToString());
                    xml.WriteAttributeString("ko", ko.ToString());
                    xml.WriteEndElement();
                }
            }
            foreach (Device device in Devices.Instances)
            {
                if (device.HSLogic != null)
                {
                    foreach (GeneratedSlot slot in device.HSLogic.slotList)
                    {
                        xml.WriteStartElement("tag");
                        xml.WriteAttributeString("id", slot.id.ToString());
                        xml.WriteAttributeString("ko", slot.id.ToString());
                        xml.WriteEndElement();
                    }
                }
            }
            xml.WriteEndElement();
        }

        /// <summary>
        /// Building-structure groups come first, then function groups, all inside one
        /// &lt;device_groups&gt; element.
        /// </summary>
        static void WriteDeviceGroups(XmlTextWriter xml)
        {
            xml.WriteStartElement("device_groups");
            BuildingStructure.WriteDeviceGroups(xml);
            Functions.WriteDeviceGroups(xml);
            xml.WriteEndElement();
        }

        #endregion
    }
}
