/*
 * Gathers designer verbs from the registered IConfigDesignerVerb objects and serves them to the
 * host as its menu command service. RegisterService adds one instance under both
 * IConfigDesignerVerbCollection and IMenuCommandService, and does so only when no verb collection
 * is registered yet. Verbs added through any instance go into one static list shared by the whole
 * process. Each read of Verbs builds a fresh collection for the node the selection service reports
 * at that moment, so the menu follows the selection. The rest of IMenuCommandService either throws
 * NotSupportedException or answers with nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Keeps the exported verbs, which DesignerVerbLoader creates once per process, and stands as
    /// the host's menu command service: its Verbs are those that all kept verbs yield for the
    /// currently selected node.
    /// </summary>
    internal class ConfigDesignerVerbCollection : IConfigDesignerVerbCollection, IMenuCommandService
    {
        /// <summary>
        /// This list is static, so every instance sees the same verbs. It is also the lock for Add,
        /// Remove and the loop in Verbs, so a verb added from another thread cannot change the list
        /// while it is being enumerated.
        /// </summary>
        private static readonly List<IConfigDesignerVerb> _verbs = new List<IConfigDesignerVerb>();
        private readonly ICurrentSelectionService _currentSelectionService;

        public ConfigDesignerVerbCollection(ICurrentSelectionService currentSelectionService)
        {
            _currentSelectionService = currentSelectionService;
        }

        public void Add(IConfigDesignerVerb verb)
        {
            lock (_verbs)
            {
                _verbs.Add(verb);
            }
        }

        public void Remove(IConfigDesignerVerb verb)
        {
            lock (_verbs)
            {
                _verbs.Remove(verb);
            }
        }

        public DesignerVerbCollection Verbs
        {
            get
            {
                DesignerVerbCollection verbs = new DesignerVerbCollection();
                // When no node is selected, Verbs returns an empty collection, not null.
                ConfigurationNode node = _currentSelectionService.CurrentlySelectedNode;
                if (node != null)
                {
                    lock (_verbs)
                    {
                        foreach (IConfigDesignerVerb verb in _verbs)
                        {
                            // Each verb may yield any number of DesignerVerb entries for the node.
                            // They are appended in the order the verbs were added, and a verb
                            // added twice contributes its entries twice.
                            verbs.AddRange(verb.VerbsForConfigurationNode(node).ToArray());
                        }
                    }
                }
                return verbs;
            }
        }

        public void AddCommand(MenuCommand command)
        {
            throw new NotSupportedException();
        }

        public void AddVerb(DesignerVerb verb)
        {
            throw new NotSupportedException();
        }

        public MenuCommand FindCommand(CommandID commandID)
        {
            return null;
        }

        public bool GlobalInvoke(CommandID commandID)
        {
            return false;
        }

        public void RemoveCommand(MenuCommand command)
        {
            throw new NotSupportedException();
        }

        public void RemoveVerb(DesignerVerb verb)
        {
            throw new NotSupportedException();
        }

        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The selection service is fetched here and handed to the constructor, so
        /// CurrentSelectionService must be registered before this runs; otherwise reading Verbs
        /// dereferences a null service. A provider without an IServiceContainer leaves nothing
        /// registered.
        /// </summary>
        public static void RegisterService(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IConfigDesignerVerbCollection)) == null)
            {
                IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer != null)
                {
                    ConfigDesignerVerbCollection svc = new ConfigDesignerVerbCollection((ICurrentSelectionService)serviceProvider.GetService(typeof(ICurrentSelectionService)));
                    serviceContainer.AddService(typeof(IConfigDesignerVerbCollection), svc);
                    serviceContainer.AddService(typeof(IMenuCommandService), svc);
                }
            }
        }
    }
}
