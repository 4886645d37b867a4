/*
 * Holds the application's settings as static fields and persists part of them in an XML file.
 * readConfigData first remembers the file path, then overwrites fields from the elements it
 * recognises. SaveConfigData later rewrites that same path, so it does nothing until
 * readConfigData has been called with a non-empty path. Only the language, project, splitter,
 * form, settings and profile values are written back; the path fields, ExpVersion, SystemStartNode
 * and arg1 are held here but are not saved by this code. MoveLocalSetting moves a file into
 * SettingsPath, so SettingsPath has to be set before it is called.
 */
using System;

using System.IO;
using System.Xml;

namespace de.welvavia.config_lib
{
    public static class CConfig
    {
        /// <summary>
        /// CBasePlugIn builds help and preview file names from LanguageCode and falls back to the
        /// DefaultCode file when the language-specific one does not exist.
        /// </summary>
        public static string LanguageCode = "de";
        public static string DefaultCode = "de";
        
        /// <summary>
        ///  path to the client folder
        /// </summary>
        public static string ClientPath = string.Empty;

        /// <summary>
        /// get the path to the plugin folder
        /// </summary>
        public static string PluginPath = string.Empty;
        /// <summary>
        /// get the path to the template folder
        /// </summary>
        public static string TemplatePath = string.Empty;

        public static string PreviewPath = string.Empty;

        public static string DefaultProject = string.Empty;

        public static string ImagesPath = string.Empty;

        public static string BasePath = string.Empty;

        public static string HelpPath = string.Empty;

        public static string SettingsPath = string.Empty;

        public static string UserDataPath = string.Empty;

        public static string TempPath = string.Empty;
        
        public static string arg1 = "";

        public static string DesignPath = "";


        /// <summary>
        /// Persisted as the height attribute of sub_splitter; 50 is also the value restored when
        /// that attribute cannot be parsed.
        /// </summary>
        public static double SubSplitter = 50;

        public static bool FormSubAuto = true;

        public static bool AskBeforeDelete = true;

        /// <summary>
        /// These four integers share one settings element; each falls back to its initializer value
        /// (2, 2, 1, 1) on its own when its attribute is missing or not numeric.
        /// </summary>
        public static int TreeSearchPos = 2;

        public static int ListFilterPos = 2;

        public static int MainToolbar = 1;

        public static int WindowState = 1;

        public static string Profile1 = string.Empty;
        public static string Profile2 = string.Empty;
        public static string Profile3 = string.Empty;

        public static int ExpVersion = 0;

        public static string SystemStartNode = string.Empty;

        /// <summary>
        /// Set by readConfigData even when the file does not exist yet, so a later SaveConfigData
        /// creates the file at that path.
        /// </summary>
        private static string _XmlFile = string.Empty;

        /// <summary>
        /// moves a config file in the program folder to the settings folder
        /// </summary>
        /// <param name="_base">the folder name</param>
        /// <param name="_file">the filename</param>
        public static void MoveLocalSetting(string _base, string _file)
        {
            // Nothing happens when the file is not in _base, so calling this again after a
            // successful move is harmless.
            string _localFile = Path.Combine(_base, _file);
            if (File.Exists(_localFile))
            {
                try
                {
                    // File.Move throws when the target already exists in SettingsPath; that error
                    // is logged and the local file is left where it is.
                    File.Move(_localFile, Path.Combine(CConfig.SettingsPath, _file));
                }
                catch (Exception e)
                {
                    CLog.Error.Log(e);
                }
            }
        }

