/*
 * Drives the grass curing editor's view model against the fixture's server. The product catalogue
 * is initialised and registered first, and only then is the view model built and its station list
 * checked. Raised turns one named PropertyChanged event into a task, so the test can await the
 * history load that follows a change of selected station. The loaded history is then checked for
 * newest-first order, its latest value and one known value.
 */
using System.ComponentModel;
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect3.ECModTWGrassCuring.ViewModel;
using EcoConnect.Tests.Support;
using EcoConnectCatSvc;
using EcoConnectProductSvc;
using Xunit;

namespace EcoConnect.Tests.Tables;

[Collection(MintakaServerCollection.Name)]
public class GrassCuringTests
{
    private readonly MintakaServerFixture _fixture;

    public GrassCuringTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectProductService>();
        fixture.Connect<EcoConnectCatalogueService>();
    }

    /// <summary>
    /// Subscribe before making the change that raises the event, or the event can be missed.
    /// TrySetResult lets later raises of the same name pass silently.
    /// </summary>
    private static Task Raised(INotifyPropertyChanged source, string name)
    {
        var raised = new TaskCompletionSource();
        source.PropertyChanged += (s, e) => { if (e.PropertyName == name) raised.TrySetResult(); };
        return raised.Task;
    }

    [Fact]
    public async Task Editor_ListsGrassCuringStationsAndLoadsTheChosenHistoryNewestFirst()
    {
        MintakaServerFixture.Register<ICredentialManager>(_fixture.Credentials);
        var catalogue = new CatalogueServiceImpl();
        MintakaServerFixture.Register<IProductCatalogueService>(catalogue);
        var loaded = new TaskCompletionSource();
        // CatalogueUpdated can fire before initialisation ends, so only an update with
        // IsInitialised set ends the wait.
        catalogue.CatalogueUpdated += (s, e) => { if (catalogue.IsInitialised) loaded.TrySetResult(); };
        catalogue.Initialise(true);
        await loaded.Task.WaitAsync(TimeSpan.FromSeconds(20));

        var vm = new GrassCuringViewModel();

        // These are checked straight after construction, so the catalogue wait above has to come
        // first.
        Assert.True(vm.IsRequestModelLoaded);
        Assert.True(vm.CanCommit);
        Assert.Equal(new Dictionary<long, string> { [7] = "Alpha station" }, vm.ProductIdWithStationName);

        // Created before SelectedProductId is set, so the history load started by that setter
        // can't finish unobserved.
        var history = Raised(vm, nameof(vm.SelectedLatestValue));
        vm.SelectedProductId = 7;
        await history.WaitAsync(TimeSpan.FromSeconds(20));

        var times = vm.SelectedUpdateProduct.Data.Select(d => d.EffectiveDateTime).ToList();
        // Sorting a copy descending and comparing it to the original proves newest-first order;
        // the latest value must then be element 0.
        Assert.Equal(times.OrderByDescending(t => t), times);
        Assert.Equal(times[0], vm.SelectedLatestValue.EffectiveDateTime);
        Assert.Contains(vm.SelectedUpdateProduct.Data, d => d.Value == 40.0);
    }
}
