using System.Configuration;
using System.Reflection;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.Module.CompositeTableSys;
using Dalveno.EcoConnect.ServiceAdaptor;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect2.Module.FwSys;
using DALVENO.EcoConnect2.Module.Image;
using DALVENO.EcoConnect3.Module.Chart;
using EcoConnect.Tests.Support;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace EcoConnect.Tests.Reports;

[Collection(MintakaServerCollection.Name)]
public class ReportServerModuleTests
{
    private readonly MintakaServerFixture _fixture;

    public ReportServerModuleTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task InitialPostService_LoadsTheViewerModulesBesideTheServerAndRegistersTheMyEcClient()
    {
        // The services as ReportServer.Main and Login set them up, signed in to the server replacement.
        var previousLocator = ServiceLocator.Current;
        var savedCacheLocation = ConfigurationManager.AppSettings["CacheFileLocation"];
        var cacheRoot = Path.Combine(Path.GetTempPath(), "ec-report-server-" + Guid.NewGuid().ToString("N"));
        ConfigurationManager.AppSettings["CacheFileLocation"] = cacheRoot;
        var credentials = new CredentialManager { MintakaServerUri = _fixture.Server.BaseUrl, RestfulBaseUri = _fixture.Server.RestfulBaseUrl, ServerShortName = "report-test" };
        ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator());
        SimpleIoc.Default.Register<ILoggingService>(() => _fixture.Log);
        SimpleIoc.Default.Register<ICredentialManager>(() => credentials);
        SimpleIoc.Default.Register(() => new WebServiceModuleLocator());
        try
        {
            await credentials.Authenticate(MintakaServerFixture.UserName, MintakaServerFixture.Password);
            typeof(EcoConnectAdaptor).GetMethod("InitialPostService", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(EcoConnectAdaptor.GetInstance(), null);

            var actions = ServiceLocator.Current.GetInstance<IProductActionService>();
            Assert.IsType<ChartModule>(actions.GetViewerModuleForClass("TemporalForecastStream"));
            Assert.IsType<ImageModule>(actions.GetViewerModuleForClass("ArealForecastImageStream"));
            Assert.IsType<FwSysModule>(actions.GetViewerModuleForClass("GroupedSummaryDataSet"));
            Assert.IsType<CompositeTableModule>(actions.GetViewerModuleForClass("ForecastCompositeValueTable"));
            Assert.NotNull(ServiceLocator.Current.GetInstance<WebServiceModuleLocator>().FindModule<EcoConnectMyEcService>());

            // The catalogue keeps loading after InitialPostService returns; let it finish.
            var catalogue = ServiceLocator.Current.GetInstance<IProductCatalogueService>();
            for (var waited = 0; !catalogue.IsInitialised && !catalogue.HasError && waited < 10000; waited += 20)
                await Task.Delay(20);
        }
        finally
        {
            SimpleIoc.Default.Reset();
            ServiceLocator.SetLocatorProvider(() => previousLocator);
            ConfigurationManager.AppSettings["CacheFileLocation"] = savedCacheLocation;
            if (Directory.Exists(cacheRoot)) Directory.Delete(cacheRoot, true);
        }
    }
}
