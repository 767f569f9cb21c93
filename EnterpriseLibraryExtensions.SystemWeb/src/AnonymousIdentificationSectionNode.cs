/*
 * Wraps an AnonymousIdentificationSection in the generic NakedConfigurationNode base so the
 * designer can edit it, adding no customisation.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(AnonymousIdentificationSectionNode))]
	[Image(typeof(AnonymousIdentificationSectionNode))]
	public class AnonymousIdentificationSectionNode : NakedConfigurationNode<AnonymousIdentificationSection>
	{
		/// <summary>
		/// Without data, a new empty section is created and passed on.
		/// </summary>
		public AnonymousIdentificationSectionNode()
			: this(new AnonymousIdentificationSection())
		{
		}

		public AnonymousIdentificationSectionNode(AnonymousIdentificationSection data)
			: base(data)
		{
		}
	}
}
