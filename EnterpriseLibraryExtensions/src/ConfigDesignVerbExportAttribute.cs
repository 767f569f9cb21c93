using System;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Exports a designer verb type from its assembly; DesignerVerbLoader creates one instance of
    /// each exported type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ConfigDesignVerbExportAttribute : Attribute
    {
        private readonly Type _configDesignVerb;

        public ConfigDesignVerbExportAttribute(Type configDesignVerb)
        {
            _configDesignVerb = configDesignVerb;
        }

        public Type ConfigDesignVerb
        {
            get { return _configDesignVerb; }
        }
    }
}
