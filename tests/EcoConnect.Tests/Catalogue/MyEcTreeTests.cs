/*
 * Tests the My EC folder tree and the chart request view models over the My EC service loaded from
 * the fixture. LoadMyEcAsync initialises a new service, polls until it is loaded or fails, and
 * registers it as IMyEcService, so view models created afterwards use it. OpenTree then builds a
 * tree and selects the root category. The folder test reloads the service and reopens the tree
 * between steps, so each check reads what the server kept rather than state held in memory.
 */
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect2.ECCommonServices.MyEc;
using Dalveno.EcoConnect3.MyEcSys3.ViewModel;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Catalogue;

[Collection(MintakaServerCollection.Name)]
public class MyEcTreeTests
{
    public MyEcTreeTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectMyEcService>();
    }

    /// <summary>The My EC service loaded from the server and registered as IMyEcService.</summary>
    internal static async Task<MyEcServiceDefaultImpl> LoadMyEcAsync()
    {
        var myEc = new MyEcServiceDefaultImpl();
        myEc.Initialise();
        // Polls every 20 ms for at most 500 rounds, about 10 s, and stops early on an error.
        for (var waited = 0; !myEc.IsInitialised && !myEc.HasError && waited < 10000; waited += 20)
            await Task.Delay(20);
        Assert.True(myEc.IsInitialised, myEc.ErrorMessage);
        // Registered only after loading, so the view models built next never see a half-loaded
        // service.
        MintakaServerFixture.Register<IMyEcService>(myEc);
        return myEc;
    }

    private static MyEcTreeViewModel OpenTree()
    {
        var tree = new MyEcTreeViewModel();
        tree.Initialise();
        tree.SelectRootCategory();
        return tree;
    }

    [Fact]
    public async Task Tree_StartsAtTheUsersRootFolder_AndTheSelectorListsAndSelectsItsSavedProducts()
    {
        await LoadMyEcAsync();
        var tree = OpenTree();
        var request = new RequestMyEcChartViewModel();
        var completed = 0;
        request.Completed += (_, _) => completed++;

        // The root holds a single folder, and that folder holds a single saved product.
        request.SelectFolder(tree.ChildrenOfSelectedCategory.Single());
        request.Select(request.FolderProducts.Single());

        Assert.Equal("My EcoConnect", tree.SelectedCategory.Name);
        Assert.Equal("Alpha temperature", request.ProductInfo.Name);
        Assert.True(request.HasSelection);
        // Selecting the product raises Completed exactly once.
        Assert.Equal(1, completed);
    }

    [Fact]
    public async Task FoldersAddedRenamedAndDeletedInTheTree_AreKeptOnTheServer()
    {
        await LoadMyEcAsync();
        var tree = OpenTree();

        await tree.AddChildFolder(tree.SelectedCategory, "Charts");
        var added = Assert.Single(tree.ChildrenOfSelectedCategory, c => c.Name == "Charts");
        await tree.RenameFolder(added, "My charts");
        // A fresh service and tree, so the rename is seen only if the server stored it.
        await LoadMyEcAsync();
        var reloaded = OpenTree();

        var folder = Assert.Single(reloaded.ChildrenOfSelectedCategory, c => c.Name == "My charts");
        await reloaded.DeleteFolder(folder);
        await LoadMyEcAsync();
        // Compared by CategoryId, because the folder object comes from an earlier load.
        Assert.DoesNotContain(OpenTree().ChildrenOfSelectedCategory, c => c.CategoryId == folder.CategoryId);
    }
}
