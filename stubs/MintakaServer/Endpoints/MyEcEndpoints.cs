// Stand-in for the REST server: My EcoConnect. The signed-in user's settings records by context
// (myecappsettings.json), folders (myeccategories.json) and saved products (myecproducts.json); a
// product read by an admin (ADMIN capability) whoever owns it; and sharing a product, which puts a
// copy in each recipient's default folder, the first in their root folder (PUBLISH_PRODUCT capability).
using System.Text.Json.Nodes;
using static MintakaServer.Endpoints.OwnedRecords;

namespace MintakaServer.Endpoints;

public static class MyEcEndpoints
{
    public static void MapMyEc(this RouteGroupBuilder api)
    {
        api.MapGet("/myec/appsettings/{settingsContext}", (HttpContext context, Store store, string settingsContext) =>
        {
            var settings = Owned(store, "myecappsettings", context.Owner()).FirstOrDefault(s => s["context"]?.GetValue<string>() == settingsContext);
            return settings == null ? Results.NotFound() : Results.Json(settings);
        });

        // One record per context: a new record for a context the user already has replaces it.
        api.MapPost("/myec/appsettings", (HttpContext context, Store store, JsonObject settings) =>
        {
            lock (store.Sync)
            {
                var same = Owned(store, "myecappsettings", context.Owner()).FirstOrDefault(s => s["context"]?.GetValue<string>() == settings["context"]?.GetValue<string>());
                settings["appSettingsId"] = Id(same, "appSettingsId");
                return Upsert(store, "myecappsettings", "appSettingsId", settings, context.Owner());
            }
        });

        api.MapGet("/myec/categories", (HttpContext context, Store store) => Results.Json(Owned(store, "myeccategories", context.Owner())));
        api.MapPost("/myec/categories", (HttpContext context, Store store, JsonObject category) =>
            Upsert(store, "myeccategories", "categoryId", category, context.Owner()));
        // Deletes the folder with its subfolders and all their products.
        api.MapDelete("/myec/categories/{id:long}", (HttpContext context, Store store, long id) => DeleteFolder(store, id, context.Owner()));

        api.MapGet("/myec/products", (HttpContext context, Store store) => Results.Json(Owned(store, "myecproducts", context.Owner())));
        api.MapPost("/myec/products", (HttpContext context, Store store, JsonObject product) =>
            Upsert(store, "myecproducts", "myEcProductId", product, context.Owner()));
        api.MapDelete("/myec/products/{id:long}", (HttpContext context, Store store, long id) =>
            Delete(store, "myecproducts", "myEcProductId", id, context.Owner()));
        api.MapGet("/myec/products/{id:long}", (HttpContext context, Store store, long id) =>
            Find(store, "myecproducts", "myEcProductId", id, context.Owner(), out var product) ?? Results.Json(product));

        api.MapGet("/myec/admin/products/{id:long}", (HttpContext context, Store store, long id) =>
        {
            if (!context.HasCapability("ADMIN"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            lock (store.Sync)
            {
                var product = ProductEndpoints.FindById(store.Collection("myecproducts"), "myEcProductId", id);
                return product == null ? Results.NotFound() : Results.Json(product.DeepClone());
            }
        });

        api.MapPost("/myec/products/{id:long}/share", (HttpContext context, Store store, long id, JsonObject share) =>
        {
            if (!context.HasCapability("PUBLISH_PRODUCT"))
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            lock (store.Sync)
            {
                var refused = Find(store, "myecproducts", "myEcProductId", id, context.Owner(), out var product);
                if (refused != null)
                    return refused;
                var recipients = Recipients(store, share["partyIds"]);
                foreach (var recipient in recipients)
                {
                    var copy = product.DeepClone().AsObject();
                    copy["myEcProductId"] = 0L;
                    copy["categoryId"] = DefaultCategoryId(store, recipient.UserName);
                    Upsert(store, "myecproducts", "myEcProductId", copy, recipient.UserName);
                }
                if (share["sendNews"]?.GetValue<bool>() == true)
                    AddNews(store, "Product shared", $"{context.Owner()} shared the product \"{product["name"]}\".");
                return Results.Json($"Shared \"{product["name"]}\" with {recipients.Count} user(s).");
            }
        });
    }

    private static IResult DeleteFolder(Store store, long id, string owner)
    {
        lock (store.Sync)
        {
            var refused = Delete(store, "myeccategories", "categoryId", id, owner);
            var products = store.Collection("myecproducts");
            foreach (var product in products.Where(p => IsOwnedBy(p, owner) && Id(p, "categoryId") == id).ToList())
                products.Remove(product);
            store.Save("myecproducts");
            foreach (var child in Owned(store, "myeccategories", owner).Where(c => Id(c, "parentId") == id))
                DeleteFolder(store, Id(child, "categoryId"), owner);
            return refused;
        }
    }

    // The recipient's default folder; the root folder is made when there is none.
    private static long DefaultCategoryId(Store store, string owner)
    {
        var folders = Owned(store, "myeccategories", owner).OrderBy(c => c["sortIndex"]?.GetValue<int>() ?? 0).ToList();
        var root = folders.FirstOrDefault(c => c["parentId"] == null);
        if (root == null)
        {
            root = new JsonObject { ["categoryId"] = 0L, ["parentId"] = null, ["name"] = "My EcoConnect", ["catalogueId"] = 0L, ["sortIndex"] = 0 };
            Upsert(store, "myeccategories", "categoryId", root.AsObject(), owner);
        }
        // The first folder in the root, the one the client's tree lists and saves to, else the root itself.
        var folder = folders.FirstOrDefault(c => Id(c, "parentId") == Id(root, "categoryId"));
        return Id(folder ?? root, "categoryId");
    }
}
