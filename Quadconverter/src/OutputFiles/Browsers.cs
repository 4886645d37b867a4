using System.Collections.Generic;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    /// <summary>
    /// Holds the browsers read from the input; Prepare completes their URLs before writing.
    /// </summary>
    public static class Browsers
    {
        #region Static Constructor
        static Browsers()
        {
            // Created once per process; Read only appends, so reading twice keeps the first
            // entries as well.
            Instances = new List<Browser>();
        }
        #endregion

        #region Properties
        public static ICollection<Browser> Instances { get; private set; }

        public static long Timeout { get; internal set; }
        #endregion

        #region Methods
        #region Prepare
        internal static void Prepare()
        {
            foreach (Browser browser in Instances)
            {
                switch (browser.UrlMode)
                {
                    case 1:
                        // add scheme for client
                        if (!browser.Url0.StartsWith("http://") && !browser.Url0.StartsWith("https://")) { browser.Url0 = "http://" + browser.Url0; }
                        break;
                    case 2:
                        // add scheme for client
                        if (browser.Url1 != "" && !browser.Url1.StartsWith("http://") && !browser.Url1.StartsWith("https://")) { browser.Url1 = "http://" + browser.Url1; }
                        // Empty slots stay empty rather than becoming a bare scheme.
                        if (browser.Url2 != "" && !browser.Url2.StartsWith("http://") && !browser.Url2.StartsWith("https://")) { browser.Url2 = "http://" + browser.Url2; }
                        if (browser.Url3 != "" && !browser.Url3.StartsWith("http://") && !browser.Url3.StartsWith("https://")) { browser.Url3 = "http://" + browser.Url3; }
                        if (browser.Url4 != "" && !browser.Url4.StartsWith("http://") && !browser.Url4.StartsWith("https://")) { browser.Url4 = "http://" + browser.Url4; }
                        if (browser.Url5 != "" && !browser.Url5.StartsWith("http://") && !browser.Url5.StartsWith("https://")) { browser.Url5 = "http://" + browser.Url5; }
                        break;
                }
            }
        }
        #endregion

        internal static void Read(XmlReader xml)
        {
            xml.MoveToContent();
            // Walks the reader to its end, so every browser element at any depth is read.
            while (xml.Read())
            {
                if (xml.NodeType == XmlNodeType.Element && xml.Name == "browser")
                {
                    Browser browser = new Browser();
                    browser.Read(xml);
                    Instances.Add(browser);
                    Logger.LogInfo("READ browser: [" + browser.ID + "]");
                }
            }
        }

        internal static void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("browsers");
            xml.WriteAttributeString("timeout", Timeout.ToString());
            foreach (Browser browser in Instances)
            {
                browser.Write(xml);
            }
            xml.WriteEndElement();
        }
        #endregion
    }
}
