/*
 * Tests the Units library. It checks conversion of each measurement type to its units and back,
 * and the display settings that are saved for the next initialization and used in formatting. It
 * also checks time-zone names built from a UTC offset. Initialize is called at the start of each
 * test that needs units, because the settings live in static state shared across tests.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Globals.Tools;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;
using TalteVan.Units.Tools;
using Xunit;

namespace TalteVan.Globals.Tests
{
    public class UnitsTests : TestFolder
    {
        [Fact]
        public void EachMeasurementTypeConvertsToItsUnitsAndBack()
        {
            // Each case holds a base value, a unit and the expected value in that unit. For
            // example, 3 m is 9.84252 ft and 1609.344 m is 1 mile. 100 base degrees give 212 °F
            // and 0 give 273.15 K, so temperature is based on Celsius. 180 base degrees give π
            // radians. 1 base pressure unit is 10000 Pa, 120 s is 2 minutes and 0.25 is 25 %.
            Units.LibraryInitializer.Initialize();
            // Base value, unit, value in that unit (from the physical definitions).
            var cases = new (double, IUnitOfMeasurement, double)[]
            {
                (3, LengthMeasurementType.FootUnit, 9.84252), (1609.344, LengthMeasurementType.MileUnit, 1),
                (1, AreaMeasurementType.SquareFootUnit, 10.76391), (1, VolumeMeasurementType.USGallonUnit, 264.17205),
                (1, FlowMeasurementType.CubicFeetPerSecondUnit, 35.31467), (1, FlowMeasurementType.LitersPerSecondUnit, 1000),
                (1, SpeedMeasurementType.FeetPerSecondUnit, 3.28084), (1, SpeedMeasurementType.KnotUnit, 1.94384),
                (100, TemperatureMeasurementType.FahrenheitUnit, 212), (0, TemperatureMeasurementType.KelvinUnit, 273.15),
                (1, PressureMeasurementType.PoundForcePerSquareInchUnit, 1.45038), (1, PressureMeasurementType.PascalUnit, 10000),
                (180, AngleMeasurementType.RadianUnit, Math.PI), (2e6, FrequencyMeasurementType.MegahertzUnit, 2),
                (0.25, FractionMeasurementType.PercentUnit, 25), (1.5, VoltageMeasurementType.MillivoltUnit, 1500),
                (120, TimeSpanMeasurementType.MinuteUnit, 2), (35, SalinityMeasurementType.PracticalSalinityScaleUnit, 35),
                (12, SnrMeasurementType.DecibelUnit, 12), (7, CountsMeasurementType.CountsUnit, 7),
            };
            foreach (var (baseValue, unit, expected) in cases)
            {
                // The forward value must match to 3 decimal places. Going back to the base unit
                // must return the starting value to 9 places, so each conversion pair is an exact
                // inverse.
                Assert.Equal(expected, unit.ConvertFromBaseUnit(baseValue), 3);
                Assert.Equal(baseValue, unit.ConvertToBaseUnit(unit.ConvertFromBaseUnit(baseValue)), 9);
            }
            // A unit's ToString gives its name followed by its symbol in parentheses.
            Assert.Equal("Fahrenheit (°F)", TemperatureMeasurementType.FahrenheitUnit.ToString());
        }

        [Fact]
        public void DisplaySettingsAreSavedAndFormatTheValues()
        {
            Units.LibraryInitializer.Initialize();
            // Without saved settings the display is metric. Formatting with the unit name gives
            // "1.5 m", while FormatFixedLength always shows three decimals and turns NaN into an
            // empty string.
            Assert.Equal(UnitType.Metric, MeasurementDisplayDefaults.GetCurrentSetting());
            Assert.Equal("1.5 m", Measurements.Depth.ConvertToDisplayUnitAndFormatWithUnitName(1.5));
            Assert.Equal("1.500", Measurements.Depth.FormatFixedLength(1.5));
            Assert.Equal("", Measurements.Depth.FormatFixedLength(double.NaN));

            // The saved units apply when the measurements are set up again (the next run).
            Measurements.SaveDisplayUnitsForNextApplicationRun(MeasurementDisplayDefaults.GetDefaultUnits(UnitType.Imperial));
            // Saving does not change the current display unit; Depth stays in meters until the
            // next Initialize.
            Assert.Same(LengthMeasurementType.MeterUnit, Measurements.Depth.DisplayUnit);
            Units.LibraryInitializer.Initialize();
            // The saved Imperial defaults read back as UnitType.English.
            Assert.Equal(UnitType.English, MeasurementDisplayDefaults.GetCurrentSetting());
            // 1 m shows as "3.281 ft". Discharge of 1 m³/s shows as 35.3147 without a unit name,
            // and 1 m² shows as 10.7639.
            Assert.Equal("3.281 ft", Measurements.Depth.ConvertToDisplayUnitAndFormatWithUnitName(1));
            Assert.Equal("35.3147", Measurements.Discharge.ConvertToDisplayDecimalsOnly(1));
            Assert.Equal("10.7639", Measurements.Area.ConvertToDisplayUnitAndFormat(1));
            // The reverse direction: 3.280839895 ft converts back to 1 m, to six places.
            Assert.Equal(1, Measurements.Depth.ConvertFromDisplayUnit(3.280839895), 6);

            // Damaged settings are treated as none: the metric defaults are written again.
            File.WriteAllText(Path.Combine(SettingsManager.SettingsFolderPath, "UnitsV2.json"), "{ damaged");
            // Settings that cannot be parsed are treated as absent, so the display goes back to
            // metric. The number of measurements stays at 23.
            Units.LibraryInitializer.Initialize();
            Assert.Equal(UnitType.Metric, MeasurementDisplayDefaults.GetCurrentSetting());
            Assert.Equal(21 + 2, Measurements.AllMeasurements.Count());
        }

        [Fact]
        public void TimeZoneNamesShowTheOffset()
        {
            // A zero offset is plain "UTC". Minutes appear after a colon only when present, so
            // -3:30 gives "UTC-3:30" and 5 hours gives "UTC+5".
            Assert.Equal("UTC", UnitsUtilities.GetTimeZoneName(TimeSpan.Zero, false));
            Assert.Equal("UTC-3:30", UnitsUtilities.GetTimeZoneName(new TimeSpan(-3, -30, 0), false));
            Assert.Equal("UTC+5", UnitsUtilities.GetTimeZoneName(TimeSpan.FromHours(5), true));
        }
    }
}
