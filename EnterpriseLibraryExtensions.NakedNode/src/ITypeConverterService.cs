/*
 * Looks up a converter for a property type; descriptors treat null as none.
 */
using System;
using System.ComponentModel;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public interface ITypeConverterService
	{
		TypeConverter GetTypeConverterForType(Type type);
	}
}
