using de.welvavia.config_lib.Core;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace de.welvavia.config_lib
{
    public class CDeviceTemplate : CBasePlugIn
    {
        /// <summary>
        /// The file is copied to the transform folder as "&lt;id&gt;_conversions.xml".
        /// </summary>
        private const string ConversionsFile = "conversions.xml";
        /// <summary>
        /// Relative to the template folder, this points two levels up.
        /// </summary>
        private const string TransformDirectory = "..\\..\\transform";

        /// <summary>
        /// the function key of the device template
        /// </summary>
        private string functionKey;
        /// <summary>
        /// the folder key of the device template
        /// </summary>
        private string folderKey;
        /// <summary>
        /// flag indicating whether or not the device template has a timer-slot
        /// </summary>
        private bool hasTimer;
        /// <summary>
        ///  list of slots
        /// </summary>
        private List<CTemplateSlot> slots = new List<CTemplateSlot>();
        /// <summary>
        /// list of parameters
        /// </summary>
        private List<CTemplateParameter> parameters = new List<CTemplateParameter>();
        /// <summary>
        /// list of all "inner" templates (list of IDs)
        /// </summary>
        private List<string> subTemplates = new List<string>();
        /// <summary>
        /// the name of the device template
        /// </summary>
        private string tplName = string.Empty;
        private string folderPath = string.Empty;

        public CDeviceTemplate()
        {
            this.AddonType = AddonType.Template;
        }

        public List<CTemplateSlot> Slots
        {
            get { return slots; }
        }

        public List<CTemplateParameter> Parameters
        {
            get { return parameters; }
        }

        public string TplName
        {
            get { return tplName; }
            set { tplName = value; }
        }

        public bool HasTimer
        {
            get { return hasTimer; }
            set { hasTimer = value; }
        }

        /// <summary>
        /// True only if at least one sub-template id is listed.
        /// </summary>
        public bool HasSubTpl
        {
            get { return this.subTemplates != null && this.subTemplates.Count > 0; }
        }

        public List<string> SubTemplates
        {
            get { return subTemplates; }
        }

        public string FunctionKey
        {
            get { return functionKey; }
            set { functionKey = value; }
        }

        public string FolderKey
        {
            get { return folderKey; }
            set { folderKey = value; }
        }

        public string FolderPath
        {
            get { return folderPath; }
            set { folderPath = value; }
        }

        public override bool Install(string srcFile, string srcPath, string destData, string destSrc)
        {
            // The conversions step runs only after the base install has set FilePath to the new
            // folder.
            bool success = base.Install(srcFile, srcPath, destData, destSrc);
            if (success)
            {
                try
                {
                    // Copy conversions:
                    string conversions = System.IO.Path.Combine(this.FilePath, ConversionsFile);
                    if (System.IO.File.Exists(conversions))
                    {
                        string transform = GetConversionsFile();
                        System.IO.File.Copy(conversions, transform, true);
                    }
                }
                catch (Exception ex)
                {
                    string msg = string.Format(CTranslate.Lng.Translate("#msg.system.copy.error"), ex.Message);
                    MessageBox.Show(msg, CTranslate.Lng.Translate("#msg.error"));
                    CLog.Error.Log(ex);
                }

            }
            return success;
        }

        /// <summary>
        /// Gets the count of visible parameters.
        /// </summary>
        public int VisibleParamsCount()
        {
            int _vParam = 0;
            foreach (CTemplateParameter _pa in this.Parameters)
            {
                if (_pa.isVisible)
                    _vParam++;
            }
            return _vParam;
        }

        /// <summary>
        /// Gets the conversions file, which holds transformation code,
        /// to transform this template into another.
        /// </summary>
        internal string GetConversionsFile()
        {
            // For example, id "42" in folder ...\tpl\42 gives
            // ...\tpl\42\..\..\transform\42_conversions.xml.
            return System.IO.Path.Combine(
                System.IO.Path.Combine(this.FilePath, TransformDirectory),
                this.InternalID + "_" + ConversionsFile);
        }
    }
}
