using System;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// This attribute is used to refer to a resource string for Html that will be put on the general tab.
    /// This attribute is used to refer to an image for a node type that will appear on the general tab.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class NodeInformationAttribute : Attribute
    {
        private readonly string _resourceKeyHtml;
        private readonly string _resourceKeyTitle;
        private readonly Type _imageType;
        private readonly Type _resourceType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="imageType">Type used to load node image</param>
        /// <param name="resourceKeyHtml">Key to resource string for New HTML</param>
        /// <param name="resourceKeyTitle">Key to resource string for New node title</param>
        /// <param name="resourceType">Type used to load resource string</param>
        public NodeInformationAttribute(Type imageType, string resourceKeyHtml, string resourceKeyTitle, Type resourceType)
        {
            _imageType = imageType;
            _resourceKeyHtml = resourceKeyHtml;
            _resourceType = resourceType;
            _resourceKeyTitle = resourceKeyTitle;
        }

        /// <summary>
        /// Resolved on every read from the resource type's assembly, so the resource type must not
        /// be null.
        /// </summary>
        public string Html
        {
            // The resource base name is the full name of the resource type.
            get { return Microsoft.Practices.EnterpriseLibrary.Configuration.Design.ResourceStringLoader.LoadString(_resourceType.FullName, _resourceKeyHtml, _resourceType.Assembly); }
        }

        public string Title
        {
            get { return Microsoft.Practices.EnterpriseLibrary.Configuration.Design.ResourceStringLoader.LoadString(_resourceType.FullName, _resourceKeyTitle, _resourceType.Assembly); }
        }

        /// <summary>
        /// Returns the image type unchanged; nothing here loads the image.
        /// </summary>
        public Type IconType
        {
            get { return _imageType; }
        }
    }
}
