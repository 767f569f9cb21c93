/*
 * Checks the extender storage service, which keeps a value for each extender, property name and
 * node. Save turns these values into a KeyValueConfigurationCollection keyed by each node's path
 * below the root. Load maps those paths back to nodes, and it holds on to a path until a node with
 * that path joins the hierarchy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration;
using EnterpriseLibraryExtensions;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EnterpriseLibraryExtensions.Tests
{
    public class CoreTests
    {
        private class Extender : IExtenderProvider
        {
            /// <summary>
            /// Accepting every object lets the extender apply to any node the tests use.
            /// </summary>
            public bool CanExtend(object extendee)
            {
                return true;
            }
        }

        /// <summary>
        /// Nests each name under the previous one below a root named App, so ("Logging", "General")
        /// builds the node /App/Logging/General.
        /// </summary>
        private static ConfigurationUIHierarchy Hierarchy(params string[] childNames)
        {
            ConfigurationApplicationNode root = new ConfigurationApplicationNode("App");
            ConfigurationUIHierarchy hierarchy = new ConfigurationUIHierarchy(root, new ServiceContainer(), new List<ConfigurationDesignManager>());
            ConfigurationNode parent = root;
            foreach (string name in childNames)
            {
                ConfigurationNode child = new ConfigurationNode(name);
                parent.AddNode(child);
                parent = child;
            }
            return hierarchy;
        }

        [Fact]
        public void ExtenderValuesAreSavedAsRootRelativePathsAndLoadedOntoTheSameNodes()
        {
            ConfigurationUIHierarchy hierarchy = Hierarchy("Logging", "General");
            ConfigurationNode general = hierarchy.FindNodeByPath("/App/Logging/General");
            Extender extender = new Extender();
            ExtenderStorageService storage = new ExtenderStorageService(null);
            storage.SetExtendedPropertyValue(extender, "Protect", general, "loggingConfiguration");

            KeyValueConfigurationCollection saved = storage.Save<string>(extender, "Protect", null);

            // The key leaves out the root's name, so /App/Logging/General is stored as
            // /Logging/General, with the stored text as its value.
            Assert.Equal(new[] { "/Logging/General" }, saved.AllKeys);
            ExtenderStorageService reloaded = new ExtenderStorageService(null);
            // A new service loads the saved pairs, so the value found on general comes from the
            // path alone.
            reloaded.Load<string>(extender, "Protect", hierarchy, saved, null);
            Assert.Equal("loggingConfiguration", reloaded.GetExtendedPropertyValue<string>(extender, "Protect", general));
        }
    
        [Fact]
        public void AValueLoadedBeforeItsNodeExistsIsResolvedWhenTheNodeJoinsTheHierarchy()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(""));
            IExtenderStorageService storage = (IExtenderStorageService)host.Services.GetService(typeof(IExtenderStorageService));
            Extender extender = new Extender();
            KeyValueConfigurationCollection values = new KeyValueConfigurationCollection();
            values.Add("/Later", "appSettings");

            // No node /Later exists yet when the value is loaded.
            storage.Load<string>(extender, "Protect", host.Hierarchy, values, null);
            ConfigurationNode later = new ConfigurationNode("Later");
            host.Hierarchy.RootNode.AddNode(later);

            // Adding a node named Later under the root resolves the held path onto it.
            Assert.Equal("appSettings", storage.GetExtendedPropertyValue<string>(extender, "Protect", later));
        }
    }
}
