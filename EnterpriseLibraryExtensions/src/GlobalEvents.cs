/*
 * Forwards node and save events from each hierarchy the host opens into two process-wide events.
 * RegisterService creates one instance and hooks it to the hierarchy service's HierarchyAdded, so
 * only hierarchies added after that point are followed. Each added hierarchy then gets handlers
 * for ChildAdded, ChildRemoved and Saved. Nodes that implement ISitedConfigurationNodeSink are
 * told when they join or leave a hierarchy.
 */
using System;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Listens to every hierarchy the host opens: a node that joins one is told it is sited before
    /// NodeAdded is raised for it, a node that leaves is told it is no longer sited, and a saved
    /// hierarchy raises HierarchySaved.
    /// </summary>
    internal class GlobalEvents : IGlobalEvents
    {
        public event EventHandler<ConfigurationNodeChangedEventArgs> NodeAdded;
        public event EventHandler<HierarchySavedEventArgs> HierarchySaved;

        private void OnHierarchyAdded(object sender, HierarchyAddedEventArgs e)
        {
            // These handlers stay attached for the life of the hierarchy, since no code here
            // removes them.
            e.UIHierarchy.ChildAdded += OnChildAdded;
            e.UIHierarchy.ChildRemoved += OnChildRemoved;
            e.UIHierarchy.Saved += OnSaved;
        }

        private void OnChildAdded(object sender, ConfigurationNodeChangedEventArgs e)
        {
            // Sited runs before any NodeAdded subscriber hears of the node, so subscribers see it
            // already set up.
            ISitedConfigurationNodeSink sink = e.Node as ISitedConfigurationNodeSink;
            if (sink != null)
            {
                sink.Sited();
            }
            if (NodeAdded != null)
            {
                NodeAdded(this, e);
            }
        }

        /// <summary>
        /// Removal raises no public event; only the node itself is told.
        /// </summary>
        private void OnChildRemoved(object sender, ConfigurationNodeChangedEventArgs e)
        {
            ISitedConfigurationNodeSink sink = e.Node as ISitedConfigurationNodeSink;
            if (sink != null)
            {
                sink.UnSited();
            }
        }

        private void OnSaved(object sender, HierarchySavedEventArgs e)
        {
            if (HierarchySaved != null)
            {
                HierarchySaved(this, e);
            }
        }

        public static void RegisterService(IServiceProvider serviceProvider)
        {
            // A second call finds the service already registered and does nothing, so this class
            // never hooks HierarchyAdded twice.
            if (serviceProvider.GetService(typeof(IGlobalEvents)) == null)
            {
                IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer != null)
                {
                    GlobalEvents svc = new GlobalEvents();
                    // This cast is not checked for null, so the hierarchy service must already be
                    // registered when RegisterService is called.
                    IConfigurationUIHierarchyService hierarchies = (IConfigurationUIHierarchyService)serviceProvider.GetService(typeof(IConfigurationUIHierarchyService));
                    hierarchies.HierarchyAdded += svc.OnHierarchyAdded;
                    serviceContainer.AddService(typeof(IGlobalEvents), svc);
                }
            }
        }
    }
}
