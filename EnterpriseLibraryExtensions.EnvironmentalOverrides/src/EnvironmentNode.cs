/*
 * Adds an "Overrides" extender property that the designer's property grid shows on other
 * configuration nodes, holding one value per extended node for each environment. When the node is
 * sited, Sited fetches the extender storage and current-selection services from its site.
 * GetOverrides, SetOverrides and CanExtend all use those fields, so Sited must run before any of
 * them. Values live in the extender storage service, keyed by this node, the property name and the
 * extended node. ConfigPath is combined with the main file's directory at save time to pick where
 * this environment's copy is written.
 */
using System.ComponentModel;
using EnterpriseLibraryExtensions.EnvironmentalOverrides.Properties;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    [Image( typeof(EnvironmentNode))]
    [SelectedImage( typeof(EnvironmentNode))]
    [ProvideProperty(OverridesPropertyName, typeof(ConfigurationNode))]
    public class EnvironmentNode : ConfigurationNode, IExtenderProvider, ISitedConfigurationNodeSink
    {
        /// <summary>
        /// Key for storing and looking up values in the extender storage service. It must match the
        /// ProvideProperty attribute, which makes the grid look for the GetOverrides and
        /// SetOverrides pair.
        /// </summary>
        public const string OverridesPropertyName = "Overrides";
        private string _path;
        private IExtenderStorageService _extenderStorageService;
        private ICurrentSelectionService _currentSelectionService;
        private readonly EnvironmentalOverrideConverter _environmentalOverridesConverter = new EnvironmentalOverrideConverter();


        /// <summary>
        /// Gives a new node its display name from resources; ConfigPath stays null until it is set.
        /// </summary>
        public EnvironmentNode()
        {
            Rename(Resources.EnvironmentNode);
        }

        public EnvironmentNode(string name, string path)
        {
            Name = name;
            _path = path;
        }

        [SRCategory("General", typeof(Resources))]
        [Required]
        [SRDescription("ConfigPath", typeof(Resources))]
        public string ConfigPath
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        [SRCategory("CategoryOverrides", typeof(Resources))]
        [SRDescription("DescriptionOverrides", typeof(Resources))]
        public EnvironmentalOverride GetOverrides(ConfigurationNode extendee)
        {
            var extendedPropertyValue = _extenderStorageService.GetExtendedPropertyValue<EnvironmentalOverride>(this, OverridesPropertyName, extendee);
            if (extendedPropertyValue == null)
                extendedPropertyValue = EnvironmentalOverride.Default;
            // The stored instance may have no node bound to it, because the serialization
            // constructor sets none, and Default is created unbound. So the extendee is bound here
            // on every read, and the grid's descriptors read that node.
            extendedPropertyValue.SetObjectToCopy(extendee);
            return extendedPropertyValue;
        }

        public void SetOverrides(ConfigurationNode extendee, EnvironmentalOverride value)
        {
            // A value that keeps the parent's properties is stored as null, which clears the
            // entry; GetOverrides then falls back to a fresh Default.
            _extenderStorageService.SetExtendedPropertyValue<EnvironmentalOverride>(this, OverridesPropertyName, extendee, (value.UseParentProperties) ? null : value);

        }

        public bool CanExtend(object extendee)
        {
            ConfigurationNode n = extendee as ConfigurationNode;
            if (n == null)
                return false;
            // Environment nodes, the application root and the overrides container never receive
            // the property.
            if (n is EnvironmentNode || n is ConfigurationApplicationNode || n is EnvironmentalOverridesNode)
                return false;
            if (n.Hierarchy != Hierarchy)
                return false;
            // Only the node selected in the designer is extended, so the Overrides entry appears
            // only in the grid for the selected node.
            if (_currentSelectionService.CurrentlySelectedNode != extendee)
                return false;
            return true;
        }

        public void Sited()
        {
            _extenderStorageService = (IExtenderStorageService)(Site.GetService(typeof(IExtenderStorageService)));
            _currentSelectionService = (ICurrentSelectionService)(Site.GetService(typeof(ICurrentSelectionService)));
        }

        /// <summary>
        /// Leaves the fetched service fields in place.
        /// </summary>
        public void UnSited()
        {
        }
    }
}
