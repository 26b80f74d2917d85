/*
 * Keeps editable copies of the standard settings taken from the view model's device configuration,
 * each wrapped in a validated value with its own limits, plus two plain settings that raise change
 * notifications. The constructor creates every validator first, then loads the current
 * configuration values into them, then builds the list of hour-alignment choices. Sample duration
 * and sample interval share a callback that checks the pair against each other. CheckIsValid
 * gathers the state of all ten validators into one answer.
 */
using System.Collections.Generic;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    /// <summary>
    /// The standard settings of the configuration being edited: file and site names, sampling,
    /// recorder and battery. Limits follow the settings' help texts (file name up to 10 letters or
    /// digits, site and operator names up to 32 characters, comments up to 120).
    /// </summary>
    public class StandardSettingsEditorModel : ControlModelBase
    {
        private bool _recordAdpFile;
        private AlignSampleToHour _alignSampleToHour;

        public StandardSettingsEditorModel(SystemConfigurationViewModel systemConfigurationViewModel)
            : base(systemConfigurationViewModel.Resolver)
        {
            SystemConfigurationViewModel = systemConfigurationViewModel;
            var deviceConfiguration = systemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration;

            // The file name may be empty and holds at most 10 characters, checked against the
            // character set that UiUtilities.GetAsciiCharacters builds for these flags.
            FileName = new ValidatedString(0, 10, UiUtilities.GetAsciiCharacters(true, true, true, false, false).ToCharArray());
            SiteName = new ValidatedString(0, 32);
            OperatorName = new ValidatedString(0, 32);
            Comments = new ValidatedString(0, 120);
            WaterSalinity = new ValidatedDouble("F2", true, 0d, 100d);
            // Duration and interval each range from 1 to 3600 and both call SampleSettingsChanged,
            // so an edit to either one rechecks the pair.
            SampleDuration = new ValidatedInt32(1, 3600, SampleSettingsChanged);
            SampleInterval = new ValidatedInt32(1, 3600, SampleSettingsChanged);
            MaxFileSize = new ValidatedInt32(1, 1000);
            // The battery values have a lower limit of 0 and no upper limit (null).
            BatteryVoltage = new ValidatedDouble("F2", false, 0, null);
            BatteryCapacity = new ValidatedDouble("F2", false, 0, null);

            // Every validator exists before any value is set here; SampleSettingsChanged reads
            // both sample validators, so both have to be created first.
            FileName.Value = deviceConfiguration.FileName;
            SiteName.Value = deviceConfiguration.SiteName;
            OperatorName.Value = deviceConfiguration.OperatorName;
            Comments.Value = deviceConfiguration.Comments;
            WaterSalinity.Value = deviceConfiguration.WaterSalinity;
            SampleDuration.Value = deviceConfiguration.SampleDuration;
            SampleInterval.Value = deviceConfiguration.SampleInterval;
            MaxFileSize.Value = deviceConfiguration.MaxFileSize;
            BatteryVoltage.Value = deviceConfiguration.BatteryVoltage;
            BatteryCapacity.Value = deviceConfiguration.BatteryCapacity;
            // These two settings go straight to their backing fields, so building the model raises
            // no property change notification.
            _recordAdpFile = deviceConfiguration.RecordAdpFile;
            _alignSampleToHour = deviceConfiguration.AlignSampleToHour;

            // Three choices are always offered, and DeployStartDateTime is offered only for a
            // deployable configuration. The stored value is appended when it is missing, so the
            // current selection is always in the list. For example, a configuration that is not
            // deployable but holds DeployStartDateTime still gets it as a fourth entry.
            AlignSampleList = new List<AlignSampleToHour>
            {
                AlignSampleToHour.DoNotAlign,
                AlignSampleToHour.StartsAtTheTopOfAnHour,
                AlignSampleToHour.EndsAtTheTopOfAnHour
            };
            if (deviceConfiguration.IsDeployable)
            {
                AlignSampleList.Add(AlignSampleToHour.DeployStartDateTime);
            }
            if (!AlignSampleList.Contains(_alignSampleToHour))
            {
                AlignSampleList.Add(_alignSampleToHour);
            }
        }

        public SystemConfigurationViewModel SystemConfigurationViewModel { get; private set; }

        public ValidatedString FileName { get; private set; }
        public ValidatedString SiteName { get; private set; }
        public ValidatedString OperatorName { get; private set; }
        public ValidatedString Comments { get; private set; }
        public ValidatedDouble WaterSalinity { get; private set; }
        public ValidatedInt32 SampleDuration { get; private set; }
        public ValidatedInt32 SampleInterval { get; private set; }
        public ValidatedInt32 MaxFileSize { get; private set; }
        public ValidatedDouble BatteryVoltage { get; private set; }
        public ValidatedDouble BatteryCapacity { get; private set; }

        public List<AlignSampleToHour> AlignSampleList { get; private set; }

        public bool RecordAdpFile
        {
            get { return _recordAdpFile; }
            set
            {
                // An unchanged value returns early, so bindings get no notification for it.
                if (_recordAdpFile == value) return;
                _recordAdpFile = value;
                NotifyPropertyChanged("RecordAdpFile");
            }
        }

        public AlignSampleToHour AlignSampleToHour
        {
            get { return _alignSampleToHour; }
            set
            {
                // An unchanged value returns early here too, so no notification is raised.
                if (_alignSampleToHour == value) return;
                _alignSampleToHour = value;
                NotifyPropertyChanged("AlignSampleToHour");
            }
        }

        public bool CheckIsValid()
        {
            // Returns true only when all ten validators report IsValid; any single failing one
            // makes the whole set invalid.
            return FileName.IsValid && SiteName.IsValid && OperatorName.IsValid && Comments.IsValid && WaterSalinity.IsValid
                && SampleDuration.IsValid && SampleInterval.IsValid && MaxFileSize.IsValid && BatteryVoltage.IsValid && BatteryCapacity.IsValid;
        }

        private void SampleSettingsChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            // The pair is compared only when both values pass their own limits. Duration 600 with
            // interval 300 gives the error message, while 300 with 600, or two equal values, give
            // null. If either value fails its own limits, the message is also null.
            string crossValidationMessage = SampleDuration.IsValidStandalone && SampleInterval.IsValidStandalone && (SampleDuration.Value > SampleInterval.Value) ? Lang.ValidationError_SampleDurationSampleInterval : null;
            // The same message goes to both validators, so the pair is flagged together and
            // cleared together.
            SampleDuration.SetGlobalErrorMessage(crossValidationMessage);
            SampleInterval.SetGlobalErrorMessage(crossValidationMessage);
        }
    }
}
