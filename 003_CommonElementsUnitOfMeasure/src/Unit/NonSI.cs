/*
 * Builds a catalogue of non-SI and domain-specific units as static properties: weather, fire
 * danger, distance, speed, time, pressure and date/time. Each unit is created once in the static
 * constructor and passed through RegisterUnit. RegisterUnit finds the matching quantity object by
 * the unit's generic quantity type in the shared Quantities registry. It then makes the unit that
 * quantity's default or adds it as an alternative, and returns the same instance for assignment.
 * Each unit also carries a converter factory from the bottom of the class, whose factor maps a
 * value in that unit onto its quantity's reference scale. For example, a ratio is multiplied by
 * 100 to reach the percentage default, and kilometres are multiplied by 1000. The first access to
 * any static member runs every registration, so the registry is filled as a side effect of
 * touching this class.
 */
using System;
using CommonElements.UnitOfMeasure.Conversion;
using CommonElements.UnitOfMeasure.Enumerations;
using CommonElements.UnitOfMeasure.Quantity;

namespace CommonElements.UnitOfMeasure.Unit
{
    /// <summary>
    /// Represents non-SI unit of measures (internal use only)
    /// </summary>
    public class NonSI
    {
        #region Factory

        #region Unit Constructors

        #region BacterialMultiplicationIndex Units

        /// <summary>
        /// Gets the Bacterial Multiplication Index unit.
        /// </summary>
        public static Unit<BacterialMultiplicationIndexQuantity> BacterialMultiplicationIndex { get; }

        #endregion

        #region Cloud Cover Units

        /// <summary>
        /// Gets the Cloud Cover Percentage unit.
        /// </summary>
        public static Unit<CloudCoverQuantity> CloudCoverPercentage { get; }

        /// <summary>
        /// Gets the Cloud Cover Ratio unit.
        /// </summary>
        public static Unit<CloudCoverQuantity> CloudCoverRatio { get; }

        #endregion

        #region DegreeTrue Units

        /// <summary>
        /// Gets the Degree True unit.
        /// </summary>
        public static Unit<HeadingQuantity> DegreeTrue { get; }

        #endregion

        #region Distance Units

        /// <summary>
        /// Gets the Kilometre unit.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceKilometre { get; }


        /// <summary>
        /// Gets the Mile unit.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceMile { get; }

        /// <summary>
        /// Gets the Nautical Mile unit.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceNauticalMile { get; }

        /// <summary>
        /// Gets the Foot unit.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceFoot { get; }

        /// <summary>
        /// Gets the Inch unit.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceInch { get; }

        /// <summary>
        /// Gets the Yard unit.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceYard { get; }

        #endregion

        #region Dobson Unit

        /// <summary>
        /// Has no doc comment of its own; it is assigned once in the static constructor and
        /// registered there as its quantity's default unit with identity conversion, so values in
        /// DU keep their numbers.
        /// </summary>
        public static Unit<DobsonUnitQuantity> DobsonUnit { get; }

        #endregion

        #region FireBuildupIndex Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireBuildupIndexQuantity> FireBuildupIndexDimensionless { get; }

        #endregion

        #region FireDroughtCode Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireDroughtCodeQuantity> FireDroughtCodeDimensionless { get; }

        #endregion

        #region FireDuffMoistureCode Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireDuffMoistureCodeQuantity> FireDuffMoistureCodeDimensionless { get; }

        #endregion

        #region FireFineFuelMoistureCode Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireFineFuelMoistureCodeQuantity> FireFineFuelMoistureCodeDimensionless { get; }

        #endregion

        #region FireInitialSpreadIndex Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireInitialSpreadIndexQuantity> FireInitialSpreadIndexDimensionless { get; }

        #endregion

        #region Fire Rate of Spread Units

        /// <summary>
        /// Gets the Metres Per Second unit.
        /// </summary>
        public static Unit<FireRateOfSpreadQuantity> FireRateOfSpreadMetresPerSecond { get; }

        /// <summary>
        /// Gets the Metres Per Hour unit.
        /// </summary>
        public static Unit<FireRateOfSpreadQuantity> FireRateOfSpreadMetresPerHour { get; }

        #endregion

        #region FireSeverityRating Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireSeverityRatingQuantity> FireSeverityRatingDimensionless { get; }

        #endregion

        #region FireWeatherIndex Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<FireWeatherIndexQuantity> FireWeatherIndexDimensionless { get; }

        #endregion

        #region GrassCuring Units

        /// <summary>
        /// Gets the Percentage unit.
        /// </summary>
        public static Unit<GrassCuringQuantity> GrassCuringPercentage { get; }

        #endregion

        #region FireIntensity Units

        /// <summary>
        /// Gets the Watts Per Metre unit.
        /// </summary>
        public static Unit<FireIntensityQuantity> FireIntensityWattsPerMetre { get; }

        /// <summary>
        /// Gets the Kilowatts Per Metre unit.
        /// </summary>
        public static Unit<FireIntensityQuantity> FireIntensityKilowattsPerMetre { get; }

        /// <summary>
        /// Gets the Megawatts Per Metre unit.
        /// </summary>
        public static Unit<FireIntensityQuantity> FireIntensityMegawattsPerMetre { get; }

        #endregion

        #region Humidity Units

        /// <summary>
        /// Gets the Ratio unit.
        /// </summary>
        public static Unit<HumidityQuantity> HumidityRatio { get; }

        /// <summary>
        /// Gets the Percentage unit.
        /// </summary>
        public static Unit<HumidityQuantity> HumidityPercentage { get; }

        #endregion

        #region Moisture Content Units

        /// <summary>
        /// Get the Kilogram per meter squared unit.
        /// </summary>
        public static Unit<MoistureContentQuantity> MoistureContentKgPerMeterSquared { get; }

        #endregion

        #region FlashCount Units

