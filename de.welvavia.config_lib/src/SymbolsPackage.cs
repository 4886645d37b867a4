/*
 * Installs a symbol package by merging its icon files into SharpZipLib zip archives under the
 * client design folders. Install builds one map from archive path to the files to add: main
 * symbols by design number, language-dependent design folders, and design_0 subfolders. The
 * design_0 subfolders are read only after an optional background image conversion has finished.
 * UpdateIconArchives then writes each archive in turn, after which preview images, version.xml,
 * config_lang.xml and the source file are copied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Threading;
using de.welvavia.config_lib.Core;
using de.welvavia.config_lib.Core.Attribute;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace de.welvavia.config_lib
{
    public class SymbolsPackage : CBasePlugIn
    {
        /// <summary>
        /// Combined with InternalID as a search pattern, e.g. "abc" gives "abc*.xaml" and
        /// "abc*.png".
        /// </summary>
        private static readonly string[] IconsExtensions = { "*.xaml", "*.png" };

        /// <summary>
        /// contains all folders which contains custom language
        /// for layout templates &amp; combines
        /// </summary>
        private static readonly string[] L10NPreviewFolders = { "de", "en" };

        /// <summary>
        /// The preview copy uses the member name from ToString, such as menu, as a folder name; the
        /// Label values are not read in this file.
        /// </summary>
        internal enum ImageType : byte
        {
            [Label("mnu")]
            menu,
            [Label("tpl")]
            template,
            [Label("mytouch1")]
            mytouch1,
            [Label("mytouch4")]
            mytouch4,
        };

        /// <summary>
        /// Automatic starts the background image conversion during Install, but only when the
        /// converter executable is found in the working directory.
        /// </summary>
        internal enum ConversionMode : byte
        {
            None,
            Automatic,
        };

        public SymbolsPackage()
        {
            this.AddonType = AddonType.Symbols;
        }


        /// <summary>
        /// Defaults to menu, the first member, when it is not set.
        /// </summary>
        private ImageType type;
        /// <summary>
        /// The image type of the symbol package.
        /// </summary>
        internal ImageType Type { get { return this.type; } set { this.type = value; } }

        /// <summary>
        /// Defaults to None, so no conversion runs unless a caller sets Automatic.
        /// </summary>
        private ConversionMode conversion;
        /// <summary>
        /// gets or sets the symbol conversion mode which is used during installation.
        /// </summary>
        internal ConversionMode Conversion { get { return this.conversion; } set { this.conversion = value; } }

        /// <summary>
        /// Does not call the base Install; any exception in the main steps shows a translated
        /// message box, is logged, and makes the result false.
        /// </summary>
        public override bool Install(string srcFile, string srcPath, string destData, string destSrc)
        {
            bool success = false;
            string file = this.InternalID;
            string dest = string.Empty;
            string src = string.Empty;
            string archive = string.Empty;
            string[] directories;
            string[] files;

            try
            {
                // CREATE PLACEHOLDER IN APP DATA DIR
                dest = System.IO.Path.Combine(destData, file);
                // Needed because CopyMetadata writes into this folder; CreateDirectory does
                // nothing when the folder already exists.
                Directory.CreateDirectory(dest);

                // COLLECT ALL DESIGN DIRECTORIES:
                List<string> clientDesigns = new List<string>();
                // GetDirectories returns paths that start with ClientPath, so these are already
                // full folder paths.
                directories = Directory.GetDirectories(CConfig.ClientPath, "design_*");
                foreach (string directory in directories)
                {
                    clientDesigns.Add(directory);
                }

                // COLLECT ALL ICON ARCHIVES TO UPDATE:
                Dictionary<string, List<string>> archiveContent = new Dictionary<string, List<string>>(DesignsCount);

                ManualResetEvent manualResetEvent = null;
                string design0 = null;
                directories = Directory.GetDirectories(srcPath, "design_0");
                if (directories.Length > 0)
                {
                    // Only a folder named exactly design_0 is used; it is read at the design_0
                    // step further down.
                    design0 = directories[0];
                    // IF WE HAVE TO RENDER SYMBOLS WE WANT TO START NOW:
                    if (File.Exists("SELSATIAImager.exe") && conversion == ConversionMode.Automatic)
                    {
                        // Install waits on this event before reading design_0's subfolders, so the
                        // conversion runs alongside the collection steps below.
                        manualResetEvent = new ManualResetEvent(false);

                        if (directories != null && directories.Length > 0)
                        {
                            ImageConverter converter = new ImageConverter("converter.config.xml", design0, manualResetEvent);
                            // The converter runs on a thread-pool thread and gets the design_0
                            // path and the event.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(converter.ConvertImages));
                        }
                    }
                }

                // WHILE WE RENDER SYMBOLS WE CONTINUE TO COLLECT THEM:
                // COLLECT ALL NEW (MAIN) SYMBOLS:
                src = Path.Combine(srcPath, "common");
                // Main symbols come from common when that folder exists, otherwise from xaml.
                if (!Directory.Exists(src))
                {
                    src = Path.Combine(srcPath, "xaml");
                }

                if (Directory.Exists(src))
                {
                    foreach (string extension in IconsExtensions)
                    {
                        files = Directory.GetFiles(src, file + extension);
                        foreach (string filename in files)
                        {
                            foreach (string clientDesign in clientDesigns)
                            {
                                // XAML SYMBOLS >> designs 1-4.
                                // PNG SYMBOLS >> designs 5-6.
                                if ((extension.Equals("*.xaml") && Regex.IsMatch(clientDesign, @"\w_[1234]", RegexOptions.Compiled))
                                    || (extension.Equals("*.png") && Regex.IsMatch(clientDesign, @"\w_[56]", RegexOptions.Compiled)))
                                {
                                    // clientDesign is already a full path, and Path.Combine
                                    // returns a rooted second argument unchanged, so this gives
                                    // clientDesign\icons.zip.
                                    archive = Path.Combine(Path.Combine(CConfig.ClientPath, clientDesign), "icons.zip");

                                    if (!archiveContent.ContainsKey(archive))
                                    {
                                        archiveContent.Add(archive, new List<string>());
                                    }

                                    // One file can be queued for several archives, once for each
                                    // matching design.
                                    archiveContent[archive].Add(filename);
                                }
                            }
                        }
                    }
                }

                // COLLECT ALL LANGUAGE DEPENDENT SYMBOLS:
                directories = Directory.GetDirectories(srcPath, "design_*");
                foreach (string directory in directories)
                {
                    // Skips design_0, which is handled after the converter has finished.
                    if (!directory.EndsWith("0"))
                    {
                        DirectoryInfo designInfo = new DirectoryInfo(directory);
                        // A folder such as design_3 in the package maps to
                        // ClientPath\design_3\icons.zip.
                        src = Path.Combine(Path.Combine(CConfig.ClientPath, designInfo.Name), "icons.zip");
                        if (!archiveContent.ContainsKey(src))
                        {
                            // The key is added even when no files match, so UpdateIconArchives
                            // still opens this archive.
                            archiveContent.Add(src, new List<string>());
                        }

                        if (!directory.Equals(".") && !directory.Equals(".."))
                        {
                            foreach (string extension in IconsExtensions)
                            {
                                files = Directory.GetFiles(directory, file + extension);
                                foreach (string filename in files)
                                {
                                    archiveContent[src].Add(filename);
                                }
                            }
                        }
                    }
                }

                // WAIT FOR CONVERTER:
                if (manualResetEvent != null)
                {
                    // Blocks until the converter signals, so the converted images in design_0 are
                    // in place before they are collected.
                    manualResetEvent.WaitOne();
                }

                // REPLACE ELEMENTS INSIDE ALL-DESIGN-ARCHIVE:
                if (design0 != null)
                {
                    string designZip = "icons.zip";
                    string designDir = Path.Combine(CConfig.ClientPath, "design_0");
                    string wildcard = file + "*.*";

                    // Called with no archive name, so it only makes sure the client design_0
                    // folder exists.
                    CheckDesignZero(designDir, null);
                    directories = Directory.GetDirectories(design0);
                    foreach (string directory in directories)
                    {
                        DirectoryInfo designInfo = new DirectoryInfo(directory);
                        // A subfolder named en, for example, maps to icons.en.zip in the client
                        // design_0 folder.
                        designZip = "icons" + "." + designInfo.Name + "." + "zip";
                        // Creates an empty archive when it is missing, because UpdateIconArchives
                        // can only open existing files.
                        CheckDesignZero(designDir, designZip);
                        src = Path.Combine(designDir, designZip);

                        if (!archiveContent.ContainsKey(src))
                        {
                            archiveContent.Add(src, new List<string>());
                        }

                        // Unlike the earlier steps, this takes every file type whose name starts
                        // with InternalID.
                        files = Directory.GetFiles(directory, wildcard);
                        foreach (string filename in files)
                        {
                            archiveContent[src].Add(filename);
                        }
                    }
                }

                // UPDATE ICON ARCHIVES:
                UpdateIconArchives(archiveContent);

                // COPY PREVIEW IMAGES:
                foreach (string language in L10NPreviewFolders)
                {
                    // Previews are copied only for the de and en folders listed in
                    // L10NPreviewFolders.
                    this.CopyPreviewImages(srcPath, file, "*.png", this.type.ToString(), language);
                }

                // COPY DATA TO APPDATA:
                CopyMetadata(srcPath, destData, file, "version.xml");
                // File.Copy throws when either metadata file is missing, which makes Install
                // return false even though the archives have already been updated.
                CopyMetadata(srcPath, destData, file, "config_lang.xml");

                // COPY SOURCE FILE TO SRC:
                try
                {
                    // Errors in this step are only logged and do not change the result.
                    src = Path.Combine(destSrc, file + Path.GetExtension(srcFile));
                    if (!srcFile.Equals(src))
                    {
                        // Skipped when the source already sits at its destination, so a file is
                        // not copied onto itself.
                        File.Copy(srcFile, src, true);
                    }
                }
                catch (Exception exc)
                {
                    CLog.Error.Log(exc);
                }
                success = true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), ex.Message);
                MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.error"));
                CLog.Error.Log(ex);
            }
            return success;
        }

        /// <summary>
        /// makes sure the design folder and the given icon archive exist.
        /// </summary>
        private static void CheckDesignZero(string dir, string archiveName)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            if (!string.IsNullOrEmpty(archiveName))
            {
                string file = Path.Combine(dir, archiveName);
                if (!File.Exists(file))
                {
                    // Creating and committing an empty update writes a valid empty archive that
                    // ZipFile can open later.
                    using (ZipFile zip = ZipFile.Create(file))
                    {
                        zip.BeginUpdate();
                        zip.CommitUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Adds new or newer icons to the icons.zip archives.
        /// </summary>
        private void UpdateIconArchives(Dictionary<string, List<string>> archives)
        {
            foreach (string archive in archives.Keys)
            {
                // All additions to one archive are collected between BeginUpdate and CommitUpdate
                // and written in a single commit.
                using (ZipFile zip = new ZipFile(archive))
                {
                    zip.BeginUpdate();
                    // Ids that match PackageIDRegex add every file; other ids add a file only when
                    // its entry is missing or older than the file's last write time.
                    if (CPlugInManager.PackageIDRegex.IsMatch(this.InternalID))
                    {
                        foreach (string file in archives[archive])
                        {
                            // Entries are stored under the bare file name, so the source folder
                            // structure is not kept inside the archive.
                            zip.Add(file, Path.GetFileName(file));
                        }
                    }
                    else
                    {
                        foreach (string file in archives[archive])
                        {
                            FileInfo info = new FileInfo(file);
                            ZipEntry entry = zip.GetEntry(info.Name);
                            if (entry == null || entry.DateTime < info.LastWriteTime)
                            {
                                zip.Add(file, info.Name);
                            }
                        }
                    }
                    zip.CommitUpdate();
                }
            }
        }

        private void CopyPreviewImages(string sourcePath, string key, string extension, string imageType, string language)
        {
            string prevDir = Path.Combine(sourcePath, "preview" + "_" + language);
            // A language without a preview folder is skipped without error.
            if (Directory.Exists(prevDir))
            {
                string[] files = Directory.GetFiles(prevDir, key + extension);
                // For example, language de and type menu give BasePath\client\preview\de\menu\.
                string destDir = Path.Combine(CConfig.BasePath, string.Format("client\\preview\\{0}\\{1}\\", language, imageType));
                if (!Directory.Exists(destDir))
                {
                    Directory.CreateDirectory(destDir);
                }

                foreach (string file in files)
                {
                    string dest = Path.Combine(destDir, Path.GetFileName(file));
                    File.Copy(file, dest, true);
                }
            }
        }

        private static void CopyMetadata(string sourcePath, string destinationPath, string key, string fileName)
        {
            string src = Path.Combine(sourcePath, fileName);
            // The destination folder is the one Install created at its start under destData.
            string dest = Path.Combine(Path.Combine(destinationPath, key), fileName);
            File.Copy(src, dest, true);
        }
    }
}
