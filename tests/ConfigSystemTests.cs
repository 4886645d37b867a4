/*
 * Drives the add-on manager two ways. In-process, it points CConfig's static paths at freshly
 * unpacked example add-ons and reads the FMain tree. As a separate mono process, it uses the
 * process's log to show that it got past start-up. Each test works in its own uniquely named temp
 * directory and deletes it as its last step.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using de.welvavia.config_lib;
using de.welvavia.config_system;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Quad.Tests
{
    /// <summary>The add-on manager's main window (runs under Xvfb); shares the library's static state.</summary>
    [Collection("config_lib")]
    public class ConfigSystemTests
    {
        [Fact]
        public void FMainListsTheInstalledAddonsOfEachKindWithTheStartNodeSelected()
        {
            // A GUID suffix keeps repeated runs from sharing a port directory.
            string port = Path.Combine(Path.GetTempPath(), "qcsys_" + Guid.NewGuid().ToString("N"));
            string addons = Path.Combine(ConverterRun.Repo, "example", "addons");
            FastZip zip = new FastZip();
            // Each archive is unpacked into a data folder named by the id that the tree shows
            // later, such as plugins/data/1000-1.
            zip.ExtractZip(Path.Combine(addons, "example_plugin.hsp"), Path.Combine(port, "plugins", "data", "1000-1"), null);
            zip.ExtractZip(Path.Combine(addons, "example_template.hst"), Path.Combine(port, "templates", "data", "1000-2"), null);
            zip.ExtractZip(Path.Combine(addons, "example_symbols.hsm"), Path.Combine(port, "client", "data", "1000-3"), null);
            CConfig.PluginPath = Path.Combine(port, "plugins");
            CConfig.TemplatePath = Path.Combine(port, "templates");
            CConfig.ClientPath = Path.Combine(port, "client");
            // The start node is the template's id, so the selected node checked below must be the
            // template entry.
            CConfig.SystemStartNode = "1000-2";

            using (FMain form = new FMain())
            {
                form.Show();
                // Single() requires exactly one TreeView among the form's top-level controls, and
                // it throws otherwise.
                TreeView tree = form.Controls.OfType<TreeView>().Single();
                // Flattens the two-level tree into kind/node names, so both the order of kinds and
                // the order of nodes count; the add-on unpacked under client appears under the
                // kind named symbols.
                Assert.Equal(new[] { "plugins/1000-1", "templates/1000-2", "symbols/1000-3" },
                    tree.Nodes.Cast<TreeNode>().SelectMany(kind => kind.Nodes.Cast<TreeNode>().Select(node => kind.Name + "/" + node.Name)));
                // Only the end of the text is checked: the version followed by the bracketed id of
                // the start node.
                Assert.EndsWith(" 1.0 [1000-2]", tree.SelectedNode.Text);
                form.Close();
            }
            Directory.Delete(port, true);
        }

        [Fact]
        public void StartWithAPortPathOutsidePublicOpensTheWindow()
        {
            string home = Path.Combine(Path.GetTempPath(), "qcsys_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // The home directory is passed, quoted, as both command-line arguments.
            var info = new ProcessStartInfo("mono", "config_system.exe \"" + home + "\" \"" + home + "\"")
            {
                WorkingDirectory = Path.Combine(ConverterRun.Repo, "out", "config_system"),
                UseShellExecute = false,
            };
            // MONO_IOMAP=all makes mono tolerate Windows-style paths, such as differing case and
            // backslashes.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
            // PUBLIC is set to a path outside, and deeper than, the port path given as an
            // argument, which is the situation the test name describes.
            info.EnvironmentVariables["PUBLIC"] = Path.Combine(home, "a", "public", "folder", "longer", "than", "the", "port");
            string log = Path.Combine(home, "info_qcsys.log");
            using (Process process = Process.Start(info))
            {
                // Polls every 100 ms for up to 300 tries (about 30 s) until the process exits or
                // its log contains 'Start - Parameters'.
                for (int i = 0; i < 300 && !process.HasExited && !(File.Exists(log) && File.ReadAllText(log).Contains("Start - Parameters")); i++)
                    Thread.Sleep(100);
                // Liveness is sampled before the kill, because killing makes HasExited true; a
                // process that exited on its own fails the assertion.
                bool running = !process.HasExited;
                if (running)
                    process.Kill();
                Assert.True(running);
            }
            // The start line must also be in the log, so a process that stayed alive without ever
            // logging still fails.
            Assert.Contains("Start - Parameters", File.ReadAllText(log));
            Directory.Delete(home, true);
        }
    }
}
