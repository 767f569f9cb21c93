/*
 * Wraps an XhtmlConformanceSection in the generic NakedConfigurationNode base so the designer can
 * edit it, with no customisation.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(XhtmlConformanceSectionNode))]
	[Image(typeof(XhtmlConformanceSectionNode))]
	public class XhtmlConformanceSectionNode : NakedConfigurationNode<XhtmlConformanceSection>
	{
		/// <summary>
		/// With no data, a new empty section is edited.
		/// </summary>
		public XhtmlConformanceSectionNode()
			: this(new XhtmlConformanceSection())
		{
		}

		public XhtmlConformanceSectionNode(XhtmlConformanceSection data)
			: base(data)
		{
		}
	}
}
