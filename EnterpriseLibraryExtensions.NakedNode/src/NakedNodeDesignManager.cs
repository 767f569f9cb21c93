/*
 * Base design manager for wrapped-object nodes. It registers the shared designer services once per
 * container and offers a helper that copies property values by name between configuration
 * elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;
using System.Configuration;
using System.Windows.Forms;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class NakedNodeDesignManager : ConfigurationDesignManager
    {
        public override void Register(IServiceProvider serviceProvider)
        {
            // An existing IPropertyAttributeService is taken to mean all four services are
            // present, so a second Register call does not add them again.
            if (serviceProvider.GetService(typeof(IPropertyAttributeService)) == null)
            {
                // The provider must supply an IServiceContainer, or the AddService calls fail on
                // null.
                IServiceContainer container = (IServiceContainer)serviceProvider.GetService(typeof(IServiceContainer));

                container.AddService(typeof(IPropertyAttributeService), new PropertyAttributeService());
                container.AddService(typeof(ITypeConverterService), new TypeConverterService());
                container.AddService(typeof(INakedNodeFactory), new NakedNodeFactory());
                container.AddService(typeof(ITypeEditorService), new TypeEditorService());
            }
        }

        protected override void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, ConfigurationSection section)
        {
            // Adds nothing to the base behaviour; subclasses override it.
            base.OpenCore(serviceProvider, rootNode, section);
        }

        /// <summary>
        /// Copies the values of properties that both elements have by name. For example, if the
        /// source has a and b and the destination has b and c, only b is copied.
        /// </summary>
        protected void CreateClone(ConfigurationElement source, ConfigurationElement dest)
        {
            // Keyed by property name, this map holds the destination's properties.
            Dictionary<string, PropertyInformation> sourceMap = new Dictionary<string, PropertyInformation>();
            foreach (PropertyInformation prop in dest.ElementInformation.Properties)
            {
                sourceMap.Add(prop.Name, prop);
            }

            foreach (PropertyInformation pi in source.ElementInformation.Properties)
            {
                if (sourceMap.ContainsKey(pi.Name))
                {
                    sourceMap[pi.Name].Value = pi.Value;
                }
            }
        }
    }
}
