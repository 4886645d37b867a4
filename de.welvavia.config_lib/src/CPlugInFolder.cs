using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace de.welvavia.config_lib
{
    public class CPlugInFolder
    {
        /// <summary>
        /// Folder entries keyed by the "key" attribute of each devicetpl element; filled only by
        /// Load, which clears it first.
        /// </summary>
        public Dictionary<string, CPlugInFolderItem> _Folder = new Dictionary<string, CPlugInFolderItem>();

        #region Instance

        private static CPlugInFolder _Devices;

        /// <summary>Instance of the device plugin folder list.</summary>
        public static CPlugInFolder Devices
        {
            get
            {
                // Lazily created on first access without locking, so first use is expected from a
                // single thread.
                if (_Devices == null)
                {
                    _Devices = new CPlugInFolder();
                }
                return _Devices;
            }
        }

        #endregion Instance

        #region Constructor

        /// <summary>Empty constructor.</summary>
        public CPlugInFolder()
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>Load a list with templates.</summary>
        /// <param name="_file">Path to the list config file.</param>
        public void Load(string _file)
        {
            // Cleared before the existence check, so a missing file leaves an empty list rather
            // than the previous one.
            _Folder.Clear();

            if (!File.Exists(_file))
            {
                return;
            }

            XmlReader _reader = null;

            try
            {
                _reader = XmlReader.Create(_file);

                while (_reader.Read())
                {
                    if (_reader.NodeType == XmlNodeType.Element)
                    {
                        switch (_reader.Name)
                        {
                            case "devicetpl":

                                CPlugInFolderItem _item = new CPlugInFolderItem();

                                // Icons are only overwritten when the attribute is present, so the
                                // item keeps "folder.ico" and "qdevicetpl.ico" otherwise.
                                if (_reader.GetAttribute("folder_icon") != null)
                                {
                                    _item.FolderIcon = _reader.GetAttribute("folder_icon");
                                }

                                if (_reader.GetAttribute("entry_icon") != null)
                                {
                                    _item.EntryIcon = _reader.GetAttribute("entry_icon");
                                }

                                _item.Key = _reader.GetAttribute("key");
                                _item.Path = CTranslate.Lng.Translate(_reader.GetAttribute("text"));

                                // Elements with a missing or empty key are dropped; a repeated key
                                // makes Dictionary.Add throw, which ends the load with the entries
                                // read so far.
                                if (_item.Key != null && _item.Key.Length > 0)
                                {
                                    //Add unique element.
                                    _Folder.Add(_item.Key, _item);
                                }

                                break;
                        }
                    }
                }
            }

            finally
            {
                if (_reader != null)
                {
                    _reader.Close();
                }
            }
        }

        /// <summary>Get a entry icon of a entry folder.</summary>
        /// <param name="_key">Key of the entry folder.</param>
        /// <param name="_default">Default icon if no one is set.</param>
        /// <returns></returns>
        public string GetEntryIcon(string _key, string _default)
        {
            // A null key would make ContainsKey throw, hence the explicit null test before the
            // lookup.
            if (_key != null &&
                _Folder.ContainsKey(_key) &&
                _Folder[_key].EntryIcon != null)
            {
                return _Folder[_key].EntryIcon;
            }

            return _default;
        }

        /// <summary>Get a folder icon of a entry folder.</summary>
        /// <param name="_key">Key of the entry folder.</param>
        /// <param name="_default">Default icon if no one is set.</param>
        /// <returns></returns>
        public string GetFolderIcon(string _key, string _default)
        {
            if (_key != null &&
                _Folder.ContainsKey(_key) &&
                _Folder[_key].FolderIcon  != null)
            {
                return _Folder[_key].FolderIcon;
            }

            return _default;
        }

        /// <summary>Get a Path from the folder.</summary>
        /// <param name="_key">Key of the entry folder.</param>
        /// <returns>Path</returns>
        public string GetPath(string _key)
        {
            // Unlike the icon getters, a null key throws here, and an unknown key returns an empty
            // string, not null.
            if (_Folder.ContainsKey(_key))
            {
                return _Folder[_key].Path;
            }
            return "";
        }

        #endregion Methods
    }

    #region CPlugInFolderItem

    /// <summary>Relevant attributes of a plugin folder element.</summary>
    public class CPlugInFolderItem
    {

        ///<summary>Path of the plugin.</summary>
        public string Path = "";
        ///<summary>Key of the plugin.</summary>
        public string Key = "";
        ///<summary>Icon of the folder.</summary>
        public string FolderIcon = "folder.ico";
        ///<summary>Icon of the entries.</summary>
        public string EntryIcon = "qdevicetpl.ico";

        /// <summary>Empty constructor.</summary>
        public CPlugInFolderItem()
        {
        }
    }

    #endregion CPlugInFolderItem
}
