using System.Windows;
using System.Windows.Controls;

namespace dalnetix.Core
{
    /// <summary>
    /// Localization key of an enum member.
    /// </summary>
    public sealed class LocalizationAttribute : System.Attribute
    {
        public LocalizationAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
