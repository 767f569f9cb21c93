/*
 * Maps a property type to the UI editor used for it, seeded with the type picker for Type and the
 * password editor for Password.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class TypeEditorService : Dictionary<Type, System.Drawing.Design.UITypeEditor>, ITypeEditorService
    {
        public TypeEditorService()
        {
            this.Add(typeof(Type), new TypeSelectorEditor());
            this.Add(typeof(EnterpriseLibraryExtensions.PasswordParameter.Password), new EnterpriseLibraryExtensions.PasswordParameter.PasswordEditor());
        }

        #region ITypeEditorService Members

        public System.Drawing.Design.UITypeEditor GetEditor(Type propertyType)
        {
            // Matches the exact type only; derived types and unregistered types give null.
            if (this.ContainsKey(propertyType)) return this[propertyType];
            return null;
        }

        #endregion
    }
}
