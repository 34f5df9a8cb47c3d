using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Xunit;

namespace EcoConnect.Tests.WebServices;

[Collection(MintakaServerCollection.Name)]
public class ProductServiceTests
{
    private readonly MintakaServerFixture _fixture;

    public ProductServiceTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectProductService>();
    }

    internal static DateTime T(int hour, int minute = 0) => MintakaServerFixture.Day.AddHours(hour).AddMinutes(minute);

    [Fact]
    public async Task GetAllProducts_FollowsTheNextPageLinks()
    {
        _fixture.Server.Store.MaxPageSize = 3;
        try
        {
            var products = await EcoConnectProductService.GetAllProducts();
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7, 8 }, products.Select(p => p.ProductId));
        }
        finally
        {
            _fixture.Server.Store.MaxPageSize = 1000;
        }
    }

    [Fact]
    public async Task GetLatestProductsExtents_GivesEachProductsDataRange()
    {
        var extent = Assert.Single(await EcoConnectProductService.GetLatestProductsExtentsAsync(new List<long> { 1 }));
        Assert.Equal(T(0), extent.DataStart.Value.ToUniversalTime());
        Assert.Equal(T(6).AddDays(1), extent.DataEnd.Value.ToUniversalTime());
        Assert.Equal(T(12), extent.LatestAnalysis.Value.ToUniversalTime());
    }

    [Fact]
    public async Task GetProductData_OfACompositeHoldsItsProductsValuesInTheRange()
    {
        var data = await EcoConnectProductService.GetProductData<CompositeProductModel>(6, T(10), T(19));
        Assert.Equal(new long[] { 1, 2 }, data.ProductContains.Select(p => p.ProductId));
        var tuples = data.ProductContains.SelectMany(p => p.Data).SelectMany(d => d.Tuples).ToList();
        Assert.Equal(6, tuples.Count);
        Assert.All(tuples, t => Assert.InRange(t.ValidityTime.ToUniversalTime(), T(10), T(19)));
    }

    [Fact]
    public async Task Compositions_ListedAndFoundByContainedProduct()
    {
        Assert.Equal(4, (await EcoConnectProductService.GetAllCompositeProducts()).Count);
        var found = await EcoConnectProductService.GetProductCompositionByContainedIds(new long[] { 2 }, 6);
        Assert.Equal("O", Assert.Single(found).Mnemonic);
    }

    [Fact]
    public async Task VisualTemplates_ReadCreatedAndUpdated()
    {
        Assert.StartsWith("<BandedChart Background=", await EcoConnectProductService.GetVisualizationTemplateById(1));
        await EcoConnectProductService.SaveVisualizationTemplate("Rain bars", "<BandedChart Name=\"Rain\" />", null);
        long id = (await EcoConnectProductService.GetTemplateIdAndDescriptions()).Single(t => t.Value == "Rain bars").Key;
        await EcoConnectProductService.SaveVisualizationTemplate("Rain bars", "<BandedChart Name=\"Rain 2\" />", id);
        Assert.Equal("<BandedChart Name=\"Rain 2\" />", await EcoConnectProductService.GetVisualizationTemplateById(id));
    }

    [Fact]
    public async Task GrassCuring_CommittedValueJoinsTheHistory()
    {
        var time = T(0).AddDays(9);
        Assert.True(await EcoConnectProductService.SaveGrassCuring(7, 62.5, time, direct: true));
        var history = await EcoConnectProductService.GetGrassCuring(7);
        Assert.Contains(history.Data, d => d.EffectiveDateTime.ToUniversalTime() == time && d.Value == 62.5);
        Assert.Contains(history.Data, d => d.Value == 40.0);
    }
}
