/*
 * Drives the application settings node through the editor host by its menu captions and grid rows,
 * as a user would. Each test opens a fresh file through HostDriver.Start and finds the node by
 * name under the root. It then acts on the node and checks the result, either by reading the saved
 * file with LINQ to XML or by reading the messages Validate returns. An empty result from Save is
 * the success condition of every save.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using EnterpriseLibraryExtensions.NakedNode;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class AppSettingsTests
    {
        [Fact]
        public void ItemsAddedRemovedAndEditedInTheHostReachTheFile()
        {
            string file = TestFiles.WriteConfig("<appSettings><add key=\"first\" value=\"1\" /><add key=\"second\" value=\"2\" /></appSettings>");
            EditorHost host = HostDriver.Start(file);
            ConfigurationNode node = host.Hierarchy.RootNode.Nodes["Application Settings"];

            // Items show as categories named by index and key. After the new item is added and "0.
            // first" is removed, second is at 0 and the new keyless item is at 1, so that item's
            // category reads "1. " until Key is set.
            HostDriver.Click(host, node, "Add new Item");
            HostDriver.Click(host, node, "Remove 0. first");
            HostDriver.Row(node, "1. ", "Key").SetValue(node, "third");
            // Setting Key renames the category, so the Value row is then found under "1. third".
            HostDriver.Row(node, "1. third", "Value").SetValue(node, "3");
            // Turning InheritCollectionItems off makes the save write a clear element before the
            // adds, which gives the expected clear, add, add.
            HostDriver.Row(node, "(behaviour)", "InheritCollectionItems").SetValue(node, false);
            Assert.Empty(host.Save());

            XElement appSettings = XDocument.Load(file).Root.Element("appSettings");
            Assert.Equal(new[] { "clear", "add", "add" }, appSettings.Elements().Select(e => e.Name.LocalName));
            // Only second=2 and third=3 remain: first was removed, and the new item took the key
            // and value set on its rows.
            Assert.Equal(new[] { "second=2", "third=3" }, appSettings.Elements("add").Select(e => (string)e.Attribute("key") + "=" + (string)e.Attribute("value")));
        }
    
        [Fact]
        public void TheApplicationSettingsCommandAddsTheNodeOnce()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(""));
            ConfigurationApplicationNode root = host.Hierarchy.RootNode;
            Assert.Null(root.Nodes["Application Settings"]);

            HostDriver.Click(host, root, "Application Settings");

            ConfigurationNode first = root.Nodes["Application Settings"];
            Assert.IsType<KeyValueCollectionNode>(first);
            // The command is disabled while the node exists, so a second click cannot add another
            // node.
            Assert.False(HostDriver.IsEnabled(host, root, "Application Settings"));

            HostDriver.Click(host, first, "Add new Item");
            // Plain "Remove" on the node removes the whole Application Settings node, unlike the
            // indexed captions such as "Remove 0. first" that its items get.
            HostDriver.Click(host, first, "Remove");
            HostDriver.Click(host, root, "Application Settings");
            ConfigurationNode second = root.Nodes["Application Settings"];
            Assert.NotSame(first, second);
            // The node added again is a new object with an empty collection, so the item added to
            // the removed node does not come back.
            Assert.Empty(((KeyValueCollectionNode)second).Collection.Cast<object>());
        }

        [Fact]
        public void InheritingCollectionItemsDropsTheClearThatTheFileHad()
        {
            string file = TestFiles.WriteConfig("<appSettings><clear /><add key=\"a\" value=\"1\" /></appSettings>");
            EditorHost host = HostDriver.Start(file);
            ConfigurationNode node = host.Hierarchy.RootNode.Nodes["Application Settings"];
            PropertyDescriptor inherit = HostDriver.Row(node, "(behaviour)", "InheritCollectionItems");
            Assert.Equal(false, inherit.GetValue(node));

            inherit.SetValue(node, true);
            Assert.Empty(host.Save());

            // With inheritance turned on, the file's clear element is dropped and only the add
            // element is saved.
            Assert.Equal(new[] { "add" }, XDocument.Load(file).Root.Element("appSettings").Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void ValidationReportsDuplicateAndEmptyKeysButNotItemsOfATypeWithoutKey()
        {
            // The two system.web controls share a tagPrefix, yet every error must belong to the
            // application settings node, so they are not reported.
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(
                "<appSettings><add key=\"a\" value=\"1\" /><add key=\"b\" value=\"2\" /></appSettings>" +
                "<system.web><pages><controls><add tagPrefix=\"asp\" namespace=\"System.Web.UI\" assembly=\"System.Web.Extensions\" />" +
                "<add tagPrefix=\"asp\" namespace=\"System.Web.UI.WebControls\" assembly=\"System.Web.Extensions\" /></controls></pages></system.web>"));
            KeyValueCollectionNode node = (KeyValueCollectionNode)host.Hierarchy.RootNode.Nodes["Application Settings"];
            // Renaming b to a gives two items keyed a, and the two items added through
            // AddCollectionItem both have an empty key.
            HostDriver.Row(node, "1. b", "Key").SetValue(node, "a");
            node.AddCollectionItem();
            node.AddCollectionItem();

            List<ValidationError> errors = host.Validate();

            Assert.All(errors, error => Assert.Same(node, error.InvalidItem));
            // One error is reported per duplicated key, in this order: 'a' from the file's items
            // first, then '' from the two new items.
            Assert.Equal(new[] { "Duplicate key (key = 'a').", "Duplicate key (key = '')." }, errors.Select(error => error.Message));
        }
    }
}
