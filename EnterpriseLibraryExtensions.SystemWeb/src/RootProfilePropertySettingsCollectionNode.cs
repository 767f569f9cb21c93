/*
 * Edits the profile properties of a RootProfilePropertySettingsCollection on two levels. Top-level
 * properties become RWProfileSettings items, and each profile group becomes a
 * ProfilePropertySettingsCollectionNode child. Items are built in the data constructor, but child
 * nodes are added only in Sited, from TheObject's GroupSettings. CopyTo reverses both steps: it
 * rebuilds the flat list from the items, then rebuilds the group list from the child nodes, and
 * finally copies EmitClear.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(RootProfilePropertySettingsCollectionNode))]
	[SelectedImage(typeof(RootProfilePropertySettingsCollectionNode))]
	public class RootProfilePropertySettingsCollectionNode :
		NakedConfigurationNodeCollection<RootProfilePropertySettingsCollection, RootProfilePropertySettingsCollectionNode.RWProfileSettings>, ISitedConfigurationNodeSink
	{
		public RootProfilePropertySettingsCollectionNode()
			: base()
		{ }

		public RootProfilePropertySettingsCollectionNode(RootProfilePropertySettingsCollection data)
			: base(data, data.EmitClear)
		{
			// first build up the UI model
			foreach (ProfilePropertySettings item in data)
			{
				AddCollectionItem(new RWProfileSettings(item));
			}
		}

		public override void Validate(IList<Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation.ValidationError> errors)
		{
			// Adds no checks of its own.
			base.Validate(errors);
		}

		public override void CopyTo(object target)
		{
			RootProfilePropertySettingsCollection profilesettings = target as RootProfilePropertySettingsCollection;
			if (profilesettings != null)
			{
				profilesettings.Clear();
				foreach (RWProfileSettings item in Collection)
				{
					profilesettings.Add(item.CreateElement());
				}
				// Groups are recreated from the current child nodes, so a removed node's group is
				// dropped. Each new ProfileGroupSettings takes the node's Name, and the node fills
				// its PropertySettings. Every child is cast to
				// ProfilePropertySettingsCollectionNode, so any other node type there throws.
				profilesettings.GroupSettings.Clear();
				foreach (ProfilePropertySettingsCollectionNode node in Nodes)
				{
					ProfileGroupSettings groupSettings = new ProfileGroupSettings(node.Name);
					node.CopyTo(groupSettings.PropertySettings);
					profilesettings.GroupSettings.Add(groupSettings);
				}

				profilesettings.EmitClear = EmitClear;
			}
		}

		public override void Sited()
		{
			base.Sited();
			// Each group yields one child node named after the group and holding that group's
			// PropertySettings.
			foreach (ProfileGroupSettings item in TheObject.GroupSettings)
			{
				ProfilePropertySettingsCollectionNode profileSettings = new ProfilePropertySettingsCollectionNode(item.PropertySettings);
				profileSettings.Name = item.Name;
				AddNode(profileSettings);
			}
		}

		protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
		{
			// Registers only the "PropertyGroup" command, linking
			// ProfilePropertySettingsCollection with this node type under NodeMultiplicity.Single;
			// the base registration is not called.
			commandRegistrar.AddNakedNodeCommand("PropertyGroup", typeof(ProfilePropertySettingsCollection), typeof(RootProfilePropertySettingsCollectionNode), NodeMultiplicity.Single);
		}

		public class RWProfileSettings : CollectionItem<ProfilePropertySettings>
		{
			public RWProfileSettings()
			{ }

			public RWProfileSettings(ProfilePropertySettings profileSettings)
				:base(profileSettings)
			{}

			public override ProfilePropertySettings CreateElement()
			{
				// Values are read by attribute name and cast. readOnly and allowAnonymous must
				// unbox as bool and serializeAs as SerializationMode, or the cast throws.
				return new ProfilePropertySettings(
					(string)this["name"],
					(bool)this["readOnly"],
					(SerializationMode)this["serializeAs"],
					(string)this["provider"],
					(string)this["defaultValue"],
					(string)this["type"],
					(bool)this["allowAnonymous"],
					(string)this["customProviderData"]);
			}
		}
	}
}