        /// <summary>
        /// Gets the Flash unit.
        /// </summary>
        public static Unit<FlashCountQuantity> FlashCountFlashes { get; }

        #endregion

        #region OpaqueSpatial Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<OpaqueSpatialQuantity> OpaqueSpatialDimensionless { get; }

        #endregion

        #region PenmanDailyEvaporation Units

        /// <summary>
        /// Gets the Millimetre unit.
        /// </summary>
        public static Unit<PenmanDailyEvaporationQuantity> PenmanDailyEvaporationMillimetre { get; }

        #endregion

        #region PotentialEvapotranspiration Units

        /// <summary>
        /// Gets the Kilogram Per Metre Squared unit.
        /// </summary>
        public static Unit<PotentialEvapotranspirationQuantity> PotentialEvapotranspirationKilogramPerMetreSquared { get; }

        #endregion

        #region Probability Units

        /// <summary>
        /// Gets the Ratio unit.
        /// </summary>
        public static Unit<ProbabilityQuantity> ProbabilityRatio { get; }

        /// <summary>
        /// Gets the Percentage unit.
        /// </summary>
        public static Unit<ProbabilityQuantity> ProbabilityPercentage { get; }

        #endregion

        #region PSARisk Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<PSARiskQuantity> PSARiskDimensionless { get; }

        #endregion

        #region Radiation Units

        /// <summary>
        /// Gets the W/m² unit.
        /// </summary>
        public static Unit<RadiationQuantity> RadiationWattsPerMetreSquared { get; }

        #endregion RadiationQuantity Units

        #region RadiationAccumulation Units

        /// <summary>
        /// Gets the MJ/m² unit.
        /// </summary>

        public static Unit<RadiationAccumulationQuantity> RadiationAccumulationMegaJoulesPerMetreSquared { get; }

        #endregion

        #region UVIndex Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<UVIndexQuantity> UVIndexDimensionless { get; }

        #endregion

        #region Rainfall Units


        /// <summary>
        /// Gets the Millimetre unit.
        /// </summary>
        public static Unit<RainfallQuantity> RainfallMillimetre { get; }

        /// <summary>
        /// Gets the kg/m² unit.
        /// </summary>
        public static Unit<RainfallQuantity> RainfallKgPerMetreSquared { get; }

        #region RelativeHeight Units
        /// <summary>
        /// Gets the Metre unit.
        /// </summary>
        public static Unit<RelativeHeightQuantity> RelativeHeightMetre { get; }
        #endregion
        #endregion

        #region Snow Water Equivalent Units

        /// <summary>
        /// Gets the kg/m² unit.
        /// </summary>
        public static Unit<SnowWaterEquivalentQuantity> SnowWaterEquivalentKgPerMetreSquared { get; }

        #endregion

        #region Soil Moisture Index Units

        /// <summary>
        /// Gets the kg/m² unit.
        /// </summary>
        public static Unit<SoilMoistureIndexQuantity> SoilMoistureIndexKgPerMetreSquared { get; }

        #endregion

        #region Snow Water Equivalent Units


        /// <summary>
        /// Gets the Millimetre unit.
        /// </summary>
        public static Unit<SnowWaterEquivalentQuantity> SnowWaterEquivalentMillimetre { get; }

        /// <summary>
        /// Gets the Centimetre unit.
        /// </summary>
        public static Unit<SnowWaterEquivalentQuantity> SnowWaterEquivalentCentimetre { get; }
        #endregion

        #region Soil Moisture Index Units

        /// <summary>
        /// Gets the Millimetre unit.
        /// </summary>
        public static Unit<SoilMoistureIndexQuantity> SoilMoistureIndexMillimetre { get; }
        #endregion

        #region RainfallRateQuantity Units

        /// <summary>
        /// Gets the Millimetre per Hour unit.
        /// </summary>
        public static Unit<RainfallRateQuantity> RainfallRateMillimetrePerHour { get; }

        #endregion

        #region Speed Units

        /// <summary>
        /// Gets the Kilometres Per Hour unit.
        /// </summary>
        public static Unit<SpeedQuantity> SpeedKilometresPerHour { get; }

        /// <summary>
        /// Gets the Knot unit.
        /// </summary>
        public static Unit<SpeedQuantity> SpeedKnots { get; }

        #endregion

        #region WindSpeed Units

        /// <summary>
        /// Gets the Kilometres Per Hour unit.
        /// </summary>
        public static Unit<WindSpeedQuantity> WindSpeedKilometresPerHour { get; }

        /// <summary>
        /// Gets the Knot unit.
        /// </summary>
        public static Unit<WindSpeedQuantity> WindSpeedKnots { get; }

        #endregion

        #region WaterSpeed Units

        /// <summary>
        /// Gets the Kilometres Per Hour unit.
        /// </summary>
        public static Unit<WaterSpeedQuantity> WaterSpeedKilometresPerHour { get; }

        /// <summary>
        /// Gets the Knot unit.
        /// </summary>
        public static Unit<WaterSpeedQuantity> WaterSpeedKnots { get; }

        #endregion

        #region StormPresence Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<StormPresenceQuantity> StormPresenceDimensionless { get; }

        #endregion

        #region Temperature Units

        /// <summary>
        /// Gets the Fahrenheit unit.
        /// </summary>
        public static Unit<TemperatureQuantity> TemperatureFahrenheit { get; }

        #endregion

        #region Time Units

        /// <summary>
        /// Gets the Hour unit.
        /// </summary>
        public static Unit<TimeQuantity> TimeHour { get; }

        #endregion

        #region FireDangerClass Units

        /// <summary>
        /// Gets the FireDangerClass unit.
        /// </summary>
        public static Unit<FireDangerClassQuantity> FireDangerClassDimensionless { get; }

        #endregion

        #region DocForecastIndices Units

