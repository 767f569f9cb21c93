/*
 * Maps configuration data types to the node types that edit them. A static scan of loaded
 * assemblies marked with ConfigurationDesignManagerAttribute registers each NakedConfigurationNode
 * subclass under its base class's first generic argument. Lookups try that map first, then a
 * generic NakedConfigurationNode<T> if the type has a parameterless constructor, and otherwise the
 * plain NakedConfigurationNode.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Collections.Generic;
using System.Reflection;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public class NakedNodeFactory : INakedNodeFactory
	{
		private static Dictionary<Type, Type> NakedNodeTypeByDataType;
		static NakedNodeFactory()
		{
			NakedNodeTypeByDataType = new Dictionary<Type, Type>();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetCustomAttributes(typeof(ConfigurationDesignManagerAttribute), true).Length > 0)
				{
					foreach (Type t in assembly.GetTypes())
					{
						// Only assemblies already loaded when the factory is first used are
						// scanned, and Add throws if two subclasses share a data type.
						if (typeof(NakedConfigurationNode).IsAssignableFrom(t) && t.BaseType.IsGenericType)
						{
							NakedNodeTypeByDataType.Add(t.BaseType.GetGenericArguments()[0], t);
						}
					}
				}
			}

		}

		public NakedConfigurationNode CreateNakedConfigurationNode(Type dataType)
		{
			return (NakedConfigurationNode)Activator.CreateInstance(NodeTypeForDataType(dataType));
		}

		public Type NodeTypeForDataType(Type dataType)
		{
			if (NakedNodeTypeByDataType.ContainsKey(dataType))
			{
				return NakedNodeTypeByDataType[dataType];
			}
			else if (dataType.GetConstructor(new Type[0]) != null)
			{
				return typeof(NakedConfigurationNode<>).MakeGenericType(new Type[] { dataType });
			}
			return typeof(NakedConfigurationNode);
		}

		public void SetNodeTypeForDataType(Type dataType, Type nodeType)
		{
			// Replaces any existing mapping, including scanned ones, and affects every factory
			// instance because the map is static.
			NakedNodeTypeByDataType[dataType] = nodeType;
		}

	}
}
