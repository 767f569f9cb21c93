// Stand-in for the configuration editor's design-time API (not the editor itself): the commands
// offered on nodes, and the registry that keeps them per node type.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    public enum CommandState
    {
        Enabled,
        Disabled
    }

    /// <summary>
    /// Single allows one child of the command's node type under a node.
    /// </summary>
    public enum NodeMultiplicity
    {
        Single,
        Multiple
    }

    public enum InsertionPoint
    {
        New
    }

    public abstract class ConfigurationNodeCommand
    {
        protected ConfigurationNodeCommand(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        protected IServiceProvider ServiceProvider { get; private set; }

        protected IUIService UIService
        {
            get { return ServiceHelper.GetUIService(ServiceProvider); }
        }

        public event EventHandler Executed;

        public void Execute(ConfigurationNode node)
        {
            ExecuteCore(node);
            if (Executed != null)
            {
                Executed(this, EventArgs.Empty);
            }
        }

        protected abstract void ExecuteCore(ConfigurationNode node);
    }

    public class AddChildNodeCommand : ConfigurationNodeCommand
    {
        private readonly Type childType;

        public AddChildNodeCommand(IServiceProvider serviceProvider, Type childType)
            : base(serviceProvider)
        {
            this.childType = childType;
        }

        public ConfigurationNode ChildNode { get; private set; }

        /// <summary>
        /// Creates the child, names it uniquely under the node, adds and selects it.
        /// </summary>
        protected override void ExecuteCore(ConfigurationNode node)
        {
            ConfigurationNode child = (ConfigurationNode)Activator.CreateInstance(childType);
            INodeNameCreationService names = (INodeNameCreationService)ServiceProvider.GetService(typeof(INodeNameCreationService));
            child.Name = names.GetUniqueName(child.Name ?? childType.Name, child, node);
            node.AddNode(child);
            ChildNode = child;
            UIService.SetUIDirty(node.Hierarchy);
            UIService.ActivateNode(child);
        }
    }

    /// <summary>
    /// Validates the node and its subtree: properties marked Required must hold a value, and each
    /// node validates itself.
    /// </summary>
    public class ValidateNodeCommand : ConfigurationNodeCommand
    {
        public ValidateNodeCommand(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public List<ValidationError> Errors { get; private set; }

        protected override void ExecuteCore(ConfigurationNode node)
        {
            Errors = new List<ValidationError>();
            Validate(node);
        }

        private void Validate(ConfigurationNode node)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(node))
            {
                if (property.Attributes[typeof(RequiredAttribute)] != null)
                {
                    object value = property.GetValue(node);
                    if (value == null || (value is string && ((string)value).Length == 0))
                    {
                        Errors.Add(new ValidationError(node, property.Name, string.Format("{0} is required.", property.DisplayName)));
                    }
                }
            }
            node.Validate(Errors);
            foreach (ConfigurationNode child in node.Nodes)
            {
                Validate(child);
            }
        }
    }

    public class RemoveNodeCommand : ConfigurationNodeCommand
    {
        public RemoveNodeCommand(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        protected override void ExecuteCore(ConfigurationNode node)
        {
            IConfigurationUIHierarchy hierarchy = node.Hierarchy;
            node.Remove();
            UIService.SetUIDirty(hierarchy);
        }
    }

    /// <summary>
    /// Saves the node's hierarchy; when asked to validate first, nothing is saved while errors
    /// remain.
    /// </summary>
    public class SaveConfigurationApplicationNodeCommand : ConfigurationNodeCommand
    {
        private readonly bool validate;

        public SaveConfigurationApplicationNodeCommand(IServiceProvider serviceProvider, bool validate)
            : base(serviceProvider)
        {
            this.validate = validate;
        }

        public List<ValidationError> Errors { get; private set; }

        protected override void ExecuteCore(ConfigurationNode node)
        {
            Errors = new List<ValidationError>();
            if (validate)
            {
                ValidateNodeCommand validateCommand = new ValidateNodeCommand(ServiceProvider);
                validateCommand.Execute(node.Hierarchy.RootNode);
                Errors = validateCommand.Errors;
            }
            if (Errors.Count == 0)
            {
                node.Hierarchy.Save();
            }
        }
    }

    /// <summary>
    /// A command as the host offers it on nodes of the type it is registered for.
    /// </summary>
    public class ConfigurationUICommand
    {
        private readonly CommandState state;
        private readonly NodeMultiplicity multiplicity;
        private readonly Type nodeType;

        /// <summary>
        /// This stub ignores the service provider, shortcut, insertion point and icon, whereas the
        /// library's command keeps them to place and draw its menu item.
        /// </summary>
        public ConfigurationUICommand(IServiceProvider serviceProvider, string text, string longText, CommandState commandState, NodeMultiplicity nodeMultiplicity, ConfigurationNodeCommand command, Type nodeType, Shortcut shortcut, InsertionPoint insertionPoint, Icon icon)
        {
            Text = text;
            LongText = longText;
            state = commandState;
            multiplicity = nodeMultiplicity;
            Command = command;
            this.nodeType = nodeType;
        }

        public string Text { get; private set; }
        public string LongText { get; private set; }
        public ConfigurationNodeCommand Command { get; private set; }

        /// <summary>
        /// A single-multiplicity command is disabled on a node that already has such a child.
        /// </summary>
        public CommandState GetCommandState(ConfigurationNode node)
        {
            if (state == CommandState.Enabled && multiplicity == NodeMultiplicity.Single && nodeType != null)
            {
                foreach (ConfigurationNode child in node.Nodes)
                {
                    if (nodeType.IsInstanceOfType(child))
                    {
                        return CommandState.Disabled;
                    }
                }
            }
            return state;
        }

        public void Execute(ConfigurationNode node)
        {
            if (GetCommandState(node) == CommandState.Enabled)
            {
                Command.Execute(node);
            }
        }
    }

    public interface IUICommandService
    {
        void AddCommand(Type nodeType, ConfigurationUICommand command);

        /// <summary>
        /// Runs the action on each command registered for exactly that node type, in the order
        /// they were added.
        /// </summary>
        void ForEach(Type nodeType, Action<ConfigurationUICommand> action);
    }

    internal class UICommandService : IUICommandService
    {
        private readonly Dictionary<Type, List<ConfigurationUICommand>> commandsByNodeType = new Dictionary<Type, List<ConfigurationUICommand>>();

        public void AddCommand(Type nodeType, ConfigurationUICommand command)
        {
            if (!commandsByNodeType.ContainsKey(nodeType))
            {
                commandsByNodeType.Add(nodeType, new List<ConfigurationUICommand>());
            }
            commandsByNodeType[nodeType].Add(command);
        }

        public void ForEach(Type nodeType, Action<ConfigurationUICommand> action)
        {
            if (commandsByNodeType.ContainsKey(nodeType))
            {
                new List<ConfigurationUICommand>(commandsByNodeType[nodeType]).ForEach(action);
            }
        }
    }

    /// <summary>
    /// Base of the parts' registrars: it adds commands to the host's command registry.
    /// </summary>
    public abstract class CommandRegistrar
    {
        protected CommandRegistrar(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        protected IServiceProvider ServiceProvider { get; private set; }

        public abstract void Register();

        protected void AddUICommand(ConfigurationUICommand command, Type registeredType)
        {
            IUICommandService commands = (IUICommandService)ServiceProvider.GetService(typeof(IUICommandService));
            commands.AddCommand(registeredType, command);
        }

        /// <summary>
        /// Validate and Remove.
        /// </summary>
        protected void AddDefaultCommands(Type nodeType)
        {
            AddValidateCommand(nodeType);
            AddRemoveCommand(nodeType);
        }

        protected void AddSingleChildNodeCommand(string text, string longText, Type childType, Type parentType)
        {
            AddChildCommand(text, longText, childType, parentType, NodeMultiplicity.Single);
        }

        protected void AddMultipleChildNodeCommand(string text, string longText, Type childType, Type parentType)
        {
            AddChildCommand(text, longText, childType, parentType, NodeMultiplicity.Multiple);
        }

        protected void AddValidateCommand(Type nodeType)
        {
            AddUICommand(new ConfigurationUICommand(ServiceProvider, "Validate", "Validate this node.", CommandState.Enabled, NodeMultiplicity.Multiple, new ValidateNodeCommand(ServiceProvider), null, Shortcut.None, InsertionPoint.New, null), nodeType);
        }

        protected void AddRemoveCommand(Type nodeType)
        {
            AddUICommand(new ConfigurationUICommand(ServiceProvider, "Remove", "Remove this node.", CommandState.Enabled, NodeMultiplicity.Multiple, new RemoveNodeCommand(ServiceProvider), null, Shortcut.None, InsertionPoint.New, null), nodeType);
        }

        private void AddChildCommand(string text, string longText, Type childType, Type parentType, NodeMultiplicity multiplicity)
        {
            AddUICommand(new ConfigurationUICommand(ServiceProvider, text, longText, CommandState.Enabled, multiplicity, new AddChildNodeCommand(ServiceProvider, childType), childType, Shortcut.None, InsertionPoint.New, null), parentType);
        }
    }
}
