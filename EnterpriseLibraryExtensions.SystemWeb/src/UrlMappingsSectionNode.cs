/*
 * Edits the URL mappings of a UrlMappingsSection as RWUrlMapping items, each a url and mappedUrl
 * pair. Validate rejects any item whose url does not start with "~/", and new items start with url
 * set to "~/". CopyTo replaces the target's mappings with UrlMapping objects built from the items
 * and copies EmitClear.
 */
using System.Collections.Generic;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(UrlMappingsSectionNode))]
	[SelectedImage(typeof(UrlMappingsSectionNode))]
	public class UrlMappingsSectionNode : NakedConfigurationNodeCollection<UrlMappingsSection, UrlMappingsSectionNode.RWUrlMapping>
	{
		public UrlMappingsSectionNode()
			: this(new UrlMappingsSection())
		{
		}

		public UrlMappingsSectionNode(UrlMappingsSection data)
			: base(data, data.UrlMappings.EmitClear)
		{
			// first build up the UI model
			foreach (UrlMapping item in data.UrlMappings)
			{
				AddCollectionItem(new RWUrlMapping(item));
			}
		}

		public override void Validate(IList<ValidationError> errors)
		{
			// For example, "~/old.aspx" passes while "/old.aspx" fails. One error is added per
			// failing item, each against the Collection property, so two bad urls give two
			// identical messages. The base checks still run afterwards.
			foreach (RWUrlMapping i in Collection)
			{
				if (!i.Url.StartsWith("~/"))
				{
					errors.Add(new ValidationError(this, "Collection", "Only relative (~/) urls are allowed on property Url"));
				}
			}

			base.Validate(errors);
		}

		public override void CopyTo(object target)
		{
			UrlMappingsSection urlMappings = target as UrlMappingsSection;
			if (urlMappings != null)
			{
				urlMappings.UrlMappings.Clear();
				foreach (RWUrlMapping item in Collection)
				{
					urlMappings.UrlMappings.Add(item.CreateElement());
				}

				urlMappings.UrlMappings.EmitClear = EmitClear;
			}
		}

		/// <summary>
		/// Overridden empty, so no commands are registered here.
		/// </summary>
		protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
		{
		}

		public class RWUrlMapping : CollectionItem<UrlMapping>
		{
			public RWUrlMapping()
			{
				// A new item starts with "~/" so it already satisfies the url check in Validate.
				this["url"] = "~/";
			}

			public RWUrlMapping(UrlMapping mapping)
				: base(mapping)
			{ }

			internal string Url
			{
				get { return (string)this["url"]; }
			}

			internal string MappedUrl
			{
				get { return (string)this["mappedUrl"]; }
			}

			public override UrlMapping CreateElement()
			{
				return new UrlMapping(Url, MappedUrl);
			}
		}
	}
}
