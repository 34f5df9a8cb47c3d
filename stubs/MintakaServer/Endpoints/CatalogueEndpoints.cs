// Stand-in for the REST server: the catalogue lists (measures.json, locations.json, categories.json,
// forecastmodels.json), whether the catalogue changed since a time (its data files' write times),
// and the forecasts of a product around an analysis time (productdata.json, images.json).
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

public static class CatalogueEndpoints
{
    private static readonly string[] CatalogueFiles = { "products", "composites", "measures", "locations", "categories", "forecastmodels" };

    public static void MapCatalogue(this RouteGroupBuilder api)
    {
        foreach (string name in new[] { "measures", "locations", "categories", "forecastmodels" })
        {
            api.MapGet("/catalogue/" + name, (Store store) =>
            {
                lock (store.Sync)
                {
                    return Results.Json(store.Collection(name).DeepClone());
                }
            });
        }

        api.MapGet("/catalogue/updated", (Store store, string since) =>
        {
            var changed = CatalogueFiles
                .SelectMany(name => new[] { store.StateDir, store.DataDir }.Where(dir => dir != null).Select(dir => Path.Combine(dir, name + ".json")))
                .Where(File.Exists).Select(File.GetLastWriteTimeUtc).DefaultIfEmpty(DateTime.MinValue).Max();
            return Results.Json(changed > (Store.ParseTime(since) ?? DateTime.MinValue));
        });

        // Forecasts whose analysis time lies within daySpread days either side of analysisTime.
        api.MapGet("/products/{productId:long}/forecasts", (Store store, long productId, string analysisTime, long? daySpread) =>
        {
            var centre = Store.ParseTime(analysisTime) ?? DateTime.UtcNow;
            var spread = TimeSpan.FromDays(daySpread ?? 1);
            lock (store.Sync)
            {
                var product = ProductEndpoints.FindById(store.Collection("products"), "productId", productId);
                var images = store.Collection("images").Where(i => i["productId"].GetValue<long>() == productId && i["forecastId"] != null)
                    .OrderBy(i => Store.Time(i["validityTime"])).GroupBy(i => i["forecastId"].GetValue<long>())
                    .Select(g => new JsonObject { ["forecastId"] = g.Key, ["analysisTime"] = g.First()["analysisTime"].DeepClone(),
                        ["startTime"] = g.First()["validityTime"].DeepClone(), ["endTime"] = g.Last()["validityTime"].DeepClone() });
                var forecasts = (ProductEndpoints.FindById(store.Collection("productdata"), "productId", productId)?["data"].AsArray() ?? new JsonArray())
                    .Concat(images)
                    .Where(f => Store.Time(f["analysisTime"]) is DateTime time && (time - centre).Duration() <= spread)
                    .Select(f => new JsonObject
                    {
                        ["forecastId"] = f["forecastId"]?.DeepClone(),
                        ["productClass"] = product?["productClass"]?.DeepClone(),
                        ["analysisTime"] = f["analysisTime"]?.DeepClone(),
                        ["startTime"] = f["startTime"]?.DeepClone(),
                        ["endTime"] = f["endTime"]?.DeepClone()
                    });
                return Results.Json(forecasts.ToList());
            }
        });
    }
}
