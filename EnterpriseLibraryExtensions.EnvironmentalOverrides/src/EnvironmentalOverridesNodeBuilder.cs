/*
 * Rebuilds the environmental overrides tree for the designer from saved settings. It creates one
 * EnvironmentNode for each override entry and adds each one under a new
 * EnvironmentalOverridesNode. For each node, the extender storage service loads the stored
 * per-path override strings into the node's overrides property. Each string is decoded with
 * EnvironmentalOverrideConverter.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using EnterpriseLibraryExtensions;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    internal class EnvironmentalOverridesNodeBuilder
    {
        private IConfigurationUIHierarchy _hierarchy;
        private IExtenderStorageService _extenderStorageService;

        public EnvironmentalOverridesNodeBuilder(IServiceProvider serviceProvider)
        {
            // Both services are fetched from the provider at construction. If no extender storage
            // service is registered, this field is null and Build fails at its first Load call.
            _extenderStorageService = (IExtenderStorageService)serviceProvider.GetService(typeof(IExtenderStorageService));
            _hierarchy = ServiceHelper.GetCurrentHierarchy(serviceProvider);
        }

        public EnvironmentalOverridesNode Build(EnvironmentalOverridesSettings settings)
        {
            EnvironmentalOverridesNode eoNode = new EnvironmentalOverridesNode();

            foreach (EnvironmentalOverrideSettings eoSettings in settings.Overrides)
            {
                EnvironmentNode node = new EnvironmentNode(eoSettings.Name, eoSettings.Path);

                _extenderStorageService.Load<EnvironmentalOverride>(node,
                    EnvironmentNode.OverridesPropertyName,
                    _hierarchy,
                    eoSettings.OverridesByPath,
                    delegate(string s)
                    {
                        return (EnvironmentalOverride)new EnvironmentalOverrideConverter().ConvertFrom(s);
                    }
                );

                eoNode.AddNode(node);
            }
            return eoNode;
        }


        /// <summary>
        /// Shortcut that creates a one-off builder for a single Build call.
        /// </summary>
        internal static EnvironmentalOverridesNode Build(IServiceProvider serviceProvider, EnvironmentalOverridesSettings settings)
        {
            return new EnvironmentalOverridesNodeBuilder(serviceProvider).Build(settings);
        }
    }
}
