/*
 * Supplies the standard display settings for each unit system and detects which system the current
 * measurement settings match. GetDefaultUnits builds a new list that pairs each measurement with a
 * unit and a number of decimals. GetCurrentSetting compares those lists with each measurement's
 * current DisplayUnit and DisplayDecimals, and falls back to Custom when none matches.
 */
using System.Collections.Generic;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Units.Tools
{
    public static class MeasurementDisplayDefaults
    {
        public static IList<MeasurementDisplaySettings> GetDefaultUnits(UnitType unitType)
        {
            // Any value other than Metric, including Custom, selects the non-metric units below.
            var isMetric = unitType == UnitType.Metric;

            var list = new List<MeasurementDisplaySettings>();

            // Area uses 5 decimals in square metres and 4 in square feet; every other entry uses
            // the same number of decimals in both systems.
            list.Add(new MeasurementDisplaySettings(Measurements.Area, isMetric ? AreaMeasurementType.SquareMeterUnit : AreaMeasurementType.SquareFootUnit, isMetric ? 5 : 4));
            list.Add(new MeasurementDisplaySettings(Measurements.Discharge, isMetric ? FlowMeasurementType.CubicMetersPerSecondUnit : FlowMeasurementType.CubicFeetPerSecondUnit, 4));
            list.Add(new MeasurementDisplaySettings(Measurements.Depth, isMetric ? LengthMeasurementType.MeterUnit : LengthMeasurementType.FootUnit, 3));
            list.Add(new MeasurementDisplaySettings(Measurements.Distance, isMetric ? LengthMeasurementType.MeterUnit : LengthMeasurementType.FootUnit, 3));
            list.Add(new MeasurementDisplaySettings(Measurements.ProfileRange, isMetric ? LengthMeasurementType.CentimeterUnit : LengthMeasurementType.InchUnit, 2));
            list.Add(new MeasurementDisplaySettings(Measurements.FractionPercent, FractionMeasurementType.PercentUnit, 2));
            list.Add(new MeasurementDisplaySettings(Measurements.FractionDecimal, FractionMeasurementType.DecimalFractionUnit, 4));
            list.Add(new MeasurementDisplaySettings(Measurements.Temperature, isMetric ? TemperatureMeasurementType.CelsiusUnit : TemperatureMeasurementType.FahrenheitUnit, 3));
            list.Add(new MeasurementDisplaySettings(Measurements.SoundSpeed, isMetric ? SpeedMeasurementType.MetersPerSecondUnit : SpeedMeasurementType.FeetPerSecondUnit, 3));
            list.Add(new MeasurementDisplaySettings(Measurements.WaterSpeed, isMetric ? SpeedMeasurementType.MetersPerSecondUnit : SpeedMeasurementType.FeetPerSecondUnit, 4));
            // Salinity, SNR, angle and frequency use the same unit in both systems, as do the two
            // fraction entries above.
            list.Add(new MeasurementDisplaySettings(Measurements.Salinity, SalinityMeasurementType.PracticalSalinityScaleUnit, 3));
            list.Add(new MeasurementDisplaySettings(Measurements.Snr, SnrMeasurementType.DecibelUnit, 0));
            list.Add(new MeasurementDisplaySettings(Measurements.Angle, AngleMeasurementType.DegreeUnit, 2));
            list.Add(new MeasurementDisplaySettings(Measurements.Frequency, FrequencyMeasurementType.MegahertzUnit, 3));

            return list;
        }

        public static UnitType GetCurrentSetting()
        {
            // Custom is left out because it has no defaults. The remaining values are tried in the
            // order EnumGetValues returns them, and the first full match wins.
            var unitList = GlobalUtilities.EnumGetValues<UnitType>().Where(ut => ut != UnitType.Custom);

            foreach (var unitType in unitList)
            {
                var defaultUnits = GetDefaultUnits(unitType);
                // True only when every default entry equals the measurement's current unit and
                // decimals; a single mismatch moves on to the next unit type.
                var anyDifferent = defaultUnits.All(dm => dm.DisplayUnit == dm.Measurement.DisplayUnit && dm.DisplayDecimals == dm.Measurement.DisplayDecimals);
                if (anyDifferent)
                    return unitType;
            }
            return UnitType.Custom;
        }
    }
}
