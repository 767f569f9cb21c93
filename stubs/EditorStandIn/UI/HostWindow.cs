// Stand-in for the configuration editor's host program (not the editor itself): its window, which
// is also the UI service the parts call.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI
{
    /// <summary>
    /// The node tree, the property grid of the selected node, a menu of commands and verbs on
    /// each node, and the list of validation errors.
    /// </summary>
    public class HostWindow : Form, IUIService
    {
        private readonly EditorHost host;
        private readonly TreeView treeView = new TreeView();
        // Read by name through reflection by the parts' selection service.
        private readonly PropertyGrid propertyGrid = new PropertyGrid();
        private readonly ListBox errorList = new ListBox();
        private int updateDepth;

        public HostWindow(EditorHost host)
        {
            this.host = host;
            Text = "Configuration editor";
            Width = 1000;
            Height = 700;

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            propertyGrid.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(treeView);
            split.Panel2.Controls.Add(propertyGrid);
            errorList.Dock = DockStyle.Bottom;
            errorList.Height = 100;

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Save", null, delegate { ShowErrors(host.Save()); });
            file.DropDownItems.Add("Validate", null, delegate { ShowErrors(host.Validate()); });
            file.DropDownItems.Add("Exit", null, delegate { Close(); });
            menu.Items.Add(file);

            Controls.Add(split);
            split.SplitterDistance = 350;
            Controls.Add(errorList);
            Controls.Add(menu);
            MainMenuStrip = menu;

            treeView.AfterSelect += delegate(object sender, TreeViewEventArgs e)
            {
                if (propertyGrid.SelectedObject != e.Node.Tag)
                {
                    ActivateNode((ConfigurationNode)e.Node.Tag);
                }
            };
            treeView.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {
                    BuildNodeMenu((ConfigurationNode)e.Node.Tag).Show(treeView, e.Location);
                }
            };
        }

        public void ShowHierarchy(IConfigurationUIHierarchy hierarchy)
        {
            hierarchy.ChildAdded += delegate { RefreshTreeUnlessUpdating(); };
            hierarchy.ChildRemoved += delegate { RefreshTreeUnlessUpdating(); };
            Text = "Configuration editor - " + hierarchy.RootNode.ConfigurationFile;
            RefreshTree();
            ActivateNode(hierarchy.RootNode);
        }

        /// <summary>
        /// Selects the node, then offers the commands registered for its type and the designer
        /// verbs that the verb service gives for the selection.
        /// </summary>
        public ContextMenuStrip BuildNodeMenu(ConfigurationNode node)
        {
            ActivateNode(node);
            ContextMenuStrip menu = new ContextMenuStrip();
            IUICommandService commands = (IUICommandService)host.Services.GetService(typeof(IUICommandService));
            commands.ForEach(node.GetType(), delegate(ConfigurationUICommand command)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(command.Text);
                item.ToolTipText = command.LongText;
                item.Enabled = command.GetCommandState(node) == CommandState.Enabled;
                item.Click += delegate { RunCommand(command, node); };
                menu.Items.Add(item);
            });
            IMenuCommandService verbService = host.Services.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            if (verbService != null)
            {
                foreach (DesignerVerb verb in verbService.Verbs)
                {
                    DesignerVerb chosen = verb;
                    menu.Items.Add(verb.Text, null, delegate { chosen.Invoke(); RefreshTree(); });
                }
            }
            return menu;
        }

        private void RunCommand(ConfigurationUICommand command, ConfigurationNode node)
        {
            command.Execute(node);
            ValidateNodeCommand validate = command.Command as ValidateNodeCommand;
            if (validate != null)
            {
                ShowErrors(validate.Errors);
            }
            RefreshTree();
        }

        private void ShowErrors(List<ValidationError> errors)
        {
            errorList.Items.Clear();
            foreach (ValidationError error in errors)
            {
                errorList.Items.Add(error.ToString());
            }
            if (errors.Count == 0)
            {
                errorList.Items.Add("No errors.");
            }
        }

        private void RefreshTreeUnlessUpdating()
        {
            if (updateDepth == 0)
            {
                RefreshTree();
            }
        }

        private void RefreshTree()
        {
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            if (host.Hierarchy != null)
            {
                treeView.Nodes.Add(CreateTreeNode(host.Hierarchy.RootNode));
            }
            treeView.ExpandAll();
            treeView.EndUpdate();
            SelectInTree(propertyGrid.SelectedObject as ConfigurationNode);
        }

        private static TreeNode CreateTreeNode(ConfigurationNode node)
        {
            TreeNode treeNode = new TreeNode(node.Name);
            treeNode.Tag = node;
            foreach (ConfigurationNode child in node.Nodes)
            {
                treeNode.Nodes.Add(CreateTreeNode(child));
            }
            return treeNode;
        }

        private void SelectInTree(ConfigurationNode node)
        {
            TreeNode found = Find(treeView.Nodes, node);
            if (found != null && treeView.SelectedNode != found)
            {
                treeView.SelectedNode = found;
            }
        }

        private static TreeNode Find(TreeNodeCollection treeNodes, ConfigurationNode node)
        {
            foreach (TreeNode treeNode in treeNodes)
            {
                TreeNode found = treeNode.Tag == node ? treeNode : Find(treeNode.Nodes, node);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void BeginUpdate()
        {
            updateDepth++;
        }

        public void EndUpdate()
        {
            updateDepth--;
            RefreshTreeUnlessUpdating();
        }

        public void SetUIDirty(IConfigurationUIHierarchy hierarchy)
        {
            Text = "Configuration editor - " + hierarchy.RootNode.ConfigurationFile + " *";
        }

        public void ActivateNode(ConfigurationNode node)
        {
            propertyGrid.SelectedObject = node;
            SelectInTree(node);
        }

        public void RefreshPropertyGrid()
        {
            propertyGrid.Refresh();
        }
    }
}
