using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using ICSharpCode.SharpZipLib.Zip;

using de.welvavia.config_lib.Core;
using de.welvavia.config_lib.Core.Attribute;

using Selsatia.Common.Core.Extension;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Management class which is used by the installer to import templates.
    /// </summary>
    /// <version>
    /// <para>
    /// <b>Version History</b>
    /// <list type="table">
    /// <listheader>
    /// <term>Date</term>
    /// <description>Description</description>
    /// <term>Version</term>
    /// </listheader>
    /// <item>
    /// <term>04.07.2011</term>
    /// <description>Refactorings</description>
    /// <term>1.3</term>
    /// </item>
    /// <item>
    /// <term>28.10.2009</term>
    /// <description>Commenting code</description>
    /// <term>1.0</term>
    /// </item>
    /// </list>
    /// </para>
    /// </version>
    public sealed class CPlugInManager
    {

        #region Constants

        /// <summary>
        /// Path of the temporary extraction path.
        /// </summary>
        public const string TempBasePath = "quadconfig";

        /// <summary>
        /// Regular Expression for Template- and plugin-IDs.
        /// </summary>
        public static readonly Regex PackageIDRegex = new Regex("\\d+-\\d+", RegexOptions.Compiled);

        /// <summary>
        /// Characters that are allowed in parameter- and slot-IDs.
        /// </summary>
        private const string CorrectSlotChars = "qwertzuiopasdfghjklyxcvbnmQWERTZUIOPASDFGHJKLYXCVBNM-_0123456789";

        #endregion Constants

        #region private variables

        /// <summary>
        /// One lazily created manager per add-on type; the Init path and type are set later, per
        /// instance, by Init.
        /// </summary>
        private static CPlugInManager containers;
        private static CPlugInManager plugins;
        private static CPlugInManager templates;
        private static CPlugInManager symbols;

        /// <summary>
        /// Type of this Manager.
        /// </summary>
        private AddonType type;

        private List<CBasePlugIn> items = new List<CBasePlugIn>();

        /// <summary>
        /// Path of current user.
        /// </summary>
        private string basePath = string.Empty;

        /// <summary>
        /// The data subdirectory of <see cref="basePath"/>.
        /// </summary>
        private string dataPath = string.Empty;

        /// <summary>
        /// The src subdirectory of <see cref="basePath"/>.
        /// </summary>
        private string srcPath = string.Empty;

        ///<summary>
        ///Prefix string which is used for XMLDoc lookups.
        ///</summary>
        private string prefix = string.Empty;

        #endregion private variables

        /// <summary>
        /// Initializes a new instance of the CPluginManager.
        /// </summary>
        /// <param name="prefix">Prefix used for XML lookups.</param>
        public CPlugInManager(string prefix)
        {
            this.prefix = prefix;
        }

        #region Instances

        /// <summary>
        /// Instance for <see cref="Core.AddonType.Container"/>.
        /// </summary>
        public static CPlugInManager Containers
        {
            get
            {
                if (containers == null)
                {
                    containers = new CPlugInManager("container");
                }

                return containers;
            }
        }

        /// <summary>
        /// Instance for <see cref="Core.AddonType.PlugIn"/>.
        /// </summary>
        public static CPlugInManager PlugIns
        {
            get
            {
                if (plugins == null)
                {
                    plugins = new CPlugInManager("plugin");
                }
                return plugins;
            }
        }

        /// <summary>
        /// Instance <see cref="Core.AddonType.Template"/>.
        /// </summary>
        public static CPlugInManager Templates
        {
            get
            {
                if (templates == null)
                {
                    templates = new CPlugInManager("template");
                }
                return templates;
            }
        }

        /// <summary>
        /// Instance for <see cref="Core.AddonType.Symbols"/>.
        /// </summary>
        public static CPlugInManager Symbols
        {
            get
            {
                if (symbols == null)
                {
                    symbols = new CPlugInManager("qcm");
                }
                return symbols;
            }
        }

        /// <summary>
        /// List of templates.
        /// </summary>
        public List<CBasePlugIn> Items
        {
            get { return this.items; }
        }
        #endregion Instances

        #region Init functions

        /// <summary>
        /// Init this manager.
        /// </summary>
        /// <param name="path">Path of current user.</param>
        /// <param name="type">Type of the manager. (Template or plugin)</param>
        public void Init(string path, AddonType type)
        {
            this.type = type;
            this.basePath = path;

            this.dataPath = Path.Combine(path, "data");
            this.srcPath = Path.Combine(path, "src");

            try
            {
                //If directories do not exist, create it.
                if (!Directory.Exists(dataPath))
                {
                    Directory.CreateDirectory(dataPath);
                }

                if (!Directory.Exists(srcPath))
                {
                    Directory.CreateDirectory(srcPath);
                }
            }
            catch (Exception e)
            {
                CLog.Error.Log("#error.plugins.init",e);
            }

            items.Clear();

            //Search plugins and init it
            if (Directory.Exists(dataPath))
            {
                string[] dirs = Directory.GetDirectories(dataPath);
                for (int i = 0; i < dirs.Length; i++)
                {
                    // GetDirectories never returns these entries and returns full paths, so
                    // Path.Combine yields dirs[i] unchanged.
                    if (!dirs[i].Equals(".") && !dirs[i].Equals(".."))
                    {
                        string pluginDir = Path.Combine(dataPath, dirs[i]);
                        DirectoryInfo dirInfo = new DirectoryInfo(pluginDir);

                        CBasePlugIn pluginHead = null;

                        string file = Path.Combine(pluginDir, "version.xml");
                        if (File.Exists(file))
                        {
                            // A directory without version.xml, or with one that fails to parse, is
                            // logged as no plug-in and skipped, so one bad package does not stop
                            // the scan.
                            pluginHead = CheckPlugIn(file);

                            if (pluginHead != null)
                            {
                                items.Add(pluginHead);
                            }
                        }

                        //No plugin loaded log error.
                        if (pluginHead == null)
                        {
                            string info = String.Format(CTranslate.Lng.Translate("#error.plugins.noplugin"), dirInfo.Name);
                            CLog.Error.Log(info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of templates and the included information.
        /// </summary>
        /// <returns>List of templates.</returns>
        public List<CBasePlugIn> GetData()
        {
            return items;
        }

        /// <summary>
        /// Check a specified template or plugin.
        /// </summary>
        /// <param name="file">Path of the version.xml file.</param>
        /// <returns>The CPluginTemplate object or null if the file does not exist.</returns>
        private CBasePlugIn CheckPlugIn(string file)
        {
            // create a instance based on the package type
            if (File.Exists(file))
            {
                CBasePlugIn plugin = null;

                switch(type)
                {
                    case AddonType.PlugIn:
                        plugin = new CPluginTemplate();
                        break;
                    case AddonType.Symbols:
                        plugin = new SymbolsPackage();
                        break;
                    case AddonType.Template:
                        plugin = new CDeviceTemplate();
                        break;
                    default:
                    case AddonType.None:
                        return null;
                }

                try
                {
                    // FilePath is the package directory, which later steps use as the root for
                    // config_lang.xml and interface.xml.
                    plugin.FilePath = Path.GetDirectoryName(file);
                }
                catch (Exception e)
                {
                    CLog.Error.Log("#error.plugins.init", e);
                }

                XmlDocument doc = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities
                // referenced by the file.
                doc.XmlResolver = null;
                try
                {
                    doc.Load(file);

                    XmlNode node = doc.SelectSingleNode(prefix + "/header/id");

                    // packageId is required and names the package folder!
                    if (node == null || !IsFolderName(node.InnerText))
                    {
                        const string message = "Invalid package ID [{0}]!";
                        string msg = string.Format(message, node != null ? node.InnerText : string.Empty);
                        throw new ArgumentException(msg, "id");
                    }
                    plugin.InternalID = node.InnerText;

                    node = doc.SelectSingleNode(prefix + "/header/version");
                    // Version and name are mandatory: a missing node throws
                    // NullReferenceException, caught below so the package is rejected.
                    plugin.Version = node.InnerText;
                    node = doc.SelectSingleNode(prefix + "/header/name");
                    plugin.Name = node.InnerText;
                    plugin.LngKey = node.InnerText;

                    node = doc.SelectSingleNode(prefix + "/header/manufacturer");

                    if (node != null)
                    {
                        plugin.Manufacturer = node.InnerText;
                    }

                    node = doc.SelectSingleNode(prefix + "/header/contact");

                    if (node != null)
                    {
                        plugin.Contact = node.InnerText;
                    }

                    //Use the GIPC Editor if specified.
                    node = doc.SelectSingleNode(prefix + "/header/support_gipc");

                    if (node != null)
                    {
                        bool supportGipc = false;

                        if (Boolean.TryParse(node.InnerText, out supportGipc))
                        {
                            plugin.SupportGIPC = supportGipc;
                        }
                    }

                    SymbolsPackage sPackage = plugin as SymbolsPackage;
                    if (sPackage != null)
                    {
                        node = doc.SelectSingleNode(prefix + "/header/conversion");
                        if (node != null)
                        {
                            // Enum.Parse here is case sensitive and throws on unknown text, which
                            // rejects the whole package; imageType below ignores case.
                            sPackage.Conversion = (SymbolsPackage.ConversionMode) Enum.Parse(typeof (SymbolsPackage.ConversionMode), node.InnerText);
                        }

                        node = doc.SelectSingleNode(prefix + "/header/imageType");
                        if (node != null)
                        {
                            sPackage.Type = (SymbolsPackage.ImageType)Enum.Parse(typeof(SymbolsPackage.ImageType), node.InnerText, true);
                        }
                    }

                    string path = Path.GetDirectoryName(file);

                    // The package language file must be opened before translating the name,
                    // otherwise LngKey would not resolve.
                    CTranslate.Lng.Open(Path.Combine(path, "config_lang.xml"));

                    plugin.Name = CTranslate.Lng.Translate(plugin.LngKey);

                    //If type is template open "interface.xml" and  get the parameter and slots.
                    if (type == AddonType.Template && plugin is CDeviceTemplate)
                    {
                        string interfaceFile = Path.Combine(path, "interface.xml");

                        ReadTemplateInterface(plugin as CDeviceTemplate, interfaceFile);
                    }

                    //If type is plugin open "interface.xml" and get the assembly's namespace/class name.
                    else if (type == AddonType.PlugIn && plugin is CPluginTemplate)
                    {
                        string interfaceFile = Path.Combine(path, "interface.xml");

                        ReadPluginInterface(plugin as CPluginTemplate, interfaceFile);
                    }
                    return plugin;
                }
                catch (Exception e)
                {
                    CLog.Error.Log(String.Empty, e);
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the slots, parameters, sub templates and other interface relevant information from <c>interface.xml</c>.
        /// </summary>
        /// <param name="template">Template instance to be filled with interface related information.</param>
        /// <param name="file">Path to the <c>interface.xml</c> representing the complete or at least template interface description.</param>
        private void ReadTemplateInterface(CDeviceTemplate template, string file)
        {
            //Set Standard name.
            template.TplName = template.Name;

            //Read interface.

            XmlReader reader = XmlReader.Create(file);

            try
            {

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "template":

                                string has_timer = reader.GetAttribute("has_timer");
                                bool hasTimer = false;
                                Boolean.TryParse(has_timer, out hasTimer);
                                template.HasTimer = hasTimer;

                                template.FunctionKey = reader.GetAttribute("function_key");

                                template.FolderKey = reader.GetAttribute("folder");
                                if (template.FolderKey != null && template.FolderKey.Length > 0)
                                {
                                    template.FolderPath = CPlugInFolder.Devices.GetPath(template.FolderKey);
                                }

                                break;

                            case "slot":

                                //Add a slot.
                                CTemplateSlot _slot = new CTemplateSlot();
                                _slot.ID = reader.GetAttribute("id");
                                
                                //Check if the ID contains wrong characters.
                                for (int i = 0; i < _slot.ID.Length; i++)
                                {
                                    if (!CorrectSlotChars.Contains(_slot.ID[i].ToString()))
                                    {
                                        CLog.Error.Log(String.Format(CTranslate.Lng.Translate("#error.plugins.wrongslotid"), template.Name));
                                        break;
                                    }
                                }

                                string _text = reader.GetAttribute("text");
                                if (_text != null)
                                {
                                    _slot.Text = CTranslate.Lng.Translate(_text);
                                }

                                string _help = reader.GetAttribute("help");
                                if (_help != null)
                                {
                                    _slot.ShortHelp = CTranslate.Lng.Translate(_help);
                                }

                                _slot.SlotType = reader.GetAttribute("type");

                                // Required defaults to true when the attribute is missing or not a
                                // boolean.
                                bool required = true;
                                if (!Boolean.TryParse(reader.GetAttribute("required"), out required))
                                {
                                    required = true;
                                }

                                _slot.Required = required;

                                //Add to template slot list
                                template.Slots.Add(_slot);

                                break;

                            case "iconset":

                                CIconSet._item.loadData(template.InternalID, reader);

                                break;

                            case "parameter":

                                //Add a parameter.
                                CTemplateParameter _para = new CTemplateParameter(template.InternalID, reader);
                                // As with slots, an invalid parameter ID is logged but the
                                // parameter is still kept.
                                for (int i = 0; i < _para.ID.Length; i++)
                                {
                                    if (!CorrectSlotChars.Contains(_para.ID[i].ToString()))
                                    {
                                        CLog.Error.Log(String.Format(CTranslate.Lng.Translate("#error.plugins.wrongparamid"), template.Name));
                                        break;
                                    }
                                }

                                string _txt = reader.GetAttribute("text");
                                if (_txt != null)
                                {
                                    _para.Text = CTranslate.Lng.Translate(_txt);
                                }

                                string _hlp = reader.GetAttribute("help");
                                if (_hlp != null)
                                {
                                    _para.ShortHelp = CTranslate.Lng.Translate(_hlp);
                                }

                                //Add to template parameter list.
                                template.Parameters.Add(_para);

                                break;

                            case "timer":

                                break;

                            case "subtemplate":

                                string _subTemplate = reader.GetAttribute("text");

                                if (_subTemplate != null)
                                {
                                    template.SubTemplates.Add(CTranslate.Lng.Translate(_subTemplate));
                                }

                                break;
                        }
                    }
                }
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Parses the class lookup information from <c>interface.xml</c>.
        /// </summary>
        /// <param name="plugin">Plug-in template seeking class information.</param>
        /// <param name="file">The path of the <c>interface.xml</c> expected to contain class information.</param>
        private void ReadPluginInterface(CPluginTemplate plugin, string file)
        {
            //Read interface.
            using (XmlReader reader = XmlReader.Create(file))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "class":

                                //Add the class name.
                                plugin.ClassName = reader.GetAttribute("nsconfig");

                                break;
                        }
                    }
                }
            }
        }

        #endregion initfunctions

        #region import functions

        /// <summary>
        /// Import a container file.
        /// </summary>
        /// <param name="package">Path of the package file.</param>
        /// <returns>The instance of the inporter package.</returns>
        public IDictionary<CBasePlugIn, bool[]> ImportContainer(string package)
        {
            IDictionary<CBasePlugIn, bool[]> dict = new Dictionary<CBasePlugIn, bool[]>();

            CBasePlugIn item = null;
            bool[] state = null;

            //Extract to temporary file.
            string tempPath = GetExtractionPath();
            // Every entry is validated before anything is written, so an entry escaping the
            // extraction folder aborts the import with nothing extracted.
            CheckArchiveEntries(package, tempPath);

            FastZip fz = new FastZip();
            fz.RestoreDateTimeOnExtract = true;
            fz.ExtractZip(package, tempPath, String.Empty);

            //Iterate over all types of elements
            foreach (string file in Directory.GetFiles(tempPath, "*.hs?"))
            {
                // "*.hs?" also matches other extensions with three letters; only .hsm, .hsp and
                // .hst are handled and the rest ignored.
                string fileExt = file.Substring(file.LastIndexOf('.'));

                switch (fileExt)
                {
                    case ".hsm":
                        // These use the static fields directly, so the Symbols, PlugIns and
                        // Templates properties must already have created them, else this throws
                        // NullReferenceException.
                        item = symbols.ImportPackage(file, out state);
                        dict.Add(item, state);
                        break;

                    case ".hsp":
                        item = plugins.ImportPackage(file, out state);
                        dict.Add(item, state);
                        break;

                    case ".hst":
                        var _dict = templates.ImportTemplate(file, out state);
                        foreach (var keypair in _dict)
                        {
                            dict.Add(keypair);
                        }
                        break;
                }
            }
            // The imported packages were copied to their folders; the extraction goes.
            Directory.Delete(tempPath, true);

            return dict;
        }

        /// <summary>
        /// Returns the parsed package and state {exists, update, updateProxy}; an unreadable or
        /// missing package returns an AddonProxy with updateProxy set.
        /// </summary>
        public CBasePlugIn ImportPackage(string package, out bool[] state)
        {
            CBasePlugIn plugin = null;

            //Install, if item already exists.
            bool exists = false;
            //Update, if item already exists but version differs.
            bool update = false;
            //Update proxy
            bool updateProxy = false;

            if (File.Exists(package))
            {
                //Extract to temporary file.
                string tempPath = GetExtractionPath();
                CheckArchiveEntries(package, tempPath);

                FastZip fz = new FastZip();
                fz.RestoreDateTimeOnExtract = true;
                fz.ExtractZip(package, tempPath, String.Empty);

                string file = Path.Combine(tempPath, "version.xml");

                if (File.Exists(file))
                {
                    try
                    {
                        plugin = CheckPlugIn(file);

                        if (plugin != null)
                        {
                            for (int i = 0; i < items.Count; i++)
                            {
                                CBasePlugIn installed = items[i];
                                if (plugin.InternalID.Equals(installed.InternalID))
                                {
                                    exists = true;
                                    // Versions starting with "DEV_" always prompt, even when they
                                    // equal the installed one.
                                    if (!plugin.Version.Equals(installed.Version) || plugin.Version.StartsWith("DEV_"))
                                    {
                                        //Ask for update of template.
                                        var msg = string.Format(CTranslate.Lng.Translate("#msg.tpl.exists"),
                                            plugin.Name, items[i].Version, plugin.Version);
                                        var msgBoxRes = MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.msg"),
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                            MessageBoxDefaultButton.Button1);

                                        if (msgBoxRes == DialogResult.Yes)
                                        {
                                            //Do not add to the list items since a item exists with same ID.
                                            update = true;

                                            //Overwrite existing element.
                                            //Replace object, to avoid leaving the existing object in invalid state form postponed Install()
                                            items[i] = plugin;
                                        }
                                    }
                                    else
                                    {
                                        LogIgnoreImport(plugin);
                                    }
                                    break;
                                }
                            }

                            // Installs only new packages or confirmed updates; a declined update
                            // leaves exists true and update false, so nothing is installed.
                            if ((!exists || update) && plugin.Install(package, tempPath, dataPath, srcPath))
                            {
                                if (!update)
                                {
                                    items.Add(plugin);
                                }
                                LogImport(plugin);
                            }
                        }
                        else
                        {
                            plugin = new AddonProxy(package);
                            updateProxy = true;
                        }
                    }
                    finally
                    {
                        // The extraction folder is removed even if parsing or installing throws.
                        if (Directory.Exists(tempPath))
                        {
                            Directory.Delete(tempPath, true);
                        }
                    }
                }
                else
                {
                    Directory.Delete(tempPath, true);
                    plugin = new AddonProxy(package);
                    updateProxy = true;
                }
            }
            else
            {
                plugin = new AddonProxy(package);
                updateProxy = true;
            }

            // Example: a new package yields {false, false, false}; a confirmed update yields
            // {true, true, false}.
            state = new[] {exists, update, updateProxy};

            return plugin;
        }

        /// <summary>
        /// Import a specified template.
        /// </summary>
        /// <param name="package">Path of the template file.</param>
        /// <param name="state">Current import state.</param>
        /// <returns>Imported template file.</returns>
        public IDictionary<CBasePlugIn, bool[]> ImportTemplate(string package, out bool[] state)
        {
            //Import plugins
            IDictionary<CBasePlugIn, bool[]> dict = ImportContainedPackages(package, ".hsm");

            //Continue with usual import routine
            CBasePlugIn template = ImportPackage(package, out state);
            // Dictionary keys are object references, so the same package object twice would throw
            // on Add.
            dict.Add(template, state);

            return dict;
        }

        /// <summary>
        /// Import of contained packages in container files.
        /// </summary>
        /// <param name="package">The container file.</param>
        /// <param name="extension">Type of the packages to be imported.</param>
        /// <returns>Information mapping packages and import states.</returns>
        private IDictionary<CBasePlugIn, bool[]> ImportContainedPackages(string package, string extension)
        {
            IDictionary<CBasePlugIn, bool[]> dict = new Dictionary<CBasePlugIn, bool[]>();
            if (File.Exists(package))
            {
                string tempPath = GetExtractionPath();

                FastZip fz = new FastZip();
                fz.RestoreDateTimeOnExtract = true;


                using (ZipInputStream s = new ZipInputStream(File.OpenRead(package)))
                {
                    ZipEntry entry;

                    bool[] state = null;

                    while ((entry = s.GetNextEntry()) != null)
                    {
                        // Entries that would resolve outside the extraction folder are skipped
                        // here rather than failing the whole import.
                        if (entry.Name.EndsWith(extension) && IsInsideFolder(tempPath, entry.Name))
                        {
                            fz.ExtractZip(package, tempPath, entry.Name);
                            // Contained packages always go to the Symbols manager, whatever the
                            // manager this is called on.
                            CBasePlugIn plugin = Symbols.ImportPackage(Path.Combine(tempPath, entry.Name), out state);
                            dict.Add(plugin, state);
                        }
                    }
                }
                // The contained packages were imported; their extraction goes.
                Directory.Delete(tempPath, true);
            }

            return dict;
        }

        private static string GetExtractionPath()
        {
            string tempPath = Path.Combine(Path.GetTempPath(), TempBasePath);
            // A random subfolder per extraction keeps parallel or leftover imports from mixing
            // files.
            string extractionPath = Path.Combine(tempPath, Path.GetRandomFileName());
            if (Directory.Exists(extractionPath))
            {
                Directory.Delete(extractionPath, true);
            }
            if (!Directory.Exists(extractionPath))
            {
                Directory.CreateDirectory(extractionPath);
            }

            return extractionPath;
        }

        private static bool IsFolderName(string name)
        {
            return !string.IsNullOrEmpty(name) &&
                   name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
                   name.TrimEnd('.', ' ').Length > 0;
        }

        private static bool IsInsideFolder(string folder, string name)
        {
            // A trailing separator is appended so a sibling such as "abc2" does not pass as inside
            // "abc".
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(folder, name));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static void CheckArchiveEntries(string package, string targetPath)
        {
            using (ZipFile zip = new ZipFile(package))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (!IsInsideFolder(targetPath, entry.Name))
                    {
                        // The extraction folder is still empty and goes with the refused package.
                        Directory.Delete(targetPath, true);
                        throw new InvalidDataException(string.Format("Invalid entry name [{0}]!", entry.Name));
                    }
                }
            }
        }

        private static void LogImport(CBasePlugIn plugin)
        {
            string fmt ="{0} [{1}: {2}] \"{3}\" ({4})";
            string info = string.Format(fmt,
                                    CTranslate.Lng.Translate("#addon.import"),
                                    plugin.AddonType.AsString<Localization>(),
                                    plugin.InternalID, plugin.Name,
                                    plugin.Version);
            CLog.Msg.LogFile(info);
        }

        private static void LogIgnoreImport(CBasePlugIn plugin)
        {
            string info = string.Format(
                                CTranslate.Lng.Translate("#error.plugins.ignoreImport"), plugin.AddonType.AsString<Localization>() + 
                                ": " + plugin.InternalID, plugin.Name, plugin.Version);
            CLog.Msg.Log(info);
        }
        #endregion

        #region Delete template

        /// <summary>
        /// Delete a template.
        /// </summary>
        /// <param name="plugin">The template to delete. </param>
        public bool Delete(CBasePlugIn plugin)
        {
            bool deleted = false;
            // The ID is combined into a path below, so an ID that is not a plain folder name is
            // refused before anything is deleted.
            if (!IsFolderName(plugin.InternalID))
            {
                return deleted;
            }
            // FilePath is rebuilt from dataPath and the ID rather than trusting the stored value.
            plugin.FilePath = Path.Combine(dataPath, plugin.InternalID);
            if (plugin is CDeviceTemplate)
            {
                CDeviceTemplate template = plugin as CDeviceTemplate;

                if (ShowDeletionConfirmationDialog(template))
                {
                    deleted = DeleteTemplate(template);
                }
            }
            else if (plugin is CPluginTemplate)
            {
                CPluginTemplate pluginTemplate = plugin as CPluginTemplate;

                if (ShowDeletionConfirmationDialog(pluginTemplate))
                {
                    deleted = DeletePlugin(pluginTemplate);
                }
            }
            else if (plugin is SymbolsPackage &&
                       PackageIDRegex.IsMatch(plugin.InternalID))
            {
                SymbolsPackage package = plugin as SymbolsPackage;

                if (ShowDeletionConfirmationDialog(package))
                {
                    deleted = DeleteImages(package);
                }
            }
            return deleted;
        }

        private bool ShowDeletionConfirmationDialog(CBasePlugIn plugin)
        {
            // CSPEC-675: Added enum for "plugin", "denote" and "symbol" which can be used within the string in the *.lng files.
            const string message = "#msg.plugin.removal";
            string localized = CTranslate.Lng.Translate(message);
            string info = String.Format(localized, this.type.AsString<Localization>(), plugin.InternalID, plugin.Name, srcPath);

            var confDialogResult = MessageBox.Show(info, CTranslate.Lng.Translate("#msg.msg"),
                                                               MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk,
                                                               MessageBoxDefaultButton.Button1);

            // Only OK confirms; closing the dialog counts as cancel.
            return confDialogResult != DialogResult.OK ? false : true;
        }

        /// <summary>
        /// Deletes a template from hard drive.
        /// </summary>
        /// <param name="template">Template to delete.</param>
        /// <returns>True/False: Depends whether the deletion succeed or not.</returns>
        private bool DeleteTemplate(CDeviceTemplate template)
        {
            try
            {
                //Delete templates directory from drive and from list.
                Directory.Delete(template.FilePath, true);

                File.Delete(template.GetConversionsFile());
                items.Remove(template);
            }
            catch (Exception e)
            {
                CLog.Error.Log(e);
            }

            // Returns true even when deletion threw; the error is only logged and the item may
            // remain in the list.
            return true;
        }

        /// <summary>
        /// Deletes a plugin from the harddrive.
        /// </summary>
        /// <param name="plugin">Plugin to delete.</param>
        /// <returns>True/False: Depends whether the deletion succeed or not.</returns>
        private bool DeletePlugin(CPluginTemplate plugin)
        {
            // delete the assembly first to detect whether it is still in use
            bool cancelDelete = false;

            try
            {
                string classLibrary = Path.Combine(plugin.FilePath, "plugin_config.dll");

                // Deleting the assembly first fails while it is loaded, which stops removal before
                // the folder is half deleted.
                File.Delete(classLibrary);
            }
            catch (Exception)
            {
                MessageBox.Show(CTranslate.Lng.Translate("#error.plugins.fileinuse"));
                cancelDelete = true;
            }

            if (!cancelDelete)
            {
                try
                {
                    //Delete templates directory from drive and from list.
                    Directory.Delete(plugin.FilePath, true);

                    items.Remove(plugin);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    CLog.Error.Log(e);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes a symbols package fully.
        /// </summary>
        /// <param name="package">The symbols package to remove.</param>
        /// <returns>Determines whether the removal succeed or not.</returns>
        private bool DeleteImages(SymbolsPackage package)
        {
            try
            {
                // Only IOException is caught; any other exception still propagates, but the
                // finally always drops the package from the list.
                try
                {
                    // delete the archives
                    Directory.Delete(package.FilePath, true);

                    // delete the previews
                    RemovePreviews(package);

                    // remove the archive entries for the item
                    RemoveArchiveEntries(package);
                }
                catch (IOException io)
                {
                    CLog.Error.Log(io);
                }
            }
            finally
            {
                items.Remove(package);
            }

            return true;
        }

        /// <summary>
        /// Removes the preview images.
        /// </summary>
        /// <param name="package">The symbols package to remove.</param>
        private void RemovePreviews(CBasePlugIn package)
        {
            const string prevPath = "preview";
            string[] directories = Directory.GetDirectories(Path.Combine(basePath, prevPath));

            // check the image type
            var sPackage = package as SymbolsPackage;
            if (sPackage != null)
            {
                // change the directory to the specific image type
                for (int i = 0; i < directories.Length; i++)
                {
                    // Previews are grouped per size folder and then per image type, so the type
                    // subfolder is appended to each.
                    directories[i] = Path.Combine(directories[i], sPackage.Type.ToString());
                }
            }

            // load the preview images for each size
            foreach (string dir in directories)
            {
                if (Directory.Exists(dir))
                {
                    // load the image entries for package
                    string[] imgs = Directory.GetFiles(dir, package.InternalID + "*.png");

                    // delete each image
                    foreach (string img in imgs)
                    {
                        File.Delete(img);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the image entries ib the archive.
        /// </summary>
        /// <param name="package">The symbols package to remove.</param>
        private void RemoveArchiveEntries(CBasePlugIn package)
        {
            // iterate over all design directories
            string[] directories = Directory.GetDirectories(basePath, "design_*");

            foreach (string dir in directories)
            {
                // Design folders ending in "0" hold several archives; all others hold only
                // icons.zip.
                if (dir.EndsWith("0"))
                {
                    // iterate over all archives
                    string[] archives = Directory.GetFiles(dir, "*.zip");
                    foreach (string archive in archives)
                    {
                        RemoveArchiveEntries(package.InternalID, archive);
                    }
                }
                else
                {
                    // load the image entries for package
                    RemoveArchiveEntries(package.InternalID, Path.Combine(dir, "icons.zip"));
                }
            }
        }

        private static void RemoveArchiveEntries(string key, string archive)
        {
            // ZipFile throws if the archive is missing, which the IOException handler in
            // DeleteImages catches.
            using (var zip = new ZipFile(archive))
            {
                // does the archive contains any entries
                if (zip.Count > 0)
                {
                    // Deletions are staged and written in one CommitUpdate; the archive stays
                    // unchanged until then.
                    zip.BeginUpdate();

                    foreach (ZipEntry entry in zip)
                    {
                        if (entry.IsFile && entry.Name.StartsWith(key))
                        {
                            zip.Delete(entry);
                        }
                    }

                    zip.CommitUpdate();
                }
            }
        }

        #endregion Delete template
    }
}
