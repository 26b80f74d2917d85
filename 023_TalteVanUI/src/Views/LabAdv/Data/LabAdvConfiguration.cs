/*
 * Holds the LabAdv settings and their persistence. LabAdvConfiguration stores each setting as a
 * property, writes the settings to a PropertyBag under fixed key names in Serialize, and reads the
 * same keys back in its PropertyBag constructor, so a key renamed in one place must be renamed in
 * the other. LabAdvVelocityRangeHelper turns a velocity-range index from 0 to 5 into a display
 * label, with 0 meaning auto. The dialog model uses both: the helper labels its velocity-range
 * options, and the configuration is loaded when the dialog starts and saved after validation.
 */
using TalteVan.Framework.Common;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.UI.Views.LabAdv.Data
{
    public static class LabAdvVelocityRangeHelper
    {
        /// <summary>
        /// Index 0 gives the auto label, and anything outside 0..5 gives the unknown label. Indexes
        /// 1 to 5 look up the range in VelocityRangesMetersPerSecond and show it in centimetres per
        /// second. When the user's water-speed display unit differs, the value in that unit is
        /// added in brackets. Example: index 3 reads 0.5 from the table and converts it for the
        /// label.
        /// </summary>
        public static string GetName(int velocityRange)
        {
            if (velocityRange < 0 || velocityRange > 5)
                return Lang.SS_Common_Unknown;
            
            if (velocityRange == 0)
                return Lang.SS_VelocityRange_Auto;

            string velocityRangeString = "± " + MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(VelocityRangesMetersPerSecond[velocityRange]) + " " + MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.Abbreviation;
            
            if (Measurements.WaterSpeed.DisplayUnit != MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit)
                velocityRangeString += " (± " + Measurements.WaterSpeed.ConvertToDisplayUnitAndFormatWithUnitName(VelocityRangesMetersPerSecond[velocityRange]) + ")";
            
            return velocityRangeString;
        }
        
        /// <summary>
        /// Indexed by velocity range; GetName never reads entry 0, because it returns the auto
        /// label for 0 before the lookup.
        /// </summary>
        private static readonly double[] VelocityRangesMetersPerSecond = { 2, 0.1, 0.2, 0.5, 1, 2 };
    }

    public class LabAdvConfiguration : IPropertyBagSerializable
    {
        /// <summary>
        /// Defaults used when no stored configuration could be loaded. SerialPortNumber -1 is not
        /// added to the dialog's port list, and the site and override values start as NaN.
        /// </summary>
        public LabAdvConfiguration()
        {
            SerialPortNumber = -1;
            SamplingRate = 2;
            VelocityRange = 0;
            RunAutomatedBeamCheckOnStart = true;
            UsePressureSensor = false;
            PressureSensorCalibrationIntervalMinutes = 10;
            SiteLatitude = double.NaN;
            SiteAltitude = double.NaN;
            Salinity = 0;
            TemperatureOverride = double.NaN;
            SoundSpeedOverride = double.NaN;
            MountingCorrection = 1;
            FileLoggingLocation = null;
            FileLoggingMinutesPerFile = 10;
            FileLoggingIntervalSnapping = true;
            FieldSeparator = ",";
        }

        /// <summary>
        /// VelocityRange is read with its own current value, 0 at this point, as the fallback, then
        /// clamped to 0..5, so a stored 9 becomes 5 and -2 becomes 0. FieldSeparator falls back to
        /// a comma. The other keys are read without a fallback argument, and the dialog wraps this
        /// load in a catch that uses the default constructor on any exception.
        /// </summary>
        public LabAdvConfiguration(PropertyBag propertyBag)
        {
            SerialPortNumber = propertyBag.GetInt("SerialPortNumber");
            // Values with units go through GetValueWithUnits with the same measurement type that
            // Serialize uses for that key.
            SamplingRate = propertyBag.GetValueWithUnits("SamplingRate", Measurements.Frequency);
            VelocityRange = propertyBag.GetInt("VelocityRange", VelocityRange);
            if (VelocityRange < 0)
                VelocityRange = 0;
            if (VelocityRange > 5)
                VelocityRange = 5;
            RunAutomatedBeamCheckOnStart = propertyBag.GetBool("RunAutomatedBeamCheckOnStart");
            UsePressureSensor = propertyBag.GetBool("UsePressureSensor");
            PressureSensorCalibrationIntervalMinutes = propertyBag.GetInt("PressureSensorCalibrationIntervalMinutes");
            SiteLatitude = propertyBag.GetDouble("SiteLatitude");
            SiteAltitude = propertyBag.GetValueWithUnits("SiteAltitude", Measurements.Elevation);
            Salinity = propertyBag.GetValueWithUnits("Salinity", Measurements.Salinity);
            TemperatureOverride = propertyBag.GetValueWithUnits("TemperatureOverride", Measurements.Temperature);
            SoundSpeedOverride = propertyBag.GetValueWithUnits("SoundSpeedOverride", Measurements.SoundSpeed);
            MountingCorrection = propertyBag.GetValueWithUnits("MountingCorrection", Measurements.FractionDecimal);
            FileLoggingLocation = propertyBag.GetString("FileLoggingLocation");
            FileLoggingMinutesPerFile = propertyBag.GetInt("FileLoggingMinutesPerFile");
            FileLoggingIntervalSnapping = propertyBag.GetBool("FileLoggingIntervalSnapping");
            FieldSeparator = propertyBag.GetString("FieldSeparator", ",");
        }

        public int SerialPortNumber { get; set; }
        public double SamplingRate { get; set; }
        public int VelocityRange { get; set; }
        public bool RunAutomatedBeamCheckOnStart { get; set; }
        public bool UsePressureSensor { get; set; }
        public int PressureSensorCalibrationIntervalMinutes { get; set; }
        public double SiteLatitude { get; set; }
        public double SiteAltitude { get; set; }
        public double Salinity { get; set; }
        public double TemperatureOverride { get; set; }
        public double SoundSpeedOverride { get; set; }
        public double MountingCorrection { get; set; }
        public string FileLoggingLocation { get; set; }
        public int FileLoggingMinutesPerFile { get; set; }
        public bool FileLoggingIntervalSnapping { get; set; }
        public string FieldSeparator { get; set; }

        /// <summary>
        /// Writes exactly the keys the PropertyBag constructor reads, each with the matching setter
        /// kind and measurement type; no range checks happen here.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetInt("SerialPortNumber", SerialPortNumber);
            propertyBag.SetValueWithUnits("SamplingRate", Measurements.Frequency, SamplingRate);
            propertyBag.SetInt("VelocityRange", VelocityRange);
            propertyBag.SetBool("RunAutomatedBeamCheckOnStart", RunAutomatedBeamCheckOnStart);
            propertyBag.SetBool("UsePressureSensor", UsePressureSensor);
            propertyBag.SetInt("PressureSensorCalibrationIntervalMinutes", PressureSensorCalibrationIntervalMinutes);
            propertyBag.SetDouble("SiteLatitude", SiteLatitude);
            propertyBag.SetValueWithUnits("SiteAltitude", Measurements.Elevation, SiteAltitude);
            propertyBag.SetValueWithUnits("Salinity", Measurements.Salinity, Salinity);
            propertyBag.SetValueWithUnits("TemperatureOverride", Measurements.Temperature, TemperatureOverride);
            propertyBag.SetValueWithUnits("SoundSpeedOverride", Measurements.SoundSpeed, SoundSpeedOverride);
            propertyBag.SetValueWithUnits("MountingCorrection", Measurements.FractionDecimal, MountingCorrection);
            propertyBag.SetString("FileLoggingLocation", FileLoggingLocation);
            propertyBag.SetInt("FileLoggingMinutesPerFile", FileLoggingMinutesPerFile);
            propertyBag.SetBool("FileLoggingIntervalSnapping", FileLoggingIntervalSnapping);
            propertyBag.SetString("FieldSeparator", FieldSeparator);
            return propertyBag;
        }

        /// <summary>
        /// Copies all 16 properties over the defaults. A property added to the class must also be
        /// added here, in Serialize and in the PropertyBag constructor, or it falls back to its
        /// default.
        /// </summary>
        public LabAdvConfiguration Clone()
        {
            return new LabAdvConfiguration
            {
                SerialPortNumber = SerialPortNumber,
                SamplingRate = SamplingRate,
                VelocityRange = VelocityRange,
                RunAutomatedBeamCheckOnStart = RunAutomatedBeamCheckOnStart,
                UsePressureSensor = UsePressureSensor,
                PressureSensorCalibrationIntervalMinutes = PressureSensorCalibrationIntervalMinutes,
                SiteLatitude = SiteLatitude,
                SiteAltitude = SiteAltitude,
                Salinity = Salinity,
                TemperatureOverride = TemperatureOverride,
                SoundSpeedOverride = SoundSpeedOverride,
                MountingCorrection = MountingCorrection,
                FileLoggingLocation = FileLoggingLocation,
                FileLoggingMinutesPerFile = FileLoggingMinutesPerFile,
                FileLoggingIntervalSnapping = FileLoggingIntervalSnapping,
                FieldSeparator = FieldSeparator
            };
        }

        /// <summary>
        /// Static entry point to the PropertyBag constructor, used by the dialog model when
        /// loading.
        /// </summary>
        public static LabAdvConfiguration Deserialize(PropertyBag pb)
        {
            return new LabAdvConfiguration(pb);
        }
    }
}