        /// <summary>
        /// Gets the Dimensionless unit.
        /// </summary>
        public static Unit<DocForecastIndicesQuantity> DocForecastIndicesDimensionless { get; }

        #endregion

        #region Date/Time Units

        /// <summary>
        /// Gets the UTCDateTime unit.
        /// </summary>
        public static Unit<DateTimeQuantity> UTCDateTime { get; }

        /// <summary>
        /// Gets the LocalDateTime unit.
        /// </summary>
        public static Unit<DateTimeQuantity> LocalDateTime { get; }

        #endregion

        #region ForestOpsFireRisk Units

        /// <summary>
        /// Gets the Forest Operations Fire Risk unit.
        /// </summary>
        public static Unit<ForestOpFireRiskQuantity> ForestOpsFireRiskDimensionless { get; }

        #endregion

        #region PowerLineFireRisk Units

        /// <summary>
        /// Gets the Power Line Fire Risk unit.
        /// </summary>
        public static Unit<PowerLineFireRiskQuantity> PowerLineFireRiskDimensionless { get; }

        #endregion

        #region HotWorkFireRisk Units

        /// <summary>
        /// Gets the Hot Work Fire Risk unit.
        /// </summary>
        public static Unit<HotWorkFireRiskQuantity> HotWorkFireRiskDimensionless { get; }

        #endregion

        #region Pressure Units

        /// <summary>
        /// Gets the KiloPascal unit.
        /// </summary>
        public static Unit<PressureQuantity> PressureKiloPascal { get; }

        /// <summary>
        /// Gets the HectoPascal unit.
        /// </summary>
        public static Unit<PressureQuantity> PressureHectoPascal { get; }

        #endregion

        #region TQIndex Units

        /// <summary>
        /// Gets the Degree Celsius unit.
        /// </summary>
        public static Unit<TQIndexQuantity> TQIndexDegreeCelsius { get; }

        #endregion

        #region SoilMoistureInPercentage Units

        /// <summary>
        /// Gets the Percentage unit.
        /// </summary>
        public static Unit<SoilMoisturePercentageQuantity> SoilMoisturePercentage { get; }

        #endregion

        #endregion

