// Test support: the desktop's catalogue service (011) signed in and loaded from the server, and
// registered as IProductCatalogueService, where the viewers look it up.
using Dalveno.EcoConnect2.CatalogueService;
using Dalveno.EcoConnect2.ECCommonServices.Catalogue;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECIdentityManager;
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
        var credentials = new CredentialManager { MintakaServerUri = fixture.Server.BaseUrl, RestfulBaseUri = fixture.Server.RestfulBaseUrl };
        TestServiceLocator.Register<ICredentialManager>(credentials);
        await credentials.Authenticate(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        var catalogue = new CatalogueServiceImpl();
        TestServiceLocator.Register<IProductCatalogueService>(catalogue);
        var loaded = new TaskCompletionSource();
        catalogue.CatalogueUpdated += (s, e) => { if (catalogue.IsInitialised) loaded.TrySetResult(); };
        catalogue.Initialise(true);
        await loaded.Task.WaitAsync(TimeSpan.FromSeconds(20));
        return catalogue;
    }
}
