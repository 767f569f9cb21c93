/*
 * Converts between TimeSpan values and property-grid text. GetStandardValues feeds the drop-down,
 * ConvertFrom parses typed or picked text, and ConvertTo formats values back, with the
 * "Infinitive" text handled on both sides so TimeSpan.MaxValue survives a round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace EnterpriseLibraryExtensions.NakedNode
{
    /// <summary>
    /// Offers common durations in a drop-down while still allowing free text. TimeSpan.MaxValue is
    /// shown as "Infinitive".
    /// </summary>
    class TimeSpanTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The entries are zero, one second, one minute, five minutes, ten minutes, one hour
            // and MaxValue; for example, new TimeSpan(0, 5, 0) is shown as "00:05:00".
            return new StandardValuesCollection(new List<TimeSpan> { TimeSpan.Zero, new TimeSpan(0, 0, 1), new TimeSpan(0, 1, 0), new TimeSpan(0, 5, 0), new TimeSpan(0, 10, 0), new TimeSpan(1, 0, 0), TimeSpan.MaxValue }.ToArray());
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning false lets the user type durations not in the list, such as "00:00:30".
            return false;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(TimeSpan);
        }

        /// <summary>
        /// Text that cannot be parsed, null included, is refused with a FormatException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string retString = (string)value;
            // This exact, case-sensitive match must run before TryParse, because the parser does
            // not read "Infinitive".
            if (retString == "Infinitive") return TimeSpan.MaxValue;

            TimeSpan ret = TimeSpan.Zero;
            // For example, "1:30" parses as one hour thirty minutes.
            if (!TimeSpan.TryParse(retString, out ret)) throw new FormatException(string.Format("'{0}' is not a valid time span.", retString));
            return ret;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Throws NullReferenceException when value is null.
            if (destinationType.IsAssignableFrom(value.GetType())) return value;
            // Reached only for non-TimeSpan destinations such as string; one hour formats as
            // "01:00:00".
            if (typeof(TimeSpan).IsAssignableFrom(value.GetType()))
            {
                TimeSpan retVal = (TimeSpan)value;
                if (retVal == TimeSpan.MaxValue) return "Infinitive";
                return retVal.ToString();
            }
            // Any other value type gives null instead of deferring to the base converter.
            return null;
        }
    }
}
