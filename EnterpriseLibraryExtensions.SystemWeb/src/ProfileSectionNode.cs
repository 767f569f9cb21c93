/*
 * Wraps a ProfileSection for the designer and attaches ProviderElementCollectionTypeConverter to
 * its DefaultProvider property, leaving everything else to the NakedConfigurationNode base.
 */
using System.ComponentModel;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(ProfileSectionNode))]
	[SelectedImage(typeof(ProfileSectionNode))]
	public class ProfileSectionNode : NakedConfigurationNode<ProfileSection>
	{
		/// <summary>
		/// With no data, a new empty ProfileSection is edited.
		/// </summary>
		public ProfileSectionNode()
			: this(new ProfileSection())
		{
		}

		public ProfileSectionNode(ProfileSection data)
			: base(data)
		{
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// Custom TypeConverter 
			propertyAttributeService.AddAttributeForProperty(typeof(ProfileSection), "DefaultProvider",
				new TypeConverterAttribute(typeof(ProviderElementCollectionTypeConverter)));
			// The base setup runs after the converter attribute is added.
			base.InitializeProperties(propertyAttributeService);
		}
	}
}
