// Stand-in for the REST server: grouped summary tables (groupedtables.json). Each entry is one set
// of group tables of a product for a validity time, from a forecast run or observed.
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

public static class GroupedTableEndpoints
{
    public static void MapGroupedTables(this RouteGroupBuilder api)
    {
        // The latest run's tables from the given validity time on.
        api.MapGet("/groupedtable/forecast/{productId:long}", (Store store, long productId, string validityTime) =>
        {
            var from = Store.ParseTime(validityTime);
            var entries = Entries(store, productId, "forecast").Where(e => from == null || Store.Time(e["validityTime"]) >= from).ToList();
            var analysis = entries.Select(e => Store.Time(e["analysisTime"])).Max();
            if (analysis == null)
                return Results.NotFound();
            return Results.Json(new JsonObject
            {
                ["productId"] = productId,
                ["analysisTime"] = analysis,
                ["tables"] = new JsonArray(entries.Where(e => Store.Time(e["analysisTime"]) == analysis).Select(GroupedTable).ToArray())
            });
        });

        // The latest observed tables at or before the validity time.
        api.MapGet("/groupedtable/observation/{productId:long}", (Store store, long productId, string validityTime) =>
        {
            var entry = Observed(store, productId, Store.ParseTime(validityTime)).LastOrDefault();
            return entry == null ? Results.NotFound() : Results.Json(GroupedTable(entry));
        });

        // One row's values over the 24 hours up to the validity time: a row per observation time, its
        // time in a last column (ValidityTimeUTC), so the others keep the places 015 reads them at.
        api.MapGet("/groupedtable/observation/{productId:long}/row/{rowId:int}", (Store store, long productId, int rowId, string validityTime) =>
        {
            var to = Store.ParseTime(validityTime) ?? DateTime.UtcNow;
            var entries = Observed(store, productId, to).Where(e => Store.Time(e["validityTime"]) > to.AddHours(-24)).ToList();
            var tables = new JsonArray();
            foreach (var header in entries.SelectMany(e => e["tables"].AsArray()).Select(t => t["groupHeader"]?.GetValue<string>()).Distinct())
            {
                var rows = entries.Select(e => (time: e["validityTime"], table: e["tables"].AsArray().FirstOrDefault(t =>
                        t["groupHeader"]?.GetValue<string>() == header && t["rowHeaders"].AsArray().Any(r => r["index"].GetValue<int>() == rowId))))
                    .Where(row => row.table != null).ToList();
                if (rows.Count == 0)
                    continue;
                var first = rows[0].table;
                string station = first["rowHeaders"].AsArray().First(r => r["index"].GetValue<int>() == rowId)["header"].GetValue<string>();
                var columns = first["columnHeaders"].DeepClone().AsArray();
                int timeColumn = columns.Count;
                columns.Add(new JsonObject { ["header"] = "ValidityTimeUTC", ["index"] = timeColumn });
                tables.Add(new JsonObject
                {
                    ["tableId"] = first["tableId"]?.DeepClone(),
                    ["groupHeader"] = header,
                    ["columnHeaders"] = columns,
                    ["rowHeaders"] = new JsonArray(rows.Select((row, i) => (JsonNode)new JsonObject { ["header"] = station, ["index"] = i }).ToArray()),
                    ["cells"] = new JsonArray(rows.SelectMany((row, i) => row.table["cells"].AsArray()
                        .Where(c => c["rowIndex"].GetValue<int>() == rowId)
                        .Select(c => new JsonObject
                        {
                            ["rowIndex"] = i, ["columnIndex"] = c["columnIndex"].DeepClone(),
                            ["cellType"] = c["cellType"].DeepClone(), ["value"] = c["value"]?.DeepClone()
                        })
                        .Append(new JsonObject { ["rowIndex"] = i, ["columnIndex"] = timeColumn, ["cellType"] = "TextCell", ["value"] = row.time.DeepClone() })).ToArray())
                });
            }
            return Results.Json(new JsonObject { ["productId"] = productId, ["validityTime"] = to, ["tables"] = tables });
        });
    }

    private static List<JsonNode> Entries(Store store, long productId, string kind)
    {
        lock (store.Sync)
        {
            return store.Collection("groupedtables").Where(e => e["productId"].GetValue<long>() == productId && e["kind"]?.GetValue<string>() == kind)
                .OrderBy(e => Store.Time(e["validityTime"])).Select(e => e.DeepClone()).ToList();
        }
    }

    private static IEnumerable<JsonNode> Observed(Store store, long productId, DateTime? to) =>
        Entries(store, productId, "observation").Where(e => to == null || Store.Time(e["validityTime"]) <= to);

    private static JsonNode GroupedTable(JsonNode entry) => new JsonObject
    {
        ["productId"] = entry["productId"].DeepClone(),
        ["validityTime"] = entry["validityTime"].DeepClone(),
        ["tables"] = entry["tables"].DeepClone()
    };
}
