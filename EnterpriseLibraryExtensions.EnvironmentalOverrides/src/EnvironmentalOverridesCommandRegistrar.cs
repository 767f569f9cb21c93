/*
 * Registers the designer commands for this extension: one that adds an environmental overrides
 * node under an application node and seeds it with an environment, one that adds environment nodes
 * under that overrides node, and default commands for both node types. The manager's Register
 * calls the static Register, which builds a registrar and runs the instance Register.
 */
using System;
using EnterpriseLibraryExtensions.EnvironmentalOverrides.Properties;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    internal class EnvironmentalOverridesCommandRegistrar : CommandRegistrar
    {
        public EnvironmentalOverridesCommandRegistrar(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public override void Register()
        {
            // The command is held in a local so the Executed handler can reach the overrides node
            // it just created through ChildNode.
            AddChildNodeCommand addEnvironmentalOverridesCommand = new AddChildNodeCommand(base.ServiceProvider, typeof(EnvironmentalOverridesNode));
            // A new overrides node is always created with one production environment that uses the
            // same relative folder name.
            addEnvironmentalOverridesCommand.Executed += delegate (object sender, EventArgs e)
            {
                addEnvironmentalOverridesCommand.ChildNode.AddNode(new EnvironmentNode("Production Environment", "Production Environment"));
            };
            // Only one overrides node is allowed under the application node
            // (NodeMultiplicity.Single). Any number of environment nodes can be added beneath it.
            base.AddUICommand(new ConfigurationUICommand(base.ServiceProvider, Resources.EnvironmentalOverridesNode, string.Format("Add {0} node.", Resources.EnvironmentalOverridesNode), CommandState.Enabled, NodeMultiplicity.Single, addEnvironmentalOverridesCommand, typeof(EnvironmentalOverridesNode), System.Windows.Forms.Shortcut.None, InsertionPoint.New, null), typeof(ConfigurationApplicationNode));
            base.AddDefaultCommands(typeof(EnvironmentalOverridesNode));
            base.AddMultipleChildNodeCommand(Resources.EnvironmentNode, string.Format("Add {0} node.", Resources.EnvironmentNode), typeof(EnvironmentNode),
                                             typeof (EnvironmentalOverridesNode));
            base.AddDefaultCommands(typeof(EnvironmentNode));
        }

        /// <summary>
        /// Each call builds a new registrar over the given provider and adds its commands again.
        /// </summary>
        public static void Register(IServiceProvider serviceProvider)
        {
            new EnvironmentalOverridesCommandRegistrar(serviceProvider).Register();
        }
    }
}
