/*
 * Converts between unit objects and two kinds of text identifier: compact XML names such as
 * "TemperatureCelsius", and pairs of physical-property and measure names such as "Temperature"
 * with "Degree Celsius". A static constructor fills a list of units and a string-keyed dictionary
 * once, before any member of the class is used, and nothing changes either collection after that.
 * FindUnitByXmlName and XmlNameForUnit are the two directions over the dictionary.
 * FindUnitForMeasure uses neither collection and instead tests its pair against a fixed chain of
 * string literals. A new unit therefore needs an entry in each place that should recognise it.
 */
using CommonElements.UnitOfMeasure.Unit;
using System.Collections.Generic;

namespace CommonElements.UnitOfMeasure;

/// <summary>
/// All state is static and is filled by the type initializer, so the class has no instances and no
/// setup call for callers to make.
/// </summary>
public static class UnitHelper
{
    /// <summary>
    /// Holds 68 units in the order they were added. It has the same units as the XML map except six
    /// that appear only there: the kilometre, mile, nautical mile, foot and inch distances and the
    /// centimetre snow water equivalent. Being a List, it would accept the same unit twice without
    /// complaint, unlike the dictionary.
    /// </summary>
    private static List<IUnit> _dalvenoUnits = new List<IUnit>();
    /// <summary>
    /// Maps 74 XML names to units, each to a different unit object, which keeps the reverse search
    /// in XmlNameForUnit unambiguous. The default string comparer is ordinal and case-sensitive, so
    /// "temperatureCelsius" is not found.
    /// </summary>
    private static Dictionary<string, IUnit> _xmlNameLookups = new Dictionary<string, IUnit>();

