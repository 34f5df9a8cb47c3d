// Stand-in for the REST server: records that belong to the signed-in user (workspaces, My
// EcoConnect folders, products and settings, report templates and schedules, bulk tasks), kept in
// the store's collections with an "owner" field.
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

internal static class OwnedRecords
{
    public static string Owner(this HttpContext context) => context.Account().UserName;

    public static bool IsOwnedBy(JsonNode record, string owner) => record?["owner"]?.GetValue<string>() == owner;

    public static long Id(JsonNode record, string idName) => record?[idName]?.GetValue<long>() ?? 0;

    public static JsonArray Owned(Store store, string name, string owner)
    {
        lock (store.Sync)
        {
            return new JsonArray(store.Collection(name).Where(r => IsOwnedBy(r, owner)).Select(r => r.DeepClone()).ToArray());
        }
    }

    /// <summary>The owner's record with that id: Found, or 404 when there is none, 403 when it is someone else's.</summary>
    public static IResult Find(Store store, string name, string idName, long id, string owner, out JsonNode found)
    {
        lock (store.Sync)
        {
            found = ProductEndpoints.FindById(store.Collection(name), idName, id);
            if (found == null)
                return Results.NotFound();
            if (!IsOwnedBy(found, owner))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            found = found.DeepClone();
            return null;
        }
    }

    /// <summary>
    /// Stores the posted record as the owner's: one without an id (0) gets a new id, one with an id
    /// replaces the owner's record of that id. Returns 404/403 as Find does, or the stored record.
    /// </summary>
    public static IResult Upsert(Store store, string name, string idName, JsonObject posted, string owner)
    {
        lock (store.Sync)
        {
            var all = store.Collection(name);
            long id = Id(posted, idName);
            if (id > 0)
            {
                var refused = Find(store, name, idName, id, owner, out _);
                if (refused != null)
                    return refused;
                all.Remove(ProductEndpoints.FindById(all, idName, id));
            }
            else
            {
                posted[idName] = Store.NextId(all, idName);
            }
            posted["owner"] = owner;
            all.Add(posted);
            store.Save(name);
            return Results.Json(posted.DeepClone());
        }
    }

    /// <summary>Deletes the owner's record with that id (404/403 as Find does).</summary>
    public static IResult Delete(Store store, string name, string idName, long id, string owner)
    {
        lock (store.Sync)
        {
            var refused = Find(store, name, idName, id, owner, out _);
            if (refused != null)
                return refused;
            var all = store.Collection(name);
            all.Remove(ProductEndpoints.FindById(all, idName, id));
            store.Save(name);
            return Results.Ok();
        }
    }

    /// <summary>A news item shown to everyone for a week, for shares that ask for one.</summary>
    public static void AddNews(Store store, string headline, string message)
    {
        lock (store.Sync)
        {
            var news = store.Collection("news");
            var now = DateTime.UtcNow;
            news.Add(new JsonObject
            {
                ["id"] = Store.NextId(news, "id"),
                ["headline"] = headline,
                ["message"] = message,
                ["earliestFromDate"] = now.ToString("o"),
                ["latestToDate"] = now.AddDays(7).ToString("o"),
                ["public"] = true
            });
            store.Save("news");
        }
    }

    /// <summary>The users with those party ids.</summary>
    public static List<UserAccount> Recipients(Store store, JsonNode partyIds)
    {
        var ids = partyIds?.AsArray().Select(p => p.GetValue<long>()).ToHashSet() ?? new HashSet<long>();
        lock (store.Sync)
        {
            return store.Users.Where(u => ids.Contains(u.PartyId)).ToList();
        }
    }
}
