/*
 * Defines a configuration collection of OverrideSettings elements, each identified by its key
 * attribute.
 */
using System;
using System.Configuration;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    [ConfigurationCollection(typeof(OverrideSettings))]
	public class OverrideSettingsCollection : ConfigurationElementCollection
	{
        protected override ConfigurationElement CreateNewElement()
        {
            return new OverrideSettings();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Any element that is not an OverrideSettings gets a null key.
            if (element is OverrideSettings) 
                return ((OverrideSettings)element).Key;
            return null;
        }
	}

	public class OverrideSettings : ConfigurationElement
	{
		private const String KeyProperty = "key";

		/// <summary>
		/// IsKey marks the key attribute as the identity that GetElementKey reports for each
		/// element in the collection.
		/// </summary>
		[ConfigurationProperty(KeyProperty, IsKey = true)]
		public string Key
		{
			get { return (string) base[KeyProperty]; }
            set { base[KeyProperty] = value; }
		}
	}
}
