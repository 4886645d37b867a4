/*
 * Runs the converter end to end on fresh copies of example/ and checks the files it writes under
 * site/hsupload/quad and the messages in its transfer log. The first test checks the Submit output
 * of the unchanged example. The second first edits project.xml and two version.xml headers. The
 * third adds faulty items and compares Validate with Preview. Out reads output files by their path
 * under the upload root, so it only works after a Submit run has written them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Quad.Tests
{
    /// <summary>Issues 4-7: rooms, browsers, cp logic and KO mapping, run on a copy of example/.</summary>
    public class ConverterPartsTests
    {
        /// <summary>
        /// File.ReadAllText throws if the converter did not write the file, which fails the calling
        /// test.
        /// </summary>
        static string Out(string dir, string file)
        {
            return File.ReadAllText(Path.Combine(dir, "site", "hsupload", "quad", file));
        }

        [Fact]
        public void Submit_WritesRoomTreeRoomGroupLogicSlotsTimerAndLogicFilesAndBrowsers()
        {
            string dir = ConverterRun.CopyExample();
            ConverterRun.Run(dir, "Submit");

            XElement project = XElement.Parse(Out(dir, "client/client_project.xml"));
            // The path rooms/floor/floor/room requires room 20 to sit in a floor that is nested
            // inside another floor.
            Assert.Equal("20", (string)project.Element("rooms").Element("floor").Element("floor").Element("room").Attribute("id"));
            XElement group = project.Element("device_groups").Elements("device_group").First();
            Assert.Equal("20", (string)group.Attribute("id"));
            Assert.Equal("104", (string)group.Elements("device").First().Attribute("visible_slot"));
            // Pairs attribute names with expected values by position, so id=2002, text=Lampe,
            // group=1, visibleiniphone=0, visibleinqc=1 and visibleinandroid=0, all on the last
            // device of the group.
            Assert.Equal(new[] { "2002", "Lampe", "1", "0", "1", "0" }, new[] { "id", "text", "group", "visibleiniphone", "visibleinqc", "visibleinandroid" }
                .Select(a => (string)group.Elements("device").Last().Attribute(a)));

            // Reads the tag of a device's slot-10 connect; Single throws if the device or that
            // slot is missing or duplicated.
            Func<int, long> tag = id => (long)project.Element("devices").Elements("device").Single(d => (string)d.Attribute("id") == id.ToString())
                .Elements("connect").Single(c => (string)c.Attribute("slot") == "10").Attribute("tag");
            // Devices 2001 and 2002 must get consecutive tags, for example 5 and 6.
            Assert.Equal(tag(2001) + 1, tag(2002));
            // In user_ko.txt each line is tag|field|field; the tag of device 2002 must appear with
            // 1152921504606846975 in both other fields.
            Assert.Contains(tag(2002) + "|1152921504606846975|1152921504606846975", Out(dir, "system/user_ko.txt"));
            Assert.Contains(project.Element("tags").Elements("tag"), t => (long)t.Attribute("id") == tag(2001));

            XElement logic = XElement.Parse(Out(dir, "system/logic.xml")).Elements("logic").First();
            // Checks the logic's id, device, slot ko and configured ko together; the slot ko must
            // equal device 2001's tag, which ties logic.xml to client_project.xml.
            Assert.Equal(new object[] { "cp", "2001", tag(2001), "101" }, new object[] { (string)logic.Attribute("id"), (string)logic.Attribute("device"),
                (long)logic.Element("slot").Attribute("ko"), (string)logic.Element("configured").Attribute("ko") });
            // The whole file, trimmed, must be exactly this one entry.
            Assert.Equal("3001|2001|111", Out(dir, "system/timer.txt").Trim());
            string index = Out(dir, "system/index_fix.txt");
            Assert.Contains("\"quad/system/logic.xml\"", index);
            Assert.Contains("\"quad/system/timer.txt\"", index);

            XElement browsers = project.Element("browsers");
            Assert.Equal("30", (string)browsers.Attribute("timeout"));
            Assert.Equal("http://news.example.com", (string)browsers.Element("browser").Attribute("url0"));
        }

        [Fact]
        public void Submit_NarrowsRoomKosByFloorsReadsCompactHeadersAndOptionalAttributes()
        {
            string dir = ConverterRun.CopyExample();
            string file = Path.Combine(dir, "site", "quadconfig", "project.xml");
            XDocument doc = XDocument.Load(file);
            // Finds the single element with a given name and id anywhere in project.xml; every
            // edit below goes through it.
            Func<string, string, XElement> item = (name, id) => doc.Descendants(name).Single(e => (string)e.Attribute("id") == id);
            item("floor", "11").SetAttributeValue("usergrps", "1");
            // SetAttributeValue with null removes the attribute, so this line and the next three
            // test that the converter accepts these attributes being absent.
            item("room", "20").SetAttributeValue("gac", null);
            item("device", "2002").SetAttributeValue("usetimer", null);
            item("mytouchbtn", "52").SetAttributeValue("close", null);
            item("browser", "60").SetAttributeValue("sb", null);
            doc.Root.Element("devices").Add(XElement.Parse("<device id=\"2003\" tpl=\"100-1\" usetimer=\"true\" timerid=\"3002\" tpl_1=\"-\" tpl_2=\"-\" tpl_3=\"-\"/>"));
            item("function", "30").Add(XElement.Parse("<functiondevice id=\"33\" deviceid=\"2003\" usergrps=\"1\"/>"));
            doc.Save(file);
            // Both headers are written on one line, with the id first for the template and last
            // for the plugin; the info list must still read both names and versions.
            File.WriteAllText(Path.Combine(dir, "quad", "templates", "data", "100-1", "version.xml"), "<template><header><id>100-1</id><name>Licht</name><version>1.0.0</version></header></template>");
            File.WriteAllText(Path.Combine(dir, "quad", "plugins", "data", "200-1", "version.xml"), "<plugin><header><name>Kamera</name><version>2.1.0</version><id>200-1</id></header></plugin>");
            string log = ConverterRun.Run(dir, "Submit");

            Assert.DoesNotContain("kfexcproj", log);
            // Trimming drops any carriage return left over from splitting on \n alone.
            string[] userKo = Out(dir, "system/user_ko.txt").Split('\n').Select(l => l.Trim()).ToArray();
            Assert.Contains("104|1|1", userKo);
            Assert.Contains("111|1|1", userKo);
            Assert.Contains("3002|1|1", Out(dir, "system/user_uhr.txt").Split('\n').Select(l => l.Trim()));
            XElement project = XElement.Parse(Out(dir, "client/client_project.xml"));
            Assert.Equal("1", (string)project.Descendants("room").Single().Attribute("visibleinandroid"));
            // Info entries must come as template first and then plugin, each given as its name
            // plus version.
            Assert.Equal(new[] { "Licht 1.0.0", "Kamera 2.1.0" }, project.Element("info").Elements().Select(e => (string)e.Attribute("name") + " " + (string)e.Attribute("version")));
            // The removed sb and close attributes must come out as 0.
            Assert.Equal("0", (string)project.Element("browsers").Element("browser").Attribute("sb"));
            Assert.Equal("0", (string)project.Descendants("btn").Last().Attribute("close"));
            Assert.Equal(3, project.Element("devices").Elements("device").Count());
        }

        [Fact]
        public void ValidateAndPreview_ReportFloorFaultsSharedBrowserGroupAndUntranslatableKo()
        {
            string dir = ConverterRun.CopyExample();
            string file = Path.Combine(dir, "site", "quadconfig", "project.xml");
            XDocument doc = XDocument.Load(file);
            // Device 9105 has tpl_1=9999, the input behind the kfkotrans messages asserted below.
            doc.Root.Element("devices").Add(XElement.Parse("<device id=\"9105\" tpl=\"100-1\" tpl_1=\"9999\" tpl_2=\"-\" tpl_3=\"-\" usetimer=\"false\"/>"));
            // The wrapper x is parsed only so that its children can be added. Floor 9101 names
            // floor 9199, which does not exist. Floor 9102 holds both floor 9103 and room 9104.
            doc.Root.Element("rooms").Add(XElement.Parse("<x><floor id=\"9101\" floorid=\"9199\"/><floor id=\"9102\" usergrps=\"1\"/><floor id=\"9103\" floorid=\"9102\"/>"
                + "<room id=\"9104\" floorid=\"9102\" usergrps=\"1\"><roomdevice deviceid=\"9105\" usergrps=\"1\" coVisible=\"9997\"/></room></x>").Elements());
            doc.Root.Element("functions").Element("function").Add(XElement.Parse("<functiondevice id=\"9106\" deviceid=\"9105\" coVisible=\"9998\"/>"));
            // A second browser restricted to group 1 makes both browser 60 and browser 9201 report
            // kfmaxbrow.
            doc.Root.Element("browsers").Add(XElement.Parse("<browser id=\"9201\" usergrps=\"1\" urlmode=\"1\" url0=\"a\" sb=\"false\"/>"));
            doc.Save(file);
            // Builds the key/itemtype/id fragment of a logged message for the assertions below.
            Func<string, int, string, string> msg = (key, type, id) => string.Format("key=\"{0}\" itemtype=\"{1}\" id=\"{2}\"", key, type, id);

            string log = ConverterRun.Run(dir, "Validate");
            Assert.Contains(msg("kffloopar", 4, "9101"), log);
            Assert.Contains(msg("kfflooroom", 4, "9102"), log);
            Assert.Contains(msg("kfmaxbrow", 19, "60"), log);
            Assert.Contains(msg("kfmaxbrow", 19, "9201"), log);
            // kfkotrans is expected on the device itself, on the function device and on the room
            // that reference 9105, each with its own item type.
            Assert.Contains(msg("kfkotrans", 3, "9105"), log);
            Assert.Contains(msg("kfkotrans", 6, "9106"), log);
            Assert.Contains(msg("kfkotrans", 12, "9104"), log);

            // Preview is run on the same faulty project and must report the device with the kw key
            // only, never the kf form.
            log = ConverterRun.Run(dir, "Preview");
            Assert.Contains(msg("kwkotrans", 3, "9105"), log);
            Assert.DoesNotContain("kfkotrans", log);
        }
    }
}
