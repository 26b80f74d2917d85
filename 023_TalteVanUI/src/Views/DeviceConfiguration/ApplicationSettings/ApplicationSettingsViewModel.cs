/*
 * Lets the user edit application settings: the constructor copies the current values from
 * AppSettings and FrameworkSettings into fields, the bound properties change only those fields,
 * and ValidateInput checks the text input and, when asked, writes every field back, saves, and
 * reapplies GPS power. Nothing reaches the settings until ValidateInput runs with saveIfValid set
 * and validation passes.
 */
using System;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Units;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DeviceConfiguration.ApplicationSettings
{
    public class ApplicationSettingsViewModel : ModelBase
    {
        private UnitType _units;
        private WadingRod _wadingRod;
        private FileNamingConvention _fileNamingConvention;
        private DataFoldersOrganization _dataFoldersOrganization;
        private GpsMode _gpsMode;
        private bool _usePressureSensor;
        /// <summary>
        /// Kept as display text in the current display unit so the user can type it; it is only
        /// parsed in ValidateInput.
        /// </summary>
        private string _probeOffsetFromWadingRodBottom;
        private TimeSpan _airPressureCalibrationPeriod;

        public ApplicationSettingsViewModel()
        {
            _units = AppSettings.Units;
            _wadingRod = AppSettings.WadingRod;
            _fileNamingConvention = AppSettings.FileNamingConvention;
            _dataFoldersOrganization = AppSettings.DataFoldersOrganization;

            _gpsMode = FrameworkSettings.GpsMode;
            _usePressureSensor = FrameworkSettings.UsePressureSensor;
            _probeOffsetFromWadingRodBottom =
                ApplicationSettingsValidation.ProbeOffsetFromWadingRodBottom.ConvertToDisplayUnitAndFormat(
                    FrameworkSettings.ProbeOffsetFromWadingRodBottom);
            _airPressureCalibrationPeriod = FrameworkSettings.AirPressureCalibrationPeriod;

            // If the stored period is not one of the offered options, the first option is selected
            // instead, so the initial value is one the list offers.
            if (!FrameworkSettings.AirPressureCalibrationPeriodOptions.Contains(_airPressureCalibrationPeriod))
            {
                _airPressureCalibrationPeriod = FrameworkSettings.AirPressureCalibrationPeriodOptions.First();
            }
        }

        public UnitType Units
        {
            get { return _units; }
            set { SetProperty(ref _units, value); }
        }

        public WadingRod WadingRod
        {
            get { return _wadingRod; }
            set { SetProperty(ref _wadingRod, value); }
        }

        public FileNamingConvention FileNamingConvention
        {
            get { return _fileNamingConvention; }
            set { SetProperty(ref _fileNamingConvention, value); }
        }

        public DataFoldersOrganization DataFoldersOrganization
        {
            get { return _dataFoldersOrganization; }
            set { SetProperty(ref _dataFoldersOrganization, value); }
        }

        public GpsMode GpsMode
        {
            get { return _gpsMode; }
            set { SetProperty(ref _gpsMode, value); }
        }

        public bool UsePressureSensor
        {
            get { return _usePressureSensor; }
            set { SetProperty(ref _usePressureSensor, value); }
        }

        public string ProbeOffsetFromWadingRodBottom
        {
            get { return _probeOffsetFromWadingRodBottom; }
            set { SetProperty(ref _probeOffsetFromWadingRodBottom, value); }
        }

        public TimeSpan AirPressureCalibrationPeriod
        {
            get { return _airPressureCalibrationPeriod; }
            set { SetProperty(ref _airPressureCalibrationPeriod, value); }
        }

        public IValidationResult ValidateInput(bool saveIfValid)
        {
            /*
             * You need to validate everything before saving anything.
             * We don't want to save anything if it's all not valid.
             */

            ValidationResult<double> probeOffsetFromWadingRodBottom = null;
            // The probe offset is only parsed when the pressure sensor is on; with it off, the
            // text is not checked, the variable stays null and the stored offset is left
            // unchanged.
            if (_usePressureSensor)
            {
                probeOffsetFromWadingRodBottom =
                    ApplicationSettingsValidation.ProbeOffsetFromWadingRodBottom.Validate(
                        _probeOffsetFromWadingRodBottom);
                if(!probeOffsetFromWadingRodBottom.IsValid)
                {
                    return probeOffsetFromWadingRodBottom;
                }
            }

            // Settings are assigned one by one here only after the probe offset check, the only
            // input check in this method, has passed.
            if(saveIfValid)
            {
                AppSettings.Units = _units;
                // Records the default display units of the chosen unit system for the next
                // application run.
                Measurements.SaveDisplayUnitsForNextApplicationRun(
                    MeasurementDisplayDefaults.GetDefaultUnits(_units));
                AppSettings.WadingRod = _wadingRod;
                AppSettings.FileNamingConvention = _fileNamingConvention;
                AppSettings.DataFoldersOrganization = _dataFoldersOrganization;

                FrameworkSettings.GpsMode = _gpsMode;
                FrameworkSettings.UsePressureSensor = _usePressureSensor;
                // Null here means the pressure sensor is off, so the previous offset is kept.
                if (probeOffsetFromWadingRodBottom != null)
                {
                    FrameworkSettings.ProbeOffsetFromWadingRodBottom = probeOffsetFromWadingRodBottom.Value;
                }
                FrameworkSettings.AirPressureCalibrationPeriod = _airPressureCalibrationPeriod;

                // Called once after every setting above has been assigned.
                AppSettings.Save();

                // Runs only on save, after the new GPS mode has been stored.
                AppContext.HardwareManager.PowerModuleAndGpsDriver.EnsureGpsPowerProperlyConfigured();
            }

            // Null tells the caller that validation passed, whether or not anything was saved.
            return null;
        }
    }
}
