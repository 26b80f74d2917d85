/*
 * Copies the connected instrument's configuration into editable validated values, showing
 * temperatures and sound speed in the display units of PresentationConstants, and writes them back
 * in SaveConfigurationSettings. Both the constructor and the save reach the configuration through
 * DeviceConfiguration, which follows the current connection on every access, so both need a
 * connection and the save changes that configuration object in place. Every value written passes
 * through Changed, which sets SettingsChanged on a difference. The water temperature and sound
 * speed are written only in the User and Fixed modes.
 */
using System;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Dialogs.ModifySystemConfigurationSettings
{
    /// <summary>
    /// The advanced settings of the connected instrument: warning limits, water detection,
    /// pressure adjustment, cell data recording, and water temperature and sound speed. Saving
    /// writes them into the instrument's configuration and tells whether anything changed; the
    /// main window then sends the configuration to the instrument.
    /// </summary>
    public sealed class ModifySystemConfigurationSettingsDialogModel : ControlModelBase, IDisposable
    {
        /// <summary>
        /// The constructor sets these backing fields directly, with no change notification; the
        /// property setters below notify only on a real change.
        /// </summary>
        private IqTemperatureMode _waterTemperatureMode;
        private IqSoundSpeedMode _waterSoundSpeedMode;

        public ModifySystemConfigurationSettingsDialogModel(IResolver resolver)
            : base(resolver)
        {
            AppContext = Resolver.Resolve<AppContextModel>();
            var config = DeviceConfiguration;

            // Each validator gets its limits before the configuration is copied in. The last two
            // arguments are the lower and upper limit, and null leaves that side open.
            VerticalBeamPercentGood = new ValidatedDouble("F0", true, 0d, 100d);
            MaxHoursNoPressureAdjust = new ValidatedInt32(0, null);
            MaximumSystemTiltWarning = new ValidatedDouble("F1", true, 0d, 90d);
            MaximumSystemTiltChangeWarning = new ValidatedDouble("F1", true, 0d, 90d);
            // Temperature limits are fixed at -10 and 80 in base units and converted, so they
            // match the values as displayed.
            MaximumTemperatureWarning = new ValidatedDouble("F2", true, PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(-10d), PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(80d));
            MinimumTemperatureWarning = new ValidatedDouble("F2", true, PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(-10d), PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(80d));
            MaximumBeamSnrDifferenceWarning = new ValidatedDouble("F1", true, 0d, null);
            WaterDetectionMethod = new ValidatedInt32(0, null);
            WaterDetectionSnr = new ValidatedInt32(0, null);
            RecordSubsampleProfiles = new ValidatedInt32(0, null);
            WaterUserTemperature = new ValidatedDouble("F2", false, PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(-10d), PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(80d));
            // Sound speed limits are 1 and 1900 in base units, with the upper limit cut to a whole
            // number in display units.
            WaterFixedSoundSpeed = new ValidatedDouble("F0", false, PresentationConstants.VelocityUnit.ConvertFromBaseUnit(1d), (int)PresentationConstants.VelocityUnit.ConvertFromBaseUnit(1900d));

            VerticalBeamPercentGood.Value = config.VerticalBeamPercentGood;
            MaxHoursNoPressureAdjust.Value = config.MaxHoursNoPressureAdjust;
            MaximumSystemTiltWarning.Value = config.MaximumSystemTiltWarning;
            MaximumSystemTiltChangeWarning.Value = config.MaximumSystemTiltChangeWarning;
            // Temperatures are shown in the display unit; SaveConfigurationSettings converts them
            // back with ConvertToBaseUnit before comparing.
            MaximumTemperatureWarning.Value = PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(config.MaximumTemperatureWarning);
            MinimumTemperatureWarning.Value = PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(config.MinimumTemperatureWarning);
            MaximumBeamSnrDifferenceWarning.Value = config.MaximumBeamSnrDifferenceWarning;
            WaterDetectionMethod.Value = config.WaterDetectionMethod;
            WaterDetectionSnr.Value = config.WaterDetectionSnr;
            RecordSubsampleProfiles.Value = config.RecordSubsampleProfiles;
            // The user temperature is loaded whatever the mode, so switching to User starts from
            // the instrument's current value.
            WaterUserTemperature.Value = PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(config.WaterTemperature);
            // The cast truncates: a display value of 1482.9 shows as 1482.
            WaterFixedSoundSpeed.Value = (int)PresentationConstants.VelocityUnit.ConvertFromBaseUnit(config.WaterSoundSpeed);
            // These modes go to the fields directly, with no notification.
            _waterTemperatureMode = config.WaterTemperatureMode;
            _waterSoundSpeedMode = config.WaterSoundSpeedMode;
        }

        public AppContextModel AppContext { get; private set; }

        public DeviceConfiguration DeviceConfiguration
        {
            // Read through the connection on each access, so the save writes into whatever
            // configuration the connection holds then.
            get { return AppContext.Connection.DeviceInfo.DeviceConfiguration; }
        }

        public ValidatedDouble VerticalBeamPercentGood { get; private set; }
        public ValidatedInt32 MaxHoursNoPressureAdjust { get; private set; }
        public ValidatedDouble MaximumSystemTiltWarning { get; private set; }
        public ValidatedDouble MaximumSystemTiltChangeWarning { get; private set; }
        public ValidatedDouble MaximumTemperatureWarning { get; private set; }
        public ValidatedDouble MinimumTemperatureWarning { get; private set; }
        public ValidatedDouble MaximumBeamSnrDifferenceWarning { get; private set; }
        public ValidatedInt32 WaterDetectionMethod { get; private set; }
        public ValidatedInt32 WaterDetectionSnr { get; private set; }
        public ValidatedInt32 RecordSubsampleProfiles { get; private set; }
        public ValidatedDouble WaterUserTemperature { get; private set; }
        public ValidatedDouble WaterFixedSoundSpeed { get; private set; }

        /// <summary>
        /// Enum.GetValues builds a new array listing every mode on each call, for the choice lists.
        /// </summary>
        public Array WaterTemperatureModes
        {
            get { return Enum.GetValues(typeof(IqTemperatureMode)); }
        }

        public Array WaterSoundSpeedModes
        {
            get { return Enum.GetValues(typeof(IqSoundSpeedMode)); }
        }

        public IqTemperatureMode WaterTemperatureMode
        {
            get { return _waterTemperatureMode; }
            set
            {
                // Equal values are ignored, so bindings see no notification that changes nothing.
                if (_waterTemperatureMode == value) return;
                _waterTemperatureMode = value;
                NotifyPropertyChanged("WaterTemperatureMode");
            }
        }

        public IqSoundSpeedMode WaterSoundSpeedMode
        {
            get { return _waterSoundSpeedMode; }
            set
            {
                if (_waterSoundSpeedMode == value) return;
                _waterSoundSpeedMode = value;
                NotifyPropertyChanged("WaterSoundSpeedMode");
            }
        }

        /// <summary>
        /// True after SaveConfigurationSettings when any setting differs from what the instrument
        /// had.
        /// </summary>
        public bool SettingsChanged { get; private set; }

        /// <summary>
        /// Writes the edited values into the instrument's configuration (temperatures and sound
        /// speed back in base units).
        /// </summary>
        public void SaveConfigurationSettings()
        {
            var config = DeviceConfiguration;
            // The flag is reset at the start, so it tells only whether this save changed
            // something; a second save with no edits leaves it false.
            SettingsChanged = false;

            // Every field is assigned even when unchanged; Changed only records the difference.
            // Example: 80 kept as 80 leaves the flag alone, 80 set to 90 sets it.
            config.VerticalBeamPercentGood = Changed(config.VerticalBeamPercentGood, VerticalBeamPercentGood.Value);
            config.MaxHoursNoPressureAdjust = Changed(config.MaxHoursNoPressureAdjust, MaxHoursNoPressureAdjust.Value);
            config.MaximumSystemTiltWarning = Changed(config.MaximumSystemTiltWarning, MaximumSystemTiltWarning.Value);
            config.MaximumSystemTiltChangeWarning = Changed(config.MaximumSystemTiltChangeWarning, MaximumSystemTiltChangeWarning.Value);
            // The comparison is done in base units, after converting the displayed value back.
            config.MaximumTemperatureWarning = Changed(config.MaximumTemperatureWarning, PresentationConstants.TemperatureUnit.ConvertToBaseUnit(MaximumTemperatureWarning.Value));
            config.MinimumTemperatureWarning = Changed(config.MinimumTemperatureWarning, PresentationConstants.TemperatureUnit.ConvertToBaseUnit(MinimumTemperatureWarning.Value));
            config.MaximumBeamSnrDifferenceWarning = Changed(config.MaximumBeamSnrDifferenceWarning, MaximumBeamSnrDifferenceWarning.Value);
            config.WaterDetectionMethod = Changed(config.WaterDetectionMethod, WaterDetectionMethod.Value);
            config.WaterDetectionSnr = Changed(config.WaterDetectionSnr, WaterDetectionSnr.Value);
            config.RecordSubsampleProfiles = Changed(config.RecordSubsampleProfiles, RecordSubsampleProfiles.Value);
            config.WaterTemperatureMode = Changed(config.WaterTemperatureMode, WaterTemperatureMode);
            // In other modes the edited user temperature is discarded and is not counted as a
            // change.
            if (WaterTemperatureMode == IqTemperatureMode.User)
            {
                config.WaterTemperature = Changed(config.WaterTemperature, PresentationConstants.TemperatureUnit.ConvertToBaseUnit(WaterUserTemperature.Value));
            }
            config.WaterSoundSpeedMode = Changed(config.WaterSoundSpeedMode, WaterSoundSpeedMode);
            if (WaterSoundSpeedMode == IqSoundSpeedMode.Fixed)
            {
                // Rounded to a whole base-unit value: 1482.6 becomes 1483, and Math.Round's
                // default rounding to even turns 1482.5 into 1482.
                config.WaterSoundSpeed = Changed(config.WaterSoundSpeed, (int)Math.Round(PresentationConstants.VelocityUnit.ConvertToBaseUnit(WaterFixedSoundSpeed.Value)));
            }
        }

        /// <summary>
        /// Compares with object.Equals, so values must match exactly. It always returns newValue
        /// and only ever sets SettingsChanged, never clears it.
        /// </summary>
        private T Changed<T>(T oldValue, T newValue)
        {
            if (!Equals(oldValue, newValue))
            {
                SettingsChanged = true;
            }
            return newValue;
        }

        public void Dispose()
        {
        }
    }
}
