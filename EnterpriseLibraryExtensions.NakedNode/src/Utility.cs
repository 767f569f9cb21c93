/*
 * Reflection helpers that read the ConfigurationPropertyAttribute on a type's public properties.
 * One returns the attributes themselves; the other maps each property name to its configuration
 * name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public static class Utility
    {
        public static List<ConfigurationPropertyAttribute> GetConfigurationProperties(Type t)
        {
            List<ConfigurationPropertyAttribute> ret = new List<ConfigurationPropertyAttribute>();
            // GetProperties() returns public instance and static properties.
            foreach (PropertyInfo prop in t.GetProperties())
            {
                if(prop.IsDefined(typeof(ConfigurationPropertyAttribute), true))
                {
                    // Only the first matching attribute, inherited ones included, is used.
                    ConfigurationPropertyAttribute configurationProperty = prop.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true)[0] as ConfigurationPropertyAttribute;

                    if (configurationProperty != null)
                    {
                        ret.Add(configurationProperty);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// For example, a property MaxSize marked ConfigurationProperty("maxSize") gives the entry
        /// MaxSize to maxSize.
        /// </summary>
        internal static Dictionary<string, string> GetConfigurationPropertyNameMap(Type type)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();

            foreach (PropertyInfo prop in type.GetProperties())
            {
                if (prop.IsDefined(typeof(ConfigurationPropertyAttribute), true))
                {
                    ConfigurationPropertyAttribute configurationProperty = prop.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true)[0] as ConfigurationPropertyAttribute;

                    if (configurationProperty != null)
                    {
                        // Properties without the attribute get no entry.
                        map.Add(prop.Name, configurationProperty.Name);
                    }
                }
            }

            return map;
        }
    }
}
