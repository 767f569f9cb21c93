/*
 * Converts a CultureInfo to its name and a culture name back to a CultureInfo; every other pairing
 * throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace EnterpriseLibraryExtensions.NakedNode
{
    public class CultureInfoStringConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if(value is CultureInfo)
            {
                return ((CultureInfo)value).Name;
            }

            throw new NotSupportedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object ret;
            if (value is string && destinationType == typeof(CultureInfo))
            {
                try
                {
                    // An unrecognised culture name makes the constructor throw; the catch turns
                    // that into a null result.
                    ret = new CultureInfo((string)value);
                }
                catch
                {
                    ret = null;
                }
                return ret;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Only CultureInfo sources are accepted; CanConvertTo is not overridden and keeps the
        /// StringConverter behaviour.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return typeof(CultureInfo).IsAssignableFrom(sourceType);
        }
    }
}
