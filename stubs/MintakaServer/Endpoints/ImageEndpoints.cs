// Stand-in for the REST server: image products. images.json lists each image (product, validity
// time, observation time or forecast run, PNG file under the data folder); the outlines and the
// image bytes are served from it.
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

public static class ImageEndpoints
{
    public static void MapImages(this RouteGroupBuilder api)
    {
        api.MapGet("/products/observation_images/{productId:long}", (Store store, long productId, string startDate, string endDate) =>
            Outline(store, productId, false, Store.ParseTime(startDate), Store.ParseTime(endDate)));
        api.MapGet("/products/forecast_images/{productId:long}", (Store store, long productId, string startDate, string endDate) =>
            Outline(store, productId, true, Store.ParseTime(startDate), Store.ParseTime(endDate)));

        api.MapGet("/images/{imageId:long}", (HttpContext context, Store store, long imageId) =>
        {
            JsonNode image;
            lock (store.Sync)
            {
                image = ProductEndpoints.FindById(store.Collection("images"), "imageId", imageId);
            }
            string file = image == null ? null : Path.Combine(store.DataDir, image["file"].GetValue<string>());
            if (file == null || !File.Exists(file))
                return Results.NotFound();
            context.Response.Headers["Validity-Time"] = Store.Time(image["validityTime"]).Value.ToString("o");
            return Results.File(File.ReadAllBytes(file), "image/png");
        });
    }

    private static IResult Outline(Store store, long productId, bool forecast, DateTime? start, DateTime? end)
    {
        List<JsonNode> images;
        lock (store.Sync)
        {
            images = store.Collection("images").Where(i => i["productId"].GetValue<long>() == productId &&
                    i["forecastId"] != null == forecast &&
                    (start == null || Store.Time(i["validityTime"]) >= start) && (end == null || Store.Time(i["validityTime"]) <= end))
                .OrderBy(i => Store.Time(i["validityTime"])).ToList();
        }
        var times = images.Select(i => Store.Time(i["validityTime"])).ToList();
        var outline = new JsonObject
        {
            ["productId"] = productId,
            ["startDate"] = start ?? times.FirstOrDefault(),
            ["endDate"] = end ?? times.LastOrDefault(),
            ["imageSummaries"] = forecast ? new JsonArray() : Summaries(images),
            ["forecastSeries"] = new JsonArray(!forecast ? Array.Empty<JsonNode>() : images
                .GroupBy(i => i["forecastId"].GetValue<long>())
                .OrderBy(g => Store.Time(g.First()["analysisTime"]))
                .Select(g => (JsonNode)new JsonObject
                {
                    ["forecastId"] = g.Key,
                    ["analysisTime"] = g.First()["analysisTime"].DeepClone(),
                    ["dataStart"] = g.First()["validityTime"].DeepClone(),
                    ["dataEnd"] = g.Last()["validityTime"].DeepClone(),
                    ["imageSummaries"] = Summaries(g.ToList())
                }).ToArray())
        };
        return Results.Json(outline);
    }

    private static JsonArray Summaries(List<JsonNode> images) =>
        new JsonArray(images.Select((image, index) => (JsonNode)new JsonObject
        {
            ["imageId"] = image["imageId"].DeepClone(),
            ["validityTime"] = image["validityTime"].DeepClone(),
            ["listIndex"] = index,
            ["observationTime"] = (image["observationTime"] ?? image["validityTime"]).DeepClone()
        }).ToArray());
}
