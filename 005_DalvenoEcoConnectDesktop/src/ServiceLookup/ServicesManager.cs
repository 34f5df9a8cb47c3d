/*
 * Created first thing at start (App's constructor) and kept as the application resource
 * "ServicesManager". It points ServiceLocator.Current at SimpleIoc.Default and registers the base
 * services every later part needs: logging and the view model locator. For XAML bindings it offers
 * the view model locator and, once MainWindow has started the services, the workspace manager.
 */
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.WorkspaceManager;

namespace Dalveno.EcoConnectDesktop.ServiceLookup
{
    public class ServicesManager
    {
        private static readonly SimpleIocServiceLocator Locator = new SimpleIocServiceLocator();

        public ServicesManager()
        {
            ServiceLocator.SetLocatorProvider(() => Locator);

            if (!SimpleIoc.Default.IsRegistered<ILoggingService>())
                SimpleIoc.Default.Register<ILoggingService>(() => new LoggingServiceDefaultImpl(), true);
            if (!SimpleIoc.Default.IsRegistered<ViewModelLocator>())
                SimpleIoc.Default.Register<ViewModelLocator>(() => new ViewModelLocator(), true);
        }

        public ViewModelLocator ViewModelLocator => ServiceLocator.Current.GetInstance<ViewModelLocator>();

        public WorkspaceManagerDefaultImpl WorkspaceManager => ServiceLocator.Current.GetInstance<IWorkspaceManager>() as WorkspaceManagerDefaultImpl;
    }
}
