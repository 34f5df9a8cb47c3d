/*
 * Holds a single shared instance of each quantity class in static properties. Each property
 * initializer passes a new instance through RegisterQuantity, which records it in a map keyed by
 * runtime type and returns it for the property to keep. FindByName searches that map by Name, and
 * GetQuantityByType looks an instance up by exact type. Registration happens during static
 * initialization, so the map is full before any member of the class can be used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonElements.UnitOfMeasure.Quantity
{
    public class Quantities
    {
        /// <summary>
        /// This field has no initializer, so it is null when the property initializers start.
        /// RegisterQuantity creates it on first use, which works whatever order the fields are
        /// declared in.
        /// </summary>
        private static Dictionary<Type, Quantity> _typeMap;

        /// <summary>
        /// Returns the first registered quantity whose Name equals name by case-sensitive ordinal
        /// comparison. Dictionary value order is not guaranteed, but names are expected to be
        /// distinct. For example, "Pressure" returns the Pressure instance, while "pressure" and
        /// null both return null.
        /// </summary>
        public static Quantity FindByName(string name)
        {
            try
            {
                return _typeMap.Values.FirstOrDefault(p => p.Name.Equals(name));
            }
            catch (Exception)
            {
                // Any exception from the search, such as one raised by a quantity with a null
                // Name, becomes a null result instead of propagating.
                return null;
            }
        }

        //Properties
        public static BacterialMultiplicationIndexQuantity BacterialMultiplicationIndex { get; set; } = RegisterQuantity(new BacterialMultiplicationIndexQuantity());
        /// <summary>
        /// Static initializers run in textual order, so registration follows this list. Assigning a
        /// different instance to one of these properties later does not update _typeMap, so
        /// FindByName and GetQuantityByType keep returning the instance registered here.
        /// </summary>
        public static CloudCoverQuantity CloudCover { get; set; } = RegisterQuantity(new CloudCoverQuantity());
        public static HeadingQuantity Heading { get; set; } = RegisterQuantity(new HeadingQuantity());
        public static DistanceQuantity Distance { get; set; } = RegisterQuantity(new DistanceQuantity());
        public static DobsonUnitQuantity DobsonUnit { get; set; } = RegisterQuantity(new DobsonUnitQuantity());
        public static FireBuildupIndexQuantity FireBuildupIndex { get; set; } = RegisterQuantity(new FireBuildupIndexQuantity());
        public static FireDroughtCodeQuantity FireDroughtCode { get; set; } = RegisterQuantity(new FireDroughtCodeQuantity());
        public static FireDuffMoistureCodeQuantity FireDuffMoistureCode { get; set; } = RegisterQuantity(new FireDuffMoistureCodeQuantity());
        public static FireFineFuelMoistureCodeQuantity FireFineFuelMoistureCode { get; set; } = RegisterQuantity(new FireFineFuelMoistureCodeQuantity());
        public static FireInitialSpreadIndexQuantity FireInitialSpreadIndex { get; set; } = RegisterQuantity(new FireInitialSpreadIndexQuantity());
        public static FireRateOfSpreadQuantity FireRateOfSpread { get; set; } = RegisterQuantity(new FireRateOfSpreadQuantity());
        public static FireSeverityRatingQuantity FireSeverityRating { get; set; } = RegisterQuantity(new FireSeverityRatingQuantity());
        public static FireWeatherIndexQuantity FireWeatherIndex { get; set; } = RegisterQuantity(new FireWeatherIndexQuantity());
        public static VolumetricFlowQuantity VolumetricFlow { get; set; } = RegisterQuantity(new VolumetricFlowQuantity());
        public static GrassCuringQuantity GrassCuring { get; set; } = RegisterQuantity(new GrassCuringQuantity());
        public static FireIntensityQuantity FireIntensity { get; set; } = RegisterQuantity(new FireIntensityQuantity());
        public static HumidityQuantity Humidity { get; set; } = RegisterQuantity(new HumidityQuantity());
        public static MoistureContentQuantity MoistureContent { get; set; } = RegisterQuantity(new MoistureContentQuantity());
        public static FlashCountQuantity FlashCount { get; set; } = RegisterQuantity(new FlashCountQuantity());
        public static OpaqueSpatialQuantity OpaqueSpatial { get; set; } = RegisterQuantity(new OpaqueSpatialQuantity());
        public static PenmanDailyEvaporationQuantity PenmanDailyEvaporation { get; set; } = RegisterQuantity(new PenmanDailyEvaporationQuantity());
        public static PotentialEvapotranspirationQuantity PotentialEvapotranspiration { get; set; } = RegisterQuantity(new PotentialEvapotranspirationQuantity());
        public static PressureQuantity Pressure { get; set; } = RegisterQuantity(new PressureQuantity());
        public static ProbabilityQuantity Probability { get; set; } = RegisterQuantity(new ProbabilityQuantity());
        public static PSARiskQuantity PSARisk { get; set; } = RegisterQuantity(new PSARiskQuantity());
        public static RadiationQuantity Radiation { get; set; } = RegisterQuantity(new RadiationQuantity());
        public static RadiationAccumulationQuantity RadiationAccumulation { get; set; } = RegisterQuantity(new RadiationAccumulationQuantity());
        public static UVIndexQuantity UVIndex { get; set; } = RegisterQuantity(new UVIndexQuantity());
        public static RainfallQuantity Rainfall { get; set; } = RegisterQuantity(new RainfallQuantity());
        public static RelativeHeightQuantity RelativeHeight { get; set; } = RegisterQuantity(new RelativeHeightQuantity());
        public static SnowWaterEquivalentQuantity SnowWaterEquivalent { get; set; } = RegisterQuantity(new SnowWaterEquivalentQuantity());
        public static SoilMoistureIndexQuantity SoilMoistureIndex { get; set; } = RegisterQuantity(new SoilMoistureIndexQuantity());
        public static SpeedQuantity Speed { get; set; } = RegisterQuantity(new SpeedQuantity());
        public static WindSpeedQuantity WindSpeed { get; set; } = RegisterQuantity(new WindSpeedQuantity());
        public static WaterSpeedQuantity WaterSpeed { get; set; } = RegisterQuantity(new WaterSpeedQuantity());
        public static StormPresenceQuantity StormPresence { get; set; } = RegisterQuantity(new StormPresenceQuantity());
        public static TemperatureQuantity Temperature { get; set; } = RegisterQuantity(new TemperatureQuantity());
        public static TemperatureRangeQuantity TemperatureRange { get; set; } = RegisterQuantity(new TemperatureRangeQuantity());
        public static TimeQuantity Time { get; set; } = RegisterQuantity(new TimeQuantity());
        public static VapourPressureQuantity VapourPressure { get; set; } = RegisterQuantity(new VapourPressureQuantity());
        public static FireDangerClassQuantity FireDangerClassPressure { get; set; } = RegisterQuantity(new FireDangerClassQuantity());
        public static DocForecastIndicesQuantity DocForecastIndices { get; set; } = RegisterQuantity(new DocForecastIndicesQuantity());
        public static DateTimeQuantity DateTime { get; set; } = RegisterQuantity(new DateTimeQuantity());
        public static RainfallRateQuantity RainfallRateQuantity { get; set; } = RegisterQuantity(new RainfallRateQuantity());
        public static ForestOpFireRiskQuantity ForestOpFireRisk { get; set; } = RegisterQuantity(new ForestOpFireRiskQuantity());
        public static PowerLineFireRiskQuantity PowerLineFireRisk { get; set; } = RegisterQuantity(new PowerLineFireRiskQuantity());
        public static HotWorkFireRiskQuantity HotWorkFireRisk { get; set; } = RegisterQuantity(new HotWorkFireRiskQuantity());
        public static TQIndexQuantity TQIndexQuantity { get; set; } = RegisterQuantity(new TQIndexQuantity());
        public static SoilMoisturePercentageQuantity SoilMoisturePercentage { get; set; } = RegisterQuantity(new SoilMoisturePercentageQuantity());

        // Register program quantity
        private static Q RegisterQuantity<Q>(Q quantity) where Q : Quantity
        {
            // Lazy creation of the map; this relies on each RegisterQuantity call happening during
            // the single-threaded static initialization of this class.
            if (_typeMap == null)
                _typeMap = new Dictionary<Type, Quantity>();

            // The key is the runtime type, so registering an instance of a derived class files it
            // under the derived type, not under Q.
            var type = quantity.GetType();
            // Registering two instances of the same type throws during static initialization. The
            // first access to Quantities then fails with a TypeInitializationException.
            if (_typeMap.ContainsKey(type))
                throw new Exception("Quantities already contains instance of type " + type + ".");
            _typeMap.Add(type, quantity);
            // Returning the argument lets each property initializer register and store the
            // instance in one expression.
            return quantity;
        }

        // Get quantity by type
        internal static Quantity GetQuantityByType(Type type)
        {
            // The match is on the exact type. For example, typeof(PressureQuantity) returns
            // Quantities.Pressure, while typeof(Quantity) or an unregistered type throws
            // ArgumentException.
            if (_typeMap.ContainsKey(type))
                return _typeMap[type];
            else
                throw new ArgumentException("Invalid Quantity type.");
        }
    }
}
