/*
 * Loads a template description from a template folder. Create sets ID from its argument,
 * ReadHeader reads id, name and version from version.xml, and ReadData walks interface.xml to
 * collect slots, parameters, actions with their commands, a subtemplate count and optional HS
 * logic data. Element order in interface.xml matters: a command resolves slot IDs only against
 * slots already read, and it attaches to the most recent action. A failing file is logged as a
 * warning and the partly filled template is still returned; missing files are skipped. Templates
 * are equal when their IDs match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Quadconverter.OutputFiles;

namespace Quadconverter.Datatypes
{
    public class Template
    {
        #region Public Properties

        /// <summary>
        /// The lookup and equality key; it comes only from Create's argument, since the header's id
        /// goes to InternalID.
        /// </summary>
        public string ID { get; set; }

        public string InternalID { get; private set; }

        public string Name { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// Number of subtemplate elements seen anywhere in interface.xml.
        /// </summary>
        public int SubTemplates { get; private set; }

        /// <summary>
        /// Taken from the description element's name attribute; used in ToString and in the
        /// missing-slot error message.
        /// </summary>
        private string caption;

        private bool hasTimer;

        public HSLogicInterfaceData HSLogic { get; private set; }

        /// <summary>
        /// Holds both declared slot elements and generated internal slots, in document order.
        /// </summary>
        public ICollection<Slot> Slots { get; private set; }

        public ICollection<Parameter> Parameters { get; private set; }

        public ICollection<Action> Actions { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Collections start empty, so ReadData can add to them and callers can enumerate a
        /// template whose files were missing.
        /// </summary>
        public Template()
        {
            this.Slots = new List<Slot>();
            this.Parameters = new List<Parameter>();
            this.Actions = new List<Action>();
            this.ID = string.Empty;
            this.InternalID = string.Empty;
            this.Name = string.Empty;
            this.Version = string.Empty;
            this.caption = string.Empty;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns the first template with a matching ID, or null for a null collection or no
        /// match.
        /// </summary>
        public static Template GetTemplateByID(string id, ICollection<Template> templates)
        {
            if (templates == null) return null;
            else
            {
                return templates.FirstOrDefault(x => x.ID == id);
            }
        }

        #endregion

        #region Internal Methods

        internal static Template Create(string path, string id)
        {
            Template template = new Template();
            template.ID = id;

            // Header
            string headerPath = Path.Combine(path, "version.xml");
            // The header and data reads are guarded separately, so one failing file does not stop
            // the other.
            try
            {
                Logger.LogInfo("START readTemplateHeader (" + headerPath + ")");
                template.ReadHeader(headerPath);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error reading Template's [" + headerPath + "]: " + ex.ToString(), Logger.ErrorType.Warning, "kwtemread", Logger.ItemType.None, 0);
            }

            // Data
            string filepath = Path.Combine(path, "interface.xml");
            try
            {
                Logger.LogInfo("START readTemplateData (" + filepath + ")");
                template.ReadData(filepath);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error reading Template's [" + filepath + "]: " + ex.ToString(), Logger.ErrorType.Warning, "kwtempread", Logger.ItemType.None, 0);
            }

            return template;
        }

        #endregion

        #region Private Methods

        private void ReadHeader(string file)
        {
            if (File.Exists(file)) using (XmlReader xml = XmlReader.Create(file))
                {
                    xml.MoveToContent();
                    if (xml.IsEmptyElement) return;
                    xml.Read();
                    while (!xml.EOF)
                    {
                        if (xml.NodeType == XmlNodeType.Element)

                            switch (xml.Name)
                            {
                                // Unlike Plugin, the header's id is kept in InternalID and does
                                // not replace ID; continue skips the loop's Read because reading
                                // the content already moved past the element.
                                case "id": this.InternalID = xml.ReadElementContentAsString(); continue;
                                case "name": this.Name = xml.ReadElementContentAsString(); continue;
                                case "version": this.Version = xml.ReadElementContentAsString(); continue;
                            }
                        xml.Read();
                    }
                }
        }

        private void ReadData(string file)
        {
            if (File.Exists(file)) using (XmlReader xml = XmlReader.Create(file))
                {
                    xml.MoveToContent();
                    if (xml.IsEmptyElement) return;

                    Action currentAction = null;

                    // Every element is visited regardless of nesting; currentAction holds the last
                    // action seen so that later cmd elements can attach to it.
                    while (xml.Read())
                    {
                        if (xml.NodeType == XmlNodeType.Element)
                            switch (xml.Name)
                            {
                                case "template":
                                    // A template element without has_timer has no timer.
                                    hasTimer = xml.GetAttribute("has_timer")?.ToLower() == "true";
                                    break;

                                case "description":
                                    caption = xml.GetAttribute("name");
                                    break;

                                case "slot":
                                    Slot slot = new Slot();
                                    slot.ID = xml.GetAttribute("id");
                                    slot.Text = xml.GetAttribute("text");
                                    slot.SetSlotType(xml.GetAttribute("type"));
                                    bool required = true;
                                    // A missing or non-boolean required attribute keeps the Slot
                                    // default of true; only a parseable value such as "false"
                                    // changes it.
                                    if (bool.TryParse(xml.GetAttribute("required"), out required))
                                        slot.Required = required;
                                    Slots.Add(slot);
                                    break;

                                case "parameter":
                                    //<parameter id="1" text="PWM Level (LF)" type="uint8" requires="0">
                                    //    <hs id="PWML" connect="node_min" datatype="ubyte"/>
                                    //    <hs id="PWML" connect="node_max" datatype="ubyte"/>
                                    //    <hs id="PWML" connect="store_fixed_value" datatype="bool"/>
                                    //    <hs id="PWML" connect="fixed_value" datatype="ubyte"/>
                                    //</parameter>
                                    Parameter param = new Parameter();
                                    param.ID = xml.GetAttribute("id");
                                    param.Text = xml.GetAttribute("text");
                                    param.SetParameterType(xml.GetAttribute("type"));
                                    string value = xml.GetAttribute("min");
                                    double min = 0;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        // Invariant culture is tried first, then the current
                                        // culture. Example: "1.5" gives 1.5, while text neither
                                        // culture can parse gives 0, since TryParse sets its
                                        // output to 0 on failure.
                                        if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out min))
                                            double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.CurrentInfo, out min);
                                        param.MinValue = min;
                                    }
                                    else param.MinValue = double.MinValue;

                                    value = xml.GetAttribute("max");
                                    double max = 0;
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        if (!double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out max))
                                            double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.CurrentInfo, out max);
                                        param.MaxValue = max;
                                    }
                                    else param.MaxValue = double.MaxValue;

                                    Parameters.Add(param);
                                    break;

                                case "subtemplate":
                                    // Only counted; the contents of a subtemplate are not read
                                    // here.
                                    SubTemplates++;
                                    break;

                                case "action":
                                    Action action = new Action();
                                    action.Text = xml.GetAttribute("text");
                                    action.Used_param = xml.GetAttribute("used_param");
                                    // used_on is read only when used_param is non-empty and stays
                                    // unset otherwise.
                                    if (!string.IsNullOrEmpty(action.Used_param))
                                        action.Used_on = xml.GetAttribute("used_on");
                                    currentAction = action;
                                    Actions.Add(action);
                                    break;

                                case "cmd":
                                    // <cmd op="1" slot_id="11" />
                                    ActionCmd cmd = new ActionCmd();
                                    cmd.SetCommand(xml.GetAttribute("op"));
                                    cmd.SlotID = xml.GetAttribute("slot_id");
                                    string sourceID = xml.GetAttribute("src");
                                    // Only slots already in Slots can match, so a cmd that refers
                                    // to a slot declared later in the file finds nothing; when
                                    // several slots share an ID, the last one wins.
                                    foreach (Slot item in Slots)
                                    {
                                        if (cmd.SlotID.Equals(item.ID)) cmd.Slot = item;
                                        if (!string.IsNullOrEmpty(sourceID) && sourceID.Equals(item.ID)) cmd.Source = item;
                                    }
                                    // A missing slot is logged as a fatal error, but the command
                                    // is still kept with a null Slot.
                                    if (cmd.Slot == null)
                                        Logger.LogError("Fehler in Template '" + caption + "': konnte den Slot '" + cmd.SlotID + "' nicht finden", Logger.ErrorType.Fatal, "kftemact", Logger.ItemType.Slot, cmd.SlotID);
                                    string sValue = xml.GetAttribute("value");
                                    if (!string.IsNullOrEmpty(sValue))
                                    {
                                        // A leading $ names a parameter: "$3" sets ValueByParam to
                                        // "3". The numeric parse then fails on the $, so Value is
                                        // not set for such commands; a plain "50" sets Value to
                                        // 50.
                                        if (sValue[0] == '$') cmd.ValueByParam = sValue.Substring(1);
                                        double dValue = 0;
                                        if (double.TryParse(sValue, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out dValue))
                                            cmd.Value = dValue;
                                    }
                                    else cmd.Value = 0;
                                    // A cmd that comes before any action element is dropped.
                                    if (currentAction != null)
                                        currentAction.Actions.Add(cmd);
                                    break;

                                case "internal":
                                    Slot internalSlot = new Slot();
                                    internalSlot.ID = xml.GetAttribute("id");
                                    internalSlot.Connector = xml.GetAttribute("connect");
                                    internalSlot.DType = xml.GetAttribute("dtype");
                                    internalSlot.Generated = true;
                                    // Internal slots are generated, optional and point back to
                                    // this template; they join Slots, so later commands can target
                                    // them by ID.
                                    internalSlot.Template = this;
                                    internalSlot.Required = false;
                                    Slots.Add(internalSlot);
                                    break;

                                case "hslogic":
                                    {
                                        string id = xml.GetAttribute("id");
                                        // Only id "cp" is read; other hslogic ids are ignored, and
                                        // the outer loop still visits their child elements.
                                        switch (id)
                                        {
                                            case "cp":
                                                var logic = new HSLogicCPInterfaceData();
                                                // ReadSubtree limits the logic reader to this
                                                // element; once it is disposed, the outer reader
                                                // sits at the end of the hslogic element, so the
                                                // loop continues after it. A later "cp" element
                                                // replaces HSLogic.
                                                using (var subtree = xml.ReadSubtree())
                                                {
                                                    logic.ReadXml(subtree);
                                                }
                                                HSLogic = logic;
                                                break;
                                        }
                                    }
                                    break;
                            }
                    }
                }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Compares only ID, so two templates read from different folders with the same ID count as
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            Template template = obj as Template;
            if (template == null) return false;
            else return ID == template.ID;
        }

        public override int GetHashCode()
        {
            // Hashes only ID, consistent with Equals; changing ID while the template is in a
            // hashed collection would make it unfindable there.
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            // Example: caption "Dimmer" and ID "12" give "Dimmer [12]".
            return caption + " [" + ID + "]";
        }

        #endregion
    }
}
