/*
 * Loads the selectable languages from an XML file into one shared CLanguages instance; every
 * language element that has both a code and a text attribute becomes a CLanguageItem in Data.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace de.welvavia.config_lib
{
    public class CLanguages
    {
        private static CLanguages _Lng = null;
        public static CLanguages Lng
        {
            get { if (_Lng == null) { _Lng = new CLanguages(); } return _Lng; }
        }

        public List<CLanguageItem> Data = new List<CLanguageItem>();
        
        public void Init(String _file)
        {
            // Cleared first, so calling Init with a missing file leaves an empty list rather than
            // the old entries.
            Data.Clear();

            if (!File.Exists(_file)) return;
            
            XmlReader xmlreader = null;
            try
            {
                xmlreader = XmlReader.Create(_file);
                // Language elements are picked up at any depth, in document order, and duplicates
                // are kept.
                while (xmlreader.Read())
                {
                    if (xmlreader.NodeType == XmlNodeType.Element)
                    {
                        switch (xmlreader.Name)
                        {
                            case "language":
                                CLanguageItem _item = new CLanguageItem();
                                _item.Code = xmlreader.GetAttribute("code");
                                _item.Text = xmlreader.GetAttribute("text");
                                // Items without code or text are skipped, so every stored item has
                                // both values set.
                                if (_item.Code != null && _item.Text != null)
                                {
                                    this.Data.Add(_item);
                                }
                                break;
                        }
                    }
                }
            }
            finally
            {
                // There is no catch, so XML errors reach the caller after the reader has been
                // closed here.
                if (xmlreader != null)
                {
                    xmlreader.Close();
                }
            }
        }
    }

    public class CLanguageItem
    {
        public String Code = "";
        public String Text = "";

        public CLanguageItem()
        {

        }

        public CLanguageItem(String _code, String _text)
        {
            Code = _code; Text = _text;
        }
    }

}
