using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace de.welvavia.config_lib
{
    /// <summary>
    /// Lazily created single instance holding the texts of the current language. A language
    /// file holds one "language" element per language (code, text) with one element per text
    /// inside, e.g. &lt;text key="#msg.error"&gt;Fehler&lt;/text&gt;.
    /// </summary>
    public class CTranslate
    {
        private static CTranslate _Lng = null;
        public static CTranslate Lng
        {
            get { if (_Lng == null) { _Lng = new CTranslate(); } return _Lng; }
        }

        public string LanguageCode = "de";

        private Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>
        /// adds the texts of the current language in the file; a missing file adds nothing.
        /// </summary>
        public void Open(string _file)
        {
            if (!File.Exists(_file)) return;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(_file);
            foreach (XmlElement lng in doc.DocumentElement.SelectNodes("language"))
            {
                if (lng.GetAttribute("code") != LanguageCode) continue;
                foreach (XmlElement text in lng.SelectNodes("*[@key]"))
                {
                    texts[text.GetAttribute("key")] = text.InnerText;
                }
            }
        }

        /// <summary>
        /// gives the text for the key, or the key itself when none is loaded.
        /// </summary>
        public string Translate(string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
