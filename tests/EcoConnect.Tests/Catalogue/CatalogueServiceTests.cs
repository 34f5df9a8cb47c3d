/*
 * Checks that the catalogue service loads from the fixture server and from its encrypted cache,
 * and checks the searches and product lookups over the loaded catalogue. Each test instance points
 * the CacheFileLocation setting at a fresh temp directory and registers a credential manager
 * authenticated against the fixture. Dispose restores the setting and deletes the directory.
 * LoadAsync starts initialisation and polls until the service is loaded and idle, reports an
 * error, or runs out of time. Tests that pass fromServer false read the cache through the same
 * service type.
 */
using System.Configuration;
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.CatalogueService.Loading;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECIdentityManager;
using EcoConnect.Tests.Support;
using EcoConnectCatSvc;
using EcoConnectProductSvc;
using Xunit;

namespace EcoConnect.Tests.Catalogue;

[Collection(MintakaServerCollection.Name)]
public class CatalogueServiceTests : IDisposable
{
    /// <summary>
    /// xunit builds a new instance for each test, and each instance gets its own directory name, so
    /// no test reads another test's cache.
    /// </summary>
    private readonly string _cacheRoot = Path.Combine(Path.GetTempPath(), "ec-catalogue-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Kept so that Dispose can put back the setting this constructor overwrites.
    /// </summary>
    private readonly string _savedCacheLocation = ConfigurationManager.AppSettings["CacheFileLocation"];

    public CatalogueServiceTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectCatalogueService>();
        fixture.Connect<EcoConnectProductService>();
        // Set before any service is created, so the catalogue writes its cache under the test's
        // own directory.
        ConfigurationManager.AppSettings["CacheFileLocation"] = Path.Combine(_cacheRoot, "cache");
        var credentials = new CredentialManager { MintakaServerUri = fixture.Server.BaseUrl, RestfulBaseUri = fixture.Server.RestfulBaseUrl, ServerShortName = "catalogue-test" };
        MintakaServerFixture.Register<ICredentialManager>(credentials);
        // A constructor cannot await, so the authentication is completed synchronously before any
        // test runs.
        credentials.Authenticate(MintakaServerFixture.UserName, MintakaServerFixture.Password).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        ConfigurationManager.AppSettings["CacheFileLocation"] = _savedCacheLocation;
        // Guarded because a test that fails early may never create the directory; the true
        // argument deletes it recursively.
        if (Directory.Exists(_cacheRoot)) Directory.Delete(_cacheRoot, true);
    }

    private static async Task<CatalogueServiceImpl> LoadAsync(bool fromServer)
    {
        var service = new CatalogueServiceImpl();
        service.Initialise(fromServer);
        // Waits while the service is still initialising or updating. It stops on an error or after
        // 500 delays of 20 ms, about 10 s. Exiting without being initialised fails the next
        // assertion.
        for (var waited = 0; !(service.IsInitialised && !service.IsUpdating) && !service.HasError && waited < 10000; waited += 20)
            await Task.Delay(20);
        // On failure the service's error message becomes the assertion message.
        Assert.True(service.IsInitialised, service.ErrorMessage);
        return service;
    }

    [Fact]
    public async Task Initialise_LoadsCategoriesProductsLocationsAndMeasuresFromTheServer()
    {
        var service = await LoadAsync(fromServer: true);

        Assert.Equal("Weather", service.GetRootCategory().Name);
        Assert.Equal(new[] { "Forecasts", "Observations" }, service.GetChildCategories(service.GetRootCategory()).Select(c => c.Name));
        Assert.IsType<PointLocation>(service.GetLocationByEpid("STN-ALPHA"));
        Assert.IsType<AreaLocation>(service.GetLocationByEpid("AREA-ALPHA"));
        Assert.Contains(service.AllUserMeasures(), m => m.Id == 1);
        Assert.IsType<ForecastProductSummary>(service.GetProductSummary(1));
        Assert.IsType<CompositeProductSummary>(service.GetProductSummary(6));
        // Product 2 must be exactly ProductSummary, neither the forecast nor the composite
        // subtype.
        Assert.Equal(typeof(ProductSummary), service.GetProductSummary(2).GetType());
    }

