using System.Reflection;
using System.Xml.Serialization;
using Dalveno.EcoConnect.Module.CompositeTableSys.Model;
using Dalveno.EcoConnect.Module.CompositeTableSys.ViewModel;
using EcoConnect.Tests.Support;
using Xunit;

namespace EcoConnect.Tests.Tables;

// The composite table's view model loads product 8 (ForecastCompositeValueTable) as its OnLoad does:
// the live summary and template, then a table per day. Its loading flags set WPF's wait cursor,
// which does not load on Linux, so the two steps are called directly.
[Collection(MintakaServerCollection.Name)]
public class CompositeTableTests
{
    private readonly MintakaServerFixture _fixture;

    public CompositeTableTests(MintakaServerFixture fixture)
    {
        _fixture = fixture;
    }

    private static object Call(object target, string method) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    [Fact]
    public async Task DayTable_HasARowPerSourceHourlyColumnsAndRiskMarks()
    {
        await LiveCatalogue.LoadAsync(_fixture);
        var day = MintakaServerFixture.Day.ToLocalTime();
        var vm = new CompositeTableViewModel { ProductClass = "ForecastCompositeValueTable", RequireDate = day };
        typeof(CompositeTableViewModel).GetField("_productId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, 8L);

        await (Task)Call(vm, "GetProductSummaryAndTableDef");
        // Selecting the first day sets the wait cursor (WPF) once the tables are built.
        await Assert.ThrowsAsync<FileNotFoundException>(() => (Task)Call(vm, "ProcessData"));

        var model = ((Dictionary<string, TableVisualModel>)typeof(CompositeTableViewModel)
            .GetField("_visualModels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm)).Values.Single();
        Assert.Equal(6, vm.DefaultSettings.TimeIntervalInHours);
        Assert.Equal(day.Date, model.ValidityDate);
        Assert.Equal(new object[] { "Bad Weather Advisory#0", "#-1", "Unknown#-1", "#-1", "#0" }, model.Data.Rows[0].ItemArray);
        Assert.Equal(new object[] { "Temperature (°C)#0", "12.5#0", "15.0#0", "21.5#3", "17.0#0" }, model.Data.Rows[1].ItemArray);
    }

    [Fact]
    public async Task PickingTheShownRunWithAnEarlierStart_FetchesTheDataForTheNewDays()
    {
        await LiveCatalogue.LoadAsync(_fixture);
        var day = MintakaServerFixture.Day.ToLocalTime();
        var vm = new CompositeTableViewModel { ProductClass = "ForecastCompositeValueTable", RequireDate = day.AddDays(1) };
        typeof(CompositeTableViewModel).GetField("_productId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, 8L);
        await (Task)Call(vm, "GetProductSummaryAndTableDef");
        await Assert.ThrowsAsync<FileNotFoundException>(() => (Task)Call(vm, "ProcessData"));

        // The forecast selector pins the run already shown (the 12:00 run) and its data start.
        vm.RequireDate = day.AddHours(12);
        await Assert.ThrowsAsync<FileNotFoundException>(() => (Task)Call(vm, "ProcessData"));

        var model = ((Dictionary<string, TableVisualModel>)typeof(CompositeTableViewModel)
            .GetField("_visualModels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm)).Values.Single();
        Assert.Equal(day.Date, model.ValidityDate);
        Assert.Equal(new object[] { "Temperature (°C)#0", " - #0", " - #0", "21.0#0", "16.5#0" }, model.Data.Rows[1].ItemArray);
    }

    [Fact]
    public void Settings_StepHourlyWithoutTheIntervalAttribute()
    {
        var xml = "<CompositeTable><DefaultSettings StartTime=\"0\" EndTime=\"23\" /></CompositeTable>";
        var table = (CompositeTableData)new XmlSerializer(typeof(CompositeTableData)).Deserialize(new StringReader(xml));
        Assert.Equal(1, table.DefaultSettings.TimeIntervalInHours);
    }
}
