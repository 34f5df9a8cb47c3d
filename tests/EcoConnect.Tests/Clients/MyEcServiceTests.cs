/*
 * Exercises the My EcoConnect product and folder service, both through its static client and
 * through the service object that MyEcTreeTests.LoadMyEcAsync loads. The tests check that the
 * owner read works while the admin read of the same product is refused. They also check that
 * adding one system product twice leaves a single copy in the default folder, and that deleting a
 * folder drops its subfolders and their products from the service's cache. The last test checks
 * that a product added after the default folder is gone still lands in a folder the tree lists.
 */
using System.Net;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonProduct.Model;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using EcoConnect.Tests.Catalogue;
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
        // Same product id as the owner read; the test expects only the admin route to be refused
        // for this user, with status 403.
        var ex = await Assert.ThrowsAsync<HttpRequestException>(() => EcoConnectMyEcService.GetMyEcProductByIdAdmin(1));

        Assert.Equal("Alpha temperature", product.Name);
        Assert.Equal(1, product.SourceProductId);
        Assert.Equal(HttpStatusCode.Forbidden, ex.StatusCode);
    }

    [Fact]
    public async Task MyEcServiceImpl_AddSystemProduct_SavesItInTheDefaultFolderOnce()
    {
        var service = await MyEcTreeTests.LoadMyEcAsync();
        var product = new ProductSummary { ProductId = 3, Name = "Rainfall forecast images", ProductClass = "ArealForecastImageStream" };

        // Called twice on purpose: the second call must not add a second copy, which Assert.Single
        // below checks within the default folder.
        await service.AddSystemProduct(product);
        await service.AddSystemProduct(product);
        var saved = Assert.Single(service.GetFolderProducts(service.GetDefaultCategory().CategoryId), p => p.SourceProductId == 3);
        // The tree is built after the add, and the check below is that the folder holding the
        // saved product is a direct child of the root category.
        var tree = new MyEcTreeViewModel();
        tree.Initialise();
        tree.SelectRootCategory();
        // The product is deleted before the asserts; the saved object still carries its id and
        // category for them, and ContainsSystemProduct must now be false.
        await service.DeleteProduct(saved);

        Assert.True(saved.MyEcProductId > 0);
        Assert.Contains(tree.ChildrenOfSelectedCategory, folder => folder.CategoryId == saved.CategoryId);
        Assert.False(service.ContainsSystemProduct(3));
    }

    [Fact]
    public async Task MyEcServiceImpl_DeleteCategory_DropsItsSubfoldersAndTheirProductsAsTheServerDoes()
    {
        var service = await MyEcTreeTests.LoadMyEcAsync();
        // The root is the one category whose parent id is null or 0; Single fails if there is none
        // or more than one.
        var root = service.GetAllCategories().Single(c => c.ParentCategoryId.GetValueOrDefault() == 0);
        var folder = await service.UpdateCategory(new Category { Name = "Old charts", ParentCategoryId = root.CategoryId });
        var subfolder = await service.UpdateCategory(new Category { Name = "Older charts", ParentCategoryId = folder.CategoryId });
        await service.SaveProduct(new MyEcProduct { CategoryId = folder.CategoryId, Name = "Old rain", SourceProductId = 3 });
        await service.SaveProduct(new MyEcProduct { CategoryId = subfolder.CategoryId, Name = "Old radar", SourceProductId = 4 });

        // Only the top folder is deleted. The service is expected to drop the subfolder and both
        // products from its own cache as well, so that its list matches what the server returns
        // afterward.
        await service.DeleteCategory(folder);

        Assert.False(service.ContainsSystemProduct(3));
        Assert.False(service.ContainsSystemProduct(4));
        // Both id lists are sorted before comparing, so any difference in order between the server
        // and the cache does not matter.
        Assert.Equal((await EcoConnectMyEcService.GetMyEcCategories()).Select(c => c.CategoryId).Order(),
            service.GetAllCategories().Select(c => c.CategoryId).Order());
    }

    [Fact]
    public async Task MyEcServiceImpl_AProductAddedAfterTheDefaultFolderIsDeleted_IsInAFolderTheTreeLists()
    {
        // SetCredentials changes the static client for every later call, so the test runs as the
        // viewer account and the finally block switches back to the fixture's user.
        MintakaServerClient.SetCredentials("viewer", "viewer-pw");
        try
        {
            var service = await MyEcTreeTests.LoadMyEcAsync();
            await service.DeleteCategory(service.GetDefaultCategory());

            await service.AddSystemProduct(new ProductSummary { ProductId = 4, Name = "Radar images", ProductClass = "ArealObservationImageStream" });
            var tree = new MyEcTreeViewModel();
            tree.Initialise();
            tree.SelectRootCategory();

            // With the default folder deleted, the add must still place the product in a folder:
            // the root must list exactly one child, and that child must hold exactly one product.
            var folder = Assert.Single(tree.ChildrenOfSelectedCategory);
            var saved = Assert.Single(service.GetFolderProducts(folder.CategoryId));
            Assert.Equal(4, saved.SourceProductId);
            await service.DeleteProduct(saved);
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
    }
}
