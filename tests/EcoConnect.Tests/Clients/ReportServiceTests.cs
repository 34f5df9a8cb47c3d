/*
 * Tests the report service client against the shared local server. One test saves a report
 * template, publishes it and reads it back as an admin; the other saves, lists and deletes a
 * schedule. The template test adds a temporary admin account straight into the server's user store
 * and points the static client's credentials at it. Its finally block switches the credentials
 * back and removes the account before the template is deleted.
 */
using Dalveno.EcoConnect2.ECWebServiceLocator;
using Dalveno.EcoConnect3.EcoConnectReportSvc;
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;
using EcoConnect.Tests.Support;
using MintakaServer;
using Xunit;

namespace EcoConnect.Tests.Clients;

[Collection(MintakaServerCollection.Name)]
public class ReportServiceTests
{
    private readonly MintakaServerFixture _fixture;

    public ReportServiceTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectReportService>();
    }

    [Fact]
    public async Task PublishedTemplate_ReadAsAdmin()
    {
        // The first save, with a null id, returns the new template's id. The second passes that id
        // and a UTC time, and the admin read is expected to return the second body.
        var id = await EcoConnectReportService.SaveReportTemplate("Daily", "<ReportDocumentTemlate/>", "Daily fire report", null, null, null);
        await EcoConnectReportService.SaveReportTemplate("Daily", "<ReportDocumentTemlate Published=\"1\"/>", "Daily fire report", id, DateTime.UtcNow, null);
        var admin = new UserAccount { UserName = "report-admin", Password = "admin-pw", PartyId = 99, Capabilities = { "ADMIN" } };
        // The running server reads the same user list, so the store is changed only under its Sync
        // lock, both here and in the finally block.
        lock (_fixture.Server.Store.Sync) _fixture.Server.Store.Users.Add(admin);
        ReportTemplate published;
        try
        {
            MintakaServerClient.SetCredentials(admin.UserName, admin.Password);
            published = await EcoConnectReportService.GetPublishedTemplateByIdAsAdmin(id.Value);
        }
        finally
        {
            MintakaServerClient.SetCredentials(MintakaServerFixture.UserName, MintakaServerFixture.Password);
            lock (_fixture.Server.Store.Sync) _fixture.Server.Store.Users.Remove(admin);
        }
        // Deleted under the fixture credentials restored above, before the assertion, so the
        // template does not outlive the test.
        await EcoConnectReportService.DeleteTemplate(id.Value);

        Assert.Equal("<ReportDocumentTemlate Published=\"1\"/>", published.Template);
    }

    [Fact]
    public async Task Scheduling_SavedThenListed()
    {
        await EcoConnectReportService.SaveScheduling(new Scheduling
        {
            TemplateId = 1, DistributionListId = 2, Description = "Every morning", StartDate = "2024-01-01T00:00:00.000Z",
            Schedule = "0 0 6 * * ?", CronTimeZone = "Pacific/Auckland"
        });

        // Found by description because the server assigns the id. Single fails if an earlier run
        // left a schedule with the same description behind.
        var saved = Assert.Single(await EcoConnectReportService.GetAllSchedulings(), s => s.Description == "Every morning");
        // The schedule is deleted before the asserts, and the last assert checks that the list no
        // longer holds its id.
        await EcoConnectReportService.DeleteScheduling(saved.SchedulingId);

        Assert.Equal("0 0 6 * * ?", saved.Schedule);
        Assert.Equal(2, saved.DistributionListId);
        Assert.DoesNotContain(await EcoConnectReportService.GetAllSchedulings(), s => s.SchedulingId == saved.SchedulingId);
    }
}
