/*
 * Hooks the password parameter extension into the Enterprise Library configuration designer. The
 * assembly attribute names PasswordParameterManager as a design manager. Its Register call first
 * sets up node commands, then looks up designer services and subscribes to the hierarchy-saved
 * event.
 */
[assembly: Microsoft.Practices.EnterpriseLibrary.Configuration.Design.ConfigurationDesignManager(typeof(EnterpriseLibraryExtensions.PasswordParameter.PasswordParameterManager))]

namespace EnterpriseLibraryExtensions.PasswordParameter
{
    using System;
    using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;

    internal class PasswordParameterManager : ConfigurationDesignManager
    {
        private IConfigurationManagementService _configurationManagementService;
        private IServiceProvider _serviceProvider;

        public override void Register(IServiceProvider serviceProvider)
        {
            PasswordParameterCommandRegistrar.Register(serviceProvider);

            // The provider is kept in a field, and both service lookups below read it from there
            // rather than from the parameter.
            _serviceProvider = serviceProvider;
            this._configurationManagementService = this._serviceProvider.GetService(typeof(IConfigurationManagementService)) as IConfigurationManagementService;
            var extendedEventService = this._serviceProvider.GetService(typeof(IGlobalEvents)) as IGlobalEvents;
            extendedEventService.HierarchySaved += this.extendedEventService_HierarchySaved;
        }

        protected override void OpenCore(IServiceProvider serviceProvider, ConfigurationApplicationNode rootNode, System.Configuration.ConfigurationSection section)
        {
        }

        private void extendedEventService_HierarchySaved(object sender, HierarchySavedEventArgs e)
        {
        }
    }
}
