/*
 * Wraps an add-child command as a designer UI command with no shortcut key and the new insertion
 * point, and keeps the child node type so callers can read it back through ChildType.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class AddNakedNodeConfigurationUICommand : ConfigurationUICommand
    {
        /// <summary>
        /// The same type handed to the base constructor, held here so ChildType can return it.
        /// </summary>
        Type _childNodeType;

        public AddNakedNodeConfigurationUICommand(IServiceProvider serviceProvider, string name, string longName, CommandState state, NodeMultiplicity multiplicity, AddChildNodeCommand command, Type childNodeType)
            : base(serviceProvider, name, longName, state, multiplicity, command, childNodeType, System.Windows.Forms.Shortcut.None, InsertionPoint.New, null)
        {
            _childNodeType = childNodeType;
        }

        public Type ChildType
        {
            get
            {
                return _childNodeType;
            }
        }
    }
}
