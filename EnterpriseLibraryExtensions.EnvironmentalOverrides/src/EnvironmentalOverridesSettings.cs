/*
 * Defines the configuration section that stores environment overrides. It is a named section
 * holding a collection of environments keyed by name. Each environment carries the folder path its
 * copy is saved under and a key/value collection of override strings.
 */
using System.Configuration;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    public class EnvironmentalOverridesSettings : ConfigurationSection
    {
        /// <summary>
        /// The same name is used when the designer reads the section and when it writes it.
        /// </summary>
        public const string SectionName = "enterpriseLibraryExtensions.EnvironmentalOverrides";
        private const string NameProperty = "name";
        private const string OverridesProperty = "overrides";

        [ConfigurationProperty(NameProperty)]
        public string Name
        {
            get { return (string)this[NameProperty]; }
            set { this[NameProperty] = value; }
        }

        [ConfigurationProperty(OverridesProperty)]
        public EnvironmentalOverrideSettingsCollection Overrides
        {
            get { return (EnvironmentalOverrideSettingsCollection)this[OverridesProperty]; }
            set { this[OverridesProperty] = value; }
        }
    }

    [ConfigurationCollection(typeof(EnvironmentalOverrideSettings))]
    public class EnvironmentalOverrideSettingsCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new EnvironmentalOverrideSettings();
        }

        /// <summary>
        /// Elements are keyed by Name, so two environments with the same name map to the same key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((EnvironmentalOverrideSettings)element).Name;
        }

        public void Add(EnvironmentalOverrideSettings environment)
        {
            BaseAdd(environment);
        }
    }

    public class EnvironmentalOverrideSettings : ConfigurationElement
    {
        private const string PathProperty = "path";
        private const string NameProperty = "name";
        private const string OverridesByPathProperty = "overridesByPath";

        [ConfigurationProperty(NameProperty)]
        public string Name
        {
            get { return (string)this[NameProperty]; }
            set { this[NameProperty] = value; }
        }

        [ConfigurationProperty(OverridesByPathProperty)]
        public KeyValueConfigurationCollection OverridesByPath
        {
            // Filled from the extender storage service's Save, which supplies the keys; each value
            // is an override turned into a string by EnvironmentalOverrideConverter.
            get { return (KeyValueConfigurationCollection)this[OverridesByPathProperty]; }
            set { this[OverridesByPathProperty] = value; }
        }

        [ConfigurationProperty(PathProperty)]
        public string Path
        {
            // Holds the environment node's ConfigPath, relative to the main file's directory
            // unless it is absolute.
            get { return (string)this[PathProperty]; }
            set { this[PathProperty] = value; }
        }
    }
}
