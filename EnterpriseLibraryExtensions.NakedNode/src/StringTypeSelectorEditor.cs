/*
 * Lets a string property that holds a type name be edited with the type picker. The text is
 * resolved to a Type before the picker opens, and the chosen Type is written back as its
 * assembly-qualified name.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.ComponentModel;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class StringTypeSelectorEditor : TypeSelectorEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The optional DefaultAssemblyStringAttribute on the property passes the text through
            // its FixTypeString before resolving.
            DefaultAssemblyStringAttribute defaultAssemblyAttribute = context.PropertyDescriptor.Attributes[typeof(DefaultAssemblyStringAttribute)] as DefaultAssemblyStringAttribute;
            string startValueString = value == null ? null : value.ToString();
            if (defaultAssemblyAttribute != null)
            {
                startValueString = defaultAssemblyAttribute.FixTypeString(startValueString);
            }
            // A name that does not resolve gives a null start type.
            Type startValue = value == null ? null : Type.GetType(startValueString);
            Type retType = (Type)base.EditValue(context, provider, startValue);
            // A cancelled picker answers its start value, so the text is left as it was.
            if (retType == startValue) return value;
            // Picking no type clears the value.
            if (retType == null) return null;
            return retType.AssemblyQualifiedName;
        }
    }
}
