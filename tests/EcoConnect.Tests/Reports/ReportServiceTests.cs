/*
 * Exercises the report template and distribution list adaptors against the shared test server. It
 * also tests the scheduling view model's cron building and parsing, model error tracking, a
 * product model whose product the catalogue lacks, and English descriptions of cron strings. The
 * constructor registers a credential manager pointing at the test server before each test, so the
 * service modules the adaptors get from the locator talk to it.
 */
using Dalveno.EcoConnect.Distribution.Models;
using Dalveno.EcoConnect.Distribution.ServiceAdaptor;
using Dalveno.EcoConnect.EcoConnectFoundation.Models;
using Dalveno.EcoConnect2.ECCommonServices.Identity;
using Dalveno.EcoConnect2.ECIdentityManager;
using Dalveno.EcoConnect3.ECModReportManager.Model;
using Dalveno.EcoConnect3.ECModReportManager.Report;
using Dalveno.EcoConnect3.ECModReportManager.ViewModel;
using Dalveno.EcoConnect3.EcoConnectReportSvc;
using Dalveno.EcoConnect3.EcoConnectReportSvc.Models;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Reports;

[Collection(MintakaServerCollection.Name)]
public class ReportServiceTests
{
    private readonly MintakaServerFixture _fixture;

    public ReportServiceTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        // The adaptors register their service modules with the locator, which points them at this server.
        MintakaServerFixture.Register<ICredentialManager>(new CredentialManager
        {
            MintakaServerUri = fixture.Server.BaseUrl, RestfulBaseUri = fixture.Server.RestfulBaseUrl
        });
    }

    [Fact]
    public async Task Template_SavedAsDraftPublishedListedOpenedAndDeleted()
    {
        var adaptor = ReportServiceAdaptor.GetInstance();
        // The first save passes no id and returns a new one. The second save passes a publish time
        // and so publishes that content. The third saves a new draft over the published version,
        // and each listing is read between saves.
        var id = await adaptor.SaveTemplate("Weekly", "Weekly fire report", "<ReportDocumentTemlate />", null, null, null);
        var draftOnly = await adaptor.GetTemplateIdAndNameWithStatus();
        await adaptor.SaveTemplate("Weekly", "Weekly fire report", "<ReportDocumentTemlate Published=\"1\" />", id, DateTime.Now, null);
        var published = await adaptor.GetTemplateIdAndNameWithStatus(ReportTempleteStatus.Published);
        await adaptor.SaveTemplate("Weekly", "Weekly fire report", "<ReportDocumentTemlate Draft=\"2\" />", id, null, null);

        var editing = await adaptor.GetTemplate(id.Value, ReportTemplateMode.EditMode);
        var publishing = await adaptor.GetTemplate(id.Value, ReportTemplateMode.PublishMode);
        var withDraft = await adaptor.GetTemplateIdAndNameWithStatus();
        // DeleteTemplate is not awaited, so the loop checks GetAllTemplates up to 50 times at 100
        // ms intervals until the id is gone. The last assertion fails if the template never
        // disappears.
        adaptor.DeleteTemplate(id.Value);
        for (var i = 0; i < 50 && (await EcoConnectReportService.GetAllTemplates()).Any(t => t.ReportTemplateId == id); i++)
            await Task.Delay(100);

        Assert.Equal("Weekly (D)", draftOnly[id.Value]);
        Assert.Equal("Weekly", published[id.Value]);
        Assert.Equal("Weekly (D)", withDraft[id.Value]);
        Assert.Equal("<ReportDocumentTemlate Draft=\"2\" />", editing.Template);
        Assert.Equal("<ReportDocumentTemlate Published=\"1\" />", publishing.Template);
        Assert.Equal((MintakaServerFixture.UserName, "Weekly fire report"), (editing.Owner, editing.Description));
        Assert.DoesNotContain(await EcoConnectReportService.GetAllTemplates(), t => t.ReportTemplateId == id);
    }

    [Fact]
    public async Task DistributionList_SavedThenListedByTypeWithItsRecipients()
    {
        var adaptor = DistributionServiceAdaptor.GetInstance();
        var recipients = new List<RecipientModel> { new() { Name = "Tessa Tester", UserName = "tester", Email = "tester@example.org", EmailEnabled = true } };

        // Id 0 saves a new list, and the id it returns is then looked up by list type. A Report
        // list must not appear under Template, and looking up id 0 returns no recipients.
        var id = await adaptor.SaveDistributionList(0, "Fire crews", DistributionListType.Report, recipients);
        var reportLists = await adaptor.GetDistributionListIdAndName(DistributionListType.Report);
        var templateLists = await adaptor.GetDistributionListIdAndName(DistributionListType.Template);
        var saved = await adaptor.GetDistributionListById(id);

        Assert.Equal("Fire crews", reportLists[id]);
        Assert.DoesNotContain(id, templateLists.Keys);
        Assert.Equal(("tester", "tester@example.org", true), (saved.Single().UserName, saved.Single().Email, saved.Single().EmailEnabled));
        Assert.Empty(await adaptor.GetDistributionListById(0));
    }

    [Fact]
    public void Schedule_CronBuiltFromChoicesKeepsMinutesAndParsesBack()
    {
        // Hours run from 09 to 17 and the minutes are 15 and 45, on the last weekday of the month.
        // That gives the seven cron fields seconds, minutes, hours, day of month, month, day of
        // week and year: "0 15,45 09-17 LW * ? *".
        var built = new SchedulingViewModel { HourType = SchedulingViewModel.SelectType.Betweens, StartHour = "09", EndHour = "17" };
        built.CronMinuteString = "15,45";
        built.DayType = SchedulingViewModel.SelectType.LastWeekDay;

        // Setting SelectedSchedulingModel parses the Schedule string back into the choice
        // properties. A given minute list reads back as Specific, and rebuilding from the parsed
        // choices must give the same string.
        var read = new SchedulingViewModel { SelectedSchedulingModel = new Scheduling { Schedule = built.CronString } };

        Assert.Equal("0 15,45 09-17 LW * ? *", built.CronString);
        Assert.Equal((SchedulingViewModel.SelectType.Betweens, "09", "17"), (read.HourType, read.StartHour, read.EndHour));
        Assert.Equal((SchedulingViewModel.SelectType.Specific, SchedulingViewModel.SelectType.LastWeekDay), (read.MinuteType, read.DayType));
        Assert.Equal(built.CronString, read.CronString);
    }

    [Fact]
    public void ModelErrors_ListTheirMessages_AndRemovingOneOfTwoIsAnnounced()
    {
        // Width has two messages, so removing one still leaves an error on Width. ErrorsChanged
        // fires once for Width, and GetErrors(null) then yields only the remaining message.
        var model = new BaseModel();
        model.AddError("Width", "Too wide");
        model.AddError("Width", "Off the page");
        var changed = new List<string>();
        model.ErrorsChanged += (sender, e) => changed.Add(e.PropertyName);

        model.RemoveError("Width", "Too wide");

        Assert.Equal(new object[] { "Off the page" }, model.GetErrors(null).Cast<object>());
        Assert.Equal(new[] { "Width" }, changed);
    }

    [Fact]
    public async Task ProductModel_WhoseProductTheCatalogueLacks_KeepsTheTemplatesProductId()
    {
        await LiveCatalogue.LoadAsync(_fixture);
        // The id is one the loaded catalogue is expected not to hold. The model must keep it as
        // set, rather than reporting it as an invalid id 0.
        var model = new EcProductModel { ProductId = 987654 };

        Assert.Equal(987654, model.ProductId);
        Assert.DoesNotContain("Invalid product id 0", model.ErrorMessages);
    }

    /// <summary>
    /// Each case gives the seconds, minutes, hours, day of month, month and day of week fields,
    /// plus an optional year. "?" leaves a day field unset, and mixed-case day names such as
    /// Mon,FRI still read as Monday and Friday.
    /// </summary>
    [Theory]
    [InlineData("0 30 9,12 * * ? *", "At 09:30 and 12:30, every day")]
    [InlineData("0 0 9-17 L * ? *", "At minute 0 between 09:00 and 17:00, on the last day of the month")]
    [InlineData("0 0 6 ? * Mon,FRI *", "At 06:00, only on Monday and Friday")]
    [InlineData("0 0 9 1,15 1-3 ? 2026-2030", "At 09:00, on day 1 and 15 of the month, in January through March, in 2026 through 2030")]
    public void CronDescription_InEnglish(string cron, string english)
    {
        Assert.Equal(english, CronExpressDescriptor.GetDescription(cron));
    }
}
