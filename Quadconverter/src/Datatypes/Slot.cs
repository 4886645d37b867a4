/*
 * Describes one slot of a template: its ID, text, kind, and whether it is required or generated.
 * Generated internal slots also carry a connector, a data type and their owning template.
 * SetSlotType maps the type text from template XML onto SlotType.
 */
using System;

namespace Quadconverter.Datatypes
{
    public class Slot
    {
        #region Public Properties

        public string ID { get; internal set; }

        public string Text { get; internal set; }

        private SlotType type;
        public SlotType Type { get { return type; } }

        public bool Required { get; internal set; }

        public bool Generated { get; internal set; }

        public string Connector { get; internal set; }

        public Template Template { get; internal set; }

        public string DType { get; internal set; }

        #endregion

        #region Public Enums

        public enum SlotType : int
        {
            CONum = 0,
            COText = 1,
            Scene = 2,
            Sequence = 3,
            Navigation = 4,
            PlugIn = 5,
            App = 6
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults describe a numeric slot that is required and not generated.
        /// </summary>
        public Slot()
        {
            this.type = SlotType.CONum;
            this.Required = true;
            this.Generated = false;
            this.Connector = string.Empty;
            this.DType = string.Empty;
        }

        #endregion

        #region Internal Methods

        public void SetSlotType(string value)
        {
            // Matching ignores letter case; an unrecognised value leaves the type unchanged, which
            // is CONum on a new slot.
            switch (value.ToLower())
            {
                case "ko_num": type = SlotType.CONum; break;
                case "ko_alpha": type = SlotType.COText; break;
                case "scene": type = SlotType.Scene; break;
                case "seq": type = SlotType.Sequence; break;
                case "navigation": type = SlotType.Navigation; break;
                case "plugin": type = SlotType.PlugIn; break;
                case "app": type = SlotType.App; break;
            }
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            // Example: Text "Switch" and ID "11" give "Switch [11]".
            return Text + " [" + ID + "]";
        }

        #endregion
    }
}
