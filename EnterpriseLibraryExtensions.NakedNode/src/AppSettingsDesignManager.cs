using System;
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

[assembly: ConfigurationDesignManager(typeof(EnterpriseLibraryExtensions.NakedNode.AppSettingsDesignManager))]

namespace EnterpriseLibraryExtensions.NakedNode
{
    /// <summary>
    /// Presents the appSettings section as an "Application Settings" key/value node and writes it
    /// back on save.
    /// </summary>
    public class AppSettingsDesignManager : NakedNodeDesignManager
    {
        public override void Register(IServiceProvider serviceProvider)
        {
            base.Register(serviceProvider);
            AppSettingsCommandRegistrar commandRegistrar = new AppSettingsCommandRegistrar(serviceProvider);
            commandRegistrar.Register();
        }

        protected override void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, System.Configuration.ConfigurationSection section)
        {
            // A section not present in the configuration file being edited gets no node.
            if (!section.ElementInformation.IsPresent) return;

            base.OpenCore(serviceProvider, rootNode, section);
            if (((AppSettingsSection)section).Settings != null)
            {
                KeyValueCollectionNode collectionNode = new KeyValueCollectionNode((AppSettingsSection)section);
                collectionNode.Name = "Application Settings";
                rootNode.AddNode(collectionNode);
            }
        }

        public override void Save(IServiceProvider serviceProvider)
        {
            // Opens the edited application's configuration file again instead of the design-time
            // configuration, and writes the node contents into its appSettings section.
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = ServiceHelper.GetApplicationConfigurationFile(serviceProvider);
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            AppSettingsSection sourceSection = configuration.GetSection("appSettings") as AppSettingsSection;
            ConfigurationNode rootNode = ServiceHelper.GetCurrentRootNode(serviceProvider);
            KeyValueCollectionNode collectionNode = rootNode.Hierarchy.FindNodeByType(typeof(KeyValueCollectionNode)) as KeyValueCollectionNode;

            if (sourceSection != null && collectionNode != null)
            {
                // Keeps the section's external file attribute the same as the node's, so settings
                // are written to the same file.
                sourceSection.File = collectionNode.TheObject.File;
                collectionNode.CopyTo(sourceSection);
            }
            else if (collectionNode == null)
            {
                // Removing the section from this file reverts it to the parent; Mono does not
                // implement SectionInformation.RevertToParent.
                configuration.Sections.Remove("appSettings");
            }

            // Minimal save mode writes only the values that differ from inherited configuration.
            // Mono writes a collection's <clear/> only in Full mode, so a section that emits one
            // is saved in full (only this section is loaded, so no other is rewritten).
            configuration.Save(collectionNode != null && sourceSection.Settings.EmitClear ? ConfigurationSaveMode.Full : ConfigurationSaveMode.Minimal);
        }

        protected override ConfigurationSectionInfo GetConfigurationSectionInfo(IServiceProvider serviceProvider)
        {            
            return new ConfigurationSectionInfo(null, null, "appSettings");
        }

        class AppSettingsCommandRegistrar : NakedNodeCommandRegistrar
        {
            public AppSettingsCommandRegistrar(IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
            }

            public override void Register()
            {
                base.Register();
                AddNakedNodeCommand("Application Settings", typeof(AppSettingsSection), typeof(ConfigurationApplicationNode), NodeMultiplicity.Single);
            }
        }
    }
}
