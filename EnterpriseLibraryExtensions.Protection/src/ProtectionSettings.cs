/*
 * Configuration section stored under enterpriseLibraryExtensions.Protection. It holds the node
 * name, the protected configuration provider and a map from designer node paths to the section
 * names protected for them.
 */
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.Protection 
{
	public class ProtectionSettings : ConfigurationSection
	{
		public const string SectionName = "enterpriseLibraryExtensions.Protection";
		private const string NameProperty = "name";
		private const string ProtectedSectionByPathProperty = "ProtectedSectionByPath";
		private const string ProtectionProviderProperty = "protectionProvider";

		/// <summary>
		/// Falls back to "Configuration Protector" when the attribute is absent.
		/// </summary>
		[ConfigurationProperty(NameProperty, DefaultValue="Configuration Protector")]
		public string Name
		{
			get { return (string)base[NameProperty]; }
			set { base[NameProperty] = value; }
		}

		/// <summary>
		/// An unset or empty value makes ProtectionNode use the default protected configuration
		/// provider.
		/// </summary>
		[ConfigurationProperty(ProtectionProviderProperty)]
		public string ProtectionProvider
		{
			get { return (string)base[ProtectionProviderProperty]; }
			set { base[ProtectionProviderProperty] = value; }
		}

		/// <summary>
		/// Keys are node paths and values are section names, as produced by the extender storage
		/// service.
		/// </summary>
		[ConfigurationProperty(ProtectedSectionByPathProperty)]
		public KeyValueConfigurationCollection ProtectedSectionByPath
		{
			get { return (KeyValueConfigurationCollection)base[ProtectedSectionByPathProperty]; }
			set { base[ProtectedSectionByPathProperty] = value; }
		}
	}
}
