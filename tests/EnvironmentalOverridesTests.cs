/*
 * Tests environmental overrides. Once the root's Environmental Overrides command adds its node,
 * the selected node gets one grid row per environment, starting with "Overrides on Production
 * Environment". Choosing "Override properties" through that row's converter gives an object whose
 * own rows hold per-environment values. Saving keeps the main file's values and adds the overrides
 * section to it. It also writes, for each environment, an app.config with the overrides applied in
 * a folder named after that environment. The helpers below do these steps in order, and several
 * tests reopen the file to check that the choices and values come back.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnterpriseLibraryExtensions.EnvironmentalOverrides;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class EnvironmentalOverridesTests
    {
        private static PropertyDescriptor Overrides(EditorHost host, ConfigurationNode node)
        {
            // The environment rows are built only for the selected node, so the node is activated
            // before its properties are read.
            host.Window.ActivateNode(node);
            return TypeDescriptor.GetProperties(node).Cast<PropertyDescriptor>().Single(row => row.Name == "Overrides on Production Environment");
        }

        /// <summary>
        /// Adds the overrides node and gives the Production Environment row of the selected
        /// application settings.
        /// </summary>
        private static PropertyDescriptor AddOverrides(EditorHost host, out ConfigurationNode appSettings)
        {
            HostDriver.Click(host, host.Hierarchy.RootNode, "Environmental Overrides");
            appSettings = host.Hierarchy.RootNode.Nodes["Application Settings"];
            return Overrides(host, appSettings);
        }

        /// <summary>
        /// Overrides the application settings for Production Environment with "first" set to 10.
        /// </summary>
        private static PropertyDescriptor OverrideFirst(EditorHost host, out ConfigurationNode appSettings)
        {
            PropertyDescriptor overrides = AddOverrides(host, out appSettings);
            // The item rows appear only after Override properties is chosen, and each is named by
            // the item's index and key, as in "0. first".
            Choose(overrides, appSettings, "Override properties");
            object environment = overrides.GetValue(appSettings);
            TypeDescriptor.GetProperties(environment).Cast<PropertyDescriptor>().Single(row => row.DisplayName == "0. first").SetValue(environment, "10");
            return overrides;
        }

        private static void Choose(PropertyDescriptor overrides, ConfigurationNode node, string caption)
        {
            // Turns the caption into the row's value the way the grid does, with a context
            // carrying the node and the row, then stores that value on the node.
            overrides.SetValue(node, overrides.Converter.ConvertFrom(new HostDriver.Context(node, overrides), null, caption));
        }

        /// <summary>
        /// Overrides that system.web node for Production Environment, once the overrides node is added.
        /// </summary>
        private static object OverrideSystemWeb(EditorHost host, string section)
        {
            // Section nodes sit under the SystemWeb setting node with names such as Identity,
            // SessionState and Authentication.
            ConfigurationNode node = host.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes[section];
            PropertyDescriptor overrides = Overrides(host, node);
            Choose(overrides, node, "Override properties");
            return overrides.GetValue(node);
        }

        private static string[] AppSettings(string file)
        {
            // Reads each add element of the appSettings section as key=value, in file order, so
            // whole lists can be compared.
            return XDocument.Load(file).Root.Element("appSettings").Elements("add").Select(e => (string)e.Attribute("key") + "=" + (string)e.Attribute("value")).ToArray();
        }

        [Fact]
        public void AnOverriddenValueGoesToTheEnvironmentsFileAndComesBackOnReopen()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /><add key=\"second\" value=\"2\" /></appSettings>");
            EditorHost host = HostDriver.Start(file);
            ConfigurationNode appSettings;
            OverrideFirst(host, out appSettings);
            Assert.Empty(host.Save());

            // The node keeps its own value 1; only the environment carries 10.
            Assert.Equal("1", HostDriver.Row(appSettings, "0. first", "Value").GetValue(appSettings));
            Assert.Equal(new[] { "first=1", "second=2" }, AppSettings(file));
            Assert.NotNull(XDocument.Load(file).Root.Element("enterpriseLibraryExtensions.EnvironmentalOverrides"));
            // The Production Environment file sits in a folder of that name beside the main file
            // and holds every item: first overridden to 10 and second copied as 2.
            Assert.Equal(new[] { "first=10", "second=2" }, AppSettings(Path.Combine(Path.GetDirectoryName(file), "Production Environment", "app.config")));

            EditorHost reopened = HostDriver.Start(file);
            ConfigurationNode reopenedSettings = reopened.Hierarchy.RootNode.Nodes["Application Settings"];
            PropertyDescriptor reopenedOverrides = Overrides(reopened, reopenedSettings);
            object reopenedEnvironment = reopenedOverrides.GetValue(reopenedSettings);
            // On reopen the converter shows the stored choice, and the item row reads back 10.
            Assert.Equal("Override properties", reopenedOverrides.Converter.ConvertTo(reopenedEnvironment, typeof(string)));
            Assert.Equal("10", TypeDescriptor.GetProperties(reopenedEnvironment).Cast<PropertyDescriptor>().Single(row => row.DisplayName == "0. first").GetValue(reopenedEnvironment));
        }
    
        [Fact]
        public void AResetRowDropsItsOverrideAndLeavesTheNode()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>");
            EditorHost host = HostDriver.Start(file);
            // The protector is added so the test can check that an extender value on the same node
            // outlives the reset.
            HostDriver.Click(host, host.Hierarchy.RootNode, "Configuration Protector");
            ConfigurationNode appSettings;
            PropertyDescriptor overrides = OverrideFirst(host, out appSettings);
            PropertyDescriptor protect = HostDriver.Row(appSettings, "Protection", "Protect on Configuration Protector");
            protect.SetValue(appSettings, true);
            object environment = overrides.GetValue(appSettings);

            // Resetting every row of the environment object drops each override it stores.
            foreach (PropertyDescriptor row in TypeDescriptor.GetProperties(environment))
            {
                row.ResetValue(environment);
            }
            Assert.Empty(host.Save());

            // The protect value set on the node is still true after the override is reset and
            // saved.
            Assert.Equal(true, protect.GetValue(appSettings));
            // Rebuilt rows read what the override stores.
            object rebuilt = overrides.GetValue(appSettings);
            Assert.Equal("1", TypeDescriptor.GetProperties(rebuilt).Cast<PropertyDescriptor>().Single(row => row.DisplayName == "0. first").GetValue(rebuilt));
        }

        [Fact]
        public void AnOverriddenIdentityReopens()
        {
            string identity = "<identity impersonate=\"true\" userName=\"bob\" password=\"secret\" />";
            string file = TestFiles.WriteConfig("<system.web>" + identity + "</system.web>");
            EditorHost host = HostDriver.Start(file);
            HostDriver.Click(host, host.Hierarchy.RootNode, "Environmental Overrides");
            object environment = OverrideSystemWeb(host, "Identity");
            // Only UserName is overridden for the environment.
            TypeDescriptor.GetProperties(environment)["UserName"].SetValue(environment, "prod");
            Assert.Empty(host.Save());
            // Mono leaves the identity section out of the saved file (README); it is put back as the user has it.
            XDocument saved = XDocument.Load(file);
            saved.Root.Element("system.web").Add(XElement.Parse(identity));
            saved.Save(file);

            EditorHost reopened = HostDriver.Start(file);
            ConfigurationNode reopenedNode = reopened.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes["Identity"];
            object reopenedEnvironment = Overrides(reopened, reopenedNode).GetValue(reopenedNode);
            Assert.Equal("prod", TypeDescriptor.GetProperties(reopenedEnvironment)["UserName"].GetValue(reopenedEnvironment));
        }

        [Fact]
        public void OverriddenSessionStateAndFormsAreWrittenToTheEnvironmentsFileOnEverySave()
        {
            string file = TestFiles.WriteConfig("<system.web><sessionState mode=\"InProc\" timeout=\"30\" />" +
                "<authentication mode=\"Forms\"><forms loginUrl=\"signin.aspx\" timeout=\"20\" /></authentication></system.web>");
            EditorHost host = HostDriver.Start(file);
            HostDriver.Click(host, host.Hierarchy.RootNode, "Environmental Overrides");
            object environment = OverrideSystemWeb(host, "SessionState");
            // Both timeouts are TimeSpan values, and these sections write them in minutes, so 45
            // minutes is stored as "45".
            TypeDescriptor.GetProperties(environment)["Timeout"].SetValue(environment, TimeSpan.FromMinutes(45));
            object formsEnvironment = OverrideSystemWeb(host, "Authentication");
            TypeDescriptor.GetProperties(formsEnvironment)["Timeout"].SetValue(formsEnvironment, TimeSpan.FromMinutes(45));
            Assert.Empty(host.Save());
            // The second save checks that the environment's file is written again, not only on the
            // first save after the override.
            Assert.Empty(host.Save());

            XElement main = XDocument.Load(file).Root.Element("system.web");
            // The main file keeps the original 30 and 20, while the Production Environment file
            // gets 45 for both.
            Assert.Equal("30", (string)main.Element("sessionState").Attribute("timeout"));
            Assert.Equal("20", (string)main.Element("authentication").Element("forms").Attribute("timeout"));
            string environmentFile = Path.Combine(Path.GetDirectoryName(file), "Production Environment", "app.config");
            XElement production = XDocument.Load(environmentFile).Root.Element("system.web");
            Assert.Equal("45", (string)production.Element("sessionState").Attribute("timeout"));
            Assert.Equal("45", (string)production.Element("authentication").Element("forms").Attribute("timeout"));
        }

        private static string[] OverridesRows(ConfigurationNode node)
        {
            // Keeps only the rows of type EnvironmentalOverride and lists them by display name.
            return TypeDescriptor.GetProperties(node).Cast<PropertyDescriptor>().Where(row => row.PropertyType == typeof(EnvironmentalOverride)).Select(row => row.DisplayName).ToArray();
        }

        [Fact]
        public void ARemovedOverridesNodeLeavesTheFileWithItsDeclaration()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>");
            EditorHost host = HostDriver.Start(file);
            HostDriver.Click(host, host.Hierarchy.RootNode, "Environmental Overrides");
            Assert.Empty(host.Save());

            EditorHost reopened = HostDriver.Start(file);
            // Plain Remove on the reopened file's overrides node removes that node.
            HostDriver.Click(reopened, reopened.Hierarchy.RootNode.Nodes["Environmental Overrides"], "Remove");
            Assert.Empty(reopened.Save());

            // No text containing EnvironmentalOverrides remains, so the section and its
            // declaration are both gone, while the application settings stay.
            Assert.DoesNotContain("EnvironmentalOverrides", File.ReadAllText(file));
            Assert.Equal(new[] { "first=1" }, AppSettings(file));
            // A third open of the file finds no overrides node.
            Assert.Null(HostDriver.Start(file).Hierarchy.RootNode.Nodes["Environmental Overrides"]);
        }

        [Fact]
        public void OnlyTheSelectedOrdinaryNodeShowsARowPerEnvironment()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>"));
            ConfigurationApplicationNode root = host.Hierarchy.RootNode;
            HostDriver.Click(host, root, "Environmental Overrides");
            ConfigurationNode environments = root.Nodes["Environmental Overrides"];
            // The node's Environment command adds a second environment named Environment, which is
            // renamed here to Staging.
            HostDriver.Click(host, environments, "Environment");
            ConfigurationNode staging = environments.Nodes["Environment"];
            staging.Name = "Staging";
            ConfigurationNode appSettings = root.Nodes["Application Settings"];

            host.Window.ActivateNode(appSettings);
            // With Application Settings selected, it shows one row per environment, in this order.
            Assert.Equal(new[] { "Overrides on Production Environment", "Overrides on Staging" }, OverridesRows(appSettings));
            // While Application Settings is selected, the SystemWeb setting node shows none; the
            // root and an environment node show none even when selected.
            Assert.Empty(OverridesRows(root.Nodes["SystemWeb setting"]));
            host.Window.ActivateNode(root);
            Assert.Empty(OverridesRows(root));
            host.Window.ActivateNode(staging);
            Assert.Empty(OverridesRows(staging));
        }

        [Fact]
        public void AnEnvironmentWithoutConfigPathIsReported()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(""));
            HostDriver.Click(host, host.Hierarchy.RootNode, "Environmental Overrides");
            ConfigurationNode environments = host.Hierarchy.RootNode.Nodes["Environmental Overrides"];
            HostDriver.Click(host, environments, "Environment");

            // The new environment has no ConfigPath, so validation gives exactly this one error,
            // and setting a path clears all errors.
            Assert.Equal(new[] { "ConfigPath is required." }, host.Validate().Select(error => error.Message));
            ((EnvironmentNode)environments.Nodes["Environment"]).ConfigPath = "Test";
            Assert.Empty(host.Validate());
        }

        [Fact]
        public void KeysAndNamesAreNotOverridable()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>"));
            ConfigurationNode appSettings;
            PropertyDescriptor overrides = AddOverrides(host, out appSettings);
            Choose(overrides, appSettings, "Override properties");

            string[] rows = TypeDescriptor.GetProperties(overrides.GetValue(appSettings)).Cast<PropertyDescriptor>().Select(row => row.Name).ToArray();

            Assert.Contains("Value", rows);
            // The override's rows cover Value but leave out Key and Name.
            Assert.DoesNotContain("Key", rows);
            Assert.DoesNotContain("Name", rows);
        }

        [Fact]
        public void AUseParentChoiceStoresAndSavesNothing()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>");
            EditorHost host = HostDriver.Start(file);
            ConfigurationNode appSettings;
            PropertyDescriptor overrides = OverrideFirst(host, out appSettings);

            // Switching back to "Dont override properties" drops the stored override of first.
            Choose(overrides, appSettings, "Dont override properties");
            Assert.Empty(host.Save());

            Assert.Equal("Dont override properties", overrides.Converter.ConvertTo(overrides.GetValue(appSettings), typeof(string)));
            // The main file's overridesByPath element has no entries, and the environment's file
            // holds first at the node's own value 1.
            Assert.Empty(XDocument.Load(file).Root.Descendants("overridesByPath").Elements());
            Assert.Equal(new[] { "first=1" }, AppSettings(Path.Combine(Path.GetDirectoryName(file), "Production Environment", "app.config")));
        }
    }
}
