/*
 * Tests the Configuration Protector. Marking a node's Protect row makes Save write that node's
 * section encrypted with the default protected-configuration provider and list the section in the
 * protector's own section. The tests read the encrypted file back through ConfigurationManager and
 * check the Protect row after reopening. They also cover unmarking, which section each node maps
 * to, and a repeated save that leaves an already protected file unchanged.
 */
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using EnterpriseLibraryExtensions.Protection;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.Xml.Linq;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class ProtectionTests
    {
        private static PropertyDescriptor Protect(EditorHost host, ConfigurationNode node)
        {
            // The Protect row exists only on the selected node, so the node is activated first.
            host.Window.ActivateNode(node);
            return TypeDescriptor.GetProperties(node).Cast<PropertyDescriptor>().Single(row => row.Name == "Protect on Configuration Protector");
        }

        /// <summary>
        /// Adds the protector, marks the application settings and saves.
        /// </summary>
        private static EditorHost SaveProtected(string file)
        {
            EditorHost host = HostDriver.Start(file);
            HostDriver.Click(host, host.Hierarchy.RootNode, "Configuration Protector");
            ConfigurationNode appSettings = host.Hierarchy.RootNode.Nodes["Application Settings"];
            Protect(host, appSettings).SetValue(appSettings, true);
            Assert.Empty(host.Save());
            // The host is returned so a test can save its hierarchy again.
            return host;
        }

        [Fact]
        public void AProtectedSectionIsSavedEncryptedAndReadsBack()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>");

            SaveProtected(file);

            XElement saved = XDocument.Load(file).Root.Element("appSettings");
            Assert.Equal(ProtectedConfiguration.DefaultProvider, (string)saved.Attribute("configProtectionProvider"));
            // No add element remains in plain form in the saved section.
            Assert.Empty(saved.Elements("add"));
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = file;
            // Opening the file with the .NET configuration API decrypts the section, so the item
            // reads back 1.
            AppSettingsSection read = (AppSettingsSection)ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).GetSection("appSettings");
            Assert.Equal("1", read.Settings["first"].Value);

            EditorHost reopened = HostDriver.Start(file);
            ConfigurationNode reopenedSettings = reopened.Hierarchy.RootNode.Nodes["Application Settings"];
            // The reopened node reads Protect as true from what the save recorded.
            Assert.Equal(true, Protect(reopened, reopenedSettings).GetValue(reopenedSettings));
        }
    
        [Fact]
        public void AReopenedFileSavesAgainWithProtectChanged()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>");
            SaveProtected(file);
            EditorHost reopened = HostDriver.Start(file);
            ConfigurationNode appSettings = reopened.Hierarchy.RootNode.Nodes["Application Settings"];

            Protect(reopened, appSettings).SetValue(appSettings, false);
            Assert.Empty(reopened.Save());

            // After unmarking, the protector's section keeps no add entries, so no section is
            // listed for protection.
            Assert.Empty(XDocument.Load(file).Root.Element(ProtectionSettings.SectionName).Descendants("add"));
        }

        [Fact]
        public void TheSectionNameComesFromTheAttributeOrTheMapAndOtherNodesAreIgnored()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>"));
            ConfigurationApplicationNode root = host.Hierarchy.RootNode;
            HostDriver.Click(host, root, "Configuration Protector");
            HostDriver.Click(host, root, "Environmental Overrides");
            ProtectionNode protector = (ProtectionNode)root.Nodes["Configuration Protector"];
            IExtenderStorageService storage = (IExtenderStorageService)host.Services.GetService(typeof(IExtenderStorageService));

            foreach (string name in new[] { "Application Settings", "Environmental Overrides", "SystemWeb setting" })
            {
                // Each node is marked through SetProtect directly, without the grid.
                protector.SetProtect(root.Nodes[name], true);
            }

            // Application Settings is stored under its section name appSettings, and the overrides
            // node under the overrides section's name.
            Assert.Equal("appSettings", storage.GetExtendedPropertyValue<string>(protector, ProtectionNode.ProtectProperty, root.Nodes["Application Settings"]));
            Assert.Equal("enterpriseLibraryExtensions.EnvironmentalOverrides", storage.GetExtendedPropertyValue<string>(protector, ProtectionNode.ProtectProperty, root.Nodes["Environmental Overrides"]));
            // The SystemWeb setting node maps to no section, so its mark is ignored and GetProtect
            // gives false.
            Assert.False(protector.GetProtect(root.Nodes["SystemWeb setting"]));
        }

        [Fact]
        public void ASectionAlreadyProtectedByTheSameProviderIsNotWrittenAgain()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /></appSettings>");
            EditorHost host = SaveProtected(file);
            string protectedFile = File.ReadAllText(file);

            // Only the hierarchy-saved listeners run: the protector finds its section protected.
            host.Managers.Clear();
            // Saving the hierarchy again makes the protector find appSettings already protected by
            // the same provider.
            host.Hierarchy.Save();

            // The text matches the first save character for character, and the section still reads
            // as protected.
            Assert.Equal(protectedFile, File.ReadAllText(file));
            Assert.True(new FileConfigurationSource(file).GetSection("appSettings").SectionInformation.IsProtected);
        }
    }
}