    [Fact]
    public async Task CatalogueLoadedFromTheServer_IsWrittenToTheEncryptedCacheAndReadBack()
    {
        var loaded = await LoadAsync(fromServer: true);

        // A separate loader reads the cache from disk, independent of the service that wrote it.
        var pack = await new CataloguePackLoader().GetPackFromCache();

        Assert.True(pack.Success);
        Assert.Equal(loaded.AllProductsSummaries.Select(p => p.ProductId), pack.Products.Select(p => p.ProductId));
        Assert.IsType<AreaLocation>(pack.Locations.Single(l => l.ExternalId == "AREA-ALPHA"));
        // Single requires exactly one cache file. Its raw text must not contain the root
        // category's name, which shows the contents are not stored as plain text.
        Assert.DoesNotContain("Weather", File.ReadAllText(Directory.GetFiles(_cacheRoot, "*catalogue-ec*", SearchOption.AllDirectories).Single()));
    }

    [Fact]
    public async Task Initialise_FromAnOutdatedCache_DetectsTheUpdateAndReloadsFromTheServer()
    {
        var first = await LoadAsync(fromServer: true);
        // The fixture server's data file, found under the test output directory.
        var changedFile = Path.Combine(AppContext.BaseDirectory, "MintakaData", "categories.json");
        var savedWriteTime = File.GetLastWriteTimeUtc(changedFile);
        try
        {
            // Dating the file one second after the first load's LastUpdate is what makes the cache
            // look outdated to the second load.
            File.SetLastWriteTimeUtc(changedFile, first.LastUpdate.AddSeconds(1));

            var second = await LoadAsync(fromServer: false);

            // After this load no update is pending, and the cached pack is newer than the first
            // load, so the update was applied rather than just flagged.
            Assert.False(second.UpdateAvailable);
            Assert.True((await new CataloguePackLoader().GetPackFromCache()).LastUpdated > first.LastUpdate);
        }
        finally
        {
            // Restores the original time so the data file looks unchanged to later tests.
            File.SetLastWriteTimeUtc(changedFile, savedWriteTime);
        }
    }

    [Fact]
    public async Task SearchProducts_NeedsEveryWordToMatch_AndSearchDataStreamProductsKeepsTheAskedClasses()
    {
        var service = await LoadAsync(fromServer: false);

        // Both words must match and the case is ignored, since ALPHA is written in upper case
        // here. The ids are expected in exactly this order.
        Assert.Equal(new long[] { 6, 8, 1, 2 }, service.SearchProducts("Temperature ALPHA").Select(p => p.ProductId));
        // With only the first of the three class flags set, products 2 and 7 come back.
        Assert.Equal(new long[] { 2, 7 },
            service.SearchDataStreamProducts("alpha", true, false, false).Select(p => p.ProductId));
    }

    [Fact]
    public async Task GetAvailableForecasts_MarksEachRunWithTheProduct()
    {
        var service = await LoadAsync(fromServer: false);

        var runs = await service.GetAvailableForecasts(1, DateTime.UtcNow, 36500);

        Assert.NotEmpty(runs);
        // Each returned run carries the id of the product that was asked for.
        Assert.All(runs, r => Assert.Equal(1, r.ProductId));
    }

    [Fact]
    public async Task GetLiveProductSummary_OfACompositeSpansItsProductsExtents()
    {
        var service = await LoadAsync(fromServer: false);
        // Reads the composite's contained products and their extents straight from the product
        // service, to compare with what the catalogue reports.
        var contained = (await EcoConnectProductService.GetProductCompositionById(6)).Select(c => c.ContainedId).ToList();
        var extents = await EcoConnectProductService.GetLatestProductsExtentsAsync(contained);

        var product = (CompositeProductSummary)await service.GetLiveProductSummary(6);

        // One extent per contained product, so the minimum and maximum below cover all of them.
        Assert.Equal(contained.Count, extents.Count);
        Assert.Equal(contained, product.ContainedProducts.Select(c => c.Summary.ProductId));
        // The composite spans from the earliest start to the latest end of its contained products.
        Assert.Equal(extents.Min(e => e.DataStart), product.DataStart);
        Assert.Equal(extents.Max(e => e.DataEnd), product.DataEnd);
    }
}
