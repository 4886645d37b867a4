namespace de.welvavia.config_lib
{
    /// <summary>
    /// a slot of a device template, read from interface.xml.
    /// </summary>
    public class CTemplateSlot
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public string ShortHelp { get; set; }
        public string SlotType { get; set; }
        public bool Required { get; set; }
    }
}
