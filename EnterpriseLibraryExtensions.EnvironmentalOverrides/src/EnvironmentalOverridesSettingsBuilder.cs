/*
 * Turns the designer's environment nodes into an EnvironmentalOverridesSettings section for
 * saving. Build takes the extender storage service from the provider once. For each
 * EnvironmentNode it copies the name and ConfigPath, then asks the storage to turn that
 * environment's Overrides values into strings with EnvironmentalOverrideConverter.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    internal class EnvironmentalOverridesSettingsBuilder
    {
        private readonly IExtenderStorageService _extenderStorageService;

        public EnvironmentalOverridesSettingsBuilder(IServiceProvider serviceProvider)
        {
            _extenderStorageService = (IExtenderStorageService)serviceProvider.GetService(typeof(IExtenderStorageService));
        }

        public EnvironmentalOverridesSettings Build(EnvironmentalOverridesNode node)
        {
            var settings = new EnvironmentalOverridesSettings();
            settings.Name = node.Name;
            // Searches the whole hierarchy for environment nodes, not only the children of this
            // node.
            foreach (EnvironmentNode environment in node.Hierarchy.FindNodesByType(typeof(EnvironmentNode)))
            {
                var environmentSetting = new EnvironmentalOverrideSettings();
                environmentSetting.Name = environment.Name;
                environmentSetting.Path = environment.ConfigPath;
                environmentSetting.OverridesByPath = _extenderStorageService.Save<EnvironmentalOverride>(environment,
                                                                                  EnvironmentNode.OverridesPropertyName,
                                                                                  v => (string)new EnvironmentalOverrideConverter().ConvertTo(v, typeof(string)));
                settings.Overrides.Add(environmentSetting);
            }
            return settings;
        }

        /// <summary>
        /// Entry point used by the manager's GetConfigurationSectionInfo.
        /// </summary>
        internal static EnvironmentalOverridesSettings Build(IServiceProvider serviceProvider, EnvironmentalOverridesNode node)
        {
            return new EnvironmentalOverridesSettingsBuilder(serviceProvider).Build(node);
        }
    }
}
