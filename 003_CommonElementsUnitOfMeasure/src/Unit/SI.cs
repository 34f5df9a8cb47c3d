/*
 * Creates each SI unit once, on first use of the SI class, and hands it to the quantity object
 * that Quantities.GetQuantityByType finds for its type parameter. Every unit except Kelvin becomes
 * its quantity's default, the unit the others convert to, and Kelvin is added as an alternative to
 * the Celsius default. RegisterUnit returns the unit it registered, so each property is assigned
 * and registered in one statement. The converters are passed as factory methods, so every
 * ToDefaultConverter read builds a new converter.
 */
using CommonElements.UnitOfMeasure.Conversion;
using CommonElements.UnitOfMeasure.Quantity;

namespace CommonElements.UnitOfMeasure.Unit
{
    /// <summary>
    /// Represents SI unit of measures; most are the default units that the NonSI units convert to.
    /// </summary>
    public class SI
    {
        /// <summary>
        /// Getter-only static properties, assigned only in the static constructor below.
        /// </summary>
        public static Unit<DistanceQuantity> DistanceMetre { get; }
        public static Unit<VolumetricFlowQuantity> FlowCubicMetresPerSecond { get; }
        public static Unit<PressureQuantity> PressurePascal { get; }
        public static Unit<SpeedQuantity> SpeedMetresPerSecond { get; }
        /// <summary>
        /// Speed, wind speed and water speed each get their own metre-per-second unit, with equal
        /// names and symbol. Unit.IsCompatible compares quantities, so converting between these
        /// units throws ArgumentException. The same holds for the two Pascal units and the two
        /// Celsius units.
        /// </summary>
        public static Unit<WindSpeedQuantity> WindSpeedMetresPerSecond { get; }
        public static Unit<WaterSpeedQuantity> WaterSpeedMetresPerSecond { get; }
        public static Unit<TemperatureQuantity> TemperatureCelsius { get; }
        public static Unit<TemperatureQuantity> TemperatureKelvin { get; }
        public static Unit<TemperatureRangeQuantity> TemperatureRangeCelsius { get; }
        public static Unit<TimeQuantity> TimeSecond { get; }
        public static Unit<VapourPressureQuantity> VapourPressurePascal { get; }

        static SI()
        {
            DistanceMetre = RegisterUnit(true, new Unit<DistanceQuantity>("Metre", "Metres", "Length or distance in metres", "m", IdentityConverter));
            FlowCubicMetresPerSecond = RegisterUnit(true, new Unit<VolumetricFlowQuantity>("Cubic Metre Per Second", "Cubic Metres Per Second", "Volume of flow in cubic metres per second", "m³/s", IdentityConverter));
            PressurePascal = RegisterUnit(true, new Unit<PressureQuantity>("Pascal", "Pascals", "The SI unit of pressure.", "Pa", IdentityConverter));
            SpeedMetresPerSecond = RegisterUnit(true, new Unit<SpeedQuantity>("Metre Per Second", "Metres Per Second", "The SI derived unit for speed.", "m/s", IdentityConverter));
            WindSpeedMetresPerSecond = RegisterUnit(true, new Unit<WindSpeedQuantity>("Metre Per Second", "Metres Per Second", "The SI derived unit for speed.", "m/s", IdentityConverter));
            WaterSpeedMetresPerSecond = RegisterUnit(true, new Unit<WaterSpeedQuantity>("Metre Per Second", "Metres Per Second", "The SI derived unit for speed.", "m/s", IdentityConverter));
            TemperatureCelsius = RegisterUnit(true, new Unit<TemperatureQuantity>("Degree Celsius", "Degrees Celsius", "A unit of temperature that registers the freezing point of water at 0 degrees.", "°C", IdentityConverter));
            // Passing false keeps Celsius as the temperature default, so Kelvin converts to
            // Celsius through the AddConverter that KelvinConverter builds with -273.15.
            TemperatureKelvin = RegisterUnit(false, new Unit<TemperatureQuantity>("Kelvin", "Kelvin", "The SI unit of temperature, starting at absolute zero.", "K", KelvinConverter));
            TemperatureRangeCelsius = RegisterUnit(true, new Unit<TemperatureRangeQuantity>("Degree Celsius", "Degrees Celsius", "A difference in temperature in degrees Celsius.", "°C", IdentityConverter));
            TimeSecond = RegisterUnit(true, new Unit<TimeQuantity>("Second", "Seconds", "Duration in seconds", "s", IdentityConverter));
            VapourPressurePascal = RegisterUnit(true, new Unit<VapourPressureQuantity>("Pascal", "Pascals", "The SI unit of pressure.", "Pa", IdentityConverter));
        }

        // Registers a unit with its quantity, as NonSI does.
        private static Unit<TQ> RegisterUnit<TQ>(bool isDefault, Unit<TQ> unit)
            where TQ : Quantity.Quantity
        {
            // The quantity classes refuse a unit whose type parameter is not their own type,
            // throwing ArgumentException.
            var quantity = Quantities.GetQuantityByType(typeof(TQ));
            // A default replaces the quantity's current default unit, while an alternative is
            // appended; in DistanceQuantity neither call checks for an existing default or a
            // duplicate.
            if (isDefault)
                quantity.SetDefaultUnit(unit);
            else
                quantity.AddAlternativeUnit(unit);

            return unit;
        }

        /// <summary>
        /// Default units convert to themselves, so they take an identity converter.
        /// </summary>
        private static UnitConverter IdentityConverter() => new IdentityConverter();
        private static UnitConverter KelvinConverter() => new AddConverter(-273.15);
    }
}
