// Stand-in for the configuration editor's host program (not the editor itself): it loads the six
// parts, registers their design managers, opens a file and saves it.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design.Validation;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design.UI
{
    public class EditorHost
    {
        /// <summary>
        /// The parts, the core part first: its design manager registers the services that the
        /// others read when they register.
        /// </summary>
        public static readonly string[] PartAssemblyNames =
        {
            "EnterpriseLibraryExtensions",
            "EnterpriseLibraryExtensions.EnvironmentalOverrides",
            "EnterpriseLibraryExtensions.NakedNode",
            "EnterpriseLibraryExtensions.PasswordParameter",
            "EnterpriseLibraryExtensions.Protection",
            "EnterpriseLibraryExtensions.SystemWeb"
        };

        private readonly ConfigurationUIHierarchyService hierarchies = new ConfigurationUIHierarchyService();

        /// <summary>
        /// Loads every part before any manager registers, so that what scans the loaded
        /// assemblies finds them all.
        /// </summary>
        public EditorHost()
        {
            // Mono's CryptoConfig lacks the XML-encryption name of the cipher that its RSA
            // protected-configuration provider writes, so without it a protected section written
            // here could not be read back.
            CryptoConfig.AddAlgorithm(typeof(RijndaelManaged), "http://www.w3.org/2001/04/xmlenc#aes256-cbc");
            Services = new ServiceContainer();
            Window = new HostWindow(this);
            Services.AddService(typeof(IUIService), Window);
            Services.AddService(typeof(IUICommandService), new UICommandService());
            Services.AddService(typeof(INodeNameCreationService), new NodeNameCreationService());
            Services.AddService(typeof(IConfigurationUIHierarchyService), hierarchies);

            List<Assembly> parts = new List<Assembly>();
            foreach (string name in PartAssemblyNames)
            {
                parts.Add(Assembly.Load(name));
            }
            Managers = new List<ConfigurationDesignManager>();
            foreach (Assembly part in parts)
            {
                foreach (ConfigurationDesignManagerAttribute attribute in part.GetCustomAttributes(typeof(ConfigurationDesignManagerAttribute), false))
                {
                    Managers.Add((ConfigurationDesignManager)Activator.CreateInstance(attribute.ConfigurationDesignManager));
                }
            }
            foreach (ConfigurationDesignManager manager in Managers)
            {
                manager.Register(Services);
            }
        }

        public ServiceContainer Services { get; private set; }
        public HostWindow Window { get; private set; }
        public List<ConfigurationDesignManager> Managers { get; private set; }

        public IConfigurationUIHierarchy Hierarchy
        {
            get { return hierarchies.SelectedHierarchy; }
        }

        /// <summary>
        /// Opens the file as a new hierarchy: every manager reads its part of it into the tree.
        /// </summary>
        public void Open(string configurationFile)
        {
            ConfigurationApplicationNode rootNode = new ConfigurationApplicationNode("Application");
            rootNode.ConfigurationFile = Path.GetFullPath(configurationFile);
            ConfigurationUIHierarchy hierarchy = new ConfigurationUIHierarchy(rootNode, Services, Managers);
            hierarchies.AddHierarchy(hierarchy);
            hierarchy.Open();
            Window.ShowHierarchy(hierarchy);
        }

        /// <summary>
        /// Validates, and saves when nothing is wrong; gives the errors found.
        /// </summary>
        public List<ValidationError> Save()
        {
            SaveConfigurationApplicationNodeCommand save = new SaveConfigurationApplicationNodeCommand(Services, true);
            save.Execute(Hierarchy.RootNode);
            return save.Errors;
        }

        public List<ValidationError> Validate()
        {
            ValidateNodeCommand validate = new ValidateNodeCommand(Services);
            validate.Execute(Hierarchy.RootNode);
            return validate.Errors;
        }
    }
}
