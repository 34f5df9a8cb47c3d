// Stand-in for the REST server: the health check the client polls, and the version page
// (version.html in the data folder) read by the client's update check, and the update downloads
// (the downloads folder of the data), all without sign-in.
namespace MintakaServer.Endpoints;

public static class HealthEndpoints
{
    public static void MapHealthCheck(this RouteGroupBuilder api)
    {
        api.MapGet("/echotest/healthcheck", () => Results.Text("healthcheck ok"));
    }

    public static void MapVersionPage(this WebApplication app)
    {
        app.MapGet("/version", (Store store) =>
            Results.Text(File.ReadAllText(Path.Combine(store.DataDir, "version.html")), "text/html"));
        app.MapGet("/downloads/{file}", (Store store, string file) => File.Exists(Path.Combine(store.DataDir, "downloads", file))
            ? Results.File(Path.Combine(store.DataDir, "downloads", file), "application/zip", file) : Results.NotFound());
    }
}
