/*
 * Loads product 5's grouped tables from the service and builds each into a SummaryTableModel to
 * check the displayed cells. One table is the latest observed table, taken at the live summary's
 * DataEnd; the other is an hourly history. Each source goes into TableSource, and BuildTable fills
 * Table from it.
 */
using Dalveno.EcoConnect2.Module.FwSys.TableViewer.Model;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using Xunit;

namespace EcoConnect.Tests.Tables;

// The grouped table viewers' loads below their WPF models (GroupedTableProductModel,
// GroupedTableHourlyHistoryModel): the tables they ask for, each built into a SummaryTableModel.
[Collection(MintakaServerCollection.Name)]
public class GroupedTableLoadTests
{
    private readonly MintakaServerFixture _fixture;

    public GroupedTableLoadTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
        fixture.Connect<EcoConnectProductGroupTableService>();
    }

    [Fact]
    public async Task GroupedTable_LoadsTheLatestObservedTablesWithTheirDangerClasses()
    {
        // DataEnd from the live catalogue summary sets the time the table is asked for; a summary
        // without DataEnd would make .Value throw.
        var summary = await (await LiveCatalogue.LoadAsync(_fixture)).GetLiveProductSummary(5);

        var source = await EcoConnectProductGroupTableService.GetGroupedObservedProduct(5, summary.DataEnd.Value);
        var model = new SummaryTableModel { Caption = source.Tables[0].GroupHeader, ValidityTime = source.ValidityTime, TableSource = source.Tables[0] };
        model.BuildTable();

        Assert.Contains("ObsHr-Summary", summary.ExternalProductId);
        // ToUniversalTime puts the returned validity time in UTC before it is compared with Day
        // plus twelve hours.
        Assert.Equal(MintakaServerFixture.Day.AddHours(12), source.ValidityTime.ToUniversalTime());
        // Rows keep the source order. Row 0 reads 21 with danger M and note "dry"; row 1 reads 20
        // with danger H and an empty note.
        Assert.Equal(new object[] { "21", "M", "dry" }, model.Table.Rows[0].ItemArray);
        Assert.Equal(new object[] { "20", "H", "" }, model.Table.Rows[1].ItemArray);
    }

    [Fact]
    public async Task HourlyHistory_ShowsTheRowsValuesPerObservationTime()
    {
        var source = await EcoConnectProductGroupTableService.GetGroupedHourlyHistoryProduct(5, 0, MintakaServerFixture.Day.AddHours(12));
        var model = new SummaryTableModel { TableSource = source.Tables[0] };
        model.BuildTable();

        // Each history row is one observation. Only the first three columns are compared, and the
        // rest of each row is left unchecked.
        Assert.Equal(new object[] { "20", "M", "dry" }, model.Table.Rows[0].ItemArray.Take(3));
        Assert.Equal(new object[] { "21", "M", "dry" }, model.Table.Rows[1].ItemArray.Take(3));
    }
}
