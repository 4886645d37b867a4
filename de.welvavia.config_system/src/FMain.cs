/*
 * Builds the add-on manager's main window: a tree with one branch per add-on kind, an image
 * preview of the selected add-on and a log list. On load the three static add-on managers are
 * initialised from the configured folders before the tree is filled from their item lists. Each
 * kind node carries its manager and each add-on node its add-on in Tag, and the import, delete and
 * help handlers read these tags. Import and delete rebuild the whole tree, which clears the
 * selection. Closing the window unhooks the log, saves the configuration and frees the mutex.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using de.welvavia.config_lib;
using de.welvavia.config_lib.Core;

#endregion

namespace de.welvavia.config_system
{
    /// <summary>
    /// Main window: one tree node per add-on kind ("plugins", "templates", "symbols") holding a
    /// node per add-on (named by its id), the preview of the selected add-on and the log.
    /// </summary>
    public class FMain : Form
    {
        private readonly TreeView tree = new TreeView();
        private readonly PictureBox preview = new PictureBox();
        private readonly ListBox log = new ListBox();

        public FMain()
        {
            Text = Program.ProjectInfo.Name + " " + Program.ProjectInfo.Version;
            Size = new Size(800, 600);
            tree.Dock = DockStyle.Left;
            tree.Width = 400;
            tree.HideSelection = false;
            preview.Dock = DockStyle.Fill;
            preview.SizeMode = PictureBoxSizeMode.Zoom;
            log.Dock = DockStyle.Bottom;
            ToolStrip bar = new ToolStrip();
            bar.Items.Add(CTranslate.Lng.Translate("#system.import"), null, OnImport);
            bar.Items.Add(CTranslate.Lng.Translate("#system.delete"), null, OnDelete);
            bar.Items.Add(CTranslate.Lng.Translate("#system.help"), null, OnHelp);
            // Docking is laid out in reverse order of adding, so the filling preview goes first
            // and takes only the space left by the tree, log and toolbar.
            Controls.AddRange(new Control[] { preview, tree, log, bar });

            // The static logs hold these handlers, so OnFormClosed must remove them again.
            tree.AfterSelect += delegate { ShowPreview(); };
            CLog.Msg.OnLog += OnLog;
            CLog.Error.OnLog += OnLog;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            CPlugInManager.PlugIns.Init(CConfig.PluginPath, AddonType.PlugIn);
            CPlugInManager.Templates.Init(CConfig.TemplatePath, AddonType.Template);
            CPlugInManager.Symbols.Init(CConfig.ClientPath, AddonType.Symbols);
            FillTree();
            // Kind nodes are keyed by their kind name and add-on nodes by their id, so the
            // configured start node can name either; a search through all levels takes the first
            // match.
            TreeNode[] start = tree.Nodes.Find(CConfig.SystemStartNode, true);
            if (start.Length > 0)
            {
                tree.SelectedNode = start[0];
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            CLog.Msg.OnLog -= OnLog;
            CLog.Error.OnLog -= OnLog;
            // The configuration is saved before the mutex is freed.
            CConfig.SaveConfigData();
            CMutex.Free();
            base.OnFormClosed(e);
        }

        private void OnLog(string message, object tag)
        {
            log.Items.Add(message);
            // Scrolls the list so the newest line stays in view.
            log.TopIndex = log.Items.Count - 1;
        }

        private void FillTree()
        {
            // The selection is dropped before clearing, so the ShowPreview call below finds no
            // node and empties the preview.
            tree.SelectedNode = null;
            tree.Nodes.Clear();
            AddKind("plugins", CPlugInManager.PlugIns);
            AddKind("templates", CPlugInManager.Templates);
            AddKind("symbols", CPlugInManager.Symbols);
            tree.ExpandAll();
            ShowPreview();
        }

        private void ShowPreview()
        {
            // Kind nodes carry a manager rather than an add-on, so selecting one shows no preview.
            CBasePlugIn item = tree.SelectedNode == null ? null : tree.SelectedNode.Tag as CBasePlugIn;
            preview.Image = null;
            // Image is emptied first so that a null location leaves no previous picture behind.
            preview.ImageLocation = item != null && File.Exists(item.GetPreviewFile()) ? item.GetPreviewFile() : null;
        }

        private void AddKind(string name, CPlugInManager manager)
        {
            TreeNode kind = tree.Nodes.Add(name, CTranslate.Lng.Translate("#system." + name));
            kind.Tag = manager;
            foreach (CBasePlugIn item in manager.Items)
            {
                // The node text joins name, version and id, for example "Kamera 1.0 [12-1]".
                kind.Nodes.Add(item.InternalID, string.Format("{0} {1} [{2}]", item.Name, item.Version, item.InternalID)).Tag = item;
            }
        }

        private void OnImport(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = CTranslate.Lng.Translate("#system.import.filter");
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                bool[] state;
                try
                {
                    // The lower-cased extension picks the manager; any extension other than the
                    // three listed goes to the container import.
                    switch (Path.GetExtension(dialog.FileName).ToLower())
                    {
                        case ".hsp":
                            CPlugInManager.PlugIns.ImportPackage(dialog.FileName, out state);
                            break;
                        case ".hst":
                            CPlugInManager.Templates.ImportTemplate(dialog.FileName, out state);
                            break;
                        case ".hsm":
                            CPlugInManager.Symbols.ImportPackage(dialog.FileName, out state);
                            break;
                        default:
                            CPlugInManager.Containers.ImportContainer(dialog.FileName);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Import errors are only logged, and the tree is rebuilt in either case.
                    CLog.Error.Log(ex);
                }
                FillTree();
            }
        }

        private void OnDelete(object sender, EventArgs e)
        {
            CBasePlugIn item = tree.SelectedNode == null ? null : tree.SelectedNode.Tag as CBasePlugIn;
            // An add-on node always sits under a kind node, so its parent's Tag is the manager
            // that owns it; the tree is rebuilt only when Delete reports success.
            if (item != null && ((CPlugInManager)tree.SelectedNode.Parent.Tag).Delete(item))
            {
                FillTree();
            }
        }

        private void OnHelp(object sender, EventArgs e)
        {
            CBasePlugIn item = tree.SelectedNode == null ? null : tree.SelectedNode.Tag as CBasePlugIn;
            // Help is offered only when the add-on's help file exists, and a failing start is
            // logged.
            if (item != null && File.Exists(item.GetHelpFile()))
            {
                try
                {
                    Process.Start(item.GetHelpFile());
                }
                catch (Exception ex)
                {
                    CLog.Error.Log(ex);
                }
            }
        }
    }
}
