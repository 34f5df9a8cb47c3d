// Stand-in for the REST server: alert events (alertevents.json) and alert definitions with their
// recipients (alertdefinitions.json, items {definition, recipients}). A user's active events are the
// unacknowledged ones of definitions the user owns or receives; a user lists, saves (with the
// "Create Alert Definition" capability) and deletes the definitions the user owns.
using System.Text.Json.Nodes;
using static MintakaServer.Endpoints.OwnedRecords;

namespace MintakaServer.Endpoints;

public static class AlertEndpoints
{
    public static void MapAlerts(this RouteGroupBuilder api)
    {
        api.MapGet("/alerts/events/active", (HttpContext context, Store store) =>
        {
            long partyId = context.Account().PartyId;
            lock (store.Sync)
            {
                var mine = store.Collection("alertdefinitions").Where(d => Id(d["definition"], "ownerPartyId") == partyId ||
                        d["recipients"]?.AsArray().Any(r => Id(r, "partyId") == partyId) == true)
                    .Select(d => Id(d["definition"], "alertDefinitionId")).ToHashSet();
                return Results.Json(new JsonArray(store.Collection("alertevents")
                    .Where(e => e["hasAcknowledged"]?.GetValue<bool>() != true && mine.Contains(Id(e, "alertDefinitionId")))
                    .Select(e => e.DeepClone()).ToArray()));
            }
        });

        api.MapGet("/alerts/events/{id:long}", (Store store, long id) =>
        {
            lock (store.Sync)
            {
                var alertEvent = ProductEndpoints.FindById(store.Collection("alertevents"), "eventId", id);
                return alertEvent == null ? Results.NotFound() : Results.Json(alertEvent.DeepClone());
            }
        });

        // The client changes only the acknowledgement of an event.
        api.MapPut("/alerts/events/{id:long}", (Store store, long id, JsonObject posted) =>
        {
            lock (store.Sync)
            {
                var alertEvent = ProductEndpoints.FindById(store.Collection("alertevents"), "eventId", id);
                if (alertEvent == null)
                    return Results.NotFound();
                alertEvent["hasAcknowledged"] = posted["hasAcknowledged"]?.GetValue<bool>() == true;
                store.Save("alertevents");
                return Results.Ok();
            }
        });

        api.MapGet("/alerts/definitions/{id:long}", (Store store, long id) =>
        {
            lock (store.Sync)
            {
                var item = FindDefinition(store, id);
                return item == null ? Results.NotFound() : Results.Json(item["definition"].DeepClone());
            }
        });

        api.MapGet("/alerts/definitions", (HttpContext context, Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(new JsonArray(store.Collection("alertdefinitions")
                    .Where(d => Id(d["definition"], "ownerPartyId") == context.Account().PartyId).Select(d => d.DeepClone()).ToArray()));
            }
        });

        // New definitions and conditions (id 0) get ids; the saver owns a new definition.
        api.MapPost("/alerts/definitions", (HttpContext context, Store store, JsonObject posted) =>
        {
            if (!context.HasCapability("Create Alert Definition"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            var definition = posted["definition"].AsObject();
            long partyId = context.Account().PartyId;
            lock (store.Sync)
            {
                var all = store.Collection("alertdefinitions");
                long id = Id(definition, "alertDefinitionId");
                var existing = FindDefinition(store, id);
                if (id > 0 && existing == null)
                    return Results.NotFound();
                if (existing != null && Id(existing["definition"], "ownerPartyId") != partyId)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                long nextCondition = all.SelectMany(d => d["definition"]["conditions"]?.AsArray() ?? new JsonArray())
                    .Select(c => Id(c, "conditionId")).DefaultIfEmpty(0).Max();
                if (existing != null)
                    all.Remove(existing);
                else
                    definition["alertDefinitionId"] = id = Store.NextId(all, all.Select(d => Id(d["definition"], "alertDefinitionId")));
                definition["ownerPartyId"] = partyId;
                foreach (var condition in definition["conditions"]?.AsArray() ?? new JsonArray())
                    if (Id(condition, "conditionId") == 0)
                        condition["conditionId"] = ++nextCondition;
                all.Add(new JsonObject { ["definition"] = definition.DeepClone(), ["recipients"] = posted["recipients"]?.DeepClone() ?? new JsonArray() });
                store.Save("alertdefinitions");
                return Results.Json(id);
            }
        });

        api.MapDelete("/alerts/definitions/{id:long}", (HttpContext context, Store store, long id) =>
        {
            lock (store.Sync)
            {
                var existing = FindDefinition(store, id);
                if (existing == null)
                    return Results.NotFound();
                if (Id(existing["definition"], "ownerPartyId") != context.Account().PartyId)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                store.Collection("alertdefinitions").Remove(existing);
                store.Save("alertdefinitions");
                return Results.Ok();
            }
        });
    }

    private static JsonNode FindDefinition(Store store, long id) =>
        store.Collection("alertdefinitions").FirstOrDefault(d => Id(d["definition"], "alertDefinitionId") == id);
}
