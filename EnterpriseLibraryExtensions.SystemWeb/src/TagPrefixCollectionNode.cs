/*
 * Edits a TagPrefixCollection as a list of RWTagPrefix items, each standing for one TagPrefixInfo
 * registration. The data constructor fills the list from the collection. CopyTo replaces the
 * target's entries with elements rebuilt from the items and then copies EmitClear.
 */
using System.Collections.Generic;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[SelectedImage(typeof(TagPrefixCollectionNode))]
	[Image(typeof(TagPrefixCollectionNode))]
	public class TagPrefixCollectionNode : NakedConfigurationNodeCollection<TagPrefixCollection, TagPrefixCollectionNode.RWTagPrefix>
	{
		public TagPrefixCollectionNode()
			: base()
		{ }

		public TagPrefixCollectionNode(TagPrefixCollection data)
			: base(data, data.EmitClear)
		{
			// first build up the UI model
			foreach (TagPrefixInfo item in data)
			{
				AddCollectionItem(new RWTagPrefix(item));
			}
		}

		public override void Validate(IList<ValidationError> errors)
		{
			// No checks are added beyond the base.
			base.Validate(errors);
		}

		public override void CopyTo(object target)
		{
			TagPrefixCollection tagprefix = target as TagPrefixCollection;
			if (tagprefix != null)
			{
				// Clearing first keeps entries deleted in the editor out of the target.
				tagprefix.Clear();
				foreach (RWTagPrefix item in Collection)
				{
					tagprefix.Add(item.CreateElement());
				}

				tagprefix.EmitClear = EmitClear;
			}
		}

		public class RWTagPrefix : CollectionItem<TagPrefixInfo>
		{
			public RWTagPrefix()
			{}

			public RWTagPrefix(TagPrefixInfo tagprefix)
				:base (tagprefix)
			{}

			public override TagPrefixInfo CreateElement()
			{
				// All five values are strings, passed in constructor order: prefix, namespace,
				// assembly, tag name and source.
				return new TagPrefixInfo(
					(string)this["tagPrefix"],
					(string)this["namespace"],
					(string)this["assembly"],
					(string)this["tagName"],
					(string)this["src"]);
			}
		}
	}
}
