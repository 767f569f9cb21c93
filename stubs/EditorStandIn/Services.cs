// Stand-in for the configuration editor's design-time API (not the editor itself): the host's
// services as the parts reach them.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    public interface IUIService
    {
        void BeginUpdate();
        void EndUpdate();
        void SetUIDirty(IConfigurationUIHierarchy hierarchy);
        void ActivateNode(ConfigurationNode node);
        void RefreshPropertyGrid();
    }

    public interface INodeNameCreationService
    {
        string GetUniqueName(string name, ConfigurationNode node, ConfigurationNode parent);
    }

    /// <summary>
    /// The name itself when no other child of the parent has it, else the name and the first
    /// free number.
    /// </summary>
    internal class NodeNameCreationService : INodeNameCreationService
    {
        public string GetUniqueName(string name, ConfigurationNode node, ConfigurationNode parent)
        {
            string unique = name;
            for (int number = 1; IsTaken(unique, node, parent); number++)
            {
                unique = string.Format("{0} {1}", name, number);
            }
            return unique;
        }

        private static bool IsTaken(string name, ConfigurationNode node, ConfigurationNode parent)
        {
            ConfigurationNode existing = parent == null ? null : parent.Nodes[name];
            return existing != null && existing != node;
        }
    }

    public static class ServiceHelper
    {
        public static IUIService GetUIService(IServiceProvider serviceProvider)
        {
            return (IUIService)serviceProvider.GetService(typeof(IUIService));
        }

        public static IConfigurationUIHierarchy GetCurrentHierarchy(IServiceProvider serviceProvider)
        {
            IConfigurationUIHierarchyService hierarchies = (IConfigurationUIHierarchyService)serviceProvider.GetService(typeof(IConfigurationUIHierarchyService));
            return hierarchies.SelectedHierarchy;
        }

        public static ConfigurationApplicationNode GetCurrentRootNode(IServiceProvider serviceProvider)
        {
            IConfigurationUIHierarchy hierarchy = GetCurrentHierarchy(serviceProvider);
            return hierarchy == null ? null : hierarchy.RootNode;
        }

        /// <summary>
        /// The file of the current root node.
        /// </summary>
        public static string GetApplicationConfigurationFile(IServiceProvider serviceProvider)
        {
            return GetCurrentRootNode(serviceProvider).ConfigurationFile;
        }
    }
}
