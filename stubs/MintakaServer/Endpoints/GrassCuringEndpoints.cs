// Stand-in for the REST server: grass curing history per product (grasscuring.json). A posted value
// is an update, or with ?commit=true a committed value; each needs its capability.
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

public static class GrassCuringEndpoints
{
    public static void MapGrassCuring(this RouteGroupBuilder api)
    {
        api.MapGet("/products/grasscuring/{productId:long}", (Store store, long productId) =>
        {
            lock (store.Sync)
            {
                var history = ProductEndpoints.FindById(store.Collection("grasscuring"), "id", productId);
                return history == null ? Results.NotFound() : Results.Json(history);
            }
        });

        api.MapPost("/products/grasscuring", (HttpContext context, Store store, bool commit, JsonObject posted) =>
        {
            if (!context.HasCapability("FWSYS Allow Grass Curing Update") ||
                commit && !context.HasCapability("FWSYS Allow Grass Curing Change Commit"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            long productId = posted["id"].GetValue<long>();
            lock (store.Sync)
            {
                var all = store.Collection("grasscuring");
                var history = ProductEndpoints.FindById(all, "id", productId);
                if (history == null)
                    all.Add(history = new JsonObject { ["id"] = productId, ["data"] = new JsonArray() });
                var data = history["data"].AsArray();
                foreach (var value in posted["data"].AsArray())
                {
                    var time = Store.Time(value["date"]);
                    var same = data.FirstOrDefault(d => Store.Time(d["date"]) == time);
                    if (same != null)
                        data.Remove(same);
                    data.Add(new JsonObject { ["date"] = time?.ToString("o"), ["value"] = value["value"].DeepClone(), ["committed"] = commit });
                }
                store.Save("grasscuring");
            }
            return Results.Ok();
        });
    }
}
