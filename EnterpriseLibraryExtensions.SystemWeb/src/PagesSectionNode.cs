/*
 * Wraps a PagesSection for the designer and turns three type-name properties, PageBaseType,
 * UserControlBaseType and PageParserFilterType, into type pickers. Each property gets three
 * attributes. The first is a StringTypeSelectorEditor as its UITypeEditor. The second is a
 * BaseTypeAttribute naming the class the chosen type must derive from, with non-public types
 * included. The third is a DefaultAssemblyStringAttribute naming the System.Web assembly. All of
 * these are added before the base property setup runs.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.SystemWeb
{
	[Image(typeof(PagesSectionNode))]
	[SelectedImage(typeof(PagesSectionNode))]
	public class PagesSectionNode : NakedConfigurationNode<PagesSection>
	{
		public PagesSectionNode()
			: this(new PagesSection())
		{
		}

		public PagesSectionNode(PagesSection data)
			: base(data)
		{
		}

		protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
		{
			// PageBaseType offers types derived from System.Web.UI.Page.
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "PageBaseType",
				new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "PageBaseType",
				new BaseTypeAttribute(typeof(System.Web.UI.Page), TypeSelectorIncludes.NonpublicTypes));
			// The assembly string is the same full System.Web name for all three properties, so
			// changing it means changing all three.
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "PageBaseType", new DefaultAssemblyStringAttribute(
				"System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"));

			// UserControlBaseType follows the same three-attribute pattern, with UserControl as
			// its base type.
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "UserControlBaseType",
				new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "UserControlBaseType",
				new BaseTypeAttribute(typeof(System.Web.UI.UserControl), TypeSelectorIncludes.NonpublicTypes));
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "UserControlBaseType", new DefaultAssemblyStringAttribute(
				"System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"));

			// PageParserFilterType does the same, with PageParserFilter as its base type.
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "PageParserFilterType",
				new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "PageParserFilterType",
				new BaseTypeAttribute(typeof(System.Web.UI.PageParserFilter), TypeSelectorIncludes.NonpublicTypes));
			propertyAttributeService.AddAttributeForProperty(typeof(PagesSection), "PageParserFilterType", new DefaultAssemblyStringAttribute(
				"System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"));

			base.InitializeProperties(propertyAttributeService);
		}
	}
}
