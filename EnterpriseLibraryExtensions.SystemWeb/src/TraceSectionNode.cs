/*
 * Wraps a TraceSection in the generic NakedConfigurationNode base for editing, without
 * customisation.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(TraceSectionNode))]
	[SelectedImage(typeof(TraceSectionNode))]
	public class TraceSectionNode : NakedConfigurationNode<TraceSection>
	{
		public TraceSectionNode(TraceSection data)
			: base(data)
		{
		}

		/// <summary>
		/// Without data, the node edits a new empty TraceSection.
		/// </summary>
		public TraceSectionNode()
			: this(new TraceSection())
		{
		}
	}
}
