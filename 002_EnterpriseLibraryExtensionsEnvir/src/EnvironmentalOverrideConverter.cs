using System;
using System.Collections;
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
		private class ReflectionSurogateSelector : ISurrogateSelector
		{
			private class ReflectionSurogate : ISerializationSurrogate
			{
				private Type _t;
				private FieldInfo[] _fs;
				private PropertyInfo[] _ps;

				public ReflectionSurogate(Type t)
				{
					_t = t;
					_fs = _t.GetFields();
					_ps = _t.GetProperties();
				}

				public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
				{
					foreach (FieldInfo f in _fs)
					{
						info.AddValue(f.Name, f.GetValue(obj));
					}
					foreach (PropertyInfo p in _ps)
					{
						if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
						{
							info.AddValue(p.Name, p.GetValue(obj, new object[] {}));
						}
					}
				}

				public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
				{
					foreach (PropertyInfo p in _ps)
					{
						object o = info.GetValue(p.Name, p.PropertyType);
						if (o != null)
						{
							p.SetValue(obj, o, new object[] {});
						}
					}
					foreach (FieldInfo f in _fs)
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
				if (_surrogatesByType.ContainsKey(type))
				{
					selector = this;
					return (ISerializationSurrogate)_surrogatesByType[type];
				}
				else
				{
					if (!type.IsSerializable)
					{
						ISerializationSurrogate surrogate = new ReflectionSurogate(type);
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
		#endregion

		#region Methods

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.SurrogateSelector = new ReflectionSurogateSelector();
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String((string)value)))
            {
                return fmt.Deserialize(ms);
            }
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            BinaryFormatter fmt = new BinaryFormatter();
            fmt.SurrogateSelector = new ReflectionSurogateSelector();
            using (MemoryStream ms = new MemoryStream())
            {
                fmt.Serialize(ms, value);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

		#endregion

	}
}
