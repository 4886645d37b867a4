/*
 * Holds one camera command read from a cmd element and runs it on demand by writing or toggling a
 * numeric tag through the quad environment. loadData reads the text, tag id, operation and value
 * once at construction; callCmd acts only if a positive tag and a known operation were given.
 */
using System;
using System.Globalization;
using System.Xml;

using System.Windows.Controls;

using dalnetix;

namespace hs_client_quad_cam
{
    class CQuadCameraCommand
    {
        private int myTagId = -1;

        public CQuadCameraCommand(XmlReader xml)
        {
            loadData(xml);
        }

        /// <summary>
        /// Missing attributes keep their defaults (tag -1, type -1, value 0); a non-numeric tag or
        /// value throws out of the constructor into the caller's parse.
        /// </summary>
        private void loadData(XmlReader xml)
        {
            xml.MoveToContent();
            if (xml.HasAttributes)
            {

                myText = xml.GetAttribute("text");
                String attr = xml.GetAttribute("tag");
                if (attr != null)
                    myTagId = int.Parse(attr);

                attr = xml.GetAttribute("op");
                if (attr != null)
                {
                    // Operation names match case-insensitively; any other name leaves the type at
                    // -1, so callCmd ignores the command.
                    switch (attr.ToLower())
                    {
                        case "set":
                            myType = (int)OP_TYPE.set;
                            break;
                        case "toggle":
                            myType = (int)OP_TYPE.toggle;
                            break;
                    }
                }

                attr = xml.GetAttribute("value");
                if (attr != null)
                    myValue = double.Parse(attr, CultureInfo.InvariantCulture);
            }
        }

        enum OP_TYPE
        {
            set = 1,
            toggle = 2,
        };
        private int myType = -1;
        private double myValue = 0;

        private String myText;

        public String Text
        {
            get { return myText; }
        }
        /// <summary>
        /// Dispatches on the stored operation with the tag id and value; errors from the
        /// environment are logged, not rethrown.
        /// </summary>
        public void callCmd()
        {
            try
            {
                if (myTagId > 0)
                {
                    switch (myType)
                    {
                        case (int)OP_TYPE.set:
                            CQuadEnvironment._item.writeTagNum(myTagId, myValue);
                            break;
                        case (int)OP_TYPE.toggle:
                            CQuadEnvironment._item.toggleTagNum(myTagId, myValue);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CLog.logError(this.GetType().FullName, e);
            }
        }

    }
}
