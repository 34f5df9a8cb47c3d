// Signing in where the server cannot be reached fails and reports the broken connection, and a
// forgotten password is reset with the code the server sends (the server replacement writes it to
// its console).
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using EcoConnect.Tests.Support;
using EcoConnectUserSvc;
using Xunit;

namespace EcoConnect.Tests.Joins;

[Collection(MintakaServerCollection.Name)]
public class ConnectionAndPasswordTests
{
    private readonly MintakaServerFixture _fixture;

    public ConnectionAndPasswordTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        // xUnit builds a new class instance for each test, so both service clients that the
        // password test calls are connected before either test runs.
        fixture.Connect<EcoConnectNewPasswordService>();
        fixture.Connect<EcoConnectUserService>();
    }

    /// <summary>A UI thread's context: what is posted to it waits until the test runs it.</summary>
    private sealed class PostedOnlyContext : SynchronizationContext
    {
        public BlockingCollection<Action> Posted { get; } = new();

        /// <summary>
        /// Post only queues the callback, so nothing runs until the test takes it from Posted and
        /// calls it. This shows whether the event was handed to the subscriber's context instead of
        /// being raised inline. Because Posted is a BlockingCollection, TryTake can wait for a post
        /// made on another thread.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) => Posted.Add(() => d(state));
    }

    [Fact]
    public async Task SigningInWhereTheServerRefusesTheConnection_FailsAndRaisesConnectionBrokenNotifyOnTheSubscribersContext()
    {
        // Binding to port 0 lets the operating system pick a free port, and stopping the listener
        // at once leaves that port with nothing listening, so a connection to it is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var manager = new CredentialManager { MintakaServerUri = $"http://127.0.0.1:{port}", RestfulBaseUri = _fixture.Server.RestfulBaseUrl };
        MintakaServerFixture.Register<ICredentialManager>(manager);
        object brokenBy = null;
        EventHandler broken = (sender, e) => brokenBy = sender;
        var uiContext = new PostedOnlyContext();
        var testContext = SynchronizationContext.Current;
        // The handler is subscribed while uiContext is current, which ties it to that context. The
        // test's own context is restored straight away so the awaits below do not post to
        // uiContext.
        SynchronizationContext.SetSynchronizationContext(uiContext);
        MintakaServerClient.ConnectionBrokenNotify += broken;
        SynchronizationContext.SetSynchronizationContext(testContext);
        Exception refused;
        try
        {
            refused = await Assert.ThrowsAnyAsync<Exception>(() => manager.Authenticate(MintakaServerFixture.UserName, MintakaServerFixture.Password));
        }
        finally
        {
            MintakaServerClient.ConnectionBrokenNotify -= broken;
            manager.MintakaServerUri = _fixture.Server.BaseUrl;
            // The manager is pointed back at the shared server and signs in again, so tests that
            // run after this one in the collection still have a working session.
            await manager.Authenticate(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }

        Assert.Contains("cannot be reached", refused.Message);
        // brokenBy is still null after the failure because the handler has only been posted.
        // Running the posted action raises it, with the health check service's type as the sender.
        Assert.Null(brokenBy);
        Assert.True(uiContext.Posted.TryTake(out var raise, TimeSpan.FromSeconds(5)));
        raise();
        Assert.Equal(typeof(EcoConnectHealthCheckService), brokenBy);
    }

    [Fact]
    public async Task PasswordReset_WithTheCodeTheServerSends_LetsTheUserSignInWithTheNewPassword()
    {
        var console = Console.Out;
        var output = new StringWriter();
        var viewer = _fixture.Server.Store.Users.Single(u => u.UserName == "viewer");
        try
        {
            Console.SetOut(output);
            await EcoConnectNewPasswordService.RequestNewPassword("viewer");
            Console.SetOut(console);
            // The code is the word after the given prefix in the console text captured during
            // RequestNewPassword. If nothing matches, Groups[1].Value is empty and ResetPassword
            // gets an empty code.
            var code = Regex.Match(output.ToString(), "reset code for viewer: (\\w+)").Groups[1].Value;
            await EcoConnectNewPasswordService.ResetPassword(code, "viewer", "viewer-new");
            MintakaServerClient.SetCredentials("viewer", "viewer-new");

            Assert.Equal("viewer", (await EcoConnectUserService.GetMyDetail()).UserName);
        }
        finally
        {
            Console.SetOut(console);
            // The stored password is put back under the store's lock and the client credentials
            // are reset, so the shared server and the client are left as the other tests expect.
            lock (_fixture.Server.Store.Sync) viewer.Password = "viewer-pw";
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
    }
}
