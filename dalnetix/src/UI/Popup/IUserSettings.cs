/*
 * Contract for loading user settings from an XmlReader and writing them to an XmlWriter.
 */
using System.Xml;

namespace dalnetix.UI.Popup
{
    public interface IUserSettings
    {
        void onLoadUserSettings(XmlReader xml);

        void writeUserSettings(XmlWriter xml);
    }
}
