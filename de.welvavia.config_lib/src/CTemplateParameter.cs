using System.Xml;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// a parameter of a device template, read from its "parameter" element in interface.xml.
    /// </summary>
    public class CTemplateParameter
    {
        public CTemplateParameter(string templateID, XmlReader reader)
        {
            this.ID = reader.GetAttribute("id");
            // A missing or unreadable "visible" attribute means visible.
            bool visible;
            this.isVisible = !bool.TryParse(reader.GetAttribute("visible"), out visible) || visible;
        }

        public string ID { get; set; }
        public string Text { get; set; }
        public string ShortHelp { get; set; }
        public bool isVisible { get; set; }
    }
}
