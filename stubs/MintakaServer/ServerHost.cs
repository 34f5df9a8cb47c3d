// Stand-in for the REST server the client talks to (see README, "Stand-ins"): starts a small local
// replacement on 127.0.0.1, checks the Basic sign-in against the users in its settings and maps the
// endpoint groups under the REST base path (RestfulBaseUrl).
using System.Text.RegularExpressions;
using MintakaServer.Endpoints;

namespace MintakaServer;

public sealed class ServerHost : IAsyncDisposable, IDisposable
{
    // Paths (after the REST base) that answer without sign-in: the bulk task result link is opened in the browser.
    private static readonly Regex OpenPaths = new("^/(echotest/healthcheck|users/password/requestreset|users/password/reset|bulktasks/\\d+/result)$");

    private readonly WebApplication _app;

    private ServerHost(WebApplication app, Store store, string restfulBaseUrl)
    {
        _app = app;
        Store = store;
        RestfulBaseUrl = restfulBaseUrl;
        BaseUrl = app.Urls.First().TrimEnd('/');
    }

    /// <summary>http://127.0.0.1:port, without a trailing slash.</summary>
    public string BaseUrl { get; }

    /// <summary>The REST base path, e.g. api/v1: every endpoint is {BaseUrl}/{RestfulBaseUrl}/...</summary>
    public string RestfulBaseUrl { get; }

    public Store Store { get; }

    /// <summary>Starts the server on 127.0.0.1:port (0 picks a free port) serving the data files in dataDir.</summary>
    public static ServerHost Start(int port, string dataDir) => Start(port, dataDir, Array.Empty<string>());

    internal static ServerHost Start(int? port, string dataDir, string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        var settings = builder.Configuration.GetSection("Mintaka");
        string restfulBaseUrl = settings["RestfulBaseUrl"] ?? "api/v1";
        var store = new Store(
            Path.GetFullPath(dataDir ?? settings["DataDir"] ?? "MintakaData", AppContext.BaseDirectory),
            string.IsNullOrEmpty(settings["StateDir"]) ? null : Path.GetFullPath(settings["StateDir"], AppContext.BaseDirectory),
            settings.GetSection("Users").Get<List<UserAccount>>() ?? new List<UserAccount>())
        {
            MaxPageSize = settings.GetValue("MaxPageSize", 1000)
        };
        builder.Services.AddSingleton(store);
        builder.WebHost.UseUrls($"http://127.0.0.1:{port ?? settings.GetValue("Port", 5180)}");

        var app = builder.Build();
        string basePath = "/" + restfulBaseUrl.Trim('/');
        app.Use(async (context, next) =>
        {
            // The product client asks for {base}//configuration/...: fold repeated slashes.
            string path = Regex.Replace(context.Request.Path.Value ?? "", "/{2,}", "/");
            context.Request.Path = path;
            if (path.StartsWith(basePath + "/") && !OpenPaths.IsMatch(path.Substring(basePath.Length)))
            {
                var user = store.SignIn(context.Request.Headers.Authorization);
                if (user == null)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.Headers.WWWAuthenticate = "Basic realm=\"Mintaka\"";
                    return;
                }
                context.Items[nameof(UserAccount)] = user;
            }
            await next();
        });
        app.UseRouting();
        MapEndpoints(app.MapGroup(basePath));
        app.MapVersionPage();
        app.StartAsync().GetAwaiter().GetResult();
        return new ServerHost(app, store, restfulBaseUrl.Trim('/'));
    }

    // One line per endpoint group (Endpoints/*.cs).
    private static void MapEndpoints(RouteGroupBuilder api)
    {
        api.MapProducts();
        api.MapGrassCuring();
        api.MapImages();
        api.MapGroupedTables();
        api.MapUsers();
        api.MapNews();
        api.MapHealthCheck();
        api.MapCatalogue();
        api.MapAlerts();
        api.MapWorkspaces();
        api.MapMyEc();
        api.MapReports();
        api.MapBulkTasks();
        api.MapDistributionLists();
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync() => await _app.DisposeAsync();

    public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();
}
