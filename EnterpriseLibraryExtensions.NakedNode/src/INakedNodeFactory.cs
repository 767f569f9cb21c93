/*
 * Maps configuration data types to node types and builds a NakedConfigurationNode for a data type.
 */
using System;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public interface INakedNodeFactory
	{
		NakedConfigurationNode CreateNakedConfigurationNode(Type dataType);
		Type NodeTypeForDataType(Type dataType);
		void SetNodeTypeForDataType(Type dataType, Type nodeType);
	}
}
