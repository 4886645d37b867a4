/*
 * Runs the converter in its Submit, Check and Validate modes on copies of example/ whose
 * project.xml is changed by literal text replacement. It then checks the transfer log, the upload
 * tree under site/hsupload/quad and the configurator's text in standard output. Edit first asserts
 * that the text to replace exists, so a changed example fails the test at once. Several tests
 * assert that site/hsupload is absent, which separates the runs that only log from those that
 * upload.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Quad.Tests
{
    /// <summary>The converter jobs Q1-Q8, each run as a process on an edited copy of example/.</summary>
    public class ConverterTests
    {
        private static string Project(string dir)
        {
            return Path.Combine(dir, "site", "quadconfig", "project.xml");
        }

        private static void Edit(string dir, string from, string to)
        {
            string text = File.ReadAllText(Project(dir));
            Assert.Contains(from, text);
            // Replace changes every occurrence of the text, not just the first.
            File.WriteAllText(Project(dir), text.Replace(from, to));
        }

        private static string Upload(string dir)
        {
            return Path.Combine(dir, "site", "hsupload", "quad");
        }

        [Fact]
        public void SubmitWritesUploadTreeIndexAndLog()
        {
            string dir = ConverterRun.CopyExample();
            // Pointing the image at a missing file makes Submit log kwmenimgnf for item 40 and end
            // in state 1.
            Edit(dir, "img=\"rooms.svg\"", "img=\"missing.svg\"");
            string log = ConverterRun.Run(dir, "Submit");

            Assert.Contains("<state>1</state>", log);
            Assert.Contains("key=\"kwmenimgnf\" itemtype=\"7\" id=\"40\"", log);
            Assert.Contains("config stand-in", ConverterRun.Output);
            string upload = Upload(dir);
            string[] index = File.ReadAllLines(Path.Combine(upload, "system", "index_fix.txt"));
            // Each index line starts with a quoted path before '|'; the quotes are trimmed so that
            // lines compare with file paths.
            string[] listed = index.Select(l => l.Split('|')[0].Trim('"')).ToArray();
            // Rebuilds each written file as quad/... with forward slashes to match the index
            // format.
            string[] written = Directory.GetFiles(upload, "*", SearchOption.AllDirectories)
                .Select(f => "quad/" + f.Substring(upload.Length + 1).Replace('\\', '/')).ToArray();
            // Every indexed file must exist, and every written file outside quad/system/ must be
            // indexed; system files may be unlisted.
            Assert.Empty(listed.Except(written).ToArray());
            Assert.Empty(written.Except(listed).Where(f => !f.StartsWith("quad/system/")).ToArray());
            // The number after '|' differs by file: -1 for public/info.html and 3 for the plugin
            // assembly.
            Assert.Contains("\"quad/public/info.html\"|-1", index);
            Assert.Contains("\"quad/plugins/assembly/200-1_client.dll\"|3", index);
            Assert.Contains("101|3|3", File.ReadAllLines(Path.Combine(upload, "system", "user_ko.txt")));
            Assert.Contains("401|9401", File.ReadAllLines(Path.Combine(upload, "system", "trans_szene.txt")));
            Assert.Contains("3001|3|3", File.ReadAllLines(Path.Combine(upload, "system", "user_uhr.txt")));
            string project = File.ReadAllText(Path.Combine(upload, "client", "client_project.xml"));
            Assert.Contains("<room id=\"20\" text=\"Wohnzimmer\"", project);
            Assert.Contains("url0=\"http://www.example.com\"", project);
            Assert.Contains("<text key=\"tpl.light.on\">", File.ReadAllText(Path.Combine(upload, "client", "client_language.xml")));
            Assert.Contains("<template id=\"100-1\"", File.ReadAllText(Path.Combine(upload, "client", "design_1", "client_templates.xml")));
        }

        [Fact]
        public void CheckStartsConfiguratorAndWritesOnlyLog()
        {
            string dir = ConverterRun.CopyExample();
            string log = ConverterRun.Run(dir, "Check");

            Assert.Contains("<state>0</state><msgs />", log);
            Assert.Contains("config stand-in: -400 " + dir + "/site.hs3 " + dir + "/quad", ConverterRun.Output);
            Assert.False(Directory.Exists(Path.Combine(dir, "site", "hsupload")));
        }

        [Fact]
        public void ValidateReportsMissingDesignBadGroupAndUnknownTemplate()
        {
            string dir = ConverterRun.CopyExample();
            // Three faults are introduced: no enabled design, user group 0 and the unknown
            // template 999-9 on device 2002; each is expected as its own type-2 message.
            Edit(dir, "design_0=\"true\" design_1=\"true\"", "design_0=\"false\"");
            Edit(dir, "usergrp=\"2\"", "usergrp=\"0\"");
            Edit(dir, "tpl=\"100-1\" usetimer=\"false\"", "tpl=\"999-9\" usetimer=\"false\"");
            string log = ConverterRun.Run(dir, "Validate");

            Assert.Contains("<state>2</state>", log);
            Assert.Contains("type=\"2\" key=\"kfnodesign\"", log);
            Assert.Contains("type=\"2\" key=\"kfusergoor\" itemtype=\"16\" id=\"2\"", log);
            Assert.Contains("type=\"2\" key=\"kftempdevnf\" itemtype=\"3\" id=\"2002\"", log);
            // A Validate run with errors must neither start the configurator nor write any upload
            // files.
            Assert.DoesNotContain("config stand-in", ConverterRun.Output);
            Assert.False(Directory.Exists(Path.Combine(dir, "site", "hsupload")));
        }

        [Fact]
        public void PasswordFlagTurnsInvalidPasswordIntoWarning()
        {
            string dir = ConverterRun.CopyExample();
            Edit(dir, "pw=\"Haus#2024xy\"", "pw=\"admin123\"");

            // The same weak password yields type 2 with state 2 when the flag is 0, and type 1
            // with state 1 when the flag is 1.
            Assert.Contains("<state>2</state><msgs><msg type=\"2\" key=\"kfpwdinvalid\" itemtype=\"16\" id=\"1\" />", ConverterRun.Run(dir, "Validate", "0"));
            Assert.Contains("<state>1</state><msgs><msg type=\"1\" key=\"kfpwdinvalid\" itemtype=\"16\" id=\"1\" />", ConverterRun.Run(dir, "Validate", "1"));
        }

        [Fact]
        public void PostConversionScriptRuns()
        {
            string dir = ConverterRun.CopyExample();
            string script = Path.Combine(dir, "post.bat");
            // The hook is a shell script despite its .bat name; chmod makes it executable, and it
            // records its working directory, which must be the copy's root.
            File.WriteAllText(script, "#!/bin/sh\npwd > hook.txt\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            ConverterRun.Run(dir, "Validate", "0", script);

            Assert.Equal(dir, File.ReadAllText(Path.Combine(dir, "hook.txt")).Trim());
        }

        [Fact]
        public void Project2HtmlArtefactIsRegistered()
        {
            string dir = ConverterRun.CopyExample();
            ConverterRun.Run(dir, "Submit");

            string artefact = Path.Combine(Upload(dir), "client", "design_0", "device_independet.zip");
            Assert.True(File.Exists(artefact));
            // The zip must exist under design_0 and be listed in the index with 3.
            Assert.Contains("\"quad/client/design_0/device_independet.zip\"|3", File.ReadAllLines(Path.Combine(Upload(dir), "system", "index_fix.txt")));
        }

        [Fact]
        public void WithoutProjectFileOnlyLogIsWritten()
        {
            string dir = ConverterRun.CopyExample();
            File.Delete(Project(dir));
            string log = ConverterRun.Run(dir, "Submit");

            // Without project.xml the log is only the XML header with state 0 and no messages, and
            // site/ holds nothing but quadconfig.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"iso-8859-1\"?><transfer><state>0</state><msgs /></transfer>", log);
            Assert.Equal(new[] { "quadconfig" }, Directory.GetFileSystemEntries(Path.Combine(dir, "site")).Select(Path.GetFileName));
            Assert.DoesNotContain("config stand-in", ConverterRun.Output);
        }
    }
}
