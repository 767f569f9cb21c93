/*
 * Looks up an editor for a property type; descriptors treat null as none.
 */
using System;
using System.Drawing.Design;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public interface ITypeEditorService
	{
		UITypeEditor GetEditor(Type propertyType);
	}
}
