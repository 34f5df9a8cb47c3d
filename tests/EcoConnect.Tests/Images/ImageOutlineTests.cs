/*
 * Loads the live catalogue from the shared test server and, for one observation product and one
 * forecast product, fills the model from the product's live summary and calls LoadProductOutline.
 * The test provider turns the model's outline request into a call to the product image service and
 * keeps the returned task. Awaiting that task gives the outline the model asked for, and the test
 * checks its image ids and forecast ids.
 */
using DALVENO.EcoConnect2.Module.Image.Model2;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Xunit;

namespace EcoConnect.Tests.Images;

// The image viewer's product model opened on a product's live summary, as ImageProductModelFactory
// fills it; its outline request is sent through the product client, as ImageProductDataProvider
// (a WPF DependencyObject) sends it.
[Collection(MintakaServerCollection.Name)]
public class ImageOutlineTests
{
    private readonly MintakaServerFixture _fixture;

    public ImageOutlineTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task ImageViewer_AsksForTheOutlineOfItsLatestImages()
    {
        var catalogue = await LiveCatalogue.LoadAsync(_fixture);
        var outlines = new List<ImageProduct>();
        foreach (var model in new ImageProductModel[] { new ObservationImageProductModel { ProductId = 4 }, new ForecastImageProductModel { ProductId = 3 } })
        {
            var summary = await catalogue.GetLiveProductSummary(model.ProductId);
            var provider = new OutlineProvider { Model = model };
            // A summary without a DataEnd gives default(DateTime) here, because GetValueOrDefault
            // replaces a missing value with the type's default.
            model.DataEnd = summary.DataEnd.GetValueOrDefault();
            model.InitialExtentSeconds = summary.InitialExtentSeconds;
            model.DataProvider = provider;

            model.LoadProductOutline();
            outlines.Add(await provider.Outline);
        }

        Assert.Equal(new long[] { 41, 42, 43 }, outlines[0].ImageSummaries.Select(i => i.ImageId));
        Assert.Equal(new long[] { 301, 302 }, outlines[1].ForecastSeries.Select(s => s.ForecastId));
    }

    private class OutlineProvider : IImageProductDataProvider
    {
        public ImageProductModel Model { get; set; }
        public Task<ImageProduct> Outline { get; private set; }
        public void SetModel(ImageProductModel model) => Model = model;
        /// <summary>
        /// The last argument is true for the observation model and false for the forecast model. If
        /// the model never calls this method, Outline stays null and awaiting it throws.
        /// </summary>
        public void RetrieveProductOutlineAsync(DateTime dataStart, DateTime dataEnd) =>
            Outline = EcoConnectProductImageService.GetImageProduct(Model.ProductId, Model is ObservationImageProductModel, dataStart, dataEnd);
        public void RetrieveNextImageAsync(long imageId) { }
    }
}
