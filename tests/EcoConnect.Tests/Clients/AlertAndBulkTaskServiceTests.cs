using Dalveno.EcoConnect3.EcoConnectAlertSvc;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc;
using Dalveno.EcoConnect3.EcoConnectBulkTaskSvc.Models;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Clients;

[Collection(MintakaServerCollection.Name)]
public class AlertAndBulkTaskServiceTests
{
    private readonly MintakaServerFixture _fixture;

    public AlertAndBulkTaskServiceTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectAlertUserService>();
        fixture.Connect<EcoConnectBulkTaskService>();
    }

    [Fact]
    public async Task AcknowledgedEvent_LeavesTheActiveList()
    {
        var active = await EcoConnectAlertUserService.GetActiveAlertEvents();
        var alertEvent = Assert.Single(active, e => e.EventId == 1);
        var definition = await EcoConnectAlertUserService.GetAlertDefinition(alertEvent.AlertDefinitionId);
        try
        {
            alertEvent.HasAcknowledged = true;
            await EcoConnectAlertUserService.SaveAlertEvent(alertEvent);

            Assert.DoesNotContain(await EcoConnectAlertUserService.GetActiveAlertEvents(), e => e.EventId == 1);
            Assert.True((await EcoConnectAlertUserService.GetAlertEvent(1)).HasAcknowledged);
            Assert.Equal(42, definition.OwnerPartyId);
            Assert.Equal(1, alertEvent.ConditionResults.Single().ProductId);
        }
        finally
        {
            alertEvent.HasAcknowledged = false;
            await EcoConnectAlertUserService.SaveAlertEvent(alertEvent);
        }
    }

    [Fact]
    public async Task BulkTask_CreatedThenFoundByIdAndPeriod()
    {
        var request = new BulkTaskRequestModel
        {
            ProductIdList = new[] { new ProductIdWithUnit { ProductId = 1, RequestedUnitName = "Degree Celsius" } },
            StartTime = MintakaServerFixture.Day.ToString("o"),
            EndTime = MintakaServerFixture.Day.AddHours(12).ToString("o"),
            EmailAddress = "tester@example.org"
        };

        var id = await EcoConnectBulkTaskService.SendBulkTaskRequest(request);
        var info = await EcoConnectBulkTaskService.GetBulkTaskInfoById(id.Value);
        var found = await EcoConnectBulkTaskService.GetBulkTaskInfos(DateTime.UtcNow.AddHours(-1), null);
        var csv = await new HttpClient().SendAsync(new HttpRequestMessage(HttpMethod.Get, info.ResultUrl)
        {
            Headers = { Authorization = new("Basic", Convert.ToBase64String("tester:tester-pw"u8.ToArray())) }
        });

        Assert.Equal("DONE", info.Status);
        Assert.Equal(1, info.Progress);
        Assert.Contains(found, t => t.TaskId == id && t.ProductIdList.Single().ProductId == 1);
        Assert.Equal(5, (await csv.Content.ReadAsStringAsync()).Trim().Split('\n').Length);
    }

    [Fact]
    public async Task BulkTask_WithoutProducts_GivesNoId()
    {
        var id = await EcoConnectBulkTaskService.SendBulkTaskRequest(new BulkTaskRequestModel
        {
            ProductIdList = Array.Empty<ProductIdWithUnit>(), StartTime = "2024-01-01T00:00:00Z", EndTime = "2024-01-02T00:00:00Z"
        });

        Assert.Null(id);
    }
}
