namespace de.welvavia.config_lib
{
    /// <summary>
    /// Plug-in add-on. Its help files use the "p" prefix.
    /// </summary>
    public class CPluginTemplate : CBasePlugIn
    {
        /// <summary>
        /// the class name of the plug-in (type.FullName)
        /// </summary>
        private string className = string.Empty;

        public CPluginTemplate()
        {
            this.AddonType = Core.AddonType.PlugIn;
        }

        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }
    }
}
