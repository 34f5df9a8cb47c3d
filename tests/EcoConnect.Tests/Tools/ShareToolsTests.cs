/*
 * Shares a MyEc product and publishes a workspace through the service calls as the fixture's user,
 * then checks the copies in the server store's collections. The same calls are then made as
 * "viewer" and must fail. Credentials are process-wide, so each test switches back to the
 * fixture's user in finally and removes the records it added. Every store access holds Store.Sync.
 */
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect.EcoConnectMyEcSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using Dalveno.EcoConnect2.ECCommonServices.Model.Layouts;
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.ECModTWShareTools.ViewModel;
using EcoConnect.Tests.Support;
using MintakaServer;
using Xunit;

namespace EcoConnect.Tests.Tools;

// The view models' Publish and recipient loading show ModernDialogs (WPF) and do not load here, so
// the shares run one level lower, through the service calls, and the view models' own rules are
// tested through UpdateCanPublish.
[Collection(MintakaServerCollection.Name)]
public class ShareToolsTests
{
    /// <summary>
    /// Recipient party id; the copies made for it are stored with owner "viewer".
    /// </summary>
    private const long Viewer = 43;
    private readonly Store _store;

    public ShareToolsTests(MintakaServerFixture fixture)
    {
        _store = fixture.Server.Store;
        fixture.Connect<EcoConnectMyEcService>();
        fixture.Connect<EcoConnectWorkspaceService>();
    }

    [Fact]
    public async Task ShareMyEcProduct_GivesTheChosenUsersACopyAndNews_AndReportsAFailure()
    {
        // News count before sharing. The share must add exactly one item, and cleanup removes
        // everything beyond this count.
        int news;
        lock (_store.Sync) news = _store.Collection("news").Count;
        try
        {
            await EcoConnectMyEcService.ShareMyEcProduct(1, new List<long> { Viewer }, true);

            // The recipient gets a copy and owner "tester" keeps the original, each found by owner
            // and name.
            Assert.Single(Records("myecproducts", "viewer"), p => (string)p["name"] == "Alpha temperature");
            Assert.Single(Records("myecproducts", "tester"), p => (string)p["name"] == "Alpha temperature");
            lock (_store.Sync) Assert.Equal(news + 1, _store.Collection("news").Count);

            MintakaServerClient.SetCredentials("viewer", "viewer-pw");
            // As "viewer" the share fails, and the service returns a message starting "Failed to
            // share product: " instead of throwing.
            Assert.StartsWith("Failed to share product: ", await EcoConnectMyEcService.ShareMyEcProduct(1, new List<long> { 42 }, false));
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
            Remove("myecproducts", "viewer");
            // Repeatedly removes the item at the saved count until only the items counted before
            // the test remain.
            lock (_store.Sync) while (_store.Collection("news").Count > news) _store.Collection("news").RemoveAt(news);
        }
    }

    [Fact]
    public async Task PublishWorkspace_CopiesItToTheChosenUsers_AndFailsWithoutTheRight()
    {
        // Id 0 saves a new workspace; its assigned id is read from the result for publishing and
        // deletion.
        var saved = await EcoConnectWorkspaceService.SaveWorkspace(new Workspace { Id = 0, Description = "Shared desk", DefinitionData = "<Layout/>" });
        try
        {
            Assert.True(await EcoConnectWorkspaceService.PublishWorkspace(saved.Id, new List<long> { Viewer }, false));
            Assert.Single(Records("workspaces", "viewer"), w => (string)w["description"] == "Shared desk");

            MintakaServerClient.SetCredentials("viewer", "viewer-pw");
            // Publishing as "viewer" reports false instead of throwing.
            Assert.False(await EcoConnectWorkspaceService.PublishWorkspace(saved.Id, new List<long> { 42 }, false));
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
            Remove("workspaces", "viewer");
            // Deletes the saved workspace after the viewer's copy is removed, so nothing from the
            // test stays in the store.
            await EcoConnectWorkspaceService.DeleteWorkspace(saved.Id);
        }
    }

    [Fact]
    public void UpdateCanPublish_NeedsASelectionAndAChosenRecipient()
    {
        var product = new ShareProductViewModel { Recipients = [new RecipientModel { PartyId = 42 }, new RecipientModel { PartyId = Viewer }] };
        var workspace = new ShareWorkspaceViewModel { SelectedWorkspace = new WorkspaceSummary { Name = "Desk" } };

        // Neither model enables sending yet: no product is chosen and no recipient is selected.
        product.UpdateCanPublish();
        workspace.UpdateCanPublish();
        Assert.False(product.EnableSendButton);
        Assert.False(workspace.EnableSendButton);

        product.SelectedMyEcProduct = new MyEcProduct { MyEcProductId = 1, Name = "Alpha temperature" };
        product.UpdateCanPublish();
        // A chosen product alone isn't enough while no recipient is selected.
        Assert.False(product.EnableSendButton);

        product.Recipients[1].IsSelected = true;
        // Both models now hold the same recipient list, so the one selection counts for both.
        workspace.Recipients = product.Recipients;
        product.UpdateCanPublish();
        workspace.UpdateCanPublish();
        Assert.True(product.EnableSendButton);
        Assert.True(workspace.EnableSendButton);
        // SelectedProductName follows the chosen product's Name.
        Assert.Equal("Alpha temperature", product.SelectedProductName);
    }

    private List<System.Text.Json.Nodes.JsonNode> Records(string collection, string owner)
    {
        // ToList returns a snapshot, so Remove can change the collection while walking the result.
        lock (_store.Sync) return _store.Collection(collection).Where(r => (string)r["owner"] == owner).ToList();
    }

    private void Remove(string collection, string owner)
    {
        // Records takes the same lock again; a C# lock is re-entrant on one thread, so the nesting
        // doesn't block.
        lock (_store.Sync)
            foreach (var record in Records(collection, owner))
                _store.Collection(collection).Remove(record);
    }
}
