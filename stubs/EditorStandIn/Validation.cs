// Stand-in for the configuration editor's design-time API (not the editor itself): validation.
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation
{
    /// <summary>
    /// The validate command reports a property so marked whose value is null or empty.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredAttribute : Attribute
    {
    }

    public class ValidationError
    {
        public ValidationError(ConfigurationNode invalidItem, string propertyName, string message)
        {
            InvalidItem = invalidItem;
            Message = message;
        }

        public ConfigurationNode InvalidItem { get; private set; }
        public string Message { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}", InvalidItem.Path, Message);
        }
    }
}
