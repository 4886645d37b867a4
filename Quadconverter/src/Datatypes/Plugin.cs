/*
 * Builds a plugin description from a plugin folder and writes it back out as a plugin_class XML
 * element. Create makes an empty Plugin, lets ReadHeader fill ID, name and version from
 * version.xml, then lets ReadData fill the client class name, instance limit and master ID from
 * interface.xml. A missing file is skipped and a read error is logged as a warning, so Create
 * always returns a Plugin, possibly holding only defaults. Write derives the emitted file names
 * from ID and MasterID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

namespace Quadconverter.Datatypes
{
    public class Plugin
    {
        #region Public Properties

        /// <summary>
        /// Set from the folder argument in Create and overwritten by an id element in version.xml
        /// when one is present; it is the key GetPluginByID matches and the prefix of the file
        /// names Write emits.
        /// </summary>
        public string ID { get; set; }

        public string Name { get; internal set; }

        public string Version { get; internal set; }

        public string QualifiedName { get; internal set; }

        /// <summary>
        /// Empty unless interface.xml has a master element; when non-empty it replaces ID in the
        /// assembly name that Write emits.
        /// </summary>
        public string MasterID { get; internal set; }

        public int InstanceCount { get; internal set; }

        public bool HasIconsZip { get; internal set; }

        public GraphicsSource IconSource { get; internal set; }

        public bool UseComponents { get; internal set; }

        #endregion

        #region Public Enums

        public enum GraphicsSource : byte
        {
            None = 0,
            Design = 1,
            Mixed = 2,
            Common = 3
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Strings start empty rather than null, so Write and lookups still work on a plugin whose
        /// files were missing.
        /// </summary>
        public Plugin()
        {
            this.ID = string.Empty;
            this.Name = string.Empty;
            this.Version = string.Empty;
            this.QualifiedName = string.Empty;
            this.MasterID = string.Empty;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Linear search with ordinal string equality: returns the first plugin whose ID matches,
        /// or null when none does or the collection is null.
        /// </summary>
        public static Plugin GetPluginByID(string id, ICollection<Plugin> plugins)
        {
            if (plugins == null) return null;
            else
            {
                return plugins.FirstOrDefault(x => x.ID == id);
            }
        }
        #endregion

        #region Internal Methods

        internal static Plugin Create(string path, string id)
        {
            Plugin plugin = new Plugin();
            plugin.ID = id;

            // Header
            string headerPath = Path.Combine(path, "version.xml");
            // The two reads are guarded separately, so a broken header does not stop interface.xml
            // from being read.
            try
            {
                Logger.LogInfo("START readPluginHeader (" + headerPath + ")");
                // Runs before ReadData, so an id in the header overrides the id argument; ReadData
                // never touches ID.
                plugin.ReadHeader(headerPath);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error reading Plugin's [" + headerPath + "]: " + ex.ToString(), Logger.ErrorType.Warning, "kwpluread", Logger.ItemType.None, 0);
            }

            // Data
            string filepath = Path.Combine(path, "interface.xml");
            try
            {
                Logger.LogInfo("START readPluginData (" + filepath + ")");
                plugin.ReadData(filepath);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error reading Plugin's [" + filepath + "]: " + ex.ToString(), Logger.ErrorType.Warning, "kwpluread", Logger.ItemType.None, 0);
            }

            return plugin;
        }

        #endregion

        #region Private Methods

        private void ReadHeader(string file)
        {
            if (File.Exists(file)) using (XmlReader xml = XmlReader.Create(file))
                {
                    xml.MoveToContent();
                    if (xml.IsEmptyElement) return;
                    // ReadElementContentAsString already moves past the element, so the loop reads
                    // on only after other nodes.
                    xml.Read();
                    while (!xml.EOF)
                    {
                        // Other elements, at any depth, are passed over by the Read at the bottom
                        // of the loop; if id, name or version appears twice, the later one wins.
                        if (xml.NodeType == XmlNodeType.Element)
                            switch (xml.Name)
                            {
                                case "id": this.ID = xml.ReadElementContentAsString(); continue;
                                case "name": this.Name = xml.ReadElementContentAsString(); continue;
                                case "version": this.Version = xml.ReadElementContentAsString(); continue;
                            }
                        xml.Read();
                    }
                }
        }

        private void ReadData(string file)
        {
            if (File.Exists(file)) using (XmlReader xml = XmlReader.Create(file))
                {
                    xml.MoveToContent();
                    if (xml.IsEmptyElement) return;
                    // Every element in the file is visited regardless of nesting, so if class or
                    // master appears more than once, the last occurrence sets the values.
                    while (xml.Read())
                    {
                        if (xml.NodeType == XmlNodeType.Element)
                            switch (xml.Name)
                            {
                                case "class":
                                    {
                                        //<class client_engine_version="0.23" nsclient="HS.Cl.HomeAutomation.Project.BinarySensor" max_instance_count="n">
                                        this.QualifiedName = xml.GetAttribute("nsclient");
                                        int count;
                                        // A non-numeric limit such as "n" fails to parse and
                                        // InstanceCount keeps its previous value, 0 on a fresh
                                        // plugin.
                                        if (int.TryParse(xml.GetAttribute("max_instance_count"), out count))
                                            this.InstanceCount = count;
                                    } break;
                                case "master":
                                    {
                                        //<master id="992" group="x"/>
                                        this.MasterID = xml.GetAttribute("id");
                                    } break;
                            }
                    }
                }
        }

        internal void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("plugin_class");
            xml.WriteAttributeString("id", this.ID);
            xml.WriteAttributeString("master_id", this.MasterID);
            xml.WriteAttributeString("class", this.QualifiedName);
            // Example: ID "245" with MasterID "992" gives assembly "992_client.dll"; with an empty
            // MasterID the same plugin gives "245_client.dll".
            if (!string.IsNullOrEmpty(this.MasterID)) xml.WriteAttributeString("assembly", this.MasterID + "_client.dll");
            else xml.WriteAttributeString("assembly", this.ID + "_client.dll");
            xml.WriteAttributeString("design", this.ID + "_design.xml");
            // useComponents is written only when true, as "True", and icons only when HasIconsZip
            // is set; iconSource is always written as the enum member name, such as "None".
            if (this.UseComponents) xml.WriteAttributeString("useComponents", this.UseComponents.ToString());
            if (this.HasIconsZip) xml.WriteAttributeString("icons", this.ID + "_icons.zip");
            xml.WriteAttributeString("iconSource", this.IconSource.ToString());
            xml.WriteAttributeString("language", this.ID + "_lang.xml");
            xml.WriteEndElement();
        }

        #endregion
    }
}
