/*
 * Wraps a TrustSection in the generic NakedConfigurationNode base for editing, without
 * customisation.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(TrustSectionNode))]
	[SelectedImage(typeof(TrustSectionNode))]
	public class TrustSectionNode : NakedConfigurationNode<TrustSection>
	{
		/// <summary>
		/// Without data, the node edits a new empty TrustSection.
		/// </summary>
		public TrustSectionNode()
			: this(new TrustSection())
		{
		}

		public TrustSectionNode(TrustSection data)
			: base(data)
		{
		}
	}
}
