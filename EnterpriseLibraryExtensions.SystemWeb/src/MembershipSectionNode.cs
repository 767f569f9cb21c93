/*
 * Wraps a MembershipSection for the designer and attaches ProviderElementCollectionTypeConverter
 * to its DefaultProvider property. The rest of the setup is left to the NakedConfigurationNode
 * base.
 */
using System.ComponentModel;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(MembershipSectionNode))]
	[Image(typeof(MembershipSectionNode))]
	public class MembershipSectionNode : NakedConfigurationNode<MembershipSection>
	{
		/// <summary>
		/// Without data, a new empty MembershipSection is edited.
		/// </summary>
		public MembershipSectionNode()
			: this(new MembershipSection())
		{
		}

		public MembershipSectionNode(MembershipSection data)
			: base(data)
		{
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// Custom TypeConverter 
			propertyAttributeService.AddAttributeForProperty(typeof(MembershipSection), "DefaultProvider",
				new TypeConverterAttribute(typeof(ProviderElementCollectionTypeConverter)));
			// The converter attribute is added before the base setup runs.
			base.InitializeProperties(propertyAttributeService);
		}
	}
}
