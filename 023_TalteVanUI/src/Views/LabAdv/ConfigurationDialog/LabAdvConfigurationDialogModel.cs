/*
 * Backs the LabAdv configuration dialog. The constructor loads the last saved configuration from
 * LabAdvUtilities.LastConfigurationPath, or uses defaults if loading throws. It then builds one
 * input field per setting, each with its allowed options or range, and copies the loaded values
 * into them. Two handlers keep the fields consistent while the dialog is open: the sampling rate
 * decides which of two velocity-range fields is visible, and the pressure-sensor switch shows or
 * hides its dependent fields. ValidateAndSave validates the visible fields and, only when all
 * pass, writes their values into the same LabAdvConfiguration instance and saves it to that path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.UI.Views.LabAdv.Data;
using TalteVan.Units;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.UI.Views.LabAdv.ConfigurationDialog
{
    public class LabAdvConfigurationDialogModel : ModelBase
    {
        public LabAdvConfigurationDialogModel()
        {
            // Prepares the folder of the configuration path up front, so the save at the end of
            // ValidateAndSave targets the same path the load below reads.
            GlobalUtilities.CreateFolderForFileIfNeeded(LabAdvUtilities.LastConfigurationPath);
            
            // Any exception from reading or parsing the stored file is swallowed and the default
            // configuration is used instead.
            try
            {
                _configuration = LabAdvConfiguration.Deserialize(new PropertyBag(LabAdvUtilities.LastConfigurationPath));
            }
            catch
            {
                _configuration = new LabAdvConfiguration();
            }

            // Maps each port name to its number. Names starting with COM in any case yield the
            // digits after it, so "COM12" gives 12 and "com3" gives 3; other names, or a suffix
            // that is not an integer, yield -1.
            List<int> serialPortNumbers = SerialPort.GetPortNames()
                                                    .Select(serialPortName => serialPortName.StartsWith("COM", StringComparison.OrdinalIgnoreCase)
                                                                                  ? (int.TryParse(serialPortName.Substring(3), NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out int comPort)
                                                                                         ? comPort
                                                                                         : -1)
                                                                                  : -1)
                                                    .ToList();
            // With no ports reported, COM1 to COM256 are offered so that a port can still be
            // chosen.
            if (!serialPortNumbers.Any())
                serialPortNumbers = Enumerable.Range(1, 256).ToList();
            
            int initialPort = _configuration.SerialPortNumber;
            bool initialPortPresent = serialPortNumbers.Contains(initialPort);

            // A saved port that is not currently present is still listed so the loaded value can
            // be shown; -1, the default for no port, is not added. Example: ports COM3 and COM7
            // with saved port 5 give the list 3, 5, 7, where 5 carries the not-present label.
            if (!initialPortPresent && initialPort >= 0)
                serialPortNumbers.Add(initialPort);
            
            SerialPortNumber = new SelectionField<int>(Lang.PC_Connect_SerialPort,
                                                       from p in serialPortNumbers.OrderBy(p => p)
                                                       select new SelectionFieldItem<int>(p, "COM" + p.ToString(NumberFormatInfo.InvariantInfo) + (!initialPortPresent && p == initialPort ? " (" + Lang.PC_LabAdv_Configuration_SerialPortNotPresent + ")" : "")));

            // Rejects the missing saved port, so the user must pick a present one before saving;
            // when the saved port was found, every listed entry passes this check.
            SerialPortNumber.AdditionalValidation = (field, value) =>
            {
                if (!initialPortPresent && SerialPortNumber.SelectedNativeValue == initialPort)
                    return Lang.HH_Validation_InvalidValue;

                return null;
            };
            
            SamplingRate = new SelectionField<double>(Lang.PC_LabAdv_Configuration_SamplingRate + " (" + MeasurementTypeImplementations.FrequencyMeasurementType.HertzUnit.Abbreviation + ")",
                                                      from r in new[] { 1d, 2, 5, 10 }
                                                      select new SelectionFieldItem<double>(r, r.ToString("R", NumberFormatInfo.CurrentInfo)));

            // Two velocity-range fields share one setting. Index 0 is the auto range, which only
            // the with-auto field offers, and SamplingRateOnPropertyChanged decides which of the
            // two is shown.
            VelocityRangeWithoutAuto = new SelectionField<int>(Lang.PC_LabAdv_Configuration_VelocityRange, Enumerable.Range(1, 5).Select(ix => new SelectionFieldItem<int>(ix, LabAdvVelocityRangeHelper.GetName(ix))));
            VelocityRangeWithAuto = new SelectionField<int>(Lang.PC_LabAdv_Configuration_VelocityRange, Enumerable.Range(0, 6).Select(ix => new SelectionFieldItem<int>(ix, LabAdvVelocityRangeHelper.GetName(ix))));
            
            // Subscribed before any values are loaded, then run once directly with a null property
            // name to set the initial visibility of the two velocity-range fields.
            SamplingRate.PropertyChanged += SamplingRateOnPropertyChanged;
            SamplingRateOnPropertyChanged(null, new PropertyChangedEventArgs(null));
            
            RunAutomatedBeamCheckOnStart = new BoolSelectionField(Lang.PC_LabAdv_Configuration_RunAutomatedBeamCheckOnStart, Lang.SS_Common_Yes, Lang.SS_Common_No);
            
            UsePressureSensor = new BoolSelectionField(Lang.HH_ApplicationSettings_UsePressureSensor, Lang.SS_Common_Yes, Lang.SS_Common_No);
            // This handler touches PressureSensorCalibrationIntervalMinutes, SiteLatitude and
            // SiteAltitude, so the sensor value must not be set before those fields are created
            // below.
            UsePressureSensor.PropertyChanged += UsePressureSensorChanged;
            
            PressureSensorCalibrationIntervalMinutes = new SelectionField<int>(
                                                       Lang.HH_ApplicationSettings_AirPressureCalibrationPeriod + " (" + MeasurementTypeImplementations.TimeSpanMeasurementType.MinuteUnit.Abbreviation + ")",
                                                       from pcim in new[] { 5, 10, 15, 20, 30, 45, 60 }
                                                       select new SelectionFieldItem<int>(pcim, pcim.ToString(NumberFormatInfo.InvariantInfo)));
            
            // Latitude is limited to -90..90 and shown with up to two decimals; the altitude,
            // salinity, temperature and sound-speed fields likewise get the min and max passed
            // here.
            SiteLatitude = new DoubleTextField(Lang.PC_LabAdv_Configuration_SiteLatitude, "0.##", true, -90, 90);
            SiteAltitude = new MeasurementValueTextField(Lang.PC_LabAdv_Configuration_SiteAltitude, Measurements.Elevation, true, -413, 8848);
            Salinity = new MeasurementValueTextField(Lang.SS_Measurements_Salinity, Measurements.Salinity, true, 0, 42);
            TemperatureOverride = new MeasurementValueTextField(Lang.PC_LabAdv_Configuration_TemperatureOverride, Measurements.Temperature, false, -5, 50);
            SoundSpeedOverride = new MeasurementValueTextField(Lang.PC_LabAdv_Configuration_SoundSpeedOverride, Measurements.SoundSpeed, false, 1400, 1580);
            // Zero is rejected on top of the -1.1..1.1 range, so a factor such as -1 or 0.95
            // passes but "0" or "0.00" fails. Text is parsed in the current culture; text that
            // does not parse is left to the field's own validation.
            MountingCorrection = new MeasurementValueTextField(Lang.HH_Configuration_DataCollection_MountingCorrection, Measurements.FractionDecimal, true, -1.1, 1.1)
                                 {
                                     AdditionalValidation = (inputField, value) =>
                                     {
                                        if (double.TryParse(inputField.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out double f) && f == 0)
                                            return Lang.HH_Validation_InvalidValue;
                                        return null;
                                     }
                                 };
            
            // Checked against the file system each time the field validates, so a folder deleted
            // after loading makes the saved path invalid.
            FileLoggingLocation = new StringTextField(Lang.PC_LabAdv_Configuration_FileLoggingLocation, 1, false)
                             {
                                 AdditionalValidation = (inputField, value) =>
                                 {
                                     if (!System.IO.Directory.Exists(inputField.Text))
                                         return Lang.HH_Validation_InvalidValue;
                                     return null;
                                 }
                             };
            
            FileLoggingMinutesPerFile = new SelectionField<int>(
                                       Lang.PC_LabAdv_Configuration_LoggingDurationPerFile + " (" + MeasurementTypeImplementations.TimeSpanMeasurementType.MinuteUnit.Abbreviation + ")",
                                       from flmpf in new[] { 1, 2, 5, 10, 15, 20, 30, 45, 60 }
                                       select new SelectionFieldItem<int>(flmpf, flmpf.ToString(NumberFormatInfo.InvariantInfo)));

            FileLoggingIntervalSnapping = new BoolSelectionField(Lang.PC_LabAdv_Configuration_LoggingIntervalSnapping, Lang.SS_Common_Yes, Lang.SS_Common_No);

            // The native value is the separator character itself, and that character is what gets
            // stored in the configuration.
            FieldSeparator = new SelectionField<string>(Lang.PC_LabAdv_Configuration_FieldSeparator, new[] {
                                                        new SelectionFieldItem<string>(",", Lang.PC_LabAdv_Configuration_FieldSeparator_Comma),
                                                        new SelectionFieldItem<string>(";", Lang.PC_LabAdv_Configuration_FieldSeparator_Semicolon),
                                                        new SelectionFieldItem<string>("\t", Lang.PC_LabAdv_Configuration_FieldSeparator_Tab) });

            // Loaded values are copied in only after every field and handler exists, so the change
            // handlers above never reach a field that is still unset.
            SerialPortNumber.SelectedNativeValue = _configuration.SerialPortNumber;
            SamplingRate.SelectedNativeValue = _configuration.SamplingRate;
            VelocityRangeWithAuto.SelectedNativeValue = _configuration.VelocityRange;
            // The without-auto field has no index 0, so a saved auto range shows as range 1 there.
            // Both fields get the loaded value because the sampling-rate assignment just above may
            // already have switched which one is visible.
            VelocityRangeWithoutAuto.SelectedNativeValue = _configuration.VelocityRange == 0 ? 1 : _configuration.VelocityRange;
            RunAutomatedBeamCheckOnStart.SelectedNativeValue = _configuration.RunAutomatedBeamCheckOnStart;
            UsePressureSensor.SelectedNativeValue = _configuration.UsePressureSensor;
            PressureSensorCalibrationIntervalMinutes.SelectedNativeValue = _configuration.PressureSensorCalibrationIntervalMinutes;
            SiteLatitude.SetNativeValue(_configuration.SiteLatitude);
            SiteAltitude.SetNativeValue(_configuration.SiteAltitude);
            Salinity.SetNativeValue(_configuration.Salinity);
            TemperatureOverride.SetNativeValue(_configuration.TemperatureOverride);
            SoundSpeedOverride.SetNativeValue(_configuration.SoundSpeedOverride);
            MountingCorrection.SetNativeValue(_configuration.MountingCorrection);
            FileLoggingLocation.SetNativeValue(_configuration.FileLoggingLocation);
            FileLoggingMinutesPerFile.SelectedNativeValue = _configuration.FileLoggingMinutesPerFile;
            FileLoggingIntervalSnapping.SelectedNativeValue = _configuration.FileLoggingIntervalSnapping;
            FieldSeparator.SelectedNativeValue = _configuration.FieldSeparator;
            
            // Applied explicitly so the dependent fields' visibility matches the loaded sensor
            // setting whether or not the assignment above raised a change.
            UsePressureSensorChanged(null, null);
        }

        /// <summary>
        /// Loaded once in the constructor and updated in place by ValidateAndSave; readonly fixes
        /// only the reference, and its properties still change.
        /// </summary>
        private readonly LabAdvConfiguration _configuration;

        /// <summary>
        /// At 5 Hz or less the auto range is offered. Switching carries the current choice over to
        /// the newly visible field, except that auto (0) cannot move to the without-auto field,
        /// which then keeps its previous value. Example: at 10 Hz with range 3, choosing 2 Hz shows
        /// the with-auto field set to 3; choosing auto there and then 10 Hz shows the without-auto
        /// field still on 3.
        /// </summary>
        private void SamplingRateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GlobalUtilities.StringIsNullEmptyOrValue(e.PropertyName, "SelectedNativeValue"))
            {
                if (SamplingRate.SelectedNativeValue <= 5)
                {
                    // The IsVisible checks copy only from the field the user was actually looking
                    // at, not from a stale hidden one.
                    if (VelocityRangeWithoutAuto.IsVisible)
                        VelocityRangeWithAuto.SelectedNativeValue = VelocityRangeWithoutAuto.SelectedNativeValue;
                    
                    VelocityRangeWithAuto.IsVisible = true;
                    VelocityRangeWithoutAuto.IsVisible = false;
                }
                else
                {
                    if (VelocityRangeWithAuto.IsVisible && VelocityRangeWithAuto.SelectedNativeValue != 0)
                        VelocityRangeWithoutAuto.SelectedNativeValue = VelocityRangeWithAuto.SelectedNativeValue;
                    
                    VelocityRangeWithAuto.IsVisible = false;
                    VelocityRangeWithoutAuto.IsVisible = true;
                }
            }
        }
        
        /// <summary>
        /// Hidden fields are skipped by ValidateAndSave, and their values are not written back.
        /// </summary>
        private void UsePressureSensorChanged(object sender, PropertyChangedEventArgs e)
        {
            PressureSensorCalibrationIntervalMinutes.IsVisible = UsePressureSensor.SelectedNativeValue;
            SiteLatitude.IsVisible = UsePressureSensor.SelectedNativeValue;
            SiteAltitude.IsVisible = UsePressureSensor.SelectedNativeValue;
        }

        public SelectionField<int> SerialPortNumber { get; private set; }
        public SelectionField<double> SamplingRate { get; private set; }
        public SelectionField<int> VelocityRangeWithoutAuto { get; private set; }
        public SelectionField<int> VelocityRangeWithAuto { get; private set; }
        public SelectionField<bool> RunAutomatedBeamCheckOnStart { get; private set; }
        public SelectionField<bool> UsePressureSensor { get; private set; }
        public SelectionField<int> PressureSensorCalibrationIntervalMinutes { get; private set; }
        public DoubleTextField SiteLatitude { get; private set; }
        public MeasurementValueTextField SiteAltitude { get; private set; }
        public MeasurementValueTextField Salinity { get; private set; }
        public MeasurementValueTextField TemperatureOverride { get; private set; }
        public MeasurementValueTextField SoundSpeedOverride { get; private set; }
        public MeasurementValueTextField MountingCorrection { get; private set; }
        public StringTextField FileLoggingLocation { get; private set; }
        public SelectionField<int> FileLoggingMinutesPerFile { get; private set; }
        public BoolSelectionField FileLoggingIntervalSnapping { get; private set; }
        public SelectionField<string> FieldSeparator { get; private set; }

        /// <summary>
        /// Validates every visible field even after a failure, so each one shows its own state, but
        /// returns the first failure found. Hidden fields have their validation cleared so that
        /// stale errors do not linger. On failure nothing in the configuration changes and nothing
        /// is saved.
        /// </summary>
        public ValidationResult ValidateAndSave()
        {
            ValidationResult failedValidation = null;
            
            foreach (IInputField inputField in this.GetInputFields())
            {
                if (!inputField.IsVisible)
                {
                    inputField.ClearValidation();
                    continue;
                }
                
                if (!inputField.Validate())
                    failedValidation = failedValidation ?? inputField.LastValidation;
            }
            
            if (failedValidation != null)
                return failedValidation;

            // Most values come from LastValidation, the result that Validate just produced in the
            // loop above.
            _configuration.SerialPortNumber = SerialPortNumber.LastValidation.Value;
            _configuration.SamplingRate = SamplingRate.LastValidation.Value;
            // The visible field holds the effective velocity range, so auto (0) is saved only when
            // the with-auto field is shown.
            _configuration.VelocityRange = VelocityRangeWithAuto.IsVisible ? VelocityRangeWithAuto.SelectedNativeValue : VelocityRangeWithoutAuto.SelectedNativeValue;
            _configuration.RunAutomatedBeamCheckOnStart = RunAutomatedBeamCheckOnStart.SelectedNativeValue;
            _configuration.UsePressureSensor = UsePressureSensor.SelectedNativeValue;
            // Skipped when the sensor is off, because these fields were hidden and not validated;
            // their loaded values are kept and saved unchanged.
            if (UsePressureSensor.SelectedNativeValue)
            {
                _configuration.PressureSensorCalibrationIntervalMinutes = PressureSensorCalibrationIntervalMinutes.SelectedNativeValue;
                _configuration.SiteLatitude = SiteLatitude.LastValidation.Value;
                _configuration.SiteAltitude = SiteAltitude.LastValidation.Value;
            }
            _configuration.Salinity = Salinity.LastValidation.Value;
            _configuration.TemperatureOverride = TemperatureOverride.LastValidation.Value;
            _configuration.SoundSpeedOverride = SoundSpeedOverride.LastValidation.Value;
            _configuration.MountingCorrection = MountingCorrection.LastValidation.Value;
            _configuration.FileLoggingLocation = FileLoggingLocation.LastValidation.Value;
            _configuration.FileLoggingMinutesPerFile = FileLoggingMinutesPerFile.LastValidation.Value;
            _configuration.FileLoggingIntervalSnapping = FileLoggingIntervalSnapping.LastValidation.Value;
            _configuration.FieldSeparator = FieldSeparator.LastValidation.Value;

            // Saves to the same path the constructor read, so the next dialog opens with these
            // values.
            _configuration.Serialize().Save(LabAdvUtilities.LastConfigurationPath);

            return ValidationResult.DefaultSuccessContextValidation;
        }

        /// <summary>
        /// Returns the dialog's own instance, not a copy. After a successful ValidateAndSave it
        /// holds the saved values, otherwise the loaded ones, and any change a caller makes also
        /// changes the model's state; Clone gives an independent copy.
        /// </summary>
        public LabAdvConfiguration GetLastValidatedConfiguration()
        {
            return _configuration;
        }
    }
}
