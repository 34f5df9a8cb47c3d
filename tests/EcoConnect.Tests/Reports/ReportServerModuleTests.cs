using System.Configuration;
using System.Reflection;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.Module.CompositeTableSys;
using Dalveno.EcoConnect.ServiceAdaptor;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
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
        // The fixture has set up the services as ReportServer.Main and Login do, signed in to the server replacement.
        var savedCacheLocation = ConfigurationManager.AppSettings["CacheFileLocation"];
        var cacheRoot = Path.Combine(Path.GetTempPath(), "ec-report-server-" + Guid.NewGuid().ToString("N"));
        ConfigurationManager.AppSettings["CacheFileLocation"] = cacheRoot;
        try
        {
            MintakaServerFixture.Register<ICredentialManager>(_fixture.Credentials);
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
            SimpleIoc.Default.Unregister<IProductCatalogueService>();
            SimpleIoc.Default.Unregister<IProductActionService>();
            SimpleIoc.Default.Unregister<Microsoft.Practices.Prism.Modularity.IModuleCatalog>();
            ConfigurationManager.AppSettings["CacheFileLocation"] = savedCacheLocation;
            if (Directory.Exists(cacheRoot)) Directory.Delete(cacheRoot, true);
        }
    }
}
