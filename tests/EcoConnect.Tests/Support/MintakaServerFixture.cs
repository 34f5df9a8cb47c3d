// Test support: starts the local server replacement (stubs/MintakaServer) once for the test
// collection "MintakaServer" on a free loopback port, points ServiceLocator.Current at SimpleIoc.Default
// through the program's SimpleIocServiceLocator, as the desktop does, and signs in as the test user
// through the program's CredentialManager. Use: [Collection(MintakaServerCollection.Name)] on the test
// class, take MintakaServerFixture in the constructor, and call fixture.Connect<TClient>().
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECCommonServices.Logging;
using Dalveno.EcoConnect2.ECCommonServices.ModuleLocator;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Practices.ServiceLocation;
using MintakaServer;
using Xunit;

// Tests change process-wide state (app settings, SimpleIoc.Default, Serilog's logger): run them one at a time.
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
        var locator = new SimpleIocServiceLocator();
        ServiceLocator.SetLocatorProvider(() => locator);
        Register<ILoggingService>(Log);
        Register(new WebServiceModuleLocator());
        Credentials = new CredentialManager { MintakaServerUri = Server.BaseUrl, RestfulBaseUri = Server.RestfulBaseUrl };
        Register<ICredentialManager>(Credentials);
        Credentials.Authenticate(UserName, Password).GetAwaiter().GetResult();
    }

    /// <summary>The signed-in credential manager, pointed at the server.</summary>
    public CredentialManager Credentials { get; }

    /// <summary>Registers the instance in SimpleIoc.Default in place of any earlier one.</summary>
    public static void Register<T>(T instance) where T : class
    {
        SimpleIoc.Default.Unregister<T>();
        SimpleIoc.Default.Register(() => instance);
    }

    public ServerHost Server { get; }

    /// <summary>The day the server serves its data on (product 1's first time, 00:00 UTC): the data files' times are moved to near today.</summary>
    public static DateTime Day { get; private set; }

    public TestLog Log { get; } = new TestLog();

    /// <summary>Registers the client with the program's WebServiceModuleLocator, which points it at the credential manager's server.</summary>
    public T Connect<T>() where T : class, IMintakaServerClient, new()
    {
        var locator = ServiceLocator.Current.GetInstance<WebServiceModuleLocator>();
        var client = locator.FindModule<T>() ?? new T();
        locator.RegisterModule(typeof(T), client, true);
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
