using System.Xml.Serialization;
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Unit;
using Dalveno.EcoConnect.Module.CompositeTableSys.Model;
using EcoConnect.Tests.Support;
using EcoConnectProductSvc;
using EcoConnectProductSvc.Models;
using Xunit;

namespace EcoConnect.Tests.Tables;

[Collection(MintakaServerCollection.Name)]
public class CompositeTableTests
{
    // Forecast 1 as a value row; observation 2 as its risk indices, marked from 20 on.
    private const string Template = "<CompositeTable><DefaultSettings DurationInDays=\"1\" StartTime=\"0\" EndTime=\"18\" TimeIntervalInHours=\"6\" CheckingStartTime=\"0\" CheckingEndTime=\"12\" />"
        + "<DataSources><CompositeTableDataSource Key=\"F\" OrderIndex=\"1\" ProductId=\"1\" DisplayName=\"Temperature\" UnitOfMeasure=\"TemperatureCelsius\" ValueRenderFormat=\"0.0\" />"
        + "<CompositeTableDataSource Key=\"O\" OrderIndex=\"1\" ProductId=\"2\" MinColorValue=\"20\" /></DataSources>"
        + "<InputParams /></CompositeTable>";

    public CompositeTableTests(MintakaServerFixture fixture)
    {
        fixture.Connect<EcoConnectProductService>();
    }

    private static CompositeTableData Read(string xml) =>
        (CompositeTableData)new XmlSerializer(typeof(CompositeTableData)).Deserialize(new StringReader(xml));

    [Fact]
    public async Task DayTable_HasARowPerSourceHourlyColumnsAndRiskMarks()
    {
        var definition = Read(Template);
        var day = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var composite = await EcoConnectProductService.GetProductData<CompositeProductModel>(6, day, day.AddDays(1));
        var settings = definition.DefaultSettings;
        var headers = new Dictionary<double, string>();
        for (var hour = settings.StartTime; hour <= settings.EndTime; hour += settings.TimeIntervalInHours)
            headers.Add(hour, DateTime.Today.AddHours(hour).ToString("h tt"));

        var model = new TableVisualModel
        {
            ValidityDate = day.ToLocalTime(),
            Headers = headers,
            DefaultSettings = settings,
            CurrentRawData = definition.DataSources.Select(source => new DisplayData
            {
                ProductId = source.ProductId,
                ExternalProductId = composite.ProductContains.Single(p => p.ProductId == source.ProductId).ExternalProductId,
                Data = composite.ProductContains.Single(p => p.ProductId == source.ProductId).Data
                    .Single(d => d.AnalysisTime == day.ToLocalTime()).Tuples,
                DisplayName = source.DisplayName,
                OrderIndex = source.OrderIndex,
                MinColorValue = source.MinColorValue,
                ValueFormat = source.ValueFormat,
                DefaultUnit = SI.TemperatureCelsius,
                DisplayUnit = source.UnitOfMeasure == null ? null : UnitHelper.FindUnitByXmlName(source.UnitOfMeasure)
            }).ToList()
        };

        model.InitialDataTable();

        Assert.Equal(5, model.Data.Columns.Count);
        Assert.Equal(2, model.Data.Rows.Count);
        Assert.Equal(new object[] { "Bad Weather Advisory#0", "#-1", "Unknown#-1", "#-1", "#0" }, model.Data.Rows[0].ItemArray);
        Assert.Equal(new object[] { "Temperature (°C)#0", "12.5#0", "15.0#0", "21.5#3", "17.0#0" }, model.Data.Rows[1].ItemArray);
    }

    [Fact]
    public void Settings_ReadTheIntervalAttributeAndStepHourlyWithoutIt()
    {
        Assert.Equal(6, Read(Template).DefaultSettings.TimeIntervalInHours);
        Assert.Equal(1, Read("<CompositeTable><DefaultSettings StartTime=\"0\" EndTime=\"23\" /></CompositeTable>").DefaultSettings.TimeIntervalInHours);
    }
}
