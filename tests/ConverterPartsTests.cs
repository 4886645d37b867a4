using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Quad.Tests
{
    /// <summary>Issues 4-7: rooms, browsers, cp logic and KO mapping, on a copy of example/ with added parts.</summary>
    public class ConverterPartsTests
    {
        const string CpTemplate = "<template has_timer=\"true\"><slot id=\"1\" text=\"s\" type=\"ko_num\"/>"
            + "<internal id=\"2\" connect=\"cp1.out\" dtype=\"bool\"/><hslogic id=\"cp\" ko_min=\"1\" ko_max=\"1\">"
            + "<connection id=\"cp1.out\"/><configured_slot logic=\"cp1.in\" slot=\"1\"/></hslogic></template>";

        static XElement Dev(int id, string ko, string timer = "0")
        {
            return XElement.Parse(string.Format("<device id=\"{0}\" caption=\"d{0}\" tpl=\"cpq\" tpl_1=\"{1}\" usetimer=\"{2}\" timerid=\"{3}\"/>", id, ko, timer != "0", timer));
        }

        static XElement Floor(int id, int parent, int groups)
        {
            return XElement.Parse(string.Format("<floor id=\"{0}\" floorid=\"{1}\" caption=\"f\" usergrps=\"{2}\" visible=\"true\" qc=\"true\"/>", id, parent, groups));
        }

        static XElement Room(int id, int floor, int device)
        {
            return XElement.Parse(string.Format("<room id=\"{0}\" floorid=\"{1}\" caption=\"r\" usergrps=\"6\"><roomdevice deviceid=\"{2}\" usergrps=\"6\" caption=\"rd\"/></room>", id, floor, device));
        }

        static XElement Browser(int id, string url)
        {
            return XElement.Parse(string.Format("<browser id=\"{0}\" usergrps=\"8\" urlmode=\"1\" url0=\"{1}\" sb=\"false\" caption=\"b\"/>", id, url));
        }

        /// <summary>Copies the example, adds the cp template, the KO 9090 (external 9091) and the given elements to their sections.</summary>
        static string Prepare(params object[] sectionsAndElements)
        {
            string dir = ConverterRun.CopyExample();
            string tpl = Path.Combine(dir, "quad", "templates", "data", "cpq");
            Directory.CreateDirectory(tpl);
            File.WriteAllText(Path.Combine(tpl, "interface.xml"), CpTemplate);
            File.AppendAllText(Path.Combine(dir, "site", "quadconfig", "transfer", "co.lst"), "\r\n9091|9090\r\n");
            string file = Path.Combine(dir, "site", "quadconfig", "project.xml");
            XDocument doc = XDocument.Load(file);
            for (int i = 0; i < sectionsAndElements.Length; i += 2)
            {
                string name = (string)sectionsAndElements[i];
                XElement section = doc.Root.Descendants(name).FirstOrDefault();
                if (section == null)
                    doc.Root.Add(section = new XElement(name));
                section.Add(sectionsAndElements[i + 1]);
            }
            doc.Save(file);
            return dir;
        }

        static string Out(string dir, string file)
        {
            return File.ReadAllText(Path.Combine(dir, "site", "hsupload", "quad", file));
        }

        [Fact]
        public void Submit_WritesRoomTreeRoomGroupsLogicSlotsTimersAndBrowsers()
        {
            string dir = Prepare("devices", new[] { Dev(9011, "9090", "9012"), Dev(9013, "-") },
                "rooms", new[] { Floor(9001, 0, 7), Floor(9002, 9001, 6), Room(9003, 9002, 9011) },
                "browsers", Browser(9201, "example.org"), "system", XElement.Parse("<qcbrowser timeout=\"42\"/>"));
            ConverterRun.Run(dir, "Submit");

            XElement project = XElement.Parse(Out(dir, "client/client_project.xml"));
            XElement floor = project.Element("rooms").Elements("floor").Single(f => (string)f.Attribute("id") == "9001");
            Assert.Equal("9003", (string)floor.Element("floor").Element("room").Attribute("id"));
            XElement group = project.Element("device_groups").Elements("device_group").Single(g => (string)g.Attribute("id") == "9003");
            Assert.Equal(new[] { "9011", "rd", "6" }, new[] { "id", "text", "group" }.Select(a => (string)group.Element("device").Attribute(a)));

            string userKo = Out(dir, "system/user_ko.txt");
            Assert.Contains("9090|6|6", userKo);
            Assert.Contains("9012|6|6", Out(dir, "system/user_uhr.txt"));
            Func<int, long> tag = id => (long)project.Element("devices").Elements("device").Single(d => (string)d.Attribute("id") == id.ToString())
                .Elements("connect").Single(c => (string)c.Attribute("slot") == "2").Attribute("tag");
            Assert.Equal(tag(9011) + 1, tag(9013));
            Assert.Contains(tag(9013) + "|1152921504606846975|1152921504606846975", userKo);
            Assert.Contains(project.Element("tags").Elements("tag"), t => (long)t.Attribute("id") == tag(9011));

            XElement logic = XElement.Parse(Out(dir, "system/logic.xml")).Elements("logic").Single(l => (string)l.Attribute("device") == "9011");
            Assert.Equal(tag(9011), (long)logic.Element("slot").Attribute("ko"));
            Assert.Equal("9090", (string)logic.Element("configured").Attribute("ko"));
            Assert.Contains("9012|9011|0", Out(dir, "system/timer.txt"));
            string index = Out(dir, "system/index_fix.txt");
            Assert.Contains("\"quad/system/logic.xml\"", index);
            Assert.Contains("\"quad/system/timer.txt\"", index);

            XElement browsers = project.Element("browsers");
            Assert.Equal("42", (string)browsers.Attribute("timeout"));
            Assert.Contains(browsers.Elements("browser"), b => (string)b.Attribute("url0") == "http://example.org");
        }

        [Fact]
        public void ValidateAndPreview_ReportFloorFaultsSharedBrowserGroupAndUntranslatableKo()
        {
            string dir = Prepare("devices", Dev(9105, "9999"),
                "rooms", new[] { Floor(9101, 9199, 1), Floor(9102, 0, 6), Floor(9103, 9102, 6), Room(9104, 9102, 9105) },
                "browsers", new[] { Browser(9201, "a"), Browser(9202, "b") });
            Func<string, string, string> msg = (key, id) => string.Format("key=\"{0}\" itemtype=\"{1}\" id=\"{2}\"", key,
                key.EndsWith("brow") ? 19 : key.StartsWith("kff") ? 4 : 3, id);

            string log = ConverterRun.Run(dir, "Validate");
            Assert.Contains(msg("kffloopar", "9101"), log);
            Assert.Contains(msg("kfflooroom", "9102"), log);
            Assert.Contains(msg("kfmaxbrow", "9201"), log);
            Assert.Contains(msg("kfmaxbrow", "9202"), log);
            Assert.Contains(msg("kfkotrans", "9105"), log);

            log = ConverterRun.Run(dir, "Preview");
            Assert.Contains(msg("kwkotrans", "9105"), log);
            Assert.DoesNotContain(msg("kfkotrans", "9105"), log);
        }
    }
}
