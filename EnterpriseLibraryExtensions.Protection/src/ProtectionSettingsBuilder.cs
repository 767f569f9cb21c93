/*
 * Converts a ProtectionNode back into ProtectionSettings for saving. It copies the name and
 * provider and collects each node's Protect value through the extender storage service as a
 * path-keyed map.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.Protection 
{
	internal class ProtectionSettingsBuilder
	{
		private IExtenderStorageService _extendedStorageService;

		public ProtectionSettingsBuilder(IServiceProvider serviceProvider)
		{
			_extendedStorageService = (IExtenderStorageService)serviceProvider.GetService(typeof(IExtenderStorageService));
		}

		public ProtectionSettings Build(ProtectionNode node)
		{
			ProtectionSettings settings = new ProtectionSettings();
			settings.ProtectionProvider = node.ProtectionProvider;
			settings.Name = node.Name;
			settings.ProtectedSectionByPath = _extendedStorageService.Save<string>(node, ProtectionNode.ProtectProperty, null);
			return settings;
		}

		/// <summary>
		/// Static shortcut used by the design manager's GetConfigurationSectionInfo.
		/// </summary>
		public static ProtectionSettings Build(IServiceProvider serviceProvider, ProtectionNode node)
		{
			return new ProtectionSettingsBuilder(serviceProvider).Build(node);
		}
	}
}
