/*
 * Holds one plugin instance parsed from the attributes of a plugin_instance element and writes it
 * out again under renamed attributes. Create reads only the current element's attributes and
 * leaves the reader where it is. Write needs ParentPlugin assigned beforehand, because the master
 * ID and the project file name come from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quadconverter.Datatypes
{
    public class PluginInstance
    {
        #region Properties

        public long ID { get; set; }

        public string Parent { get; set; }

        /// <summary>
        /// Not set by Read; it must be assigned before Write is called.
        /// </summary>
        public Plugin ParentPlugin { get; set; }

        public string Caption { get; internal set; }

        public ulong UserGroups { get; internal set; }

        public long CoCallPlugIn { get; internal set; }

        public long Quadrant2Position { get; internal set; }

        public long Quadrant3Position { get; internal set; }

        public bool HasConfiguration { get; internal set; }

        #region Visibility

        private bool visibleInAndroid;

        private bool visibleInIPhone;

        private bool visibleInQC;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Read replaces Parent and Caption with null when their attributes are absent.
        /// </summary>
        public PluginInstance()
        {
            this.Parent = string.Empty;
            this.Caption = string.Empty;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns the first instance with a matching ID, or null for a null collection or no
        /// match.
        /// </summary>
        public static PluginInstance GetPluginInstanceByID(long id, ICollection<PluginInstance> instances)
        {
            if (instances == null) return null;
            else
            {
                return instances.FirstOrDefault(x => x.ID == id);
            }
        }

        #endregion

        #region Internal Methods

        internal static PluginInstance Create(XmlReader xml)
        {
            PluginInstance instance = new PluginInstance();
            instance.Read(xml);
            return instance;
        }

        private void Read(XmlReader xml)
        {
            this.Caption = xml.GetAttribute("caption");
            this.Parent = xml.GetAttribute("parent");
            long parseID;
            // Each numeric field keeps its previous value, 0 on a new instance, when its attribute
            // is missing or not a number.
            if (long.TryParse(xml.GetAttribute("id"), out parseID))
                this.ID = parseID;
            long pos;
            if (long.TryParse(xml.GetAttribute("quad_2_pos"), out pos))
                this.Quadrant2Position = pos;
            if (long.TryParse(xml.GetAttribute("quad_3_pos"), out pos))
                this.Quadrant3Position = pos;
            ulong userGroups;
            if (ulong.TryParse(xml.GetAttribute("usergrps"), out userGroups))
                 this.UserGroups = userGroups;

            //<plugin_instance id="1" parent="245" caption="DimLight" usergrps="1"
            //project="245_1.xml" userdef="userdef1.dat" quad_3="0" quad_2="0" visibleinqc="1"
            //visibleiniphone="0" visibleinandroid="0" coCallPlugIn="0" />

            string visQC = xml.GetAttribute("qc");
            // A missing qc attribute means visible; any present value other than "true", in any
            // letter case, means hidden, so qc="1" hides the instance.
            visibleInQC = (visQC == null || visQC.ToLower() == "true");
            string visIphone = xml.GetAttribute("gipc");
            visibleInIPhone = (visIphone == null || visIphone.ToLower() == "true");
            string visAndroid = xml.GetAttribute("gac");
            // A missing gac attribute copies the iPhone result, so gipc="false" with no gac hides
            // the instance on Android too.
            visibleInAndroid = (visAndroid == null ? visibleInIPhone : visAndroid.ToLower() == "true");
            long coCallPlugIn;
            if (long.TryParse(xml.GetAttribute("coCallPlugIn"), out coCallPlugIn))
                CoCallPlugIn = coCallPlugIn;
        }

        internal void Write(XmlTextWriter xml)
        {
            //<plugin_instance id="1" class="245" title="bin" group="1" project="245_1.xml"
            //userdef="userdef1.dat" quad_3="0" quad_2="0" visibleinqc="1" visibleiniphone="1" visibleinandroid="1" />
            xml.WriteStartElement("plugin_instance");
            xml.WriteAttributeString("id", ID.ToString());
            xml.WriteAttributeString("class", Parent);
            xml.WriteAttributeString("master_id", ParentPlugin.MasterID);
            xml.WriteAttributeString("title", Caption);
            xml.WriteAttributeString("group", UserGroups.ToString());
            // Example: ParentPlugin.ID "245", ID 1 and HasConfiguration true give project
            // "245_1.xml"; when HasConfiguration is false, the value passed is null.
            xml.WriteAttributeString("project", HasConfiguration ? ParentPlugin.ID + "_" + ID.ToString() + ".xml" : null);
            xml.WriteAttributeString("userdef", "userdef" + ID.ToString() + ".dat");
            xml.WriteAttributeString("quad_3", Quadrant3Position.ToString());
            xml.WriteAttributeString("quad_2", Quadrant2Position.ToString());
            // The visibility read from qc, gipc and gac is written under visibleinqc,
            // visibleiniphone and visibleinandroid as "1" or "0".
            xml.WriteAttributeString("visibleinqc", visibleInQC ? "1" : "0");
            xml.WriteAttributeString("visibleiniphone", visibleInIPhone ? "1" : "0");
            xml.WriteAttributeString("visibleinandroid", visibleInAndroid ? "1" : "0");
            xml.WriteAttributeString("coCallPlugIn", CoCallPlugIn.ToString());
            xml.WriteEndElement();
        }
        #endregion
    }
}
