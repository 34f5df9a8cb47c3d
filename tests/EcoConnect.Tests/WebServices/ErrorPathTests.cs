/*
 * Checks how the web service clients surface server errors: a wrong password, a forbidden write by
 * "viewer", and a server error caused by a malformed news record. The clients report failures
 * differently, by throwing HttpRequestException, returning null or returning false. Each test
 * restores the fixture's credentials or the store in finally.
 */
using System.Net;
using System.Text.Json.Nodes;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using EcoConnectUserSvc;
using Xunit;

namespace EcoConnect.Tests.WebServices;

[Collection(MintakaServerCollection.Name)]
public class ErrorPathTests
{
    private readonly MintakaServerFixture _fixture;

    public ErrorPathTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectProductService>();
        fixture.Connect<EcoConnectUserService>();
        fixture.Connect<EcoConnectNewsService>();
    }

    [Fact]
    public async Task Unauthorized_UserListThrowsAndProductListIsNull()
    {
        // The right user with a wrong password, so each request in the try is answered 401.
        MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, "wrong");
        try
        {
            // The user service throws, carrying both the status code and its text in the message.
            var ex = await Assert.ThrowsAsync<HttpRequestException>(EcoConnectUserService.GetAllSystemUsers<User>);
            Assert.Equal(HttpStatusCode.Unauthorized, ex.StatusCode);
            Assert.Contains("401 Unauthorized", ex.Message);
            // The product service returns null for the same failure.
            Assert.Null(await EcoConnectProductService.GetAllProducts());
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
    }

    [Fact]
    public async Task Forbidden_GrassCuringCommitAnswersFalseAndIsLogged()
    {
        MintakaServerClient.SetCredentials("viewer", "viewer-pw");
        try
        {
            // "viewer" may not commit grass curing, and the client returns false instead of
            // throwing.
            Assert.False(await EcoConnectProductService.SaveGrassCuring(7, 1, DateTime.UtcNow, direct: true));
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
        }
        // The 403 is written to the fixture's log, checked after the credentials are restored.
        Assert.Contains(_fixture.Log.Messages, m => m.Contains("403 Forbidden"));
    }

    [Fact]
    public async Task ServerError_NewsThrowsWithTheStatusCode()
    {
        var store = _fixture.Server.Store;
        // While this record with a non-date earliestFromDate is in the news collection, the news
        // request is answered 500.
        var broken = new JsonObject { ["id"] = 9, ["earliestFromDate"] = "not a date" };
        lock (store.Sync)
            store.Collection("news").Add(broken);
        try
        {
            var ex = await Assert.ThrowsAsync<HttpRequestException>(EcoConnectNewsService.GetUserNewsItemsAsync);
            Assert.Equal(HttpStatusCode.InternalServerError, ex.StatusCode);
        }
        finally
        {
            // Removed again under the lock so later news reads aren't affected.
            lock (store.Sync)
                store.Collection("news").Remove(broken);
        }
    }
}
