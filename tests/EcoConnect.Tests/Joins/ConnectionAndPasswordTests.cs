// A call that cannot reach the server reports the broken connection, and a forgotten password is
// reset with the code the server sends (the server replacement writes it to its console).
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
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
        fixture.Connect<EcoConnectNewPasswordService>();
        fixture.Connect<EcoConnectUserService>();
    }

    [Fact]
    public async Task ACallThatCannotReachTheServer_RaisesConnectionBrokenNotify()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        object brokenBy = null;
        EventHandler broken = (sender, e) => brokenBy = sender;
        MintakaServerClient.ConnectionBrokenNotify += broken;
        try
        {
            new EcoConnectHealthCheckService().SetServerUri($"http://127.0.0.1:{port}", _fixture.Server.RestfulBaseUrl);
            Assert.Null(await EcoConnectHealthCheckService.EchoTest());
        }
        finally
        {
            MintakaServerClient.ConnectionBrokenNotify -= broken;
            _fixture.Connect<EcoConnectHealthCheckService>();
        }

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
            var code = Regex.Match(output.ToString(), "reset code for viewer: (\\w+)").Groups[1].Value;
            await EcoConnectNewPasswordService.ResetPassword(code, "viewer", "viewer-new");
            MintakaServerClient.SetCredentials("viewer", "viewer-new");

            Assert.Equal("viewer", (await EcoConnectUserService.GetMyDetail()).UserName);
        }
        finally
        {
            Console.SetOut(console);
            lock (_fixture.Server.Store.Sync) viewer.Password = "viewer-pw";
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
    }
}
