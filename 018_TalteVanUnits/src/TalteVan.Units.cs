/*
 * Defines units of measurement and named measurements, each with a chosen display unit and decimal
 * count, and converts and formats values between a measurement type's base unit and that display
 * unit. LibraryInitializer.Initialize calls Measurements.Initialize. That loads the saved settings
 * bag, rebuilds the measurement types and creates every Measurement through CreateMeasurement. If
 * nothing was saved, it writes metric defaults and runs itself again. The extension methods on
 * Measurement convert through DisplayUnit and format with the display decimals in the current
 * culture. UnitsUtilities reads Measurements.Time's display unit to choose between UTC, local PC
 * time and a data-collection offset, while the unit classes convert by identity, offset, scale, or
 * scale plus offset.
 */
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units.MeasurementTypeImplementations;
using TalteVan.Units.Tools;
using TalteVan.Units.UnitImplementations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;

namespace TalteVan.Units
{
    /// <summary>
    /// Each property reads the matching measurement type's BaseUnit on every access and caches
    /// nothing here, so it reflects whatever MeasurementTypes returns at the moment of the call.
    /// </summary>
    public static class BaseUnits
    {
        public static IBaseUnitOfMeasurement Angle => MeasurementTypes.Angle.BaseUnit;
        public static IBaseUnitOfMeasurement Area => MeasurementTypes.Area.BaseUnit;
        public static IBaseUnitOfMeasurement Flow => MeasurementTypes.Flow.BaseUnit;
        public static IBaseUnitOfMeasurement Length => MeasurementTypes.Length.BaseUnit;
        public static IBaseUnitOfMeasurement Fraction => MeasurementTypes.Fraction.BaseUnit;
        public static IBaseUnitOfMeasurement Pressure => MeasurementTypes.Pressure.BaseUnit;
        public static IBaseUnitOfMeasurement Snr => MeasurementTypes.Snr.BaseUnit;
        public static IBaseUnitOfMeasurement Salinity => MeasurementTypes.Salinity.BaseUnit;
        public static IBaseUnitOfMeasurement Temperature => MeasurementTypes.Temperature.BaseUnit;
        public static IBaseUnitOfMeasurement TimeSpan => MeasurementTypes.TimeSpan.BaseUnit;
        public static IBaseUnitOfMeasurement Speed => MeasurementTypes.Speed.BaseUnit;
        public static IBaseUnitOfMeasurement Voltage => MeasurementTypes.Voltage.BaseUnit;
        public static IBaseUnitOfMeasurement Volume => MeasurementTypes.Volume.BaseUnit;
    }
    /// <summary>
    /// Initialize must run before the static properties of Measurements are read, because they stay
    /// null until then; IsInitialized becomes true only after Measurements.Initialize returns
    /// without throwing.
    /// </summary>
    public static class LibraryInitializer
    {
        public static bool IsInitialized
        {
            get;
            private set;
        }
        public static void Initialize()
        {
            Measurements.Initialize();
            IsInitialized = true;
        }
    }
    public class Measurement
    {
        internal Measurement(string name, string invariantName, IMeasurementType measurementType, IUnitOfMeasurement displayUnit, int displayDecimalPlaces)
        {
            Name = name;
            InvariantName = invariantName;
            MeasurementType = measurementType;
            // A null display unit, or one not in this type's unit list, falls back to the base
            // unit. This is how CreateMeasurement's null default and out-of-range saved choices
            // end up displayed.
            if(displayUnit != null && MeasurementType.Units.Contains(displayUnit))
                DisplayUnit = displayUnit;
            else
                DisplayUnit = MeasurementType.BaseUnit;
            // The decimal count is stored as given, with no range check; CreateMeasurement passes
            // 3 unless a saved value exists.
            DisplayDecimals = displayDecimalPlaces;
        }
        public string Name
        {
            get;
            private set;
        }
        public string InvariantName
        {
            get;
            private set;
        }
        public IMeasurementType MeasurementType
        {
            get;
            private set;
        }
        public IUnitOfMeasurement DisplayUnit
        {
            get;
            private set;
        }
        public int DisplayDecimals
        {
            get;
            private set;
        }
    }
    /// <summary>
    /// Pairs a measurement with a chosen unit and decimal count as input for SaveDisplayUnits;
    /// building one does not change the Measurement it refers to.
    /// </summary>
    public class MeasurementDisplaySettings
    {
        public Measurement Measurement
        {
            get;
            private set;
        }
        public IUnitOfMeasurement DisplayUnit
        {
            get;
            private set;
        }
        public int DisplayDecimals
        {
            get;
            private set;
        }
        public MeasurementDisplaySettings(Measurement measurement, IUnitOfMeasurement displayUnit, int displayDecimals)
        {
            this.Measurement = measurement;
            DisplayUnit = displayUnit;
            DisplayDecimals = displayDecimals;
        }
    }
    public static class MeasurementExtensions
    {
        /// <summary>
        /// Input is in the measurement type's base unit, and a null measurement returns the value
        /// unchanged. For a display unit that scales by 1000, 2.5 becomes 2500.
        /// </summary>
        public static double ConvertToDisplayUnit(this Measurement measurement, double value)
        {
            if(measurement != null)
                return measurement.DisplayUnit.ConvertFromBaseUnit(value);
            else
                return value;
        }
        public static string GetDisplayFormat(this Measurement measurement)
        {
            // A null measurement gets a fixed pattern with up to five optional decimals, so
            // 1.234567 prints as "1.23457" and 2.5 as "2.5".
            if(measurement != null)
                return StringFormats.GetDoubleFormat(measurement.DisplayDecimals);
            else
                return "0.#####";
        }
        /// <summary>
        /// No unit conversion happens here, so the value must already be in the display unit; NaN
        /// gives an empty string, and a null measurement falls back to the default pattern through
        /// GetDisplayFormat.
        /// </summary>
        public static string Format(this Measurement measurement, double value)
        {
            if(double.IsNaN(value))
                return "";
            return value.ToString(measurement.GetDisplayFormat(), CultureInfo.CurrentCulture);
        }
        public static string FormatWithUnitName(this Measurement measurement, double value)
        {
            if(double.IsNaN(value))
                return "";
            // The abbreviation is appended after a space only when it is non-empty; with a null
            // measurement the null-conditional yields null, so only the number is returned.
            return measurement.Format(value) + (string.IsNullOrEmpty(measurement?.DisplayUnit.Abbreviation) ? "" : " " + measurement.DisplayUnit.Abbreviation);
        }
        public static string ConvertToDisplayUnitAndFormat(this Measurement measurement, double value)
        {
            if(double.IsNaN(value))
                return "";
            // Converts from the base unit first, then applies the display pattern; for example,
            // 2.5 base units with scale 1000 and 3 decimals gives "2500".
            return measurement.ConvertToDisplayUnit(value).ToString(measurement.GetDisplayFormat(), CultureInfo.CurrentCulture);
        }
        public static string ConvertToDisplayUnitAndFormatShowNaN(this Measurement measurement, double value)
        {
            // NaN yields the literal text "NaN" rather than the current culture's NaN symbol or an
            // empty string.
            if(double.IsNaN(value))
                return "NaN";
            return measurement.ConvertToDisplayUnit(value).ToString(measurement.GetDisplayFormat(), CultureInfo.CurrentCulture);
        }
        public static string ConvertToDisplayUnitFixedAndFormat(this Measurement measurement, double value)
        {
            if(double.IsNaN(value))
                return "";
            // Gives the same result as ConvertToDisplayUnitAndFormat: convert, then apply
            // GetDisplayFormat's pattern.
            return measurement.ConvertToDisplayUnit(value).ToString(measurement.GetDisplayFormat(), CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// The converted number in the display decimals, without the unit.
        /// </summary>
        public static string ConvertToDisplayDecimalsOnly(this Measurement measurement, double value)
        {
            // Delegating keeps the NaN-to-empty rule of ConvertToDisplayUnitAndFormat.
            return measurement.ConvertToDisplayUnitAndFormat(value);
        }
        /// <summary>
        /// Like Format, but trailing zeros are kept, so every value shows exactly the display
        /// decimals and values of one size keep one length (1.5 with 3 decimals gives "1.500").
        /// </summary>
        public static string FormatFixedLength(this Measurement measurement, double value)
        {
            if(double.IsNaN(value))
                return "";
            // The decimal count is written with the invariant culture so the "F" specifier stays
            // well formed, while the number itself uses the current culture's separators; no unit
            // conversion is done.
            return value.ToString("F" + measurement.DisplayDecimals.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
        }
        public static string ConvertToDisplayUnitAndFormatWithUnitName(this Measurement measurement, double value)
        {
            if(double.IsNaN(value))
                return "";
            // Converts, formats, and then appends a space and the abbreviation when one exists;
            // NaN returns an empty string before any conversion.
            return measurement.ConvertToDisplayUnitAndFormat(value) + (string.IsNullOrEmpty(measurement?.DisplayUnit.Abbreviation) ? "" : " " + measurement.DisplayUnit.Abbreviation);
        }
        public static string ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(this Measurement measurement, double value)
        {
            // An empty separator selects the number-then-unit layout of the overload below.
            return ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(measurement, value, "");
        }
        public static string ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(this Measurement measurement, double value, string separator)
        {
            string str;
            // Without a separator the result reads like "12.3 m". With a separator such as ": "
            // the unit comes first, as in "m: 12.3". NaN is shown with the current culture's NaN
            // symbol in both layouts.
            if(string.IsNullOrEmpty(separator))
            {
                str = double.IsNaN(value) ? double.NaN.ToString(CultureInfo.CurrentCulture) : measurement.ConvertToDisplayUnitAndFormat(value);
                str += string.IsNullOrEmpty(measurement?.DisplayUnit.Abbreviation) ? "" : " " + measurement.DisplayUnit.Abbreviation;
            }
            else
            {
                // This branch reads measurement.DisplayUnit directly, so it needs a non-null
                // measurement, and the separator is added even when the abbreviation is empty.
                str = measurement.DisplayUnit.Abbreviation + separator;
                str += double.IsNaN(value) ? double.NaN.ToString(CultureInfo.CurrentCulture) : measurement.ConvertToDisplayUnitAndFormat(value);
            }
            return str;
        }
        public static double ConvertFromDisplayUnit(this Measurement measurement, double value)
        {
            // This is the inverse of ConvertToDisplayUnit, taking a display-unit value back to the
            // base unit; a null measurement leaves the value unchanged.
            if(measurement != null)
                return measurement.DisplayUnit.ConvertToBaseUnit(value);
            else
                return value;
        }
        public static double[] MultiConvertToDisplayUnit(this Measurement measurement, params double[] values)
        {
            // Returns a new array with each element converted separately, and a null array makes
            // LINQ's Select throw ArgumentNullException.
            return values.Select(measurement.ConvertToDisplayUnit).ToArray();
        }
    }
    /// <summary>
    /// Static registry of the named measurements, rebuilt whenever Initialize runs.
    /// </summary>
    public static class Measurements
    {
        internal static void Initialize()
        {
            PropertyBag displayUnitsSettings;
            try
            {
                // Any exception that PlatformUtilities.IsCommonException accepts is treated the
                // same as having no saved settings, while other exceptions propagate out of
                // Initialize.
                displayUnitsSettings = SettingsManager.LoadSettings(DisplayUnitsSettingsName);
            }
            catch(Exception exception) when (PlatformUtilities.IsCommonException(exception))
            {
                displayUnitsSettings = null;
            }
            // Measurement types are recreated before their Instance values are read below, so
            // every Measurement is built against the types as they stand after this call.
            MeasurementTypeBase.RecreateAllMeasurementTypes();
            // Each entry assigns its static property and adds the same object to the list in one
            // expression. The list holds 23 entries, and 20 is only its starting capacity. The
            // invariant names are the keys used in saved settings.
            var measurements = new List<Measurement>(20)
            {
                (Amplitude = CreateMeasurement(Lang.Measurements_Amplitude, "Amplitude", CountsMeasurementType.Instance, displayUnitsSettings)),
                (Angle = CreateMeasurement(Lang.Measurements_Angle, "Angle", AngleMeasurementType.Instance, displayUnitsSettings)),
                (Area = CreateMeasurement(Lang.Measurements_Area, "Area", AreaMeasurementType.Instance, displayUnitsSettings)),
                (Counts = CreateMeasurement(Lang.Measurements_Counts, "Counts", CountsMeasurementType.Instance, displayUnitsSettings)),
                (Depth = CreateMeasurement(Lang.Measurements_Depth, "Depth", LengthMeasurementType.Instance, displayUnitsSettings)),
                (Distance = CreateMeasurement(Lang.Measurements_Distance, "Distance", LengthMeasurementType.Instance, displayUnitsSettings)),
                (Discharge = CreateMeasurement(Lang.Measurements_Discharge, "Discharge", FlowMeasurementType.Instance, displayUnitsSettings)),
                (Elevation = CreateMeasurement(Lang.Measurements_Elevation, "Elevation", LengthMeasurementType.Instance, displayUnitsSettings)),
                (Flow = CreateMeasurement(Lang.Measurements_Flow, "Flow", FlowMeasurementType.Instance, displayUnitsSettings)),
                (FractionDecimal = CreateMeasurement(Lang.Measurements_FractionDecimal, "Fraction Decimal", FractionMeasurementType.Instance, displayUnitsSettings)),
                (FractionPercent = CreateMeasurement(Lang.Measurements_FractionPercent, "Fraction Percent", FractionMeasurementType.Instance, displayUnitsSettings)),
                (Frequency = CreateMeasurement(Lang.Measurements_Frequency, "Frequency", FrequencyMeasurementType.Instance, displayUnitsSettings)),
                (GpsPosition = CreateMeasurement(Lang.Measurements_GpsPosition, "GPS Position", GpsPositionMeasurementType.Instance, displayUnitsSettings)),
                (Pressure = CreateMeasurement(Lang.Measurements_Pressure, "Pressure", PressureMeasurementType.Instance, displayUnitsSettings)),
                (ProfileRange = CreateMeasurement(Lang.Measurements_ProfileRange, "Profile Range", LengthMeasurementType.Instance, displayUnitsSettings)),
                (Salinity = CreateMeasurement(Lang.Measurements_Salinity, "Salinity", SalinityMeasurementType.Instance, displayUnitsSettings)),
                (Snr = CreateMeasurement(Lang.Measurements_Snr, "SNR", SnrMeasurementType.Instance, displayUnitsSettings)),
                (SoundSpeed = CreateMeasurement(Lang.Measurements_SoundSpeed, "Sound Speed", SpeedMeasurementType.Instance, displayUnitsSettings)),
                (Temperature = CreateMeasurement(Lang.Measurements_Temperature, "Temperature", TemperatureMeasurementType.Instance, displayUnitsSettings)),
                (TimeSpan = CreateMeasurement(Lang.Measurements_TimeSpan, "Time Span", TimeSpanMeasurementType.Instance, displayUnitsSettings)),
                (Time = CreateMeasurement(Lang.Measurements_Time, "Time", TimeMeasurementType.Instance, displayUnitsSettings)),
                (Voltage = CreateMeasurement(Lang.Measurements_Voltage, "Voltage", VoltageMeasurementType.Instance, displayUnitsSettings)),
                (WaterSpeed= CreateMeasurement(Lang.Measurements_WaterVelocity, "Water Velocity", SpeedMeasurementType.Instance, displayUnitsSettings))
            };
            // Wraps the list read-only in the order it was built, which is the order callers
            // enumerate.
            AllMeasurements = new ReadOnlyCollection<Measurement>(measurements);
            // When nothing usable was loaded, metric defaults are saved and Initialize runs again
            // to read them back. The recursion ends only once the load returns a non-empty bag.
            if(displayUnitsSettings == null || displayUnitsSettings.IsEmpty)
            {
                SaveDisplayUnits(MeasurementDisplayDefaults.GetDefaultUnits(UnitType.Metric));
                Initialize();
            }
        }



        /// <summary>
        /// Each Initialize run replaces these objects, so a Measurement reference a caller kept
        /// from before keeps its old display unit.
        /// </summary>
        public static Measurement Amplitude { get; private set; }
        public static Measurement Angle { get; private set; }
        public static Measurement Area { get; private set; }
        public static Measurement Counts { get; private set; }
        public static Measurement Depth { get; private set; }
        public static Measurement Distance { get; private set; }
        public static Measurement Discharge { get; private set; }
        public static Measurement Elevation { get; private set; }
        public static Measurement Flow { get; private set; }
        public static Measurement FractionDecimal { get; private set; }
        public static Measurement FractionPercent { get; private set; }
        public static Measurement Frequency { get; private set; }
        public static Measurement GpsPosition { get; private set; }
        public static Measurement Pressure { get; private set; }
        public static Measurement ProfileRange { get; private set; }
        public static Measurement Salinity { get; private set; }
        public static Measurement Snr { get; private set; }
        public static Measurement SoundSpeed { get; private set; }
        public static Measurement Temperature { get; private set; }
        public static Measurement TimeSpan { get; private set; }
        public static Measurement Time { get; private set; }
        public static Measurement Voltage { get; private set; }
        public static Measurement WaterSpeed { get; private set; }
        public static IEnumerable<Measurement> AllMeasurements
        {
            get;
            private set;
        }
        /// <summary>
        /// Picks the default unit and decimals for one measurement, then lets its saved entry
        /// override them. "Fraction Percent" defaults to the percent unit and "Time" to
        /// data-collection time, while others start null and become the base unit in the
        /// constructor.
        /// </summary>
        private static Measurement CreateMeasurement(string name, string invariantName, IMeasurementType measurementType, PropertyBag displayUnitsSerializationInfo)
        {
            IUnitOfMeasurement displayUnit = null;
            if(invariantName == "Fraction Percent")
                displayUnit = FractionMeasurementType.PercentUnit;
            else if(invariantName == "Time")
                displayUnit = TimeMeasurementType.DataCollectionTime;
            int displayDecimals = 3;
            // Each measurement's saved choices are a nested bag keyed by its invariant name; with
            // no settings bag at all this is null and the defaults stand.
            PropertyBag displayUnitPropertyBag = displayUnitsSerializationInfo?.GetPropertyBag(invariantName, null);
            if(displayUnitPropertyBag != null)
            {
                int displayUnitIndex = displayUnitPropertyBag.GetInt("DisplayUnitIndex", -1);
                // Only an index inside the unit list replaces the default. With three units, a
                // saved 2 picks the third unit, while -1 or 5 keeps the default.
                if(displayUnitIndex >= 0 && displayUnitIndex < measurementType.Units.Count)
                    displayUnit = measurementType.Units[displayUnitIndex];
                // The decimals come from the saved entry when present and are 3 otherwise,
                // independent of whether the unit index was valid.
                displayDecimals = displayUnitPropertyBag.GetInt("DisplayDecimals", 3);
            }
            return new Measurement(name, invariantName, measurementType, displayUnit, displayDecimals);
        }
        /// <summary>
        /// Writes one nested bag per measurement, keyed by invariant name, holding the unit's
        /// position in its type's list and the decimal count. It saves under the name Initialize
        /// loads from, and the in-memory Measurement objects change only on the next Initialize.
        /// </summary>
        public static void SaveDisplayUnits(IEnumerable<MeasurementDisplaySettings> measurementsDisplaySettings)
        {
            var propertyBag = new PropertyBag();
            foreach(var mds in measurementsDisplaySettings)
            {
                var item = new PropertyBag();
                // Units are stored by position, so the reload depends on each type keeping the
                // same unit order. An index that matches no unit is ignored by CreateMeasurement,
                // which keeps the default.
                item.SetInt("DisplayUnitIndex", mds.Measurement.MeasurementType.Units.IndexOf(mds.DisplayUnit));
                item.SetInt("DisplayDecimals", mds.DisplayDecimals);
                propertyBag.SetPropertyBag(mds.Measurement.InvariantName, item);
            }
            SettingsManager.SaveSettings(DisplayUnitsSettingsName, propertyBag);
        }
        /// <summary>
        /// The measurements in use keep their units; the saved choices are read when the
        /// application starts next.
        /// </summary>
        public static void SaveDisplayUnitsForNextApplicationRun(IEnumerable<MeasurementDisplaySettings> measurementsDisplaySettings)
        {
            // Only writes the settings, with the same effect as SaveDisplayUnits.
            SaveDisplayUnits(measurementsDisplaySettings);
        }
        /// <summary>
        /// Settings name shared by the load in Initialize and the save in SaveDisplayUnits;
        /// changing it means earlier saved choices are no longer found.
        /// </summary>
        private static readonly string DisplayUnitsSettingsName = "UnitsV2";
    }
    public static class UnitExtensions
    {
        /// <summary>
        /// A null unit means no conversion, so the value is returned as is.
        /// </summary>
        public static double ConvertFromBaseUnitOrNoUnit(this IUnitOfMeasurement unit, double value)
        {
            if(unit == null)
                return value;
            else
                return unit.ConvertFromBaseUnit(value);
        }
    }
    public static class UnitsUtilities
    {
        /// <summary>
        /// Builds labels such as "UTC", "UTC+2", "UTC+5:30" and "UTC-3:30". Only the Hours and
        /// Minutes components are used, so days and seconds of the offset do not appear.
        /// </summary>
        public static string GetTimeZoneName(TimeSpan utcOffset, bool translated)
        {
            string name = translated ? Lang.Common_Utc : "UTC";
            if(utcOffset == TimeSpan.Zero)
                return name;
            name += utcOffset < TimeSpan.Zero ? "-" : "+";
            // For a negative offset such as -3:30, both Hours (-3) and Minutes (-30) are negative,
            // so Math.Abs is applied after the sign was already written; minutes are padded to two
            // digits.
            name += Math.Abs(utcOffset.Hours).ToString(CultureInfo.InvariantCulture) + (utcOffset.Minutes == 0 ? "" : ":" + Math.Abs(utcOffset.Minutes).ToString("00", CultureInfo.InvariantCulture));
            return name;
        }
        public static DateTime? ConvertUtcTimeToDisplayTime(DateTime? utcTime, TimeSpan? dataCollectionTimeOffset)
        {
            // A null time passes through as null, and a value goes to the non-nullable overload.
            if(utcTime.HasValue)
                return ConvertUtcTimeToDisplayTime(utcTime.Value, dataCollectionTimeOffset);
            else
                return null;
        }
        /// <summary>
        /// Uses the time display unit to choose one of three paths: return UTC unchanged, convert
        /// to the PC's local time, or add the data-collection offset.
        /// </summary>
        public static DateTime ConvertUtcTimeToDisplayTime(DateTime utcTime, TimeSpan? dataCollectionTimeOffset)
        {
            if(Measurements.Time.DisplayUnit == TimeMeasurementType.Utc)
                return utcTime;
            else if(Measurements.Time.DisplayUnit == TimeMeasurementType.LocalPCTime || !dataCollectionTimeOffset.HasValue)
                return utcTime.ToLocalTime();
            else
                return DateTime.SpecifyKind(utcTime.Add(dataCollectionTimeOffset.Value), DateTimeKind.Unspecified);
        }
        /// <summary>
        /// Inverse of ConvertUtcTimeToDisplayTime, using the same three-way choice. For example,
        /// 07:00 with a -5 hour offset gives 12:00 UTC.
        /// </summary>
        public static DateTime ConvertDisplayTimeToUtcTime(DateTime displayTime, TimeSpan? dataCollectionTimeOffset)
        {
            if(Measurements.Time.DisplayUnit == TimeMeasurementType.Utc)
                return DateTime.SpecifyKind(displayTime, DateTimeKind.Utc);
            else if(Measurements.Time.DisplayUnit == TimeMeasurementType.LocalPCTime || !dataCollectionTimeOffset.HasValue)
                return DateTime.SpecifyKind(displayTime, DateTimeKind.Local).ToUniversalTime();
            else
                return DateTime.SpecifyKind(displayTime, DateTimeKind.Utc).Subtract(dataCollectionTimeOffset.Value);
        }
        /// <summary>
        /// Produces the label for the current time display. UTC gives "UTC", and local time uses
        /// the offset in effect now rather than at any particular data time. Otherwise it uses the
        /// data-collection offset.
        /// </summary>
        public static string GetDisplayTimeZoneName(TimeSpan? dataCollectionTimeOffset, bool translated)
        {
            TimeSpan offset = TimeSpan.Zero;
            if(Measurements.Time.DisplayUnit != TimeMeasurementType.Utc)
                offset = Measurements.Time.DisplayUnit == TimeMeasurementType.LocalPCTime || !dataCollectionTimeOffset.HasValue ? TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) : dataCollectionTimeOffset.Value;
            return GetTimeZoneName(offset, translated);
        }
    }
}
namespace TalteVan.Units.UnitImplementations
{
    internal class BaseUnit : UnitOfMeasurementBase, IBaseUnitOfMeasurement, IUnitOfMeasurement
    {
        internal BaseUnit(IMeasurementType measurementType, string name, string abbreviation, string invariantAbbreviation) : base(measurementType, name, abbreviation, invariantAbbreviation)
        {
        }
        /// <summary>
        /// Identity conversion in both directions. Sealed so a subclass cannot make the base unit
        /// convert.
        /// </summary>
        public sealed override double ConvertFromBaseUnit(double value)
        {
            return value;
        }
        public sealed override double ConvertToBaseUnit(double value)
        {
            return value;
        }
    }
    internal class OffsetUnit : UnitOfMeasurementBase
    {
        readonly double _offset;
        public OffsetUnit(IMeasurementType measurementType, string name, string abbreviation, string invariantAbbreviation, double offset) : base(measurementType, name, abbreviation, invariantAbbreviation)
        {
            _offset = offset;
        }
        /// <summary>
        /// The display value is the base value plus the offset, and ConvertToBaseUnit subtracts it.
        /// With an offset of 10, base 5 shows as 15 and 15 converts back to 5.
        /// </summary>
        public override double ConvertFromBaseUnit(double value)
        {
            return value + _offset;
        }
        public override double ConvertToBaseUnit(double value)
        {
            return value - _offset;
        }
    }
    internal class ScaledPlusOffsetUnit : UnitOfMeasurementBase
    {
        readonly double _scale;
        readonly double _offset;
        public ScaledPlusOffsetUnit(IMeasurementType measurementType, string name, string abbreviation, string invariantAbbreviation, double scale, double offset) : base(measurementType, name, abbreviation, invariantAbbreviation)
        {
            _scale = scale;
            _offset = offset;
        }
        public override double ConvertFromBaseUnit(double value)
        {
            // The display value is the base value times the scale plus the offset, and
            // ConvertToBaseUnit undoes both in reverse order. With scale 1.8 and offset 32, base
            // 100 shows as 212 and back. A scale of zero makes the inverse divide by zero.
            return value * _scale + _offset;
        }
        public override double ConvertToBaseUnit(double value)
        {
            return (value - _offset) / _scale;
        }
    }
    internal class ScaledUnit : UnitOfMeasurementBase
    {
        readonly double _scale;
        public ScaledUnit(IMeasurementType measurementType, string name, string abbreviation, string invariantAbbreviation, double scale) : base(measurementType, name, abbreviation, invariantAbbreviation)
        {
            _scale = scale;
        }
        public override double ConvertFromBaseUnit(double value)
        {
            // The display value is the base value times the scale, so with scale 100 a base 0.25
            // shows as 25; ConvertToBaseUnit divides by the scale.
            return value * _scale;
        }
        public override double ConvertToBaseUnit(double value)
        {
            return value / _scale;
        }
    }
    /// <summary>
    /// Subclasses supply only the two double conversions. Every nullable, float and array overload
    /// here routes through them, and the names and measurement type are fixed at construction.
    /// </summary>
    internal abstract class UnitOfMeasurementBase : IUnitOfMeasurement
    {
        public abstract double ConvertFromBaseUnit(double value);
        public abstract double ConvertToBaseUnit(double value);
        public string Name
        {
            get;
            private set;
        }
        public string Abbreviation
        {
            get;
            private set;
        }
        public string InvariantAbbreviation
        {
            get;
            private set;
        }
        public IMeasurementType MeasurementType
        {
            get;
            private set;
        }
        protected UnitOfMeasurementBase(IMeasurementType measurementType, string name, string abbreviation, string invariantAbbreviation)
        {
            MeasurementType = measurementType;
            Name = name;
            Abbreviation = abbreviation;
            InvariantAbbreviation = invariantAbbreviation;
        }
        public override string ToString()
        {
            // Gives text such as "Meter (m)", with the localized abbreviation rather than the
            // invariant one.
            return Name + " (" + Abbreviation + ")";
        }
        public double? ConvertFromBaseUnit(double? value)
        {
            // Null passes through as null, and a value uses the subclass's conversion.
            if(value.HasValue)
                return ConvertFromBaseUnit(value.Value);
            else
                return null;
        }
        public double? ConvertToBaseUnit(double? value)
        {
            if(value.HasValue)
                return ConvertToBaseUnit(value.Value);
            else
                return null;
        }
        public double ConvertFromBaseUnit(float value)
        {
            // The float is widened with ToCleanDouble before conversion.
            return ConvertFromBaseUnit(value.ToCleanDouble());
        }
        public double ConvertToBaseUnit(float value)
        {
            return ConvertToBaseUnit(value.ToCleanDouble());
        }
        public double? ConvertFromBaseUnit(float? value)
        {
            // A null float becomes a null double, which the nullable overload returns as null.
            return ConvertFromBaseUnit(value != null ? value.Value.ToCleanDouble() : (double?)null);
        }
        public double? ConvertToBaseUnit(float? value)
        {
            return ConvertToBaseUnit(value != null ? value.Value.ToCleanDouble() : (double?)null);
        }
        public double[] ConvertToBaseUnit(double[] values)
        {
            // The method group resolves to the double overload, so each element uses the subclass
            // conversion, and a null array makes Select throw ArgumentNullException.
            return values.Select(ConvertToBaseUnit).ToArray();
        }
        public double[] ConvertFromBaseUnit(double[] values)
        {
            return values.Select(ConvertFromBaseUnit).ToArray();
        }
    }
}
