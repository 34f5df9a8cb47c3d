// Test support: the desktop's catalogue service (011) signed in and loaded from the server, and
// registered as IProductCatalogueService, where the viewers look it up.
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using EcoConnectCatSvc;
using EcoConnectProductSvc;

namespace EcoConnect.Tests.Support;

public static class LiveCatalogue
{
    public static async Task<CatalogueServiceImpl> LoadAsync(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectCatalogueService>();
        fixture.Connect<EcoConnectProductService>();
        fixture.Connect<EcoConnectProductImageService>();
        fixture.Connect<EcoConnectProductGroupTableService>();
        MintakaServerFixture.Register<ICredentialManager>(fixture.Credentials);
        var catalogue = new CatalogueServiceImpl();
        MintakaServerFixture.Register<IProductCatalogueService>(catalogue);
        var loaded = new TaskCompletionSource();
        catalogue.CatalogueUpdated += (s, e) => { if (catalogue.IsInitialised) loaded.TrySetResult(); };
        catalogue.Initialise(true);
        await loaded.Task.WaitAsync(TimeSpan.FromSeconds(20));
        return catalogue;
    }
}
