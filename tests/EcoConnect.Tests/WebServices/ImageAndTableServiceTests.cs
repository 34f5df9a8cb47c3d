/*
 * Checks the image product, image and grouped table services against the fixture's data. Times
 * come from ProductServiceTests.T, imported statically.
 */
using EcoConnect.Tests.Support;
using EcoConnectImageSvc;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Xunit;
using static EcoConnect.Tests.WebServices.ProductServiceTests;

namespace EcoConnect.Tests.WebServices;

[Collection(MintakaServerCollection.Name)]
public class ImageAndTableServiceTests
{
    public ImageAndTableServiceTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectProductImageService>();
        fixture.Connect<EcoConnectImageService>();
        fixture.Connect<EcoConnectProductGroupTableService>();
    }

    [Fact]
    public async Task ForecastImageProduct_ListsEachRunsImages()
    {
        // The second argument is false here for the forecast product and true below for the
        // observed one. Forecast runs 301 and 302 are listed, and run 301 holds images 31 and 32.
        var product = await EcoConnectProductImageService.GetImageProduct(3, false, null, null);
        Assert.Equal(new long[] { 301, 302 }, product.ForecastSeries.Select(s => s.ForecastId));
        Assert.Equal(new long[] { 31, 32 }, product.ForecastSeries[0].ImageSummaries.Select(i => i.ImageId));
    }

    [Fact]
    public async Task ObservedImageProduct_ListsTheImagesInTheRange()
    {
        // Worked: the range is Day 00:15 to 01:00, and image 41, whose validity time is Day 00:00
        // as the next test shows, is not listed.
        var product = await EcoConnectProductImageService.GetImageProduct(4, true, T(0, 15), T(1));
        Assert.Equal(new long[] { 42, 43 }, product.ImageSummaries.Select(i => i.ImageId));
    }

    [Fact]
    public async Task GetImageById_GivesThePngAndItsValidityTime()
    {
        var image = await EcoConnectImageService.GetImageById(41);
        // The first four bytes must be the PNG file signature.
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, image.ImageData.Take(4));
        Assert.Equal(T(0), image.ValidityTime.ToUniversalTime());
    }

    [Fact]
    public async Task GroupedHourlyHistory_HasARowPerObservationOfTheRow()
    {
        var history = await EcoConnectProductGroupTableService.GetGroupedHourlyHistoryProduct(5, 1, T(12));
        var table = Assert.Single(history.Tables);
        Assert.Equal("ValidityTimeUTC", table.ColumnHeaders[3].Header);
        // Two row headers, one for each observation.
        Assert.Equal(2, table.RowHeaders.Count);
        // Cell (0,1) comes back as one Empty-typed cell rather than being left out.
        Assert.Equal(DataCellType.Empty, table.Cells.Single(c => c.RowIndex == 0 && c.ColumnIndex == 1).CellType);
    }
}
