/*
 * Hooks environment overrides into the configuration designer's register, open and save steps.
 * After the normal save, Save visits every EnvironmentNode in turn. For each one it writes that
 * environment's overridden values into the tree, points the root at a copy path under the
 * environment's ConfigPath, and saves through the standard save command. A finally block then
 * restores every value and the original path. The recursiveSave flag stops that nested save from
 * running the loop again. The open and section-info hooks turn the stored settings section into a
 * node, and back into a section.
 */
using System;
using System.Configuration;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

[assembly: ConfigurationDesignManager(typeof(EnterpriseLibraryExtensions.EnvironmentalOverrides.EnvironmentalOverridesManager))]

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    public class EnvironmentalOverridesManager : ConfigurationDesignManager
    {
        /// <summary>
        /// Set while an environment copy is being saved, so a call to Save made during that time
        /// returns at once.
        /// </summary>
        private bool recursiveSave;
        /// <summary>
        /// Set in Register; Save depends on Register having run first.
        /// </summary>
        private IExtenderStorageService extenderStorageService;

        public override void Register(IServiceProvider serviceProvider)
        {
            extenderStorageService = serviceProvider.GetService(typeof(IExtenderStorageService)) as IExtenderStorageService;
            EnvironmentalOverridesCommandRegistrar.Register(serviceProvider);
        }

        public override void Save(IServiceProvider serviceProvider)
        {
            if(recursiveSave)
                return;
            var uiService = ServiceHelper.GetUIService(serviceProvider);
            // The main file is saved first, while the tree still holds its own values and before
            // any override is applied.
            base.Save(serviceProvider);
            try
            {
                uiService.BeginUpdate();
                var hierarchy = ServiceHelper.GetCurrentHierarchy(serviceProvider);
                foreach(EnvironmentNode node in hierarchy.FindNodesByType(typeof(EnvironmentNode)))
                {
                    var rootNode = hierarchy.RootNode;
                    
                    var originalConfigFilePath = rootNode.ConfigurationFile;
                    var configDirectory = Path.GetDirectoryName(originalConfigFilePath);
                    var configFileName = Path.GetFileName(originalConfigFilePath);
                    // For example, a file at C:\app\web.config with ConfigPath "Test" gives
                    // C:\app\Test\web.config. An absolute ConfigPath replaces the directory
                    // entirely, as Path.Combine does.
                    var destinationConfigDirectory = Path.Combine(configDirectory, node.ConfigPath);
                    var destinationConfigPath = Path.Combine(destinationConfigDirectory, configFileName);
                    EnsureDirectoryExists(destinationConfigPath);

                    // Maps each extended node to its stored override; nodes whose override was
                    // cleared to null by SetOverrides are not written into the tree.
                    var overrides = extenderStorageService.GetAllExtendedPropertyValues<EnvironmentalOverride>(node, EnvironmentNode.OverridesPropertyName);
                    try
                    {
                        recursiveSave = true;
                        foreach (var key in overrides.Keys)
                        {
                            // Binds each override to its node first, because stored instances may
                            // have no node, and SetOverriddenValueWithBackup writes into that
                            // node.
                            overrides[key].SetObjectToCopy(key);
                            overrides[key].SetOverriddenValueWithBackup();
                        }

                        rootNode.ConfigurationFile = destinationConfigPath;
                        new SaveConfigurationApplicationNodeCommand(rootNode.Site, false).Execute(rootNode);    
                    }
                    finally
                    {
                        foreach (var key in overrides.Keys)
                        {
                            overrides[key].SetBackupBack();
                        }
                        rootNode.ConfigurationFile = originalConfigFilePath;
                        recursiveSave = false;
                    }
                    
                }
            }
            finally
            {
                uiService.EndUpdate();
            }
        }

        protected override ConfigurationSectionInfo GetConfigurationSectionInfo(IServiceProvider serviceProvider)
        {
            // If there is no root or no overrides node, both the node and the settings passed on
            // are null.
            var rootNode = ServiceHelper.GetCurrentRootNode(serviceProvider);
            EnvironmentalOverridesNode environmentalOverridesNode = null;
            if (rootNode != null)
                environmentalOverridesNode = rootNode.Hierarchy.FindNodeByType(rootNode, typeof (EnvironmentalOverridesNode)) as EnvironmentalOverridesNode;

            EnvironmentalOverridesSettings environmentalOverridesSettings = null;
            if(environmentalOverridesNode != null)
                environmentalOverridesSettings = EnvironmentalOverridesSettingsBuilder.Build(serviceProvider, environmentalOverridesNode);

            return new ConfigurationSectionInfo(environmentalOverridesNode, environmentalOverridesSettings,
                                                EnvironmentalOverridesSettings.SectionName);
        }

        protected override void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, ConfigurationSection section)
        {
            // Rebuilds the overrides node only when the loaded configuration contains the section.
            if (section != null)
                rootNode.AddNode(EnvironmentalOverridesNodeBuilder.Build(serviceProvider, section as EnvironmentalOverridesSettings));
        }


        /// <summary>
        /// Takes the directory of the path it is given and creates any missing ancestors first. For
        /// example, C:\app\Test\web.config checks C:\app\Test; if that is missing, it recurses on
        /// C:\app\Test, which checks C:\app, and then creates the folders from the outside in.
        /// </summary>
        private static void EnsureDirectoryExists(string filepath)
        {
            var directory = Path.GetDirectoryName(filepath);
            if(!Directory.Exists(directory))
            {
                EnsureDirectoryExists(directory);
                Directory.CreateDirectory(directory);
            }
        }
    }
}
