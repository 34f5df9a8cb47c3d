/*
 * Looks up units by XML name and checks conversions between them and refusal across quantities. It
 * also checks the name lookup in both directions, the fire danger class enumeration and the lookup
 * by measure and unit name.
 */
using CommonElements.UnitOfMeasure;
using CommonElements.UnitOfMeasure.Enumerations;
using CommonElements.UnitOfMeasure.Unit;
using Xunit;

namespace EcoConnect.Tests.UnitsAndSettings;

public class UnitConversionTests
{
    [Theory]
    [InlineData("TemperatureFahrenheit", "TemperatureCelsius", 212, 100)]
    [InlineData("TemperatureCelsius", "TemperatureFahrenheit", -40, -40)]
    [InlineData("SpeedKilometresPerHour", "SpeedKnots", 1.852, 1)]
    [InlineData("SnowWaterEquivalentCentimetre", "SnowWaterEquivalentMillimetre", 1, 10)]
    public void ConvertsBetweenUnitsFoundByXmlName(string from, string to, double value, double expected)
    {
        var converter = UnitHelper.FindUnitByXmlName(from).GetConverterTo(UnitHelper.FindUnitByXmlName(to));

        // Compared to 9 decimal places, so floating-point rounding in the conversion doesn't fail
        // the check.
        Assert.Equal(expected, converter.Convert(value), 9);
    }

    [Fact]
    public void ConvertingToAUnitOfAnotherQuantity_IsRefused()
    {
        var rainfall = UnitHelper.FindUnitByXmlName("RainfallMillimetre");

        // Rainfall millimetres and distance inches are both lengths, yet count as different
        // quantities, so no converter is made.
        Assert.Throws<ArgumentException>(() => rainfall.GetConverterTo(UnitHelper.FindUnitByXmlName("DistanceInch")));
    }

    [Fact]
    public void XmlNameLookupWorksBothWaysAndRejectsUnknownNames()
    {
        Assert.Equal("WindSpeedKnots", UnitHelper.XmlNameForUnit(UnitHelper.FindUnitByXmlName("WindSpeedKnots")));
        // An unknown name gives null rather than throwing.
        Assert.Null(UnitHelper.FindUnitByXmlName("Furlong"));
    }

    [Fact]
    public void FireDangerClassEnumerationHasItsFiveClasses()
    {
        var members = EnumeratedUnitDefs.GetEnumeration(NonSI.FireDangerClassDimensionless).Members;

        Assert.Equal(5, members.Count);
        Assert.Equal("Extreme", members.Single(m => m.DataValue == 5).DisplayValue);
    }

    [Fact]
    public void RelativeHeightMeasureFindsTheRelativeHeightUnit()
    {
        // Looks up by measure name and unit name, then maps the unit back to its XML name.
        var unit = UnitHelper.FindUnitForMeasure("Relative Height", "Metre, Relative");

        Assert.Equal("RelativeHeightMetre", UnitHelper.XmlNameForUnit(unit));
    }
}
