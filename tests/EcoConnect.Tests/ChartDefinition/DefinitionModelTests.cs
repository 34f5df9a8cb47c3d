using System.ComponentModel;
using System.Xml.Serialization;
using EcChartDefinition.DataSource;
using EcChartDefinition.Decorators;
using EcChartDefinition.Resources;
using Xunit;

namespace EcoConnect.Tests.ChartDefinition;

// Only the WPF-free part of the definition model loads here: BandedChart, the plots and
// the axes hold System.Windows.Media colours.
public class DefinitionModelTests
{
    // The viewer names it DashDot, the definition DotDash: one value that reads back under either name.
    [Fact]
    public void EnumSpellingsOfOnePartReadBackInTheOthers()
    {
        var serializer = new XmlSerializer(typeof(NowMarker));
        var writer = new StringWriter();
        serializer.Serialize(writer, new NowMarker { LineType = LineStyleType.DashDot });

        Assert.Contains("LineType=\"DotDash\"", writer.ToString());
        var read = (NowMarker)serializer.Deserialize(new StringReader("<NowMarker LineType=\"DashDot\" />"));
        Assert.Equal(LineStyleType.DotDash, read.LineType);
    }

    [Fact]
    public void FixedDataRangeShowsViewportDatesInPropertyGrid()
    {
        var source = new MintakaDataSource();
        var start = TypeDescriptor.GetProperties(typeof(MintakaDataSource))[nameof(MintakaDataSource.ViewportStartDate)];

        source.UseDefault = false;
        Assert.True(start.IsBrowsable);
        source.UseDefault = true;
        Assert.False(start.IsBrowsable);
    }

    // Switching year calculation off drops the offset, and a stored offset is not written back
    // while the flag is off.
    [Fact]
    public void YearOffsetIsDroppedWhileYearCalculationIsOff()
    {
        var source = new MintakaDataSource { UseDefault = false, NeedYearCalculation = true, ClimatologyYearOffset = "-1" };
        source.NeedYearCalculation = false;
        Assert.Null(source.ClimatologyYearOffset);

        var serializer = new XmlSerializer(typeof(MintakaDataSource));
        var read = serializer.Deserialize(new StringReader(
            "<MintakaDataSource UseDefault=\"false\" NeedYearCalculation=\"false\" ClimatologyYearOffset=\"-1\" />"));
        var writer = new StringWriter();
        serializer.Serialize(writer, read);
        Assert.DoesNotContain("ClimatologyYearOffset", writer.ToString());
    }
}
