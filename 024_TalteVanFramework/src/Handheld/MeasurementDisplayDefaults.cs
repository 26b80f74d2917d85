/*
 * Builds the default display unit and decimal places for each measurement kind under a metric or
 * English unit system. It also gives localized names for unit systems and wading rod types.
 * GetDrawingDisplayValue turns a station's total depth, ice or slush depth and fractional depth
 * into the value to show for a given rod type. It converts and rounds that value through the
 * display unit and decimals of Measurements.Depth.
 */
using System;
using System.Collections.Generic;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Handheld
{
    public static class MeasurementDisplayDefaults
    {
        /// <summary>
        /// Returns a fresh list on each call, so a caller may edit it without touching other
        /// callers' settings.
        /// </summary>
        public static IList<MeasurementDisplaySettings> GetDefaultUnits(UnitType unitType)
        {
            // Any unit type other than Metric, English included, gets the English units. Percent,
            // decimal fraction, salinity, SNR, angle and counts use the same unit either way.
            bool isMetric = unitType == UnitType.Metric;
            return new List<MeasurementDisplaySettings>
            {
                new MeasurementDisplaySettings(Measurements.Area, isMetric ? AreaMeasurementType.SquareMeterUnit : AreaMeasurementType.SquareFootUnit, isMetric ? 5 : 4),
                new MeasurementDisplaySettings(Measurements.Flow, isMetric ? FlowMeasurementType.CubicMetersPerSecondUnit : FlowMeasurementType.CubicFeetPerSecondUnit, 4),
                new MeasurementDisplaySettings(Measurements.Depth, isMetric ? LengthMeasurementType.MeterUnit : LengthMeasurementType.FootUnit, 3),
                new MeasurementDisplaySettings(Measurements.Elevation, isMetric ? LengthMeasurementType.MeterUnit : LengthMeasurementType.FootUnit, 2),
                new MeasurementDisplaySettings(Measurements.Distance, isMetric ? LengthMeasurementType.MeterUnit : LengthMeasurementType.FootUnit, 3),
                new MeasurementDisplaySettings(Measurements.ProfileRange, isMetric ? LengthMeasurementType.CentimeterUnit : LengthMeasurementType.InchUnit, 2),
                new MeasurementDisplaySettings(Measurements.FractionPercent, FractionMeasurementType.PercentUnit, 2),
                new MeasurementDisplaySettings(Measurements.FractionDecimal, FractionMeasurementType.DecimalFractionUnit, 4),
                new MeasurementDisplaySettings(Measurements.Temperature, isMetric ? TemperatureMeasurementType.CelsiusUnit : TemperatureMeasurementType.FahrenheitUnit, 3),
                new MeasurementDisplaySettings(Measurements.SoundSpeed, isMetric ? SpeedMeasurementType.MetersPerSecondUnit : SpeedMeasurementType.FeetPerSecondUnit, 3),
                new MeasurementDisplaySettings(Measurements.WaterSpeed, isMetric ? SpeedMeasurementType.MetersPerSecondUnit : SpeedMeasurementType.FeetPerSecondUnit, 4),
                new MeasurementDisplaySettings(Measurements.Salinity, SalinityMeasurementType.PracticalSalinityScaleUnit, 3),
                new MeasurementDisplaySettings(Measurements.Snr, SnrMeasurementType.DecibelUnit, 0),
                new MeasurementDisplaySettings(Measurements.Angle, AngleMeasurementType.DegreeUnit, 1),
                new MeasurementDisplaySettings(Measurements.Counts, CountsMeasurementType.CountsUnit, 0),
            };
        }
    }

    public static class UnitTypeExtensions
    {
        /// <summary>
        /// Metric and English get their own language strings. Any other value falls back to
        /// DefaultTranslate.
        /// </summary>
        public static string Translate(this UnitType enumValue)
        {
            switch (enumValue)
            {
                case UnitType.Metric: return Lang.SS_Enums_UnitType_Metric;
                case UnitType.English: return Lang.SS_Enums_UnitType_English;
                default: return enumValue.DefaultTranslate();
            }
        }
    }

    public static class WadingRodTypeExtensions
    {
        /// <summary>
        /// Only four rod types have their own language strings. The rest, such as Handheld or
        /// Telescoping, fall back to DefaultTranslate.
        /// </summary>
        public static string Translate(this WadingRod enumValue)
        {
            switch (enumValue)
            {
                case WadingRod.Unknown: return Lang.SS_Enums_WadingRod_Unknown;
                case WadingRod.TopSetting: return Lang.SS_Enums_WadingRod_TopSetting;
                case WadingRod.Universal: return Lang.SS_Enums_WadingRod_Universal;
                case WadingRod.Ice: return Lang.SS_Enums_WadingRod_Ice;
                default: return enumValue.DefaultTranslate();
            }
        }

        public static double GetDrawingDisplayValue(this WadingRod wadingRod, UnitType unitType, double stationTotalDepth, double stationWaterSurfaceToBottomOfIceOrSlush, double fractionalDepth)
        {
            // Position below the water surface: the ice or slush bottom plus the given fraction of
            // the open water beneath it. For example, total 2, ice 0.5 and fraction 0.6 give 0.5 +
            // 0.6 × 1.5 = 1.4. A total depth of exactly 0 gives 0.
            double depth = stationTotalDepth == 0 ? 0 : stationWaterSurfaceToBottomOfIceOrSlush + (fractionalDepth * (stationTotalDepth - stationWaterSurfaceToBottomOfIceOrSlush));
            switch (wadingRod)
            {
                case WadingRod.TopSetting:
                    // Works on the open water column, not on depth. With column 1.5 and fraction
                    // 0.6, (1 − 0.6) × 1.5 / 0.4 = 1.5, rounded to the depth decimals. The result
                    // is multiplied by 10 when the unit type's underlying value is 0, and by 1
                    // otherwise.
                    return ((int)unitType == 0 ? 10 : 1) *
                           (Math.Round((1 - fractionalDepth) * Measurements.Depth.ConvertToDisplayUnit(stationTotalDepth - stationWaterSurfaceToBottomOfIceOrSlush) / 0.4,
                               Measurements.Depth.DisplayDecimals));
                case WadingRod.Universal:
                    // Distance from the bottom up to the measuring point. With the numbers above,
                    // 2 − 1.4 = 0.6.
                    return Math.Round(Measurements.Depth.ConvertToDisplayUnit(stationTotalDepth - depth), Measurements.Depth.DisplayDecimals);
                case WadingRod.Ice:
                    // Distance from the water surface down to the measuring point, which is 1.4
                    // with the numbers above.
                    return Math.Round(Measurements.Depth.ConvertToDisplayUnit(depth), Measurements.Depth.DisplayDecimals);
                case WadingRod.Unknown:
                case WadingRod.Handheld:
                case WadingRod.Telescoping:
                case WadingRod.Telescoping4m:
                case WadingRod.DepthFromTop:
                case WadingRod.DepthFromBottom:
                    // NaN, not an exception, so callers can show an empty reading when the rod is
                    // not set or has no reading computed here.
                    return Double.NaN;
                // Any WadingRod value not listed above throws here, so a new rod type needs its
                // own case in this switch.
                default:
                    throw new NotImplementedException();
            }            
        }
    }
}
