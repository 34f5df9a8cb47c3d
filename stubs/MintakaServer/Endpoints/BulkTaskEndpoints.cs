// Stand-in for the REST server: bulk download tasks (bulktasks.json). A request is checked and done
// at once: its result is a CSV of the requested products' values in the period, taken from
// productdata.json and served at the task's result link, without sign-in. Values stay in the stored unit.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using static MintakaServer.Endpoints.OwnedRecords;

namespace MintakaServer.Endpoints;

public static class BulkTaskEndpoints
{
    public static void MapBulkTasks(this RouteGroupBuilder api)
    {
        api.MapPost("/bulktasks", (HttpContext context, Store store, JsonObject request) =>
        {
            DateTime? start = Store.Time(request["startTime"]), end = Store.Time(request["endTime"]);
            var products = request["productIdList"]?.AsArray();
            if (products == null || products.Count == 0 || start == null || end == null || start >= end)
                return Results.BadRequest("A bulk task needs products and a start time before its end time.");
            lock (store.Sync)
            {
                var task = new JsonObject
                {
                    ["taskId"] = 0L,
                    ["status"] = "DONE",
                    ["progress"] = 1.0,
                    ["expiryTime"] = DateTime.UtcNow.AddDays(7).ToString("o"),
                    ["productIdList"] = products.DeepClone(),
                    ["startTime"] = start.Value.ToString("o"),
                    ["endTime"] = end.Value.ToString("o"),
                    ["emailAddress"] = request["emailAddress"]?.DeepClone(),
                    ["created"] = DateTime.UtcNow.ToString("o")
                };
                Upsert(store, "bulktasks", "taskId", task, context.Owner());
                var http = context.Request;
                task["resultUrl"] = $"{http.Scheme}://{http.Host}{http.PathBase}{http.Path}/{Id(task, "taskId")}/result";
                store.Save("bulktasks");
                return Results.Json(Id(task, "taskId"));
            }
        });

        api.MapGet("/bulktasks/{id:long}", (HttpContext context, Store store, long id) =>
            Find(store, "bulktasks", "taskId", id, context.Owner(), out var task) ?? Results.Json(task));

        // The user's tasks created in the period; a missing bound leaves that side open.
        api.MapGet("/bulktasks", (HttpContext context, Store store, string startTime, string endTime) =>
        {
            DateTime start = Store.ParseTime(startTime) ?? DateTime.MinValue, end = Store.ParseTime(endTime) ?? DateTime.MaxValue;
            return Results.Json(Owned(store, "bulktasks", context.Owner())
                .Where(t => Store.Time(t["created"]) is DateTime created && start <= created && created <= end));
        });

        // Served without sign-in: the client opens it in the browser.
        api.MapGet("/bulktasks/{id:long}/result", (Store store, long id) =>
        {
            JsonNode task;
            lock (store.Sync)
            {
                task = ProductEndpoints.FindById(store.Collection("bulktasks"), "taskId", id);
            }
            if (task == null)
                return Results.NotFound();
            var csv = new StringBuilder("productId,forecastId,analysisTime,validityTime,value\n");
            DateTime? start = Store.Time(task["startTime"]), end = Store.Time(task["endTime"]);
            lock (store.Sync)
            {
                foreach (long productId in task["productIdList"].AsArray().Select(p => p["productId"].GetValue<long>()))
                {
                    var data = ProductEndpoints.FindById(store.Collection("productdata"), "productId", productId)?["data"]?.AsArray();
                    foreach (var forecast in data ?? new JsonArray())
                    foreach (var tuple in forecast["tuples"].AsArray().Where(t => Store.Time(t["validityTime"]) is DateTime time && start <= time && time <= end))
                        csv.Append(productId).Append(',').Append(forecast["forecastId"]).Append(',').Append(forecast["analysisTime"]?.GetValue<string>())
                            .Append(',').Append(tuple["validityTime"].GetValue<string>()).Append(',')
                            .Append(tuple["value"].GetValue<double>().ToString(CultureInfo.InvariantCulture)).Append('\n');
                }
            }
            return Results.File(Encoding.UTF8.GetBytes(csv.ToString()), "text/csv", $"bulktask-{id}.csv");
        });
    }
}
