/*
 * Keeps one shared table of icon-name lists keyed by add-on id and set id; loadData fills it from
 * an XML element and GetIconSet looks the lists up.
 */
using System.Collections.Generic;
using System.Xml;

namespace de.welvavia.config_lib
{
    public class CIconSet
    {
        private static CIconSet myItem;
        public static CIconSet _item
        {
            get
            {
                if (myItem == null)
                {
                    myItem = new CIconSet();
                }
                return myItem;
            }
        }

        private Dictionary<string, List<string>> myIcons = new Dictionary<string, List<string>>();

        public void loadData(string myInternalID, XmlReader _xml)
        {
            string _id = "0";
            List<string> _icons = new List<string>();

            // The key joins the caller's id and the id attribute, e.g. "abc" and "3" give "abc:3";
            // a missing attribute gives "abc:".
            _id = myInternalID + ":" + _xml.GetAttribute("id");

            if (!_xml.IsEmptyElement)
            {
                string _end = _xml.Name;
                // Reads forward until the end tag that carries the starting element's name,
                // collecting the name attribute of every icon element met on the way.
                while (_xml.Read())
                {
                    if (_xml.NodeType == XmlNodeType.EndElement && _xml.Name == _end)
                    {
                        break;
                    }

                    if (_xml.NodeType == XmlNodeType.Element)
                    {
                        switch (_xml.Name)
                        {
                            case "icon":
                                _icons.Add(_xml.GetAttribute("name"));
                                break;
                        }
                    }
                }
            }

            // Sets without icons are not stored; loading the same key again replaces the earlier
            // list.
            if (_icons.Count > 0)
            {
                myIcons[_id] = _icons;
            }
        }

        public List<string> GetIconSet(string _id)
        {
            // Null or unknown ids both give null, so callers have to check the result.
            if (_id == null)
                return null;

            if (myIcons.ContainsKey(_id))
            {
                return myIcons[_id];
            }

            return null;
        }
    }
}
