// Stand-in for the REST server the client talks to: `dotnet run --project stubs/MintakaServer`.
// Port, REST base path, data folder and users come from appsettings.json (section "Mintaka");
// any of them can be overridden on the command line, e.g. --Mintaka:Port=5181.
namespace MintakaServer;

public static class Program
{
    public static async Task Main(string[] args)
    {
        await using var host = ServerHost.Start(null, null, args);
        Console.WriteLine($"Mintaka server stand-in listening on {host.BaseUrl}/{host.RestfulBaseUrl}");
        await host.WaitForShutdownAsync();
    }
}
