/*
 * Marks a property to be shown as another type, together with the converter that maps the stored
 * value to and from that type.
 */
using System;

namespace EnterpriseLibraryExtensions.NakedNode
{
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class TypeAttribute : Attribute
	{
		private readonly Type _type;
		private readonly Type _typeConverter;

		public TypeAttribute(Type type, Type typeConverter)
		{
			_type = type;
			_typeConverter = typeConverter;
		}

		public Type Type
		{
			get
			{
				return _type;
			}
		}

		public Type TypeConverter
		{
			get
			{
				return _typeConverter;
			}
		}
	}
}
