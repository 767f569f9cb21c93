/*
 * Keeps extra attributes to add to properties in the designer, either for every property of a type
 * or for one named property. GetAttributesForProperty returns the property's current attributes,
 * then the type-wide ones, then the property-specific ones. Lookups match the type exactly and do
 * not walk base types. SetDefaultAttributes fills in a category and per-property rules for a data
 * type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Reflection;
using System.Linq;

namespace EnterpriseLibraryExtensions.NakedNode
{
    class PropertyAttributeService : IPropertyAttributeService
    {
        /// <summary>
        /// Attributes added to every property of a type, keyed by that exact type.
        /// </summary>
        Dictionary<Type, List<Attribute>> attributesByType = new Dictionary<Type, List<Attribute>>();
        /// <summary>
        /// Attributes for one property of a type.
        /// </summary>
        Dictionary<TypeAndPropertyName, List<Attribute>> attributesByProperty = new Dictionary<TypeAndPropertyName, List<Attribute>>();

        /// <summary>
        /// A struct key: default value-type equality compares both fields, so equal type and name
        /// pairs find the same list.
        /// </summary>
        struct TypeAndPropertyName
        {
            private Type _type;
            private string _propertyName;

            public TypeAndPropertyName(Type type, string propertyName)
            {
                _type = type;
                _propertyName = propertyName;
            }
        }

        public PropertyAttributeService()
        {
            // These apply only when the type asked about is exactly one of these four base types.
            AddAttributeForAllProperties(typeof(ConfigurationElement), new BrowsableAttribute(false));
            AddAttributeForAllProperties(typeof(ConfigurationSection), new BrowsableAttribute(false));
            AddAttributeForAllProperties(typeof(ConfigurationSectionGroup), new BrowsableAttribute(false));
            AddAttributeForAllProperties(typeof(ConfigurationElementCollection), new BrowsableAttribute(false));

        }

        /// <summary>
        /// Adding appends without checking for duplicates, so calling SetDefaultAttributes twice
        /// for a type adds its category twice.
        /// </summary>
        public void AddAttributeForAllProperties(Type type, Attribute att)
        {
            if (!attributesByType.ContainsKey(type))
            {
                attributesByType.Add(type, new List<Attribute>());
            }
            attributesByType[type].Add(att);
        }

        public void AddAttributeForProperty(Type type, string propertyName, Attribute att)
        {
            TypeAndPropertyName tpn = new TypeAndPropertyName(type, propertyName);
            if (!attributesByProperty.ContainsKey(tpn))
            {
                attributesByProperty.Add(tpn, new List<Attribute>());
            }
            attributesByProperty[tpn].Add(att);
        }

        public List<Attribute> GetAttributesForProperty(Attribute[] currentAttributes, Type type, string propertyName)
        {
            // Copies the given array, so the caller's attributes are left unchanged.
            List<Attribute> ret = new List<Attribute>(currentAttributes);

            if (attributesByType.ContainsKey(type))
            {
                ret.AddRange(attributesByType[type].ToArray());
            }

            TypeAndPropertyName tpn = new TypeAndPropertyName(type, propertyName);
            if (attributesByProperty.ContainsKey(tpn))
            {
                ret.AddRange(attributesByProperty[tpn].ToArray());
            }

            // For example, current [A], type-wide [B] and property-specific [C] give [A, B, C].
            return ret;
        }

        public void SetDefaultAttributes(Type type)
        {
            AddAttributeForAllProperties(type, new CategoryAttribute("(general)"));
      
            foreach (PropertyInfo prop in type.GetProperties())
            {
                // Properties that report the collection type are hidden from the grid.
                if (prop.PropertyType == typeof(ConfigurationElementCollectionType))
                {
                    AddAttributeForProperty(type, prop.Name, new BrowsableAttribute(false));
                }

                // Element-valued properties are hidden; the same properties get child-node
                // commands from RegisterDefaultChildCommands instead.
                if (typeof(ConfigurationElement).IsAssignableFrom(prop.PropertyType))
                {
                    AddAttributeForProperty(type, prop.Name, new BrowsableAttribute(false));
                }

                if (prop.IsDefined(typeof(ConfigurationPropertyAttribute), true))
                {
                    // Only the first matching attribute, inherited ones included, is used.
                    ConfigurationPropertyAttribute configurationProperty = prop.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true)[0] as ConfigurationPropertyAttribute;

                    if(configurationProperty != null)
                    {
                        // Key properties refresh the whole grid when edited, and get an
                        // EnvironmentalOverridePropertyAttribute built with false.
                        if (configurationProperty.IsKey)
                        {
                            AddAttributeForProperty(type, prop.Name, new RefreshPropertyGridAttribute(true));
                            AddAttributeForProperty(type, prop.Name, new EnterpriseLibraryExtensions.EnvironmentalOverrides.EnvironmentalOverridePropertyAttribute(false));
                        }
                    }
                }
            }
        }
    }
}
