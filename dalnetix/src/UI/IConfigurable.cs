/*
 * Contract for a component with a configuration Guid, a configuration-mode switch, and XML load
 * and store methods.
 */
using System;
using System.Xml;

namespace dalnetix.UI
{
    public interface IConfigurable
    {
        Guid ConfigurationID
        {
            get;
        }

        void SetConfigurationMode(bool enable);

        void LoadConfiguration(XmlReader xml);

        void StoreConfiguration(XmlWriter xml);
    }
}
