// Stand-in for the REST server: the signed-in user's details and capabilities, the list of users,
// password change, and password reset by a code (the code is written to the server's console in
// place of an e-mail). Users are the ones in the settings; changed passwords last while it runs.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace MintakaServer.Endpoints;

public static class UserEndpoints
{
    private static readonly Dictionary<string, string> ResetCodes = new();

    public static void MapUsers(this RouteGroupBuilder api)
    {
        api.MapGet("/users/details", (HttpContext context) => Results.Json(Details(context.Account())));
        api.MapGet("/users/", (Store store) =>
        {
            lock (store.Sync)
            {
                return Results.Json(store.Users.Select(Details));
            }
        });
        api.MapGet("/users/capabilities", (HttpContext context) =>
            Results.Json(new JsonObject { ["capabilities"] = new JsonArray(context.Account().Capabilities.Select(c => (JsonNode)c).ToArray()) }));

        api.MapPost("/users/password", (HttpContext context, Store store, JsonObject change) =>
        {
            var user = context.Account();
            lock (store.Sync)
            {
                if (change["oldpassword"]?.GetValue<string>() != user.Password || string.IsNullOrEmpty(change["newpassword"]?.GetValue<string>()))
                    return Results.BadRequest("The old password is wrong or the new one is empty.");
                user.Password = change["newpassword"].GetValue<string>();
            }
            return Results.Text("Password changed.");
        });

        api.MapPost("/users/password/requestreset", (Store store, JsonObject request) =>
        {
            string userName = request["username"]?.GetValue<string>();
            lock (store.Sync)
            {
                if (store.Users.All(u => u.UserName != userName))
                    return Results.NotFound();
                ResetCodes[userName] = RandomNumberGenerator.GetHexString(8);
                Console.WriteLine($"Password reset code for {userName}: {ResetCodes[userName]}");
            }
            return Results.Ok();
        });

        api.MapPost("/users/password/reset", (Store store, JsonObject reset) =>
        {
            string userName = reset["username"]?.GetValue<string>();
            lock (store.Sync)
            {
                var user = store.Users.FirstOrDefault(u => u.UserName == userName);
                if (user == null || !ResetCodes.TryGetValue(userName, out var code) || code != reset["resetCode"]?.GetValue<string>() ||
                    string.IsNullOrEmpty(reset["newpassword"]?.GetValue<string>()))
                    return Results.BadRequest();
                ResetCodes.Remove(userName);
                user.Password = reset["newpassword"].GetValue<string>();
            }
            return Results.Ok();
        });
    }

    // The user as the client reads it, with the display name recipients lists show.
    private static JsonObject Details(UserAccount user) => new()
    {
        ["partyId"] = user.PartyId,
        ["userName"] = user.UserName,
        ["givenName"] = user.GivenName,
        ["surname"] = user.Surname,
        ["preferredName"] = user.PreferredName,
        ["name"] = $"{user.PreferredName ?? user.GivenName} {user.Surname}".Trim(),
        ["email"] = user.Email,
        ["phone"] = user.Phone
    };
}
