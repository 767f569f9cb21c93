/*
 * Defines the designer tree node that holds one Password value. The value appears in the property
 * grid under General, is edited with PasswordEditor and is marked required. Name is fixed to
 * "Password" and is read-only, so every such node shows the same label.
 */
namespace EnterpriseLibraryExtensions.PasswordParameter
{
    using System.ComponentModel;
    using System.Drawing.Design;

    using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
    using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

    [NodeInformation(typeof(PasswordParameterNode), "PasswordParameterNodeInfoHtml", "PasswordParameterNodeInfoTitle", typeof(Properties.Resources))]
    [Image(typeof(PasswordParameterNode))]
    [SelectedImage(typeof(PasswordParameterNode))]
    public class PasswordParameterNode : ConfigurationNode
    {
        public const string PasswordNodeName = "Password";
        private Password _value;

        public PasswordParameterNode()
        {
        }

        /// <summary>
        /// Wraps the given string in a Password. The parameterless constructor leaves Value null
        /// until the editor sets it.
        /// </summary>
        public PasswordParameterNode(string value)
        {
            _value = new Password(value);
        }


        [SRDescription("PasswordProperty", typeof(Properties.Resources))]
        [SRCategory("General", typeof(Properties.Resources))]
        [Editor(typeof(PasswordEditor), typeof(UITypeEditor))]
        [Required]
        public Password Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        [ReadOnly(true)]
        public override string Name
        {
            get { return PasswordNodeName; }
        }
    }
}
