// Stand-in for the REST server: the signed-in user's workspaces (docking layouts, workspaces.json):
// list, read, save, delete, and publish, which gives each recipient a copy (and a news item when
// asked); publishing needs the PUBLISH_WORKSPACE capability.
using System.Text.Json.Nodes;
using static MintakaServer.Endpoints.OwnedRecords;

namespace MintakaServer.Endpoints;

public static class WorkspaceEndpoints
{
    public static void MapWorkspaces(this RouteGroupBuilder api)
    {
        api.MapGet("/workspaces", (HttpContext context, Store store) =>
            Results.Json(Owned(store, "workspaces", context.Owner()).Select(w => new JsonObject
            {
                ["id"] = w["id"].DeepClone(),
                ["description"] = w["description"]?.DeepClone(),
                ["lastModifiedDate"] = w["lastModifiedDate"]?.DeepClone(),
                ["createdBy"] = w["createdBy"]?.DeepClone()
            })));

        api.MapGet("/workspaces/{id:long}", (HttpContext context, Store store, long id) =>
            Find(store, "workspaces", "id", id, context.Owner(), out var workspace) ?? Results.Json(workspace));

        api.MapPost("/workspaces", (HttpContext context, Store store, JsonObject workspace) =>
        {
            workspace["lastModifiedDate"] = DateTime.UtcNow.ToString("o");
            workspace["createdBy"] = new JsonObject { ["userName"] = context.Owner() };
            return Upsert(store, "workspaces", "id", workspace, context.Owner());
        });

        api.MapDelete("/workspaces/{id:long}", (HttpContext context, Store store, long id) =>
            Delete(store, "workspaces", "id", id, context.Owner()));

        api.MapPost("/workspaces/{id:long}/publish", (HttpContext context, Store store, long id, JsonObject publish) =>
        {
            if (!context.HasCapability("PUBLISH_WORKSPACE"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            lock (store.Sync)
            {
                var refused = Find(store, "workspaces", "id", id, context.Owner(), out var workspace);
                if (refused != null)
                    return refused;
                foreach (var recipient in Recipients(store, publish["partyIds"]))
                {
                    var copy = workspace.DeepClone().AsObject();
                    copy["id"] = 0L;
                    Upsert(store, "workspaces", "id", copy, recipient.UserName);
                }
                if (publish["sendNews"]?.GetValue<bool>() == true)
                    AddNews(store, "Workspace shared", $"{context.Owner()} shared the workspace \"{workspace["description"]}\".");
            }
            return Results.Json(true);
        });
    }
}
