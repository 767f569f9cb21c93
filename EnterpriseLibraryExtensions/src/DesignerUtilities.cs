/*
 * Supplies designer services that depend on the host. HostService decides, once per AppDomain,
 * whether the designer runs inside Visual Studio or as a console. CurrentSelectionService uses
 * that answer to read the selected configuration node from private fields of the host's UI
 * service. Each RegisterService adds its service only when none is registered yet and the provider
 * exposes an IServiceContainer. CurrentSelectionService looks up IHostService during its own
 * registration, so HostService has to be registered first.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Configuration.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel.Design;
using Microsoft.Practices.EnterpriseLibrary.Common;

namespace EnterpriseLibraryExtensions
{
    /// <summary>
    /// Currently selected application node on current host
    /// </summary>
    public class CurrentSelectionService : ICurrentSelectionService
    {
        private IServiceProvider _svcProvider;
        private IHostService _hostService;


        /// <summary>
        /// Both references are stored as given. If hostService is null, CurrentlySelectedNode
        /// throws when it reads CurrentHost.
        /// </summary>
        public CurrentSelectionService(IServiceProvider svcProvider, IHostService hostService)
        {
            _svcProvider = svcProvider;
            _hostService = hostService;
        }

        public ConfigurationNode CurrentlySelectedNode
        {
            get
            {
                // The UI service is fetched again on every read, so whatever IUIService the
                // provider returns at that moment is the one inspected.
                IUIService uiService = (IUIService)_svcProvider.GetService(typeof(IUIService));

                // Could be dealing with a proxy first
                if (uiService is IUIServiceProxy)
                {
                     // The private fields read below belong to the concrete UI service, so a proxy
                     // is first replaced by the service it wraps.
                     uiService = ((IUIServiceProxy)uiService).ActualUIService;
                }

                // Host differences in manner in which we find currently selected node
                if (_hostService.CurrentHost == Host.Console)
                {
                    // In the console host, the UI service keeps a private propertyGrid field. Its
                    // SelectedObject is returned when it is a ConfigurationNode, and null
                    // otherwise.
                    Type type = uiService.GetType();
                    FieldInfo fieldInfo = type.GetField("propertyGrid", BindingFlags.NonPublic | BindingFlags.Instance);
                    PropertyGrid pg = (PropertyGrid)fieldInfo.GetValue(uiService);
                    return pg.SelectedObject as ConfigurationNode;
                }
                else if (_hostService.CurrentHost == Host.VisualStudio)
                {
                    // In Visual Studio the selection sits two private fields deep: the UI
                    // service's propertiesWindow, then that window's selection list. Only the
                    // first item of that list is used.
                    FieldInfo fieldInfoPropertiesWnd = uiService.GetType().GetField("propertiesWindow", BindingFlags.NonPublic | BindingFlags.Instance);
                    object propertiesWindow = fieldInfoPropertiesWnd.GetValue(uiService);

                    FieldInfo fieldInfoSelection = propertiesWindow.GetType().GetField("selection", BindingFlags.NonPublic | BindingFlags.Instance);
                    ArrayList selection = (ArrayList)fieldInfoSelection.GetValue(propertiesWindow);
                    if (selection.Count > 0)
                    {
                        return selection[0] as ConfigurationNode;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // Any other Host value yields no selection.
                    return null;
                }
            }
        }

        public static void RegisterService(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(ICurrentSelectionService)) == null)
            {
                IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer != null)
                {
                    IHostService hostSvc = (IHostService)serviceProvider.GetService(typeof(IHostService));
                    // The container itself is passed as the provider, so later IUIService lookups
                    // go through it.
                    ICurrentSelectionService svc = new CurrentSelectionService(serviceContainer, hostSvc);
                    serviceContainer.AddService(typeof(ICurrentSelectionService), svc);
                }
            }
        }
    }

    /// <summary>
    /// Represents a hosting environment
    /// </summary>
    public enum Host
    {
        VisualStudio = 0,
        Console = 1
    }

    /// <summary>
    /// Implemented by wrappers around an IUIService, so code that reflects on the concrete service
    /// can reach the wrapped one.
    /// </summary>
    internal interface IUIServiceProxy
    {
        IUIService ActualUIService { get; }
    }

    internal class HostService : IHostService
    {
        /// <summary>
        /// Static, so every HostService instance reports the same host. The static constructor sets
        /// it once.
        /// </summary>
        private static Host _host;

        /// <summary>
        /// Registers a new HostService
        /// </summary>
        public static void RegisterService(IServiceProvider serviceProvider)
        {
            if (serviceProvider.GetService(typeof(IHostService)) == null)
            {
                IServiceContainer serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
                if (serviceContainer != null)
                {
                    IHostService svc = new HostService();
                    serviceContainer.AddService(typeof(IHostService), svc);
                }
            }
        }

        static HostService()
        {
            // Any executable path ending in DevEnv.Exe, compared without regard to case, counts as
            // Visual Studio. Every other process is treated as Console.
            if(System.Windows.Forms.Application.ExecutablePath.EndsWith("DevEnv.Exe", StringComparison.OrdinalIgnoreCase))
            {
                _host = Host.VisualStudio;
            }
            else
            {
                _host = Host.Console;
            }
        }

        public Host CurrentHost
        {
            get { return _host; }
        }
    }
}
