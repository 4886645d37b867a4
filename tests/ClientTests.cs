/*
 * Tests the camera client: parsing of speed units, how a camera item reads its project XML
 * (address, credentials, refresh, timeout and buttons), how button commands write tags through the
 * environment's static hook, and how the web client accepts or refuses a reply by its content
 * type. The last test runs a loopback HTTP server that answers exactly two requests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using dalnetix;
using dalnetix.Core;
using dalnetix.Core.Extension;
using hs_client_quad_cam;
using Xunit;

namespace Quad.Tests
{
    public class ClientTests
    {
        private static XmlReader Xml(string text)
        {
            // The reader is handed over unread; the methods under test move it themselves.
            return XmlReader.Create(new StringReader(text));
        }

        [Theory]
        [InlineData("Knots", SpeedUnit.Knots)]
        [InlineData("Furlong", SpeedUnit.Beaufort)]
        [InlineData("9", SpeedUnit.Beaufort)]
        [InlineData(null, SpeedUnit.Beaufort)]
        public void ParseGivesTheNamedMemberElseTheValue(string text, SpeedUnit expected)
        {
            // Parse runs on a fallback member: a known name gives that member, while an unknown
            // name, a number such as "9" and null all give back Beaufort.
            Assert.Equal(expected, SpeedUnit.Beaufort.Parse(text));
        }

        [Fact]
        public void CameraItemReadsUrlCredentialsRefreshAndCommands()
        {
            var cam = new CQuadCameraItem();
            // A scheme-less address with user and password yields an http address plus a
            // credential; pos is one-based, so pos 2 lands at index 1, while pos 7 and pos 0 are
            // dropped.
            cam.onProjectData(Xml("<cam titel='Hof' url='user:secret@127.0.0.1/snap.jpg' refresh='2000'>"
                + "<cmd pos='2' text='Licht' tag='12' op='set' value='1'/><cmd pos='7' text='zu weit'/><cmd pos='0'/></cam>"));
            Assert.Equal("Hof", cam.myTitel);
            Assert.Equal("http://127.0.0.1/snap.jpg", CQuadCameraItem.hideUserInfo(cam.myUri));
            Assert.Equal("user", cam.myCredential.UserName);
            Assert.Equal("secret", cam.myCredential.Password);
            Assert.Equal(2000, cam.myRefresh);
            // The timeout is ten times the refresh here: 2000 gives 20000.
            Assert.Equal(20000, cam.Timeout);
            Assert.Equal(CQuadCamera.maxButtons, cam.myCmdList.Length);
            Assert.Equal("Licht", cam.myCmdList[1].Text);
            Assert.Single(cam.myCmdList, c => c != null);

            var secure = new CQuadCameraItem();
            secure.onProjectData(Xml("<cam url='HTTPS://cam.local/a.jpg'/>"));
            // The upper-case scheme comes back in lower case.
            Assert.Equal("https://cam.local/a.jpg", CQuadCameraItem.hideUserInfo(secure.myUri));
        }

        [Theory]
        [InlineData("user@cam/a.jpg", "200", 200, 5000)]
        [InlineData("cam/a.jpg", "5000", 5000, 30000)]
        [InlineData("cam/a.jpg", "0", 1, 5000)]
        [InlineData("cam/a.jpg", "x", 1, 5000)]
        public void CameraItemKeepsRefreshAboveOneAndClampsTheTimeout(string url, string refresh, int expectedRefresh, int expectedTimeout)
        {
            // Refresh 200 gives 2000 raised to the 5000 floor; 5000 gives 50000 lowered to 30000;
            // 0 and unparsable text give refresh 1. A user without a password yields no
            // credential, and no cmd elements leave the list null.
            var cam = new CQuadCameraItem();
            cam.onProjectData(Xml("<cam url='" + url + "' refresh='" + refresh + "'/>"));
            Assert.Null(cam.myCredential);
            Assert.Equal(expectedRefresh, cam.myRefresh);
            Assert.Equal(expectedTimeout, cam.Timeout);
            Assert.Null(cam.myCmdList);
        }

        [Fact]
        public void CommandsSetAndToggleTheirTagThroughTheEnvironment()
        {
            var writes = new List<string>();
            // onWriteTag is static, so it is reset in finally to keep the hook from reaching other
            // tests.
            CQuadEnvironment._item.onWriteTag = (tag, value) => writes.Add(tag + "=" + value.ToString(CultureInfo.InvariantCulture));
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                new CQuadCameraCommand(Xml("<cmd tag='12' op='SET' value='3'/>")).callCmd();
                var toggle = new CQuadCameraCommand(Xml("<cmd tag='13' op='toggle' value='5'/>"));
                toggle.callCmd();
                toggle.callCmd();
                // The toggle alternates starting with its value: 5, then 0, then 5.
                toggle.callCmd();
                // Neither this push command nor the tag-less set command below writes anything.
                new CQuadCameraCommand(Xml("<cmd tag='14' op='push' value='1'/>")).callCmd();
                new CQuadCameraCommand(Xml("<cmd op='set' value='1'/>")).callCmd();
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Under a German culture "0.5" still reads as one half, so values are parsed
                // culture-independently.
                new CQuadCameraCommand(Xml("<cmd tag='15' op='set' value='0.5'/>")).callCmd();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                CQuadEnvironment._item.onWriteTag = null;
            }
            Assert.Equal(new[] { "12=3", "13=5", "13=0", "13=5", "15=0.5" }, writes);
        }

        [Fact]
        public async Task WebClientAcceptsAnImageAndRejectsHtml()
        {
            // Binding to port 0 lets the system pick a free port, which is released at once and
            // reused for the HTTP listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var server = Task.Run(() =>
            {
                // The server answers just the two requests below and then ends, which the WhenAny
                // check relies on.
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    bool image = context.Request.Url.AbsolutePath == "/snap.jpg";
                    byte[] body = image ? new byte[] { 1, 2, 3 } : Encoding.ASCII.GetBytes("<html>login</html>");
                    context.Response.ContentType = image ? "image/jpeg" : "text/html";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            try
            {
                using (var wc = new ResponsiveWebClient(null, 5000))
                {
                    Assert.Equal(new byte[] { 1, 2, 3 }, wc.DownloadData(new Uri(prefix + "snap.jpg")));
                    // The HTML reply is refused with a WebException whose message names the
                    // content type.
                    var e = Assert.Throws<WebException>(() => wc.DownloadData(new Uri(prefix + "login")));
                    Assert.Contains("text/html", e.Message);
                    // Closing the response frees the connection held by the exception.
                    e.Response.Close();
                }
                // Waiting at most five seconds turns a stuck server into a failure instead of a
                // hang.
                Assert.Same(server, await Task.WhenAny(server, Task.Delay(5000)));
            }
            finally
            {
                // Closing the listener also ends a GetContext call still waiting.
                listener.Close();
            }
        }
    }
}
