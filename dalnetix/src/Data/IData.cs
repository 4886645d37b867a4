using System.Xml;

namespace dalnetix.Data
{
    /// <summary>
    /// Provides loading of instance data from XML.
    /// </summary>
    public interface IData
    {
        /// <summary>
        /// Populates the instance with XML content.
        /// </summary>
        /// <param name="xml">The <see cref="XmlReader"/> with the read data</param>
        void LoadData(XmlReader xml);
    }
}
