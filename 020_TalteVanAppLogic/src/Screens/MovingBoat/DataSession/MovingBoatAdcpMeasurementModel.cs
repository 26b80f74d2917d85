/*
 * Models one moving-boat ADCP measurement, either loaded from a stored session or recorded live
 * from the instrument, plus a stationary summary variant built from station data. Live recording
 * works through the RealTimeCurrentStep setter, which starts the sampling driver, and a background
 * polling thread, which passes each read sample to AddRealTimeSample on the dispatcher. Stored
 * measurements keep only their sample configuration and summary until LoadSamples reads the raw
 * data and builds a MovingBoatCalculationsHelper. Samples, calculations and display data are
 * replaced together through SetSamples and ReinitializeDisplayData. Configuration edits raise
 * ConfigurationDataChanged and set HasUnsavedChanges, which SaveChanges or CommitRealTimeSamples
 * later clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;
using AdcpMeasurementType = TalteVan.Framework.Data.SessionStorage.AdcpMeasurementType;
using AdcpMeasurementStorageInfo = TalteVan.Framework.Data.SessionStorage.AdcpMeasurementStorageInfo;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    /// <summary>
    /// Holds one measurement's samples, setup, calculations and display data, and exposes them to
    /// the screens as bindable properties.
    /// </summary>
    public class MovingBoatAdcpMeasurementModel : ScreenModelBase, IDisposable
    {
        /// <summary>
        /// Opens a stored measurement by id; its samples stay unloaded until LoadSamples is called.
        /// </summary>
        public static MovingBoatAdcpMeasurementModel LoadExisting(
            MovingBoatDataSessionModel dataSession,
            string adcpMeasurementId) =>
            new MovingBoatAdcpMeasurementModel(
                false,
                dataSession,
                adcpMeasurementId,
                null,
                null);

        /// <summary>
        /// Starts a live measurement of the given type, based on a copy of the given setup; a null
        /// type makes the constructor throw.
        /// </summary>
        public static MovingBoatAdcpMeasurementModel CreateNew(
            MovingBoatDataSessionModel dataSession,
            AdcpMeasurementType realTimeAdcpMeasurementType,
            TransectSetup realTimeTransectSetup) =>
            new MovingBoatAdcpMeasurementModel(
                true,
                dataSession,
                null,
                realTimeAdcpMeasurementType,
                realTimeTransectSetup);

        /// <summary>
        /// Set by NotifyConfigurationDataChanged and cleared by SaveChanges, CommitRealTimeSamples
        /// and DiscardRealTimeSamples.
        /// </summary>
        private bool _hasUnsavedChanges;

        private TransectSetup _transectSetup;
        /// <summary>
        /// Setup as it was when the data was collected; loaded from storage, or set to the live
        /// setup when recording ends.
        /// </summary>
        private TransectSetup _originalFieldTransectSetup;

        private ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> _samples;
        /// <summary>
        /// Stored per-sample configuration, used while _samples is null; LoadSamples consumes it
        /// and sets it to null, and UnloadSamples fills it again.
        /// </summary>
        private ReadOnlyCollection<MovingBoatSampleConfiguration> _unloadedSamplesConfiguration;
        /// <summary>
        /// Stored summary that Summary falls back to while no calculations exist.
        /// </summary>
        private AdcpMeasurementSummary _unloadedSummary;

        private bool _isRealTime;
        private bool _isRunning;
        private bool _isInternalBleConnectionUsed;
        private bool _isEnabledInSessionSummary;
        /// <summary>
        /// The step that incoming live samples are tagged with; Idle means the polling thread
        /// ignores the driver's samples.
        /// </summary>
        private MovingBoatSampleType _realTimeCurrentStep = MovingBoatSampleType.Idle;
        public MovingBoatSampleType RealTimeNextStep { get; private set; } = MovingBoatSampleType.Preview;
        /// <summary>
        /// NaN and Invalid are the values passed to the driver when recording starts, unless a
        /// caller sets other locks first.
        /// </summary>
        public double StationaryDataCollectionDepthLock { get; set; } = double.NaN;
        public ProfileType StationaryDataCollectionProfileTypeLock { get; set; } = ProfileType.Invalid;

        private MovingBoatCalculationsHelper _calculations;
        private MovingBoatDisplayDataModel _displayData;
        private DisplayDataVisibility _displayDataVisibility;

        /// <summary>
        /// Minus one means no sample is selected.
        /// </summary>
        private int _selectedSampleIndex = -1;
        private AdcpSessionInfo _adcpSessionInfo;

        /// <summary>
        /// Created on entering the Preview step and disposed by the polling thread's finally block
        /// once IsRealTime turns false.
        /// </summary>
        private AdcpSamplingDriver _realTimeSamplingDriver;
        private bool _isRealTimeAutoEdgeProcessingEnabled = true;

        private bool _isDisposed;

        private MovingBoatAdcpMeasurementModel(
            bool createNew,
            MovingBoatDataSessionModel dataSession,
            string existingAdcpMeasurementId,
            AdcpMeasurementType? realTimeAdcpMeasurementType,
            TransectSetup realTimeTransectSetup) : base("")
        {
            // A newly created measurement is always live; a loaded one never is.
            _isRealTime = createNew;
            DataSession = dataSession;
            QCWarnings = new MovingBoatQCWarningsModel(this);
            IsStationarySummary = false;
            if (_isRealTime)
            {
                // Live measurements need a type to build their id, so a null type is rejected.
                if (realTimeAdcpMeasurementType == null)
                    throw new InvalidOperationException();

                AdcpMeasurementType = realTimeAdcpMeasurementType.Value;
                // The new id is built from the current UTC time and a local yyyyMMddHHmmss
                // timestamp, and the display name is derived back from that id.
                AdcpMeasurementId = dataSession.RawSession.GenerateNewAdcpMeasurementId(
                    AdcpMeasurementType, DateTime.UtcNow, DateTime.Now.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo));
                AdcpMeasurementDisplayName = new AdcpMeasurementStorageInfo(AdcpMeasurementId)
                    .DisplayName;
                _adcpSessionInfo = AppLogicContext.Connection.ConnectionDriver.AdcpSessionInfo;
                // Copies the template setup, stamped with the current software info, the connected
                // system's info and its compass calibration.
                _transectSetup = realTimeTransectSetup
                    .CloneWithChanges(SoftwareInformation.CreateWithCurrentInfo(), _adcpSessionInfo.SystemInfo, null, null,
                        C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(_adcpSessionInfo, false));
                // Only Transect measurements are included in the session summary by default.
                _isEnabledInSessionSummary = (AdcpMeasurementType == AdcpMeasurementType.Transect);
                _isInternalBleConnectionUsed = AppLogicContext.Connection.IsInternalBleConnectionUsed;
                // Starts with an empty sample list, so SamplesLoaded is true from the outset for
                // live measurements.
                SetSamples(new ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel>(), true);
            }
            else
            {
                AdcpMeasurementId = existingAdcpMeasurementId;
                // Type and display name are both derived from the stored id.
                AdcpMeasurementType = new AdcpMeasurementStorageInfo(AdcpMeasurementId).MeasurementType;
                AdcpMeasurementDisplayName = new AdcpMeasurementStorageInfo(AdcpMeasurementId)
                    .DisplayName;
                var adcpMeasurementConfiguration = DataSession.RawSession.GetAdcpMeasurementConfiguration(AdcpMeasurementId);
                _transectSetup = adcpMeasurementConfiguration.Setup;
                OriginalFieldTransectSetup = DataSession.RawSession.GetAdcpMeasurementOriginalFieldConfiguration(AdcpMeasurementId).Setup;
                // A stored flag is honoured only for Transect measurements; other types are always
                // excluded from the summary.
                _isEnabledInSessionSummary = adcpMeasurementConfiguration.IsEnabledInSessionSummary
                                             && (AdcpMeasurementType == AdcpMeasurementType.Transect);
                _isInternalBleConnectionUsed = adcpMeasurementConfiguration.IsInternalBleConnectionUsed;
                _unloadedSamplesConfiguration = adcpMeasurementConfiguration.SampleConfigurations;
                _unloadedSummary = adcpMeasurementConfiguration.Summary;
            }

            Title = AdcpMeasurementDisplayName;
            DisplayDataVisibility = new DisplayDataVisibility(this);
            if (_isRealTime)
            {
                // Polls the driver every 500 ms for as long as IsRealTime stays true; every change
                // to model state is marshalled to the dispatcher, so samples are added on the UI
                // thread.
                new Thread(
                    () =>
                    {
                        try
                        {
                            int missingSamplesCounter = 0;
                            while (IsRealTime)
                            {
                                Thread.Sleep(500);
                                if (_realTimeSamplingDriver != null)
                                {
                                    // The driver may replace its session info object, for example
                                    // after reconnecting; AdcpSessionInfo's setter then re-stamps
                                    // the setup.
                                    if (!ReferenceEquals(_adcpSessionInfo, _realTimeSamplingDriver.AdcpSessionInfo))
                                    {
                                        PlatformUtilities.DispatcherInvoke(() =>
                                            AdcpSessionInfo = _realTimeSamplingDriver.AdcpSessionInfo);
                                    }
                                    if (_realTimeSamplingDriver.IsSampling && (_realTimeCurrentStep != MovingBoatSampleType.Idle))
                                    {
                                        // Counts consecutive empty polls; more than two in a row,
                                        // about 1.5 seconds without data, clears IsRunning, and
                                        // the next successful read sets it again.
                                        if (!_realTimeSamplingDriver.CheckHasPendingSamples())
                                        {
                                            PlatformUtilities.DispatcherInvoke(() =>
                                            {
                                                missingSamplesCounter++;
                                                if (missingSamplesCounter > 2)
                                                    IsRunning = false;
                                            });
                                            continue;
                                        }
                                        PlatformUtilities.DispatcherInvoke(() =>
                                        {
                                            // The measurement may have been committed or discarded
                                            // between the poll and the dispatcher running this, so
                                            // it is checked again before and during the batch.
                                            if (!_isRealTime)
                                                return;
                                            var pendingSamples =
                                                _realTimeSamplingDriver.ReadSamples();
                                            if (!pendingSamples.Any())
                                                return;
                                            missingSamplesCounter = 0;
                                            IsRunning = true;
                                            foreach (var s in pendingSamples)
                                            {
                                                if (!_isRealTime)
                                                    return;
                                                var sampleType =
                                                    _realTimeCurrentStep; // Make a copy back before processing, since the samples are processed on a different thread....
                                                AddRealTimeSample(s, sampleType);
                                            }
                                        });
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Runs when the loop ends or fails, so the driver is always released;
                            // with the disconnect setting on, clearing the connection driver also
                            // resets the instrument link.
                            PlatformUtilities.DispatcherInvoke(
                                () =>
                                {
                                    _realTimeSamplingDriver?.Dispose();
                                    _realTimeSamplingDriver = null;
                                    if (AppLogicSettings.DisconnectFromInstrumentAfterEachOperation)
                                        AppLogicContext.Connection.ConnectionDriver = null; // Stop samples + reset connection
                                });
                        }
                    })
                { IsBackground = true }.Start();
            }
        }

        public MovingBoatDataSessionModel DataSession { get; }

        /// <summary>
        /// Offset of the data collection's local time from UTC, in hours.
        /// </summary>
        public double DataCollectionUtcTimeOffset => DataSession.RawSession.Properties.DataCollectionLocalTimeUtcOffset.TotalHours;
        public AdcpMeasurementType AdcpMeasurementType { get; }
        public MovingBoatQCWarningsModel QCWarnings { get; }

        public string AdcpMeasurementId { get; }
        public string AdcpMeasurementDisplayName { get; }

        /// <summary>
        /// Setting this to false ends the polling thread's loop and makes the model behave as a
        /// stored measurement.
        /// </summary>
        public bool IsRealTime
        {
            get
            {
                return _isRealTime;
            }
            set
            {
                SetProperty(ref _isRealTime, value);
            }
        }

        public bool IsRealTimeAutoEdgeProcessingEnabled
        {
            get
            {
                return _isRealTimeAutoEdgeProcessingEnabled;
            }
            set
            {
                SetProperty(ref _isRealTimeAutoEdgeProcessingEnabled, value);
            }
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                SetProperty(ref _isRunning, value);
            }
        }

        public bool IsInternalBleConnectionUsed
        {
            get
            {
                return _isInternalBleConnectionUsed;
            }
            private set
            {
                SetProperty(ref _isInternalBleConnectionUsed, value);
            }
        }

        public bool IsEnabledInSessionSummary
        {
            get
            {
                return _isEnabledInSessionSummary;
            }
            // Marks unsaved changes only when the value really changes.
            set
            {
                if (SetProperty(ref _isEnabledInSessionSummary, value))
                    NotifyConfigurationDataChanged();
            }
        }

        public AdcpSessionInfo AdcpSessionInfo
        {
            get
            {
                return _adcpSessionInfo;
            }
            // Ignores assignments of the same object; while live, a new session info rebuilds the
            // setup from the new system and compass info through the TransectSetup setter.
            private set
            {
                if (!SetProperty(ref _adcpSessionInfo, value))
                    return;

                if (_isRealTime)
                {
                    TransectSetup = _transectSetup.CloneWithChanges(SoftwareInformation.CreateWithCurrentInfo(), _adcpSessionInfo.SystemInfo, null, null,
                        C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(_adcpSessionInfo, false));
                }
            }
        }

        /// <summary>
        /// Pulls the current session info from the app's connection driver, which applies the setup
        /// refresh above when it differs.
        /// </summary>
        public void UpdateAdcpSessionInfoFromConnectionDriver()
        {
            AdcpSessionInfo = AppLogicContext.Connection.ConnectionDriver.AdcpSessionInfo;
        }

        public MovingBoatSampleType RealTimeCurrentStep
        {
            get
            {
                return _realTimeCurrentStep;
            }
            // Changing the step drives the live sampling. Leaving Preview discards the preview
            // samples and calculations; entering Preview creates a driver and starts sampling with
            // the setup's salinity, temperature, sound speed and advanced settings; leaving
            // Preview for another step calls StartRecordingAfterNoRecordingSamplingStarted on that
            // same driver with the stationary depth and profile-type locks. Entering a later step
            // without passing through Preview creates no driver.
            set
            {
                if (_realTimeCurrentStep == value)
                    return;

                var prevSampleType = _realTimeCurrentStep;
                _realTimeCurrentStep = value;

                if (_isRealTime)
                {
                    if (prevSampleType == MovingBoatSampleType.Preview)
                    {
                        SelectedSampleIndex = -1;
                        SetSamples(new ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel>(), true);
                    }

                    if (_realTimeCurrentStep == MovingBoatSampleType.Preview)
                    {
                        _realTimeSamplingDriver = AppLogicContext.Connection.ConnectionDriver.CreateSamplingDriver();
                        _realTimeSamplingDriver.StartSampling(new AdcpSamplingConfiguration(false,
                            TransectSetup.SystemConfiguration.Salinity,
                            TransectSetup.SystemConfiguration.TemperatureOverride,
                            TransectSetup.SystemConfiguration.SoundSpeedOverride,
                            TransectSetup.AdvancedDataCollectionSettings));
                    }
                    else if (prevSampleType == MovingBoatSampleType.Preview)
                    {
                        _realTimeSamplingDriver.StartRecordingAfterNoRecordingSamplingStarted(
                                StationaryDataCollectionDepthLock, StationaryDataCollectionProfileTypeLock);
                    }
                }

                RealTimeNextStep = GetRealTimeNextStep();

                // Both counters restart with each step. With SMBA settings active and the new step
                // Smba they start at 1, otherwise at 0.
                RealTimeCurrentStepSampleCount = (DataSession.ActiveSmbaDataCollectionSettings == null)
                    || (_realTimeCurrentStep != MovingBoatSampleType.Smba)
                    ? 0 : 1;
                RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount = RealTimeCurrentStepSampleCount;

                // Visibility is rebuilt so the screen shows the panels that fit the new step.
                DisplayDataVisibility = new DisplayDataVisibility(this);
                NotifyPropertyChanged(nameof(RealTimeCurrentStep));
                NotifyPropertyChanged(nameof(RealTimeNextStep));
                NotifyPropertyChanged(nameof(RealTimeCurrentStepSampleCount));
                NotifyPropertyChanged(nameof(RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount));
            }
        }

        /// <summary>
        /// Gives the step that follows the current one. Idle, or a stored measurement, gives Idle.
        /// Smba and Stationary measurements go Preview to Smba, then Idle. Transect measurements go
        /// Preview, StartEdge, TransectSection, EndEdge, then Idle; any other step gives Idle.
        /// </summary>
        private MovingBoatSampleType GetRealTimeNextStep()
        {
            if (!_isRealTime)
                return MovingBoatSampleType.Idle;
            if (_realTimeCurrentStep == MovingBoatSampleType.Idle)
                return MovingBoatSampleType.Idle;
            if (_realTimeCurrentStep == MovingBoatSampleType.Idle)
                return MovingBoatSampleType.Preview;
            switch (AdcpMeasurementType)
            {
                case AdcpMeasurementType.Smba:
                    return _realTimeCurrentStep == MovingBoatSampleType.Preview 
                        ? MovingBoatSampleType.Smba : MovingBoatSampleType.Idle;
                case AdcpMeasurementType.Stationary:
                    return _realTimeCurrentStep == MovingBoatSampleType.Preview
                        ? MovingBoatSampleType.Smba : MovingBoatSampleType.Idle;
                case AdcpMeasurementType.Transect:
                    switch (_realTimeCurrentStep)
                    {
                        case MovingBoatSampleType.Preview:
                            return MovingBoatSampleType.StartEdge;
                        case MovingBoatSampleType.StartEdge:
                            return MovingBoatSampleType.TransectSection;
                        case MovingBoatSampleType.TransectSection:
                            return MovingBoatSampleType.EndEdge;
                        case MovingBoatSampleType.EndEdge:
                            return MovingBoatSampleType.Idle;
                        default:
                            return MovingBoatSampleType.Idle;
                    }
                default:
                    return MovingBoatSampleType.Idle;
            }
        }

        public int RealTimeCurrentStepSampleCount { get; private set; }
        public int RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount { get; private set; }

        public TransectSetup TransectSetup
        {
            get
            {
                return _transectSetup;
            }
            // Setups whose compact serialized forms match are treated as equal and ignored, so an
            // equal-content copy neither marks unsaved changes nor triggers reprocessing.
            set
            {
                if (_transectSetup.Serialize().ToCompactString() == value.Serialize().ToCompactString())
                    return;

                if (!SetProperty(ref _transectSetup, value))
                    return;

                if (_isRealTime)
                {
                    // Store this value because some samples can be created before a discharge measurement setup is created
                    //  (edge/background/etc samples created before the instrument is even connected to the app)
                    DataSession.RawSession.SetTransectSetupTemplate(_transectSetup);
                }

                // With samples loaded, every sample is recalculated with the new setup and the
                // views are refreshed; without them only the configuration event fires.
                if (_calculations != null)
                {
                    _calculations.UpdateTransectSetup(_transectSetup);
                    NotifySamplesChanged();
                    NotifySummaryChanged();
                    ReinitializeDisplayData();
                }

                NotifyConfigurationDataChanged();
            }
        }

        public TransectSetup OriginalFieldTransectSetup
        {
            get
            {
                return _originalFieldTransectSetup;
            }
            private set
            {
                SetProperty(ref _originalFieldTransectSetup, value);
            }
        }

        public ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> Samples => _samples;
        /// <summary>
        /// Swapping the sample list notifies SamplesLoaded only when the reference changes. When
        /// resetCalculations is true, the calculations are dropped so the next sample builds new
        /// ones. Display data is always rebuilt, and a null list leaves no display data.
        /// </summary>
        private void SetSamples(ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> samples, bool resetCalculations = true)
        {
            if (SetProperty(ref _samples, samples))
                NotifyPropertyChanged(nameof(SamplesLoaded));
            if (resetCalculations)
                _calculations = null;
            ReinitializeDisplayData();
        }

        public int SelectedSampleIndex
        {
            get
            {
                return _selectedSampleIndex;
            }
            // Keeps the QC warning selection in step with the sample selection when not live, and
            // for stationary review refreshes the BLE flag from the selected station's stored
            // data.
            set
            {
                if (!SetProperty(ref _selectedSampleIndex, value))
                    return;

                if (_samples == null)
                    return;
                var selectedSample = (_selectedSampleIndex < 0 || _selectedSampleIndex >= _samples.Count)
                    ? null : _samples[_selectedSampleIndex];
                if (selectedSample == null)
                    return;
                
                if (this.QCWarnings == null || DisplayData?.QCWarningsItems == null)
                    return;
                
                var selectedQCWarningItem = (this.QCWarnings.SelectedQCWarningIndex < 0 || this.QCWarnings.SelectedQCWarningIndex >= DisplayData.QCWarningsItems.Count)
                    ? null : DisplayData.QCWarningsItems[this.QCWarnings.SelectedQCWarningIndex];
                // Nothing more is done when the selected warning already belongs to this sample,
                // so a user's chosen warning stays selected.
                if ((selectedQCWarningItem != null) 
                    && (selectedQCWarningItem.SampleNumber != null)
                    && (selectedQCWarningItem.SampleNumber == selectedSample.SampleNumber))
                {
                    return;
                }
                if (IsRealTime)
                    return;
                
                // Selects the first warning for the sample, then walks forward over items that
                // belong to the same sample or have no sample number, and ends on the last
                // matching item. Example: items [S3, none, S3, S4] with S3 selected start at 0,
                // skip 1 and end at 2.
                var selectedQCWarningIndex = DisplayData.QCWarningsItems.FirstIndexOf(
                    qci => qci.SampleNumber == selectedSample.SampleNumber);
                this.QCWarnings.SelectedQCWarningIndex = selectedQCWarningIndex;
                if (selectedQCWarningIndex >= 0)
                {
                    int firstWarningIndex = selectedQCWarningIndex;
                    for (int i = selectedQCWarningIndex; 
                        ((i + 1) < DisplayData.QCWarningsItems.Count) 
                         && (DisplayData.QCWarningsItems[i + 1].SampleNumber == null || (DisplayData.QCWarningsItems[i + 1].SampleNumber == selectedSample.SampleNumber)); 
                        i++)
                    {
                        if (DisplayData.QCWarningsItems[i + 1].SampleNumber == selectedSample.SampleNumber)
                            firstWarningIndex = i + 1;
                    }
                    if (firstWarningIndex != selectedQCWarningIndex)
                        this.QCWarnings.SelectedQCWarningIndex = firstWarningIndex;
                }

                if (StationarySession == null)
                    return;
                if (StationarySession.IsDataCollection)
                    return;

                // Station order is assumed to match sample order, as the stationary constructor
                // builds one sample per station in sequence.
                string existingSampleAdcpDataId = StationarySession.Stations[SelectedSampleIndex].Station.AdcpDataId;
                if (string.IsNullOrEmpty(existingSampleAdcpDataId))
                    return;

                IsInternalBleConnectionUsed = StationarySession.RawSession
                    .GetAdcpMeasurementConfiguration(existingSampleAdcpDataId).IsInternalBleConnectionUsed;
            }
        }

        /// <summary>
        /// Live figures when samples are loaded, otherwise the stored summary, or null when neither
        /// exists.
        /// </summary>
        public AdcpMeasurementSummary Summary => _calculations?.TransectSummary ?? _unloadedSummary;
        public bool SamplesLoaded => _samples != null;

        public RiverSystem GetRiverSystem() => _calculations?.RiverSystem;

        public bool HasUnsavedChanges
        {
            get
            {
                return _hasUnsavedChanges;
            }
            set
            {
                SetProperty(ref _hasUnsavedChanges, value);
            }
        }

        public MovingBoatDisplayDataModel DisplayData
        {
            get
            {
                return _displayData;
            }
            private set
            {
                // The previous display data is disposed before the new one is stored.
                if (_displayData == value)
                    return;
                _displayData?.Dispose();
                SetProperty(ref _displayData, value);
            }
        }

        public DisplayDataVisibility DisplayDataVisibility
        {
            get
            {
                return _displayDataVisibility;
            }
            private set
            {
                SetProperty(ref _displayDataVisibility, value);
            }
        }

        public event EventHandler<MovingBoatAdcpMeasurementConfigurationDataChangedEventArgs>
            ConfigurationDataChanged;
        /// <summary>
        /// Every configuration change marks the measurement unsaved before listeners are told.
        /// </summary>
        public void NotifyConfigurationDataChanged()
        {
            HasUnsavedChanges = true;
            ConfigurationDataChanged?.Invoke(this, new MovingBoatAdcpMeasurementConfigurationDataChangedEventArgs(this));
        }

        /// <summary>
        /// Rebuilds the display data from the current samples. While live, the existing QC warning
        /// items are carried over to the new display data when there are any, so warnings already
        /// shown are not lost.
        /// </summary>
        public void ReinitializeDisplayData()
        {
            if (IsRealTime)
            {
                var reviewedQc = new ObservableCollection<MovingBoatQCWarningsItemModel>();
                if (DisplayData?.QCWarningsItems != null)
                    reviewedQc = DisplayData.QCWarningsItems;
                DisplayData = _samples == null ? null : new MovingBoatDisplayDataModel(this);
                if ((DisplayData != null) && (reviewedQc.Count > 0))
                    DisplayData.QCWarningsItems = reviewedQc;
            }
            else
            {
                DisplayData = Samples == null ? null : new MovingBoatDisplayDataModel(this);
            }
        }

        /// <summary>
        /// Reads the stored raw samples once; does nothing while live or when already loaded.
        /// </summary>
        public void LoadSamples()
        {
            if (_isRealTime)
                return;
            if (_samples != null)
                return;

            AdcpData adcpData;
            try
            {
                // Tries the YDFF data first; if reading it fails or it holds fewer samples than
                // the stored configuration, it falls back to the JSON log.
                using (var stream = DataSession.RawSession.GetAdcpMeasurementYdffDataStream(AdcpMeasurementId))
                    adcpData = AdcpDataReader.LoadFromYdff(stream, true, ProfileType.Invalid);
                var samples = adcpData.Samples.ToList();
                if (_unloadedSamplesConfiguration.Any())
                {
                    // Drops leading raw samples numbered below the first configured sample, so the
                    // two lists line up by index. Example: configuration starting at sample 5 with
                    // raw samples 3, 4, 5, 6 leaves 5, 6.
                    while (samples.Any() && (samples.First().SampleNumber < _unloadedSamplesConfiguration.First().SampleNumber))
                        samples.RemoveAt(0);
                }
                if (_unloadedSamplesConfiguration.Count > samples.Count)
                    throw new IOException("Mismatched sample count");
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            {
                using (var stream = DataSession.RawSession.GetAdcpMeasurementJsonLogDataStream(AdcpMeasurementId))
                    adcpData = AdcpDataReader.LoadFromJsonLog(stream, true);
            }

            // The trim and count check run again on whichever source was finally read, so a short
            // JSON log also fails.
            var rawSamples = adcpData.Samples.ToList();
            if (_unloadedSamplesConfiguration.Any())
            {
                while (rawSamples.Any() && (rawSamples.First().SampleNumber < _unloadedSamplesConfiguration.First().SampleNumber))
                    rawSamples.RemoveAt(0);
            }
            if (_unloadedSamplesConfiguration.Count > rawSamples.Count)
                throw new InvalidDataException("Mismatched sample count");

            // Pairs each stored configuration with the raw sample at the same index after
            // trimming.
            var newSamples = new ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel>(
                _unloadedSamplesConfiguration.Select((us, ix) => new MovingBoatSampleModel(this, rawSamples[ix], us)));
            foreach (var s in newSamples)
                s.ConfigurationDataChanged += SampleConfigurationDataChanged;
            // Set before the calculations are created so the model shows the session info of the
            // stored data; a stored measurement does not re-stamp its setup.
            AdcpSessionInfo = adcpData.AdcpSessionInfo;
            _calculations = new MovingBoatCalculationsHelper(_transectSetup, adcpData.AdcpSessionInfo.RiverSystem);
            _calculations.AddSamples(newSamples.Select(s => s.RiverData));
            _unloadedSamplesConfiguration = null;
            _unloadedSummary = null;

            // false keeps the calculations just built.
            SetSamples(newSamples, false);

            NotifySummaryChanged();
            // Selecting the last sample also syncs the QC warning selection.
            if (_samples.Count > 0)
                SelectedSampleIndex = _samples.Count - 1;
        }

        /// <summary>
        /// An edit to one stored sample can affect the others, so all samples are reprocessed
        /// before the change is recorded.
        /// </summary>
        private void SampleConfigurationDataChanged(object sender, MovingBoatSampleConfigurationDataChangedEventArgs e)
        {
            ReprocessAllSamples();
            NotifyConfigurationDataChanged();
        }

        /// <summary>
        /// Without loaded calculations there is nothing to reprocess.
        /// </summary>
        public void ReprocessAllSamples()
        {
            if (_calculations != null)
            {
                _calculations.ReprocessAllSamples();
                NotifySamplesChanged();
                NotifySummaryChanged();
            }
        }

        /// <summary>
        /// Frees the loaded samples while keeping their configuration and summary, so Summary and a
        /// later LoadSamples still work. Assumes calculations exist whenever samples do.
        /// </summary>
        public void UnloadSamples()
        {
            if (_samples == null)
                return;

            _unloadedSamplesConfiguration = GetRawSampleConfiguration();
            _unloadedSummary = _calculations.TransectSummary;

            SetSamples(null);
            
            NotifySummaryChanged();
        }

        /// <summary>
        /// Refreshes every binding on each sample from startIndex onward.
        /// </summary>
        private void NotifySamplesChanged(int startIndex = 0)
        {
            for (var i = startIndex; i < _samples.Count; i++)
                _samples[i].NotifyAllPropertiesChanged();
        }

        private void NotifySummaryChanged()
        {
            NotifyPropertyChanged(nameof(Summary));
        }

        /// <summary>
        /// Builds the storable configuration from the current state; a measurement with no samples
        /// cannot be stored and throws.
        /// </summary>
        internal MovingBoatAdcpMeasurementConfiguration ToRawConfiguration()
        {
            if (Samples.Count == 0)
                throw new InvalidOperationException("No Data");
            return new MovingBoatAdcpMeasurementConfiguration(AdcpMeasurementId, _transectSetup, _isEnabledInSessionSummary,
                _calculations.TransectSummary, GetRawSampleConfiguration(), _isInternalBleConnectionUsed);
        }

        /// <summary>
        /// Only samples that are not missing and not Preview samples are stored, so preview data
        /// never reaches the saved configuration.
        /// </summary>
        internal ReadOnlyCollection<MovingBoatSampleConfiguration> GetRawSampleConfiguration() =>
            new ReadOnlyCollection<MovingBoatSampleConfiguration>(_samples.Where(s => !s.IsMissing)
                .Where(s => s.SampleType != MovingBoatSampleType.Preview)
                .Select(s => s.ToRawSampleConfiguration())
                .ToArray());

        /// <summary>
        /// Writes the configuration only when there are unsaved changes, skipping the write when
        /// the session returns the same object.
        /// </summary>
        internal void SaveChanges()
        {
            if (!_hasUnsavedChanges)
                return;
            var oldConfiguration = DataSession.RawSession.GetAdcpMeasurementConfiguration(AdcpMeasurementId);
            var newConfiguration = ToRawConfiguration();
            if (!ReferenceEquals(oldConfiguration, newConfiguration))
                DataSession.RawSession.SaveAdcpMeasurementConfiguration(AdcpMeasurementId, newConfiguration);
            HasUnsavedChanges = false;
        }

        /// <summary>
        /// Stops the driver while keeping its data, stores the measurement with that data, then
        /// deletes the driver's temporary files even if storing fails. Turning IsRealTime off
        /// afterwards ends the polling thread, which disposes the driver.
        /// </summary>
        internal void CommitRealTimeSamples()
        {
            if (!_isRealTime)
                throw new InvalidOperationException("Not a real-time measurement");

            var samplesSession = _realTimeSamplingDriver.StopSampling(false);
            var newConfiguration = ToRawConfiguration();
            try
            {
                DataSession.RawSession.AddNewMovingBoatAdcpMeasurement(AdcpMeasurementId, newConfiguration, samplesSession);
            }
            finally
            {
                samplesSession.DiscardFiles(true); // This guarantees that the temporary files will be cleaned up
            }

            OriginalFieldTransectSetup = _transectSetup;
            IsRealTime = false;
            HasUnsavedChanges = false;
        }

        /// <summary>
        /// Abandons live data: stops sampling if it is still running and leaves the model as a
        /// stored measurement with no unsaved changes.
        /// </summary>
        internal void DiscardRealTimeSamples()
        {
            if (!_isRealTime)
                throw new InvalidOperationException("Not a real-time measurement");

            if (_realTimeSamplingDriver?.IsSampling ?? false)
                _realTimeSamplingDriver.StopSampling(true);

            OriginalFieldTransectSetup = _transectSetup;
            IsRealTime = false;
            HasUnsavedChanges = false;
        }

        //Continuously called every time we get new sample from instrument - either a new Ensemble
        //within current step or our first ensemble for a new step
        public void AddRealTimeSample(
            SampleDetails adcpDriverSample,
            MovingBoatSampleType sampleType)
        {
            if (!_isRealTime)
                return;

            // Sample types must never go backwards; they are compared by their enum values.
            var currentLastSample = _samples.LastOrDefault();
            if (currentLastSample != null && currentLastSample.SampleType > sampleType)
                throw new InvalidOperationException("Samples not in proper order (SampleType)");
            
            var newSample = new MovingBoatSampleModel(
                this, adcpDriverSample.RiverSample, new MovingBoatSampleConfiguration(
                    adcpDriverSample.RiverSample.SampleNumber, sampleType, true, new int[0]));
            // The first sample after Preview starts a new run, so it is checked only against
            // itself.
            if (currentLastSample?.SampleType == MovingBoatSampleType.Preview && sampleType != MovingBoatSampleType.Preview)
                currentLastSample = null;
            // A sample must not be numbered below the previous one plus one; gaps are allowed.
            // Example: after sample 41, number 40 throws and 45 is accepted.
            int expectedSampleNumber = (currentLastSample != null)
                ? currentLastSample.SampleNumber + 1 
                : newSample.SampleNumber;
            if (newSample.SampleNumber < expectedSampleNumber)
            {
                throw new InvalidOperationException("Issue with the instrument firmware detected: sample numbers arrived out of order!\r\nNew Sample Number: " + newSample.SampleNumber.ToString(NumberFormatInfo.InvariantInfo) + ", Expected Sample Number: " + expectedSampleNumber.ToString(DateTimeFormatInfo.InvariantInfo));
            }

            // Live sample edits only mark the measurement changed; they do not reprocess all
            // samples.
            newSample.ConfigurationDataChanged += (s, e) =>
            {
                NotifyConfigurationDataChanged();
            };

            _samples.AddRange(new[] { newSample });
            // Counts the sample only when its tag matches the step in force now, which can differ
            // if the step changed during the batch.
            RealTimeCurrentStepSampleCount += new[] { newSample }.Count(s => s.SampleType == _realTimeCurrentStep);

            NotifyPropertyChanged(nameof(RealTimeCurrentStepSampleCount));

            if (!ReferenceEquals(_adcpSessionInfo, adcpDriverSample.SessionInfo))
                AdcpSessionInfo = adcpDriverSample.SessionInfo;
            // The first live sample, or the first after Preview reset the calculations, creates
            // new calculations with the current setup and river system.
            if (_calculations == null)
                _calculations = new MovingBoatCalculationsHelper(_transectSetup, _adcpSessionInfo.RiverSystem);
            _calculations.AddSamples(new[] { newSample }.Select(s => s.RiverData));

            SelectedSampleIndex = _samples.Count - 1;

            NotifySummaryChanged();
            // Counts samples of the current step whose extrapolation has at least one valid cell.
            RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount += new[] { newSample }
                .Count(s => (s.SampleType == _realTimeCurrentStep) && (s.RiverData.RiverMoving.PResult.Extrapolation.ValidCellCount > 0));
            NotifyPropertyChanged(nameof(RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount));

            if (_isRealTimeAutoEdgeProcessingEnabled)
            {
                // Once the start edge holds the configured number of edge profiles, collection
                // moves on to the transect section. The count uses either all samples of the step
                // or only those with valid cells, depending on the app setting. A profile count of
                // zero turns off the automatic change.
                if (_realTimeCurrentStep == MovingBoatSampleType.StartEdge)
                {
                    var edge = _transectSetup.EdgeConfiguration[_transectSetup.EdgeConfiguration.StartEdge];
                    if (edge.NumberOfEdgeProfiles != 0 &&
                        edge.NumberOfEdgeProfiles <= (AppLogicSettings.MovingBoatEdgeDataCollectionCountValidSamplesOnly
                            ? RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount
                            : RealTimeCurrentStepSampleCount))
                    {
                        RealTimeCurrentStep = MovingBoatSampleType.TransectSection;
                    }
                }
                else if (_realTimeCurrentStep == MovingBoatSampleType.EndEdge)
                {
                    // The end edge uses the bank opposite the start edge, and reaching its profile
                    // count commits the whole measurement through the data session.
                    var edge = _transectSetup.EdgeConfiguration[_transectSetup.EdgeConfiguration.StartEdge.GetOtherEdge()];
                    if (edge.NumberOfEdgeProfiles != 0 &&
                        edge.NumberOfEdgeProfiles <= (AppLogicSettings.MovingBoatEdgeDataCollectionCountValidSamplesOnly
                            ? RealTimeCurrentStepSamplesWithOneOrMoreValidCellsCount
                            : RealTimeCurrentStepSampleCount))
                    {
                        DataSession.CommitRealTimeAdcpMeasurement();
                    }
                }
            }
            // An SMBA step commits once the whole sample list reaches the configured samples per
            // station.
            if ((DataSession.ActiveSmbaDataCollectionSettings != null) 
                && (_realTimeCurrentStep == MovingBoatSampleType.Smba)
                && (_samples.Count >= DataSession.ActiveSmbaDataCollectionSettings.NumberOfSamplesPerStation))
            {
                DataSession.CommitRealTimeAdcpMeasurement();
            }
        }

        /// <summary>
        /// Copies visible QC warning levels from the display data onto the samples.
        /// </summary>
        public void ApplyQCWarningsToSamples()
        {
            if (_samples == null || _displayData == null)
                return;

            if (IsRealTime)
            {
                // Only last sample can change in a real-time measurement (add new sample).
                var smpl = _samples.LastOrDefault();
                if (smpl != null)
                {
                    foreach (var qci in DisplayData.QCWarningsItems.Reverse())
                    {
                        if (qci.SampleNumber == smpl.SampleNumber)
                        {
                            if (qci.IsWarningVisible)
                                smpl.AddQCWarningsLevel(qci.QCWarningsLevel, 
                                    qci.InvalidBottomTrackOrGps);
                        }
                        else if (qci.SampleNumber != null)
                            break; // Can break since warnings items is same as number of samples (order is same, number of warnings are same)
                    }
                }
            }
            else
            {
                // Reviewed measurements are rebuilt from scratch; warnings whose sample number
                // matches no sample are ignored.
                foreach (var smpl in _samples)
                    smpl.ClearQCWarningsLevel();
                // Add new warnings
                foreach (var warningItem in DisplayData.QCWarningsItems)
                {
                    if ((warningItem.SampleNumber != null) && warningItem.IsWarningVisible)
                    {
                        var sampleIndex = _samples.FirstIndexOf(
                            s => s.SampleNumber == warningItem.SampleNumber.Value);
                        if (sampleIndex >= 0)
                        {
                            _samples[sampleIndex].AddQCWarningsLevel(warningItem.QCWarningsLevel, 
                                warningItem.InvalidBottomTrackOrGps);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Safe to call more than once. A still-live measurement is discarded first, which also
        /// ends its polling thread.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            if (_isRealTime)
                DiscardRealTimeSamples();
            QCWarnings.Dispose();
            DisplayData = null;
        }

        #region Stationary

        /// <summary>
        /// Builds a summary view of a stationary session: a temporary moving-boat session backs the
        /// data, and each station becomes one sample.
        /// </summary>
        public MovingBoatAdcpMeasurementModel(StationaryDataSessionModel stationarySession, AdcpSessionInfo adcpSessionInfo, 
            TimeSpan dataCollectionLocalTimeUtcOffset) : base(Lang.Enum_DataCollectionProcess_Stationary)
        {
            IsStationarySummary = true;
            StationarySession = stationarySession;

            // Uses the right bank when the first station is a right-bank station, otherwise the
            // left bank.
            var edgeType = EdgeType.LeftBank;
            if (stationarySession.Stations.FirstOrDefault()?.Station.StationType == Framework.Data.Stationary.StationType.RightBank)
                edgeType = EdgeType.RightBank; // Show background in BOAT mode for a Background station location

            _isRealTime = false;
            DataSession = new MovingBoatDataSessionModel(
                MovingBoatDataSession.CreateRealTimeSession(
                    (string)TemporaryStorageManager.GetTemporaryFile(".rsqmb"), dataCollectionLocalTimeUtcOffset));
            QCWarnings = new MovingBoatQCWarningsModel(this);
            AdcpMeasurementType = AdcpMeasurementType.Smba;
            AdcpMeasurementId = "Stationary";
            AdcpMeasurementDisplayName = Lang.Enum_DataCollectionProcess_Stationary;
            _adcpSessionInfo = adcpSessionInfo;
            _transectSetup = StationaryDataSessionModel.CreateTransectSetupFromStationarySetup(
                stationarySession.StationarySetup, edgeType);
            var newSamples = new ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel>(
               stationarySession.Stations.Select(st => new MovingBoatSampleModel(this, st)));
            // false keeps calculations unset; stationary samples carry their own data from the
            // stations.
            SetSamples(newSamples, false);
        }

        public bool IsStationarySummary { get; }
        public StationaryDataSessionModel StationarySession { get;  }

        /// <summary>
        /// Updates each sample from the river data at the same index, so the list must hold at
        /// least as many items as there are samples.
        /// </summary>
        public void StationaryUpdateSamplesAfterRealTimeStationAddedSamples(IList<RiverData> newRiverData)
        {
            for (int i = 0; i < Samples.Count; i++)
            {
                Samples[i].StationaryUpdateRealTimeStationarySample(newRiverData[i]);
            }
            // Passes a null name, which under the INotifyPropertyChanged convention means every
            // property may have changed.
            NotifyPropertyChanged(null); 
        }

        #endregion
    }
}