        /// <summary>
        /// Runs once, before the first use of any NonSI member, and assigns every get-only property
        /// above; until it finishes those properties are null. Each call also mutates the shared
        /// quantity registry, so reading a single unit registers all of them. Here each quantity
        /// type gets at most one default, while distance, the three speed kinds, temperature, time
        /// and pressure get only alternatives. If any registration throws, the runtime raises a
        /// TypeInitializationException and the class stays unusable for the rest of the process.
        /// </summary>
        static NonSI()
        {
            #region BacterialMultiplicationIndex Properties Factory

            {
                // The strings follow the pattern used throughout this constructor: singular name,
                // plural name, description, then symbol, empty here. IdentityConverter is passed
                // as a method group, so the unit receives the factory rather than a converter
                // instance.
                BacterialMultiplicationIndex = RegisterUnit(true, new Unit<BacterialMultiplicationIndexQuantity>("Bacterial Multiplication Index", "Bacterial Multiplication Index", "Bacterial Multiplication Index", "", IdentityConverter));
            }

            #endregion

            #region Cloud Cover Properties Factory

            {
                // Percentage is the cloud-cover default and uses identity conversion, so 40 %
                // stays 40; the ratio below is expressed relative to it.
                CloudCoverPercentage = RegisterUnit(true, new Unit<CloudCoverQuantity>("Percentage", "Percentage", "Percentage value equal to 0.01", "%", IdentityConverter));
                // Ratio is an alternative whose RatioConverter multiplies by 100, so a cover ratio
                // of 0.4 becomes 40 in the percentage default.
                CloudCoverRatio = RegisterUnit(false, new Unit<CloudCoverQuantity>("Ratio", "Ratio", "Ratio between two values of idential dimensionality", "", RatioConverter));
            }

            #endregion

            #region Degree True Properties Factory

            {
                // Heading relative to true north is the default for the heading quantity and
                // passes through unchanged; the degree sign in the symbol is a literal character.
                DegreeTrue = RegisterUnit(true, new Unit<HeadingQuantity>("Degree True", "Degree True", "Heading with reference to a meridian of longitude that converges on the North Pole.", "°T", IdentityConverter));
            }

            #endregion

            #region Distance Properties Factory

            {
                // All six distance units are added as alternatives, so this constructor never sets
                // the distance default; the factor 1000 maps kilometres onto metres, e.g. 2.5 km
                // becomes 2500.
                DistanceKilometre = RegisterUnit(false, new Unit<DistanceQuantity>("Kilometre", "Kilometres", "Length or distance in kilometres", "km", KilometreConverter));
                // Factor 1609.344, the international statute mile in metres, so 3 mi becomes
                // 4828.032.
                DistanceMile = RegisterUnit(false, new Unit<DistanceQuantity>("Mile", "Miles", "Length or distance in statute miles", "mi", MileConverter));
                // Factor 1852, the international nautical mile in metres; 10 nautical miles become
                // 18520.
                DistanceNauticalMile = RegisterUnit(false, new Unit<DistanceQuantity>("Nautical Mile", "Nautical Miles", "Length or distance in nautical miles", "nm", NauticalMileConverter));
                // The symbol is an escaped double-quote character. The factor is 0.0254, so 12
                // inches become 0.3048, the same result FootConverter gives for one foot.
                DistanceInch = RegisterUnit(false, new Unit<DistanceQuantity>("Inch", "Inches", "Length or distance in inches", "\"", InchConverter));
                // Factor 0.3048, so 10 ft becomes 3.048.
                DistanceFoot = RegisterUnit(false, new Unit<DistanceQuantity>("Foot", "Feet", "Length or distance in feet", "ft", FootConverter));
                // Factor 0.9144, three times the foot factor, so 100 yds becomes 91.44.
                DistanceYard = RegisterUnit(false, new Unit<DistanceQuantity>("Yard", "Yards", "Length or distance in yards", "yds", YardConverter));
            }

            #endregion

            #region DobsonUnit Properties Factory

            {
                // Default ozone-column unit with identity conversion; no alternative unit is
                // registered for this quantity here.
                DobsonUnit = RegisterUnit(true, new Unit<DobsonUnitQuantity>("Dobson Unit", "Dobson Units", "total amount of ozone in the atmosphere above a point on the earth's surface in DU", "DU", IdentityConverter));
            }

            #endregion

            #region FireBuildupIndex Properties Factory

            {
                // The fire indices registered in the next blocks share one pattern: one
                // dimensionless default, an empty symbol and identity conversion. As a result,
                // index values are stored and reported exactly as supplied.
                FireBuildupIndexDimensionless = RegisterUnit(true, new Unit<FireBuildupIndexQuantity>("Fire buildup index", "Fire buildup index", "Fire buildup index", "", IdentityConverter));
            }

            #endregion

            #region FireDroughtCode Properties Factory

            {
                FireDroughtCodeDimensionless = RegisterUnit(true, new Unit<FireDroughtCodeQuantity>("Fire drought code", "Fire drought code", "Fire drought code", "", IdentityConverter));
            }

            #endregion

            #region FireDuffMoistureCode Properties Factory

            {
                // Same single-default pattern; each fire code has its own quantity type, so
                // RegisterUnit attaches it to a separate quantity object.
                FireDuffMoistureCodeDimensionless = RegisterUnit(true, new Unit<FireDuffMoistureCodeQuantity>("Fire Duff Moisture Code", "Fire Duff Moisture Code", "Fire Duff Moisture Code", "", IdentityConverter));
            }

            #endregion

            #region FireFineFuelMoistureCode Properties Factory

            {
                FireFineFuelMoistureCodeDimensionless = RegisterUnit(true, new Unit<FireFineFuelMoistureCodeQuantity>("Fire Fine Fuel Moisture Code", "Fire Fine Fuel Moisture Code", "Fire Fine Fuel Moisture Code", "", IdentityConverter));
            }

            #endregion

            #region FireInitialSpreadIndex Properties Factory

            {
                FireInitialSpreadIndexDimensionless = RegisterUnit(true, new Unit<FireInitialSpreadIndexQuantity>("Fire Initial Spread Index", "Fire Initial Spread Index", "Fire Initial Spread Index", "", IdentityConverter));
            }

            #endregion

            #region FireRateOfSpread Properties Factory

            {
                // Metres per second is the rate-of-spread default, so it is the unit that the
                // metres-per-hour alternative converts into.
                FireRateOfSpreadMetresPerSecond = RegisterUnit(true, new Unit<FireRateOfSpreadQuantity>("Metre Per Second", "Metres Per Second", "The SI derived unit for speed.", "m/s", IdentityConverter));
                // SecondToHourConverter multiplies by 1/3600, so a spread of 1800 m/h becomes 0.5
                // m/s.
                FireRateOfSpreadMetresPerHour = RegisterUnit(false, new Unit<FireRateOfSpreadQuantity>("Metre Per Hour", "Metres Per Hour", "Aleternative unit for speed.", "m/h", SecondToHourConverter));
            }

            #endregion
            
            #region FireSeverityRating Properties Factory

            {
                FireSeverityRatingDimensionless = RegisterUnit(true, new Unit<FireSeverityRatingQuantity>("Fire Severity Rating", "Fire Severity Rating", "Fire Severity Rating", "", IdentityConverter));
            }

            #endregion

            #region FireWeatherIndex Properties Factory

            {
                FireWeatherIndexDimensionless = RegisterUnit(true, new Unit<FireWeatherIndexQuantity>("Fire Weather Index", "Fire Weather Index", "Fire Weather Index", "", IdentityConverter));
            }

            #endregion

            #region Grass Curing Properties Factory

            {
                // Grass curing has only this percentage unit, so there is no ratio form to convert
                // from as there is for humidity or probability.
                GrassCuringPercentage = RegisterUnit(true, new Unit<GrassCuringQuantity>("Percent", "Percent", "Percentage value", "%", IdentityConverter));
            }

            #endregion

            #region FireIntensity Properties Factory

            {
                // Watts per metre is the fire-intensity default that the kilo and mega
                // alternatives scale into.
                FireIntensityWattsPerMetre = RegisterUnit(true, new Unit<FireIntensityQuantity>("FireIntensity Watt per metre", "Watts per metre", "Measure on fire intensity in Watts per metre.", "W/m", IdentityConverter));
                // KiloConverter multiplies by 1000, so 3.5 kW/m becomes 3500 W/m; the same factory
                // also serves kilopascals further down.
                FireIntensityKilowattsPerMetre = RegisterUnit(false, new Unit<FireIntensityQuantity>("FireIntensity Kilowatt per metre", "Kilowatts per metre", "Measure on fire intensity in kilowatts per metre.", "kW/m", KiloConverter));
                // MegaConverter multiplies by 1,000,000, so 0.2 MW/m becomes 200000 W/m.
                FireIntensityMegawattsPerMetre = RegisterUnit(false, new Unit<FireIntensityQuantity>("FireIntensity Megawatt per metre", "Megawatts per metre", "Measure on fire intensity in megawatts per metre.", "MW/m", MegaConverter));
            }

            #endregion

            #region Humidity Properties Factory

            {
                // Humidity ratio is an alternative scaled by 100, so a relative humidity of 0.65
                // becomes 65 in the percentage default.
                HumidityRatio = RegisterUnit(false, new Unit<HumidityQuantity>("Ratio", "Ratio", "Ratio between two values of idential dimensionality", "", RatioConverter));
                // Percentage is the humidity default; identity conversion leaves its values
                // unchanged.
                HumidityPercentage = RegisterUnit(true, new Unit<HumidityQuantity>("Percent", "Percent", "Percentage value", "%", IdentityConverter));
            }

            #endregion

            #region Moisture Content Properties Factory

            {
                // Sole moisture-content unit, registered as default with identity conversion.
                MoistureContentKgPerMeterSquared = RegisterUnit(true, new Unit<MoistureContentQuantity>("Kilogram per metre squared", "Kilograms per metre squared", "Moisture content kg/m²", "kg/m²", IdentityConverter));
            }

            #endregion

            #region FlashCount Properties Factory

            {
                // Flash counts use a default-only unit with identity conversion, so a count of 12
                // stays 12.
                FlashCountFlashes = RegisterUnit(true, new Unit<FlashCountQuantity>("Flash", "Flashes", "Number of flashes", "flashes", IdentityConverter));
            }

            #endregion

            #region OpaqueSpatial Properties Factory

            {
                // Dimensionless default with identity conversion; values of this quantity are
                // carried without any scaling.
                OpaqueSpatialDimensionless = RegisterUnit(true, new Unit<OpaqueSpatialQuantity>("Opaque spatial property", "Opaque spatial property", "Opaque spatial property", "", IdentityConverter));
            }

            #endregion

            #region PenmanDailyEvaporation Properties Factory

            {
                // Millimetres is the daily-evaporation default; no alternative is registered for
                // this quantity, so no conversion path exists from any other unit.
                PenmanDailyEvaporationMillimetre = RegisterUnit(true, new Unit<PenmanDailyEvaporationQuantity>("Millimetre", "Millimetres", "Penman Daily Evaporation mm", "mm", IdentityConverter));
            }

            #endregion

            #region PotentialEvapotranspiration Properties Factory

            {
                // Default kg/m² unit with identity conversion, attached to the evapotranspiration
                // quantity rather than to moisture content, because RegisterUnit resolves by
                // generic type.
                PotentialEvapotranspirationKilogramPerMetreSquared = RegisterUnit(true, new Unit<PotentialEvapotranspirationQuantity>("Kilogram per metre squared", "Kilograms per metre squared", "Moisture content kg/m²", "kg/m²", IdentityConverter));
            }
            #endregion

            #region Probability Properties Factory

            {
                // Probability ratio is an alternative multiplied by 100, so 0.3 becomes 30 in the
                // percentage default.
                ProbabilityRatio = RegisterUnit(false, new Unit<ProbabilityQuantity>("Ratio", "Ratio", "Ratio between two values of idential dimensionality", "", RatioConverter));
                // Percentage is the probability default, with identity conversion.
                ProbabilityPercentage = RegisterUnit(true, new Unit<ProbabilityQuantity>("Percent", "Percent", "Percentage value equal to 0.01", "%", IdentityConverter));
            }

            #endregion

            #region PSARisk Properties Factory

            {
                PSARiskDimensionless = RegisterUnit(true, new Unit<PSARiskQuantity>("PSA risk", "PSA risk", "PSA risk", "", IdentityConverter));
            }

            #endregion

            #region Radiation Properties Factory

            {
                // Default W/m² unit for the radiation rate quantity, with identity conversion.
                RadiationWattsPerMetreSquared = RegisterUnit(true, new Unit<RadiationQuantity>("Radiation W/m²", "Radiation W/m²", "The rate of energy received per unit area in Watts per square metre.", "W/m²", IdentityConverter));
            }

            #endregion RadiationQuantity Properties Factory

            #region RadiationAccumulation Properties Factory

            {
                // Accumulated radiation is its own quantity type, distinct from the radiation rate
                // above. Its MJ/m² default is therefore attached to a different quantity object,
                // and no converter in this class links the two.
                RadiationAccumulationMegaJoulesPerMetreSquared = RegisterUnit(true, new Unit<RadiationAccumulationQuantity>("Radiation MJ/m²", "Radiation MJ/m²", "The accumulated energy received over some time per unit area in Watts per square metre.", "MJ/m²", IdentityConverter));
            }

            #endregion

            #region UVIndex Properties Factory

            {
                // Single dimensionless default; UV index values pass through unchanged.
                UVIndexDimensionless = RegisterUnit(true, new Unit<UVIndexQuantity>("UV Index", "UV Index", "UV Index", "", IdentityConverter));
            }

            #endregion

            #region Rainfall Properties Factory

            {
                // Millimetres is the rainfall default that the kg/m² alternative maps into.
                RainfallMillimetre = RegisterUnit(true, new Unit<RainfallQuantity>("Millimetre", "Millimetres", "Rainfall in mm over a given time.", "mm", IdentityConverter));
                // Rainfall_KgPerMetreSquaredConverter is an identity converter, because one
                // kilogram of water spread over a square metre is a 1 mm layer. So 5 kg/m² becomes
                // 5 mm without scaling.
                RainfallKgPerMetreSquared = RegisterUnit(false, new Unit<RainfallQuantity>("Kilogram per metre squared", "Kilograms per metre squred", "Rainfall in kg/m² over a given time..", "kg/m²", Rainfall_KgPerMetreSquaredConverter));
            }

            #endregion

            #region RelativeHeight Properties Factory
            {
                // Relative height has metres as its own default, separate from the distance
                // quantity, so the kilometre, mile and foot alternatives do not apply to it.
                RelativeHeightMetre = RegisterUnit(true, new Unit<RelativeHeightQuantity>("Metre", "Metres", "Length or distance in metres", "m", IdentityConverter));

            }
            #endregion

            #region Snow Water Equivalent Properties Factory

            {
                // For snow water equivalent, kg/m² is the default; this is the reverse of
                // rainfall, where millimetres is the default.
                SnowWaterEquivalentKgPerMetreSquared = RegisterUnit(true, new Unit<SnowWaterEquivalentQuantity>("Kilogram per metre squared", "Kilograms per metre squred", "Snow water equivalent in kg/m² over a given time..", "kg/m²", IdentityConverter));
            }

            #endregion

            #region Soil Moisture Index Properties Factory

            {
                // Soil moisture index also defaults to kg/m² with identity conversion; its
                // millimetre alternative is registered further down.
                SoilMoistureIndexKgPerMetreSquared = RegisterUnit(true, new Unit<SoilMoistureIndexQuantity>("Kilogram per metre squared", "Kilograms per metre squred", "Rainfall in kg/m² over a given time..", "kg/m²", IdentityConverter));
            }

            #endregion

            #region Snow Water Equivalent Properties Factory

            {
                // The millimetre alternative uses identity conversion, relying on the same
                // water-depth equivalence as rainfall: 15 mm is recorded as 15 in the kg/m²
                // default.
                SnowWaterEquivalentMillimetre = RegisterUnit(false, new Unit<SnowWaterEquivalentQuantity>("Millimetre", "Millimetres", "Snow water equivalent in mm over a given time..", "mm", IdentityConverter));
            }

            #endregion
            #region SoilMoistureIndexMillimetre Properties Factory
            {
                // Same identity mapping for the soil moisture index, so 20 mm is recorded as 20
                // kg/m².
                SoilMoistureIndexMillimetre = RegisterUnit(false, new Unit<SoilMoistureIndexQuantity>("Millimetre", "Millimetres", "Rainfall in mm over a given time..", "mm", IdentityConverter));
            }
            #endregion

            #region SnowWaterEquivalentCentimetre Properties Factory
            {
                // MillimetreToCentimeterConverter multiplies by 10, turning centimetres into the
                // millimetre-equal default: 2.5 cm becomes 25.
                SnowWaterEquivalentCentimetre = RegisterUnit(false, new Unit<SnowWaterEquivalentQuantity>("Centimetre", "Centimetres", "Snow water equivalent in cm over a given time..", "cm", MillimetreToCentimeterConverter));
            }
            #endregion

            #region RainfallRateQuantity Properties Factory

            {
                // Sole rainfall-rate unit, registered as default with identity conversion, so
                // values in mm/hour keep their numbers.
                RainfallRateMillimetrePerHour = RegisterUnit(true, new Unit<RainfallRateQuantity>("Rainfall Rate", "Rainfall Rate", "Rainfall Rate in millimeter per hour", "mm/hour", IdentityConverter));
            }

            #endregion

            #region Speed Properties Factory

            {
                // Speed, wind speed and water speed are distinct quantity types, each given its
                // own km/h and knot alternatives, and none of them gets a default here. The chain
                // multiplies by 1000 and by 1/3600, so 36 km/h becomes 10 m/s; both steps are
                // multiplications, so their order does not change the result.
                SpeedKilometresPerHour = RegisterUnit(false, new Unit<SpeedQuantity>("Kilometre Per Hour", "Kilometres Per Hour", "A unit for speed.", "km/h", KilometresPerHourConverter));
                // KnotsConverter multiplies by 1852 and by 1/3600, so 10 kts becomes about 5.144
                // m/s.
                SpeedKnots = RegisterUnit(false, new Unit<SpeedQuantity>("Knot", "Knots", "A nautical unit of speed. One knot, or nautical mile per hour is approximately 1.85 kilometers (or 1.15 statute miles) per hour.", "kts", KnotsConverter));
            }

            #endregion

            #region WindSpeed Properties Factory

            {
                // Same converter factories as for general speed. A separate registration is needed
                // because RegisterUnit attaches each unit only to the quantity of its own generic
                // type.
                WindSpeedKilometresPerHour = RegisterUnit(false, new Unit<WindSpeedQuantity>("Kilometre Per Hour", "Kilometres Per Hour", "A unit for speed.", "km/h", KilometresPerHourConverter));
                // Wind speed of 20 kts becomes about 10.29 m/s through the same knot chain.
                WindSpeedKnots = RegisterUnit(false, new Unit<WindSpeedQuantity>("Knot", "Knots", "A nautical unit of speed. One knot, or nautical mile per hour is approximately 1.85 kilometers (or 1.15 statute miles) per hour.", "kts", KnotsConverter));
            }

            #endregion

            #region WaterSpeed Properties Factory

            {
                // Water speed repeats the pair for its own quantity; 18 km/h becomes 5 m/s.
                WaterSpeedKilometresPerHour = RegisterUnit(false, new Unit<WaterSpeedQuantity>("Kilometre Per Hour", "Kilometres Per Hour", "A unit for speed.", "km/h", KilometresPerHourConverter));
                // Water speed of 2 kts becomes about 1.029 m/s.
                WaterSpeedKnots = RegisterUnit(false, new Unit<WaterSpeedQuantity>("Knot", "Knots", "A nautical unit of speed. One knot, or nautical mile per hour is approximately 1.85 kilometers (or 1.15 statute miles) per hour.", "kts", KnotsConverter));
            }

            #endregion

            #region StormPresence Properties Factory

            {
                // Single dimensionless default with identity conversion; storm presence values are
                // carried as given.
                StormPresenceDimensionless = RegisterUnit(true, new Unit<StormPresenceQuantity>("Storm presence", "Storm presence", "Storm presence", "", IdentityConverter));
            }

            #endregion

            #region Temperature Properties Factory

            {
                // Fahrenheit is registered only as an alternative. FahrenheitConverter combines
                // three steps: multiply by 1/9, multiply by 5, and add −32. The standard formula
                // (F − 32) × 5 / 9 needs the offset applied before both multiplications, so the
                // nesting of the Concatenate calls decides the result. With that order, 212 °F
                // gives 100 and 32 °F gives 0.
                TemperatureFahrenheit = RegisterUnit(false, new Unit<TemperatureQuantity>("Degree Fahrenheit", "Degrees Fahrenheit", "A unit of temperature that registers the freezing point of water at 32 degrees its boiling point at 212 degrees at one atmosphere of pressure.", "°F", FahrenheitConverter));
            }

            #endregion

            #region Time Properties Factory

            {
                // HourConverter multiplies by 3600, so 1.5 Hrs becomes 5400 in the time quantity's
                // default unit.
                TimeHour = RegisterUnit(false, new Unit<TimeQuantity>("Hour", "Hours", "Duration in Hours", "Hrs", HourConverter));
            }

            #endregion

            #region FireDangerClass Properties Factory

            {
                // This property must be assigned before EnumeratedUnitDefs reads it further down;
                // until this line runs it is null.
                FireDangerClassDimensionless = RegisterUnit(true, new Unit<FireDangerClassQuantity>("Fire Danger Class", "Fire Danger Class", "Fire Danger Class", "", IdentityConverter));
            }

            #endregion

            #region DocForecastIndices Properties Factory

            {
                // Single dimensionless default with identity conversion for the forecast indices
                // quantity.
                DocForecastIndicesDimensionless = RegisterUnit(true, new Unit<DocForecastIndicesQuantity>("Doc Forecast Indice", "Doc Forecast Indices", "Doc Forecast Indices", "", IdentityConverter));
            }

            #endregion

            #region Date/Time Properties Factory

            {
                // UTC is the date/time default, with identity conversion.
                UTCDateTime = RegisterUnit(true, new Unit<DateTimeQuantity>("Date/Time (UTC)", "Date/Time (UTC)", "Date and/or Time (Gregorian calendar) in UTC.", "UTC", IdentityConverter));
                // Local date/time uses identity conversion, so no time-zone offset is applied when
                // mapping to the UTC default; values pass through as given.
                LocalDateTime = RegisterUnit(false, new Unit<DateTimeQuantity>("Date/Time (Local)", "Date/Time (Local)", "Date or Time (Gregorian calendar) in Local time.", "Local", IdentityConverter));
            }

            #endregion

            // Builds an enumerated definition from the fire-danger-class unit and adds it to
            // EnumeratedUnitDefs. It has to stay below the fire-danger-class block, because before
            // that block the property is null.
            EnumeratedUnitDefs.AddDefinition(new FDCEnumDefinition(FireDangerClassDimensionless));

            #region ForestOpsFireRisk Properties Factory

            {
                // The range 1 to 6 appears only in the description; nothing in this registration
                // checks values against it.
                ForestOpsFireRiskDimensionless = RegisterUnit(true, new Unit<ForestOpFireRiskQuantity>("Forest Operations Fire Risk", "Forest Operations Fire Risk", "Value from 1 to 6", "", IdentityConverter));
            }

            #endregion

            #region PowerLineFireRisk Properties Factory

            {
                // As with forest operations risk, the range 1 to 3 is description text only, and
                // conversion is identity.
                PowerLineFireRiskDimensionless = RegisterUnit(true, new Unit<PowerLineFireRiskQuantity>("Power Line Fire Risk", "Power Line Fire Risk", "Value from 1 to 3", "", IdentityConverter));
            }

            #endregion

            #region HotWorkFireRisk Properties Factory

            {
                // The stated range 1 to 4 is text only; note that the plural name here differs
                // from the singular.
                HotWorkFireRiskDimensionless = RegisterUnit(true, new Unit<HotWorkFireRiskQuantity>("Hot Work Fire Risk", "Hot Work", "Value from 1 to 4", "", IdentityConverter));
            }

            #endregion

            #region Pressure Properties Factory

            {
                // Both pressure units are alternatives. KiloConverter multiplies by 1000, so
                // 101.325 kPa becomes 101325.
                PressureKiloPascal = RegisterUnit(false, new Unit<PressureQuantity>("Kilo Pascal", "Kilo Pascals", "Pressure unit of 1000 Pascals", "kPa", KiloConverter));
                // HectoConverter multiplies by 100, so 1013.25 hPa also becomes 101325, matching
                // the kilopascal example.
                PressureHectoPascal = RegisterUnit(false, new Unit<PressureQuantity>("Hecto Pascal", "Hecto Pascals", "Pressure unit of 100 Pascals", "hPa", HectoConverter));
            }

            #endregion

            #region TQIndex Properties Factory

            {
                // The TQ index uses Celsius only as its default label with identity conversion; it
                // is a separate quantity from temperature, so the Fahrenheit converter never
                // applies to it.
                TQIndexDegreeCelsius = RegisterUnit(true, new Unit<TQIndexQuantity>("Degree Celsius", "Degrees Celsius", "TQ Index in degrees Celsius", "°C", IdentityConverter));
            }

            #endregion

            #region SoilMoisturePercentage Properties Factory

            {
                // Soil moisture percentage is a separate quantity type from the kg/m² soil
                // moisture index, so no converter links the two.
                SoilMoisturePercentage = RegisterUnit(true, new Unit<SoilMoisturePercentageQuantity>("Percent", "Percent", "Soil moisture percentage", "%", IdentityConverter));
            }

            #endregion            
        }

