/*
 * Holds one camera's settings parsed from a cam element: title, image URL, credentials taken from
 * its user info, refresh interval, a derived request timeout and up to six commands from nested
 * cmd elements. CQuadCamera reads these fields to fetch pictures, label buttons and run commands.
 */
using System;
using System.Xml;
using System.Net;
using System.Windows.Controls;
using dalnetix;

namespace hs_client_quad_cam
{
    class CQuadCameraItem
    {

        public CQuadCameraCommand[] myCmdList = null;

        public Uri myUri = null;
        public NetworkCredential myCredential = null;
        public string myTitel = null;

        public string myUrl = null;

        public int myRefresh = 1;

        public int Timeout { get; private set; }

        /// <summary>
        /// Removes user name and password from an absolute URI for logging; returns null for null.
        /// </summary>
        internal static string hideUserInfo(Uri uri)
        {
            return uri == null ? null : uri.GetComponents(UriComponents.AbsoluteUri & ~UriComponents.UserInfo, UriFormat.UriEscaped);
        }

        public void onProjectData(XmlReader xml)
        {
            xml.MoveToContent();
            if (xml.HasAttributes)
            {
                myTitel = xml.GetAttribute("titel");
                myUrl = xml.GetAttribute("url");
                if (myUrl != null && myUrl.Length > 0)
                {
                    if (!myUrl.ToLower().StartsWith("http://") && !myUrl.ToLower().StartsWith("https://"))
                    {
                        myUrl = "http://" + myUrl;
                    }
                    try
                    {
                        this.myUri = new Uri(myUrl);
                        if (this.myUri.UserInfo != null)
                        {
                            // Credentials are built only when the user info splits into exactly
                            // two parts, as in user:pw.
                            String[] userInfo = this.myUri.UserInfo.Split(new char[] { ':' });
                            if (userInfo.Length == 2)
                            {
                                this.myCredential = new NetworkCredential(userInfo[0], userInfo[1]);
                            }
                        }
                    }
                    catch (UriFormatException e)
                    {
                        // An invalid URL is logged and leaves myUri null, which makes CQuadCamera
                        // skip downloads for this camera.
                        CLog.logError(this.GetType().FullName, string.Format("URL [{0}]", this.myUrl), e);
                    }
                }

                int refreshInterval = 0;
                bool parsed = int.TryParse(xml.GetAttribute("refresh"), out refreshInterval);
                // The refresh in milliseconds is kept only if it parses and is at least 1;
                // otherwise it stays 1.
                if (parsed && refreshInterval >= myRefresh) this.myRefresh = refreshInterval;

                // Timeout is ten times the refresh, clamped to 5000..30000 ms: refresh 200 gives
                // 5000, 1000 gives 10000, 5000 gives 30000.
                this.Timeout = Math.Min(Math.Max(CQuadCamera.minTimeout, this.myRefresh * 10), CQuadCamera.maxTimeout);
            }
            if (!xml.IsEmptyElement)
            {
                while (xml.Read())
                {
                    switch (xml.NodeType)
                    {
                        case XmlNodeType.Element:
                            {
                                switch (xml.Name)
                                {
                                    case "cmd":
                                        string info_pos = xml.GetAttribute("pos");
                                        if (info_pos != null)
                                        {
                                            int pos = int.Parse(info_pos);
                                            if (pos >= 1 && pos <= CQuadCamera.maxButtons)
                                            {

                                                // The array is created on the first cmd with a pos
                                                // of 1 to 6, so a camera without commands keeps a
                                                // null list, which callers test; each command goes
                                                // to slot pos-1.
                                                if (this.myCmdList == null)
                                                {
                                                    this.myCmdList = new CQuadCameraCommand[CQuadCamera.maxButtons];
                                                }
                                                using (XmlReader r = xml.ReadSubtree())
                                                {
                                                    this.myCmdList[pos - 1] = new CQuadCameraCommand(r);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                }
            }

        }
    }
}
