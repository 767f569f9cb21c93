/*
 * Wraps a RoleManagerSection for the designer and attaches ProviderElementCollectionTypeConverter
 * to its DefaultProvider property. The remaining setup is left to the NakedConfigurationNode base.
 */
using System.ComponentModel;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(RoleManagerSectionNode))]
	[SelectedImage(typeof(RoleManagerSectionNode))]
	public class RoleManagerSectionNode : NakedConfigurationNode<RoleManagerSection>
	{
		/// <summary>
		/// Without data, a new empty RoleManagerSection is edited.
		/// </summary>
		public RoleManagerSectionNode()
			: this(new RoleManagerSection())
		{
		}

		public RoleManagerSectionNode(RoleManagerSection data)
			: base(data)
		{
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// Custom TypeConverter 
			propertyAttributeService.AddAttributeForProperty(typeof(RoleManagerSection), "DefaultProvider",
				new TypeConverterAttribute(typeof(ProviderElementCollectionTypeConverter)));
			// The base runs after the converter attribute has been added.
			base.InitializeProperties(propertyAttributeService);
		}
	}
}
