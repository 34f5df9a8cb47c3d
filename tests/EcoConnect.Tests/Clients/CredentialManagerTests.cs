/*
 * Checks the credential manager against the shared local server with a good password and a bad
 * one. Each test builds a fresh manager aimed at the fixture's server and REST base URLs, and
 * registers it as the ICredentialManager so that code resolving that interface gets this instance.
 * The bad password test resets the static client to the fixture's credentials in a finally block.
 * Later tests in the collection then run as the fixture's user, whatever the failed sign-in left
 * behind.
 */
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Clients;

[Collection(MintakaServerCollection.Name)]
public class CredentialManagerTests
{
    private readonly MintakaServerFixture _fixture;

    public CredentialManagerTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
    }

    private CredentialManager NewManager()
    {
        var manager = new CredentialManager { MintakaServerUri = _fixture.Server.BaseUrl, RestfulBaseUri = _fixture.Server.RestfulBaseUrl };
        MintakaServerFixture.Register<ICredentialManager>(manager);
        return manager;
    }

    [Fact]
    public async Task Authenticate_WithGoodPassword_ReadsCapabilitiesAndRaisesComplete()
    {
        var manager = NewManager();
        bool completed = false;
        // The handler records IsAuthenticated as it stands when the event is raised, so the test
        // shows that sign-in had finished before completion was reported, not merely that the
        // event fired.
        manager.AuthenticationComplete += (s, e) => completed = manager.IsAuthenticated;

        await manager.Authenticate(MintakaServerFixture.UserName, MintakaServerFixture.Password);

        Assert.True(completed);
        Assert.False(manager.HasError);
        Assert.True(manager.HasCapability("Run Chart Builder"));
        Assert.Equal("127.0.0.1", manager.ServerShortName);
    }

    [Fact]
    public async Task Authenticate_WithBadPassword_FailsWith401AndRethrows()
    {
        var manager = NewManager();
        bool completed = false;
        manager.AuthenticationComplete += (s, e) => completed = true;
        try
        {
            var ex = await Assert.ThrowsAsync<HttpRequestException>(() => manager.Authenticate(MintakaServerFixture.UserName, "wrong"));

            Assert.Contains("401 Unauthorized", ex.Message);
            // Completion is raised on failure too. A listener must therefore check HasError or
            // IsAuthenticated rather than take the event as success; Capabilities is expected to
            // stay empty.
            Assert.True(completed);
            Assert.False(manager.IsAuthenticated);
            Assert.True(manager.HasError);
            Assert.Contains("401 Unauthorized", manager.ErrorMessage);
            Assert.Empty(manager.Capabilities);
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
    }
}
