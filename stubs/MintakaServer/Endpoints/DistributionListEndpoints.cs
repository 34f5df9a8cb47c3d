// Stand-in for the REST server: distribution lists (distributionlists.json), each the signed-in
// user's own, with a type (Report, Template, Recipient), a name and its recipients.
using System.Text.Json.Nodes;
using static MintakaServer.Endpoints.OwnedRecords;

namespace MintakaServer.Endpoints;

public static class DistributionListEndpoints
{
    public static void MapDistributionLists(this RouteGroupBuilder api)
    {
        api.MapGet("/distributionlists", (HttpContext context, Store store, string type) =>
            Results.Json(new JsonArray(Owned(store, "distributionlists", context.Owner())
                .Where(l => type == null || l["type"]?.GetValue<string>() == type).Select(l => l.DeepClone()).ToArray())));
        api.MapGet("/distributionlists/{id:long}", (HttpContext context, Store store, long id) =>
            Find(store, "distributionlists", "distributionListId", id, context.Owner(), out var list) ?? Results.Json(list));
        api.MapPost("/distributionlists", (HttpContext context, Store store, JsonObject list) =>
            Upsert(store, "distributionlists", "distributionListId", list, context.Owner()));
    }
}
