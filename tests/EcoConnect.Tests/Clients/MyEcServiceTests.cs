using System.Net;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Clients;

[Collection(MintakaServerCollection.Name)]
public class MyEcServiceTests
{
    public MyEcServiceTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectMyEcService>();
    }

    [Fact]
    public async Task GetMyEcProduct_AsOwner_AndAsAdminWithout_Rights_Gives403()
    {
        var product = await EcoConnectMyEcService.GetMyEcProductById(1);
        var ex = await Assert.ThrowsAsync<HttpRequestException>(() => EcoConnectMyEcService.GetMyEcProductByIdAdmin(1));

        Assert.Equal("Alpha temperature", product.Name);
        Assert.Equal(1, product.SourceProductId);
        Assert.Equal(HttpStatusCode.Forbidden, ex.StatusCode);
    }

    [Fact]
    public async Task MyEcServiceImpl_AddSystemProduct_SavesItInTheDefaultFolderOnce()
    {
        var service = new MyEcServiceDefaultImpl();
        var loaded = new TaskCompletionSource();
        service.Updated += (s, e) => loaded.TrySetResult();
        service.Initialise();
        await loaded.Task;
        var product = new ProductSummary { ProductId = 3, Name = "Rainfall forecast images", ProductClass = "ArealForecastImageStream" };

        MintakaServerFixture.Register<IMyEcService>(service);

        await service.AddSystemProduct(product);
        await service.AddSystemProduct(product);
        var saved = Assert.Single(service.GetFolderProducts(service.GetDefaultCategory().CategoryId), p => p.SourceProductId == 3);
        var tree = new MyEcTreeViewModel();
        tree.Initialise();
        tree.SelectRootCategory();
        await service.DeleteProduct(saved);

        Assert.True(saved.MyEcProductId > 0);
        Assert.Contains(tree.ChildrenOfSelectedCategory, folder => folder.CategoryId == saved.CategoryId);
        Assert.False(service.ContainsSystemProduct(3));
    }
}
