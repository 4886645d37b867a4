/*
 * Tests the configuration library against throw-away folders: listing and importing plug-ins,
 * templates and symbol packages, containers that nest packages, deletion rules, help and preview
 * lookup, persisting settings, log rotation, the single-instance mutex and translation files.
 * Helpers build files and zip packages from alternating name/content pairs, and Quad sets the
 * static paths and language and initialises all three managers. Because that state is static, each
 * test first sets the values it reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using de.welvavia.config_lib;
using de.welvavia.config_lib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Quad.Tests
{
    /// <summary>
    /// The library keeps static state (CConfig, CTranslate, the CPlugInManager singletons), so
    /// every test that touches it sits in this collection. Each test sets up its own temp folders.
    /// </summary>
    [Collection("config_lib")]
    public class ConfigLibTests : IDisposable
    {
        /// <summary>
        /// Every folder made by NewDir, deleted recursively on Dispose.
        /// </summary>
        private readonly List<string> dirs = new List<string>();

        public void Dispose()
        {
            // A folder still locked is left behind rather than failing the test.
            foreach (string dir in dirs) try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private string NewDir()
        {
            // A GUID in "N" form makes each folder name unique.
            string dir = Path.Combine(Path.GetTempPath(), "qcl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            dirs.Add(dir);
            return dir;
        }

        /// <summary>Writes name/content pairs below dir (a byte[] content is written as is).</summary>
        private static void Write(string dir, params object[] files)
        {
            // Pairs alternate name then content, so the count must be even; names may contain "/"
            // since parent folders are created.
            for (int i = 0; i < files.Length; i += 2)
            {
                string file = Path.Combine(dir, (string)files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, Bytes(files[i + 1]));
            }
        }

        private static byte[] Bytes(object content)
        {
            // Content other than a byte array or string throws an invalid cast.
            return content as byte[] ?? Encoding.UTF8.GetBytes((string)content);
        }

        /// <summary>Builds a package (zip) from name/content pairs.</summary>
        private static string Zip(string file, params object[] files)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
            {
                for (int i = 0; i < files.Length; i += 2)
                {
                    // Entry names are used as given, which lets a test put "../" into an archive.
                    zip.PutNextEntry(new ZipEntry((string)files[i]));
                    byte[] data = Bytes(files[i + 1]);
                    zip.Write(data, 0, data.Length);
                }
            }
            return file;
        }

        private static string Version(string root, string id, string name, string extra = "")
        {
            // Every package gets version 1.0, so importing the same file twice meets the same
            // version; for example Version("plugin", "12-1", "#p.name") wraps id, version and name
            // in a header under a plugin root.
            return string.Format("<{0}><header><id>{1}</id><version>1.0</version><name>{2}</name>{3}</header></{0}>", root, id, name, extra);
        }

        private static string Lang(string code, string key, string text)
        {
            // One language with a single text, enough for an add-on name or slot text to be
            // translated.
            return string.Format("<languages><language code=\"{0}\" text=\"x\"><text key=\"{1}\">{2}</text></language></languages>", code, key, text);
        }

        private const string PluginInterface = "<plugin><class nsconfig=\"Cam.Config\"/></plugin>";
        /// <summary>
        /// One slot, two parameters of which only p1 is hidden, an icon set of two icons and one
        /// subtemplate; folder k1 is resolved through the device folder list.
        /// </summary>
        private const string TemplateInterface = "<template has_timer=\"true\" folder=\"k1\">"
            + "<slot id=\"s1\" text=\"#t.slot\" type=\"bool\" required=\"false\"/>"
            + "<parameter id=\"p1\" visible=\"false\"/><parameter id=\"p2\"/>"
            + "<iconset id=\"set\"><icon name=\"a\"/><icon name=\"b\"/></iconset>"
            + "<subtemplate text=\"#t.sub\"/></template>";

        private static object[] PluginFiles(string id)
        {
            // The name key "#p.name" translates to "Kamera" under the German language set by Quad.
            return new object[] { "version.xml", Version("plugin", id, "#p.name"), "interface.xml", PluginInterface, "config_lang.xml", Lang("de", "#p.name", "Kamera") };
        }

        private static object[] TemplateFiles(string id, params object[] more)
        {
            return new object[] { "version.xml", Version("template", id, "#t.name"), "interface.xml", TemplateInterface,
                "config_lang.xml", Lang("de", "#t.slot", "Schalter") }.Concat(more).ToArray();
        }

        private static object[] SymbolFiles(string id, params object[] more)
        {
            return new object[] { "version.xml", Version("qcm", id, "#s.name", "<imageType>Menu</imageType>"), "config_lang.xml", Lang("de", "#s.name", "Symbole") }.Concat(more).ToArray();
        }

        /// <summary>A quad folder: plug-ins, templates (with transform), a client with two designs.</summary>
        private string Quad()
        {
            // Imports write converter files into templates/transform, so it must exist.
            string root = NewDir();
            Directory.CreateDirectory(Path.Combine(root, "templates", "transform"));
            foreach (string design in new[] { "design_1", "design_5" })
            {
                Directory.CreateDirectory(Path.Combine(root, "client", design));
                // Each design starts with an icons.zip holding old.png, so tests can see new icons
                // merged next to it.
                Zip(Path.Combine(root, "client", design, "icons.zip"), "old.png", "x");
            }
            // Paths and language are set before the managers are initialised, since Init reads
            // them.
            CConfig.BasePath = root;
            CConfig.ClientPath = Path.Combine(root, "client");
            CTranslate.Lng.LanguageCode = "de";
            InitManagers(root);
            return root;
        }

        private static void InitManagers(string root)
        {
            CPlugInManager.PlugIns.Init(Path.Combine(root, "plugins"), AddonType.PlugIn);
            CPlugInManager.Templates.Init(Path.Combine(root, "templates"), AddonType.Template);
            CPlugInManager.Symbols.Init(Path.Combine(root, "client"), AddonType.Symbols);
        }

        private static List<string> Entries(string archive)
        {
            // Names come back in archive order, which the symbol test compares.
            using (ZipFile zip = new ZipFile(archive))
                return zip.Cast<ZipEntry>().Select(e => e.Name).ToList();
        }

        [Fact]
        public void InitListsPluginTemplateAndSymbolsAndSkipsABadId()
        {
            string root = Quad();
            string folders = Path.Combine(root, "folders.xml");
            // The folder list is loaded before Init so the template's folder key k1 resolves to
            // "Lights".
            File.WriteAllText(folders, "<folders><devicetpl key=\"k1\" text=\"Lights\"/></folders>");
            CPlugInFolder.Devices.Load(folders);
            Write(Path.Combine(root, "plugins", "data", "12-1"), PluginFiles("12-1"));
            // The id ".." is no valid folder name, so this add-on is skipped and only one plug-in
            // is listed.
            Write(Path.Combine(root, "plugins", "data", "bad"), "version.xml", Version("plugin", "..", "bad"));
            Write(Path.Combine(root, "templates", "data", "20-1"), TemplateFiles("20-1"));
            Write(Path.Combine(root, "client", "data", "30-1"), SymbolFiles("30-1"));

            // Quad already initialised empty managers; this second call reads the folders written
            // above.
            InitManagers(root);

            CPluginTemplate plugin = (CPluginTemplate)CPlugInManager.PlugIns.Items.Single();
            Assert.Equal(new[] { "12-1", "Kamera", "Cam.Config" }, new[] { plugin.InternalID, plugin.Name, plugin.ClassName });
            CDeviceTemplate template = (CDeviceTemplate)CPlugInManager.Templates.Items.Single();
            Assert.True(template.HasTimer);
            Assert.Equal("Lights", template.FolderPath);
            CTemplateSlot slot = template.Slots.Single();
            Assert.Equal(new object[] { "s1", "Schalter", "bool", false }, new object[] { slot.ID, slot.Text, slot.SlotType, slot.Required });
            Assert.Equal(new[] { "p1", "p2" }, template.Parameters.Select(p => p.ID));
            // p1 is hidden, so one visible parameter remains.
            Assert.Equal(1, template.VisibleParamsCount());
            Assert.Equal(new[] { "#t.sub" }, template.SubTemplates);
            // Icon sets are looked up as add-on id, a colon and set id.
            Assert.Equal(new[] { "a", "b" }, CIconSet._item.GetIconSet("20-1:set"));
            Assert.Equal("Symbole", Assert.IsType<SymbolsPackage>(CPlugInManager.Symbols.Items.Single()).Name);
        }

        [Fact]
        public void ImportPackageInstallsNewPackagesIgnoresTheSameVersionAndProxiesAMissingFile()
        {
            string root = Quad();
            string hsp = Zip(Path.Combine(root, "cam.hsp"), PluginFiles("12-2"));
            string hst = Zip(Path.Combine(root, "tpl.hst"), TemplateFiles("20-2", "conversions.xml", "<conversions/>"));
            bool[] state;

            CBasePlugIn plugin = CPlugInManager.PlugIns.ImportPackage(hsp, out state);
            // All three flags stay false for a fresh install; the package is unpacked under
            // data/<id> and kept under src as <id>.hsp.
            Assert.Equal(new[] { false, false, false }, state);
            Assert.True(File.Exists(Path.Combine(root, "plugins", "data", "12-2", "interface.xml")));
            Assert.True(File.Exists(Path.Combine(root, "plugins", "src", "12-2.hsp")));
            Assert.Same(plugin, CPlugInManager.PlugIns.Items.Single());

            CPlugInManager.PlugIns.ImportPackage(hsp, out state);
            // The same version again sets the first flag and adds no second item.
            Assert.Equal(new[] { true, false, false }, state);
            Assert.Single(CPlugInManager.PlugIns.Items);

            CPlugInManager.Templates.ImportPackage(hst, out state);
            // A conversions file in a template is copied to the transform folder, prefixed with
            // the template id.
            Assert.True(File.Exists(Path.Combine(root, "templates", "transform", "20-2_conversions.xml")));

            Assert.IsType<AddonProxy>(CPlugInManager.PlugIns.ImportPackage(Path.Combine(root, "none.hsp"), out state));
            // A missing file, and below a template without version.xml, give a proxy and set the
            // third flag.
            Assert.Equal(new[] { false, false, true }, state);
            Assert.IsType<AddonProxy>(CPlugInManager.Templates.ImportTemplate(Zip(Path.Combine(root, "noversion.hst"), "interface.xml", TemplateInterface), out state).Keys.Single());
            Assert.Equal(new[] { false, false, true }, state);
        }

        [Fact]
        public void SymbolsPackageMergesIconsIntoTheDesignArchivesAndCopiesPreviews()
        {
            string root = Quad();
            string hsm = Zip(Path.Combine(root, "sym.hsm"), SymbolFiles("30-2", "common/30-2.xaml", "<x/>", "common/30-2.png", "p",
                "design_1/30-2.png", "p1", "design_0/svg/30-2a.svg", "<svg/>", "preview_de/30-2.png", "p"));
            bool[] state;

            CPlugInManager.Symbols.ImportPackage(hsm, out state);

            string client = Path.Combine(root, "client");
            // design_1 gains the xaml and a single 30-2.png next to old.png, while design_5 gains
            // only the png.
            Assert.Equal(new[] { "old.png", "30-2.xaml", "30-2.png" }, Entries(Path.Combine(client, "design_1", "icons.zip")));
            Assert.Equal(new[] { "old.png", "30-2.png" }, Entries(Path.Combine(client, "design_5", "icons.zip")));
            // Entries under design_0/svg go into a separate icons.svg.zip of design_0.
            Assert.Equal(new[] { "30-2a.svg" }, Entries(Path.Combine(client, "design_0", "icons.svg.zip")));
            // preview_de files are copied under preview/de/menu, matching the package's Menu image
            // type.
            Assert.True(File.Exists(Path.Combine(client, "preview", "de", "menu", "30-2.png")));
            Assert.True(File.Exists(Path.Combine(client, "data", "30-2", "config_lang.xml")));
        }

        [Fact]
        public void ImportContainerImportsWhatItHoldsAndRefusesAnEntryOutsideItsFolder()
        {
            string root = Quad();
            byte[] hsm = File.ReadAllBytes(Zip(Path.Combine(root, "s.hsm"), SymbolFiles("30-3")));
            byte[] hst = File.ReadAllBytes(Zip(Path.Combine(root, "t.hst"), TemplateFiles("20-3", "30-3.hsm", hsm)));
            byte[] hsp = File.ReadAllBytes(Zip(Path.Combine(root, "p.hsp"), PluginFiles("12-3")));

            // The container holds a plug-in and a template, and the template in turn holds a
            // symbols package, so three add-ons come back.
            var result = CPlugInManager.Containers.ImportContainer(Zip(Path.Combine(root, "all.hsc"), "12-3.hsp", hsp, "20-3.hst", hst));

            Assert.Equal(new[] { "12-3", "20-3", "30-3" }, result.Keys.Select(a => a.InternalID).OrderBy(i => i));
            Assert.All(result.Values, s => Assert.Equal(new[] { false, false, false }, s));
            Assert.Equal("30-3", CPlugInManager.Symbols.Items.Single().InternalID);
            // An entry naming a path outside the container's folder is refused with
            // InvalidDataException.
            Assert.Throws<InvalidDataException>(() => CPlugInManager.Containers.ImportContainer(Zip(Path.Combine(root, "bad.hsc"), "../12-4.hsp", hsp)));
        }

        [Theory]
        [InlineData("a/b")]
        [InlineData("..")]
        [InlineData("")]
        public void DeleteRefusesAnIdThatIsNoFolderName(string id)
        {
            // An id containing a separator, "..", or an empty id is refused before anything is
            // deleted.
            Assert.False(CPlugInManager.Templates.Delete(new CDeviceTemplate { InternalID = id }));
        }

        [Theory]
        [InlineData(true, "p")]
        [InlineData(false, "t")]
        public void HelpAndPreviewFallBackToTheDefaultLanguage(bool isPlugin, string prefix)
        {
            string dir = NewDir();
            CBasePlugIn addon = isPlugin ? (CBasePlugIn)new CPluginTemplate() : new CDeviceTemplate();
            addon.FilePath = dir;
            addon.InternalID = "1-1";
            CConfig.LanguageCode = "en";
            CConfig.DefaultCode = "de";
            // Only default-language files exist, so lookup for en falls back to de; help names are
            // the prefix, the id and _language, for example p1-1_de.chm.
            Write(dir, "help/" + prefix + "1-1_de.chm", "", "thumbs/prev_de.png", "");

            Assert.Equal(Path.Combine(dir, "help", prefix + "1-1_de.chm"), addon.GetHelpFile());
            Assert.Equal(Path.Combine(dir, "thumbs", "prev_de.png"), addon.GetPreviewFile());
            Write(dir, "help/" + prefix + "1-1_en.pdf", "");
            // Once a file in the current language exists, it wins, and a .pdf is found as well as
            // a .chm.
            Assert.Equal(Path.Combine(dir, "help", prefix + "1-1_en.pdf"), addon.GetHelpFile());
        }

        [Fact]
        public void ConfigDataRoundTrips()
        {
            string file = Path.Combine(NewDir(), "config.xml");
            // Reading a file that does not exist yet still sets the file that SaveConfigData then
            // writes.
            CConfig.readConfigData(file);
            CConfig.LanguageCode = "en";
            CConfig.SubSplitter = 33.5;
            CConfig.AskBeforeDelete = false;
            CConfig.WindowState = 2;
            CConfig.Profile2 = "p2";
            CConfig.DefaultProject = "site.hs3";
            CConfig.SaveConfigData();

            CConfig.LanguageCode = "de";
            CConfig.SubSplitter = 50;
            CConfig.AskBeforeDelete = true;
            CConfig.WindowState = 1;
            CConfig.Profile2 = null;
            CConfig.DefaultProject = null;
            // Values are overwritten first, so only a real read can restore them.
            CConfig.readConfigData(file);

            Assert.Equal(new object[] { "en", 33.5, false, 2, "p2", "site.hs3" },
                new object[] { CConfig.LanguageCode, CConfig.SubSplitter, CConfig.AskBeforeDelete, CConfig.WindowState, CConfig.Profile2, CConfig.DefaultProject });
        }

        [Fact]
        public void LogRotatesPast100000BytesAndReportsToOnLog()
        {
            string log = Path.Combine(NewDir(), "warn.log");
            // One byte over the 100000-byte limit makes the next entry rotate the file.
            File.WriteAllText(log, new string('x', 100001));
            string seen = null;
            CLog.Warn.Init(log);
            CLog.Warn.OnLog = (message, tag) => seen = message;

            CLog.Warn.Log("Hallo");
            CLog.Warn.OnLog = null;

            Assert.Equal("Hallo", seen);
            // The whole old file moves to the .bak copy, and the new log holds the entry after a
            // bracketed prefix.
            Assert.Equal(100001, new FileInfo(log + ".bak").Length);
            Assert.EndsWith("] Hallo", File.ReadAllText(log).TrimEnd());
        }

        [Fact]
        public void MutexExistsOnlyWhileCreated()
        {
            string key = CMutex.CreateKey("T", NewDir());
            Assert.False(CMutex.Exist(key));
            Assert.True(CMutex.Create(key));
            Assert.True(CMutex.Exist(key));
            // After Free the key no longer exists.
            CMutex.Free();
            Assert.False(CMutex.Exist(key));

            // Held by another thread: Create fails, and Free has nothing to release.
            using (var held = new ManualResetEvent(false))
            using (var done = new ManualResetEvent(false))
            {
                // A named mutex with the same key, held by another thread until done is signalled.
                var holder = new Thread(() => { using (var mutex = new Mutex(true, key)) { held.Set(); done.WaitOne(); mutex.ReleaseMutex(); } });
                holder.Start();
                held.WaitOne();
                try
                {
                    Assert.False(CMutex.Create(key));
                    // Free must cope with a key it never acquired.
                    CMutex.Free();
                }
                finally
                {
                    // Signalled in finally so the holder thread always releases its mutex and
                    // ends.
                    done.Set();
                    holder.Join();
                }
            }
        }

        [Fact]
        public void ShippedLanguageFileListsGermanAndEnglishAndTranslates()
        {
            // The caller path points at this test's source, so the language file is found one
            // folder up in the system project.
            string file = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "de.welvavia.config_system", "language.xml");
            CLanguages.Lng.Init(file);
            Assert.Equal(new[] { "de", "en" }, CLanguages.Lng.Data.Select(l => l.Code));

            CTranslate.Lng.LanguageCode = "en";
            CTranslate.Lng.Open(file);
            Assert.Equal("Copying the files failed: {0}", CTranslate.Lng.Translate("#msg.system.copy.error"));
        }

        private static string SourceFile([CallerFilePath] string file = "")
        {
            return file;
        }

        [Fact]
        public void OpenMergesTextsOfTheCurrentLanguageAndUnknownKeysStayAsWritten()
        {
            string dir = NewDir();
            Write(dir, "a.xml", "<languages><language code=\"en\"><text key=\"#a\">A</text></language>"
                + "<language code=\"de\"><text key=\"#b\">B</text></language></languages>", "b.xml", Lang("en", "#c", "C"));
            CTranslate.Lng.LanguageCode = "en";

            CTranslate.Lng.Open(Path.Combine(dir, "a.xml"));
            CTranslate.Lng.Open(Path.Combine(dir, "b.xml"));
            CTranslate.Lng.Open(Path.Combine(dir, "missing.xml"));

            Assert.Equal(new[] { "A", "C", "#b", "#unknown" }, new[] { "#a", "#c", "#b", "#unknown" }.Select(CTranslate.Lng.Translate));
        }

        [Fact]
        public void MoveLocalSettingMovesTheFileIntoTheSettingsFolder()
        {
            string dir = NewDir();
            CConfig.SettingsPath = Path.Combine(dir, "settings");
            Directory.CreateDirectory(CConfig.SettingsPath);
            Write(dir, "local.xml", "<x/>");

            // The file leaves the given folder and lands, under the same name, in the settings
            // folder.
            CConfig.MoveLocalSetting(dir, "local.xml");

            Assert.False(File.Exists(Path.Combine(dir, "local.xml")));
            Assert.True(File.Exists(Path.Combine(CConfig.SettingsPath, "local.xml")));
        }
    }
}
