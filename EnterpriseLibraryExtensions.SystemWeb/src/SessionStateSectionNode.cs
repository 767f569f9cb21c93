using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	/// <summary>
	/// Editor node for the session state section, using only the base behaviour.
	/// </summary>
	[Image(typeof(SessionStateSectionNode))]
	[SelectedImage(typeof(SessionStateSectionNode))]
	public class SessionStateSectionNode : NakedConfigurationNode<SessionStateSection>
	{
		public SessionStateSectionNode()
			: this(new SessionStateSection())
		{
		}

		public SessionStateSectionNode(SessionStateSection data)
			: base(data)
		{
		}
	}
}
