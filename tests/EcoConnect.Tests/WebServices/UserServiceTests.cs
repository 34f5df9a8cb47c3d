/*
 * Runs the user, news and health-check web services against a local server fixture shared by every
 * test in the xUnit collection. Each test calls the services' static members, so the constructor
 * connects all three service types before any test runs. One test changes the stored user's
 * password and the client's credentials, then restores both so later tests can still sign in.
 */
using EcoConnect.Tests.Support;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using EcoConnectUserSvc;
using Xunit;

namespace EcoConnect.Tests.WebServices;

[Collection(MintakaServerCollection.Name)]
public class UserServiceTests
{
    private readonly MintakaServerFixture _fixture;

    public UserServiceTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        // xUnit builds a new instance for each test, so this connect step repeats before every
        // test.
        fixture.Connect<EcoConnectUserService>();
        fixture.Connect<EcoConnectNewsService>();
        fixture.Connect<EcoConnectHealthCheckService>();
    }

    [Fact]
    public async Task GetMyPartyId_IsTheSignedInUsers()
    {
        Assert.Equal(42, await EcoConnectUserService.GetMyPartyId());
    }

    [Fact]
    public async Task GetMyDetail_IsTheSignedInUsers()
    {
        var me = await EcoConnectUserService.GetMyDetail();
        // The cast makes the expected id a nullable long, so both tuples share one type for
        // Assert.Equal.
        Assert.Equal(((long?)42, MintakaServerFixture.UserName, "tester@example.org"), (me.PartyId, me.UserName, me.Email));
    }

    [Fact]
    public async Task GetSystemUserList_NamesRecipientsByPreferredOrGivenNameAndSurname()
    {
        var recipients = await EcoConnectUserService.GetSystemUserList();
        Assert.Equal(new[] { "Tessa Tester", "Vic Viewer" }, recipients.Select(r => r.Name));
        // The second recipient, Vic Viewer, is the "viewer" account whose party id the password
        // test also expects.
        Assert.Equal(43, recipients[1].PartyId);
    }

    [Fact]
    public async Task GetCapabilities_AreTheSignedInUsers()
    {
        Assert.Contains("Run Chart Builder", await EcoConnectUserService.GetCapabilitiesAsync());
    }

    [Fact]
    public async Task ChangeUserPassword_NewPasswordSignsIn()
    {
        // The stored user is fetched first so the finally block can reset its password on the
        // shared fixture.
        var viewer = _fixture.Server.Store.Users.Single(u => u.UserName == "viewer");
        MintakaServerClient.SetCredentials("viewer", "viewer-pw");
        try
        {
            await EcoConnectUserService.ChangeUserPasswordAsync("viewer-pw", "viewer-new");
            MintakaServerClient.SetCredentials("viewer", "viewer-new");
            Assert.Equal(43, await EcoConnectUserService.GetMyPartyId());
        }
        finally
        {
            viewer.Password = "viewer-pw";
            // Restores the fixture's default sign-in, which the other tests depend on.
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
    }

    [Fact]
    public async Task GetUserNewsItems_AreTheCurrentOnes()
    {
        var news = await EcoConnectNewsService.GetUserNewsItemsAsync();
        Assert.Equal("Local server", Assert.Single(news).Headline);
    }

    [Fact]
    public async Task EchoTest_AnswersHealthcheck()
    {
        Assert.Contains("healthcheck", await EcoConnectHealthCheckService.EchoTest());
    }

    [Fact]
    public async Task DownloadZipFileAsync_WritesTheDownloadToTheFile()
    {
        // GetTempFileName creates an empty file, which the download then overwrites.
        string file = Path.GetTempFileName();
        try
        {
            await EcoConnectHealthCheckService.DownloadZipFileAsync(_fixture.Server.BaseUrl + "/version", file);
            // The /version response must match the bundled version.html text exactly.
            Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MintakaData", "version.html")), File.ReadAllText(file));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