        public static void SaveConfigData()
        {
            // Guards against saving before readConfigData has supplied a target path.
            if (_XmlFile == null || _XmlFile.Length == 0)
                return;

            // Created outside the try, so a failure to open the file reaches the caller instead of
            // being logged; XmlWriter.Create replaces any existing content.
            XmlWriter xmlwriter = XmlWriter.Create(_XmlFile);
            try
            {
                // Root element; every setting group below becomes one child element, and
                // readConfigData matches those children by element name.
                xmlwriter.WriteStartElement("quadconfig");
                xmlwriter.WriteStartElement("language");
                xmlwriter.WriteAttributeString("key", CConfig.LanguageCode);
                xmlwriter.WriteAttributeString("default", CConfig.DefaultCode);
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("project");
                xmlwriter.WriteAttributeString("default", CConfig.DefaultProject);
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("sub_splitter");
                // double.ToString here and double.TryParse in readConfigData both use the current
                // culture, so the value reads back correctly as long as that culture is unchanged.
                xmlwriter.WriteAttributeString("height", CConfig.SubSplitter.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("f_sub");
                // bool.ToString writes True or False, which bool.TryParse accepts again when the
                // file is read.
                xmlwriter.WriteAttributeString("auto", CConfig.FormSubAuto.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("settings");
                xmlwriter.WriteAttributeString("delete", CConfig.AskBeforeDelete.ToString());
                xmlwriter.WriteAttributeString("treesearch", CConfig.TreeSearchPos.ToString());
                xmlwriter.WriteAttributeString("listfilter", CConfig.ListFilterPos.ToString());
                xmlwriter.WriteAttributeString("maintb", CConfig.MainToolbar.ToString());
                xmlwriter.WriteAttributeString("ws", CConfig.WindowState.ToString());
                xmlwriter.WriteEndElement();

                xmlwriter.WriteStartElement("profiles");
                xmlwriter.WriteAttributeString("p1", CConfig.Profile1);
                xmlwriter.WriteAttributeString("p2", CConfig.Profile2);
                xmlwriter.WriteAttributeString("p3", CConfig.Profile3);
                xmlwriter.WriteEndElement();

                // Closes the root element; the finally block still flushes whatever was written if
                // an exception occurs before this.
                xmlwriter.WriteEndElement();
            }
            catch (Exception e)
            {
                // Write errors are only logged, so the caller cannot tell whether the file is
                // complete.
                CLog.Error.Log(e);
            }
            finally
            {
                xmlwriter.Flush();
                xmlwriter.Close();
            }
        }

        /// <summary>
        /// Reads the settings from the XML file; elements and attributes that are missing leave the
        /// current field values as they were, except where noted below.
        /// </summary>
        public static void readConfigData(string _xmlFile)
        {
            // Stored before the existence check, so SaveConfigData can still create the file when
            // it is missing.
            _XmlFile = _xmlFile;
            if (File.Exists(_xmlFile))
            {
                XmlReader xmlreader = null;
                try
                {
                    xmlreader = XmlReader.Create(_xmlFile);
                    // Skips the declaration and whitespace to reach the root element; the
                    // IsEmptyElement check then stops an empty root from being read further.
                    xmlreader.MoveToContent();

                    if (!xmlreader.IsEmptyElement)
                    {
                        // Each element anywhere in the document is checked by name only, whatever
                        // its nesting; if the same name appears twice, the later one wins.
                        while (xmlreader.Read())
                        {
                            if (xmlreader.NodeType == XmlNodeType.Element)
                            {
                                switch (xmlreader.Name)
                                {
                                    case "language":
                                        // Assigned directly, so a language element without a key
                                        // attribute sets LanguageCode to null; DefaultCode changes
                                        // only when its attribute is present.
                                        CConfig.LanguageCode = xmlreader.GetAttribute("key");
                                        if (xmlreader.GetAttribute("default") != null)
                                        {
                                            CConfig.DefaultCode = xmlreader.GetAttribute("default");
                                        }
                                        break;
                                    case "project":
                                        // A project element without a default attribute sets
                                        // DefaultProject to null.
                                        CConfig.DefaultProject = xmlreader.GetAttribute("default");
                                        break;
                                    case "sub_splitter":
                                        // TryParse writes 0 into the field on failure, so the
                                        // default must be restored explicitly; for example,
                                        // height="abc" first leaves 0 and then 50.
                                        if (!double.TryParse(xmlreader.GetAttribute("height"), out CConfig.SubSplitter)) 
                                        {
                                            CConfig.SubSplitter = 50;
                                        }
                                        break;
                                    case "f_sub":
                                        if (!bool.TryParse(xmlreader.GetAttribute("auto"), out CConfig.FormSubAuto)) 
                                        {
                                            CConfig.FormSubAuto = true;
                                        }
                                        break;
                                    case "settings":
                                        // The same reset pattern applies to every attribute here,
                                        // so one bad value does not affect the others.
                                        if (!bool.TryParse(xmlreader.GetAttribute("delete"), out CConfig.AskBeforeDelete)) 
                                        {
                                            CConfig.AskBeforeDelete = true;
                                        }
                                        if (!int.TryParse(xmlreader.GetAttribute("treesearch"), out CConfig.TreeSearchPos)) 
                                        {
                                            CConfig.TreeSearchPos = 2;
                                        }
                                        if (!int.TryParse(xmlreader.GetAttribute("listfilter"), out CConfig.ListFilterPos)) 
                                        {
                                            CConfig.ListFilterPos = 2;
                                        }
                                        if (!int.TryParse(xmlreader.GetAttribute("maintb"), out CConfig.MainToolbar)) 
                                        {
                                            CConfig.MainToolbar = 1;
                                        }
                                        if (!int.TryParse(xmlreader.GetAttribute("ws"), out CConfig.WindowState))
                                        {
                                            CConfig.WindowState = 1;
                                        }
                                        break;
                                    case "profiles":
                                        // A missing attribute sets its profile to null rather than
                                        // keeping the previous string.
                                        CConfig.Profile1 = xmlreader.GetAttribute("p1");
                                        CConfig.Profile2 = xmlreader.GetAttribute("p2");
                                        CConfig.Profile3 = xmlreader.GetAttribute("p3");
                                        break;
                                    // Unknown elements, including the quadconfig root, are
                                    // ignored.
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Values read before the error keep their new contents; the rest keep their
                    // earlier values.
                    CLog.Error.Log("#error.config.open", e);
                }
                finally
                {
                    // The reader stays null when XmlReader.Create throws, hence the check.
                    if (xmlreader != null)
                    {
                        xmlreader.Close();
                    }
                }
            }
        }
    }
}
