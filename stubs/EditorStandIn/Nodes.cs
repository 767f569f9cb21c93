// Stand-in for the configuration editor's design-time API (not the editor itself): the node tree.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    /// <summary>
    /// A node of the edited tree. It is a component, so the framework's TypeDescriptor finds the
    /// extender properties of its hierarchy through its site.
    /// </summary>
    public class ConfigurationNode : IComponent
    {
        private string name;
        private ConfigurationNode parent;
        private readonly ConfigurationNodeCollection nodes = new ConfigurationNodeCollection();

        public ConfigurationNode()
        {
        }

        public ConfigurationNode(string name)
        {
            this.name = name;
        }

        public virtual string Name
        {
            get { return name; }
            set { Rename(value); }
        }

        public void Rename(string newName)
        {
            name = newName;
        }

        [Browsable(false)]
        public ConfigurationNode Parent
        {
            get { return parent; }
        }

        [Browsable(false)]
        public ConfigurationNodeCollection Nodes
        {
            get { return nodes; }
        }

        [Browsable(false)]
        public IConfigurationUIHierarchy Hierarchy { get; internal set; }

        /// <summary>
        /// The root's path is "/" and its name; each child adds "/" and its own name.
        /// </summary>
        [Browsable(false)]
        public string Path
        {
            get { return (parent == null ? string.Empty : parent.Path) + "/" + Name; }
        }

        [Browsable(false)]
        public ISite Site { get; set; }

        /// <summary>
        /// A node added under a node of a hierarchy is sited with its subtree at once.
        /// </summary>
        public void AddNode(ConfigurationNode node)
        {
            node.parent = this;
            nodes.Add(node);
            ConfigurationUIHierarchy hierarchy = Hierarchy as ConfigurationUIHierarchy;
            if (hierarchy != null)
            {
                hierarchy.Attach(node);
            }
        }

        /// <summary>
        /// Takes the node and its subtree out of its parent and hierarchy.
        /// </summary>
        public void Remove()
        {
            ConfigurationUIHierarchy hierarchy = Hierarchy as ConfigurationUIHierarchy;
            parent.nodes.Remove(this);
            parent = null;
            if (hierarchy != null)
            {
                hierarchy.Detach(this);
            }
        }

        public virtual void Validate(IList<ValidationError> errors)
        {
        }

        public event EventHandler Disposed;

        public void Dispose()
        {
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The root node: the application whose configuration file is edited.
    /// </summary>
    public class ConfigurationApplicationNode : ConfigurationNode
    {
        public ConfigurationApplicationNode(string name)
            : base(name)
        {
        }

        public string ConfigurationFile { get; set; }
    }

    public class ConfigurationNodeCollection : IEnumerable<ConfigurationNode>
    {
        private readonly List<ConfigurationNode> nodes = new List<ConfigurationNode>();

        /// <summary>
        /// The first child of that name, or null.
        /// </summary>
        public ConfigurationNode this[string name]
        {
            get { return nodes.Find(node => node.Name == name); }
        }

        public bool Contains(ConfigurationNode node)
        {
            return nodes.Contains(node);
        }

        internal void Add(ConfigurationNode node)
        {
            nodes.Add(node);
        }

        internal void Remove(ConfigurationNode node)
        {
            nodes.Remove(node);
        }

        public IEnumerator<ConfigurationNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A node's site: it serves the host's services and the extender providers of the node's
    /// hierarchy, and is named as the node is.
    /// </summary>
    internal class NodeSite : ISite, IExtenderListService
    {
        private readonly ConfigurationNode node;
        private readonly IServiceProvider services;

        public NodeSite(ConfigurationNode node, IServiceProvider services)
        {
            this.node = node;
            this.services = services;
        }

        public IComponent Component
        {
            get { return node; }
        }

        public IContainer Container
        {
            get { return null; }
        }

        public bool DesignMode
        {
            get { return true; }
        }

        public string Name
        {
            get { return node.Name; }
            set { node.Name = value; }
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IExtenderListService))
            {
                return this;
            }
            return services.GetService(serviceType);
        }

        public IExtenderProvider[] GetExtenderProviders()
        {
            List<IExtenderProvider> providers = new List<IExtenderProvider>();
            foreach (ConfigurationNode candidate in node.Hierarchy.FindNodesByType(typeof(IExtenderProvider)))
            {
                providers.Add((IExtenderProvider)candidate);
            }
            return providers.ToArray();
        }
    }

    public class ConfigurationNodeChangedEventArgs : EventArgs
    {
        public ConfigurationNodeChangedEventArgs(ConfigurationNode node)
        {
            Node = node;
        }

        public ConfigurationNode Node { get; private set; }
    }
}
