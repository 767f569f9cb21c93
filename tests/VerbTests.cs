/*
 * Checks the context-menu verbs the host builds for nodes. Collection nodes get item verbs, nodes
 * of system configuration types get a documentation verb, and loading the verbs again does not
 * duplicate them in a later host.
 */
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class VerbTests
    {
        /// <summary>
        /// Gives both a key/value collection with two items and a non-collection pages node.
        /// </summary>
        private const string File =
            "<appSettings><add key=\"first\" value=\"1\" /><add key=\"second\" value=\"2\" /></appSettings>" +
            "<system.web><pages theme=\"blue\" /></system.web>";

        [Fact]
        public void CollectionNodesOfferItemVerbsAndSystemTypedNodesTheDocumentationVerb()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(File));
            ConfigurationApplicationNode root = host.Hierarchy.RootNode;
            ConfigurationNode appSettings = root.Nodes["Application Settings"];
            ConfigurationNode pages = root.Nodes["SystemWeb setting"].Nodes["Pages"];

            // Each item gets its own Remove verb, labelled with index and key in collection order,
            // after Add new Item.
            Assert.Equal(new[] { "Validate", "Remove", "Add new Item", "Remove 0. first", "Remove 1. second", "Documentation on MSDN" }, HostDriver.MenuOf(host, appSettings));
            Assert.Contains("Documentation on MSDN", HostDriver.MenuOf(host, pages));
            Assert.DoesNotContain("Add new Item", HostDriver.MenuOf(host, pages));
            // The application root gets no documentation verb, and pages, not being a collection,
            // gets no Add new Item.
            Assert.DoesNotContain("Documentation on MSDN", HostDriver.MenuOf(host, root));

            // No browser starts here; the verb swallows that failure.
            HostDriver.Click(host, pages, "Documentation on MSDN");
        }

        [Fact]
        public void VerbsAreLoadedOncePerProcess()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(File));
            // A second load in the same process must not add the verbs again, so the next host's
            // menu holds Add new Item exactly once.
            DesignerVerbLoader.DoLoad(host.Services);
            EditorHost second = HostDriver.Start(TestFiles.WriteConfig(File));

            Assert.Single(HostDriver.MenuOf(second, second.Hierarchy.RootNode.Nodes["Application Settings"]), text => text == "Add new Item");
        }
    }
}
