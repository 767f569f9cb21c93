/*
 * Lets a property grid edit Encoding values. It offers a drop-down of common encodings, still
 * accepts typed names, turns a name into an Encoding, and turns an Encoding back into its body
 * name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Globalization;

namespace EnterpriseLibraryExtensions.NakedNode
{
	class EncodingTypeConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<Encoding> values = new List<Encoding>();
			values.Add(Encoding.ASCII);
			values.Add(Encoding.Unicode);
			values.Add(Encoding.UTF32);
			values.Add(Encoding.UTF7);
			values.Add(Encoding.UTF8);
			// Encoding.Default is added only when it is not already one of the five above, so the
			// list has no duplicate.
			if (!values.Contains(Encoding.Default))
				values.Add(Encoding.Default);
			return new StandardValuesCollection(values.ToArray());
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Returning false lets the user type an encoding name that is not in the list.
			return false;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(Encoding);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string val = (string)value;
			// A null or empty name maps to Encoding.Default instead of being passed to
			// GetEncoding, which throws for names it does not know.
			if (val == null || val.Length == 0)
				return Encoding.Default;
			return Encoding.GetEncoding(val);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				Encoding encoding = (Encoding)value;
				// BodyName is what goes back to the grid; for example, UTF8 gives "utf-8", which
				// GetEncoding accepts on the way back in.
				return encoding.BodyName;
			}
			if (destinationType == typeof(Encoding))
			{
				return value;
			}
			return null;
		}
	}
}
