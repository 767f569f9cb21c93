/*
 * Marks a property with a single flag, RefreshPropertyGridOnSet, which is fixed by the
 * constructor; a property can carry the attribute at most once.
 */
using System;

namespace EnterpriseLibraryExtensions.NakedNode
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
	public sealed class RefreshPropertyGridAttribute : Attribute
	{
		private readonly bool _refreshPropertyGridOnSet;

		public RefreshPropertyGridAttribute(bool refreshPropertyGridOnSet)
		{
			this._refreshPropertyGridOnSet = refreshPropertyGridOnSet;
		}

		public bool RefreshPropertyGridOnSet
		{
			get { return this._refreshPropertyGridOnSet; }
		}
	}
}
