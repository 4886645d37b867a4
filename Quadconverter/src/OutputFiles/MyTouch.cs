using System.Collections.Generic;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    public static class MyTouch
    {
        #region Static Constructors
        static MyTouch()
        {
            Instances = new List<MyTouchButtons>();
        }
        #endregion

        #region Properties
        public static ICollection<MyTouchButtons> Instances { get; private set; }
        #endregion

        #region Methods

        #region Prepare
        internal static void Prepare()
        {
            foreach (MyTouchButtons btns in Instances)
            {
                foreach (MyTouchButton btn in btns.Buttons)
                {
                    // 0: none
                    // 1: single
                    // 2: multi
                    switch (btn.UrlMode)
                    {
                        case 1:
                            // add scheme for client
                            if (!btn.Url0.StartsWith("http://") && !btn.Url0.StartsWith("https://")) { btn.Url0 = "http://" + btn.Url0; }
                            break;
                        case 2:
                            // add scheme for client
                            if (btn.Url1 != "" && !btn.Url1.StartsWith("http://") && !btn.Url1.StartsWith("https://")) { btn.Url1 = "http://" + btn.Url1; }
                            if (btn.Url2 != "" && !btn.Url2.StartsWith("http://") && !btn.Url2.StartsWith("https://")) { btn.Url2 = "http://" + btn.Url2; }
                            if (btn.Url3 != "" && !btn.Url3.StartsWith("http://") && !btn.Url3.StartsWith("https://")) { btn.Url3 = "http://" + btn.Url3; }
                            if (btn.Url4 != "" && !btn.Url4.StartsWith("http://") && !btn.Url4.StartsWith("https://")) { btn.Url4 = "http://" + btn.Url4; }
                            if (btn.Url5 != "" && !btn.Url5.StartsWith("http://") && !btn.Url5.StartsWith("https://")) { btn.Url5 = "http://" + btn.Url5; }
                            break;
                        case 0:
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Each mytouchbtns element below the current node becomes a button set that reads itself
        /// and is appended in document order.
        /// </summary>
        internal static void Read(XmlReader xml)
        {
            xml.MoveToContent();
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "mytouchbtns":
                                MyTouchButtons btns = new MyTouchButtons();
                                btns.Read(xml);
                                MyTouch.Instances.Add(btns);
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Sets are written in read order, after any URL rewriting done by Prepare.
        /// </summary>
        internal static void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("mytouches");
            foreach (var buttons in MyTouch.Instances)
            {
                buttons.Write(xml);
            }
            xml.WriteEndElement();
        }
        #endregion
    }
}
