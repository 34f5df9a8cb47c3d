/*
 * Tests how the forecast selector view model loads a product's forecast runs through the catalogue
 * service against the shared local server. The constructor connects the catalogue client and
 * registers a CatalogueServiceImpl as the IProductCatalogueService. The first test adds a product
 * record with three runs to the store's productdata collection under its Sync lock, loads the
 * runs, and removes the record in a finally block before asserting. The second test loads with
 * refused credentials and checks that the failure ends as an error message with no runs.
 */
using System.Text.Json.Nodes;
using Dalveno.EcoConnect.EcoConnectCommonComponents.ViewModels;
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using EcoConnect.Tests.Support;
using EcoConnectCatSvc;
using Xunit;

namespace EcoConnect.Tests.CommonControls
{
    [Collection(MintakaServerCollection.Name)]
    public class ForecastSelectorViewModelTests
    {
        /// <summary>
        /// Shared by both tests; only the first one adds a record with this id, and it removes the
        /// record before it ends.
        /// </summary>
        private const long ProductId = 7001;
        private readonly MintakaServerFixture _fixture;

        public ForecastSelectorViewModelTests(MintakaServerFixture fixture)
        {
            _fixture = fixture;
            fixture.Connect<EcoConnectCatalogueService>();
            MintakaServerFixture.Register<IProductCatalogueService>(new CatalogueServiceImpl());
        }

        [Fact]
        public async Task ListsTheProductsRecentRunsNewestFirst()
        {
            var now = DateTime.UtcNow.Date;
            var store = _fixture.Server.Store;
            var product = new JsonObject
            {
                ["productId"] = ProductId,
                ["productClass"] = "TemporalForecastStream",
                ["data"] = new JsonArray(Run(71, now.AddDays(-1)), Run(72, now), Run(70, now.AddDays(-30)))
            };
            lock (store.Sync) store.Collection("productdata").Add(product);
            var vm = new ForecastSelectorViewModel { SelectedProductId = ProductId };
            try
            {
                await vm.LoadForecastsAsync();
            }
            finally
            {
                lock (store.Sync) store.Collection("productdata").Remove(product);
            }

            Assert.Equal(new long[] { 72, 71 }, vm.AvailableForecasts.Select(f => f.ForecastId));
            // Each run ends 6 hours after its analysis time, so run 72, analysed at today's UTC
            // midnight, ends at now plus 6 hours; the comparison is made in UTC.
            Assert.Equal(now.AddHours(6), vm.AvailableForecasts[0].DataEndTime.ToUniversalTime());
            // No forecast is selected yet, so OK stays off until one is chosen.
            Assert.False(vm.EnableOkButton);

            vm.SelectedForecast = vm.AvailableForecasts[1];

            Assert.True(vm.EnableOkButton);
            Assert.Equal(now.AddDays(-1), vm.SelectedAnalysisTime.Value.ToUniversalTime());
        }

        [Fact]
        public async Task AFailedLookupShowsAnErrorAndNoRuns()
        {
            var vm = new ForecastSelectorViewModel { SelectedProductId = ProductId };
            // Credentials the server refuses, so the lookup fails; the finally block restores the
            // fixture's credentials for the later tests.
            MintakaServerClient.SetCredentials("nobody", "wrong");
            try
            {
                await vm.LoadForecastsAsync();
            }
            finally
            {
                MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
            }

            Assert.Empty(vm.AvailableForecasts);
            Assert.NotNull(vm.ErrorMessage);
            // IsLoading must be cleared on the failure path as well as on success.
            Assert.False(vm.IsLoading);
        }

        /// <summary>
        /// Builds one run whose analysis and start are at the given time and whose end is 6 hours
        /// later. The Z is written as a literal, so the times passed in must already be UTC, as
        /// DateTime.UtcNow.Date is.
        /// </summary>
        private static JsonObject Run(long forecastId, DateTime analysisTime) => new JsonObject
        {
            ["forecastId"] = forecastId,
            ["analysisTime"] = analysisTime.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            ["startTime"] = analysisTime.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            ["endTime"] = analysisTime.AddHours(6).ToString("yyyy-MM-ddTHH:mm:ssZ")
        };
    }
}
