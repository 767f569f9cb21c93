/*
 * Edits the client target list of a ClientTargetSection as a collection of RWClientTarget items.
 * The data constructor turns each ClientTarget into an item. CopyTo writes the items back into a
 * target section, replacing what it held, and restores the EmitClear flag.
 */
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(ClientTargetSectionNode))]
	[SelectedImage(typeof(ClientTargetSectionNode))]
	public class ClientTargetSectionNode : NakedConfigurationNodeCollection<ClientTargetSection, ClientTargetSectionNode.RWClientTarget>
	{
		public ClientTargetSectionNode()
		{
		}

		public ClientTargetSectionNode(ClientTargetSection data)
			: base(data, data.ClientTargets.EmitClear, false)
		{
			// first build up the UI model
			foreach (ClientTarget item in data.ClientTargets)
			{
				AddCollectionItem(new RWClientTarget(item));
			}
		}

		public override void CopyTo(object target)
		{
			// A target that is not a ClientTargetSection is ignored without error.
			ClientTargetSection clientTargets = target as ClientTargetSection;
			if (clientTargets != null)
			{
				// Clearing first means items removed in the editor do not survive in the target.
				clientTargets.ClientTargets.Clear();
				foreach (RWClientTarget item in Collection)
				{
					clientTargets.ClientTargets.Add(item.CreateElement());
				}

				clientTargets.ClientTargets.EmitClear = EmitClear;
			}
		}

		/// <summary>
		/// Overridden empty, so this node registers no commands and skips the base's registration.
		/// </summary>
		protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
		{
		}

		public class RWClientTarget : CollectionItem<ClientTarget>
		{
			public RWClientTarget()
			{ }

			public RWClientTarget(ClientTarget clientTarget)
				: base(clientTarget)
			{ }

			public override ClientTarget CreateElement()
			{
				// Only "alias" and "userAgent" are read back, and both are cast to string.
				return new ClientTarget((string)this["alias"], (string)this["userAgent"]);
			}
		}
	}
}
