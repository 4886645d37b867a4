using System.Collections.Generic;
using System.Xml;

using Quadconverter.Datatypes;

namespace Quadconverter.OutputFiles
{
    public static class Menus
    {
        #region Static Constructor
        static Menus()
        {
            Instances = new List<Menu>();
        }
        #endregion

        #region Properties
        public static ICollection<Menu> Instances { get; private set; }
        #endregion

        #region Methods
        #region Prepare
        /// <summary>
        /// A failed room, floor or function lookup keeps whatever link the menu already had;
        /// FunctionID is matched by its string form.
        /// </summary>
        internal static void Prepare()
        {
            foreach (Menu menu in Instances)
            {
                Room room = Room.GetRoomByID(menu.RoomID, BuildingStructure.Rooms);
                if (room != null)
                {
                    menu.Room = room;
                }
                Floor floor = Floor.GetFloorByID(menu.FloorID, BuildingStructure.Floors);
                if (floor != null)
                {
                    menu.Floor = floor;
                }
                Function function = Function.GetFunctionByID(menu.FunctionID.ToString(), Functions.Instances);
                if (function != null)
                {
                    menu.Function = function;
                }

                // ensure absolute uri defined
                switch (menu.UrlMode)
                {
                    case 1:
                        // add scheme for client
                        if (!menu.Url0.StartsWith("http://") && !menu.Url0.StartsWith("https://")) { menu.Url0 = "http://" + menu.Url0; }
                        break;
                    case 2:
                        // add scheme for client
                        if (menu.Url1 != "" && !menu.Url1.StartsWith("http://") && !menu.Url1.StartsWith("https://")) { menu.Url1 = "http://" + menu.Url1; }
                        if (menu.Url2 != "" && !menu.Url2.StartsWith("http://") && !menu.Url2.StartsWith("https://")) { menu.Url2 = "http://" + menu.Url2; }
                        if (menu.Url3 != "" && !menu.Url3.StartsWith("http://") && !menu.Url3.StartsWith("https://")) { menu.Url3 = "http://" + menu.Url3; }
                        if (menu.Url4 != "" && !menu.Url4.StartsWith("http://") && !menu.Url4.StartsWith("https://")) { menu.Url4 = "http://" + menu.Url4; }
                        if (menu.Url5 != "" && !menu.Url5.StartsWith("http://") && !menu.Url5.StartsWith("https://")) { menu.Url5 = "http://" + menu.Url5; }
                        break;
                    case 0:
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Menu elements below the current node are appended in document order, which is also the
        /// order Write emits them in; comments are ignored.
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
                            case "menu":
                                Menu menu = new Menu();
                                menu.Read(xml);
                                Menus.Instances.Add(menu);
                                break;
                            default:
                                break;
                        }
                        break;
                    case XmlNodeType.Comment:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// bg_img is left out only while the image is null; an empty string is still written.
        /// </summary>
        internal static void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("menu");
            if (Cover.MenuBackgroundImage != null)
            {
                xml.WriteAttributeString("bg_img", Cover.MenuBackgroundImage);
            }
            
            foreach (Menu menu in Instances)
            {
                menu.Write(xml);
            }
            xml.WriteEndElement();
        }
        #endregion
    }
}
