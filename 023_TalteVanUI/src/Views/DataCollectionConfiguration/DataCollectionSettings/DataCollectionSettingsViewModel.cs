/*
 * Holds the data collection settings as editable values for a view. The constructor reads them
 * from a configuration object and turns most of them into formatted display strings through the
 * matching DataCollectionSettingsValidation entries; the sampling rate stays a double. Each
 * property setter passes its value and the property's name, as a string literal, to SetProperty,
 * so renaming a property means changing that literal too. ValidateInput checks the string fields
 * in a fixed order and returns the first failing result. Only when every check passes and
 * saveIfValid is true are the parsed values written back, so the configuration is untouched while
 * input is invalid.
 */
using System;
using TalteVan.Framework.Configuration;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings
{
    /// <summary>
    /// View model backing the <see cref="DataCollectionSettingsView"/>.
    /// </summary>
    public class DataCollectionSettingsViewModel : ModelBase
    {
        /// <summary>
        /// Configuration object given to the constructor; the null initializer is always replaced
        /// there. It is read only in the constructor and written only by ValidateInput when saving.
        /// </summary>
        private readonly TalteVan.Framework.Configuration.DataCollectionConfiguration _configuration = null;
        private string _averagingTime;
        private double _samplingRate;
        private string _salinity;
        private string _temperature;
        private string _soundSpeed;
        private string _mountingCorrection;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataCollectionSettingsViewModel"/> class.
        /// </summary>
        /// <param name="configuration">Configuration model backing this view.</param>
        public DataCollectionSettingsViewModel(TalteVan.Framework.Configuration.DataCollectionConfiguration configuration)
        {
            // A null configuration throws at the next line, because its members are read at once.
            _configuration = configuration;

            // The configuration keeps the averaging time as a TimeSpan; its total seconds (30
            // seconds gives 30.0) go to the validation entry for display, and ValidateInput turns
            // the parsed number back into a TimeSpan with TimeSpan.FromSeconds.
            _averagingTime = DataCollectionSettingsValidation.AveragingTime.ConvertToDisplayUnitAndFormat(_configuration.AveragingTime.TotalSeconds);
            // Copied as a plain double with no formatting; ValidateInput never checks it and saves
            // it as it stands.
            _samplingRate = _configuration.SamplingRate;
            _salinity = DataCollectionSettingsValidation.Salinity.ConvertToDisplayUnitAndFormat(_configuration.Salinity);
            _temperature = DataCollectionSettingsValidation.Temperature.ConvertToDisplayUnitAndFormat(_configuration.Temperature);
            _soundSpeed = DataCollectionSettingsValidation.SoundSpeed.ConvertToDisplayUnitAndFormat(_configuration.SoundSpeed);
            _mountingCorrection = DataCollectionSettingsValidation.MountingCorrection.ConvertToDisplayUnitAndFormat(_configuration.MountingCorrection);
        }

        /// <summary>
        /// Gets/sets averaging time in seconds.
        /// </summary>
        public string AveragingTime
        {
            get
            {
                return _averagingTime;
            }

            set
            {
                // Keeps the raw text as entered; parsing and range checks wait until
                // ValidateInput.
                SetProperty(ref _averagingTime, value, "AveragingTime");
            }
        }

        /// <summary>
        /// Gets/sets the sampling rate.
        /// </summary>
        public double SamplingRate
        {
            get
            {
                return _samplingRate;
            }

            set
            {
                SetProperty(ref _samplingRate, value, "SamplingRate");
            }
        }
        
        /// <summary>
        /// Gets/sets salinity.
        /// </summary>
        public string Salinity
        {
            get
            {
                return _salinity;
            }

            set
            {
                SetProperty(ref _salinity, value, "Salinity");
            }
        }
        
        /// <summary>
        /// Gets/sets temperature.
        /// </summary>
        public string Temperature
        {
            get
            {
                return _temperature;
            }

            set
            {
                SetProperty(ref _temperature, value, "Temperature");
            }
        }
        
        /// <summary>
        /// Gets/sets sound speed.
        /// </summary>
        public string SoundSpeed
        {
            get
            {
                return _soundSpeed;
            }

            set
            {
                SetProperty(ref _soundSpeed, value, "SoundSpeed");
            }
        }
        
        /// <summary>
        /// Gets/sets mounting correction.
        /// </summary>
        public string MountingCorrection
        {
            get
            {
                return _mountingCorrection;
            }

            set
            {
                SetProperty(ref _mountingCorrection, value, "MountingCorrection");
            }
        }

        /// <summary>
        /// Validates the current state of the view.
        /// </summary>
        /// <returns>Null if validation succeeds - otherwise returns the validation result containing
        /// the label of the control and a message describing the error.</returns>
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            // The order of the checks decides which error is reported when several fields are bad:
            // averaging time, salinity, temperature, sound speed, then mounting correction. If
            // both salinity and temperature are invalid, only the salinity result comes back.
            var averagingTimeResult = DataCollectionSettingsValidation.AveragingTime.Validate(_averagingTime);
            if (!averagingTimeResult.IsValid)
            {
                return averagingTimeResult;
            }
            var salinityResult = DataCollectionSettingsValidation.Salinity.Validate(_salinity);
            if (!salinityResult.IsValid)
            {
                return salinityResult;
            }
            var temperatureResult = DataCollectionSettingsValidation.Temperature.Validate(_temperature);
            if (!temperatureResult.IsValid)
            {
                return temperatureResult;
            }
            var soundSpeedResult = DataCollectionSettingsValidation.SoundSpeed.Validate(_soundSpeed);
            if (!soundSpeedResult.IsValid)
            {
                return soundSpeedResult;
            }
            var mountingCorrectionResult = DataCollectionSettingsValidation.MountingCorrection.Validate(_mountingCorrection);
            if (!mountingCorrectionResult.IsValid)
            {
                return mountingCorrectionResult;
            }
            
            // Reached only when all five string fields passed. The values written come from each
            // result's parsed Value, not from the strings held in the fields.
            if (saveIfValid)
            {
                _configuration.AveragingTime = TimeSpan.FromSeconds(averagingTimeResult.Value);
                _configuration.SamplingRate = _samplingRate;
                _configuration.Salinity = salinityResult.Value;
                _configuration.Temperature = temperatureResult.Value;
                _configuration.SoundSpeed = soundSpeedResult.Value;
                _configuration.MountingCorrection = mountingCorrectionResult.Value;
            }
            // Null means the input is valid, whether or not anything was saved.
            return null;
        }
    }
}
