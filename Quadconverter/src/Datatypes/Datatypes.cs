/*
 * Holds the data types that are read from project XML and written back out in a different element
 * layout: action commands, actions, browsers and devices. Browser and Device each have a Read that
 * takes attributes from the reader's current element and a Write that emits one element, so Read
 * must run before Write for the written values to be set. Device.Read looks up its template in the
 * shared template lists and adds it to the project templates. It also fills per-slot and
 * per-parameter dictionaries that Write, ActionCmd.GetValue and the validator later read. Devices
 * whose template has a "cp" logic draw slot IDs from one static counter shared by every device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quadconverter.Datatypes
{
    #region Action

    #region Action CMD

    /// <summary>
    /// Holds one command of an action. Op is set only through SetCommand, and GetValue takes the
    /// value either from a device parameter or from Value.
    /// </summary>
    public class ActionCmd
    {
        private int op;

        public int Op
        {
            get { return op; }
        }

        public Slot Slot { get; internal set; }
        public Slot Source { get; internal set; }
        public string SlotID { get; internal set; }

        public double Value { get; internal set; }
        public string ValueByParam { get; internal set; }

        /// <summary>
        /// Looks up ValueByParam by parameter ID with a linear scan over the device's parameter
        /// dictionary. A missing ID gives "0", while a found parameter returns its stored string,
        /// which is null when Device.Read found no matching attribute. Without ValueByParam, Value
        /// is formatted with the current culture.
        /// </summary>
        public string GetValue(Device device)
        {
            if (false == string.IsNullOrEmpty(ValueByParam))
            {
                foreach (Parameter parameter in device.Tpl2Params.Keys)
                {
                    if (parameter.ID == ValueByParam)
                    {
                        return device.Tpl2Params[parameter];
                    }
                }

                return "0";
            }
            else
            {
                return Value.ToString();
            }
        }

        /// <summary>
        /// Accepts either a number or a command name. A name maps to its code and returns early. An
        /// unknown name leaves op at 0, because the failed TryParse already wrote 0 into it.
        /// </summary>
        public void SetCommand(string value)
        {
            if (false == int.TryParse(value, out op))
            {
                switch (value.ToLower())
                {
                    case "set":         op = 1; break;
                    case "toggle":      op = 2; break;
                    case "step_up":     op = 3; break;
                    case "step_down":   op = 4; break;
                    case "list_up":     op = 5; break;
                    case "list_down":   op = 6; break;
                    case "add_value":   op = 7; break;
                    case "seq_start":   op = 8; break;
                    case "seq_stop":    op = 9; break;
                    case "sc_learn":    op = 10; break;
                    case "sc_recall":   op = 11; break;
                    case "sc_offset_up": op = 13; break;
                    case "sc_offset_down": op = 12; break;
                    case "sc_list_up":  op = 15; break;
                    case "sc_list_down": op = 14; break; 
                    case "copy": op = 16; break;
                }

                return;
            }

            // switch op values for left- or right arrow.
            if (op == 13) { op = 12; }
            else if (op == 12) { op = 13; }

            // Only numeric input reaches these swaps: "12" becomes 13 and "15" becomes 14. The
            // names sc_offset_down and sc_list_down map straight to 12 and 14 above.
            if (op == 15) { op = 14; }
            else if (op == 14) { op = 15; }
        }
    }

    #endregion

    /// <summary>
    /// Groups a list of commands with a caption. The constructor creates the list empty and sets
    /// Text to an empty string, so callers add commands to the existing collection.
    /// </summary>
    public class Action
    {
        public Action()
        {
            Actions = new List<ActionCmd>();
            Text = string.Empty;
        }

        public ICollection<ActionCmd> Actions { get; private set; }

        public string Text { get; internal set; }
        public string Used_param { get; internal set; }
        public string Used_on { get; internal set; }
    }

    #endregion

    #region Browser

    /// <summary>
    /// Reads a browser entry under one set of attribute names and writes it under others. On write,
    /// caption becomes text, id becomes key and usergrps becomes group, and sb is read as "true"
    /// but written as "1" or "0".
    /// </summary>
    public class Browser
    {

        private string caption;
        private bool  sb=false;

        /// <summary>
        /// UrlMode starts at 1, so an entry without a parsable urlmode writes only url0.
        /// </summary>
        public Browser()
        {
            UrlMode = 1;
            caption = string.Empty;
        }

        #region ObjectAttributes

        internal long ID { get; private set; }

        internal int UrlMode { get; private set; }

        /// <summary>
        /// Bit mask of user groups; the validator counts bit n-1 as group n, for groups 1 to 60.
        /// </summary>
        internal UInt64 UserGroups { get; private set; }

        internal string Url0 { get; set; }
        internal string Url1 { get; set; }
        internal string Url2 { get; set; }
        internal string Url3 { get; set; }
        internal string Url4 { get; set; }
        internal string Url5 { get; set; }
        #endregion

        #region Read-/Write-XML

        internal void Read(XmlReader xml)
        {
            long tempLong;
            // Each numeric attribute is assigned only when it parses. A missing or malformed value
            // keeps the earlier one, which on a fresh instance is ID 0, UrlMode 1 and UserGroups
            // 0.
            if (long.TryParse(xml.GetAttribute("id"), out tempLong))
            {
                ID = tempLong;
            }

            UInt64 tempUlong;
            if (UInt64.TryParse(xml.GetAttribute("usergrps"), out tempUlong))
            {
                UserGroups = tempUlong;
            }

            int tempInt;
            if (int.TryParse(xml.GetAttribute("urlmode"), out tempInt))
            {
                UrlMode = tempInt;
            }

            this.caption = xml.GetAttribute("caption");
            Url0 = xml.GetAttribute("url0");
            Url1 = xml.GetAttribute("url1");
            Url2 = xml.GetAttribute("url2");
            Url3 = xml.GetAttribute("url3");
            Url4 = xml.GetAttribute("url4");
            Url5 = xml.GetAttribute("url5");

            // The comparison ignores case, and a missing attribute yields false through the
            // null-conditional.
            this.sb = xml.GetAttribute("sb")?.ToLower() == "true";

        }

        internal void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("browser");
            xml.WriteAttributeString("text", this.caption);
            xml.WriteAttributeString("key", ID.ToString());
            xml.WriteAttributeString("urlmode", UrlMode.ToString());
            xml.WriteAttributeString("group", UserGroups.ToString());
            xml.WriteAttributeString("sb", this.sb ? "1" : "0");
            // UrlMode 1 writes url0 alone; any other mode writes url1 through url5 and leaves url0
            // out.
            if (UrlMode == 1)
            {
                xml.WriteAttributeString("url0", Url0);
            }
            else
            {
                xml.WriteAttributeString("url1", Url1);
                xml.WriteAttributeString("url2", Url2);
                xml.WriteAttributeString("url3", Url3);
                xml.WriteAttributeString("url4", Url4);
                xml.WriteAttributeString("url5", Url5);
            }
            xml.WriteEndElement();
        }

        #endregion
    }

    #endregion

    #region Device

    public class Device
    {
        private OutputFiles.HSLogicDeviceData hs_logic;
        /// <summary>
        /// Static, so it carries across every Device read in the process. After each cp device, the
        /// value returned by GenerateSlotIDs is stored back, so the next cp device starts from
        /// there.
        /// </summary>
        private static long logicID_cp = 1000001000;
        /// <summary>
        /// Keyed by template slot. A slot whose attribute was "-" has no entry at all, which keeps
        /// it out of Write and out of the validator's connection check.
        /// </summary>
        private Dictionary<Slot, long> tplToSlotIDs;
        private Dictionary<Parameter, string> tpl2Params;
        private long id;
        private long timerID;
        private long coActivate;
        private UInt64 subtplID;
        private bool hasTimer;

        public Device()
        {
            tplToSlotIDs = new Dictionary<Slot, long>();
            tpl2Params = new Dictionary<Parameter, string>();
        }

        public long ID
        {
            get { return id; }
            private set { id = value; }
        }

        internal string Caption { get; private set; }

        internal Template Tpl { get; private set; }

        internal Dictionary<Slot, long> TplToSlotIDs { get { return tplToSlotIDs; } }

        internal Dictionary<Parameter, string> Tpl2Params { get { return tpl2Params; } }

        internal long TimerID { get { return timerID; } }

        internal long COActivate { get { return coActivate; } }

        internal bool HasTimer { get { return hasTimer; } }

        public OutputFiles.HSLogicDeviceData HSLogic { get { return hs_logic; } }

        /// <summary>
        /// Returns null for a null collection or when nothing matches. With duplicate IDs, the
        /// first one in enumeration order wins.
        /// </summary>
        public static Device GetDeviceByID(long id, ICollection<Device> devices)
        {
            if (null == devices) return null;

            return devices.FirstOrDefault(x => x.ID == id);
        }

        public override string ToString()
        {
            return this.Caption + " [" + this.ID + "]";
        }

        internal void Read(XmlReader xml)
        {
            // An element without attributes leaves the device empty: no caption, no template, no
            // slots and no parameters.
            if (true == xml.HasAttributes)
            {
                Caption = xml.GetAttribute("caption");
                // A missing "usetimer" attribute means no timer.
                hasTimer = xml.GetAttribute("usetimer")?.ToLower() == "true";
                // TryParse writes 0 on failure, so missing timer attributes give 0. The validator
                // rejects a TimerID of 0 when usetimer is true.
                long.TryParse(xml.GetAttribute("co_enable_timer"), out coActivate);
                long.TryParse(xml.GetAttribute("timerid"), out timerID);

                long.TryParse(xml.GetAttribute("id"), out id);

                UInt64.TryParse(xml.GetAttribute("subtpl"), out subtplID);

                Tpl = Template.GetTemplateByID(xml.GetAttribute("tpl"), OutputFiles.Templates.Availables);

                // Without a template the read stops here. The slot and parameter dictionaries stay
                // empty and no logic data is created.
                if (null == Tpl)
                {
                    Logger.LogError("Template '" + xml.GetAttribute("tpl") + "' wurde nicht gefunden für das Gerät: " + this, Logger.ErrorType.Fatal, "kftempdevnf", Logger.ItemType.Device, id);
                    return;
                }

                // Keeps ProjectTemplates free of duplicates, since the writer later merges icons,
                // templates and language resources from this list.
                if (!OutputFiles.Templates.ProjectTemplates.Contains(Tpl))
                {
                    OutputFiles.Templates.ProjectTemplates.Add(Tpl);
                }

                // try to get the template connector id for this device
                foreach (Slot slot in Tpl.Slots)
                {
                    long slotID = 0;

                    string strID = xml.GetAttribute("tpl_" + slot.ID);
                    // A missing attribute is null, not "-", so it is stored with ID 0; only an
                    // explicit "-" skips the slot.
                    if (strID != "-")
                    {
                        long.TryParse(strID, out slotID);
                        tplToSlotIDs[slot] = slotID;
                    }
                }

                // try to get the parameter value for this device
                foreach (Parameter tplParam in Tpl.Parameters)
                {
                    // Every template parameter gets an entry, which is null when the attribute is
                    // absent.
                    tpl2Params[tplParam] = xml.GetAttribute("par_" + tplParam.ID);
                }

                #region HSLogic

                // LOGIC || HS
                if (null != Tpl.HSLogic)
                {
                    switch (Tpl.HSLogic.id)
                    {
                        case "cp":
                            OutputFiles.HSLogicCPDeviceData data = new OutputFiles.HSLogicCPDeviceData(Tpl);
                            // The counter value returned by GenerateSlotIDs becomes the starting
                            // point for the next cp device.
                            logicID_cp = data.GenerateSlotIDs(logicID_cp);

                            this.hs_logic = data; break;
                    }
                }

                #endregion // LOGIC || HS
            }
        }

        internal void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("device");
            xml.WriteAttributeString("id", ID.ToString());
            xml.WriteAttributeString("txt", Caption);

            // Joins the template ID with a nonzero sub-template, e.g. ID "T" with subtpl 3 gives
            // "T_3". Without a template only the suffix is written.
            xml.WriteAttributeString("template", (null != Tpl ? Tpl.ID : string.Empty)
                                                 + (subtplID > 0 ? "_" + subtplID : string.Empty));


            // Timer attributes are written only when usetimer was true; enable_uhr also needs a
            // positive COActivate.
            if (hasTimer)
            {
                xml.WriteAttributeString("uhr", TimerID.ToString());

                if (COActivate > 0)
                {
                    xml.WriteAttributeString("enable_uhr", COActivate.ToString());
                }
            }

            foreach (var slot in tplToSlotIDs.Keys)
            {
                // write the connected boson2hs id as slot id

                xml.WriteStartElement("connect");
                xml.WriteAttributeString("slot", slot.ID);

                // CO slots carry their ID in a tag attribute; all other slots carry it in id.
                if (slot.Type == Slot.SlotType.CONum || slot.Type == Slot.SlotType.COText)
                {
                    // Generated slots take their ID from the logic data by connector. They get no
                    // tag at all when the device has no logic data.
                    if (slot.Generated)
                    {
                        if (null != this.hs_logic)
                        {
                            long slotID = this.hs_logic.GetSlotID(slot.Connector);
                            xml.WriteAttributeString("tag",  slotID.ToString());
                        }
                    }
                    else
                    {
                        xml.WriteAttributeString("tag", tplToSlotIDs[slot].ToString());
                    }
                }
                else
                {
                    xml.WriteAttributeString("id", tplToSlotIDs[slot].ToString());
                }

                xml.WriteEndElement();    //connect
            }

            foreach (Parameter tplParam in tpl2Params.Keys)
            {
                xml.WriteStartElement("set");
                xml.WriteAttributeString("parameter", tplParam.ID);
                xml.WriteAttributeString("value", tpl2Params[tplParam]);
                xml.WriteEndElement();    //set
            }

            xml.WriteEndElement();    //device
        }
    }

    #endregion
}