    /// <summary>
    /// The runtime runs this once, before the first use of any static member. If either initialiser
    /// throws, the exception surfaces wrapped in a TypeInitializationException, and every later use
    /// of the class fails the same way.
    /// </summary>
    static UnitHelper()
    {
        // Neither initialiser reads the other's collection, so running the list first is not
        // required for correctness.
        InitialiseDalvenoUnits();
        InitialiseXmlNameLookups();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so a duplicate entry here stops
    /// the type from initialising instead of overwriting the earlier unit. Most keys repeat the
    /// unit's member name exactly, with one spelling exception below.
    /// </summary>
    private static void InitialiseXmlNameLookups()
    {
        _xmlNameLookups.Add("BacterialMultiplicationIndex", NonSI.BacterialMultiplicationIndex);
        _xmlNameLookups.Add("CloudCoverPercentage", NonSI.CloudCoverPercentage);
        _xmlNameLookups.Add("CloudCoverRatio", NonSI.CloudCoverRatio);
        _xmlNameLookups.Add("DegreeTrue", NonSI.DegreeTrue);
        _xmlNameLookups.Add("DistanceMetre", SI.DistanceMetre);
        _xmlNameLookups.Add("DistanceKilometre", NonSI.DistanceKilometre);
        _xmlNameLookups.Add("DistanceMile", NonSI.DistanceMile);
        _xmlNameLookups.Add("DistanceNauticalMile", NonSI.DistanceNauticalMile);
        _xmlNameLookups.Add("DistanceFoot", NonSI.DistanceFoot);
        _xmlNameLookups.Add("DistanceInch", NonSI.DistanceInch);
        _xmlNameLookups.Add("DobsonUnit", NonSI.DobsonUnit);
        _xmlNameLookups.Add("FireBuildupIndexDimensionless", NonSI.FireBuildupIndexDimensionless);
        _xmlNameLookups.Add("FireDangerClassDimensionless", NonSI.FireDangerClassDimensionless);
        _xmlNameLookups.Add("FireDroughtCodeDimensionless", NonSI.FireDroughtCodeDimensionless);
        _xmlNameLookups.Add("FireDuffMoistureCodeDimensionless", NonSI.FireDuffMoistureCodeDimensionless);
        _xmlNameLookups.Add("FireFineFuelMoistureCodeDimensionless", NonSI.FireFineFuelMoistureCodeDimensionless);
        _xmlNameLookups.Add("FireInitialSpreadIndexDimensionless", NonSI.FireInitialSpreadIndexDimensionless);
        _xmlNameLookups.Add("FireRateOfSpreadMetresPerSecond", NonSI.FireRateOfSpreadMetresPerSecond);
        _xmlNameLookups.Add("FireRateOfSpreadMetresPerHour", NonSI.FireRateOfSpreadMetresPerHour);
        _xmlNameLookups.Add("FireSeverityRatingDimensionless", NonSI.FireSeverityRatingDimensionless);
        _xmlNameLookups.Add("FireWeatherIndexDimensionless", NonSI.FireWeatherIndexDimensionless);
        _xmlNameLookups.Add("FlowCubicMetresPerSecond", SI.FlowCubicMetresPerSecond);
        _xmlNameLookups.Add("GrassCuringPercentage", NonSI.GrassCuringPercentage);
        _xmlNameLookups.Add("FireIntensityWattsPerMetre", NonSI.FireIntensityWattsPerMetre);
        _xmlNameLookups.Add("FireIntensityKilowattsPerMetre", NonSI.FireIntensityKilowattsPerMetre);
        _xmlNameLookups.Add("FireIntensityMegawattsPerMetre", NonSI.FireIntensityMegawattsPerMetre);
        _xmlNameLookups.Add("HumidityPercentage", NonSI.HumidityPercentage);
        _xmlNameLookups.Add("HumidityRatio", NonSI.HumidityRatio);
        // The key spells "Metre" while the unit member spells "Meter".
        // FindUnitByXmlName("MoistureContentKgPerMetreSquared") finds this unit, but
        // "MoistureContentKgPerMeterSquared" returns null.
        _xmlNameLookups.Add("MoistureContentKgPerMetreSquared", NonSI.MoistureContentKgPerMeterSquared);
        _xmlNameLookups.Add("FlashCountFlashes", NonSI.FlashCountFlashes);
        _xmlNameLookups.Add("OpaqueSpatialDimensionless", NonSI.OpaqueSpatialDimensionless);
        _xmlNameLookups.Add("PenmanDailyEvaporationMillimetre", NonSI.PenmanDailyEvaporationMillimetre);
        _xmlNameLookups.Add("PotentialEvapotranspirationKilogramPerMetreSquared", NonSI.PotentialEvapotranspirationKilogramPerMetreSquared);
        _xmlNameLookups.Add("PressurePascal", SI.PressurePascal);
        _xmlNameLookups.Add("PressureHectoPascal", NonSI.PressureHectoPascal);
        _xmlNameLookups.Add("PressureKiloPascal", NonSI.PressureKiloPascal);
        _xmlNameLookups.Add("ProbabilityPercentage", NonSI.ProbabilityPercentage);
        _xmlNameLookups.Add("ProbabilityRatio", NonSI.ProbabilityRatio);
        _xmlNameLookups.Add("PSARiskDimensionless", NonSI.PSARiskDimensionless);
        _xmlNameLookups.Add("RadiationWattsPerMetreSquared", NonSI.RadiationWattsPerMetreSquared);
        _xmlNameLookups.Add("RadiationAccumulationMegaJoulesPerMetreSquared", NonSI.RadiationAccumulationMegaJoulesPerMetreSquared);
        _xmlNameLookups.Add("UVIndexDimensionless", NonSI.UVIndexDimensionless);
        _xmlNameLookups.Add("RainfallMillimetre", NonSI.RainfallMillimetre);
        _xmlNameLookups.Add("RainfallKgPerMetreSquared", NonSI.RainfallKgPerMetreSquared);
        _xmlNameLookups.Add("RelativeHeightMetre", NonSI.RelativeHeightMetre);
        _xmlNameLookups.Add("SnowWaterEquivalentKgPerMetreSquared", NonSI.SnowWaterEquivalentKgPerMetreSquared);
        _xmlNameLookups.Add("SnowWaterEquivalentMillimetre", NonSI.SnowWaterEquivalentMillimetre);
        _xmlNameLookups.Add("SnowWaterEquivalentCentimetre", NonSI.SnowWaterEquivalentCentimetre);
        _xmlNameLookups.Add("SpeedMetresPerSecond", SI.SpeedMetresPerSecond);
        _xmlNameLookups.Add("SpeedKilometresPerHour", NonSI.SpeedKilometresPerHour);
        _xmlNameLookups.Add("SpeedKnots", NonSI.SpeedKnots);
        _xmlNameLookups.Add("WindSpeedMetresPerSecond", SI.WindSpeedMetresPerSecond);
        _xmlNameLookups.Add("WindSpeedKnots", NonSI.WindSpeedKnots);
        _xmlNameLookups.Add("WindSpeedKilometresPerHour", NonSI.WindSpeedKilometresPerHour);
        _xmlNameLookups.Add("WaterSpeedMetresPerSecond", SI.WaterSpeedMetresPerSecond);
        _xmlNameLookups.Add("WaterSpeedKnots", NonSI.WaterSpeedKnots);
        _xmlNameLookups.Add("WaterSpeedKilometresPerHour", NonSI.WaterSpeedKilometresPerHour);
        _xmlNameLookups.Add("StormPresenceDimensionless", NonSI.StormPresenceDimensionless);
        _xmlNameLookups.Add("TemperatureCelsius", SI.TemperatureCelsius);
        _xmlNameLookups.Add("TemperatureKelvin", SI.TemperatureKelvin);
        _xmlNameLookups.Add("TemperatureFahrenheit", NonSI.TemperatureFahrenheit);
        _xmlNameLookups.Add("TemperatureRangeCelsius", SI.TemperatureRangeCelsius);
        _xmlNameLookups.Add("TimeHour", NonSI.TimeHour);
        _xmlNameLookups.Add("TimeSecond", SI.TimeSecond);
        _xmlNameLookups.Add("VapourPressurePascal", SI.VapourPressurePascal);
        _xmlNameLookups.Add("RainfallRateMillimetrePerHour", NonSI.RainfallRateMillimetrePerHour);
        _xmlNameLookups.Add("SoilMoistureIndexKgPerMetreSquared", NonSI.SoilMoistureIndexKgPerMetreSquared);
        _xmlNameLookups.Add("SoilMoistureIndexMillimetre", NonSI.SoilMoistureIndexMillimetre);
        _xmlNameLookups.Add("ForestOpsFireRiskDimensionless", NonSI.ForestOpsFireRiskDimensionless);
        _xmlNameLookups.Add("PowerLineFireRiskDimensionless", NonSI.PowerLineFireRiskDimensionless);
        _xmlNameLookups.Add("HotWorkFireRiskDimensionless", NonSI.HotWorkFireRiskDimensionless);
        _xmlNameLookups.Add("TQIndexDegreeCelsius", NonSI.TQIndexDegreeCelsius);
        _xmlNameLookups.Add("SoilMoisturePercentage", NonSI.SoilMoisturePercentage);
        _xmlNameLookups.Add("DocForecastIndicesDimensionless", NonSI.DocForecastIndicesDimensionless);
    }

    /// <summary>
    /// Returns the registered unit for an exact, case-matching key and null for anything else. A
    /// null name makes ContainsKey throw ArgumentNullException rather than return null. Because the
    /// map is never changed after construction, the key cannot disappear between the ContainsKey
    /// check and the indexer read.
    /// </summary>
    public static IUnit? FindUnitByXmlName(string name)
    {
        if (_xmlNameLookups.ContainsKey(name))
        {
            return _xmlNameLookups[name];
        }

        return null;
    }

    /// <summary>
    /// Walks all entries and returns the key of the first one holding this unit. The == on an
    /// interface type compares references, so only the very object registered in the map matches,
    /// and a separate but equivalent unit instance does not. Each unit appears once in the map, so
    /// at most one key can match.
    /// </summary>
    public static string XmlNameForUnit(IUnit unit)
    {
        foreach (KeyValuePair<string, IUnit> pair in _xmlNameLookups)
        {
            if (pair.Value == unit)
            {
                return pair.Key;
            }
        }
        // An unregistered unit yields this text rather than null. The text is not a key, so
        // passing it to FindUnitByXmlName returns null.
        return "Unknown unit.";
    }

    /// <summary>
    /// The units are added in a fixed order that callers iterating the list would see. That order
    /// is not alphabetical: for example, the soil moisture index entries sit between the snow water
    /// equivalent entries.
    /// </summary>
    private static void InitialiseDalvenoUnits()
    {
        _dalvenoUnits.Add(NonSI.BacterialMultiplicationIndex);
        _dalvenoUnits.Add(NonSI.CloudCoverPercentage);
        _dalvenoUnits.Add(NonSI.CloudCoverRatio);
        _dalvenoUnits.Add(NonSI.DegreeTrue);
        _dalvenoUnits.Add(SI.DistanceMetre);
        _dalvenoUnits.Add(NonSI.DobsonUnit);
        _dalvenoUnits.Add(NonSI.FireBuildupIndexDimensionless);
        _dalvenoUnits.Add(NonSI.FireDangerClassDimensionless);
        _dalvenoUnits.Add(NonSI.FireDroughtCodeDimensionless);
        _dalvenoUnits.Add(NonSI.FireDuffMoistureCodeDimensionless);
        _dalvenoUnits.Add(NonSI.FireFineFuelMoistureCodeDimensionless);
        _dalvenoUnits.Add(NonSI.FireInitialSpreadIndexDimensionless);
        _dalvenoUnits.Add(NonSI.FireRateOfSpreadMetresPerSecond);
        _dalvenoUnits.Add(NonSI.FireRateOfSpreadMetresPerHour);
        _dalvenoUnits.Add(NonSI.FireSeverityRatingDimensionless);
        _dalvenoUnits.Add(NonSI.FireWeatherIndexDimensionless);
        _dalvenoUnits.Add(SI.FlowCubicMetresPerSecond);
        _dalvenoUnits.Add(NonSI.GrassCuringPercentage);
        _dalvenoUnits.Add(NonSI.FireIntensityWattsPerMetre);
        _dalvenoUnits.Add(NonSI.FireIntensityKilowattsPerMetre);
        _dalvenoUnits.Add(NonSI.FireIntensityMegawattsPerMetre);
        _dalvenoUnits.Add(NonSI.HumidityPercentage);
        _dalvenoUnits.Add(NonSI.HumidityRatio);
        _dalvenoUnits.Add(NonSI.MoistureContentKgPerMeterSquared);
        _dalvenoUnits.Add(NonSI.FlashCountFlashes);
        _dalvenoUnits.Add(NonSI.OpaqueSpatialDimensionless);
        _dalvenoUnits.Add(NonSI.PenmanDailyEvaporationMillimetre);
        _dalvenoUnits.Add(NonSI.PotentialEvapotranspirationKilogramPerMetreSquared);
        _dalvenoUnits.Add(SI.PressurePascal);
        _dalvenoUnits.Add(NonSI.PressureHectoPascal);
        _dalvenoUnits.Add(NonSI.PressureKiloPascal);
        _dalvenoUnits.Add(NonSI.ProbabilityPercentage);
        _dalvenoUnits.Add(NonSI.ProbabilityRatio);
        _dalvenoUnits.Add(NonSI.PSARiskDimensionless);
        _dalvenoUnits.Add(NonSI.RadiationWattsPerMetreSquared);
        _dalvenoUnits.Add(NonSI.RadiationAccumulationMegaJoulesPerMetreSquared);
        _dalvenoUnits.Add(NonSI.UVIndexDimensionless);
        _dalvenoUnits.Add(NonSI.RainfallMillimetre);
        _dalvenoUnits.Add(NonSI.RainfallKgPerMetreSquared);
        _dalvenoUnits.Add(NonSI.RelativeHeightMetre);
        _dalvenoUnits.Add(NonSI.SnowWaterEquivalentKgPerMetreSquared);
        _dalvenoUnits.Add(NonSI.SoilMoistureIndexKgPerMetreSquared);
        _dalvenoUnits.Add(NonSI.SnowWaterEquivalentMillimetre);
        _dalvenoUnits.Add(NonSI.SoilMoistureIndexMillimetre);
        _dalvenoUnits.Add(NonSI.RainfallRateMillimetrePerHour);
        _dalvenoUnits.Add(NonSI.DocForecastIndicesDimensionless);
        _dalvenoUnits.Add(SI.SpeedMetresPerSecond);
        _dalvenoUnits.Add(NonSI.SpeedKilometresPerHour);
        _dalvenoUnits.Add(NonSI.SpeedKnots);
        _dalvenoUnits.Add(SI.WindSpeedMetresPerSecond);
        _dalvenoUnits.Add(NonSI.WindSpeedKnots);
        _dalvenoUnits.Add(NonSI.WindSpeedKilometresPerHour);
        _dalvenoUnits.Add(SI.WaterSpeedMetresPerSecond);
        _dalvenoUnits.Add(NonSI.WaterSpeedKnots);
        _dalvenoUnits.Add(NonSI.WaterSpeedKilometresPerHour);
        _dalvenoUnits.Add(NonSI.StormPresenceDimensionless);
        _dalvenoUnits.Add(SI.TemperatureCelsius);
        _dalvenoUnits.Add(SI.TemperatureKelvin);
        _dalvenoUnits.Add(NonSI.TemperatureFahrenheit);
        _dalvenoUnits.Add(SI.TemperatureRangeCelsius);
        _dalvenoUnits.Add(NonSI.TimeHour);
        _dalvenoUnits.Add(SI.TimeSecond);
        _dalvenoUnits.Add(SI.VapourPressurePascal);
        _dalvenoUnits.Add(NonSI.ForestOpsFireRiskDimensionless);
        _dalvenoUnits.Add(NonSI.PowerLineFireRiskDimensionless);
        _dalvenoUnits.Add(NonSI.HotWorkFireRiskDimensionless);
        _dalvenoUnits.Add(NonSI.TQIndexDegreeCelsius);
        _dalvenoUnits.Add(NonSI.SoilMoisturePercentage);
    }

    /// <summary>
    /// Both arguments must equal a listed pair exactly, using ordinal, case-sensitive
    /// string.Equals, and the branch for that pair returns its unit. No pair appears twice, so
    /// reordering the branches would not change any result. Some units have XML names but no pair
    /// here: the kilometre, mile, nautical mile, foot and inch distances, the kilowatt and megawatt
    /// fire intensities, kilopascal pressure and centimetre snow water equivalent.
    /// </summary>
    public static IUnit? FindUnitForMeasure(string physPropName, string measureName)
    {
        // Null quality gets passed through as a null maths measure,
        // which we don't want to try to match below.
        if (string.IsNullOrEmpty(measureName))
        {
            return null;
        }

        // Once measureName is non-empty, a null physPropName throws NullReferenceException at this
        // first Equals call. An empty physPropName matches no branch and ends in null.
        if (physPropName.Equals("Bacterial Multiplication Index") && measureName.Equals("Dimensionless"))
        {
            // Property names must be written exactly as below. Some have spaces ("Bacterial
            // Multiplication Index") and some don't ("CloudCover", "WindSpeed"), so ("Cloud
            // Cover", "Percentage") returns null.
            return NonSI.BacterialMultiplicationIndex;
        }
        else if (physPropName.Equals("CloudCover") && measureName.Equals("Percentage"))
        {
            return NonSI.CloudCoverPercentage;
        }
        else if (physPropName.Equals("CloudCover") && measureName.Equals("Ratio"))
        {
            return NonSI.CloudCoverRatio;
        }
        else if (physPropName.Equals("Direction") && measureName.Equals("Degree True"))
        {
            return NonSI.DegreeTrue;
        }
        else if (physPropName.Equals("Distance") && measureName.Equals("Metre"))
        {
            // Distance matches only "Metre". A request such as ("Distance", "Kilometre") falls
            // through to the final null even though a kilometre unit has an XML name.
            return SI.DistanceMetre;
        }
        else if (physPropName.Equals("Dobson Unit") && measureName.Equals("Dobson Unit"))
        {
            return NonSI.DobsonUnit;
        }
        else if (physPropName.Equals("Fire Build Up Index") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireBuildupIndexDimensionless;
        }
        else if (physPropName.Equals("Fire Danger Class") && measureName.Equals("IntegralQualitative"))
        {
            // "IntegralQualitative" is shared by Fire Danger Class, the three fire risk properties
            // and both DOC index properties, so the property name alone selects the unit for this
            // measure.
            return NonSI.FireDangerClassDimensionless;
        }
        else if (physPropName.Equals("Fire Drought Code") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireDroughtCodeDimensionless;
        }
        else if (physPropName.Equals("Fire Duff Moisture Code") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireDuffMoistureCodeDimensionless;
        }
        else if (physPropName.Equals("Fire Fine Fuel Moisture Code") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireFineFuelMoistureCodeDimensionless;
        }
        else if (physPropName.Equals("Fire Initial Spread Index") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireInitialSpreadIndexDimensionless;
        }
        else if (physPropName.Equals("Fire Rate of Spread") && measureName.Equals("Metres per Second"))
        {
            return NonSI.FireRateOfSpreadMetresPerSecond;
        }
        else if (physPropName.Equals("Fire Rate of Spread") && measureName.Equals("Metres per Hour"))
        {
            return NonSI.FireRateOfSpreadMetresPerHour;
        }
        else if (physPropName.Equals("Fire Severity Rating") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireSeverityRatingDimensionless;
        }
        else if (physPropName.Equals("Fire Weather Index") && measureName.Equals("Dimensionless"))
        {
            return NonSI.FireWeatherIndexDimensionless;
        }
        else if (physPropName.Equals("Flow Rate") && measureName.Equals("Cubic metres per second"))
        {
            return SI.FlowCubicMetresPerSecond;
        }
        else if (physPropName.Equals("Grass Curing") && measureName.Equals("Percentage"))
        {
            return NonSI.GrassCuringPercentage;
        }
        else if (physPropName.Equals("Head Fire Intensity") && measureName.Equals("Fire Intensity W/m"))
        {
            // Head Fire Intensity pairs only with the watts-per-metre measure. The kilowatt and
            // megawatt intensity units are reachable only through their XML names.
            return NonSI.FireIntensityWattsPerMetre;
        }
        else if (physPropName.Equals("Humidity") && measureName.Equals("Percentage"))
        {
            return NonSI.HumidityPercentage;
        }
        else if (physPropName.Equals("Humidity") && measureName.Equals("Ratio"))
        {
            return NonSI.HumidityRatio;
        }
        else if (physPropName.Equals("Moisture Content") && measureName.Equals("Rainfall kg/m2"))
        {
            // "Rainfall kg/m2" is also the measure for Rainfall and Snow Water Equivalent. For
            // example, ("Snow Water Equivalent", "Rainfall kg/m2") fails here and at the Rainfall
            // branch on the property name, then returns SnowWaterEquivalentKgPerMetreSquared.
            return NonSI.MoistureContentKgPerMeterSquared;
        }
        else if (physPropName.Equals("Number of Flashes") && measureName.Equals("Number of Flashes"))
        {
            return NonSI.FlashCountFlashes;
        }
        else if (physPropName.Equals("OpaqueSpatialPhysicalProperty") && measureName.Equals("OpaqueSpatialPhysicalProperty"))
        {
            return NonSI.OpaqueSpatialDimensionless;
        }
        else if (physPropName.Equals("Penman Daily Evaporation") && measureName.Equals("Rainfall mm"))
        {
            // Penman evaporation uses the spaced form "Rainfall mm", as Snow Water Equivalent
            // does.
            return NonSI.PenmanDailyEvaporationMillimetre;
        }
        else if (physPropName.Equals("Potential Evapotranspiration") && measureName.Equals("PET kg/m2"))
        {
            return NonSI.PotentialEvapotranspirationKilogramPerMetreSquared;
        }
        else if (physPropName.Equals("Pressure") && measureName.Equals("Pascal"))
        {
            return SI.PressurePascal;
        }
        else if (physPropName.Equals("Pressure") && measureName.Equals("Hectopascal"))
        {
            // Pressure matches only "Pascal" and "Hectopascal", so PressureKiloPascal is never
            // returned from here.
            return NonSI.PressureHectoPascal;
        }
        else if (physPropName.Equals("Probability") && measureName.Equals("Percentage"))
        {
            return NonSI.ProbabilityPercentage;
        }
        else if (physPropName.Equals("Probability") && measureName.Equals("Ratio"))
        {
            return NonSI.ProbabilityRatio;
        }
        else if (physPropName.Equals("PSA Risk") && measureName.Equals("Dimensionless"))
        {
            return NonSI.PSARiskDimensionless;
        }
        else if (physPropName.Equals("Radiation") && measureName.Equals("Radiation W/m2"))
        {
            return NonSI.RadiationWattsPerMetreSquared;
        }
        else if (physPropName.Equals("Radiation") && measureName.Equals("Radation MJ/m2"))
        {
            // The measure literal "Radation MJ/m2" is matched exactly as written. ("Radiation",
            // "Radiation MJ/m2") matches no branch and returns null.
            return NonSI.RadiationAccumulationMegaJoulesPerMetreSquared;
        }
        else if (physPropName.Equals("UV Index") && measureName.Equals("Dimensionless"))
        {
            return NonSI.UVIndexDimensionless;
        }
        else if (physPropName.Equals("Rainfall") && measureName.Equals("Rainfall_mm"))
        {
            // Rainfall's millimetre measure is "Rainfall_mm" with an underscore. ("Rainfall",
            // "Rainfall mm") matches nothing and returns null.
            return NonSI.RainfallMillimetre;
        }
        else if (physPropName.Equals("Rainfall") && measureName.Equals("Rainfall kg/m2"))
        {
            return NonSI.RainfallKgPerMetreSquared;
        }
        else if (physPropName.Equals("Relative Height") && measureName.Equals("Metre, Relative"))
        {
            // The measure includes a comma and a space, "Metre, Relative", which must be present
            // for a match.
            return NonSI.RelativeHeightMetre;
        }
        else if (physPropName.Equals("Snow Water Equivalent") && measureName.Equals("Rainfall kg/m2"))
        {
            return NonSI.SnowWaterEquivalentKgPerMetreSquared;
        }
        else if (physPropName.Equals("Soil Moisture Index") && measureName.Equals("SMI kg/m2"))
        {
            // Soil Moisture Index uses its own "SMI kg/m2" and "SMI mm" measures, not the shared
            // rainfall ones.
            return NonSI.SoilMoistureIndexKgPerMetreSquared;
        }
        else if (physPropName.Equals("Snow Water Equivalent") && measureName.Equals("Rainfall mm"))
        {
            return NonSI.SnowWaterEquivalentMillimetre;
        }
        else if (physPropName.Equals("Soil Moisture Index") && measureName.Equals("SMI mm"))
        {
            return NonSI.SoilMoistureIndexMillimetre;
        }
        else if (physPropName.Equals("Rainfall Rate") && measureName.Equals("Rainfall Rate"))
        {
            // Property and measure are the same text, and the result is the millimetre-per-hour
            // unit even though neither string names a unit.
            return NonSI.RainfallRateMillimetrePerHour;
        }
        else if (physPropName.Equals("Speed") && measureName.Equals("Metres per Second"))
        {
            // Speed, WindSpeed and WaterSpeed share the same three measure strings, and each
            // combination returns a different unit object.
            return SI.SpeedMetresPerSecond;
        }
        else if (physPropName.Equals("Speed") && measureName.Equals("Kilometres per Hour"))
        {
            return NonSI.SpeedKilometresPerHour;
        }
        else if (physPropName.Equals("Speed") && measureName.Equals("Knots"))
        {
            return NonSI.SpeedKnots;
        }
        else if (physPropName.Equals("WindSpeed") && measureName.Equals("Metres per Second"))
        {
            return SI.WindSpeedMetresPerSecond;
        }
        else if (physPropName.Equals("WindSpeed") && measureName.Equals("Knots"))
        {
            return NonSI.WindSpeedKnots;
        }
        else if (physPropName.Equals("WindSpeed") && measureName.Equals("Kilometres per Hour"))
        {
            return NonSI.WindSpeedKilometresPerHour;
        }
        else if (physPropName.Equals("WaterSpeed") && measureName.Equals("Metres per Second"))
        {
            return SI.WaterSpeedMetresPerSecond;
        }
        else if (physPropName.Equals("WaterSpeed") && measureName.Equals("Knots"))
        {
            return NonSI.WaterSpeedKnots;
        }
        else if (physPropName.Equals("WaterSpeed") && measureName.Equals("Kilometres per Hour"))
        {
            return NonSI.WaterSpeedKilometresPerHour;
        }
        else if (physPropName.Equals("Storm Location") && measureName.Equals("Storm Location"))
        {
            // The pair "Storm Location" with "Storm Location" returns the storm presence unit; the
            // match is on the pair, not on any similarity of names.
            return NonSI.StormPresenceDimensionless;
        }
        else if (physPropName.Equals("Temperature") && measureName.Equals("Degree Celsius"))
        {
            // "Degree Celsius" also appears for TemperatureRange and TQ Index, and the three
            // properties give three different unit objects.
            return SI.TemperatureCelsius;
        }
        else if (physPropName.Equals("Temperature") && measureName.Equals("Degree Kelvin"))
        {
            return SI.TemperatureKelvin;
        }
        else if (physPropName.Equals("Temperature") && measureName.Equals("Degree Fahrenheit"))
        {
            return NonSI.TemperatureFahrenheit;
        }
        else if (physPropName.Equals("TemperatureRange") && measureName.Equals("Degree Celsius"))
        {
            // A range in Celsius is a separate unit object from a Celsius temperature, so
            // XmlNameForUnit gives "TemperatureRangeCelsius" for it, not "TemperatureCelsius".
            return SI.TemperatureRangeCelsius;
        }
        else if (physPropName.Equals("Time") && measureName.Equals("Hour"))
        {
            return NonSI.TimeHour;
        }
        else if (physPropName.Equals("Time") && measureName.Equals("Second"))
        {
            return SI.TimeSecond;
        }
        else if (physPropName.Equals("Vapour Pressure") && measureName.Equals("Pascal"))
        {
            return SI.VapourPressurePascal;
        }
        else if (physPropName.Equals("Forest Operation Fire Risk") && measureName.Equals("IntegralQualitative"))
        {
            return NonSI.ForestOpsFireRiskDimensionless;
        }
        else if (physPropName.Equals("Powerline Fire Risk") && measureName.Equals("IntegralQualitative"))
        {
            return NonSI.PowerLineFireRiskDimensionless;
        }
        else if (physPropName.Equals("Hot Work Fire Risk") && measureName.Equals("IntegralQualitative"))
        {
            return NonSI.HotWorkFireRiskDimensionless;
        }
        else if (physPropName.Equals("TQ Index") && measureName.Equals("Degree Celsius"))
        {
            return NonSI.TQIndexDegreeCelsius;
        }
        else if (physPropName.Equals("Soil Moisture") && measureName.Equals("Percentage"))
        {
            return NonSI.SoilMoisturePercentage;
        }
        else if (physPropName.Equals("DOC Forecast Indices") && measureName.Equals("IntegralQualitative"))
        {
            // This unit is also returned for "DOC Daily Forecast Indices" below.
            return NonSI.DocForecastIndicesDimensionless;
        }
        else if (physPropName.Equals("DOC Daily Forecast Indices") && measureName.Equals("IntegralQualitative"))
        {
            // Both DOC property names give the same unit object. XmlNameForUnit gives
            // "DocForecastIndicesDimensionless" for either, so the original property name cannot
            // be recovered from the unit.
            return NonSI.DocForecastIndicesDimensionless;
        }
        // Reached for any pair not listed, including a known property with an unlisted measure,
        // such as ("Pressure", "Kilopascal").
        return null;
    }
}
