/*
 * Works out which configuration file belongs to a designer hierarchy, opens that file through
 * System.Configuration, and resets the Enterprise Library file-source cache for it. All three
 * operations resolve the file through GetConfigurationFilePath, so they always act on the same
 * file. RegisterService adds a single shared instance to the service container.
 */
using System;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using System.ComponentModel.Design;

namespace EnterpriseLibraryExtensions
{
    internal class ConfigurationManagementService : IConfigurationManagementService
    {
        /// <summary>
        /// Uses the root node's file when there is one; otherwise it falls back to the AppDomain's
        /// config file, which also covers a missing root node and a null or empty path.
        /// </summary>
        public string GetConfigurationFilePath(IConfigurationUIHierarchy uiHierarchy)
        {
            // Attempt to use the config file specified in the UI hierarchy itself
            if (uiHierarchy.RootNode != null && !string.IsNullOrEmpty(uiHierarchy.RootNode.ConfigurationFile))
            {
                return uiHierarchy.RootNode.ConfigurationFile;
            }

            return AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        }

        public Configuration GetConfiguration(IConfigurationUIHierarchy uiHierarchy)
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = GetConfigurationFilePath(uiHierarchy);

            // ConfigurationUserLevel.None opens the mapped exe file on its own, with no roaming or
            // local user files merged over it.
            return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
        }

        public void FlushConfigurationSourceCache(IConfigurationUIHierarchy uiHierarchy)
        {
            string configFilePath = GetConfigurationFilePath(uiHierarchy);
            // ResetImplementation is non-public and static, so it is found by reflection and
            // invoked with a null target. The arguments are the resolved path and true.
            MethodInfo method = typeof(FileConfigurationSource).GetMethod("ResetImplementation", BindingFlags.NonPublic | BindingFlags.Static);
            method.Invoke(null /* static method */, new object[] { configFilePath, true });
        }

        public static void RegisterService(IServiceProvider serviceProvider)
        {
            // Registers nothing when the service already exists or when the provider offers no
            // IServiceContainer.
            if (serviceProvider.GetService(typeof(IConfigurationManagementService)) == null)
            {
                IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer != null)
                {
                    IConfigurationManagementService svc = new ConfigurationManagementService();
                    serviceContainer.AddService(typeof(IConfigurationManagementService), svc);
                }
            }
        }

    }
}
