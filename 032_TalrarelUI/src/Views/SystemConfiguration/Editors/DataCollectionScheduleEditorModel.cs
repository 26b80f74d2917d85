/*
 * Backs the data collection schedule editor and reads its initial values from the device
 * configuration in the system configuration view model's snapshot. The recorder fields share
 * RecorderSettingsChanged, which cross-checks duration against interval, then recomputes the
 * days-remaining text and the battery estimate. The battery fields only recompute the estimate.
 * The start date and time fields are range-checked but have no handler, and AlignSampleToHour
 * controls whether they are visible. DaysRemaining and EstimatedBatteryLife are display strings,
 * either formatted in the current culture or set to the not-available text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;


namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    public class DataCollectionScheduleEditorModel : ControlModelBase
    {
        public DataCollectionScheduleEditorModel(SystemConfigurationViewModel systemConfigurationViewModel) : base(systemConfigurationViewModel.Resolver)
        {
            SystemConfigurationViewModel = systemConfigurationViewModel;
            // Resolved before the fields are built, since RecorderSettingsChanged reads
            // AppContext.FilePath.
            AppContext = Resolver.Resolve<AppContextModel>();

            // Each validator receives a minimum and a maximum. Duration and interval allow 1 to
            // 3600, file size 1 to 1000, and beam check profiles 2 to 9999.
            SampleDuration = new ValidatedInt32(1, 3600, RecorderSettingsChanged);
            SampleInterval = new ValidatedInt32(1, 3600, RecorderSettingsChanged);
            MaxFileSize = new ValidatedInt32(1, 1000, RecorderSettingsChanged);
            RecordBeamCheckProfiles = new ValidatedInt32(2, 9999, RecorderSettingsChanged);
            // Battery values have a lower bound of 0 and no upper bound.
            BatteryVoltage = new ValidatedDouble("F2", false, 0, null, BatterySettingsChanged);
            BatteryCapacity = new ValidatedDouble("F2", false, 0, null, BatterySettingsChanged);

            // Year choices cover only the current and the next calendar year.
            StartDateYear = new ValidatedInt32(DateTime.Now.Year, DateTime.Now.Year + 1);
            StartDateMonth = new ValidatedInt32(1, 12);
            StartDateDay = new ValidatedInt32(1, 31);

            // Time parts use the leading-zero variant of the validator: hours run from 0 to 23,
            // minutes and seconds from 0 to 59.
            StartTimeHour = new ValidatedInt32LeadingZero(0, 23);
            StartTimeMinute = new ValidatedInt32LeadingZero(0, 59);
            StartTimeSecond = new ValidatedInt32LeadingZero(0, 59);

            // This sets the field rather than the property, so the branch below initializes
            // IsStartTimeVisible instead of the setter.
            _alignSampleToHour = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.AlignSampleToHour;
            if (SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.AlignSampleToHour == AlignSampleToHour.DeployStartDateTime)
            {
                _isStartTimeVisible = Visibility.Visible;
            }
            else
            {
                _isStartTimeVisible = Visibility.Collapsed;
            }

            IsIqBoxPresent = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsIqBoxPresent;
            IsIqBoxHas4To20 = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsIqBoxHas4To20;
            _recordAdpFile = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.RecordAdpFile;
            // In service mode both rows are shown; otherwise each one depends on its own flag.
            ShowRecordAdpFile = _recordAdpFile || AppContext.IsServiceModeEnabled;
            ShowRecordBeamCheckProfiles = _recordBeamChecks || AppContext.IsServiceModeEnabled;

            SampleDuration.Value = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.SampleDuration;
            SampleInterval.Value = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.SampleInterval;
            MaxFileSize.Value = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.MaxFileSize;
            BatteryVoltage.Value = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.BatteryVoltage;
            BatteryCapacity.Value = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.BatteryCapacity;

            // The start date defaults to today and the start time to fifteen minutes from now with
            // seconds zeroed, so at 10:50 the time fields show 11:05:00.
            StartDateYear.Value = DateTime.Now.Year;
            StartDateMonth.Value = DateTime.Now.Month;
            StartDateDay.Value = DateTime.Now.Day;
            StartTimeHour.Value = DateTime.Now.AddMinutes(15).Hour;
            StartTimeMinute.Value = DateTime.Now.AddMinutes(15).Minute;
            StartTimeSecond.Value = 0;

            // The three alignment modes are always offered, and the deploy-at-date option is added
            // only for deployable devices.
            AlignSampleList = new List<AlignSampleToHour>
            {
                AlignSampleToHour.DoNotAlign,
                AlignSampleToHour.StartsAtTheTopOfAnHour,
                AlignSampleToHour.EndsAtTheTopOfAnHour
            };
            if (SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsDeployable)
            {
                AlignSampleList.Add(AlignSampleToHour.DeployStartDateTime);
            }
        }

        public SystemConfigurationViewModel SystemConfigurationViewModel { get; private set; }
        public AppContextModel AppContext { get; private set; }

        public ValidatedInt32 SampleDuration { get; private set; }
        public ValidatedInt32 SampleInterval { get; private set; }
        public ValidatedInt32 MaxFileSize { get; private set; }
        public ValidatedInt32 RecordBeamCheckProfiles { get; private set; }

        public ValidatedInt32 StartDateYear { get; private set; }
        public ValidatedInt32 StartDateMonth { get; private set; }
        public ValidatedInt32 StartDateDay { get; private set; }

        public ValidatedInt32LeadingZero StartTimeHour { get; private set; }
        public ValidatedInt32LeadingZero StartTimeMinute { get; private set; }
        public ValidatedInt32LeadingZero StartTimeSecond { get; private set; }

        public ValidatedDouble BatteryVoltage { get; private set; }
        public ValidatedDouble BatteryCapacity { get; private set; }

        public bool IsIqBoxPresent { get; private set; }
        public bool IsIqBoxHas4To20 { get; private set; }
        public RealTimeOutputType RealTimeOutputType { get; private set; }

        public List<AlignSampleToHour> AlignSampleList { get; private set; }

        private AlignSampleToHour _alignSampleToHour;
        public AlignSampleToHour AlignSampleToHour
        {
            get { return _alignSampleToHour; }
            set
            {
                if (_alignSampleToHour == value) return;
                _alignSampleToHour = value;
                NotifyPropertyChanged("AlignSampleToHour");
                // Only the deploy-start option shows the start date and time fields; every other
                // choice collapses them.
                if (_alignSampleToHour == AlignSampleToHour.DeployStartDateTime)
                {
                    IsStartTimeVisible = Visibility.Visible;
                    return;
                }
                IsStartTimeVisible = Visibility.Collapsed;
            }
        }

        private Visibility _isStartTimeVisible;
        /// <summary>
        /// Raises PropertyChanged only on an actual change, so the alignment setter can assign it
        /// freely.
        /// </summary>
        public Visibility IsStartTimeVisible
        {
            get { return _isStartTimeVisible; }
            set
            {
                if (_isStartTimeVisible == value) return;
                _isStartTimeVisible = value;
                NotifyPropertyChanged("IsStartTimeVisible");
            }
        }

        private string _daysRemaining;
        public string DaysRemaining
        {
            get { return _daysRemaining; }
            set
            {
                if (_daysRemaining == value) return;
                _daysRemaining = value;
                NotifyPropertyChanged("DaysRemaining");
            }
        }

        private string _estimatedBatteryLife;
        public string EstimatedBatteryLife
        {
            get { return _estimatedBatteryLife; }
            set
            {
                if (_estimatedBatteryLife == value) return;
                _estimatedBatteryLife = value;
                NotifyPropertyChanged("EstimatedBatteryLife");
            }
        }

        public bool ShowRecordAdpFile { get; private set; }

        public bool ShowRecordBeamCheckProfiles { get; private set; }

        private bool _recordBeamChecks;

        private bool _recordAdpFile;
        public bool RecordAdpFile
        {
            get { return _recordAdpFile; }
            set
            {
                if (_recordAdpFile == value) return;
                _recordAdpFile = value;
                NotifyPropertyChanged("RecordAdpFile");
            }
        }

        ///// Recorder plan and other properties of the members changed
        private void RecorderSettingsChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            // cross validate SampleDuration and SampleInterval
            string crossValidationMessage = SampleDuration.IsValidStandalone && SampleInterval.IsValidStandalone && (SampleDuration.Value > SampleInterval.Value) ? Lang.ValidationError_SampleDurationSampleInterval : null;
            // This runs only when both fields pass their own checks. A duration longer than the
            // interval, such as 120 and 60, puts the same error on both fields, while equal values
            // such as 60 and 60 pass. A null message clears the error. It is set before the
            // estimates below, which test IsValid.
            SampleDuration.SetGlobalErrorMessage(crossValidationMessage);
            SampleInterval.SetGlobalErrorMessage(crossValidationMessage);

            // calculate Days remaining estimate
            if ((AppContext.FilePath == null) && SampleInterval.IsValid && SampleDuration.IsValid)
            {
                // Computed only when AppContext.FilePath is null and both fields are valid. It
                // uses the snapshot's free memory, the interval and duration, the sub-sample
                // interval and the two option flags, and is shown as a grouped whole number.
                // Otherwise the not-available text is shown.
                DaysRemaining = DeviceInfoSnapshot.GetRecorderLifeDays(
                    SystemConfigurationViewModel.DeviceInfoSnapshot.FreeMemoryMegabytes,
                    (double)SampleInterval.Value,
                    SampleDuration.Value,
                    (double)SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.SubSampleInterval,
                    SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.RecordSubsampleProfiles,
                    SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsEliteOptionEnabled
                    ).ToString("N0", NumberFormatInfo.CurrentInfo);
            }
            else
            {
                DaysRemaining = Lang.Common_NotAvailable;
            }

            // calculate estimated battery life
            CalculateEstimatedBatteryLifeInDays();
        }

        /// Recorder battery settings changed
        private void BatterySettingsChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            // Battery edits leave the recorder cross-check alone and only refresh the estimate.
            CalculateEstimatedBatteryLifeInDays();
        }

        private void CalculateEstimatedBatteryLifeInDays()
        {
            // Any invalid or NaN input among duration, interval, voltage and capacity yields the
            // not-available text instead of a number.
            if (!(SampleInterval.IsValid && SampleDuration.IsValid && BatteryVoltage.IsValid && !double.IsNaN(BatteryVoltage.Value) && BatteryCapacity.IsValid && !double.IsNaN(BatteryCapacity.Value)))
            {
                EstimatedBatteryLife = Lang.Common_NotAvailable;
                return;
            }

            // Passes the IQ box flags and RealTimeOutputType along with the four values, then
            // formats the day count as a whole number in the current culture.
            EstimatedBatteryLife = EstimatedBatteryLifeInDays.CalculateEstimatedBatteryLifeInDays(SampleDuration.Value, SampleInterval.Value, BatteryVoltage.Value, BatteryCapacity.Value, IsIqBoxPresent, IsIqBoxHas4To20, RealTimeOutputType).ToString("N0", NumberFormatInfo.CurrentInfo);
        }

        public bool CheckIsValid()
        {
            // Only these five fields decide validity; the start date, start time and beam check
            // profile fields take no part in it.
            return SampleDuration.IsValid && SampleInterval.IsValid && MaxFileSize.IsValid && BatteryVoltage.IsValid && BatteryCapacity.IsValid;
        }
    }
}
