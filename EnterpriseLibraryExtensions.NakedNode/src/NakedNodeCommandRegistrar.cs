/*
 * Registers designer commands for wrapped-object nodes. AddNakedNodeCommand asks the factory for
 * the node type behind a data type. It builds an add command that gives each new node a unique
 * name, then registers a validate command, a remove command for sections only, and the add UI
 * command, once per node type. RegisterDefaultChildCommands walks a type's public properties and
 * adds a command for each non-indexed ConfigurationElement property that is not excluded.
 * DisableRegistration only affects later RegisterDefaultChildCommands calls. Register does nothing
 * here; subclasses add their own commands in it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Configuration;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class NakedNodeCommandRegistrar : CommandRegistrar
    {
        /// <summary>
        /// Both services are read from the provider once, at construction.
        /// </summary>
        INakedNodeFactory nodeFactory;
        INodeNameCreationService nodeNameService;
        /// <summary>
        /// Property types that RegisterDefaultChildCommands skips.
        /// </summary>
        List<Type> _disabledDataTypes = new List<Type>();
        /// <summary>
        /// Node types whose commands are already registered; a second call for the same node type
        /// builds the commands but registers none.
        /// </summary>
        List<Type> _nodeTypesWithDefaultCommands = new List<Type>();

        public NakedNodeCommandRegistrar(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            nodeFactory = (INakedNodeFactory)serviceProvider.GetService(typeof(INakedNodeFactory));
            nodeNameService = (INodeNameCreationService)serviceProvider.GetService(typeof(INodeNameCreationService));
        }

        public void AddNakedNodeCommand(string name, Type dataType, Type registerType, NodeMultiplicity nodeMultiplicity)
        {
            // Adds the command with no initial value.
            AddNakedNodeCommand(name, dataType, registerType, nodeMultiplicity, null);
        }

        public void AddNakedNodeCommand(string name, Type dataType, Type registerType, NodeMultiplicity nodeMultiplicity, object initialValue)
        {
            Type lookedUpNodeType = nodeFactory.NodeTypeForDataType(dataType);

            AddNakedNodeCommand childCommand = new AddNakedNodeCommand(base.ServiceProvider, lookedUpNodeType, initialValue);
            // After the add runs, the new node is renamed to a name based on `name` that is unique
            // under its parent.
            childCommand.Executed += delegate(object sender, EventArgs args)
            {
                ((AddNakedNodeCommand)sender).NakedChildNode.Name = nodeNameService.GetUniqueName(name, ((AddNakedNodeCommand)sender).NakedChildNode, ((AddNakedNodeCommand)sender).NakedChildNode.Parent);
            };

            // The long name reads, for example, "Add Application Settings node.".
            AddNakedNodeConfigurationUICommand childUICommand = new AddNakedNodeConfigurationUICommand(base.ServiceProvider, name, String.Format("Add {0} node.", name), CommandState.Enabled, nodeMultiplicity, childCommand, lookedUpNodeType);
            
            if (!_nodeTypesWithDefaultCommands.Contains(lookedUpNodeType))
            {
                base.AddValidateCommand(lookedUpNodeType);
                // Only nodes for ConfigurationSection data get a remove command.
                if (typeof(ConfigurationSection).IsAssignableFrom(dataType)) base.AddRemoveCommand(lookedUpNodeType);
                // The add command is offered on nodes of registerType, which is the parent node
                // type.
                base.AddUICommand(childUICommand, registerType);
                _nodeTypesWithDefaultCommands.Add(lookedUpNodeType);
            }
        }

        public void RegisterDefaultChildCommands(Type dataType)
        {
            RegisterDefaultChildCommands(dataType, null);
        }

        public void RegisterDefaultChildCommands(Type dataType, object o)
        {
            foreach (System.Reflection.PropertyInfo prop in dataType.GetProperties())
            {
                // Skips the base section types, disabled types and indexers; only element-valued
                // properties become child-node commands.
                if (typeof(ConfigurationElement).IsAssignableFrom(prop.PropertyType) &&
                    prop.PropertyType != typeof(ConfigurationSection) &&
                    prop.PropertyType != typeof(System.Configuration.IgnoreSection) &&
                    prop.PropertyType != typeof(System.Configuration.DefaultSection) &&
                    !_disabledDataTypes.Contains(prop.PropertyType) &&
                    prop.GetIndexParameters().Length == 0)
                {
                    object nodeValue = null;
                    // The current property value becomes the new node's initial data when an
                    // instance is given.
                    if(o != null) nodeValue = prop.GetValue(o, new object[0]);
                    // Each command is named after the property and is added to the node type of
                    // the owning data type, as a single child.
                    AddNakedNodeCommand(prop.Name, prop.PropertyType, nodeFactory.NodeTypeForDataType(dataType), NodeMultiplicity.Single, nodeValue);
                }
            }
        }

        public void DisableRegistration(Type dataType)
        {
            if (!_disabledDataTypes.Contains(dataType)) _disabledDataTypes.Add(dataType);
        }

        public override void Register()
        {
        }
    }
}
