// Stand-in for the REST server: the news items (news.json) shown now, newest first.
namespace MintakaServer.Endpoints;

public static class NewsEndpoints
{
    public static void MapNews(this RouteGroupBuilder api)
    {
        api.MapGet("/news", (Store store) =>
        {
            var now = DateTime.UtcNow;
            lock (store.Sync)
            {
                return Results.Json(store.Collection("news")
                    .Where(n => Store.Time(n["earliestFromDate"]) <= now && now <= Store.Time(n["latestToDate"]))
                    .OrderByDescending(n => Store.Time(n["earliestFromDate"])));
            }
        });
    }
}
