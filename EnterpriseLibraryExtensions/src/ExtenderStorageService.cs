/*
 * Stores extended-property values keyed by extender, property name and configuration node, and
 * converts them to and from key/value collections keyed by node paths relative to the hierarchy
 * root. Load looks up each path in the given hierarchy. Paths with no node yet are parked per
 * hierarchy, and a handler on the global NodeAdded event retries them as nodes are added. Once a
 * hierarchy's pending list empties, all handlers attached for that hierarchy are detached. Save
 * reverses the mapping, turning the stored values back into strings under their relative paths.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.ComponentModel.Design;
using System.Collections.Generic;

namespace EnterpriseLibraryExtensions
{
    public class ExtenderStorageService : IExtenderStorageService
    {
        private IGlobalEvents _events;
        /// <summary>
        /// Keyed by extender, property name and node. The comparer defers to the struct's default
        /// field-by-field equality.
        /// </summary>
        private Dictionary<ExtendedPropertyKey, object> _extendedProperties = new Dictionary<ExtendedPropertyKey, object>(new ExtendedPropertyKeyEqualityComparer());
        /// <summary>
        /// Holds entries read by Load whose path matched no node yet, grouped per hierarchy. A
        /// hierarchy's list stays in this map even after it becomes empty.
        /// </summary>
        private Dictionary<IConfigurationUIHierarchy, List<UnresolvedLoadedProperty>> _unresolvedPropertiesByHierarchy = new Dictionary<IConfigurationUIHierarchy, List<UnresolvedLoadedProperty>>();
        /// <summary>
        /// The NodeAdded handlers of each hierarchy, combined in one delegate, kept so they can be
        /// detached once that hierarchy has no pending entries left.
        /// </summary>
        private Dictionary<IConfigurationUIHierarchy, EventHandler<ConfigurationNodeChangedEventArgs>> _unresolveHandlersByHierarchy = new Dictionary<IConfigurationUIHierarchy, EventHandler<ConfigurationNodeChangedEventArgs>>();

        /// <summary>
        /// events is null when RegisterService finds no IGlobalEvents. In that case Load throws at
        /// the point where it attaches a handler for pending paths.
        /// </summary>
        public ExtenderStorageService(IGlobalEvents events)
        {
            _events = events;
        }

        /// <summary>
        /// One pending entry from Load: the relative path, the raw string value (not yet
        /// converted), and the extender and property name it belongs to.
        /// </summary>
        private class UnresolvedLoadedProperty
        {
            private string _configurationNodePath;
            private string _propertyValue;
            private string _propertyName;
            private IExtenderProvider _extender;

            public UnresolvedLoadedProperty(string configurationNodePath, string propertyValue, string propertyName, IExtenderProvider extender)
            {
                _configurationNodePath = configurationNodePath;
                _propertyValue = propertyValue;
                _propertyName = propertyName;
                _extender = extender;
            }

            public string ConfigurationNodePath
            {
                get { return _configurationNodePath; }
            }

            public string PropertyValue
            {
                get { return _propertyValue; }
            }

            public string PropertyName
            {
                get { return _propertyName; }
            }

            public IExtenderProvider Extender
            {
                get { return _extender; }
            }
        }

        /// <summary>
        /// Returns default(TProperty), for example null or 0, when nothing is stored for the key.
        /// If the stored value is of another type, the cast throws.
        /// </summary>
        public TProperty GetExtendedPropertyValue<TProperty>(IExtenderProvider extender, string propertyName, ConfigurationNode extendee)
        {
            ExtendedPropertyKey key = new ExtendedPropertyKey(extender, propertyName, extendee);
            
            if (_extendedProperties.ContainsKey(key))
            {
                return (TProperty)_extendedProperties[key];
            }
            else
            {
                return default(TProperty);
            }
        }

        public Dictionary<ConfigurationNode, TProperty> GetAllExtendedPropertyValues<TProperty>(IExtenderProvider extender, string propertyName)
        {
            Dictionary<ConfigurationNode, TProperty> properties = new Dictionary<ConfigurationNode, TProperty>();

            foreach(ExtendedPropertyKey key in _extendedProperties.Keys)
            {
                // The extender is matched by reference and the property name by string value.
                if(key.Extender == extender && key.PropertyName == propertyName)
                {
                    properties.Add(key.Extendee, (TProperty)_extendedProperties[key]);
                }
            }

            return properties;
        }

        public void SetExtendedPropertyValue<TProperty>(IExtenderProvider extender, string propertyName, ConfigurationNode extendee, TProperty propertyValue)
        {
            ExtendedPropertyKey key = new ExtendedPropertyKey(extender, propertyName, extendee);

            // Passing null removes the entry, so an absent value and a null value read back the
            // same way. For a non-nullable value type this check never holds, so 0 or false is
            // stored instead of being removed.
            if (propertyValue == null)
            {
                if(_extendedProperties.ContainsKey(key))
                {
                    _extendedProperties.Remove(key);
                }
            }
            else
            {
                // The indexer overwrites any earlier value for the same key.
                _extendedProperties[key] = propertyValue;
            }
        }

        /// <summary>
        /// The inverse of Load: each stored value for this extender and property is turned into a
        /// string and placed under its node's root-relative path.
        /// </summary>
        public KeyValueConfigurationCollection Save<TProperty>(IExtenderProvider extender, string propertyName, Converter<TProperty, string> converter)
        {
            KeyValueConfigurationCollection propertiesByPath = new KeyValueConfigurationCollection();

            foreach (ExtendedPropertyKey key in _extendedProperties.Keys)
            {
                if(key.Extender == extender && string.Compare(key.PropertyName, propertyName) == 0)
                {
                    string propertyValue = null;
                    if(converter != null)
                    {
                        propertyValue = converter((TProperty)_extendedProperties[key]);
                    }
                    else
                    {
                        // Without a converter, Convert.ChangeType is used, which needs the value
                        // to implement IConvertible.
                        propertyValue = (string)Convert.ChangeType(_extendedProperties[key], typeof(string));
                    }

                    // A node outside any hierarchy has no root to measure its path from, so it is
                    // left out of the result.
                    if(key.Extendee.Hierarchy != null)
                    {
                        propertiesByPath.Add(ApplicationNodeRelativePathForNode(key.Extendee), propertyValue);
                    }
                }
            }

            return propertiesByPath;
        }

        public void Load<TProperty>(IExtenderProvider extender, string propertyName, IConfigurationUIHierarchy hierarchy, KeyValueConfigurationCollection propertyValuesByNodePath, Converter<string, TProperty> converter)
        {
            // Keys are relative, so each one is appended to the root path. For example, root path
            // A with key /B/C looks up A/B/C, which is the same shape Save produces.
            string rootNodePath = hierarchy.RootNode.Path;
            foreach (KeyValueConfigurationElement elem in propertyValuesByNodePath)
            {
                ConfigurationNode node = hierarchy.FindNodeByPath(rootNodePath + elem.Key);
                if (node != null)
                {
                    TProperty propertyValue = default(TProperty);
                    if(converter != null)
                    {
                        propertyValue = converter(elem.Value);
                    }
                    else
                    {
                        propertyValue = (TProperty)Convert.ChangeType(elem.Value, typeof(TProperty));
                    }

                    // Uses Add rather than the indexer, so a value already stored for this
                    // extender, property and node makes Load throw.
                    _extendedProperties.Add(new ExtendedPropertyKey(extender, propertyName, node), propertyValue);
                }
                else
                {
                    // A path with no node yet is parked with its string value unconverted, for the
                    // NodeAdded handler to finish later.
                    if (!_unresolvedPropertiesByHierarchy.ContainsKey(hierarchy))
                    {
                        _unresolvedPropertiesByHierarchy.Add(hierarchy, new List<UnresolvedLoadedProperty>());
                    }
                    _unresolvedPropertiesByHierarchy[hierarchy].Add(new UnresolvedLoadedProperty(elem.Key, elem.Value, propertyName, extender));
                }
            }

            // This check also counts entries left by earlier Loads, so a handler is attached
            // whenever the hierarchy has anything pending.
            if (_unresolvedPropertiesByHierarchy.ContainsKey(hierarchy) && _unresolvedPropertiesByHierarchy[hierarchy].Count > 0)
            {
                // Joins the handlers that earlier Loads attached for this hierarchy, so all of them
                // are detached together.
                EventHandler<ConfigurationNodeChangedEventArgs> handler = (sender, e) =>
                    {
                        // Each handler captures this call's extender, property name and converter,
                        // and ignores nodes added to other hierarchies.
                        if (e.Node.Hierarchy == hierarchy) { TryUnresolveExtendedPropertyOnNodeAdded(extender, e.Node, propertyName, hierarchy, converter); }
                    };
                // Each Load adds its handler to the hierarchy's combined delegate rather than
                // replacing it, so the detach step can reach every one of them.
                _unresolveHandlersByHierarchy[hierarchy] = _unresolveHandlersByHierarchy.ContainsKey(hierarchy) ? _unresolveHandlersByHierarchy[hierarchy] + handler : handler;
                _events.NodeAdded += handler;
            }
        }

        /// <summary>
        /// Compares the added node's relative path with pending entries for the same extender and
        /// property. At most one entry is resolved per event, because Find returns the first match.
        /// </summary>
        private void TryUnresolveExtendedPropertyOnNodeAdded<TProperty>(IExtenderProvider extender, ConfigurationNode extendee, string propertyName, IConfigurationUIHierarchy hierarchy, Converter<string, TProperty> converter)
        {
           UnresolvedLoadedProperty unresolvedProperty = _unresolvedPropertiesByHierarchy[hierarchy].Find(
               delegate(UnresolvedLoadedProperty unresolvedProp)
                   {
                       return extender == unresolvedProp.Extender && propertyName == unresolvedProp.PropertyName && string.Compare(unresolvedProp.ConfigurationNodePath, ApplicationNodeRelativePathForNode(extendee)) == 0;
                   });

            if(unresolvedProperty != null)
            {
                _unresolvedPropertiesByHierarchy[hierarchy].Remove(unresolvedProperty);
                TProperty propertyValue = default(TProperty);
                if (converter != null)
                {
                    propertyValue = converter(unresolvedProperty.PropertyValue);
                }
                else
                {
                    propertyValue = (TProperty)Convert.ChangeType(unresolvedProperty.PropertyValue, typeof(TProperty));
                }

                _extendedProperties.Add(new ExtendedPropertyKey(extender, propertyName, extendee), propertyValue);

                // When the hierarchy's last pending entry resolves, each handler in its invocation
                // list is detached and its record is dropped, so a later Load starts a fresh
                // delegate.
                if(_unresolvedPropertiesByHierarchy[hierarchy].Count == 0)
                {
                    foreach (EventHandler<ConfigurationNodeChangedEventArgs> handler in _unresolveHandlersByHierarchy[hierarchy].GetInvocationList())
                    {
                        _events.NodeAdded -= handler;
                    }
                    _unresolveHandlersByHierarchy.Remove(hierarchy);
                }
            }
        }

        public static void RegisterService(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IExtenderStorageService)) == null)
            {
                IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer != null)
                {
                    // IGlobalEvents comes from the same provider and is passed as is, even when it
                    // is missing.
                    IExtenderStorageService svc = new ExtenderStorageService(serviceProvider.GetService(typeof(IGlobalEvents)) as IGlobalEvents);
                    serviceContainer.AddService(typeof(IExtenderStorageService), svc);
                }
            }
        }

        /// <summary>
        /// Strips the root node's path from the front by length alone. For example, root A and node
        /// A/B/C give /B/C. The node must belong to a hierarchy that has a root node.
        /// </summary>
        private string ApplicationNodeRelativePathForNode(ConfigurationNode node)
        {
            string rootNodePath = node.Hierarchy.RootNode.Path;
            return node.Path.Substring(rootNodePath.Length);
        }

        /// <summary>
        /// A struct, so two keys built from the same extender, name and node compare as equal
        /// through the default value-type equality.
        /// </summary>
        private struct ExtendedPropertyKey
        {
            private IExtenderProvider _extender;
            private string _propertyName;
            private ConfigurationNode _extendee;

            public ExtendedPropertyKey(IExtenderProvider extender, string propertyName, ConfigurationNode extendee)
            {
                _extender = extender;
                _propertyName = propertyName;
                _extendee = extendee;
            }

            public IExtenderProvider Extender
            {
                get { return _extender; }
            }

            public string PropertyName
            {
                get { return _propertyName; }
            }

            public ConfigurationNode Extendee
            {
                get { return _extendee; }
            }
        }

        private class ExtendedPropertyKeyEqualityComparer : IEqualityComparer<ExtendedPropertyKey>
        {
            public bool Equals(ExtendedPropertyKey x, ExtendedPropertyKey y)
            {
                // The static object.Equals reaches ValueType's field-by-field comparison on the
                // boxed keys, and GetHashCode likewise uses the value-type default.
                return ExtendedPropertyKey.Equals(x, y);
            }

            public int GetHashCode(ExtendedPropertyKey obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
