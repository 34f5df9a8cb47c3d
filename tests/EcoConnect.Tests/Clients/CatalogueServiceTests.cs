using EcoConnect.Tests.Support;
using EcoConnectCatSvc;
using Xunit;

namespace EcoConnect.Tests.Clients;

[Collection(MintakaServerCollection.Name)]
public class CatalogueServiceTests
{
    public CatalogueServiceTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectCatalogueService>();
    }

    [Fact]
    public async Task CatalogueLists_ReadTheServersWireNames()
    {
        var measures = await EcoConnectCatalogueService.GetMeasures();
        var locations = await EcoConnectCatalogueService.GetLocations();
        var categories = await EcoConnectCatalogueService.GetCategories();
        var models = await EcoConnectCatalogueService.GetForecastModel();

        Assert.Contains(measures, m => m.Id == 1 && m.MeasureName == "Degree Celsius");
        Assert.Contains(locations, l => l.ExternalId == "STN-ALPHA");
        Assert.Contains(categories, c => c.CategoryId == 1 && c.Name == "Weather");
        Assert.Contains(models, m => m.Id == 1);
    }

    [Fact]
    public async Task IsUserCatalogueUpdateAvailable_ComparesWithTheLastChange()
    {
        Assert.True(await EcoConnectCatalogueService.IsUserCatalogueUpdateAvailableAsync(new DateTime(2000, 1, 1)));
        Assert.False(await EcoConnectCatalogueService.IsUserCatalogueUpdateAvailableAsync(DateTime.UtcNow.AddMinutes(1)));
    }

    [Fact]
    public async Task GetAvailableForecasts_KeepsThoseWithinTheDaySpread()
    {
        var analysis = MintakaServerFixture.Day.AddHours(30);

        var forecasts = await EcoConnectCatalogueService.GetAvailableForecastsAsync(1, analysis, 1);

        Assert.Equal(new long[] { 12 }, forecasts.Select(f => f.ForecastId));
        Assert.Equal(MintakaServerFixture.Day.AddHours(12), forecasts[0].AnalysisTime.ToUniversalTime());
    }
}
