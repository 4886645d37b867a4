/*
 * Keeps the list of add-on versions used by the project and writes it out as an info element.
 * Write rebuilds the list through SetVersions on every call. It then writes one element per entry,
 * named after its lower-cased AddonType (such as plugin or template), with id, name and version
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quadconverter.Datatypes;
using System.Xml;
using System.Collections.ObjectModel;

namespace Quadconverter.OutputFiles
{
    public static class Versions
    {
        /// <summary>
        /// List wraps this same list instance, so the Clear and Add calls in SetVersions show
        /// through List without a new wrapper being made.
        /// </summary>
        private static List<VersionInfo> list;

        static Versions()
        {
            list = new List<VersionInfo>();
            List = new ReadOnlyCollection<VersionInfo>(list);
        }

        public static ReadOnlyCollection<VersionInfo> List
        {
            get; private set;
        }

        internal static void Write(XmlTextWriter xml)
        {
            SetVersions();

            // write list into xml
            xml.WriteStartElement("info");
            foreach (var item in List)
            {
                xml.WriteStartElement(item.AddonType.ToString().ToLower());
                xml.WriteAttributeString("id", item.Identifier);
                xml.WriteAttributeString("name", item.Name);
                xml.WriteAttributeString("version", item.Version);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        private static void SetVersions()
        {
            list.Clear();
            string name = String.Empty;

            // Plugins
            foreach (var plugin in Plugins.ProjectPlugins)
            {
                name = plugin.Name;

                // Falls es sich um ein Tastenmatrix-plugin handelt, hat ein configupdate ein individuellen Namen
                var itemInstance = Plugins.Instances.FirstOrDefault(x => x.Parent == plugin.ID);
                if (itemInstance != null)
                {
                    name = itemInstance.Caption;
                }
                list.Add(
                        new VersionInfo(
                            AddonType.PlugIn,
                            plugin.ID,
                            name,
                            plugin.Version
                        ));
            }
            
            // template
            foreach (var template in Templates.ProjectTemplates)
			{
                list.Add(
                        new VersionInfo(
                            AddonType.Template,
                            template.ID,
                            template.Name,
                            template.Version
                        ));
			}

            // Sorts with VersionInfo's own comparison, so the output order is whatever that
            // comparison defines.
            list.Sort();
        }

    }
}
