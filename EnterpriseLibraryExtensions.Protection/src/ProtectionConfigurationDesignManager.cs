/*
 * Connects the protection feature to the Enterprise Library configuration designer. Register
 * captures the extender storage and configuration management services, subscribes to hierarchy
 * saves and registers the commands; it must run before any save, because the save handler uses the
 * captured services. OpenCore turns a loaded ProtectionSettings section into a ProtectionNode, and
 * GetConfigurationSectionInfo turns that node back into settings for saving. After each hierarchy
 * save, the handler encrypts the sections the node marked, using the node's chosen provider.
 */
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

[assembly: ConfigurationDesignManager(typeof(EnterpriseLibraryExtensions.Protection.ProtectionConfigurationDesignManager))]

namespace EnterpriseLibraryExtensions.Protection 
{
	public class ProtectionConfigurationDesignManager : ConfigurationDesignManager
	{
		private IConfigurationManagementService _configurationManagementService;
		private IExtenderStorageService _extenderStorageService;

		public override void Register(IServiceProvider serviceProvider)
		{
			IGlobalEvents events = serviceProvider.GetService(typeof(IGlobalEvents)) as IGlobalEvents;
			_extenderStorageService = serviceProvider.GetService(typeof(IExtenderStorageService)) as IExtenderStorageService;
			_configurationManagementService = serviceProvider.GetService(typeof(IConfigurationManagementService)) as IConfigurationManagementService;
			events.HierarchySaved += new EventHandler<HierarchySavedEventArgs>(extendedEventService_HierarchySaved);
			ProtectionCommandRegistrar.Register(serviceProvider);
		}

		private void extendedEventService_HierarchySaved(object sender, HierarchySavedEventArgs e)
		{
			foreach (ProtectionNode node in e.UIHierarchy.FindNodesByType(typeof(ProtectionNode)))
			{
				bool modified = false;
				Configuration configuration = _configurationManagementService.GetConfiguration(e.UIHierarchy);
				// Save returns the node's stored Protect values as a collection keyed by node
				// path, whose values are section names.
				KeyValueConfigurationCollection protectedSectionByPath = _extenderStorageService.Save<string>(node, ProtectionNode.ProtectProperty, null);
				foreach (string path in protectedSectionByPath.AllKeys)
				{
					string sectionName = protectedSectionByPath[path].Value;
					ConfigurationSection configurationSection = configuration.GetSection(sectionName);
					// Sections not found in the configuration file are skipped.
					if (configurationSection != null)
					{
						// Protects a section if it is plain or encrypted with a provider other
						// than the node's current one, so a provider change re-encrypts on the
						// next save.
						if (!configurationSection.SectionInformation.IsProtected || (configurationSection.SectionInformation.ProtectionProvider.Name != node.ProtectionProvider))
						{
							configurationSection.SectionInformation.ProtectSection(node.ProtectionProvider);
							// ForceSave makes the section be written even when its contents are
							// unchanged.
							configurationSection.SectionInformation.ForceSave = true;
							modified = true;
						}
					}
				}
				if (modified)
				{
					// The file is saved a second time, after the designer's own save, to write the
					// encrypted sections; the cache flush makes the designer reread them.
					configuration.Save(ConfigurationSaveMode.Full);
					_configurationManagementService.FlushConfigurationSourceCache(e.UIHierarchy);
				}
			}
		}

		protected override ConfigurationSectionInfo GetConfigurationSectionInfo(IServiceProvider serviceProvider)
		{
			IConfigurationUIHierarchy uiHierarchy = ServiceHelper.GetCurrentHierarchy(serviceProvider); 
			ProtectionNode node = (ProtectionNode)uiHierarchy.FindNodeByType(typeof(ProtectionNode));
			ProtectionSettings settings = null;
			// Without a protection node, settings stays null.
			if (node != null)
				settings = ProtectionSettingsBuilder.Build(serviceProvider, node);
			return new ConfigurationSectionInfo(node, settings, ProtectionSettings.SectionName);
		}

		protected override void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, System.Configuration.ConfigurationSection section)
		{
			ProtectionSettings settings = section as ProtectionSettings;
			if (settings != null)
				rootNode.AddNode(ProtectionNodeBuilder.Build(serviceProvider, rootNode.Hierarchy, settings));
		}
	}
}
