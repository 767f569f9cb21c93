/*
 * Designer node that adds a true/false Protect property to other configuration nodes and chooses
 * the protected configuration provider used to encrypt their sections. As an extender provider, it
 * offers Protect only on the currently selected node of its own hierarchy whose type is listed in
 * a fixed type-name table or carries ProtectableAttribute. Setting Protect stores the matching
 * section name in the extender storage service, clearing it stores null, and GetProtect reads that
 * value back. Its services are fetched in Sited, so Protect cannot be read or set before the node
 * is sited.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using EnterpriseLibraryExtensions.Protection.Properties;

namespace EnterpriseLibraryExtensions.Protection 
{
	[ImageAttribute(typeof(ProtectionNode))]
	[NodeInformationAttribute(typeof(ProtectionNode), "ProtectionNodeInfoHtml", "ProtectionNodeInfoTitle", typeof(Resources))]
	[SelectedImageAttribute(typeof(ProtectionNode))]
	[ProvideProperty(ProtectionNode.ProtectProperty, typeof(ConfigurationNode))]
	public class ProtectionNode : ConfigurationNode, IExtenderProvider, ISitedConfigurationNodeSink
	{
		/// <summary>
		/// Name of the extended property; the builders and the design manager use it to store and
		/// read per-node values.
		/// </summary>
		public const string ProtectProperty = "Protect";

		private IExtenderStorageService _extenderStorageService;
		private ICurrentSelectionService _currentSelectionService;
		private string _protectionProvider;

		/// <summary>
		/// Turns the provider property into a drop-down of the providers registered in
		/// ProtectedConfiguration; because the list is exclusive, free text is not accepted.
		/// </summary>
		private class ProtectionProviderConverter : StringConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				List<string> list = new List<string>();
				foreach (System.Configuration.ProtectedConfigurationProvider pcp in ProtectedConfiguration.Providers)
				{
					list.Add(pcp.Name);
				}
				return new StandardValuesCollection(list);
			}
		}

		public ProtectionNode() : this(new ProtectionSettings()) { }
		public ProtectionNode(ProtectionSettings settings)
		{
			this.Name = settings.Name;
			// An empty or missing provider falls back to the default protected configuration
			// provider.
			_protectionProvider = String.IsNullOrEmpty(settings.ProtectionProvider) ? ProtectedConfiguration.DefaultProvider : settings.ProtectionProvider;
		}

		[SRCategoryAttribute("General", typeof(Resources))]
		[SRDescriptionAttribute("ProtectionProvider", typeof(Resources))]
		[TypeConverter(typeof(ProtectionProviderConverter))]
		public string ProtectionProvider
		{
			get { return _protectionProvider; }
			set { _protectionProvider = value; }
		}

		/// <summary>
		/// Maps the full type names of known designer nodes to the configuration section each one
		/// edits, matched on the node's full type name.
		/// </summary>
		private static Dictionary<string, string> ConfigurationSectionNameByNodeTypeName = new Dictionary<string, string>();

		static ProtectionNode()
		{
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Caching.Configuration.Design.CacheManagerSettingsNode", "cachingConfiguration");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Configuration.Design.ConfigurationSourceSectionNode", "enterpriseLibrary.ConfigurationSource");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Configuration.Design.InstrumentationNode", "instrumentationConfiguration");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Security.Cryptography.Configuration.Design.CryptographySettingsNode", "securityCryptographyConfiguration");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Data.Configuration.Design.DatabaseSectionNode", "connectionStrings");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration.Design.ExceptionHandlingSettingsNode", "exceptionHandling");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Logging.Configuration.Design.LoggingSettingsNode", "loggingConfiguration");
			ConfigurationSectionNameByNodeTypeName.Add("Microsoft.Practices.EnterpriseLibrary.Security.Configuration.Design.SecuritySettingsNode", "securityConfiguration");
			ConfigurationSectionNameByNodeTypeName.Add("EnterpriseLibraryExtensions.ConfigurationConstsWriter.ConfigurationConstsWriterNode", "enterpriseLibraryExtensions.ConfigurationConstsWriter");
			ConfigurationSectionNameByNodeTypeName.Add("EnterpriseLibraryExtensions.EnvironmentalOverrides.EnvironmentalOverridesNode", "enterpriseLibraryExtensions.EnvironmentalOverrides");
		}

		[SRCategoryAttribute("Protection", typeof(Resources))]
		[SRDescriptionAttribute(ProtectionNode.ProtectProperty, typeof(Resources))]
		[DefaultValue(false)]
		public bool GetProtect(ConfigurationNode configNode)
		{
			// A node counts as protected when any section name is stored for it.
			return _extenderStorageService.GetExtendedPropertyValue<string>(this, ProtectionNode.ProtectProperty, configNode) != null;
		}

		public void SetProtect(ConfigurationNode configNode, bool protect)
		{
			string nodeTypeName = configNode.GetType().FullName;
			string sectionName = null;
			// The table is checked first, so a listed type uses its table entry even if it also
			// carries ProtectableAttribute.
			if (ProtectionNode.ConfigurationSectionNameByNodeTypeName.ContainsKey(nodeTypeName))
			{
				sectionName = ProtectionNode.ConfigurationSectionNameByNodeTypeName[nodeTypeName];
			}
			else if (configNode.GetType().IsDefined(typeof(ProtectableAttribute), false))
			{
				ProtectableAttribute attribute = configNode.GetType().GetCustomAttributes(typeof(ProtectableAttribute), false)[0] as ProtectableAttribute;
				sectionName = attribute.SectionName;
			}

			// A node with no known section is ignored, leaving any stored value untouched.
			if (sectionName == null)
			{
				return;
			}
			// For example, protecting a LoggingSettingsNode stores "loggingConfiguration", and
			// unprotecting it stores null.
			_extenderStorageService.SetExtendedPropertyValue<string>(this, ProtectionNode.ProtectProperty, configNode, protect ? sectionName : null);
		}

		public bool CanExtend(object extendee)
		{
			// Requiring the currently selected node shows Protect only for the node being edited
			// in the property grid.
			return (extendee is ConfigurationNode) &&
				(((ConfigurationNode)extendee).Hierarchy == this.Hierarchy) &&
				(_currentSelectionService.CurrentlySelectedNode == extendee) &&
				(extendee.GetType().IsDefined(typeof(ProtectableAttribute), false) || ConfigurationSectionNameByNodeTypeName.ContainsKey(extendee.GetType().FullName)); 
		}

		public void Sited()
		{
			_extenderStorageService = (IExtenderStorageService)this.Site.GetService(typeof(IExtenderStorageService));
			_currentSelectionService = (ICurrentSelectionService)this.Site.GetService(typeof(ICurrentSelectionService));
		}

		/// <summary>
		/// There is nothing to release, and the service references stay set.
		/// </summary>
		public void UnSited()
		{
		}
	}
}
