using System;

namespace de.welvavia.config_lib
{
    public class CBasePlugIn
    {
        #region Helper
        protected const byte DesignsCount = 7;
        #endregion

        #region Variables
        private string internalID;
        private string lngKey = string.Empty;
        private string name;
        private string version;
        private string filePath;
        private string manufacturer = string.Empty;
        private string contact = string.Empty;
        private bool supportGIPC;
        #endregion

        #region Properties

        public Core.AddonType AddonType { get; protected set; }
        /// <summary>
        /// gets or sets the internal id of the add-on.
        /// </summary>
        public string InternalID
        {
            get { return internalID; }
            set { internalID = value; }
        }
        /// <summary>
        /// gets or sets the language key of the add-on.
        /// The key will be translated at runtime.
        /// </summary>
        public string LngKey
        {
            get { return lngKey; }
            set { lngKey = value; }
        }
        /// <summary>
        /// gets or sets the (untranslated) name of the add-on.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// gets or sets the version of the add-on.
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        /// <summary>
        /// gets the location of the add-on on the hard disk.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        /// <summary>
        /// gets or sets the manufacturer of the add-on.
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }
        /// <summary>
        /// gets or sets the contact of the manufacturer.
        /// </summary>
        public string Contact
        {
            get { return contact; }
            set { contact = value; }
        }
        /// <summary>
        /// gets a flag indicating whether or not this add-on supports the "Get it! Play ..."
        /// service of the Selsatia terminals.
        /// </summary>
        public bool SupportGIPC
        {
            get { return supportGIPC; }
            set { supportGIPC = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// determines whether or not the (PDF) help file for your current language exists
        /// or not. If it exists, the location of the help file will be returned. If it
        /// doesn't exist, the location of the default help file will be returned.
        /// </summary>
        public string GetHelpFile()
        {
            string path = string.Empty;
            string pathDefault = string.Empty;
            string helpDir = System.IO.Path.Combine(this.FilePath, "help");
            if (this is CPluginTemplate)
            {
                // Plug-in help files use the prefix "p"; a localized PDF wins over a localized
                // CHM.
                path = System.IO.Path.Combine(helpDir, "p" + this.InternalID + "_" + CConfig.LanguageCode + ".pdf");
                if (!System.IO.File.Exists(path))
                    path = System.IO.Path.Combine(helpDir, "p" + this.InternalID + "_" + CConfig.LanguageCode + ".chm");
                // The default-language fallback follows the same PDF-then-CHM order.
                pathDefault = System.IO.Path.Combine(helpDir, "p" + this.InternalID + "_" + CConfig.DefaultCode + ".pdf");
                if (!System.IO.File.Exists(pathDefault))
                    pathDefault = System.IO.Path.Combine(helpDir, "p" + this.InternalID + "_" + CConfig.DefaultCode + ".chm");
            }
            else if (this is CDeviceTemplate)
            {
                // Device template help files use the prefix "t" and the same lookup order.
                path = System.IO.Path.Combine(helpDir, "t" + this.InternalID + "_" + CConfig.LanguageCode + ".pdf");
                if (!System.IO.File.Exists(path))
                    path = System.IO.Path.Combine(helpDir, "t" + this.InternalID + "_" + CConfig.LanguageCode + ".chm");
                pathDefault = System.IO.Path.Combine(helpDir, "t" + this.InternalID + "_" + CConfig.DefaultCode + ".pdf");
                if (!System.IO.File.Exists(pathDefault))
                    pathDefault = System.IO.Path.Combine(helpDir, "t" + this.InternalID + "_" + CConfig.DefaultCode + ".chm");
            }

            // Any other add-on type leaves both paths empty, so an empty string comes back. The
            // default path is returned without checking that it exists.
            return System.IO.File.Exists(path) ? path : pathDefault;
        }

        /// <summary>
        /// determines whether or not the preview image file for your current language exists
        /// or not. If it exists, the location of the preview file will be returned. If it
        /// doesn't exist, the location of the default preview will be returned.
        /// </summary>
        public string GetPreviewFile()
        {
            string path, pathDefault;
            // Previews are PNG files named "prev_" plus the language code. For example, "de" gives
            // thumbs\prev_de.png.
            string thumbsDir = System.IO.Path.Combine(this.FilePath, "thumbs");
            path = System.IO.Path.Combine(thumbsDir, "prev_" + CConfig.LanguageCode + ".png");
            pathDefault = System.IO.Path.Combine(thumbsDir, "prev_" + CConfig.DefaultCode + ".png");

            return System.IO.File.Exists(path) ? path : pathDefault;
        }

        /// <summary>
        /// moves and renames the add-on to a new location on your hard disk.
        /// </summary>
        /// <param name="srcFile">the previous file location.</param>
        /// <param name="srcPath">the previous folder location.</param>
        /// <param name="destData">the new internal destination or location.</param>
        /// <param name="destSrc">the new external destination or location.</param>
        public virtual bool Install(string srcFile, string srcPath, string destData, string destSrc)
        {
            // Stays false unless every step inside the try succeeds. Callers use it to decide
            // whether to run follow-up steps.
            bool success = false;

            // The internal id names both the data folder and the stored source file. It must
            // therefore be usable as a file name.
            string file = this.InternalID;
            try
            {
                // COPY FILES
                CopyFolder(srcPath, System.IO.Path.Combine(destData, file), true);

                try
                {
                    // The extracted folder is removed only after copying. If removal fails, the
                    // error is logged and the install continues.
                    System.IO.Directory.Delete(srcPath, true);
                }
                catch (Exception ex)
                {
                    CLog.Error.Log(ex);
                }

                // COPY SOURCE FILE
                string destFile = System.IO.Path.Combine(destSrc, file + System.IO.Path.GetExtension(srcFile));
                // Copying a file onto itself would throw, so the copy is skipped when the source
                // is already in place.
                if (!srcFile.Equals(destFile))
                {
                    System.IO.File.Copy(srcFile, destFile, true);
                }

                // UPDATE FILE PATH
                this.FilePath = System.IO.Path.Combine(destData, file);

                // FilePath changes only on success, so a failed install keeps the old location.
                success = true;
            }
            catch (Exception ex)
            {
                string msg = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), ex.Message);
                System.Windows.Forms.MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.error"));
                CLog.Error.Log(ex);
            }

            return success;
        }

        /// <summary>
        /// Copies the folder, overwriting existing files. If sub is true, it also recurses into
        /// subfolders.
        /// </summary>
        private static void CopyFolder(string src, string dest, bool sub)
        {
            if (!System.IO.Directory.Exists(dest))
                System.IO.Directory.CreateDirectory(dest);

            // FILES
            string[] files = System.IO.Directory.GetFiles(src);
            foreach (string filesrc in files)
            {
                string filedest = System.IO.Path.Combine(dest, System.IO.Path.GetFileName(filesrc));
                System.IO.File.Copy(filesrc, filedest, true);
            }

            // SUBDIRECTORIES
            if (sub)
            {
                string[] dirs = System.IO.Directory.GetDirectories(src);
                foreach (string dir in dirs)
                {
                    // Replace swaps every occurrence of src in the path, not only the leading one.
                    // This is exact only when src does not appear again deeper in the path.
                    string newdest = dir.Replace(src, dest);
                    CopyFolder(dir, newdest, true);
                }
            }
        }
        #endregion
    }
}