        /// <summary>
        /// Registers a unit.
        /// </summary>
        /// <typeparam name="TQ">The quantity type.</typeparam>
        /// <param name="isDefault">Whether to set as default unit.</param>
        /// <param name="unit">The unit to register.</param>
        /// <returns>The registered unit.</returns>
        private static Unit<TQ> RegisterUnit<TQ>(bool isDefault, Unit<TQ> unit)
            where TQ : Quantity.Quantity
        {
            // Resolves the shared quantity object for TQ from the Quantities registry. Every unit
            // of the same generic type lands on the same object, which is what keeps speed, wind
            // speed and water speed apart.
            var quantity = Quantities.GetQuantityByType(typeof(TQ));
            // The flag selects exactly one registration path, so a unit is never both the default
            // and an alternative of its quantity.
            if(isDefault)
                quantity.SetDefaultUnit(unit);
            else
                quantity.AddAlternativeUnit(unit);
            
            // Returns the instance it received, so the static constructor can register and assign
            // a property in a single expression.
            return unit;
        }
        #endregion

        #region Converter Factories

        /// <summary>
        /// Each converter factory builds a new converter on every call; units receive these methods
        /// as delegates, not prebuilt instances.
        /// </summary>
        protected static UnitConverter IdentityConverter() => new IdentityConverter();
        /// <summary>
        /// Multiplies by 100, mapping a ratio onto a percentage: 0.25 becomes 25.
        /// </summary>
        protected static UnitConverter RatioConverter() => new MultiplyConverter(100);
        /// <summary>
        /// Multiplies by 60, so 2 becomes 120.
        /// </summary>
        protected static UnitConverter MinuteConverter() => new MultiplyConverter(60);
        /// <summary>
        /// Multiplies by 3600, the seconds in one hour; used by the hour unit.
        /// </summary>
        protected static UnitConverter HourConverter() => new MultiplyConverter(3600);
        /// <summary>
        /// Multiplies by 86400 (24 × 3600), so 2 becomes 172800; the product is integer arithmetic
        /// but well within range.
        /// </summary>
        protected static UnitConverter DayConverter() => new MultiplyConverter(24 * 3600);
        /// <summary>
        /// Multiplies by 1/1000, so 2500 becomes 2.5.
        /// </summary>
        protected static UnitConverter MillisecondConverter() => new MultiplyConverter(1.0 / 1000.0);
        /// <summary>
        /// Multiplies by 1000, so 1.2 becomes 1200.
        /// </summary>
        protected static UnitConverter KilometreConverter() => new MultiplyConverter(1000.0);
        /// <summary>
        /// Multiplies by 1609.344, so 2 becomes 3218.688.
        /// </summary>
        protected static UnitConverter MileConverter() => new MultiplyConverter(1609.344);
        /// <summary>
        /// Multiplies by 10, so 2.5 becomes 25; used by the snow water equivalent centimetre unit.
        /// </summary>
        protected static UnitConverter MillimetreToCentimeterConverter() => new MultiplyConverter(10);
        /// <summary>
        /// Multiplies by 0.1, so 25 becomes 2.5, the inverse of the previous factory.
        /// </summary>
        protected static UnitConverter CentimetreToMillimetreConverter() => new MultiplyConverter(0.1);
        /// <summary>
        /// Multiplies by 1852, so 3 becomes 5556.
        /// </summary>
        protected static UnitConverter NauticalMileConverter() => new MultiplyConverter(1852);
        /// <summary>
        /// Multiplies by 0.0254, so 100 becomes 2.54.
        /// </summary>
        protected static UnitConverter InchConverter() => new MultiplyConverter(0.0254);
        /// <summary>
        /// Multiplies by 0.3048, so 5 becomes 1.524.
        /// </summary>
        protected static UnitConverter FootConverter() => new MultiplyConverter(0.3048);
        /// <summary>
        /// Multiplies by 0.9144, so 10 becomes 9.144.
        /// </summary>
        protected static UnitConverter YardConverter() => new MultiplyConverter(0.9144);
        /// <summary>
        /// Returns an identity converter, so rainfall kg/m² values keep their numbers when mapped
        /// to millimetres.
        /// </summary>
        internal static UnitConverter Rainfall_KgPerMetreSquaredConverter() => new IdentityConverter();
        /// <summary>
        /// Built from multiply by 1/9, multiply by 5 and add −32; how Concatenate orders these
        /// steps determines whether the offset is applied before the scaling.
        /// </summary>
        internal static UnitConverter FahrenheitConverter() =>new MultiplyConverter(1.0 / 9.0).Concatenate(new MultiplyConverter(5).Concatenate(new AddConverter(-32)));
        /// <summary>
        /// Multiplies by 1000 and then by 1/3600, a net factor of about 0.27778, so 72 becomes 20.
        /// </summary>
        internal static UnitConverter KilometresPerHourConverter() => new MultiplyConverter(1000.0).Concatenate(new MultiplyConverter(1.0/(60.0*60.0)));
        /// <summary>
        /// Multiplies by 1/3600, so 7200 becomes 2.
        /// </summary>
        internal static UnitConverter MetresPerHourConverter() => new MultiplyConverter(1.0 / (60.0 * 60.0));
        /// <summary>
        /// Multiplies by 100, so 1013.25 becomes 101325.
        /// </summary>
        internal static UnitConverter HectoConverter() => new MultiplyConverter(100);
        /// <summary>
        /// Multiplies by 1000, so 3.5 becomes 3500.
        /// </summary>
        internal static UnitConverter KiloConverter() => new MultiplyConverter(1000);
        /// <summary>
        /// Multiplies by 1,000,000, so 0.2 becomes 200000.
        /// </summary>
        internal static UnitConverter MegaConverter() => new MultiplyConverter(1000000);
        /// <summary>
        /// Multiplies by 0.44704, the metres per second in one mile per hour, so 10 becomes 4.4704.
        /// </summary>
        internal static UnitConverter MilesPerHourConverter() => new MultiplyConverter(0.44704);
        /// <summary>
        /// Multiplies by 1/3600, so 1800 becomes 0.5; this is the same factor as
        /// MetresPerHourConverter.
        /// </summary>
        internal static UnitConverter SecondToHourConverter() => new MultiplyConverter(1.0 / (60.0 * 60.0));
        /// <summary>
        /// Multiplies by 1852 and then by 1/3600, a net factor of about 0.51444, so 10 becomes
        /// about 5.144.
        /// </summary>
        internal static UnitConverter KnotsConverter() => new MultiplyConverter(1852).Concatenate(new MultiplyConverter(1.0/(60.0*60.0)));
        #endregion
    }
}
