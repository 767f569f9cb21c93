/*
 * Maps property types to converters and is preloaded with TimeSpan and Encoding. An unlisted type
 * yields null, so descriptors fall back to an attribute-named converter or the default one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;

namespace EnterpriseLibraryExtensions.NakedNode
{
	public class TypeConverterService : Dictionary<Type, TypeConverter>, ITypeConverterService
	{
		public TypeConverterService()
		{
			Add(typeof(TimeSpan), new TimeSpanTypeConverter());
			Add(typeof(Encoding), new EncodingTypeConverter());
		}

		#region ITypeConverterService Members

		public TypeConverter GetTypeConverterForType(Type type)
		{
			if (ContainsKey(type))
				return this[type];
			return null;
		}

		#endregion

	}
}
