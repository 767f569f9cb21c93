/*
 * Presents an appSettings section as an editable collection node: each existing key/value setting
 * becomes an RWKeyValueConfigurationElement item. CopyTo writes the items and the EmitClear flag
 * back into a target section, replacing whatever settings it held.
 */
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.ComponentModel;
using EnterpriseLibraryExtensions.Protection;

namespace EnterpriseLibraryExtensions.NakedNode
{
	[Image(typeof(KeyValueCollectionNode))]
	[SelectedImage(typeof(KeyValueCollectionNode))]
	[Protectable("appSettings")]
	public class KeyValueCollectionNode : NakedConfigurationNodeCollection<AppSettingsSection, KeyValueCollectionNode.RWKeyValueConfigurationElement>
	{
		public KeyValueCollectionNode() : this(new AppSettingsSection())
		{
		}

		public KeyValueCollectionNode(AppSettingsSection appSettings)
			: base(appSettings, appSettings.Settings.EmitClear)
		{
			foreach (KeyValueConfigurationElement element in appSettings.Settings)
			{
				AddCollectionItem(new RWKeyValueConfigurationElement(element));
			}
		}

		protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
		{
		}

		public override void CopyTo(object target)
		{
			var appSettings = target as AppSettingsSection;
			if (appSettings != null)
			{
				// Clearing first means items removed in the designer also disappear from the
				// target, and the written order follows Collection.
				appSettings.Settings.Clear();
				foreach (RWKeyValueConfigurationElement item in this.Collection)
				{
					appSettings.Settings.Add(item.CreateElement());
				}
				appSettings.Settings.EmitClear = this.EmitClear;
			}
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			base.InitializeProperties(propertyAttributeService);
			propertyAttributeService.AddAttributeForProperty(typeof(KeyValueConfigurationCollection), "AllKeys", new BrowsableAttribute(false));
		}

		public class RWKeyValueConfigurationElement : CollectionItem<KeyValueConfigurationElement>
		{
			public RWKeyValueConfigurationElement()
			{
			}

			public RWKeyValueConfigurationElement(KeyValueConfigurationElement element) : base(element)
			{
			}

			public override string GetCategoryCaption()
			{
				// The caption is the raw "key" value, so a null key gives a null caption.
				return (string) this["key"];
			}

			public override KeyValueConfigurationElement CreateElement()
			{
				return new KeyValueConfigurationElement((string)this["key"], (string)this["value"]);
			}


			public override string GetOverriddenPropertyName(string propertyName)
			{
				// Only "Value" is renamed, e.g. Index 0 with key "Mode" gives "0. Mode"; the
				// comparison is case-sensitive, and every other name is returned unchanged.
				if (string.Compare(propertyName, "Value") == 0)
				{
					return string.Format("{0}. {1}", Index, this["key"]);
				}
				return propertyName;
			}

		}
	}
}
