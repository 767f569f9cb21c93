/*
 * Tests the Password rows. The identity section's string password is hidden and shown instead as a
 * Password row, which masks its text and is edited through PasswordEditor. A password parameter
 * node must have a value before validation passes.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Web.Configuration;
using EnterpriseLibraryExtensions.NakedNode;
using EnterpriseLibraryExtensions.PasswordParameter;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class PasswordTests
    {
        private static PropertyDescriptor PasswordRow(ConfigurationNode node)
        {
            // Two rows are named Password; the property type picks the Password one over the
            // hidden string one.
            return TypeDescriptor.GetProperties(node).Cast<PropertyDescriptor>().Single(row => row.Name == "Password" && row.PropertyType == typeof(Password));
        }

        [Fact]
        public void TheIdentityPasswordShowsMaskedAndIsSetThroughThePasswordEditor()
        {
            string file = TestFiles.WriteConfig("<system.web><identity impersonate=\"true\" userName=\"bob\" password=\"first-secret\" /></system.web>");
            EditorHost host = HostDriver.Start(file);
            NakedConfigurationNode identity = (NakedConfigurationNode)host.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes["Identity"];
            PropertyDescriptor password = PasswordRow(identity);

            Assert.False(TypeDescriptor.GetProperties(identity).Cast<PropertyDescriptor>().Single(row => row.Name == "Password" && row.PropertyType == typeof(string)).IsBrowsable);
            Assert.IsType<PasswordEditor>(password.GetEditor(typeof(UITypeEditor)));
            // The converter shows a row of asterisks rather than the stored text.
            Assert.Equal("***********", password.Converter.ConvertToString(password.GetValue(identity)));

            password.SetValue(identity, new Password("second-secret"));
            // Setting the Password row writes its text through to the IdentitySection held by the
            // node.
            Assert.Equal("second-secret", ((IdentitySection)identity.TheObject).Password);
            Assert.Empty(host.Save());
        }

        [Fact]
        public void APasswordParameterWithoutValueIsReported()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(""));
            PasswordParameterNode parameter = new PasswordParameterNode();
            host.Hierarchy.RootNode.AddNode(parameter);

            // A new parameter node is named Password, and its name is read-only.
            Assert.Equal("Password", parameter.Name);
            Assert.True(TypeDescriptor.GetProperties(parameter)["Name"].IsReadOnly);
            Assert.IsType<PasswordEditor>(TypeDescriptor.GetProperties(parameter)["Value"].GetEditor(typeof(UITypeEditor)));
            // Its menu holds only Validate and Remove.
            Assert.Equal(new[] { "Validate", "Remove" }, HostDriver.MenuOf(host, parameter));
            // Without a value the node is reported; once Value is set, the host has no errors
            // left.
            Assert.Equal(new[] { "Value is required." }, host.Validate().Where(error => error.InvalidItem == parameter).Select(error => error.Message));
            parameter.Value = new Password("secret");
            Assert.Empty(host.Validate());
        }
    }
}
