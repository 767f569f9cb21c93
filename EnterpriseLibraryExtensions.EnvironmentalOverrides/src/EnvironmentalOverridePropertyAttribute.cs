using System;

namespace EnterpriseLibraryExtensions.EnvironmentalOverrides
{
    /// <summary>
    /// Marks whether a property can take an environmental override; properties marked false are
    /// left out of the override rows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class EnvironmentalOverridePropertyAttribute : Attribute
    {
        private readonly bool _canOverride;

        public EnvironmentalOverridePropertyAttribute(bool canOverride)
        {
            _canOverride = canOverride;
        }

        public bool CanOverride
        {
            get { return _canOverride; }
        }
    }
}
