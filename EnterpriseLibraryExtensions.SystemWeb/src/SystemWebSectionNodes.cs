using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Configuration;
using System.Configuration.Provider;
using System.Configuration;
using System.Web.UI;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;
using EnterpriseLibraryExtensions.NakedNode;
using EnterpriseLibraryExtensions.NakedNode.Converters;

[assembly: EnterpriseLibraryExtensions.ConfigDesignVerbExport(typeof(EnterpriseLibraryExtensions.SystemWeb.MsdnHyperlinkVerb))]

namespace EnterpriseLibraryExtensions.SystemWeb
    {
    #region System Wide node

    /// <summary>
    /// System Wide Node for System.Web.Configuration.SiteMapSection
    /// </summary>
    [SelectedImage(typeof(SiteMapSectionNode))]
    [Image(typeof(SiteMapSectionNode))]
    public class SiteMapSectionNode : NakedConfigurationNode<SiteMapSection>
        {
        /// <summary>
        /// System Wide Node for System.Web.Configuration.SiteMapSection
        /// </summary>
        public SiteMapSectionNode() :
            this(new SiteMapSection())
            {
            }

        /// <summary>
        /// System Wide Node for System.Web.Configuration.SiteMapSection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public SiteMapSectionNode(SiteMapSection data)
            : base(data)
            {
            }

        /// <summary>
        /// Initialize Property attributes to convert its property to a usable node
        /// </summary>
        /// <param name="propertyAttributeService"></param>
        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
            {
            // DefaultProvider gets a drop-down of provider names taken from the provider settings
            // node found in the hierarchy. The value stays a free-text string.
            propertyAttributeService.AddAttributeForProperty(typeof(SiteMapSection), "DefaultProvider", new TypeConverterAttribute(typeof(ProviderElementCollectionTypeConverter)));
            base.InitializeProperties(propertyAttributeService);
            }
        }

    /// <summary>
    /// System Wide Node for System.Web.Configuration.MachineKeySection
    /// </summary>
    [SelectedImage(typeof(MachineKeySectionNode))]
    [Image(typeof(MachineKeySectionNode))]
    public class MachineKeySectionNode : NakedConfigurationNode<MachineKeySection>
        {
        /// <summary>
        /// System Wide Node for System.Web.Configuration.MachineKeySection
        /// </summary>
        public MachineKeySectionNode() :
            this(new MachineKeySection())
            {
            }

        /// <summary>
        /// System Wide Node for System.Web.Configuration.MachineKeySection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public MachineKeySectionNode(MachineKeySection data)
            : base(data)
            {
            }
        }

    /// <summary>
    /// System Wide Node for System.Web.Configuration.HttpModulesSection
    /// </summary>
    [SelectedImage(typeof(HttpModulesSectionNode))]
    [Image(typeof(HttpModulesSectionNode))]
    public class HttpModulesSectionNode : NakedConfigurationNodeCollection<HttpModulesSection, RWHttpModuleAction>
        {
        /// <summary>
        /// System Wide Node for System.Web.Configuration.HttpModulesSection
        /// </summary>
        public HttpModulesSectionNode() :
            this(new HttpModulesSection())
            {
            }

        /// <summary>
        /// System Wide Node for System.Web.Configuration.HttpModulesSection
        /// </summary>
        /// <param name="httpModules">Target instance of the object</param>
        public HttpModulesSectionNode(HttpModulesSection httpModules) :
            base(httpModules, httpModules.Modules.EmitClear)
            {
            // Each module read from the section is wrapped so it can be edited. The section's own
            // elements are not changed until CopyTo runs.
            foreach (HttpModuleAction ma in httpModules.Modules)
                {
                base.AddCollectionItem(new RWHttpModuleAction(ma));
                }
            }

        /// <summary>
        /// Initialize ContextCommand for this node, registering no command
        /// </summary>
        /// <param name="commandRegistrar">Command registrar for this node</param>
        protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
            {
            }

        /// <summary>
        /// Initialize Property attributes to convert its property to a usable node
        /// </summary>
        /// <param name="propertyAttributeService"></param>
        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
            {
            // The module type is edited as a string through a type picker. The next line limits
            // that picker to IHttpModule implementations, so both attributes are needed together.
            propertyAttributeService.AddAttributeForProperty(typeof(HttpModuleAction), "Type", new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(HttpModuleAction), "Type", new BaseTypeAttribute(typeof(IHttpModule)));
            base.InitializeProperties(propertyAttributeService);
            }

        /// <summary>
        /// Overrides CopyTo to create HttpModuleAction array on target instance
        /// </summary>
        /// <param name="o">Copy target</param>
        public override void CopyTo(object o)
            {
            // A target of any other type is ignored without error. The same pattern is used by
            // every CopyTo in this file.
            HttpModulesSection target = o as HttpModulesSection;

            if (target == null)
                {
                return;
                }

            // The target is cleared before copying so that it ends up holding exactly the edited
            // list, in the editor's order. Without the clear, entries would be duplicated on every
            // save.
            target.Modules.Clear();

            foreach (RWHttpModuleAction ma in this.Collection)
                {
                target.Modules.Add(ma.CreateElement());
                }

            // EmitClear is copied last so the written section keeps the user's choice about
            // emitting a clear element, which drops inherited modules.
            target.Modules.EmitClear = this.EmitClear;
            }

        /// <summary>
        /// Overrides AddCollectionItem to create new Element from selected type
        /// </summary>
        public override void AddCollectionItem()
            {
            // The picker is limited to IHttpModule implementations. Cancelling the dialog adds
            // nothing to the collection.
            using (TypeSelectorUI editor = new TypeSelectorUI(typeof(IHttpModule), typeof(IHttpModule)))
                {
                if (editor.ShowDialog() == DialogResult.OK)
                    {
                    // The new module is named after the type's short name. For a type
                    // Foo.BarModule the entry is named "BarModule". Two modules of the same short
                    // name would get the same name.
                    RWHttpModuleAction httpModule = new RWHttpModuleAction(editor.SelectedType.Name, editor.SelectedType);

                    base.AddCollectionItem(httpModule);
                    }
                }
            }
        }

    /// <summary>
    /// Wrapper class for HttpModuleAction
    /// </summary>
    public class RWHttpModuleAction : CollectionItem<HttpModuleAction>
        {
        /// <summary>
        /// Default constructor, do not use
        /// </summary>
        public RWHttpModuleAction() :
            base()
            {
            }

        /// <summary>
        /// Wraps a module read from an existing section.
        /// </summary>
        public RWHttpModuleAction(HttpModuleAction moduleAction) :
            base(moduleAction)
            {
            }

        /// <summary>
        /// Used by the type picker. The module name defaults to the selected type's short name, and
        /// the type is stored assembly-qualified. A null type throws.
        /// </summary>
        public RWHttpModuleAction(string name, Type t) :
            base()
            {
            this["name"] = name;
            this["type"] = t.AssemblyQualifiedName;
            }

        /// <summary>
        /// Create new element from its property
        /// </summary>
        /// <returns>A copy of itself</returns>
        public override HttpModuleAction CreateElement()
            {
            // Builds a fresh element from the current name and type slots. The section then holds
            // new objects, not the ones that were read.
            return new HttpModuleAction((string)this["name"], (string)this["type"]);
            }
        }
    #endregion

    #region Web Node

    /// <summary>
    /// Web Node for System.Web.Configuration.NamespaceCollection
    /// </summary>
    [SelectedImage(typeof(NamespaceCollectionNode))]
    [Image(typeof(NamespaceCollectionNode))]
    public class NamespaceCollectionNode : NakedConfigurationNodeCollection<NamespaceCollection, NamespaceCollectionNode.RWNamespace>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.NamespaceCollection
        /// </summary>
        public NamespaceCollectionNode() :
            base()
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.NamespaceCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public NamespaceCollectionNode(NamespaceCollection data)
            : base(data, data.EmitClear)
            {
            // Wraps each namespace entry in read order.
            foreach (NamespaceInfo nameSpace in data)
                {
                base.AddCollectionItem(new RWNamespace(nameSpace));
                }
            }

        /// <summary>
        /// Validates the object and nested objects
        /// </summary>
        public override void Validate(IList<ValidationError> errors)
            {
            base.Validate(errors);
            }

        /// <summary>
        /// Overrides CopyTo to create NamespaceInfo array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            NamespaceCollection namespaces = target as NamespaceCollection;

            if (namespaces != null)
                {
                // Cleared first so the saved list matches the editor list exactly, including
                // removals.
                namespaces.Clear();

                foreach (RWNamespace rwNamespace in this.Collection)
                    {
                    namespaces.Add(rwNamespace.CreateElement());
                    }
                // Carries the clear-inherited flag over to the saved collection.
                namespaces.EmitClear = this.EmitClear;
                }
            }

        /// <summary>
        /// Wrapper class for NamespaceInfo
        /// </summary>
        public class RWNamespace : CollectionItem<NamespaceInfo>
            {
            /// <summary>
            /// Default constructor, do not use
            /// </summary>
            public RWNamespace()
                : base()
                {
                }

            /// <summary>
            /// Wraps an existing namespace entry.
            /// </summary>
            public RWNamespace(NamespaceInfo namespaceInfo) :
                base(namespaceInfo)
                {
                }

            /// <summary>
            /// Create new element from its user settable property
            /// </summary>
            /// <returns>A copy of itself</returns>
            public override NamespaceInfo CreateElement()
                {
                // Only the namespace slot is used, so the namespace is its whole identity.
                return new NamespaceInfo((string)this["namespace"]);
                }
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.ProfilePropertySettingsCollection
    /// </summary>
    [Image(typeof(ProfilePropertySettingsCollectionNode))]
    [SelectedImage(typeof(ProfilePropertySettingsCollectionNode))]
    public class ProfilePropertySettingsCollectionNode : NakedConfigurationNodeCollection<ProfilePropertySettingsCollection, ProfilePropertySettingsCollectionNode.RWPropertySettings>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.ProfilePropertySettingsCollection
        /// </summary>
        public ProfilePropertySettingsCollectionNode() :
            base()
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.ProfilePropertySettingsCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public ProfilePropertySettingsCollectionNode(ProfilePropertySettingsCollection data) :
            base(data, data.EmitClear)
            {
            // Wraps each profile property entry in read order.
            foreach (ProfilePropertySettings profilePropertySettings in data)
                {
                base.AddCollectionItem(new RWPropertySettings(profilePropertySettings));
                }
            }

        /// <summary>
        /// Validates the object and nested objects
        /// </summary>
        public override void Validate(IList<ValidationError> errors)
            {
            base.Validate(errors);
            }

        /// <summary>
        /// Add virtual properties to the property browser grid
        /// </summary>
        protected override void AddUnionedObjects()
            {
            // Add a virtual property of NameProperty class
            base.AddUnionedObject("_name", new NameProperty(this));
            }

        /// <summary>
        /// Virtual property class to add virtual Name property
        /// </summary>
        class NameProperty
            {
            /// <summary>
            /// The node whose name the grid edits. Reads and writes go straight through to it.
            /// </summary>
            private ConfigurationNode _node;

            public NameProperty(ConfigurationNode node)
                {
                _node = node;
                }

            /// <summary>
            /// This category text makes the grid list Name in a group labelled "(name)", which
            /// sorts ahead of the other groups.
            /// </summary>
            [Category("(name)")]
            public string Name
                {
                // Reads and writes go straight to the node, so renaming in the grid renames the
                // tree node.
                get { return _node.Name; }
                set { _node.Name = value; }
                }
            }

        /// <summary>
        /// Overrides CopyTo to create ProfilePropertySettings array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            ProfilePropertySettingsCollection ppsc = target as ProfilePropertySettingsCollection;

            if (ppsc != null)
                {
                // Cleared first so that removed profile properties do not survive a save.
                ppsc.Clear();
                foreach (RWPropertySettings rwPropertySetting in this.Collection)
                    {
                    ppsc.Add(rwPropertySetting.CreateElement());
                    }
                // Carries the clear-inherited flag over to the saved collection.
                ppsc.EmitClear = this.EmitClear;
                }
            }

        /// <summary>
        /// Wrapper class for ProfilePropertySettings
        /// </summary>
        public class RWPropertySettings : CollectionItem<ProfilePropertySettings>
            {
            /// <summary>
            /// Default constructor, do not use
            /// </summary>
            public RWPropertySettings()
                : base()
                {
                }

            /// <summary>
            /// Wraps an existing profile property entry.
            /// </summary>
            public RWPropertySettings(ProfilePropertySettings profilePropertySettings)
                : base(profilePropertySettings)
                {
                }

            /// <summary>
            /// Create new element from its user settable property
            /// </summary>
            /// <returns>A copy of itself</returns>
            public override ProfilePropertySettings CreateElement()
                {
                // Each slot is cast to its exact type. A slot that is null or holds another type,
                // such as a missing "readOnly", throws an InvalidCastException or
                // NullReferenceException while saving.
                return new ProfilePropertySettings((string)this["name"], (bool)this["readOnly"], (SerializationMode)this["serializeAs"], (string)this["provider"],
                            (string)this["defaultValue"], (string)this["type"], (bool)this["allowAnonymous"], (string)this["customProviderData"]);
                }
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.HttpRuntimeSection
    /// </summary>
    [SelectedImage(typeof(HttpRuntimeSectionNode))]
    [Image(typeof(HttpRuntimeSectionNode))]
    public class HttpRuntimeSectionNode : NakedConfigurationNode<HttpRuntimeSection>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.HttpRuntimeSection
        /// </summary>
        public HttpRuntimeSectionNode() :
            this(new HttpRuntimeSection())
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.HttpRuntimeSection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public HttpRuntimeSectionNode(HttpRuntimeSection data)
            : base(data)
            {
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.AssemblyCollection
    /// </summary>
    [SelectedImage(typeof(AssemblyCollectionNode))]
    [Image(typeof(AssemblyCollectionNode))]
    public class AssemblyCollectionNode : NakedConfigurationNodeCollection<AssemblyCollection, AssemblyCollectionNode.RWAssembly>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.AssemblyCollection
        /// </summary>
        public AssemblyCollectionNode() :
            base()
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.AssemblyCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public AssemblyCollectionNode(AssemblyCollection data) :
            base(data, data.EmitClear, false)
            {
            // Wraps each assembly entry. The false passed to the base constructor as canClear
            // leaves out the InheritCollectionItems row that most collection nodes offer.
            foreach (AssemblyInfo assembly in data)
                {
                base.AddCollectionItem(new RWAssembly(assembly));
                }
            }

        /// <summary>
        /// Overrides CopyTo to create AssemblyInfo array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            AssemblyCollection assemblies = target as AssemblyCollection;

            if (assemblies != null)
                {
                // Cleared first so the saved assembly list mirrors the editor list.
                assemblies.Clear();

                foreach (RWAssembly rwAssembly in this.Collection)
                    {
                    assemblies.Add(rwAssembly.CreateElement());
                    }
                assemblies.EmitClear = this.EmitClear;
                }
            }

        /// <summary>
        /// Wrapper class for AssemblyInfo
        /// </summary>
        public class RWAssembly : CollectionItem<AssemblyInfo>
            {
            /// <summary>
            /// Default constructor, do not use
            /// </summary>
            public RWAssembly() :
                base()
                {
                }

            /// <summary>
            /// Wraps an existing assembly entry.
            /// </summary>
            public RWAssembly(AssemblyInfo asm)
                : base(asm)
                {
                }

            /// <summary>
            /// Create new element from its user settable property
            /// </summary>
            /// <returns>A copy of itself</returns>
            public override AssemblyInfo CreateElement()
                {
                // Only the assembly slot is used to build the element.
                return new AssemblyInfo((string)this["assembly"]);
                }
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.ExpressionBuilderCollection
    /// </summary>
    [Image(typeof(ExpressionBuilderCollectionNode))]
    [SelectedImage(typeof(ExpressionBuilderCollectionNode))]
    public class ExpressionBuilderCollectionNode : NakedConfigurationNodeCollection<ExpressionBuilderCollection, ExpressionBuilderCollectionNode.RWExpressionBuilder>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.ExpressionBuilderCollection
        /// </summary>
        public ExpressionBuilderCollectionNode() :
            base()
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.ExpressionBuilderCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public ExpressionBuilderCollectionNode(ExpressionBuilderCollection data) :
            base(data, data.EmitClear)
            {
            // Wraps each expression builder entry in read order.
            foreach (ExpressionBuilder expressionBuilder in data)
                {
                base.AddCollectionItem(new RWExpressionBuilder(expressionBuilder));
                }
            }

        /// <summary>
        /// Overrides CopyTo to create ExpressionBuilder array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            ExpressionBuilderCollection expBuilderColl = target as ExpressionBuilderCollection;

            if (expBuilderColl != null)
                {
                // Cleared first so the saved builder list mirrors the editor list.
                expBuilderColl.Clear();

                foreach (RWExpressionBuilder expBuilder in this.Collection)
                    {
                    expBuilderColl.Add(expBuilder.CreateElement());
                    }
                expBuilderColl.EmitClear = this.EmitClear;
                }
            }

        /// <summary>
        /// Wrapper class for ExpressionBuilder
        /// </summary>
        public class RWExpressionBuilder : CollectionItem<ExpressionBuilder>
            {
            /// <summary>
            /// Default constructor, do not use
            /// </summary>
            public RWExpressionBuilder() :
                base()
                {
                }

            /// <summary>
            /// Wraps an existing expression builder entry.
            /// </summary>
            public RWExpressionBuilder(ExpressionBuilder expressionBuilder)
                : base(expressionBuilder)
                {
                }

            /// <summary>
            /// Create new element from its user settable property
            /// </summary>
            /// <returns>A copy of itself</returns>
            public override ExpressionBuilder CreateElement()
                {
                // Rebuilt from the prefix and type slots only.
                return new ExpressionBuilder((string)this["expressionPrefix"], (string)this["type"]);
                }
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.HostingEnvironmentSection
    /// </summary>
    [Image(typeof(HostingEnvironmentSectionNode))]
    [SelectedImage(typeof(HostingEnvironmentSectionNode))]
    public class HostingEnvironmentSectionNode : NakedConfigurationNode<HostingEnvironmentSection>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.HostingEnvironmentSection
        /// </summary>
        public HostingEnvironmentSectionNode() :
            this(new HostingEnvironmentSection())
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.HostingEnvironmentSection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public HostingEnvironmentSectionNode(HostingEnvironmentSection data)
            : base(data)
            {
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.SecurityPolicySection
    /// </summary>
    [Image(typeof(SecurityPolicySectionNode))]
    [SelectedImage(typeof(SecurityPolicySectionNode))]
    public class SecurityPolicySectionNode : NakedConfigurationNode<SecurityPolicySection>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.SecurityPolicySection
        /// </summary>
        public SecurityPolicySectionNode() :
            this(new SecurityPolicySection())
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.SecurityPolicySection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public SecurityPolicySectionNode(SecurityPolicySection data)
            : base(data)
            {
            }
        }

    #endregion

    #region Web General Group Node

    /// <summary>
    /// Type converter to convert Provider
    /// </summary>
    public class ProviderElementCollectionTypeConverter : StringConverter
        {
        /// <summary>
        /// Returning false lets the user type a provider name that is not in the list, for example
        /// one defined in a parent configuration file.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
            return false;
            }

        /// <summary>
        /// Turns the property into a drop-down fed by GetStandardValues.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
            return true;
            }

        /// <summary>
        /// Return list of names of all providers in the related provider settings node
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
            // instantiate list for standard values
            List<string> providerNames = new List<string>();

            // Standard values are built only when the grid is editing a ConfigurationNode. Any
            // other context yields an empty list, and the grid still allows free text because the
            // list is not exclusive.
            ConfigurationNode targetNode = context.Instance as ConfigurationNode;

            // The provider list comes from the first ProviderSettingsCollectionNode that the
            // hierarchy finds for this node. When there is none, the list is empty.
            if (targetNode != null)
                {
                // if instance is a ConfigurationNode, find its provider settings node
                ProviderSettingsCollectionNode holder = targetNode.Hierarchy.FindNodeByType(targetNode, typeof(ProviderSettingsCollectionNode)) as ProviderSettingsCollectionNode;

                if (holder != null)
                    {
                    foreach (RWProviderSettings provider in holder.Collection)
                        {
                        providerNames.Add(provider.Name);
                        }
                    }
                }
            // Always returns a collection, even an empty one, so the grid's drop-down never
            // receives null.
            return new StandardValuesCollection(providerNames);
            }
        }

    /// <summary>
    /// Web Node for System.Web.Configuration.ProfileSettingsCollection
    /// </summary>
    [SelectedImage(typeof(ProfileSettingsCollectionNode))]
    [Image(typeof(ProfileSettingsCollectionNode))]
    public class ProfileSettingsCollectionNode : NakedConfigurationNodeCollection<ProfileSettingsCollection, ProfileSettingsCollectionNode.RWProfileSettings>
        {
        /// <summary>
        /// Web Node for System.Web.Configuration.ProfileSettingsCollection
        /// </summary>
        public ProfileSettingsCollectionNode() :
            base()
            {
            }

        /// <summary>
        /// Web Node for System.Web.Configuration.ProfileSettingsCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public ProfileSettingsCollectionNode(ProfileSettingsCollection data) :
            base(data, data.EmitClear)
            {
            // Wraps each profile settings entry in read order.
            foreach (ProfileSettings profileSettings in data)
                {
                base.AddCollectionItem(new RWProfileSettings(profileSettings));
                }
            }

        /// <summary>
        /// Validates the object and nested objects
        /// </summary>
        public override void Validate(IList<ValidationError> errors)
            {
            base.Validate(errors);
            }

        /// <summary>
        /// Overrides CopyTo to create ProfileSettings array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            ProfileSettingsCollection profileSettingsColl = target as ProfileSettingsCollection;

            if (profileSettingsColl != null)
                {
                // Cleared first so the saved profile list mirrors the editor list.
                profileSettingsColl.Clear();

                foreach (RWProfileSettings rwProfileSettings in this.Collection)
                    {
                    profileSettingsColl.Add(rwProfileSettings.CreateElement());
                    }
                profileSettingsColl.EmitClear = this.EmitClear;
                }
            }

        /// <summary>
        /// Wrapper class for ProfileSettings
        /// </summary>
        public class RWProfileSettings : CollectionItem<ProfileSettings>
            {
            /// <summary>
            /// Default constructor, do not use
            /// </summary>
            public RWProfileSettings()
                : base()
                {
                }

            /// <summary>
            /// Wraps an existing profile settings entry.
            /// </summary>
            public RWProfileSettings(ProfileSettings profileSettings)
                : base(profileSettings)
                {
                }

            /// <summary>
            /// Create new element from its user settable property
            /// </summary>
            /// <returns>A copy of itself</returns>
            public override ProfileSettings CreateElement()
                {
                // Value-type slots are unboxed directly, so minInstances, maxLimit and minInterval
                // must hold an int, an int and a TimeSpan, or the save throws.
                return new ProfileSettings((string)this["name"], (int)this["minInstances"], (int)this["maxLimit"],
                            (TimeSpan)this["minInterval"], (string)this["custom"]);
                }
            }
        }

    #endregion

    #region System.Configuration Web Node

    /// <summary>
    /// Configuration Section UI Node for SystemWebSectionGroup
    /// </summary>
    [Image(typeof(SystemWebSectionGroupNode))]
    [SelectedImage(typeof(SystemWebSectionGroupNode))]
    public class SystemWebSectionGroupNode : NakedConfigurationNode<SystemWebSectionGroup>
        {
        /// <summary>
        /// Configuration Section UI Node for SystemWebSectionGroup
        /// </summary>
        public SystemWebSectionGroupNode() :
            this(new SystemWebSectionGroup())
            {
            }

        /// <summary>
        /// Configuration Section UI Node for SystemWebSectionGroup
        /// </summary>
        /// <param name="sysWebGroup">Target instance of the object</param>
        public SystemWebSectionGroupNode(SystemWebSectionGroup sysWebGroup) :
            base(sysWebGroup)
            {
            // Renames the node after construction so that the tree label does not take its text
            // from the type.
            Rename("SystemWeb setting");
            }

        /// <summary>
        /// Initialize ContextCommand for this node, disabling unwanted command
        /// </summary>
        /// <param name="commandRegistrar">Command registrar for this node</param>
        protected override void InitializeCommands(NakedNodeCommandRegistrar commandRegistrar)
            {
            // Stops a command being offered for the web services section under this group.
            commandRegistrar.DisableRegistration(typeof(System.Web.Services.Configuration.WebServicesSection)); // System.Web.Service
            // Stops a command being offered for the web controls section under this group.
            commandRegistrar.DisableRegistration(typeof(WebControlsSection)); // System.Web.UI
            // The base registration runs after the exclusions, so they are already in place when
            // commands are registered.
            base.InitializeCommands(commandRegistrar);
            }
        }
    #endregion

    /// <summary>
    /// Generic Node for System.Web.Configuration.ProcessModelSection
    /// </summary>
    [Image(typeof(ProcessModelSectionNode))]
    [SelectedImage(typeof(ProcessModelSectionNode))]
    public class ProcessModelSectionNode : NakedConfigurationNode<ProcessModelSection>
        {
        /// <summary>
        /// Generic Node for System.Web.Configuration.ProcessModelSection
        /// </summary>
        public ProcessModelSectionNode() :
            this(new ProcessModelSection())
            {
            }

        /// <summary>
        /// Generic Node for System.Web.Configuration.ProcessModelSection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public ProcessModelSectionNode(ProcessModelSection data)
            : base(data)
            {
            }

        /// <summary>
        /// Initialize Property attributes to convert its property to a usable node
        /// </summary>
        /// <param name="propertyAttributeService"></param>
        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
            {
            // No extra attributes are added, so the section's properties are shown as the base
            // node presents them.
            base.InitializeProperties(propertyAttributeService);
            }
        }

    #region System.Configuration UI Node

    #region Provider Node

    /// <summary>
    /// System.Configuration.Provider Node for System.Configuration.ProviderSettingsCollection
    /// </summary>
    [SelectedImage(typeof(ProviderSettingsCollectionNode))]
    [Image(typeof(ProviderSettingsCollectionNode))]
    public class ProviderSettingsCollectionNode : NakedConfigurationNodeCollection<ProviderSettingsCollection, RWProviderSettings>
        {
        /// <summary>
        /// System.Configuration.Provider Node for System.Configuration.ProviderSettingsCollection
        /// </summary>
        public ProviderSettingsCollectionNode() :
            this(new ProviderSettingsCollection())
            {
            }

        /// <summary>
        /// System.Configuration.Provider Node for System.Configuration.ProviderSettingsCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public ProviderSettingsCollectionNode(ProviderSettingsCollection data) :
            base(data, data.EmitClear)
            {
            // The base constructor above already reads data.EmitClear, so a null here fails before
            // this check is reached.
            if (data != null)
                {
                foreach (ProviderSettings providerSettings in data)
                    {
                    base.AddCollectionItem(new RWProviderSettings(providerSettings));
                    }
                }
            }

        /// <summary>
        /// Overrides AddCollectionItem to create new Element from selected type
        /// </summary>
        public override void AddCollectionItem()
            {
            // The picker is limited to ProviderBase subclasses. The dialog is disposed whether or
            // not a type was chosen.
            using (TypeSelectorUI typeSelector = new TypeSelectorUI(typeof(ProviderBase), typeof(ProviderBase)))
                {
                if (typeSelector.ShowDialog() == DialogResult.OK)
                    {
                    // The new provider is named after the selected type's short name, so adding
                    // the same type twice produces two entries with the same name.
                    RWProviderSettings rwProviderSettings = new RWProviderSettings(typeSelector.SelectedType.Name, typeSelector.SelectedType);
                    base.AddCollectionItem(rwProviderSettings);
                    }
                }
            }

        /// <summary>
        /// Overrides CopyTo to create ProviderSettings array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            ProviderSettingsCollection settings = target as ProviderSettingsCollection;

            if (settings == null)
                {
                return;
                }

            // Cleared first so the saved provider list mirrors the editor list, in the same order.
            settings.Clear();
            foreach (RWProviderSettings providerSettings in this.Collection)
                {
                settings.Add(providerSettings.CreateElement());
                }

            // Carries the clear-inherited flag over to the saved collection.
            settings.EmitClear = this.EmitClear;
            }

        /// <summary>
        /// Initialize Property attributes to convert its property to a usable node
        /// </summary>
        /// <param name="propertyAttributeService"></param>
        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
            {
            // The provider Type property is shown through a Type converter and a type picker. The
            // picker is limited to ProviderBase subclasses by the attribute after it.
            propertyAttributeService.AddAttributeForProperty(typeof(ProviderSettings), "Type", new TypeAttribute(typeof(Type), typeof(TypeTypeConverter)));

            propertyAttributeService.AddAttributeForProperty(typeof(ProviderSettings), "Type", new EditorAttribute(typeof(TypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(ProviderSettings), "Type", new BaseTypeAttribute(typeof(ProviderBase)));
            base.InitializeProperties(propertyAttributeService);
            }
        }

    /// <summary>
    /// Wrapper class for ProviderSettings
    /// </summary>
    public class RWProviderSettings : CollectionItem<ProviderSettings>
        {
        /// <summary>
        /// Holds values for property names that the wrapped ProviderSettings does not expose, kept
        /// per item.
        /// </summary>
        private Dictionary<string, object> _attributes = new Dictionary<string, object>();

        /// <summary>
        /// Default constructor, do not use
        /// </summary>
        public RWProviderSettings() :
            base()
            {
            }

        /// <summary>
        /// Used by the type picker. The type is stored by its assembly-qualified name so the
        /// written setting can be loaded without the editor's loaded assemblies. A null type throws
        /// here.
        /// </summary>
        public RWProviderSettings(string name, Type t) :
            base()
            {
            this["name"] = name;
            this["type"] = t.AssemblyQualifiedName;
            }

        /// <summary>
        /// Wraps a provider read from existing configuration.
        /// </summary>
        public RWProviderSettings(ProviderSettings providerSettings) :
            base(providerSettings)
            {
            }

        /// <summary>
        /// Create new element from its property
        /// </summary>
        /// <returns>A copy of itself</returns>
        public override ProviderSettings CreateElement()
            {
            // Name and type are carried into the new element, and the values kept in the
            // unmapped attribute store become its parameters.
            ProviderSettings target = new ProviderSettings((string)this["name"], (string)this["type"]);
            foreach (KeyValuePair<string, object> attribute in _attributes)
                {
                target.Parameters[attribute.Key] = (string)attribute.Value;
                }
            return target;
            }

        /// <summary>
        /// The provider name pickers list this value. It reads the "name" slot directly, so it
        /// follows edits made in the property grid.
        /// </summary>
        public string Name
            {
            get
                {
                return (string)this["name"];
                }
            }

        /// <summary>
        /// Properties that CollectionItem cannot map to the wrapped ProviderSettings end up here.
        /// An unknown name returns null rather than throwing, so a property that was never set
        /// reads as empty.
        /// </summary>
        protected override object UnknownPropertyGet(string name)
            {
            if (_attributes.ContainsKey(name))
                {
                return _attributes[name];
                }
            return null;
            }

        /// <summary>
        /// Stores any unmapped property by name. Setting the same name again overwrites the earlier
        /// value, and the store never rejects a name.
        /// </summary>
        protected override void UnknownPropertySet(string name, object value)
            {
            _attributes[name] = value;
            }
        }
    #endregion

    /// <summary>
    /// System.Configuration.Provider Node for System.Web.Configuration.TagMapCollection
    /// </summary>
    [SelectedImage(typeof(TagMapCollectionNode))]
    [Image(typeof(TagMapCollectionNode))]
    public class TagMapCollectionNode : NakedConfigurationNodeCollection<TagMapCollection, TagMapCollectionNode.RWTagMap>
        {
        /// <summary>
        /// System.Configuration.Provider Node for System.Web.Configuration.TagMapCollection
        /// </summary>
        public TagMapCollectionNode() :
            base()
            {
            }

        /// <summary>
        /// System.Configuration.Provider Node for System.Web.Configuration.TagMapCollection
        /// </summary>
        /// <param name="data">Target instance of the object</param>
        public TagMapCollectionNode(TagMapCollection data) :
            base(data, data.EmitClear)
            {
            // Wraps each tag map entry in read order.
            foreach (TagMapInfo tagMap in data)
                {
                base.AddCollectionItem(new RWTagMap(tagMap));
                }
            }

        /// <summary>
        /// Validates the object and nested objects
        /// </summary>
        public override void Validate(IList<ValidationError> errors)
            {
            base.Validate(errors);
            }

        /// <summary>
        /// Initialize Property attributes to convert its property to a usable node
        /// </summary>
        /// <param name="propertyAttributeService"></param>
        protected override void InitializeProperties(IPropertyAttributeService propertyAttributeService)
            {
            // Both the tag type and the mapped tag type are picked as strings from Control
            // subclasses. Each property needs both the editor and the base type attribute.
            propertyAttributeService.AddAttributeForProperty(typeof(TagMapInfo), "TagType", new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(TagMapInfo), "TagType", new BaseTypeAttribute(typeof(System.Web.UI.Control)));

            propertyAttributeService.AddAttributeForProperty(typeof(TagMapInfo), "MappedTagType", new EditorAttribute(typeof(StringTypeSelectorEditor), typeof(UITypeEditor)));
            propertyAttributeService.AddAttributeForProperty(typeof(TagMapInfo), "MappedTagType", new BaseTypeAttribute(typeof(System.Web.UI.Control)));
            base.InitializeProperties(propertyAttributeService);
            }

        /// <summary>
        /// Overrides CopyTo to create TagMapInfo array on target instance
        /// </summary>
        /// <param name="target">Copy target</param>
        public override void CopyTo(object target)
            {
            TagMapCollection tagMapColl = target as TagMapCollection;

            if (tagMapColl != null)
                {
                // Cleared first so the saved tag map list mirrors the editor list.
                tagMapColl.Clear();

                foreach (RWTagMap rwTagMap in this.Collection)
                    {
                    tagMapColl.Add(rwTagMap.CreateElement());
                    }
                tagMapColl.EmitClear = this.EmitClear;
                }
            }

        /// <summary>
        /// Wrapper class for TagMapInfo
        /// </summary>
        public class RWTagMap : CollectionItem<TagMapInfo>
            {
            /// <summary>
            /// Default constructor, do not use
            /// </summary>
            public RWTagMap()
                : base()
                {
                }

            /// <summary>
            /// Wraps an existing tag map entry.
            /// </summary>
            public RWTagMap(TagMapInfo tagMap)
                : base(tagMap)
                {
                }

            /// <summary>
            /// Create new element from its user settable property
            /// </summary>
            /// <returns>A copy of itself</returns>
            public override TagMapInfo CreateElement()
                {
                // Rebuilt from the two type-name slots. Both are stored as strings.
                return new TagMapInfo((string)this["tagType"], (string)this["mappedTagType"]);
                }
            }
        }
    #endregion

    /// <summary>
    /// Reference to msdn for nodes whose object type belongs to a System namespace
    /// </summary>
    public class MsdnHyperlinkVerb : IConfigDesignerVerb
        {
        class VerbContainer
            {
            private object o;
            private DesignerVerb _verb;

            /// <summary>
            /// Keeps the object whose type names the documentation page. A new container and verb
            /// are built each time verbs are requested for a node.
            /// </summary>
            public VerbContainer(object o)
                {
                this.o = o;
                // The verb is bound to this container's handler, so the wrapped object stays
                // reachable for as long as the verb is held.
                _verb = new DesignerVerb("Documentation on MSDN", new EventHandler(DoExecute));
                }

            public void DoExecute(object sender, EventArgs args)
                {
                // The page address is built from the wrapped object's full type name. The verb
                // therefore always points at the concrete runtime type, not the declared type of
                // the node.
                string url = string.Format("http://msdn2.microsoft.com/en-us/library/{0}_properties(VS.80).aspx", o.GetType().FullName);
                // Any failure to start the browser process is swallowed, so a missing browser or a
                // blocked launch leaves the editor running and shows no message.
                try
                    {
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = @"iexplore.exe";
                    p.StartInfo.Arguments = url;
                    p.Start();
                    }
                catch
                    {
                    }
                }

            /// <summary>
            /// The verb built in the constructor. The same instance is returned on every read.
            /// </summary>
            public DesignerVerb TheVerb
                {
                get
                    {
                    return _verb;
                    }
                }
            }

        public List<DesignerVerb> VerbsForConfigurationNode(ConfigurationNode o)
            {
            // Only nodes that wrap an object whose runtime type lives in a namespace starting with
            // "System" get the documentation verb. Every other node gets an empty list, never
            // null, so callers can always merge the result.
            if (o is NakedConfigurationNode && ((NakedConfigurationNode)o).TheObject.GetType().Namespace.StartsWith("System"))
                {
                return new List<DesignerVerb>(new DesignerVerb[]{
                new VerbContainer(((NakedConfigurationNode)o).TheObject).TheVerb
                });
                }

            return new List<DesignerVerb>();
            }
        }
    }
