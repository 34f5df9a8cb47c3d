// Stand-in for the REST server: report templates (reporttemplates.json), one draft row and/or one
// published row per template id, and report schedules (schedulings.json). A user sees their own
// templates, everyone's published ones and those shared with them (the owner's distribution list
// shareListId holds them); saving needs REPORT-TEMPLATE and ownership; an admin
// (ADMIN capability) reads any published template.
using System.Text.Json.Nodes;
using static MintakaServer.Endpoints.OwnedRecords;

namespace MintakaServer.Endpoints;

public static class ReportEndpoints
{
    public static void MapReports(this RouteGroupBuilder api)
    {
        api.MapGet("/reports/templates", (HttpContext context, Store store) => Results.Json(Visible(store, context.Owner())));
        api.MapGet("/reports/templates/{id:long}", (HttpContext context, Store store, long id) =>
            Results.Json(new JsonArray(Visible(store, context.Owner()).Where(t => Id(t, "reportTemplateId") == id).Select(t => t.DeepClone()).ToArray())));
        api.MapGet("/reports/templates/names", (HttpContext context, Store store) =>
        {
            var names = new JsonObject();
            foreach (var template in Visible(store, context.Owner()).OrderBy(t => IsPublished(t) ? 0 : 1))
                names[Id(template, "reportTemplateId").ToString()] ??= template["templateName"]?.DeepClone();
            return Results.Json(names);
        });
        api.MapGet("/reports/admin/templates/{id:long}/published", (HttpContext context, Store store, long id) =>
        {
            if (!context.HasCapability("ADMIN"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            lock (store.Sync)
            {
                var published = store.Collection("reporttemplates").FirstOrDefault(t => Id(t, "reportTemplateId") == id && IsPublished(t));
                return published == null ? Results.NotFound() : Results.Json(published.DeepClone());
            }
        });

        // A save with a publishDate replaces the published row and drops the draft; one without
        // replaces the draft. Answers the template id.
        api.MapPost("/reports/templates", (HttpContext context, Store store, JsonObject save) =>
        {
            if (!context.HasCapability("REPORT-TEMPLATE"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            lock (store.Sync)
            {
                var all = store.Collection("reporttemplates");
                long id = Id(save, "templateId");
                var rows = all.Where(t => Id(t, "reportTemplateId") == id).ToList();
                if (rows.Any(t => !IsOwnedBy(t, context.Owner())))
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                if (id <= 0 || rows.Count == 0)
                    id = Store.NextId(all, "reportTemplateId");
                string publishDate = save["publishDate"]?.GetValue<string>();
                foreach (var row in rows.Where(t => publishDate != null || !IsPublished(t)))
                    all.Remove(row);
                all.Add(new JsonObject
                {
                    ["reportTemplateId"] = id,
                    ["templateName"] = save["name"]?.DeepClone(),
                    ["template"] = save["template"]?.DeepClone(),
                    ["description"] = save["description"]?.DeepClone(),
                    ["shareListId"] = save["shareListId"]?.DeepClone(),
                    ["publishedDate"] = publishDate,
                    ["owner"] = context.Owner()
                });
                store.Save("reporttemplates");
                return Results.Json(id);
            }
        });

        api.MapDelete("/reports/templates/{id:long}", (HttpContext context, Store store, long id) =>
        {
            lock (store.Sync)
            {
                var all = store.Collection("reporttemplates");
                var rows = all.Where(t => Id(t, "reportTemplateId") == id).ToList();
                if (rows.Count == 0)
                    return Results.NotFound();
                if (rows.Any(t => !IsOwnedBy(t, context.Owner())))
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                rows.ForEach(row => all.Remove(row));
                store.Save("reporttemplates");
                return Results.Ok();
            }
        });

        api.MapGet("/reports/schedulings", (HttpContext context, Store store) => Results.Json(Owned(store, "schedulings", context.Owner())));
        api.MapPost("/reports/schedulings", (HttpContext context, Store store, JsonObject scheduling) =>
            Upsert(store, "schedulings", "schedulingId", scheduling, context.Owner()));
        api.MapDelete("/reports/schedulings/{id:long}", (HttpContext context, Store store, long id) =>
            Delete(store, "schedulings", "schedulingId", id, context.Owner()));
    }

    private static bool IsPublished(JsonNode template) => !string.IsNullOrEmpty(template["publishedDate"]?.GetValue<string>());

    private static List<JsonNode> Visible(Store store, string owner)
    {
        lock (store.Sync)
        {
            var shared = store.Collection("distributionlists").Where(l => l["recipients"]?.AsArray().Any(r => r?["userName"]?.GetValue<string>() == owner) == true)
                .Select(l => (l["owner"]?.GetValue<string>(), Id(l, "distributionListId"))).ToHashSet();
            return store.Collection("reporttemplates").Where(t => IsOwnedBy(t, owner) || IsPublished(t) ||
                    shared.Contains((t["owner"]?.GetValue<string>(), Id(t, "shareListId")))).Select(t => t.DeepClone()).ToList();
        }
    }
}
