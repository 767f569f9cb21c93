/*
 * Converts an object to a base64 string of its BinaryFormatter bytes and back, acting as a
 * TypeConverter. Both directions install a ReflectionSurrogateSelector. Types that are not marked
 * serializable are therefore written and read as their public fields and their read-write,
 * non-indexed properties. ConvertFrom also sets OverrideTypesBinder, which admits only a fixed set
 * of types and throws on any other. Each call builds a fresh formatter and selector, so no state
 * is shared between conversions.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    internal class EnvironmentalOverrideConverter : TypeConverter
    {
		#region Private Classes
		/// <summary>
		/// Hands out one cached ReflectionSurrogate per non-serializable type. For serializable
		/// types it returns null along with the next selector, which leaves the formatter's normal
		/// handling in place.
		/// </summary>
		private class ReflectionSurrogateSelector : ISurrogateSelector
		{
			/// <summary>
			/// Copies an object's state by member name through reflection. The field and property
			/// lists are fetched once per type, in the constructor, and cover only public members.
			/// </summary>
			private class ReflectionSurrogate : ISerializationSurrogate
			{
				private Type _type;
				private FieldInfo[] _fields;
				private PropertyInfo[] _properties;

				public ReflectionSurrogate(Type type)
				{
					_type = type;
					_fields = _type.GetFields();
					_properties = _type.GetProperties();
				}

				public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
				{
					foreach (FieldInfo f in _fields)
					{
						info.AddValue(f.Name, f.GetValue(obj));
					}
					foreach (PropertyInfo p in _properties)
					{
						// Only readable and writable properties without index parameters are
						// stored. SetObjectData applies the same filter, so each stored name has a
						// matching setter when the object is read back.
						if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
						{
							info.AddValue(p.Name, p.GetValue(obj, new object[] {}));
						}
					}
				}

				public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
				{
					foreach (PropertyInfo p in _properties)
					{
						if (!(p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)) continue;
						// Properties are restored before fields. A null stored value is skipped,
						// so the member keeps its current value. A name missing from the info
						// makes GetValue throw a SerializationException.
						object o = info.GetValue(p.Name, p.PropertyType);
						if (o != null)
						{
							p.SetValue(obj, o, new object[] {});
						}
					}
					foreach (FieldInfo f in _fields)
					{
						object o = info.GetValue(f.Name, f.FieldType);
						if (o != null)
						{
							f.SetValue(obj, o);
						}
					}
					return obj;
				}
			}

			private ISurrogateSelector _nextSelector;
			private Hashtable _surrogatesByType = new Hashtable();

			public void ChainSelector(ISurrogateSelector selector)
			{
				_nextSelector = selector;
			}

			public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
			{
				// A type seen before reuses its cached surrogate. For example, the first request
				// for a non-serializable type creates and stores a surrogate, and every later
				// request for that type takes this branch.
				if (_surrogatesByType.ContainsKey(type))
				{
					selector = this;
					return (ISerializationSurrogate)_surrogatesByType[type];
				}
				else
				{
					// Serializable types get no surrogate here. The next selector decides instead,
					// and it stays null unless ChainSelector was called.
					if (!type.IsSerializable)
					{
						ISerializationSurrogate surrogate = new ReflectionSurrogate(type);
						_surrogatesByType[type] = surrogate;
						selector = this;
						return surrogate;
					}
				}
				selector = _nextSelector;
				return null;
			}

			public ISurrogateSelector GetNextSelector()
			{
				return _nextSelector;
			}
		}

		/// <summary>
		/// Binds only the types that ConvertTo writes for an override: the override and its table, and
		/// the values of the properties it copies (simple values and enums, versions, types, string
		/// lists, cultures, encodings, and the add-ins' own values that the reflection surrogate
		/// fills). Any other type in the text is refused.
		/// </summary>
		private class OverrideTypesBinder : SerializationBinder
		{
			/// <summary>
			/// UnitySerializationHolder is the type BinaryFormatter writes for Type values, so
			/// listing it lets Type-valued properties through.
			/// </summary>
			private static readonly Type[] _valueTypes = { typeof(EnvironmentalOverride), typeof(Hashtable), typeof(ArrayList), typeof(StringCollection), typeof(Version), Type.GetType("System.UnitySerializationHolder") };

			public override Type BindToType(string assemblyName, string typeName)
			{
				// throwOnError is true, so a name that cannot be resolved throws before any of the
				// checks below run.
				Type type = Type.GetType(typeName + ", " + assemblyName, true);
				// Types derived from Encoding pass from any assembly. Other types pass only if
				// they sit in System.Text or System.Globalization within the core library
				// assembly.
				bool textOrGlobalization = typeof(System.Text.Encoding).IsAssignableFrom(type) || (type.Assembly == typeof(object).Assembly && (type.Namespace == "System.Text" || type.Namespace == "System.Globalization"));
				bool addInValue = !type.IsSerializable && type.Namespace != null && type.Namespace.StartsWith("EnterpriseLibraryExtensions.");
				// Any type that matches none of these tests reaches the throw, which stops
				// deserialization at the first type not on the list.
				if (type.IsPrimitive || type.IsEnum || Array.IndexOf(_valueTypes, type) >= 0 || textOrGlobalization || addInValue)
					return type;
				throw new SerializationException(string.Format("The type {0} is not allowed in an environmental override.", typeName));
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Claims every source type, but ConvertFrom casts the value to string, so any other input
		/// throws InvalidCastException.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.SurrogateSelector = new ReflectionSurrogateSelector();
            fmt.Binder = new OverrideTypesBinder();
            // Text that is not valid base64 makes FromBase64String throw a FormatException before
            // deserialization starts.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String((string)value)))
            {
                return fmt.Deserialize(ms);
            }
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        /// <summary>
        /// destinationType is never consulted, so the result is a base64 string whatever type was
        /// asked for.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.SurrogateSelector = new ReflectionSurrogateSelector();
            using (MemoryStream ms = new MemoryStream())
            {
                fmt.Serialize(ms, value);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

		#endregion

	}
}
