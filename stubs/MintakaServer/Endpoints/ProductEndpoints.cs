// Stand-in for the REST server: products (list with paging, data extents, time series, composites,
// visual templates and the template cache reset), served from products.json, productdata.json,
// composites.json and visualtemplates.json (extents also from images.json and groupedtables.json).
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

public static class ProductEndpoints
{
    public static void MapProducts(this RouteGroupBuilder api)
    {
        api.MapGet("/products/list", (HttpContext context, Store store, int? limit, int? page) =>
        {
            int size = Math.Clamp(limit ?? store.MaxPageSize, 1, store.MaxPageSize), index = Math.Max(0, page ?? 0);
            lock (store.Sync)
            {
                var products = store.Collection("products");
                if ((index + 1) * (long)size < products.Count)
                {
                    var request = context.Request;
                    context.Response.Headers["x-pagination-next"] =
                        $"{request.Scheme}://{request.Host}{request.PathBase}{request.Path}?limit={size}&page={index + 1}";
                }
                return Results.Json(products.Skip(index * size).Take(size));
            }
        });

        api.MapPost("/products", async (HttpRequest request, Store store) =>
        {
            var form = await request.ReadFormAsync();
            lock (store.Sync)
            {
                return Results.Json(form["id"].Select(long.Parse).Select(id => Extent(store, id)).Where(e => e != null));
            }
        });

        api.MapGet("/products/{productId:long}/data", (Store store, long productId, string startDate, string endDate) =>
        {
            lock (store.Sync)
            {
                var data = ProductData(store, productId, Store.ParseTime(startDate), Store.ParseTime(endDate));
                return data == null ? Results.NotFound() : Results.Json(data);
            }
        });

        api.MapPost("/products/list/data", async (HttpRequest request, Store store) =>
        {
            var form = await request.ReadFormAsync();
            DateTime? start = Store.ParseTime(form["startDate"]), end = Store.ParseTime(form["endDate"]);
            lock (store.Sync)
            {
                return Results.Json(form["id"].Select(long.Parse).Select(id => ProductData(store, id, start, end)).Where(d => d != null));
            }
        });

        api.MapGet("/products/composites/list", (Store store) => Compositions(store, null, Array.Empty<long>()));
        api.MapGet("/products/composites", (Store store, long[] containedId) => Compositions(store, null, containedId));
        api.MapGet("/products/composites/{compositeId:long}", (Store store, long compositeId, long[] containedId) =>
            Compositions(store, compositeId, containedId));

        api.MapGet("/products/visual-templates", (Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(store.Collection("visualtemplates"));
            }
        });
        api.MapGet("/products/visual-templates/{templateId:long}", (Store store, long templateId) =>
        {
            lock (store.Sync)
            {
                var template = FindById(store.Collection("visualtemplates"), "visualId", templateId);
                return template == null ? Results.NotFound() : Results.Json(template);
            }
        });
        // The client creates with PUT and updates with POST.
        api.MapPut("/products/visual-templates", (Store store, JsonObject template) =>
        {
            lock (store.Sync)
            {
                var templates = store.Collection("visualtemplates");
                template["visualId"] = Store.NextId(templates, "visualId");
                template["update"] = DateTime.UtcNow.ToString("o");
                templates.Add(template);
                store.Save("visualtemplates");
                return Results.Json(template);
            }
        });
        api.MapPost("/products/visual-templates", (Store store, JsonObject template) =>
        {
            lock (store.Sync)
            {
                var templates = store.Collection("visualtemplates");
                var existing = FindById(templates, "visualId", template["visualId"]?.GetValue<long>() ?? 0);
                if (existing == null)
                    return Results.NotFound();
                template["update"] = DateTime.UtcNow.ToString("o");
                templates[templates.IndexOf(existing)] = template;
                store.Save("visualtemplates");
                return Results.Json(template);
            }
        });
        // This server keeps no template cache, so there is nothing to drop.
        api.MapGet("/configuration/reset/visualisationtemplate/cache/{templateId:long}", (long templateId) => Results.Ok());
    }

    public static JsonNode FindById(JsonArray collection, string idName, long id) =>
        collection.FirstOrDefault(item => item[idName]?.GetValue<long>() == id);

    private static IResult Compositions(Store store, long? compositeId, long[] containedIds)
    {
        lock (store.Sync)
        {
            return Results.Json(store.Collection("composites").Where(c =>
                (compositeId == null || c["id"].GetValue<long>() == compositeId) &&
                (containedIds.Length == 0 || containedIds.Contains(c["contId"].GetValue<long>()))));
        }
    }

    // A product's series with only the values whose validity time lies in [start, end]; a composite
    // product holds the series of its contained products, in composition order.
    private static JsonObject ProductData(Store store, long productId, DateTime? start, DateTime? end)
    {
        var parts = store.Collection("composites").Where(c => c["id"].GetValue<long>() == productId)
            .OrderBy(c => c["index"].GetValue<int>()).ToList();
        var series = FindById(store.Collection("productdata"), "productId", productId);
        if (parts.Count > 0)
        {
            var product = FindById(store.Collection("products"), "productId", productId);
            return new JsonObject
            {
                ["productId"] = productId,
                ["externalProductId"] = product?["externalProductId"]?.DeepClone(),
                ["productClass"] = product?["productClass"]?.DeepClone(),
                ["contains"] = new JsonArray(parts.Select(c => (JsonNode)ProductData(store, c["contId"].GetValue<long>(), start, end))
                    .Where(d => d != null).ToArray())
            };
        }
        if (series == null)
            return null;
        var result = series.DeepClone().AsObject();
        var runs = new JsonArray();
        foreach (var run in result["data"].AsArray().Select(r => r.DeepClone()))
        {
            var tuples = run["tuples"].AsArray().Where(t => InRange(Store.Time(t["validityTime"]), start, end))
                .Select(t => t.DeepClone()).ToArray();
            if (tuples.Length == 0)
                continue;
            run["tuples"] = new JsonArray(tuples);
            runs.Add(run);
        }
        result["data"] = runs;
        return result;
    }

    private static bool InRange(DateTime? time, DateTime? start, DateTime? end) =>
        (start == null || time >= start) && (end == null || time <= end);

    private static JsonObject Extent(Store store, long productId)
    {
        var product = FindById(store.Collection("products"), "productId", productId);
        if (product == null)
            return null;
        // Validity (an image's observation) and analysis times of its values, images or grouped tables; without any, its catalogue dates.
        var runs = FindById(store.Collection("productdata"), "productId", productId)?["data"]?.AsArray() ?? new JsonArray();
        var items = runs.SelectMany(r => r["tuples"].AsArray().Select(t => (valid: Store.Time(t["validityTime"]), analysis: Store.Time(r["analysisTime"]), start: Store.Time(r["startTime"]))))
            .Concat(store.Collection("images").Concat(store.Collection("groupedtables")).Where(e => e["productId"].GetValue<long>() == productId)
                .Select(e => (valid: Store.Time(e["observationTime"] ?? e["validityTime"]), analysis: Store.Time(e["analysisTime"]), start: (DateTime?)null))).ToList();
        var latest = items.Max(i => i.analysis);
        return new JsonObject
        {
            ["id"] = productId,
            ["startTime"] = items.Min(i => i.valid) ?? Store.Time(product["dataStart"]),
            ["endTime"] = items.Max(i => i.valid) ?? Store.Time(product["dataEnd"]),
            ["latestAnalysis"] = latest ?? Store.Time(product["lastAnalysisDate"]),
            ["currentForecast"] = items.Where(i => i.analysis == latest).Min(i => i.start ?? i.valid) ?? Store.Time(product["latestForecastStart"]),
            ["lastIngestion"] = product["lastIngestion"]?.DeepClone()
        };
    }
}
