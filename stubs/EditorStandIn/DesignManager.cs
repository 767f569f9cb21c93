// Stand-in for the configuration editor's design-time API (not the editor itself): the design
// managers through which the parts register, open and save their sections.
using System;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Configuration.Design
{
    public abstract class ConfigurationDesignManager
    {
        public abstract void Register(IServiceProvider serviceProvider);

        /// <summary>
        /// Reads the section that the info names from the current file (null when the file has
        /// none, or when there is no info) and hands it to OpenCore.
        /// </summary>
        public void Open(IServiceProvider serviceProvider)
        {
            ConfigurationApplicationNode rootNode = ServiceHelper.GetCurrentRootNode(serviceProvider);
            ConfigurationSectionInfo info = GetConfigurationSectionInfo(serviceProvider);
            ConfigurationSection section = null;
            if (info != null)
            {
                section = new FileConfigurationSource(rootNode.ConfigurationFile).GetSection(info.SectionName);
            }
            OpenCore(serviceProvider, rootNode, section);
        }

        protected virtual void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, ConfigurationSection section)
        {
        }

        /// <summary>
        /// Writes the info's section into the current file under its name, or removes that section
        /// when the info has no node.
        /// </summary>
        public virtual void Save(IServiceProvider serviceProvider)
        {
            ConfigurationSectionInfo info = GetConfigurationSectionInfo(serviceProvider);
            if (info == null)
            {
                return;
            }
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = ServiceHelper.GetApplicationConfigurationFile(serviceProvider);
            System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            ConfigurationSection existing = configuration.GetSection(info.SectionName);
            if (existing != null && info.Node != null)
            {
                // Mono keeps a removed section's name in the opened file and refuses to add one
                // under it again, so a section that the file already has takes the new values.
                foreach (PropertyInformation property in info.Section.ElementInformation.Properties)
                {
                    existing.ElementInformation.Properties[property.Name].Value = property.Value;
                }
            }
            else if (existing != null)
            {
                // Mono writes a removed section's file only when forced to, and keeps its
                // declaration, which it would open again as an empty section: that goes too.
                configuration.Sections.Remove(info.SectionName);
                configuration.Save(ConfigurationSaveMode.Modified, true);
                XDocument document = XDocument.Load(map.ExeConfigFilename, LoadOptions.PreserveWhitespace);
                document.Root.Elements("configSections").Elements("section").Where(declaration => (string)declaration.Attribute("name") == info.SectionName).Remove();
                document.Save(map.ExeConfigFilename);
                return;
            }
            else if (info.Node != null)
            {
                configuration.Sections.Add(info.SectionName, info.Section);
            }
            configuration.Save(ConfigurationSaveMode.Modified);
        }

        protected virtual ConfigurationSectionInfo GetConfigurationSectionInfo(IServiceProvider serviceProvider)
        {
            return null;
        }
    }

    public class ConfigurationSectionInfo
    {
        public ConfigurationSectionInfo(ConfigurationNode node, ConfigurationSection section, string sectionName)
        {
            Node = node;
            Section = section;
            SectionName = sectionName;
        }

        public ConfigurationNode Node { get; private set; }
        public ConfigurationSection Section { get; private set; }
        public string SectionName { get; private set; }
    }

    /// <summary>
    /// Names a design manager of the assembly that carries it; the host creates and registers it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ConfigurationDesignManagerAttribute : Attribute
    {
        public ConfigurationDesignManagerAttribute(Type configurationDesignManager)
        {
            ConfigurationDesignManager = configurationDesignManager;
        }

        public Type ConfigurationDesignManager { get; private set; }
    }

    public class NodeBuilder
    {
        public NodeBuilder(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        protected IServiceProvider ServiceProvider { get; private set; }
    }
}
