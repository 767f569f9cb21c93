using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;

namespace EnterpriseLibraryExtensions.Tests
{
    /// <summary>
    /// Drives the host as a user does: the node's menu and the grid's property descriptors.
    /// </summary>
    internal static class HostDriver
    {
        /// <summary>
        /// What the grid hands a converter: the selected node and the row.
        /// </summary>
        public class Context : ITypeDescriptorContext
        {
            public Context(object instance, PropertyDescriptor property)
            {
                Instance = instance;
                PropertyDescriptor = property;
            }

            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public IContainer Container { get { return null; } }
            public object GetService(Type serviceType) { return null; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
        }

        public static EditorHost Start(string file)
        {
            EditorHost host = new EditorHost();
            host.Open(file);
            return host;
        }

        public static string[] MenuOf(EditorHost host, ConfigurationNode node)
        {
            return host.Window.BuildNodeMenu(node).Items.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
        }

        public static bool IsEnabled(EditorHost host, ConfigurationNode node, string text)
        {
            return host.Window.BuildNodeMenu(node).Items.Cast<ToolStripItem>().Single(item => item.Text == text).Enabled;
        }

        public static void Click(EditorHost host, ConfigurationNode node, string text)
        {
            host.Window.BuildNodeMenu(node).Items.Cast<ToolStripItem>().Single(item => item.Text == text).PerformClick();
        }

        /// <summary>
        /// Answers the next type picker as a user does: selects the type, when one is given, and
        /// presses the button.
        /// </summary>
        public static void AnswerTypePicker(Type type, string button)
        {
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                TypeSelectorUI picker = Application.OpenForms.OfType<TypeSelectorUI>().FirstOrDefault();
                if (picker == null) return;
                timer.Dispose();
                if (type != null) picker.Controls.OfType<ListBox>().Single().SelectedItem = type.AssemblyQualifiedName;
                picker.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            timer.Start();
        }

        /// <summary>
        /// The grid row of that name in that category, as the grid gets it for the selected node.
        /// </summary>
        public static PropertyDescriptor Row(ConfigurationNode node, string category, string name)
        {
            return TypeDescriptor.GetProperties(node).Cast<PropertyDescriptor>().Single(row => row.Category == category && row.Name == name);
        }
    }
}
