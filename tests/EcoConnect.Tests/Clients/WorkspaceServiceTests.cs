using Dalveno.EcoConnect.EcoConnectWorkspaceSvc;
using Dalveno.EcoConnect.EcoConnectWorkspaceSvc.Models;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Clients;

[Collection(MintakaServerCollection.Name)]
public class WorkspaceServiceTests
{
    public WorkspaceServiceTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectWorkspaceService>();
    }

    [Fact]
    public async Task SaveListGetDelete_RoundTripsTheLayout()
    {
        var saved = await EcoConnectWorkspaceService.SaveWorkspace(new Workspace { Id = 0, Description = "Fire desk", DefinitionData = "<Layout/>" });

        var header = Assert.Single(await EcoConnectWorkspaceService.GetAllWorkspace(), h => h.Id == saved.Id);
        var read = await EcoConnectWorkspaceService.GetWorkspaceById(saved.Id);
        await EcoConnectWorkspaceService.DeleteWorkspace(saved.Id);

        Assert.True(saved.Id > 0);
        Assert.Equal("Fire desk", header.Description);
        Assert.Equal(MintakaServerFixture.UserName, header.CreatedBy.UserName);
        Assert.Equal("<Layout/>", read.DefinitionData);
        Assert.DoesNotContain(await EcoConnectWorkspaceService.GetAllWorkspace(), h => h.Id == saved.Id);
    }

    [Fact]
    public async Task DeleteWorkspace_OfAnUnknownId_Throws()
    {
        var ex = await Assert.ThrowsAsync<HttpRequestException>(() => EcoConnectWorkspaceService.DeleteWorkspace(999999));

        Assert.Equal(System.Net.HttpStatusCode.NotFound, ex.StatusCode);
    }
}
