/*
 * Wraps a HealthMonitoringSection in a generic editor node that sets tree images and overrides
 * nothing, so all editing comes from the base node.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	/// <summary>
	/// Editor node for the health monitoring section.
	/// </summary>
	[Image(typeof(HealthMonitoringSectionNode))]
	[SelectedImage(typeof(HealthMonitoringSectionNode))]
	public class HealthMonitoringSectionNode : NakedConfigurationNode<HealthMonitoringSection>
	{
		/// <summary>
		/// Chains to the other constructor with a new, default section.
		/// </summary>
		public HealthMonitoringSectionNode()
			: this(new HealthMonitoringSection())
		{
		}

		/// <summary>
		/// The supplied section goes straight to the base.
		/// </summary>
		public HealthMonitoringSectionNode(HealthMonitoringSection data)
			: base(data)
		{
		}
	}
}
