/*
 * Drives the System.Web part of the editor end to end. Each test writes a config file, starts a
 * host on it and walks the node tree by display name, then edits property rows, clicks commands,
 * validates or saves. Saved results are read back from the file as XML, so the assertions check
 * written attributes rather than objects in memory. Rows are looked up by category and label. A
 * collection item's label starts with its index and changes as soon as the property it shows is
 * edited, so later lookups must use the new label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web.Configuration;
using System.Xml.Linq;
using EnterpriseLibraryExtensions.NakedNode;
using EnterpriseLibraryExtensions.SystemWeb;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
    public class SystemWebTests
    {
        /// <summary>
        /// Reloads the file on each call, so every check sees what the last Save wrote to disk.
        /// </summary>
        private static XElement SystemWeb(string file)
        {
            return XDocument.Load(file).Root.Element("system.web");
        }

        [Fact]
        public void EditedSectionsReachTheFileAndOthersStay()
        {
            // The file mixes sections the test edits with urlMappings, which it leaves alone. The
            // save must therefore both write the changes and keep the untouched section.
            string file = TestFiles.WriteConfig(
                "<system.web><customErrors mode=\"On\"><error statusCode=\"404\" redirect=\"notfound.aspx\" /></customErrors>" +
                "<urlMappings><add url=\"~/old.aspx\" mappedUrl=\"~/new.aspx\" /></urlMappings>" +
                "<httpRuntime executionTimeout=\"90\" maxRequestLength=\"8192\" />" +
                "<clientTarget><add alias=\"ie5\" userAgent=\"Mozilla/4.0 (compatible; MSIE 5.5; Windows NT 4.0)\" /></clientTarget>" +
                "<authentication mode=\"Forms\"><forms loginUrl=\"signin.aspx\" timeout=\"20\" name=\".MYAUTH\" /><passport redirectUrl=\"away.htm\" /></authentication></system.web>");
            EditorHost host = HostDriver.Start(file);
            // A group loaded from the file is named SystemWeb setting, and its child sections are
            // found under their own names.
            ConfigurationNode systemWeb = host.Hierarchy.RootNode.Nodes["SystemWeb setting"];
            ConfigurationNode customErrors = systemWeb.Nodes["CustomErrors"];
            ConfigurationNode httpRuntime = systemWeb.Nodes["HttpRuntime"];
            ConfigurationNode clientTarget = systemWeb.Nodes["ClientTarget"];
            ConfigurationNode authentication = systemWeb.Nodes["Authentication"];

            // executionTimeout is held in seconds, so the file's 90 shows as a 90-second TimeSpan.
            // The later check that the file still says 90 shows that an unedited value survives
            // the round trip.
            Assert.Equal(TimeSpan.FromSeconds(90), HostDriver.Row(httpRuntime, "(general)", "ExecutionTimeout").GetValue(httpRuntime));
            HostDriver.Row(httpRuntime, "(general)", "MaxRequestLength").SetValue(httpRuntime, 16384);
            // The new item takes index 1 after ie5 and has an empty label until Alias is set,
            // which is why the next lookup uses 1. mine.
            HostDriver.Click(host, clientTarget, "Add new Item");
            HostDriver.Row(clientTarget, "1. ", "Alias").SetValue(clientTarget, "mine");
            HostDriver.Row(clientTarget, "1. mine", "UserAgent").SetValue(clientTarget, "Mine/1.0");
            // Only the Timeout of the forms element changes. Fifty minutes is written as 50, while
            // loginUrl, name and the passport element must come through the save as they were.
            HostDriver.Row(authentication, "Forms authentication", "Timeout").SetValue(authentication, TimeSpan.FromMinutes(50));

            HostDriver.Row(customErrors, "(general)", "DefaultRedirect").SetValue(customErrors, "sorry.aspx");
            // The added error item sits at index 1 and is labelled Statuscode 404 until its
            // StatusCode becomes 500. After that it is found as 1. Statuscode 500, and the saved
            // file holds 404=notfound.aspx followed by 500=oops.aspx.
            HostDriver.Click(host, customErrors, "Add new Item");
            HostDriver.Row(customErrors, "1. Statuscode 404", "StatusCode").SetValue(customErrors, 500);
            HostDriver.Row(customErrors, "1. Statuscode 500", "Redirect").SetValue(customErrors, "oops.aspx");
            // Save's result must be empty, so anything it reports fails the test before the file
            // is inspected.
            Assert.Empty(host.Save());

            XElement saved = SystemWeb(file).Element("customErrors");
            Assert.Equal("sorry.aspx", (string)saved.Attribute("defaultRedirect"));
            Assert.Equal(new[] { "404=notfound.aspx", "500=oops.aspx" }, saved.Elements("error").Select(e => (string)e.Attribute("statusCode") + "=" + (string)e.Attribute("redirect")));
            Assert.NotNull(SystemWeb(file).Element("urlMappings"));
            Assert.Equal("16384", (string)SystemWeb(file).Element("httpRuntime").Attribute("maxRequestLength"));
            Assert.Equal("90", (string)SystemWeb(file).Element("httpRuntime").Attribute("executionTimeout"));
            Assert.Equal(new[] { "ie5", "mine" }, SystemWeb(file).Element("clientTarget").Elements("add").Select(e => (string)e.Attribute("alias")));
            XElement forms = SystemWeb(file).Element("authentication").Element("forms");
            Assert.Equal(new[] { "signin.aspx", ".MYAUTH", "50" }, new[] { "loginUrl", "name", "timeout" }.Select(name => (string)forms.Attribute(name)));
            Assert.Equal("away.htm", (string)SystemWeb(file).Element("authentication").Element("passport").Attribute("redirectUrl"));
        }
    
        /// <summary>
        /// webServices has no node in the tree, yet it must stay in the file after a save with no
        /// edits.
        /// </summary>
        [Fact]
        public void ASectionThatTheTreeNeverOffersIsKeptOnSave()
        {
            string file = TestFiles.WriteConfig("<system.web><webServices><protocols><remove name=\"Documentation\" /></protocols></webServices><compilation debug=\"true\" /></system.web>");
            EditorHost host = HostDriver.Start(file);

            Assert.Empty(host.Save());

            Assert.NotNull(SystemWeb(file).Element("webServices"));
        }

        /// <summary>
        /// Each edit breaks one rule, and the errors are flattened to node name and message. The
        /// name is the collection node's, not the item's, for example CustomErrors for an error
        /// entry.
        /// </summary>
        [Fact]
        public void ValidationReportsTheRulesOfTheSystemWebNodes()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(
                "<system.web><customErrors mode=\"On\"><error statusCode=\"404\" redirect=\"a.aspx\" /><error statusCode=\"500\" redirect=\"b.aspx\" /></customErrors>" +
                "<urlMappings><add url=\"~/old.aspx\" mappedUrl=\"~/new.aspx\" /></urlMappings>" +
                "<healthMonitoring><bufferModes><add name=\"Quick\" maxBufferSize=\"10\" maxFlushSize=\"5\" urgentFlushThreshold=\"5\" regularFlushInterval=\"00:01:00\" urgentFlushInterval=\"00:00:30\" /></bufferModes></healthMonitoring></system.web>"));
            ConfigurationNode systemWeb = host.Hierarchy.RootNode.Nodes["SystemWeb setting"];
            ConfigurationNode customErrors = systemWeb.Nodes["CustomErrors"];
            ConfigurationNode urlMappings = systemWeb.Nodes["UrlMappings"];
            ConfigurationNode bufferModes = systemWeb.Nodes["HealthMonitoring"].Nodes["BufferModes"];

            // Both error items get 99, which is below the 100-999 range. Contains passes whether
            // the message comes once or once per item.
            HostDriver.Row(customErrors, "0. Statuscode 404", "StatusCode").SetValue(customErrors, 99);
            HostDriver.Row(customErrors, "1. Statuscode 500", "StatusCode").SetValue(customErrors, 99);
            // Dropping the ~/ prefix makes Url invalid and also changes the row label, so the
            // MappedUrl row is then found as 0. /old.aspx.
            HostDriver.Row(urlMappings, "0. ~/old.aspx", "Url").SetValue(urlMappings, "/old.aspx");
            HostDriver.Row(urlMappings, "0. /old.aspx", "MappedUrl").SetValue(urlMappings, "");
            // TimeSpan.MaxValue is the value the TimeSpan converter shows as Infinitive, and a
            // flush interval equal to it is rejected.
            HostDriver.Row(bufferModes, "0. Quick", "RegularFlushInterval").SetValue(bufferModes, System.TimeSpan.MaxValue);

            string[] errors = host.Validate().Select(error => error.InvalidItem.Name + ": " + error.Message).ToArray();

            Assert.Contains("CustomErrors: Statuscode value should be between 100-999.", errors);
            Assert.Contains("UrlMappings: Only relative (~/) urls are allowed on property Url", errors);
            Assert.Contains("UrlMappings: Property mappedUrl on item /old.aspx cannot be empty.", errors);
            Assert.Contains("BufferModes: Property RegularFlushInterval on 'Quick' should be less than Invinitive", errors);
        }
    
        /// <summary>
        /// Exercises the converters and editors that the host registers for TimeSpan, Encoding,
        /// culture, provider-name and type properties, each at an edge value.
        /// </summary>
        [Fact]
        public void TheRegisteredConvertersAndEditorsHandleTheirEdgeCases()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(
                "<system.web><globalization uiCulture=\"fr-FR\" />" +
                "<membership defaultProvider=\"Mine\"><providers><add name=\"Mine\" type=\"System.Web.Security.SqlMembershipProvider, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" /></providers></membership>" +
                "<pages theme=\"blue\" /></system.web>"));
            ITypeConverterService converters = (ITypeConverterService)host.Services.GetService(typeof(ITypeConverterService));
            TypeConverter timeSpan = converters.GetTypeConverterForType(typeof(TimeSpan));
            TypeConverter encoding = converters.GetTypeConverterForType(typeof(Encoding));
            ConfigurationNode systemWeb = host.Hierarchy.RootNode.Nodes["SystemWeb setting"];
            ConfigurationNode globalization = systemWeb.Nodes["Globalization"];
            ConfigurationNode membership = systemWeb.Nodes["Membership"];
            ConfigurationNode pages = systemWeb.Nodes["Pages"];

            // TimeSpan.MaxValue is offered as a standard value and maps both ways to the text
            // Infinitive. Other unparsable text throws FormatException.
            Assert.Contains(TimeSpan.MaxValue, timeSpan.GetStandardValues().Cast<TimeSpan>());
            Assert.Equal("Infinitive", timeSpan.ConvertTo(TimeSpan.MaxValue, typeof(string)));
            Assert.Equal(TimeSpan.MaxValue, timeSpan.ConvertFrom("Infinitive"));
            Assert.Throws<FormatException>(() => timeSpan.ConvertFrom("not a time"));
            Assert.Contains(Encoding.UTF8, encoding.GetStandardValues().Cast<Encoding>());
            // An empty string converts to Encoding.Default instead of failing.
            Assert.Equal(Encoding.Default, encoding.ConvertFrom(""));
            // The uiCulture attribute fr-FR is presented as a CultureInfo object, not as the raw
            // string.
            Assert.Equal(new CultureInfo("fr-FR"), HostDriver.Row(globalization, "(general)", "UICulture").GetValue(globalization));
            // An unknown culture name yields null instead of an exception. This converter is built
            // directly, with no context.
            Assert.Null(new CultureInfoStringConverter().ConvertTo(null, null, "no-such-culture", typeof(CultureInfo)));
            PropertyDescriptor defaultProvider = HostDriver.Row(membership, "(general)", "DefaultProvider");
            // The standard values need a context that carries the membership node and the
            // property. The stored provider Mine must be among them.
            Assert.Contains("Mine", defaultProvider.Converter.GetStandardValues(new HostDriver.Context(membership, defaultProvider)).Cast<string>());
            PropertyDescriptor pageBaseType = HostDriver.Row(pages, "(general)", "PageBaseType");
            // PageBaseType is stored as a string but edited through a type picker limited to types
            // that derive from System.Web.UI.Page.
            Assert.IsType<StringTypeSelectorEditor>(pageBaseType.GetEditor(typeof(UITypeEditor)));
            Assert.Equal(typeof(System.Web.UI.Page), ((BaseTypeAttribute)pageBaseType.Attributes[typeof(BaseTypeAttribute)]).BaseType);
        }

        [Fact]
        public void ABuildProviderIsAddedWithThePickedTypeAndItsEmptyExtensionIsReported()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<system.web><compilation debug=\"true\" /></system.web>"));
            ConfigurationNode buildProviders = host.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes["Compilation"].Nodes["BuildProviders"];

            // The picker's answer is set before the click, because adding a build provider asks
            // for its type.
            HostDriver.AnswerTypePicker(typeof(TextBuildProvider), "OK");
            HostDriver.Click(host, buildProviders, "Add new Item");

            // The new item has no extension yet, so its label is just 0. and Type holds the picked
            // class's assembly-qualified name as a string.
            PropertyDescriptor type = HostDriver.Row(buildProviders, "0. ", "Type");
            Assert.Equal(typeof(TextBuildProvider).AssemblyQualifiedName, type.GetValue(buildProviders));
            Assert.Equal(typeof(System.Web.Compilation.BuildProvider), ((BaseTypeAttribute)type.Attributes[typeof(BaseTypeAttribute)]).BaseType);
            // The item's empty name leaves two spaces between item and cannot, and this is the
            // only validation error.
            Assert.Equal(new[] { "Property extension on item  cannot be empty." }, host.Validate().Select(error => error.Message));
        }

        /// <summary>
        /// A build provider of the application's own, for the picker to offer.
        /// </summary>
        public class TextBuildProvider : System.Web.Compilation.BuildProvider
        {
        }

        [Fact]
        public void CancellingTheTypePickerKeepsATypeNameTheEditorCannotLoad()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<system.web><pages pageBaseType=\"MyApp.BasePage, MyApp\" /></system.web>"));
            ConfigurationNode pages = host.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes["Pages"];
            PropertyDescriptor pageBaseType = HostDriver.Row(pages, "(general)", "PageBaseType");

            // The picker answers Cancel with no type. The editor is then called directly, with a
            // null service provider and the stored string as the current value, and must hand that
            // string back unchanged.
            HostDriver.AnswerTypePicker(null, "Cancel");
            object edited = ((UITypeEditor)pageBaseType.GetEditor(typeof(UITypeEditor))).EditValue(new HostDriver.Context(pages, pageBaseType), null, pageBaseType.GetValue(pages));

            Assert.Equal("MyApp.BasePage, MyApp", edited);
        }

        [Fact]
        public void AProviderCarriesItsStoredParametersIntoTheElement()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(
                "<system.web><membership defaultProvider=\"Mine\"><providers><add name=\"Mine\" type=\"System.Web.Security.SqlMembershipProvider, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" /></providers></membership></system.web>"));
            INakedCollectionNode providers = (INakedCollectionNode)host.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes["Membership"].Nodes["Providers"];
            RWProviderSettings provider = (RWProviderSettings)providers.Collection[0];

            // connectionStringName is set through the item's indexer and must appear in the
            // Parameters of the element that CreateElement builds.
            provider["connectionStringName"] = "Database";

            Assert.Equal("Database", provider.CreateElement().Parameters["connectionStringName"]);
        }

        [Fact]
        public void TheFactoryMapsDataTypesToNodeTypes()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<system.web><authentication mode=\"Forms\"><forms loginUrl=\"login.aspx\" /></authentication></system.web>"));
            INakedNodeFactory factory = (INakedNodeFactory)host.Services.GetService(typeof(INakedNodeFactory));

            // A section type with its own node class maps to that class. A collection without one
            // maps to the generic NakedConfigurationNode of that collection, and string maps to
            // the plain NakedConfigurationNode. The forms element maps to the node of its
            // enclosing authentication section.
            Assert.Equal(typeof(CustomErrorsSectionNode), factory.NodeTypeForDataType(typeof(CustomErrorsSection)));
            Assert.Equal(typeof(NakedConfigurationNode<CustomErrorCollection>), factory.NodeTypeForDataType(typeof(CustomErrorCollection)));
            Assert.Equal(typeof(NakedConfigurationNode), factory.NodeTypeForDataType(typeof(string)));
            Assert.Equal(typeof(AuthenticationSectionNode), factory.NodeTypeForDataType(typeof(FormsAuthenticationConfiguration)));
        }

        /// <summary>
        /// Lists, in registration order, the texts of the commands registered for one node type.
        /// </summary>
        private static string[] Commands(EditorHost host, Type nodeType)
        {
            List<string> commands = new List<string>();
            ((IUICommandService)host.Services.GetService(typeof(IUICommandService))).ForEach(nodeType, command => commands.Add(command.Text));
            return commands.ToArray();
        }

        [Fact]
        public void ChildCommandsAreRegisteredOncePerNodeTypeAndRemoveOnlyForSections()
        {
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig("<system.web><compilation debug=\"true\" /></system.web>"));
            // The third argument is the node type the command hangs on. The test class is used so
            // that only these three commands appear under it.
            NakedNodeCommandRegistrar registrar = new NakedNodeCommandRegistrar(host.Services);

            registrar.AddNakedNodeCommand("First", typeof(UrlMappingsSection), typeof(SystemWebTests), NodeMultiplicity.Single);
            registrar.AddNakedNodeCommand("Second", typeof(UrlMappingsSection), typeof(SystemWebTests), NodeMultiplicity.Single);
            registrar.AddNakedNodeCommand("Third", typeof(AssemblyCollection), typeof(SystemWebTests), NodeMultiplicity.Single);

            // Second has the same data type and node type as First and is dropped, while Third,
            // with another data type, is kept.
            Assert.Equal(new[] { "First", "Third" }, Commands(host, typeof(SystemWebTests)));
            // Remove is offered on section nodes such as UrlMappingsSectionNode but not on
            // collection nodes such as AssemblyCollectionNode.
            Assert.Contains("Remove", Commands(host, typeof(UrlMappingsSectionNode)));
            Assert.DoesNotContain("Remove", Commands(host, typeof(AssemblyCollectionNode)));
            Assert.Contains("Assemblies", Commands(host, typeof(CompilationSectionNode)));
            Assert.DoesNotContain("Compilers", Commands(host, typeof(CompilationSectionNode)));
        }

        [Fact]
        public void ItemsOfANestedCollectionNodeAreCopiedIntoTheNestedElement()
        {
            string file = TestFiles.WriteConfig("<system.web><compilation debug=\"true\"><assemblies><add assembly=\"System.Data\" /></assemblies></compilation></system.web>");
            EditorHost host = HostDriver.Start(file);
            ConfigurationNode assemblies = host.Hierarchy.RootNode.Nodes["SystemWeb setting"].Nodes["Compilation"].Nodes["Assemblies"];

            // The added item is index 1 with an empty label. After the save, System.Data and then
            // System.Xml sit in the nested assemblies element.
            HostDriver.Click(host, assemblies, "Add new Item");
            HostDriver.Row(assemblies, "1. ", "Assembly").SetValue(assemblies, "System.Xml");
            Assert.Empty(host.Save());

            Assert.Equal(new[] { "System.Data", "System.Xml" }, SystemWeb(file).Element("compilation").Element("assemblies").Elements("add").Select(e => (string)e.Attribute("assembly")));
        }

        [Fact]
        public void TheSystemWebCommandAddsANodeSeededFromTheMachineConfiguration()
        {
            // With an empty body the host still shows a SystemWeb setting node, so it is removed
            // first to let the command add a fresh one.
            EditorHost host = HostDriver.Start(TestFiles.WriteConfig(""));
            ConfigurationApplicationNode root = host.Hierarchy.RootNode;
            root.Nodes["SystemWeb setting"].Remove();

            HostDriver.Click(host, root, "SystemWeb Settings");

            // The added node is found under SystemWeb Settings, not under the name the loaded node
            // had.
            SystemWebSectionGroupNode added = (SystemWebSectionGroupNode)root.Nodes["SystemWeb Settings"];
            // The file never set customErrors, so the mode RemoteOnly comes from outside the file.
            // Afterwards the group's commands, such as CustomErrors, are registered.
            Assert.Equal(CustomErrorsMode.RemoteOnly, added.TheObject.CustomErrors.Mode);
            Assert.Contains("CustomErrors", Commands(host, typeof(SystemWebSectionGroupNode)));
        }
    }
}
