/*
 * Wraps a DeploymentSection in the generic NakedConfigurationNode base for editing, with no
 * customisation.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(DeploymentSectionNode))]
	[SelectedImage(typeof(DeploymentSectionNode))]
	public class DeploymentSectionNode : NakedConfigurationNode<DeploymentSection>
	{
		/// <summary>
		/// With no data, a new empty DeploymentSection is edited.
		/// </summary>
		public DeploymentSectionNode()
			: this(new DeploymentSection())
		{
		}

		public DeploymentSectionNode(DeploymentSection data)
			: base(data)
		{
		}
	}
}
