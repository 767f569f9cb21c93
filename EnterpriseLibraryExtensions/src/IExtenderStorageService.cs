using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Configuration;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Contract for extender service.
    /// </summary>
    public interface IExtenderStorageService
    {
        /// <summary>
        /// Gets an extended property value from the service.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property to load.</typeparam>
        /// <param name="extender">The extender providing the property.</param>
        /// <param name="extendee">The extendee to load the property from.</param>
        /// <param name="propertyName">The name of the extended property.</param>
        /// <returns>The property value</returns>
        TProperty GetExtendedPropertyValue<TProperty>(IExtenderProvider extender, string propertyName, ConfigurationNode extendee);

        /// <summary>
        /// Gets an extended property value from all extendees.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property to load.</typeparam>
        /// <param name="extender">The extender providing the property.</param>
        /// <param name="propertyName">The name of the extended property.</param>
        /// <returns>The property values by extendee</returns>
        Dictionary<ConfigurationNode, TProperty> GetAllExtendedPropertyValues<TProperty>(IExtenderProvider extender, string propertyName);

        /// <summary>
        /// Sets an extended property on the specified extendee.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property to set.</typeparam>
        /// <param name="extender">The extender to set the property for.</param>
        /// <param name="propertyName">The name of the extended property.</param>
        /// <param name="extendee">The extendee to set the property on.</param>
        /// <param name="propertyValue">The value to set the property to.</param>
        void SetExtendedPropertyValue<TProperty>(IExtenderProvider extender, string propertyName, ConfigurationNode extendee, TProperty propertyValue);

        /// <summary>
        /// Saves extended properties based off of an extender and property name into a KeyValueConfigurationCollection
        /// </summary>
        /// <typeparam name="TProperty">If the property is not an associated with an extender but with a specific class (property is not extended), 
        /// but loaded from a non-hierarchical app.config the types need not match.  As long as the property of TProperty to save up to
        /// is appropriate to convert back to the original type.</typeparam>
        /// <param name="extender">The extender provider making the property available.</param>
        /// <param name="propertyName">The name of the extended property.</param>
        /// <param name="converter">The converter to use to convert the object to a string.  If null uses ChangeType.</param>
        /// <returns>A collection of properties mapped to the node path relative to the root node</returns>
        KeyValueConfigurationCollection Save<TProperty>(IExtenderProvider extender, string propertyName, Converter<TProperty, string> converter);

        /// <summary>
        /// Loads extended properties from a KeyValueConfigurationCollection based off of an extender and property name.
        /// </summary>
        /// <typeparam name="TProperty">The type of the property to load.  All properties saved by the extender are saved as strings.</typeparam>
        /// <param name="extender">The extender making the property available.</param>
        /// <param name="propertyName">The name of the extended property.</param>
        /// <param name="hierarchy">The hierarchy where the node specified in the key of each Key/Value pair will reside.  In most cases
        /// when running nested testbeds each test bed will have an app.config file and the Key. e.g. For a valid key, LoggingBlock/CategorySourcesNode/Category General/Listeners
        /// in the case of the nested testbed &lt;testsection&gt;/LoggingBlock/CategorySourcesNode/Category General/Listeners, where &lt;testsection&gt; is the hierarchy.RootNode config node.</param>
        /// <param name="propertyValuesByNodePath">The collection of properties by node path.</param>
        /// <param name="converter">The converter to use to convert the string to an object.  If null uses ChangeType</param>
        void Load<TProperty>(IExtenderProvider extender, string propertyName, IConfigurationUIHierarchy hierarchy, KeyValueConfigurationCollection propertyValuesByNodePath, Converter<string, TProperty> converter);
    }

}
