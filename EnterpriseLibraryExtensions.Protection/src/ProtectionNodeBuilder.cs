/*
 * Builds a ProtectionNode from loaded ProtectionSettings and restores each node's Protect value
 * from the saved path-to-section map. It does the reverse of ProtectionSettingsBuilder.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.Protection 
{
	internal class ProtectionNodeBuilder : NodeBuilder
	{
		private IExtenderStorageService _extendedStorageService;
		private IConfigurationUIHierarchy _uiHierarchy;

		public ProtectionNodeBuilder(IServiceProvider serviceProvider, IConfigurationUIHierarchy uiHierarchy)
			: base(serviceProvider)
		{
			_uiHierarchy = uiHierarchy;
			_extendedStorageService = (IExtenderStorageService)serviceProvider.GetService(typeof(IExtenderStorageService));
		}

		public ProtectionNode Build(ProtectionSettings settings)
		{
			ProtectionNode node = new ProtectionNode(settings);
			// Load uses the hierarchy to resolve the saved node paths back to nodes and restores
			// their section names as Protect values.
			_extendedStorageService.Load<string>(node, ProtectionNode.ProtectProperty, _uiHierarchy, settings.ProtectedSectionByPath, null);
			return node;
		}

		/// <summary>
		/// Static shortcut used by the design manager's OpenCore.
		/// </summary>
		public static ProtectionNode Build(IServiceProvider serviceProvider, IConfigurationUIHierarchy uiHierarchy, ProtectionSettings settings)
		{
			return new ProtectionNodeBuilder(serviceProvider, uiHierarchy).Build(settings);
		}
	}
}
