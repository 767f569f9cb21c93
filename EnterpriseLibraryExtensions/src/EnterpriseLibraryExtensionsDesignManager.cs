using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

[assembly: ConfigurationDesignManager(typeof(EnterpriseLibraryExtensions.EnterpriseLibraryExtensionsDesignManager))]

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// The core part's design manager: it registers the services the other parts read when they
    /// register, so the host registers it first; then it loads the exported verbs.
    /// </summary>
    public class EnterpriseLibraryExtensionsDesignManager : ConfigurationDesignManager
    {
        public override void Register(IServiceProvider serviceProvider)
        {
            HostService.RegisterService(serviceProvider);
            GlobalEvents.RegisterService(serviceProvider);
            CurrentSelectionService.RegisterService(serviceProvider);
            ExtenderStorageService.RegisterService(serviceProvider);
            ConfigurationManagementService.RegisterService(serviceProvider);
            ConfigDesignerVerbCollection.RegisterService(serviceProvider);
            DesignerVerbLoader.DoLoad(serviceProvider);
        }
    }
}
