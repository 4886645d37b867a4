/*
 * Defines byte-backed enums for speed, temperature and volume units. Each member carries an SIUnit
 * attribute with a symbol string and a Localization key of the form "#unit." followed by the
 * member name, so code can read a display symbol and a localized name from the enum member through
 * reflection.
 */
using dalnetix.Core.Attribute;

namespace dalnetix.Core
{
    public enum SpeedUnit : byte
    {
        [SIUnit("m/s")]
        [Localization("#unit.MeterPerSecond")]
        MeterPerSecond,

        [SIUnit("Bft")]
        [Localization("#unit.Beaufort")]
        Beaufort,

        [SIUnit("km/h")]
        [Localization("#unit.KilometerPerHour")]
        KilometerPerHour,

        [SIUnit("kn")]
        [Localization("#unit.Knots")]
        Knots,

        [SIUnit("mph")]
        [Localization("#unit.MilesPerHour")]
        MilesPerHour
    }

    public enum TemperatureUnit : byte
    {
        [SIUnit("°C")]
        [Localization("#unit.Celsius")]
        Celsius,

        [SIUnit("°F")]
        [Localization("#unit.Fahrenheit")]
        Fahrenheit,
    }

    public enum VolumeUnit : byte
    {
        /// <summary>
        /// Volume members pass a second string to SIUnit, and all four gallon variants share the
        /// second string "gal" while their first strings differ.
        /// </summary>
        [SIUnit("l", "l")]
        [Localization("#unit.Liter")]
        Liter,

        [SIUnit("Imp.gal", "gal")]
        [Localization("#unit.GallonImperial")]
        GallonImperial,

        [SIUnit("US.liq.gal", "gal")]
        [Localization("#unit.GallonUSLiquid")]
        GallonUSLiquid,

        [SIUnit("US.dry.gal", "gal")]
        [Localization("#unit.GallonUSDry")]
        GallonUSDry,

        [SIUnit("metric gallon", "gal")]
        [Localization("#unit.GallonMetric")]
        GallonMetric
    }
}
