using de.welvavia.config_lib.Core.Attribute;

namespace de.welvavia.config_lib.Core
{
    /// <summary>
    /// Add-on kinds; the Localization text is the word the deletion message uses (CSPEC-675).
    /// </summary>
    public enum AddonType : byte
    {
        None,
        [Localization("plugin")]
        PlugIn,
        [Localization("symbol")]
        Symbols,
        [Localization("denote")]
        Template
    }
}
