/*
 * Checks that opening a file through a new EditorHost loads each design manager in the order of
 * EditorHost.PartAssemblyNames, with this library's manager at the front, and that the parts build
 * their nodes from the file's sections. This test calls Open itself rather than going through
 * HostDriver.Start.
 */
using System.Collections.Generic;
using System.Linq;
using EnterpriseLibraryExtensions.NakedNode;
using EnterpriseLibraryExtensions.SystemWeb;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class StartTests
    {
        [Fact]
        public void HostRegistersEveryPartCoreFirstAndOpensANodePerPartInTheFile()
        {
            string file = TestFiles.WriteConfig(
                "<appSettings><add key=\"first\" value=\"1\" /><add key=\"second\" value=\"2\" /></appSettings>" +
                "<system.web><customErrors mode=\"On\"><error statusCode=\"404\" redirect=\"notfound.aspx\" /></customErrors></system.web>");

            EditorHost host = new EditorHost();
            host.Open(file);

            // The next assertion compares assembly names in order, so together the two pin both
            // the order of the parts and the exact type at the front of the list.
            Assert.IsType<EnterpriseLibraryExtensionsDesignManager>(host.Managers[0]);
            Assert.Equal(EditorHost.PartAssemblyNames, host.Managers.Select(manager => manager.GetType().Assembly.GetName().Name));
            List<string> applicationCommands = new List<string>();
            ((IUICommandService)host.Services.GetService(typeof(IUICommandService))).ForEach(typeof(ConfigurationApplicationNode), command => applicationCommands.Add(command.Text));
            Assert.Equal(new[] { "Environmental Overrides", "Application Settings", "Configuration Protector", "SystemWeb Settings" }, applicationCommands);

            ConfigurationApplicationNode root = host.Hierarchy.RootNode;
            KeyValueCollectionNode appSettings = (KeyValueCollectionNode)root.Nodes["Application Settings"];
            // The items of the key/value collection keep the document order of the add elements.
            Assert.Equal(new[] { "first", "second" }, appSettings.Collection.Cast<CollectionItem>().Select(item => item["key"]));
            SystemWebSectionGroupNode systemWeb = root.Nodes.OfType<SystemWebSectionGroupNode>().Single();
            CustomErrorsSectionNode customErrors = (CustomErrorsSectionNode)systemWeb.Nodes["CustomErrors"];
            // Comparing with the number 404 rather than the string from the file checks that the
            // attribute was read as a typed value.
            Assert.Equal(404, customErrors.Collection.Cast<CollectionItem>().Single()["statusCode"]);
        }
    }
}
