/*
 * Calls the product service against the fixture's server store and checks paging, compositions,
 * composite data by time, visual templates and grass curing commits. Tests that change server
 * state set it back in finally or read the store directly under its Sync lock.
 */
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using MintakaServer.Endpoints;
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

    /// <summary>
    /// Shared with other test classes. Worked: T(0, 15) is Day plus 15 minutes, and T(12) is Day
    /// plus 12 hours.
    /// </summary>
    internal static DateTime T(int hour, int minute = 0) => MintakaServerFixture.Day.AddHours(hour).AddMinutes(minute);

    [Fact]
    public async Task GetAllProducts_FollowsTheNextPageLinks()
    {
        // Read once at the normal page size as the reference list.
        var all = await EcoConnectProductService.GetAllProducts();
        // Three per page forces the client to follow next-page links; the Count > 3 check below
        // confirms more than one page was needed.
        _fixture.Server.Store.MaxPageSize = 3;
        try
        {
            var paged = await EcoConnectProductService.GetAllProducts();
            Assert.True(all.Count > 3);
            // The same ids in the same order mean no page was skipped, repeated or reordered.
            Assert.Equal(all.Select(p => p.ProductId), paged.Select(p => p.ProductId));
        }
        finally
        {
            // Sets the page size back to 1000 for the other tests.
            _fixture.Server.Store.MaxPageSize = 1000;
        }
    }

    [Fact]
    public async Task GetCompositionProducts_ListsEveryComposition()
    {
        var all = await EcoConnectProductService.GetCompositionProducts();
        Assert.Contains(all, c => c.CompositeId == 6);
        // Both calls must list the same compositions in the same order, compared on composite id,
        // contained id and mnemonic.
        Assert.Equal((await EcoConnectProductService.GetAllCompositeProducts()).Select(c => (c.CompositeId, c.ContainedId, c.Mnemonic)),
            all.Select(c => (c.CompositeId, c.ContainedId, c.Mnemonic)));
    }

    [Fact]
    public async Task GetProductCompositionById_GivesThatCompositesProductsOnly()
    {
        var ofSix = await EcoConnectProductService.GetProductCompositionById(6);
        Assert.NotEmpty(ofSix);
        Assert.All(ofSix, c => Assert.Equal(6, c.CompositeId));
        // Product 1 has no composition entries, and the call returns an empty list.
        Assert.Empty(await EcoConnectProductService.GetProductCompositionById(1));

        // ^1 takes the last entry. Asking by its contained id within composite 6 must find exactly
        // that entry.
        var found = await EcoConnectProductService.GetProductCompositionByContainedIds(new[] { ofSix[^1].ContainedId }, 6);
        Assert.Equal(ofSix[^1].Mnemonic, Assert.Single(found).Mnemonic);
    }

    [Fact]
    public async Task GetCompositeProductData_HoldsItsProductsValuesInTheRange()
    {
        var whole = await EcoConnectProductService.GetCompositeProductData(6);
        // Validity time of the first value of any contained product, in UTC.
        var time = whole.ProductContains.SelectMany(p => p.Data).SelectMany(d => d.Tuples).First().ValidityTime.ToUniversalTime();
        // From is passed as local time and To as UTC for the same instant, so the range covers
        // just that time.
        var at = (await EcoConnectProductService.GetCompositeProductData(6, time.ToLocalTime(), time)).ProductContains
            .SelectMany(p => p.Data).SelectMany(d => d.Tuples).ToList();

        // ProductContains follows the composition's order of contained ids.
        Assert.Equal((await EcoConnectProductService.GetProductCompositionById(6)).Select(c => c.ContainedId), whole.ProductContains.Select(p => p.ProductId));
        Assert.NotEmpty(at);
        Assert.All(at, t => Assert.Equal(time, t.ValidityTime.ToUniversalTime()));
    }

    [Fact]
    public async Task VisualTemplates_ReadCreatedAndUpdated()
    {
        Assert.StartsWith("<BandedChart Background=", await EcoConnectProductService.GetVisualizationTemplateById(1));
        // A null id creates a new template; its id is then found by description.
        await EcoConnectProductService.SaveVisualizationTemplate("Rain bars", "<BandedChart Name=\"Rain\" />", null);
        long id = (await EcoConnectProductService.GetTemplateIdAndDescriptions()).Single(t => t.Value == "Rain bars").Key;
        Assert.True(await EcoConnectProductService.SaveVisualizationTemplate("Rain bars", "<BandedChart Name=\"Rain 2\" />", id));
        Assert.Equal("<BandedChart Name=\"Rain 2\" />", await EcoConnectProductService.GetVisualizationTemplateById(id));
        // Saving to an id that doesn't exist returns false.
        Assert.False(await EcoConnectProductService.SaveVisualizationTemplate("Rain bars", "<BandedChart Name=\"Rain 3\" />", id + 1000));
    }

    [Fact]
    public async Task GrassCuring_CommittedValueJoinsTheHistoryAsCommitted()
    {
        var time = T(0).AddDays(9);
        Assert.True(await EcoConnectProductService.SaveGrassCuring(7, 62.5, time, direct: true));

        var history = await EcoConnectProductService.GetGrassCuring(7);
        Assert.Contains(history.Data, d => d.EffectiveDateTime.ToUniversalTime() == time && d.Value == 62.5);
        // The existing value 40.0 stays in the history after the commit.
        Assert.Contains(history.Data, d => d.Value == 40.0);
        lock (_fixture.Server.Store.Sync)
        {
            // Read straight from the store under its lock. Last picks the last stored entry with
            // value 62.5, which must carry committed = true.
            var saved = ProductEndpoints.FindById(_fixture.Server.Store.Collection("grasscuring"), "id", 7)["data"].AsArray();
            Assert.True(saved.Last(d => d["value"].GetValue<double>() == 62.5)["committed"].GetValue<bool>());
        }
    }
}
