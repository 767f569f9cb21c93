// Stand-in for the configuration editor's design-time API (not the editor itself): the attributes
// the parts put on their nodes and properties, and the resource loader behind them.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    /// <summary>
    /// Names the type whose image the tree shows for a node; this stand-in loads no art.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ImageAttribute : Attribute
    {
        public ImageAttribute(Type imageType)
        {
        }
    }

    /// <summary>
    /// Names the type whose image the tree shows for a selected node; this stand-in loads no art.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelectedImageAttribute : Attribute
    {
        public SelectedImageAttribute(Type imageType)
        {
        }
    }

    public static class ResourceStringLoader
    {
        public static string LoadString(string baseName, string resourceName, Assembly asm)
        {
            return new ResourceManager(baseName, asm).GetString(resourceName, CultureInfo.CurrentUICulture);
        }
    }

    /// <summary>
    /// A category whose text is the resource of that key in the resource type's assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRCategoryAttribute : CategoryAttribute
    {
        private readonly Type resourceType;

        public SRCategoryAttribute(string category, Type resourceType)
            : base(category)
        {
            this.resourceType = resourceType;
        }

        protected override string GetLocalizedString(string value)
        {
            return ResourceStringLoader.LoadString(resourceType.FullName, value, resourceType.Assembly);
        }
    }

    /// <summary>
    /// A description whose text is the resource of that key in the resource type's assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private readonly Type resourceType;
        private bool loaded;

        public SRDescriptionAttribute(string description, Type resourceType)
            : base(description)
        {
            this.resourceType = resourceType;
        }

        public override string Description
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    DescriptionValue = ResourceStringLoader.LoadString(resourceType.FullName, DescriptionValue, resourceType.Assembly);
                }
                return DescriptionValue;
            }
        }
    }

    [Flags]
    public enum TypeSelectorIncludes
    {
        None = 0,
        NonpublicTypes = 1
    }

    /// <summary>
    /// The type a type picker offers types of.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BaseTypeAttribute : Attribute
    {
        public BaseTypeAttribute(Type baseType)
            : this(baseType, TypeSelectorIncludes.None)
        {
        }

        public BaseTypeAttribute(Type baseType, TypeSelectorIncludes typeSelectorIncludes)
        {
            BaseType = baseType;
            TypeSelectorIncludes = typeSelectorIncludes;
        }

        public Type BaseType { get; private set; }
        public TypeSelectorIncludes TypeSelectorIncludes { get; private set; }
    }
}
