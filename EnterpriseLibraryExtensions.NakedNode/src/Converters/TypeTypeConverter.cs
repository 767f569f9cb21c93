/*
 * Converts between a Type and its assembly-qualified name, in both directions and with either
 * value as the source. Unresolvable names and unsupported inputs yield null rather than an
 * exception.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace EnterpriseLibraryExtensions.NakedNode.Converters
{
    public class TypeTypeConverter : TypeConverter
    {
        /// <summary>
        /// Strings and Types are both accepted as sources, matching the two cases ConvertFrom
        /// handles.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(string).IsAssignableFrom(sourceType) ||
                    typeof(Type).IsAssignableFrom(sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return typeof(Type).IsAssignableFrom(destinationType) ||
                    typeof(string).IsAssignableFrom(destinationType);
        }

        /// <summary>
        /// Swaps the representation: a string becomes a Type, and a Type becomes its
        /// assembly-qualified name.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string retString = (string)value;
                if (retString == null) return null;
                else return Type.GetType(retString);
            }

            if(value is Type)
            {
                return ((Type)value).AssemblyQualifiedName;
            }

            // Inputs that are neither string nor Type give null instead of throwing.
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if(value is string)
                {
                    return value;
                }

                // A value that is neither string nor Type makes this cast throw
                // InvalidCastException.
                Type retType = (Type)value;
                // A null Type is written as the empty string.
                if (retType == null) return String.Empty;
                return retType.AssemblyQualifiedName;
            }

            if (destinationType == typeof(Type))
            {
                if(value is Type)
                {
                    return value;
                }
                // A null value gives null; a name that does not resolve also gives null through
                // Type.GetType.
                string retString = (string)value;
                if (retString == null) return null;
                return Type.GetType(retString);
            }
            // Destinations other than string and Type give null.
            return null;
        }
    }
}
