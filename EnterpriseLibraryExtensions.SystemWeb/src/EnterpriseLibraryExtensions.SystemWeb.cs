/*
 * Adds the system.web section group to a configuration design tool. On open, SystemWebNodeBuilder
 * reads system.web from the application configuration file and walks its sections and nested
 * elements by reflection. Each element becomes a node of the type the naked-node factory picks,
 * and a node is attached only where its parent has a matching add command. On save,
 * SystemWebDesignManager has SystemWebSettingsBuilder reopen the same file, copy node values onto
 * the freshly loaded sections, and drop offered sections that have no node. Collection nodes keep
 * editable item wrappers, and CopyTo rebuilds the framework elements from those items through
 * CreateElement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Web.Configuration;
using System.Web.Compilation;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Configuration;
using System.Windows.Forms;
using System.Globalization;
using System.Collections;
using System.Security.Cryptography;
using System.Reflection.Emit;

using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

using EnterpriseLibraryExtensions;
using EnterpriseLibraryExtensions.PasswordParameter;
using EnterpriseLibraryExtensions.Protection;
using EnterpriseLibraryExtensions.NakedNode;

using BuildProvider = System.Web.Configuration.BuildProvider;

[assembly: ConfigurationDesignManager(typeof(EnterpriseLibraryExtensions.SystemWeb.SystemWebDesignManager))]

namespace EnterpriseLibraryExtensions.SystemWeb
{
    /// <summary>
    /// Node for an event mapping collection; each mapping is held as an RWEventMapping item, and
    /// those items, not the wrapped collection, are what CopyTo writes back.
    /// </summary>
    [Image(typeof(EventMappingCollectionNode))]
    [SelectedImage(typeof(EventMappingCollectionNode))]
    public class EventMappingCollectionNode : NakedConfigurationNodeCollection<EventMappingSettingsCollection, EventMappingCollectionNode.RWEventMapping>
    {
        /// <summary>
        /// Passes nothing to the base, whereas most other nodes in this document chain to a new
        /// empty framework object.
        /// </summary>
        public EventMappingCollectionNode()
        {
        }

        /// <summary>
        /// The EmitClear flag goes to the base with the data, so whether a clear element precedes
        /// the items survives a round trip.
        /// </summary>
        public EventMappingCollectionNode(EventMappingSettingsCollection data) : base(data, data.EmitClear)
        {
            foreach (EventMappingSettings item in data)
            {
                // Every existing mapping is wrapped at construction; items added later in the tree
                // join the same list.
                this.AddCollectionItem(new RWEventMapping(item));
            }
        }   

        /// <summary>
        /// Adds no checks of its own; only the base validation runs.
        /// </summary>
        public override void Validate(IList<ValidationError> errors)
        {
            base.Validate(errors);
        }

        /// <summary>
        /// A target of any other type is ignored without error.
        /// </summary>
        public override void CopyTo(object target) 
        {
            EventMappingSettingsCollection collection = target as EventMappingSettingsCollection;
            if (collection != null)
            {
                // Clearing first makes the target hold exactly the node's items, in the node's
                // order, so an item deleted in the tree is also gone from the saved file.
                collection.Clear();
                foreach (RWEventMapping mapping in this.Collection)
                {
                    collection.Add(mapping.CreateElement());
                }
                
                // EmitClear is set after the items, so the flag edited on the node wins over
                // whatever the loaded collection had.
                collection.EmitClear = this.EmitClear;
            }
        }

        public class RWEventMapping : CollectionItem<EventMappingSettings>
        {
            public RWEventMapping()
            {                
            }             

            public RWEventMapping(EventMappingSettings eventMapping)
                : base(eventMapping)
            {           
            }

            /// <summary>
            /// Values are read by their configuration attribute names; the two int casts need
            /// startEventCode and endEventCode to hold boxed ints, and a null there would make the
            /// unboxing throw.
            /// </summary>
            public override EventMappingSettings CreateElement()
            {
                return new EventMappingSettings(
                    (string)this["name"],
                    (string)this["type"],
                    (int)this["startEventCode"], (int)this["endEventCode"]);
               
            }
        }
    }

    [SelectedImage(typeof(HttpCookiesSectionNode))]
    [Image(typeof(HttpCookiesSectionNode))]
    public class HttpCookiesSectionNode : NakedConfigurationNode<HttpCookiesSection> 
    {
        /// <summary>
        /// A node created from the tree gets a new empty section, so it always has an object to
        /// show and copy back.
        /// </summary>
        public HttpCookiesSectionNode():this(new HttpCookiesSection()) 
        { }

        public HttpCookiesSectionNode(HttpCookiesSection data) : base(data) 
        { }
    }

    [SelectedImage(typeof(CustomErrorsSectionNode))]
    [Image(typeof(CustomErrorsSectionNode))]
    public class CustomErrorsSectionNode : NakedConfigurationNodeCollection<CustomErrorsSection, CustomErrorsSectionNode.RWCustomError> 
    {
        /// <summary>
        /// A new empty section gives a node added from the tree a valid, empty Errors collection to
        /// build on.
        /// </summary>
        public CustomErrorsSectionNode():this(new CustomErrorsSection()) 
        { }

        /// <summary>
        /// The third base argument, canClear, is false here and true for the forms credentials
        /// node, so this node offers no InheritCollectionItems row.
        /// </summary>
        public CustomErrorsSectionNode(CustomErrorsSection data):base(data, data.Errors.EmitClear, false) 
        {
            // Each configured custom error becomes an RWCustomError item, keyed in the grid by its
            // status code.
            foreach (CustomError element in data.Errors) 
            {
                this.AddCollectionItem(new RWCustomError(element));
            }
        }

        public override void CopyTo(object target)
        {
            CustomErrorsSection section = target as CustomErrorsSection;
            // Only a CustomErrorsSection target is written; other objects are left unchanged.
            if (section == null) return;

            // Only the Errors collection is rebuilt here; section-level values such as the
            // redirect mode are left to whoever calls CopyTo.
            section.Errors.Clear();
            foreach (RWCustomError error in this.Collection) 
            {
                section.Errors.Add(error.CreateElement());
            }
            section.Errors.EmitClear = this.EmitClear;
        }

        /// <summary>
        /// Empty, and without a base call, so none of the base class's command registration runs
        /// for this node.
        /// </summary>
        protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
        {}

        public class RWCustomError:CollectionItem<CustomError> 
        {
            public RWCustomError() 
            {
                // A new item starts at status 404, so StatusCode and the caption always have an
                // int to read, e.g. "Statuscode 404".
                this["statusCode"] = 404;
            }

            public RWCustomError(CustomError customError):base(customError)
            {}

            public override string GetOverriddenPropertyName(string propertyName)
            {
                // The propertyName argument is ignored; every property is shown under a name built
                // from the status code, e.g. code 500 gives "Redirect for statuscode 500".
                return string.Format("Redirect for statuscode {0}", this["statusCode"]);
            }

            public override CustomError CreateElement() 
            {
                // The redirect is cast to string; a null redirect passes through to the
                // CustomError constructor unchanged.
                return new CustomError(this.StatusCode, (string)this["redirect"]);
            }

            /// <summary>
            /// Unboxes the stored value; it holds an int for new items through the default
            /// constructor and for loaded items through the base.
            /// </summary>
            private int StatusCode { get { return (int)this["statusCode"]; } }

            public override string GetCategoryCaption()
            {
                // The category caption changes with the code, so editing statusCode from 404 to
                // 403 relabels the item to "Statuscode 403".
                return string.Format("Statuscode {0}", this["statusCode"]);
            }

            public override void Validate(IList<ValidationError> errors)
            {
                base.Validate(errors);
                // The range is inclusive: 100 and 999 pass, 99 and 1000 each add one error. The
                // error is reported against the owning node, not the item.
                if (this.StatusCode < 100 || this.StatusCode > 999)
                {
                    errors.Add(new ValidationError(this.Owner, "Collection", "Statuscode value should be between 100-999."));
                }
            }
              
        }
    }

    /// <summary>
    /// Marked Protectable with the system.web/authorization path; apart from that attribute it adds
    /// nothing to the base.
    /// </summary>
    [Image(typeof(AuthorizationSectionNode))]
    [SelectedImage(typeof(AuthorizationSectionNode))]
    [Protectable("system.web/authorization")]
    public class AuthorizationSectionNode : NakedConfigurationNode<AuthorizationSection> 
    {
        public AuthorizationSectionNode():this(new AuthorizationSection()) 
        {}

        public AuthorizationSectionNode(AuthorizationSection data):base(data) 
        {}
    }

    /// <summary>
    /// Node for the trust level collection; like custom errors it passes false as the third base
    /// argument.
    /// </summary>
    [Image(typeof(TrustLevelCollectionNode))]
    [SelectedImage(typeof(TrustLevelCollectionNode))]
    public class TrustLevelCollectionNode : NakedConfigurationNodeCollection<TrustLevelCollection, TrustLevelCollectionNode.RWTrustLevel> 
    {
        public TrustLevelCollectionNode():this(new TrustLevelCollection()) 
        { }
        
        public TrustLevelCollectionNode(TrustLevelCollection data):base(data, data.EmitClear, false) 
        {
            // Every configured trust level is wrapped as an RWTrustLevel item.
            foreach (TrustLevel item in data)
            {
                this.AddCollectionItem(new RWTrustLevel(item));
            }
        }

        public override void CopyTo(object target)
        {
            TrustLevelCollection collection = target as TrustLevelCollection;
            if (collection == null) return;

            // Clearing and re-adding means deleted trust levels vanish and the rest keep the
            // node's order.
            collection.Clear();
            foreach (RWTrustLevel level in this.Collection)
            {
                collection.Add(level.CreateElement());
            }
            collection.EmitClear = this.EmitClear;
        }

        public class RWTrustLevel:CollectionItem<TrustLevel> 
        {
            public RWTrustLevel(){}

            public RWTrustLevel(TrustLevel trustLevel):base(trustLevel) {}

            public override TrustLevel CreateElement()
            {
                // Builds a new TrustLevel from name and policyFile alone; nothing else on the item
                // is copied.
                return new TrustLevel((string)this["name"], (string)this["policyFile"]);
            }    
        }
    }

    [Image(typeof(GlobalizationSectionNode))]
    [SelectedImage(typeof(GlobalizationSectionNode))]
    public class GlobalizationSectionNode : NakedConfigurationNode<GlobalizationSection>
    {
        public GlobalizationSectionNode() : this(new GlobalizationSection()) { }

        public GlobalizationSectionNode(GlobalizationSection data) : base(data) { }

        /// <summary>
        /// The base attributes are set first, and these entries are added for the same section
        /// properties afterwards.
        /// </summary>
        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
        {
            base.InitializeProperties(propertyAttributeService);
            // Culture and UICulture are stored as strings; the TypeAttribute has the grid treat
            // them as CultureInfo through the string converter.
            propertyAttributeService.AddAttributeForProperty(typeof(GlobalizationSection), "UICulture",
                new TypeAttribute(typeof(CultureInfo), typeof(CultureInfoStringConverter)));
            propertyAttributeService.AddAttributeForProperty(typeof(GlobalizationSection), "Culture",
                new TypeAttribute(typeof(CultureInfo), typeof(CultureInfoStringConverter)));
            // ResourceProviderFactoryType gets the type-selector editor, and the next entry limits
            // the choice to ResourceProviderFactory subclasses.
            propertyAttributeService.AddAttributeForProperty(typeof(GlobalizationSection), "ResourceProviderFactoryType",
                new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(GlobalizationSection), "ResourceProviderFactoryType",
                new BaseTypeAttribute(typeof(ResourceProviderFactory)));
        }
    }

    [SelectedImage(typeof(FormsAuthenticationCredentialsNode))]
    [Image(typeof(FormsAuthenticationCredentialsNode))]
    public class FormsAuthenticationCredentialsNode : NakedConfigurationNodeCollection<FormsAuthenticationCredentials, FormsAuthenticationCredentialsNode.RWUser>
    {
        /// <summary>
        /// A new node wraps empty credentials, whose Users collection starts empty.
        /// </summary>
        public FormsAuthenticationCredentialsNode() : this(new FormsAuthenticationCredentials()) { }

        public FormsAuthenticationCredentialsNode(FormsAuthenticationCredentials data) : base(data, data.Users.EmitClear, true) 
        {
            // Users are read from data.Users, and the EmitClear flag also comes from that inner
            // collection rather than from the credentials element.
            foreach (FormsAuthenticationUser item in data.Users)
            {
                this.AddCollectionItem(new RWUser(item));
            }
        }

        /// <summary>
        /// Empty, so no child commands are registered for the credentials node.
        /// </summary>
        protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
        {
        }

        public override void CopyTo(object target)
        {
            FormsAuthenticationCredentials credentials = target as FormsAuthenticationCredentials;
            if (credentials == null) return;
            // Only the Users collection is rebuilt; other credential settings are not touched by
            // CopyTo.
            credentials.Users.Clear();
            foreach (RWUser user in this.Collection)
            {
                credentials.Users.Add(user.CreateElement());
            }
            credentials.Users.EmitClear = this.EmitClear;
        }

        public class RWUser : CollectionItem<FormsAuthenticationUser>
        {
            public RWUser() { }

            public RWUser(FormsAuthenticationUser user) : base(user) { }

            public override FormsAuthenticationUser CreateElement()
            {
                // The password string is passed on exactly as held in the item, with no
                // transformation here.
                return new FormsAuthenticationUser((string)this["name"], (string)this["password"]);
            }
        }
    }

    [Image(typeof(BuildProviderCollectionNode))]
    [SelectedImage(typeof(BuildProviderCollectionNode))]
    public class BuildProviderCollectionNode : NakedConfigurationNodeCollection<BuildProviderCollection, BuildProviderCollectionNode.RWBuildProvider>
    {
        /// <summary>
        /// Like the event mapping node, this constructor leaves the data to the base default.
        /// </summary>
        public BuildProviderCollectionNode()
        {
        }

        public BuildProviderCollectionNode(BuildProviderCollection data) : base(data, data.EmitClear)
        {
            foreach (BuildProvider provider in data)
            {
                // Each configured build provider becomes an RWBuildProvider item.
                AddCollectionItem(new RWBuildProvider(provider));
            }
        }

        public override void CopyTo(object target)
        {
            BuildProviderCollection collection = target as BuildProviderCollection;
            if (collection != null)
            {
                // Clear then Add leaves the target with only the node's providers, in tree order.
                collection.Clear();
                foreach (RWBuildProvider provider in Collection)
                {
                    collection.Add(provider.CreateElement());
                }

                collection.EmitClear = EmitClear;
            }
        }

        public override void AddCollectionItem()
        {
            // The dialog offers types assignable to the compilation BuildProvider class and is
            // disposed when the using block ends, whether or not a type was chosen.
            using (TypeSelectorUI ui = new TypeSelectorUI(typeof(System.Web.Compilation.BuildProvider), typeof(System.Web.Compilation.BuildProvider)))
            {
                // Any result other than OK adds nothing.
                if (ui.ShowDialog() == DialogResult.OK)
                {
                    // A provider made from the dialog starts with an empty extension. Only the
                    // type is filled in, as an assembly-qualified name; the item holds them, as
                    // the element refuses an empty extension.
                    RWBuildProvider rwBuildProvider = new RWBuildProvider();
                    rwBuildProvider["extension"] = "";
                    rwBuildProvider["type"] = ui.SelectedType.AssemblyQualifiedName;
                    this.AddCollectionItem(rwBuildProvider);
                }
            }
        }

        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
        {
            base.InitializeProperties(propertyAttributeService);
            // Type is read-only in the grid, but it is still given the type-selector editor,
            // limited to subclasses of the compilation BuildProvider.
            propertyAttributeService.AddAttributeForProperty(typeof(BuildProvider), "Type", new ReadOnlyAttribute(true));
            propertyAttributeService.AddAttributeForProperty(typeof(BuildProvider), "Type", new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(BuildProvider), "Type", new BaseTypeAttribute(typeof(System.Web.Compilation.BuildProvider)));
        }

        public class RWBuildProvider : CollectionItem<BuildProvider>
        {
            public RWBuildProvider()
            {
            }

            public RWBuildProvider(BuildProvider buildProvider)
                : base(buildProvider)
            {
            }

            public override BuildProvider CreateElement()
            {
                // Rebuilds the element from the extension and type strings stored in the item.
                return new BuildProvider((string)this["extension"], (string)this["type"]);
            }
        }
    }

    /// <summary>
    /// Design manager that ties the system.web tree into the tool's open, save and register steps.
    /// </summary>
    public class SystemWebDesignManager : NakedNodeDesignManager
    {
        public SystemWebDesignManager()
            : base()
        { }

        protected override void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, System.Configuration.ConfigurationSection section)
        {
            // The builder reads the application configuration file itself and hangs the system.web
            // node under rootNode.
            SystemWebNodeBuilder nodeBuilder = new SystemWebNodeBuilder(serviceProvider);
            nodeBuilder.BuildNode(rootNode);
        }

        public override void Save(IServiceProvider serviceProvider)
        {
            // The base save runs first; the builder then reopens the file, so it starts from
            // whatever the base has just written.
            base.Save(serviceProvider);

            ConfigurationNode rootNode = ServiceHelper.GetCurrentRootNode(serviceProvider);
            // With no SystemWebSectionGroupNode in the hierarchy, nothing is written for
            // system.web.
            SystemWebSectionGroupNode sysWebNode = rootNode.Hierarchy.FindNodeByType(typeof(SystemWebSectionGroupNode)) as SystemWebSectionGroupNode;
            if (sysWebNode != null)
            {
                SystemWebSettingsBuilder builder = new SystemWebSettingsBuilder(serviceProvider);
                builder.SaveSettings(sysWebNode);
            }
        }

        public override void Register(IServiceProvider serviceProvider)
        {
            base.Register(serviceProvider);
            // After the base registration, this adds the single command that creates the
            // system.web node.
            SystemWebCommandRegistrar registrar = new SystemWebCommandRegistrar(serviceProvider);
            registrar.Register();
        }
    }

    /// <summary>
    /// Writes the edited system.web tree back into the application configuration file.
    /// </summary>
    public class SystemWebSettingsBuilder
    {
        /// <summary>
        /// Used to find the configuration file, the node factory and the command service.
        /// </summary>
        private IServiceProvider _serviceProvider;

        public SystemWebSettingsBuilder(IServiceProvider serviceProvider):base() 
        {
            _serviceProvider = serviceProvider;
        }

        public void SaveSettings(SystemWebSectionGroupNode sysWebNode)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            // This is the same mapped file that SystemWebNodeBuilder.BuildNode opens, so load and
            // save work on one file.
            map.ExeConfigFilename = ServiceHelper.GetApplicationConfigurationFile(_serviceProvider);
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            SystemWebSectionGroup sysWeb = config.GetSectionGroup("system.web") as SystemWebSectionGroup;

            // Only parameterless properties whose type derives from ConfigurationSection are
            // treated as sections. DefaultSection is left out because it has no typed settings to
            // copy, and so is a section that the tree never offers, before it is read (Mono drops
            // a read WebServicesSection from a Minimal save).
            foreach (PropertyInfo info in sysWeb.GetType().GetProperties())
            {
                if (typeof(ConfigurationSection).IsAssignableFrom(info.PropertyType) && info.GetIndexParameters().Length == 0 && info.PropertyType != typeof(DefaultSection)
                    && IsOffered(info.PropertyType))
                {
                    ConfigurationSection section = info.GetValue(sysWeb, new object[0]) as ConfigurationSection;
                    if (section != null)
                    {
                        // Nodes are looked up by the CLR property name, which is the name
                        // RecursiveBuild gave them when the tree was built.
                        NakedConfigurationNode node = sysWebNode.Nodes[info.Name] as NakedConfigurationNode;
                        // the node exists, copy values from the models
                        if (node != null)
                        {
                            CopyProperties(node, node.TheObject as ConfigurationElement, section);
                        }
                        else // the node does not exist, the value should be set as default
                        {
                            // A section with no node in the tree is reverted to its parent, so it
                            // drops out of this file and the inherited value applies again; it is
                            // removed from the file, as Mono does not implement
                            // SectionInformation.RevertToParent.
                            sysWeb.Sections.Remove(section.SectionInformation.Name);
                        }
                    }
                }
            }

            // A Minimal save writes only values that differ from inherited ones, which is why
            // sections without a node can simply be removed.
            config.Save(ConfigurationSaveMode.Minimal);
        }

        /// <summary>
        /// A section gets a node only when the group node has an add command for its node type.
        /// </summary>
        private bool IsOffered(Type sectionType)
        {
            // Maps the section type to the node type the factory would create for it.
            Type nodeType = ((INakedNodeFactory)_serviceProvider.GetService(typeof(INakedNodeFactory))).NodeTypeForDataType(sectionType);
            bool offered = false;
            ((IUICommandService)_serviceProvider.GetService(typeof(IUICommandService))).ForEach(typeof(SystemWebSectionGroupNode), delegate(ConfigurationUICommand command)
            {
                // The |= keeps the flag true once any add command for the group node creates this
                // node type; other commands cannot reset it.
                offered |= command is AddNakedNodeConfigurationUICommand && ((AddNakedNodeConfigurationUICommand)command).ChildType == nodeType;
            });
            return offered;
        }

        /// <summary>
        /// Recursively copies one node's model element onto the matching element of the freshly
        /// loaded configuration; any null argument ends the copy for that branch.
        /// </summary>
        private void CopyProperties(NakedConfigurationNode sourceNode, ConfigurationElement sourceElement, ConfigurationElement dest)
        {
            if (sourceElement == null || sourceNode == null || dest == null) return;
            
            // first, we build a dictionary of properties
            Dictionary<string, PropertyInformation> targetProperties = new Dictionary<string, PropertyInformation>();
            // The keys are the property names of the destination element. A name that appears
            // twice would throw here; a default collection that Mono names null is left out, as
            // the source lookup below does not find it either.
            foreach (PropertyInformation prop in dest.ElementInformation.Properties) 
            {
                if (prop.Name != null)
                    targetProperties.Add(prop.Name, prop);
            }

            // These locals are reused on every loop pass and every recursion level keeps its own
            // set.
            ConfigurationPropertyAttribute attribute = null;
            PropertyInformation sourceProperty=null;
            NakedConfigurationNode sourceChild=null;
            ConfigurationElement tempElement;

            // we traverse the ConfigurationProperty properties
            foreach (PropertyInfo info in sourceElement.GetType().GetProperties())
            {
                // Only properties carrying ConfigurationPropertyAttribute count, and the source is
                // looked up by the attribute's configuration name (such as "defaultRedirect"), not
                // by the CLR name.
                if (info.IsDefined(typeof(ConfigurationPropertyAttribute),true))
                {
                    attribute = info.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true)[0] as ConfigurationPropertyAttribute;
                    sourceProperty = sourceElement.ElementInformation.Properties[attribute.Name];

                    if(sourceProperty != null)
                    {
                        // check if the ConfigurationElement property from the dest object exists on the source,
                        // and set the value/copy values
                        if (targetProperties.ContainsKey(sourceProperty.Name))
                        {
                            // A nested element is copied by recursion instead of by assigning it,
                            // so the destination keeps its own loaded element object.
                            if (typeof (ConfigurationElement).IsAssignableFrom(targetProperties[sourceProperty.Name].Type))
                            {
                                // first check in the Node hierarchy            
                                sourceChild = sourceNode.Nodes[info.Name] as NakedConfigurationNode;
                                if (sourceChild != null)
                                {
                                    CopyProperties(sourceChild, sourceChild.TheObject as ConfigurationElement,
                                                   targetProperties[sourceProperty.Name].Value as
                                                   ConfigurationElement);
                                }
                                else // then check the object hierarchy
                                {
                                    // With no child node, the element comes from the node's
                                    // unioned object by configuration name; if neither is found,
                                    // the destination element stays as loaded.
                                    tempElement = sourceNode.GetUnionedObjectByName(sourceProperty.Name) as ConfigurationElement;
                                    if (tempElement != null)
                                    {
                                        CopyProperties(sourceNode, tempElement, targetProperties[sourceProperty.Name].Value as ConfigurationElement);
                                    }
                                }
                            }
                            else if (sourceProperty.Value != targetProperties[sourceProperty.Name].Value)
                            {
                                // Mono marks an element modified only through its own setter, and a
                                // Minimal save leaves out a nested element that is not modified. A
                                // property with no setter, or whose value is kept in another type
                                // (Mono's globalization encodings), is set as before.
                                if (info.CanWrite && info.PropertyType.IsInstanceOfType(sourceProperty.Value))
                                    info.SetValue(dest, sourceProperty.Value, null);
                                else
                                    targetProperties[sourceProperty.Name].Value = sourceProperty.Value;
                            }
                        }
                    }
                }
            }
 

            // Scalar properties are copied first, and then a collection node rebuilds the
            // destination's items through its own CopyTo; this also happens for nested nodes
            // during recursion.
            if(sourceNode is INakedCollectionNode)
            {
                ((INakedCollectionNode)sourceNode).CopyTo(dest);
            }

        }
    }

    /// <summary>
    /// Builds the system.web node tree from the application configuration file when the tool opens
    /// it.
    /// </summary>
    public class SystemWebNodeBuilder : NodeBuilder
    {
        /// <summary>
        /// Both services are fetched once in the constructor and used on every RecursiveBuild call.
        /// </summary>
        private INakedNodeFactory nakedNodeTypeFactory;
        private IUICommandService commandService;

        public SystemWebNodeBuilder(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            nakedNodeTypeFactory = (INakedNodeFactory)serviceProvider.GetService(typeof(INakedNodeFactory));
            commandService = (IUICommandService)serviceProvider.GetService(typeof(IUICommandService));
        }

        public void BuildNode(ConfigurationNode parentNode)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = ServiceHelper.GetApplicationConfigurationFile(this.ServiceProvider);
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            SystemWebSectionGroup sysWeb = config.GetSectionGroup("system.web") as SystemWebSectionGroup;

            // The group node is added even when none of its sections turns out to be present in
            // the file.
            SystemWebSectionGroupNode sysWebNode=new SystemWebSectionGroupNode(sysWeb);
            parentNode.AddNode(sysWebNode);
            
            foreach (PropertyInfo info in sysWeb.GetType().GetProperties())
            {
                // Same filter as SaveSettings but without IsOffered: every parameterless
                // ConfigurationSection property except DefaultSection is tried.
                if (typeof(ConfigurationSection).IsAssignableFrom(info.PropertyType)
                    && info.GetIndexParameters().Length == 0 && info.PropertyType != typeof(DefaultSection))
                {
                   ConfigurationSection section = info.GetValue(sysWeb, new object[0]) as ConfigurationSection;
                   if (section != null)
                   {
                       // The property name becomes the node name, which SaveSettings later uses to
                       // look the node up.
                       this.RecursiveBuild(section, sysWebNode, info.Name);
                   }
                }     
            }
        }

        /// <summary>
        /// Depth-first builder that returns the new node, or null when the element is skipped.
        /// </summary>
        ConfigurationNode RecursiveBuild(ConfigurationElement configuration, ConfigurationNode parentNode, string nodeName)
        {
            Type nodeType = nakedNodeTypeFactory.NodeTypeForDataType(configuration.GetType());
            // this node has already been processed
            if (nodeType == typeof(NakedConfigurationNode) ||
               nodeType == parentNode.GetType()) return null;

            // skip sections not present in the edited file (defaults not changed from project to project)
            if (configuration is ConfigurationSection && !((ConfigurationSection)configuration).ElementInformation.IsPresent) 
                return null;

            // The chosen node type needs a public constructor taking this element's type; the as
            // cast gives null for anything that is not a ConfigurationNode, and recursion then
            // stops.
            ConfigurationNode node = Activator.CreateInstance(nodeType, new object[] { configuration }) as ConfigurationNode;
            if (node != null)
            {
                node.Name = nodeName;
                // The node is attached only if the parent's type has an add command for it; the
                // Contains check keeps several matching commands from adding it twice.
                commandService.ForEach(parentNode.GetType(), delegate(ConfigurationUICommand command)
                {
                    if (command is AddNakedNodeConfigurationUICommand && 
                        ((AddNakedNodeConfigurationUICommand)command).ChildType == node.GetType()
                        && !parentNode.Nodes.Contains(node))
                    {
                        parentNode.AddNode(node);
                    }
                });

                // Recursion continues even when the node was not attached, so its children can
                // hang under a detached node.
                foreach (PropertyInfo info in configuration.GetType().GetProperties())
                {
                    if (typeof(ConfigurationElement).IsAssignableFrom(info.PropertyType))
                    {
                        // Indexed properties are skipped because they cannot be read without
                        // arguments.
                        if (info.GetIndexParameters().Length == 0)
                        {
                            ConfigurationElement element = info.GetValue(configuration, new object[0]) as ConfigurationElement;
                            if (element != null)
                            {
                                this.RecursiveBuild(element, node, info.Name);
                            }
                        }
                    }
                }               
            }

            return node;
        }
    }

    public class SystemWebCommandRegistrar : NakedNodeCommandRegistrar
    {
        public SystemWebCommandRegistrar(IServiceProvider serviceProvider)
            : base(serviceProvider)
        { }

        public override void Register()
        {
            // The command is titled "SystemWeb Settings", allows one node under the application
            // node, and uses machine configuration's system.web group, read on each Register call,
            // as its data.
            this.AddNakedNodeCommand("SystemWeb Settings", typeof(SystemWebSectionGroup), typeof(ConfigurationApplicationNode),
                NodeMultiplicity.Single, System.Configuration.ConfigurationManager.OpenMachineConfiguration().GetSectionGroup("system.web"));
        }
    }


	[Image(typeof(HttpHandlersSectionNode))]
    [SelectedImage(typeof(HttpHandlersSectionNode))]
    public class HttpHandlersSectionNode : NakedConfigurationNodeCollection<HttpHandlersSection, RWHttpHandlerAction>
    {
        public HttpHandlersSectionNode():this(new HttpHandlersSection()){}

        /// <summary>
        /// EmitClear comes from the inner Handlers collection, as with custom errors and
        /// credentials.
        /// </summary>
        public HttpHandlersSectionNode(HttpHandlersSection httpHandlers) : base(httpHandlers, httpHandlers.Handlers.EmitClear) 
        {
            foreach (HttpHandlerAction handler in httpHandlers.Handlers)
            {
                this.AddCollectionItem(new RWHttpHandlerAction(handler));
            }
        }

        public override void CopyTo(object target)
        {
            HttpHandlersSection section = target as HttpHandlersSection;
            if (section == null) return;

            // Mono's Clear leaves this alternate collection's insertion index behind, so the next
            // Add would throw; the handlers are removed one at a time instead.
            while (section.Handlers.Count > 0) section.Handlers.RemoveAt(0);
            // Items are added back in the node's order after the target has been emptied.
            foreach (RWHttpHandlerAction action in this.Collection)
            {
                section.Handlers.Add(action.CreateElement());
            }

            section.Handlers.EmitClear = this.EmitClear;
        }

        public override void AddCollectionItem()
        {
            // The dialog offers types implementing IHttpHandler; cancelling adds nothing.
            using (TypeSelectorUI ui = new TypeSelectorUI(typeof(IHttpHandler), typeof(IHttpHandler))) 
            {
                if (ui.ShowDialog() == DialogResult.OK) 
                {
                    // The new item holds only the chosen type, so path and verb stay unset until
                    // edited.
                    RWHttpHandlerAction action = new RWHttpHandlerAction(ui.SelectedType);
                    AddCollectionItem(action);
                }
            }
        }

        /// <summary>
        /// Empty, so no child commands are registered for this node.
        /// </summary>
        protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
        {}

        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
        {
            // These entries are added before the base call, the opposite of the globalization and
            // build provider nodes.
            propertyAttributeService.AddAttributeForProperty(typeof(HttpHandlerAction), "Type", new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(HttpHandlerAction), "Type", new BaseTypeAttribute(typeof(IHttpHandler)));
            base.InitializeProperties(propertyAttributeService);
        }
    }

    public class RWHttpHandlerAction : CollectionItem<HttpHandlerAction> 
    {
        public RWHttpHandlerAction() { }

        public RWHttpHandlerAction(Type t) 
        {
            // The chosen type is stored as an assembly-qualified name string, the form
            // CreateElement passes on as the handler type.
            this["type"] = t.AssemblyQualifiedName;
        }

        public RWHttpHandlerAction(HttpHandlerAction handler) : base(handler)
        { }

        public override HttpHandlerAction CreateElement()
        {
            // Arguments go in path, type, verb order; each is cast from the item's stored value.
            return new HttpHandlerAction((string)this["path"], (string)this["type"], (string)this["verb"]);
        }      
    }
}
