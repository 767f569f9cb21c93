// Stand-in for the configuration editor's design-time API (not the editor itself): the hierarchy
// of one opened file and the service that knows the open hierarchies.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    public interface IConfigurationUIHierarchy
    {
        ConfigurationApplicationNode RootNode { get; }
        ConfigurationNode FindNodeByPath(string path);
        IList<ConfigurationNode> FindNodesByType(Type type);
        ConfigurationNode FindNodeByType(Type type);
        ConfigurationNode FindNodeByType(ConfigurationNode parent, Type type);

        /// <summary>
        /// Runs every design manager's Save, then raises Saved.
        /// </summary>
        void Save();

        /// <summary>
        /// Raised for each node of a subtree added to the hierarchy, once the subtree is sited.
        /// </summary>
        event EventHandler<ConfigurationNodeChangedEventArgs> ChildAdded;
        event EventHandler<ConfigurationNodeChangedEventArgs> ChildRemoved;
        event EventHandler<HierarchySavedEventArgs> Saved;
    }

    public class ConfigurationUIHierarchy : IConfigurationUIHierarchy
    {
        private readonly IServiceProvider services;
        private readonly IList<ConfigurationDesignManager> managers;

        public ConfigurationUIHierarchy(ConfigurationApplicationNode rootNode, IServiceProvider services, IList<ConfigurationDesignManager> managers)
        {
            this.services = services;
            this.managers = managers;
            RootNode = rootNode;
            rootNode.Hierarchy = this;
            rootNode.Site = new NodeSite(rootNode, services);
        }

        public ConfigurationApplicationNode RootNode { get; private set; }

        public event EventHandler<ConfigurationNodeChangedEventArgs> ChildAdded;
        public event EventHandler<ConfigurationNodeChangedEventArgs> ChildRemoved;
        public event EventHandler<HierarchySavedEventArgs> Saved;

        /// <summary>
        /// Every design manager opens its part of the file into the tree.
        /// </summary>
        public void Open()
        {
            foreach (ConfigurationDesignManager manager in managers)
            {
                manager.Open(services);
            }
        }

        public void Save()
        {
            foreach (ConfigurationDesignManager manager in managers)
            {
                manager.Save(services);
            }
            if (Saved != null)
            {
                Saved(this, new HierarchySavedEventArgs(this));
            }
        }

        public ConfigurationNode FindNodeByPath(string path)
        {
            return FindAll(RootNode).Find(node => node.Path == path);
        }

        public IList<ConfigurationNode> FindNodesByType(Type type)
        {
            return FindAll(RootNode).FindAll(type.IsInstanceOfType);
        }

        public ConfigurationNode FindNodeByType(Type type)
        {
            return FindNodeByType(RootNode, type);
        }

        /// <summary>
        /// The first node of that type below the parent, depth first.
        /// </summary>
        public ConfigurationNode FindNodeByType(ConfigurationNode parent, Type type)
        {
            List<ConfigurationNode> below = FindAll(parent);
            below.Remove(parent);
            return below.Find(type.IsInstanceOfType);
        }

        /// <summary>
        /// Sites the subtree first, then tells of each of its nodes, parents before children. A
        /// listener that adds nodes while it is told sites and tells of those itself.
        /// </summary>
        internal void Attach(ConfigurationNode node)
        {
            List<ConfigurationNode> subtree = FindAll(node);
            foreach (ConfigurationNode added in subtree)
            {
                added.Hierarchy = this;
                added.Site = new NodeSite(added, services);
            }
            foreach (ConfigurationNode added in subtree)
            {
                if (ChildAdded != null)
                {
                    ChildAdded(this, new ConfigurationNodeChangedEventArgs(added));
                }
            }
        }

        internal void Detach(ConfigurationNode node)
        {
            foreach (ConfigurationNode removed in FindAll(node))
            {
                if (ChildRemoved != null)
                {
                    ChildRemoved(this, new ConfigurationNodeChangedEventArgs(removed));
                }
                removed.Site = null;
                removed.Hierarchy = null;
            }
        }

        private static List<ConfigurationNode> FindAll(ConfigurationNode node)
        {
            List<ConfigurationNode> all = new List<ConfigurationNode>();
            all.Add(node);
            foreach (ConfigurationNode child in node.Nodes)
            {
                all.AddRange(FindAll(child));
            }
            return all;
        }
    }

    public class HierarchySavedEventArgs : EventArgs
    {
        public HierarchySavedEventArgs(IConfigurationUIHierarchy uiHierarchy)
        {
            UIHierarchy = uiHierarchy;
        }

        public IConfigurationUIHierarchy UIHierarchy { get; private set; }
    }

    public class HierarchyAddedEventArgs : EventArgs
    {
        public HierarchyAddedEventArgs(IConfigurationUIHierarchy uiHierarchy)
        {
            UIHierarchy = uiHierarchy;
        }

        public IConfigurationUIHierarchy UIHierarchy { get; private set; }
    }

    /// <summary>
    /// Knows the hierarchy being edited and tells when one is opened.
    /// </summary>
    public interface IConfigurationUIHierarchyService
    {
        IConfigurationUIHierarchy SelectedHierarchy { get; }
        event EventHandler<HierarchyAddedEventArgs> HierarchyAdded;
    }

    internal class ConfigurationUIHierarchyService : IConfigurationUIHierarchyService
    {
        public IConfigurationUIHierarchy SelectedHierarchy { get; private set; }

        public event EventHandler<HierarchyAddedEventArgs> HierarchyAdded;

        public void AddHierarchy(IConfigurationUIHierarchy hierarchy)
        {
            SelectedHierarchy = hierarchy;
            if (HierarchyAdded != null)
            {
                HierarchyAdded(this, new HierarchyAddedEventArgs(hierarchy));
            }
        }
    }
}
