/*
 * Runs the report server's adaptor against the shared test server. One test calls the private
 * InitialPostService by reflection and checks that the product action service maps four product
 * classes to the chart, image, FwSys and composite table modules, and that the MyEc service module
 * can be found through the locator. The other test forces the adaptor to count as initialised and
 * checks that a report whose template cannot be read completes with an error marker and a message.
 * Both tests put back the singleton state, container registrations and settings they change.
 */
using System.Configuration;
using System.Reflection;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.Module.CompositeTableSys;
using Dalveno.EcoConnect.ReportServiceCommon;
using Dalveno.EcoConnect.ServiceAdaptor;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.ProductAction;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect2.Module.FwSys;
using Dalveno.EcoConnect3.EcoConnectReportSvc;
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
        // Each run gets its own cache folder under the temp path. In finally the folder is deleted
        // and the earlier CacheFileLocation value is restored.
        var cacheRoot = Path.Combine(Path.GetTempPath(), "ec-report-server-" + Guid.NewGuid().ToString("N"));
        ConfigurationManager.AppSettings["CacheFileLocation"] = cacheRoot;
        try
        {
            // Other tests register their own manager under this interface, so the signed-in
            // credentials are registered again before the adaptor starts its services.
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
            // Polls every 20 ms until the catalogue reports either initialised or an error, giving
            // up after about 10 s without failing the test.
            for (var waited = 0; !catalogue.IsInitialised && !catalogue.HasError && waited < 10000; waited += 20)
                await Task.Delay(20);
        }
        finally
        {
            // Removes the catalogue, product action and module catalog registrations from the
            // default container, so they do not carry over into other tests.
            SimpleIoc.Default.Unregister<IProductCatalogueService>();
            SimpleIoc.Default.Unregister<IProductActionService>();
            SimpleIoc.Default.Unregister<Microsoft.Practices.Prism.Modularity.IModuleCatalog>();
            ConfigurationManager.AppSettings["CacheFileLocation"] = savedCacheLocation;
            if (Directory.Exists(cacheRoot)) Directory.Delete(cacheRoot, true);
        }
    }

    [Fact]
    public async Task GenerateReport_OfATemplateThatCannotBeRead_RepliesWithTheErrorMarkerAndMessage()
    {
        _fixture.Connect<EcoConnectReportService>();
        var adaptor = EcoConnectAdaptor.GetInstance();
        // The adaptor is a shared singleton, so its non-public IsInitialised value is saved here,
        // forced to true for the call, and put back in finally.
        var initialised = typeof(EcoConnectAdaptor).GetProperty("IsInitialised", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var wasInitialised = initialised.GetValue(adaptor);
        var completed = new TaskCompletionSource<ReportModel>();
        EventHandler<ReportComplatedEventArgs> onCompleted = (_, e) => completed.TrySetResult(e.ReportModel);
        initialised.SetValue(adaptor, true);
        adaptor.OnReportCompleted += onCompleted;
        try
        {
            adaptor.GenerateReport(987654);
            // WaitAsync fails the test after 20 s if no completion event arrives, and TrySetResult
            // ignores any later completion.
            var report = await completed.Task.WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Equal("Error", report.ReportInString);
            Assert.False(string.IsNullOrEmpty(report.ErrorMessages));
        }
        finally
        {
            adaptor.OnReportCompleted -= onCompleted;
            initialised.SetValue(adaptor, wasInitialised);
        }
    }
}
