/*
 * Holds header settings read from XML: two temperature COs and two background image names. While
 * reading, it also sets the browser timeout and the design selection. Write emits the temperature
 * COs as the project header. Read must run before Write and before Menus.Write, which reads
 * MenuBackgroundImage.
 */
using System.Xml;

namespace Quadconverter.OutputFiles
{
    public static class Cover
    {
        #region Properties
        #region Temperature
        /// <summary>
        /// Stays 0 until a parsable co1 or co2 attribute is read; written as the temp_in and
        /// temp_out tags.
        /// </summary>
        public static long QCHeader_co1 { get; private set; }
        public static long QCHeader_co2 { get; private set; }
        #endregion

        #region Wallpapers
        /// <summary>
        /// Null until a bgimages element is read; XmlReader.GetAttribute also yields null for a
        /// missing attribute. Menus.Write omits bg_img while this is null.
        /// </summary>
        public static string MenuBackgroundImage { get; private set; }
        public static string RoomsBackgroundImage { get; private set; }
        #endregion


        #endregion 
        
        #region Methods
        
        /// <summary>
        /// The rooms image starts as empty rather than null, unlike the menu image.
        /// </summary>
        static Cover()
        {
            RoomsBackgroundImage = string.Empty;
        }

        /// <summary>
        /// Scans every element after the current content node to the end of the reader, handling
        /// four element names at any depth and ignoring the rest. Failed number parses keep the
        /// previous values.
        /// </summary>
        internal static void Read(XmlReader xml)
        {
            long co;
            xml.MoveToContent();
            while (xml.Read())
            {
                switch (xml.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (xml.Name)
                        {
                            case "qcheader":
                                // Read temperature COs
                                if (long.TryParse(xml.GetAttribute("co1"), out co))
                                {
                                    QCHeader_co1 = co;
                                }
                                if (long.TryParse(xml.GetAttribute("co2"), out co))
                                {
                                    QCHeader_co2 = co;
                                }
                                break;
                            case "bgimages":
                                // Read image files
                                RoomsBackgroundImage = xml.GetAttribute("roomlist");
                                MenuBackgroundImage = xml.GetAttribute("menu");
                                break;
                            case "qcbrowser":
                                long timeout;
                                // A missing or non-numeric timeout leaves Browsers.Timeout as it
                                // was.
                                if (!long.TryParse(xml.GetAttribute("timeout"), out timeout))
                                {
                                    break;
                                }
                                Browsers.Timeout = timeout;
                                break;
                            case "qcdesigns":
                                Design.DetermineDesigns(xml);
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
        /// Writes the two temperature COs, which are 0 if Read never set them.
        /// </summary>
        internal static void Write(XmlTextWriter xml)
        {
            xml.WriteStartElement("header");
            {
                xml.WriteStartElement("temp_in");
                xml.WriteAttributeString("tag", Cover.QCHeader_co1.ToString());
                xml.WriteEndElement();

                xml.WriteStartElement("temp_out");
                xml.WriteAttributeString("tag", Cover.QCHeader_co2.ToString());
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
        }

        #endregion
    }
}
