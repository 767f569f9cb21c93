/*
 * Contract for finding a hierarchy's configuration file, opening it as a Configuration, and
 * resetting the cached file source for that file.
 */
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Configuration;

namespace EnterpriseLibraryExtensions
{
    public interface IConfigurationManagementService
    {
        string GetConfigurationFilePath(IConfigurationUIHierarchy uiHierarchy);
        Configuration GetConfiguration(IConfigurationUIHierarchy uiHierarchy);
        void FlushConfigurationSourceCache(IConfigurationUIHierarchy uiHierarchy);
    }
}
