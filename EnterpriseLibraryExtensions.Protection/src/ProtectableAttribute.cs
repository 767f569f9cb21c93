/*
 * Marks a configuration node class as protectable and names the section ProtectionNode records
 * when that node's Protect property is set.
 */
using System;

namespace EnterpriseLibraryExtensions.Protection 
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple= false)]
	public sealed class ProtectableAttribute : Attribute
	{
		private readonly string _sectionName;
	
		public ProtectableAttribute(string sectionName)
		{
			_sectionName = sectionName;
		}

		public string SectionName
		{
			get { return _sectionName; }
		}
	}
}
