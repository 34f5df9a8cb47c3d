// The desktop shell's (005) jobs against the local server. The workspace manager, the layouts
// manager and the user preferences service hold WPF types (DependencyObject, DockingManager, Color),
// which do not load here, so their jobs are tested through what lies beneath them: the workspaces
// list model (WorkspacesModel) and the workspace and My EcoConnect clients they call. The news
// service is the shell's own class; the version check decides with 027's VersionInfo.
using System.Configuration;
using System.Text.Json.Nodes;
using Dalveno.EcoConnect.Initializer;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnectDesktop.Model.News;
using Dalveno.EcoConnectDesktop.Services.News;
using Dalveno.EcoConnectDesktop.ViewModel;
using Dalveno.EcoConnectDesktop.WorkspaceManager;
using EcoConnect.Tests.Support;
using EcoConnectUserSvc;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace EcoConnect.Tests.Desktop;

/// <summary>
/// Shares the fixture and its server with the other classes in the collection, and xUnit runs these
/// one at a time. The tests rely on that, because they change the static client's credentials,
/// process-wide app settings and IoC registrations.
/// </summary>
[Collection(MintakaServerCollection.Name)]
public class DesktopServiceTests
{
    private readonly MintakaServerFixture _fixture;

    public DesktopServiceTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectWorkspaceService>();
        fixture.Connect<EcoConnectMyEcService>();
        fixture.Connect<EcoConnectNewsService>();
    }

    /// <summary>
    /// Saving with id 0 creates a workspace; saving again with the returned id must update it in
    /// place rather than add a second one.
    /// </summary>
    [Fact]
    public async Task Workspaces_SaveKeepsTheIdAndUpdates_ListedOpenedAndDeleted()
    {
        var model = new WorkspacesModel();
        int reloads = 0;
        // Counts SettingsReloaded over the two RefreshFullList calls below, so a successful run
        // ends with a count of 2.
        model.SettingsReloaded += (s, e) => reloads++;

        var saved = await EcoConnectWorkspaceService.SaveWorkspace(new Workspace { Id = 0, Description = "Coastal desk", DefinitionData = "<WorkspaceData Version=\"3.0\" />" });
        var updated = await EcoConnectWorkspaceService.SaveWorkspace(new Workspace { Id = saved.Id, Description = "Coastal desk", DefinitionData = "<WorkspaceData Version=\"3.1\" />" });
        // This refresh comes after the update and before the delete, so the snapshot taken from it
        // must hold exactly one entry with the saved id.
        await model.RefreshFullList();
        var listed = model.AllWorkspaces.Where(h => h.Description == "Coastal desk").ToList();
        var opened = await EcoConnectWorkspaceService.GetWorkspaceById(saved.Id);
        await EcoConnectWorkspaceService.DeleteWorkspace(saved.Id);
        // The refresh after the delete must drop the workspace from AllWorkspaces and leave
        // IsValid true.
        await model.RefreshFullList();

        Assert.Equal(saved.Id, updated.Id);
        Assert.Equal(saved.Id, Assert.Single(listed).Id);
        Assert.Equal("<WorkspaceData Version=\"3.1\" />", opened.DefinitionData);
        Assert.DoesNotContain(model.AllWorkspaces, h => h.Id == saved.Id);
        Assert.True(model.IsValid);
        Assert.Equal(2, reloads);
    }

    [Fact]
    public async Task WorkspacesList_WhenRefused_IsInvalidKeepsTheListAndStillReportsReload()
    {
        var model = new WorkspacesModel();
        // A successful refresh first fills the list, so the count taken next is what a refused
        // refresh must leave unchanged.
        await model.RefreshFullList();
        int before = model.AllWorkspaces.Count;
        bool reloaded = false;
        // Attached after the first refresh, so only the refused refresh can set the flag.
        model.SettingsReloaded += (s, e) => reloaded = true;
        try
        {
            // With a wrong password the server answers 401. The model is expected to report this
            // through IsValid and Error and still raise SettingsReloaded, rather than throw.
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, "wrong");
            await model.RefreshFullList();
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }

        Assert.False(model.IsValid);
        Assert.Contains("401", model.Error);
        Assert.Equal(before, model.AllWorkspaces.Count);
        Assert.True(reloaded);
    }

    [Fact]
    public async Task UserPrefs_BothRecordsSavedAndReadBack_ForTheirUserOnly()
    {
        const string prefsXml = "<UserPrefs-EC3-1.0><DefFontSize>small</DefFontSize></UserPrefs-EC3-1.0>";
        // Id 0 asks for a new record for each context, and the two records must come back with
        // different ids.
        await EcoConnectMyEcService.SaveMyEcAppSettings(new MyEcAppSettings { AppSettingsId = 0, Context = "EcApp", SettingsData = prefsXml });
        await EcoConnectMyEcService.SaveMyEcAppSettings(new MyEcAppSettings { AppSettingsId = 0, Context = "EcAppExportFolder", SettingsData = "/home/tester/exports" });

        var prefs = await EcoConnectMyEcService.GetMyEcAppSettings("EcApp");
        var folder = await EcoConnectMyEcService.GetMyEcAppSettings("EcAppExportFolder");
        MyEcAppSettings othersPrefs;
        try
        {
            // Read as another account to show that settings are kept per user; that account has no
            // EcApp record, so null is expected.
            MintakaServerClient.SetCredentials("viewer", "viewer-pw");
            othersPrefs = await EcoConnectMyEcService.GetMyEcAppSettings("EcApp");
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }

        Assert.Equal(prefsXml, prefs.SettingsData);
        Assert.Equal("/home/tester/exports", folder.SettingsData);
        Assert.NotEqual(prefs.AppSettingsId, folder.AppSettingsId);
        Assert.Null(othersPrefs);
    }

    [Fact]
    public async Task NewsService_ListsPublicAndUserNews()
    {
        var news = _fixture.Server.Store.Collection("news");
        // The item is marked non-public and its date window spans the present. It is added to the
        // store's news collection under the Sync lock and removed in the finally block.
        var userItem = new JsonObject
        {
            ["id"] = 901, ["headline"] = "For you", ["message"] = "A workspace was shared with you.",
            ["earliestFromDate"] = "2020-01-01T00:00:00Z", ["latestToDate"] = "2100-01-01T00:00:00Z", ["public"] = false
        };
        lock (_fixture.Server.Store.Sync) news.Add(userItem);
        try
        {
            var service = await Loaded(new NewsServiceDefaultImpl());

            // The headlines "Local server" and "Old outage" are not added here, so they come from
            // the server's own news. Only the first is expected in the list, and it must be typed
            // as public.
            Assert.Equal(NewsItemType.Public, Assert.Single(service.NewsItems, n => n.Headline == "Local server").ItemType);
            var forUser = Assert.Single(service.NewsItems, n => n.Headline == "For you");
            Assert.Equal(NewsItemType.User, forUser.ItemType);
            // ItemId is expected to carry the id field of the stored item.
            Assert.Equal(901, forUser.ItemId);
            Assert.DoesNotContain(service.NewsItems, n => n.Headline == "Old outage");
        }
        finally
        {
            lock (_fixture.Server.Store.Sync) news.Remove(userItem);
        }
    }

    [Fact]
    public async Task NewsService_WhenTheLoadFails_IsStillInitialisedWithNoNews()
    {
        NewsServiceDefaultImpl service;
        try
        {
            // With a refused password the load fails, yet Loaded still requires IsInitialised. The
            // service must therefore mark itself initialised on failure and leave NewsItems empty.
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, "wrong");
            service = await Loaded(new NewsServiceDefaultImpl());
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }

        Assert.Empty(service.NewsItems);
    }

    [Fact]
    public async Task VersionCheck_BelowTheMinimumIsRequired_BelowTheLatestIsOptional()
    {
        // The version page is written to a unique temp file and VersionCheckLink is set to its
        // path; the finally block restores the setting and deletes the file.
        string page = Path.Combine(Path.GetTempPath(), "ec-version-" + Guid.NewGuid() + ".html");
        File.WriteAllText(page, "<html><body>Latest Version: 3.2.0.0<br>Release Date: 5 Mar 2025<br>Minimum Version Required: 3.0.0.0</body></html>");
        string saved = ConfigurationManager.AppSettings["VersionCheckLink"];
        ConfigurationManager.AppSettings["VersionCheckLink"] = page;
        try
        {
            var info = await EcoConnectHealthCheckService.GetVersionInfo();

            Assert.True(info.IsMinimumVersionRequired(new Version(2, 9, 0, 0)));
            Assert.False(info.IsMinimumVersionRequired(new Version(3, 1, 0, 0)));
            Assert.True(info.IsNewVersionAvailable(new Version(3, 1, 0, 0)));
            Assert.False(info.IsNewVersionAvailable(new Version(3, 2, 0, 0)));
        }
        finally
        {
            ConfigurationManager.AppSettings["VersionCheckLink"] = saved;
            File.Delete(page);
        }
    }

    [Fact]
    public async Task SwitchingToAnAlternativeServer_SignsInThereAndPointsTheClientsAtIt()
    {
        // Only the single alternative entry points at the fixture's server, and both entries use
        // the brace and pipe form that the loader reads.
        var settings = new (string Key, string Value)[]
        {
            ("DefaultServer", "{Primary|prm|http://127.0.0.1:9}"), ("AltServerList", $"{{Local|loc|{_fixture.Server.BaseUrl}}}"),
            ("RestfulBaseUrl", _fixture.Server.RestfulBaseUrl)
        };
        // The current values are saved first, so the finally block can put every key back,
        // including keys that were unset.
        var saved = settings.Select(s => (s.Key, Value: ConfigurationManager.AppSettings[s.Key])).ToArray();
        try
        {
            foreach (var (key, value) in settings) ConfigurationManager.AppSettings[key] = value;
            // As the shell's RootServiceInitialiser registers them (it holds the WPF MainWindow, which does not load here).
            var loader = new ServerSpecificationLoader();
            loader.Initialise();
            MintakaServerFixture.Register(loader);
            // The manager starts with the default entry's URI; the asserts below expect sign-in to
            // end up at the alternative server chosen next.
            var credentials = new CredentialManager { MintakaServerUri = loader.CurrentServerEndpoint.Uri, RestfulBaseUri = loader.RestfulBaseUri };
            MintakaServerFixture.Register<ICredentialManager>(credentials);
            Assert.False(loader.IsUsingAltServer);

            // Choosing the only alternative is what makes IsUsingAltServer true below.
            loader.CurrentServerEndpoint = loader.AltServers.Single();
            var login = new MainViewModel { Username = MintakaServerFixture.UserName, Password = MintakaServerFixture.Password };
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline
            // inside the AuthenticationComplete handler, and TrySetResult lets the event be raised
            // more than once.
            var signedIn = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            credentials.AuthenticationComplete += (s, e) => signedIn.TrySetResult();
            login.BeginGetCredentials();
            // WaitAsync throws a TimeoutException after 20 seconds if sign-in never completes, so
            // the run does not hang.
            await signedIn.Task.WaitAsync(TimeSpan.FromSeconds(20));

            Assert.True(loader.IsUsingAltServer);
            // The default server comes first in ServerUriList, followed by the alternatives.
            Assert.Equal(new[] { "http://127.0.0.1:9", _fixture.Server.BaseUrl }, login.ServerUriList);
            Assert.True(credentials.IsAuthenticated, credentials.ErrorMessage);
            Assert.Equal(_fixture.Server.BaseUrl, MintakaServerClient.ServerUri);
            Assert.Equal(42, await EcoConnectUserService.GetMyPartyId());
        }
        finally
        {
            foreach (var (key, value) in saved) ConfigurationManager.AppSettings[key] = value;
            // Cleanup unregisters the loader and registers the fixture's own credential manager
            // again, so later tests do not pick up the instances built here.
            SimpleIoc.Default.Unregister<ServerSpecificationLoader>();
            MintakaServerFixture.Register<ICredentialManager>(_fixture.Credentials);
        }
    }

    /// <summary>The news service starts loading in its constructor; waits until that load has ended.</summary>
    private static async Task<NewsServiceDefaultImpl> Loaded(NewsServiceDefaultImpl service)
    {
        // Polls every 20 ms for at most 250 tries, about 5 seconds; if the load never ends, the
        // assert that follows fails the test.
        for (int i = 0; i < 250 && !service.IsInitialised; i++)
            await Task.Delay(20);
        Assert.True(service.IsInitialised);
        return service;
    }
}
