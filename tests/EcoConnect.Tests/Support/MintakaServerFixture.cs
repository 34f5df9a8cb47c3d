// Test support: starts the local server replacement (stubs/MintakaServer) once for the test
// collection "MintakaServer" on a free loopback port, signs the REST clients in as the test user and
// backs ServiceLocator.Current with TestServiceLocator. Use: [Collection(MintakaServerCollection.Name)]
// on the test class, take MintakaServerFixture in the constructor, and call fixture.Connect<TClient>().
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using MintakaServer;
using Xunit;

// Tests change process-wide state (app settings, ServiceLocator.Current, Serilog's logger): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EcoConnect.Tests.Support;

public sealed class MintakaServerFixture : IDisposable
{
    public const string UserName = "tester";
    public const string Password = "tester-pw";

    public MintakaServerFixture()
    {
        Server = ServerHost.Start(0, Path.Combine(AppContext.BaseDirectory, "MintakaData"));
        Day = Store.Time(Server.Store.Collection("products")[0]["dataStart"]).Value;
        TestServiceLocator.Register<ILoggingService>(Log);
        TestServiceLocator.Register(new WebServiceModuleLocator());
        MintakaServerClient.SetCredentials(UserName, Password);
    }

    public ServerHost Server { get; }

    /// <summary>The day the server serves its data on (product 1's first time, 00:00 UTC): the data files' times are moved to near today.</summary>
    public static DateTime Day { get; private set; }

    public TestLog Log { get; } = new TestLog();

    /// <summary>Points a client at the server, as WebServiceModuleLocator.RegisterModule does.</summary>
    public T Connect<T>() where T : IMintakaServerClient, new()
    {
        var client = new T();
        client.SetServerUri(Server.BaseUrl, Server.RestfulBaseUrl);
        return client;
    }

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition(Name)]
public class MintakaServerCollection : ICollectionFixture<MintakaServerFixture>
{
    public const string Name = "MintakaServer";
}

/// <summary>Records what the clients log.</summary>
public class TestLog : ILoggingService
{
    public List<string> Messages { get; } = new();

    public void LogInfo(string message) { lock (Messages) Messages.Add(message); }

    public void LogError(string message) { lock (Messages) Messages.Add(message); }

    public void LogException(Exception ex, string additionalInfo) { lock (Messages) Messages.Add(additionalInfo + ": " + ex.Message); }
}
