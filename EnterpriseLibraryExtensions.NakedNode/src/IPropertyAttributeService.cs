/*
 * Supplies extra attributes for properties, keyed by type and property name or applied to all
 * properties of a type.
 */
using System;
using System.Collections.Generic;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public interface IPropertyAttributeService
	{
		void AddAttributeForAllProperties(Type type, Attribute att);
		void AddAttributeForProperty(Type type, string propertyName, Attribute att);
		List<Attribute> GetAttributesForProperty(Attribute[] currentAttributes, Type type, string propertyName);
		void SetDefaultAttributes(Type type);
	}
}
