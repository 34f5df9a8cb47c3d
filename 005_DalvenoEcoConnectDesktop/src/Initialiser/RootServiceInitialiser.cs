/*
 * Starts the shell's services in SimpleIoc.Default (behind ServiceLocator.Current, see
 * ServicesManager). InitialiseServices runs in MainWindow's constructor, before Prism initialises
 * the modules, which resolve IProductActionService then: the workspace manager, the product action
 * registry, the web service module locator and token service, and the credential manager pointed at
 * the server the settings name (007's ServerSpecificationLoader), with the health, user and news
 * clients. InitialisePostLoginServices adds what needs a signed-in user: the catalogue, workspace,
 * My EcoConnect and alert clients, the catalogue, My EcoConnect, news and alert notification
 * services, and the workspaces list. ClearPostLoginServices removes those again (and the user
 * preferences MainWindow registers after login) and signs the user out, so a later login starts
 * them afresh.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;
using Dalveno.EcoConnect.Initializer;
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.ECAlertManager.Notification;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECCommonServices.Workspace;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnectDesktop.Services.News;
using Dalveno.EcoConnectDesktop.WorkspaceManager;
using EcoConnectCatSvc;
using EcoConnectUserSvc;

namespace Dalveno.EcoConnectDesktop.Initialiser
{
    public class RootServiceInitialiser
    {
        private readonly MainWindow _mainWindow;

        public RootServiceInitialiser(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        public void InitialiseServices(TaskScheduler uiScheduler)
        {
            var ioc = SimpleIoc.Default;
            if (!ioc.IsRegistered<IWorkspaceManager>())
                ioc.Register<IWorkspaceManager>(() => new WorkspaceManagerDefaultImpl(_mainWindow), true);
            if (!ioc.IsRegistered<IProductActionService>())
                ioc.Register<IProductActionService>(() => new DefaultProductActionService(), true);
            if (!ioc.IsRegistered<WebServiceModuleLocator>())
                ioc.Register(() => new WebServiceModuleLocator(), true);
            if (!ioc.IsRegistered<TokenService>())
                ioc.Register(() => new TokenService(), true);

            if (!ioc.IsRegistered<ServerSpecificationLoader>())
            {
                var loader = new ServerSpecificationLoader();
                loader.Initialise();
                ioc.Register(() => loader, true);
                ioc.Register<ICredentialManager>(() => new CredentialManager
                {
                    MintakaServerUri = loader.CurrentServerEndpoint.Uri,
                    ServerShortName = loader.CurrentServerEndpoint.ShortName,
                    RestfulBaseUri = loader.RestfulBaseUri
                }, true);
            }

            RegisterClient<EcoConnectHealthCheckService>();
            RegisterClient<EcoConnectUserService>();
            RegisterClient<EcoConnectNewsService>();
        }

        public void InitialisePostLoginServices()
        {
            RegisterClient<EcoConnectCatalogueService>();
            RegisterClient<EcoConnectWorkspaceService>();
            RegisterClient<EcoConnectMyEcService>();
            RegisterClient<EcoConnectAlertUserService>();

            var ioc = SimpleIoc.Default;
            ioc.Register<IProductCatalogueService>(() => new CatalogueServiceImpl(), true);
            ServiceLocator.Current.GetInstance<IProductCatalogueService>().Initialise();
            ioc.Register<IMyEcService>(() => new MyEcServiceDefaultImpl(), true);
            ServiceLocator.Current.GetInstance<IMyEcService>().Initialise();
            ioc.Register<INewsService>(() => new NewsServiceDefaultImpl(), true);
            ioc.Register<IAlertNotificationService>(() => new AlertNotificationServiceImpl(), true);

            ServiceLocator.Current.GetInstance<IWorkspaceManager>().InitialiseLayoutsModel();
        }

        public void ClearPostLoginServices()
        {
            var ioc = SimpleIoc.Default;
            ioc.Unregister<IProductCatalogueService>();
            ioc.Unregister<IMyEcService>();
            ioc.Unregister<INewsService>();
            ioc.Unregister<IAlertNotificationService>();
            ioc.Unregister<IUserPrefsService>();

            (ServiceLocator.Current.GetInstance<ICredentialManager>() as CredentialManager)?.Logout();
        }

        /// <summary>
        /// Registers the client, or points the registered one at the credential manager's server again.
        /// </summary>
        private static void RegisterClient<T>() where T : class, IMintakaServerClient, new()
        {
            var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
            locator.RegisterModule(typeof(T), locator.FindModule<T>() ?? new T(), true);
        }
    }
}
