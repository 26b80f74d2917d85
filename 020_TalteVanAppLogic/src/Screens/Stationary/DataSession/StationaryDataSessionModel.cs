using TalteVan.AppLogic.Export;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Calculations.ExtrapMethod;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using StationType = TalteVan.Framework.Data.Stationary.StationType;
using DepthReference = TalteVan.Framework.Data.DepthReference;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession
{
    /// <summary>
    /// Screens can query this class to get information about the current stationary session. Unlike application logic, GUI code is expected to regularly
    /// access this class directly for information about the session. Note that the screen is expected to implement INotifyPropertyChanged; use of
    /// MvvmLight is recommended.
    /// </summary>
    public class StationaryDataSessionModel :
        DataSessionModelBase<TalteVan.Framework.Data.Stationary.StationaryDataSession>,
        IDisposable
    {
        #region Construction

        public StationaryDataSessionModel(TalteVan.Framework.Data.Stationary.StationaryDataSession rawSession) : base(rawSession)
        {
            IsDataCollection = rawSession.IsDataCollection;
            _stationarySetup = rawSession.GetStationarySetup();
            _adcpSessionInfo = new AdcpSessionInfo(rawSession.GetRawAdcpSessionInfo());

            //Load station samples for each station stored in session. Stations whose data files are missing are skipped.
            var stationsToUse = _stationarySetup.RecordedStations
                .Select(LoadStationCalculationsData)
                .Where(st => st != null)
                .ToList();

            _stations = new ObservableCollection<StationModel>(stationsToUse.Select(si => new StationModel(si, this)).ToList());
            // Ordering runs before Recalculate, so the calculation helper's station indices match
            // the order of the collection.
            ReorderStations();
            Recalculate();
            Stations = new ReadOnlyObservableCollection<StationModel>(_stations);
            RecreateDisplayHelperObjects();
            // Tab 1 is selected when stations exist, otherwise tab 0.
            SelectedTabIndex = _stations.Any() ? 1 : 0;
            _stations.CollectionChanged += (sender, args) => NotifyPropertyChanged(nameof(NumberOfEdges));
        }

        #endregion Construction



        #region General

        public override bool IsDataCollection { get; }

        private int _realTimeStationIndex = -1;
        public int RealTimeStationIndex
        {
            get => _realTimeStationIndex;
            private set
            {
                if (!SetProperty(ref _realTimeStationIndex, value))
                    return;

                if (_realTimeStationIndex < 0)
                    DataCollectionMode = StationaryDataCollectionMode.NotSampling;
                else
                    DataCollectionMode = StationaryDataCollectionMode.DataCollectionSampling;
            }
        }

        private int _realTimeNumberOfSamplesLeft;
        public int RealTimeNumberOfSamplesLeft
        {
            get => _realTimeNumberOfSamplesLeft;
            private set
            {
                if (!SetProperty(ref _realTimeNumberOfSamplesLeft, value))
                    return;

                if (_realTimeNumberOfSamplesLeft < 0)
                    RealTimeProgressPercent = 0;
                else if (_realTimeStationIndex < 0)
                    RealTimeProgressPercent = 0;
                else
                    RealTimeProgressPercent = Math.Max(0, (int)Math.Round((100 * (_stations[_realTimeStationIndex].Station.StationAveragingInterval - _realTimeNumberOfSamplesLeft + 1)) / (double)_stations[_realTimeStationIndex].Station.StationAveragingInterval));
            }
        }

        private int _realTimeProgressPercent;
        public int RealTimeProgressPercent
        {
            get => _realTimeProgressPercent;
            private set => SetProperty(ref _realTimeProgressPercent, value);
        }

        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set => SetProperty(ref _selectedTabIndex, value);
        }

        public int NumberOfEdges => Stations.Count(s => s.Station.StationType.IsBank());

        private StationaryDataCollectionMode _dataCollectionMode;
        public StationaryDataCollectionMode DataCollectionMode
        {
            get => _dataCollectionMode;
            set
            {
                if (!SetProperty(ref _dataCollectionMode, value))
                    return;

                NotifyPropertyChanged(nameof(IsRealTimeDataCollectionActive));

                if (_dataCollectionMode == StationaryDataCollectionMode.NotSampling)
                    StopDataCollection();
                else if (_dataCollectionMode == StationaryDataCollectionMode.PreviewSampling)
                    StartStationDataCollection();
            }
        }

        public override bool IsRealTimeDataCollectionActive => _dataCollectionMode != StationaryDataCollectionMode.NotSampling;

        private bool _isDisposed;

        #endregion General



        #region Setup

        private StationarySetup _stationarySetup;

        public StationarySetup StationarySetup
        {
            get => _stationarySetup;
            set
            {
                var currentVal = _stationarySetup;

                // Setups are compared by their serialized form. An equal setup therefore causes no
                // recalculation and does not mark the session as unsaved.
                if (currentVal.Serialize().ToCompactString() == value.Serialize().ToCompactString())
                    return;

                if (!SetProperty(ref _stationarySetup, value))
                    return;

                RawSession.SetStationarySetup(_stationarySetup);

                Recalculate();
                RecreateDisplayHelperObjects();

                HasUnsavedChanges = true;
            }
        }

        public StationarySetup OriginalFieldStationarySetup => StationarySetup.Blank;

        #endregion Setup



        #region Stations

        private readonly ObservableCollection<StationModel> _stations;
        public ReadOnlyObservableCollection<StationModel> Stations { get; }

        private StationaryCalculationsHelper _currentCalculationsHelper;

        #endregion Stations



        #region ADCP session

        private AdcpSessionInfo _adcpSessionInfo;
        public AdcpSessionInfo AdcpSessionInfo
        {
            get => _adcpSessionInfo;
            private set => SetProperty(ref _adcpSessionInfo, value);
        }

        public void UpdateAdcpSessionInfoFromConnectionDriver()
        {
            AdcpSessionInfo = AppLogicContext.Connection.ConnectionDriver.AdcpSessionInfo;

            StationarySetup = _stationarySetup.CloneWithChanges(
                SoftwareInformation.CreateWithCurrentInfo(),
                AdcpSessionInfo.SystemInfo,
                null,
                null,
                C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(_adcpSessionInfo),
                null, null, null, null, null);
        }

        #endregion ADCP session



        #region Session data loading

        public override void Save(bool isLocked)
        {
            CommitPendingChangesToTemporaryStorage();
            SaveSummaryFile();

            RawSession.Save(isLocked);

            HasUnsavedChanges = false;
        }

        public override void SaveAs(string path)
        {
            CommitPendingChangesToTemporaryStorage();
            SaveSummaryFile();

            RawSession.SaveAs(path);

            HasUnsavedChanges = false;
        }

        public override void CommitPendingChangesToTemporaryStorage()
        {
            if (!HasUnsavedChanges)
                return;

            RawSession.SetStationarySetup(StationarySetup);
        }

        private void SaveStationsList()
        {
            var updatedStationarySetup = _stationarySetup.CloneWithChanges(
                null, null, null, null, null, null, null, null,
                _stations.Select(s => s.Station),
                null);

            // If the station list leaves the setup unchanged, the setter returns early without
            // recalculating, so that work is done here instead.
            if (_stationarySetup.Serialize().ToCompactString() != updatedStationarySetup.Serialize().ToCompactString())
                StationarySetup = updatedStationarySetup;
            else
            {
                Recalculate();
                RecreateDisplayHelperObjects();
            }
        }

        /// <summary>
        /// Recreates display helper transect and measurement objects. Useful after the transect settings and/or unit settings have been updated.
        /// </summary>
        public override void UpdateOnUnitsChanged()
        {
            RecreateDisplayHelperObjects();
            DataCollectionHelperAdcpMeasurement?.ReinitializeDisplayData();
        }

        #endregion Session data loading


        #region Automatic application of extrapolation method
        public void AutomaticallyApplyExtrapMethodOnOpenFile()
        {
            var stations = Stations.ToList();
            for (int id = 0; id < stations.Count; id++)
            {
                var s = stations[id];
                if (s.Station.StationType.IsBankOrIsland() == false)
                {
                    var stationaryExtrapMethod     = new StationaryExtrapMethod();
                    var riverStateAzimuth          = StationarySetup.SystemConfiguration.TaglineAzimuth;
                    var stationaryExtrapData       = stationaryExtrapMethod.CalculateExtrapData(s.CalculationsHelperData, s.CalculationsResultsData, riverStateAzimuth);
                    if (stationaryExtrapData != null)
                    {
                        var selctFit                   = stationaryExtrapMethod.GetSelectFit(stationaryExtrapData, FitMethod.Automatic, ExtrapolationMethod.PowerFit, ExtrapolationMethod.PowerFit, 0.1667);
                        if (selctFit != null)
                            ApplyAutoSelectFitOnSelectedStation(s, selctFit, id);
                    }
                }
            }
        }

        private void ApplyAutoSelectFitOnSelectedStation(StationModel station, SelectFit selectFit, int stationIndex)
        {
            var exp                           = selectFit.ExponentAuto;
            var autoTopMethod                 = selectFit.TopMethodAuto;
            // A constant top fit uses the top cell and a no-slip bottom the bottom fraction of
            // 0.2; any other method uses the full profile.
            var topProfilePart                = new ProfilePart(autoTopMethod == ExtrapolationMethod.Constant ? ProfilePartType.NumberOfCells : ProfilePartType.Full, 0.2, 1);
            var topExtrapFit                  = new ExtrapolationFit(autoTopMethod, topProfilePart, exp);

            var autoBottomMethod              = selectFit.BottomMethodAuto;
            var bottomProfilePart             = new ProfilePart(autoBottomMethod == ExtrapolationMethod.NoSlip ? ProfilePartType.Fraction : ProfilePartType.Full, 0.2, 1);
            var bottomExtrapFit               = new ExtrapolationFit(autoBottomMethod, bottomProfilePart, exp);

            var setting                       = station.Station.ExtrapolationConfiguration.CloneWithChanges(topExtrapolation: topExtrapFit, bottomExtrapolation: bottomExtrapFit);


            var newStation                    = station.Station.CloneWithChanges(extrapolationConfiguration: setting);
            // The automatic fit is applied to this station only, with nothing applied to all
            // stations.
            UpdateStation(stationIndex, newStation, false, false, false, false, false);
        }
        #endregion


        #region Saving summary file
        public void SaveSummaryFile()
        {
            var numUseStations = Stations.Where(st => st.UseStation ).ToList().Count;
            // The summary is written only when at least one station is in use.
            if (numUseStations > 0)
            {
                var jsonContents = JsonStationarySummaryExporter.GenerateExport(this);
                RawSession.SaveSummaryFile(jsonContents);
            }
        }
        #endregion


        #region Disposing

        public void Dispose()
        {
            DisposeWithRawSessionDisposeControl(true);
        }

        public void DisposeKeepRawSessionAlive()
        {
            DisposeWithRawSessionDisposeControl(false);
        }

        private void DisposeWithRawSessionDisposeControl(bool disposeRawSession)
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            DisplayHelperAdcpMeasurement?.DisplayData.Charts.ForceUpdateSettings();
            MovingBoatDisplayDataModel.SaveConfiguration();
            DisplayHelperAdcpMeasurement?.Dispose();

            if (disposeRawSession && !RawSession.IsDisposed)
            {
                if (IsDataCollection)
                    CommitPendingChangesToTemporaryStorage();

                RawSession.Dispose();
            }
        }

        #endregion Disposing



        #region Display helper transect

        private MovingBoatAdcpMeasurementModel _displayHelperAdcpMeasurement;
        public MovingBoatAdcpMeasurementModel DisplayHelperAdcpMeasurement
        {
            get => _displayHelperAdcpMeasurement;
            private set => SetProperty(ref _displayHelperAdcpMeasurement, value);
        }

        /// <summary>
        /// Recreates display helper transect and measurement objects. Useful after the transect settings and/or unit settings have been updated.
        /// </summary>
        public void RecreateDisplayHelperObjects()
        {
            var wasSelectedSampleIndex = DisplayHelperAdcpMeasurement?.SelectedSampleIndex ?? -1;
            DisplayHelperAdcpMeasurement?.DisplayData.Charts.ForceUpdateSettings();
            MovingBoatDisplayDataModel.SaveConfiguration();
            DisplayHelperAdcpMeasurement?.Dispose();

            DisplayHelperAdcpMeasurement = new MovingBoatAdcpMeasurementModel(
                this,
                _adcpSessionInfo,
                RawSession.Properties.DataCollectionLocalTimeUtcOffset);

            DisplayHelperAdcpMeasurement.SelectedSampleIndex = wasSelectedSampleIndex >= 0 &&
                wasSelectedSampleIndex < DisplayHelperAdcpMeasurement.Samples.Count
                    ? wasSelectedSampleIndex
                    : DisplayHelperAdcpMeasurement.Samples.Count - 1;
        }

        #endregion Display helper transect



        #region Data collection helper transect

        private MovingBoatAdcpMeasurementModel _dataCollectionHelperAdcpMeasurement;

        public MovingBoatAdcpMeasurementModel DataCollectionHelperAdcpMeasurement
        {
            get => _dataCollectionHelperAdcpMeasurement;
            private set => SetProperty(ref _dataCollectionHelperAdcpMeasurement, value);
        }

        #endregion Data collection helper transect



        #region Adding/updating/removing stations

        public void AddStation(Framework.Data.Stationary.Station station, double depthLock, ProfileType profileTypeLock)
        {
            _dataCollectionDepthLock = depthLock;
            _dataCollectionProfileTypeLock = profileTypeLock;

            var insertionIndex = _stations.Count;

            // The new station goes into the first gap between neighbours whose locations bracket
            // it, in either direction. If no gap brackets it, it is appended. ReorderStations then
            // corrects the overall order.
            for (var i = 1; i < _stations.Count; i++)
            {
                if ((_stations[i - 1].Station.Location < station.Location && station.Location < _stations[i].Station.Location) ||
                    (_stations[i - 1].Station.Location > station.Location && station.Location > _stations[i].Station.Location))
                {
                    insertionIndex = i;
                    break;
                }
            }

            _stations.Insert(insertionIndex, new StationModel(new StationaryCalculationsHelperStationData(station, _adcpSessionInfo, new List<RiverSample>()), this));
            ReorderStations();
            SaveStationsList();

            // The station index is used as the display sample index, which assumes one display
            // sample per station.
            DisplayHelperAdcpMeasurement.SelectedSampleIndex = insertionIndex;


            // Only stations that carry samples start real-time collection. Banks and islands have
            // no data to record, so sampling is stopped for them.
            if (station.StationType.IsBankOrIsland() == false)
                RealTimeStationIndex = insertionIndex;
            else
                DataCollectionMode = StationaryDataCollectionMode.NotSampling;

            SelectedTabIndex = 3;
        }

        /// <summary>
        /// Performs a ready check before starting real time data collection. If the stations passes, returns true.
        /// </summary>
        public bool CheckConditionsAcceptableToStartDataCollection(Framework.Data.Stationary.Station stationConfiguration, out string statusMessage, out double depthLock, out ProfileType profileTypeLock)
        {
            statusMessage = null;
            depthLock = double.NaN;
            profileTypeLock = ProfileType.Invalid;

            // Samples numbered 1 and 2 are ignored, so at least four samples must arrive before
            // the check can pass.
            var allSamples = DataCollectionHelperAdcpMeasurement.Samples.Where(s => s.SampleNumber > 2).ToArray();

            if (allSamples.Length < 2)
            {
                statusMessage = Lang.Stationary_StartDataCollection_AwaitingSamples;
                return false;
            }

            //Use the last 2 samples to make a sanity check. Stations with less info than this perform the sanity check after the first sample is obtained.
            var startSamples = allSamples.Skip(allSamples.Length - 2).Select(s => s.GetRiverSample()).ToArray();
            var firstSample = startSamples.First();
            var lastSample = startSamples.Last();

            //Pick out depth
            double depthInUse = double.NaN;

            if (!double.IsNaN(stationConfiguration.UserWaterDepth) && stationConfiguration.UserWaterDepth > 0)
                depthInUse = stationConfiguration.UserWaterDepth;
            else
            {
                //First we check if the broadband depth is usable
                double broadbandDepth = lastSample.Vb.Range == 0 ? double.NaN : lastSample.Vb.Range;

                //Then we check if bottom track ranges are usable. 0m = unusable.
                var btRanges = lastSample.Bt.Range.Select(v => v == 0 ? double.NaN : v).ToArray();

                //Then we remove bad values from the bottom track range list
                var usableBtRanges = btRanges.Where(v => !double.IsNaN(v)).ToArray();

                //If the broadband depth is usable, it serves as backup when averaging bottom track
                var backupDepth = usableBtRanges.Length > 1 ? usableBtRanges.Average() : broadbandDepth;

                if (!double.IsNaN(backupDepth))
                {
                    //LEGACY: Old version of this method did not remove outliers before calculating the median. Right now we have to also retain compatibility with Control Center,
                    //where the "Expected" depth value is always the average, even with only 1~2 samples. The use of a median for small numbers of data is susceptible
                    //to randomness and can cause CC to show the WRONG expected depth value!
                    //If we previously decided that we didn't have any usable bottom track samples, we fall back to the (non-averaged, non-nan) broadband depth
                    if (usableBtRanges.Length < 2)
                        depthInUse = backupDepth;
                    else
                    {
                        // With every bottom track range valid, NaN entries replaced by the backup
                        // average, sorted, and the smallest skipped, the second smallest is used.
                        // Example: ranges 3.0, 3.2, 0, 3.4 become 3.0, 3.2, 3.2, 3.4 with backup
                        // 3.2, and 3.2 is chosen.
                        depthInUse = btRanges.Select(v => !double.IsNaN(v) ? v : backupDepth).OrderBy(v => v).Skip(1).First();   //Skip first to arbitrarily remove one of two outliers
                    }
                }
            }

            //Check for sanity
            if (_stationarySetup.SystemConfiguration.DepthReference == DepthReference.VerticalBeam)
            {
                //The vertical beam depth must not be NaN and must be stable between the last 2 samples in order to start data collection
                var averageVbRange = startSamples.Average(s => s.Vb.Range);

                if (startSamples.Any(s => double.IsNaN(s.Vb.Range)))
                    statusMessage = Lang.Stationary_StartDataCollection_VerticalBeamDepthNotDetected;
                else if (Math.Abs(firstSample.Vb.Range - lastSample.Vb.Range) > 0.1 * averageVbRange + 0.1)
                    statusMessage = Lang.Stationary_StartDataCollection_VerticalBeamDepthNotStable;
                else
                    depthLock = !double.IsNaN(depthInUse) ? depthInUse : averageVbRange;
            }
            else if (_stationarySetup.SystemConfiguration.DepthReference == DepthReference.BottomTrack)
            {
                //At least 3 bottom track ranges must not be NaN and the medians between the last 2 samples must be stable in order to start data collection
                if (startSamples.Any(s => s.Bt.Range.Count(r => !double.IsNaN(r)) < 3))
                    statusMessage = Lang.Stationary_StartDataCollection_BottomTrackDepthNotDetected;
                else
                {
                    var firstSampleMedianDepth = firstSample.Bt.Range.Where(v => !double.IsNaN(v)).Median();
                    var lastSampleMedianDepth = lastSample.Bt.Range.Where(v => !double.IsNaN(v)).Median();
                    var averageMedianDepth = (firstSampleMedianDepth + lastSampleMedianDepth) / 2;

                    // This uses the same 10% plus 0.1 tolerance as the vertical beam check,
                    // applied to the medians of the valid bottom track ranges of each sample.
                    if (Math.Abs(firstSampleMedianDepth - lastSampleMedianDepth) > 0.1 * averageMedianDepth + 0.1)
                        statusMessage = Lang.Stationary_StartDataCollection_BottomTrackDepthNotStable;
                    else
                        depthLock = !double.IsNaN(depthInUse) ? depthInUse : averageMedianDepth;
                }
            }

            //Bottom track does not have to be perfect to start data collection (velocity not required to be valid), however a minimum of 3 velocities must first be collected, otherwise we wouldn't know the WT mode to use in data collection.
            string btReadyCheckOutput = null;

            // This adds its message to any depth message. It also blocks the start, because a
            // non-null status message makes the method return false.
            if (startSamples.Any(s => s.Bt.Velocity.Count(r => !double.IsNaN(r)) < 3))
                btReadyCheckOutput = Lang.Stationary_StartDataCollection_BottomTrackVelocityNotDetected;

            //Compute WT mode here as well
            if (startSamples.All(s => s.Adp.ProfileType == ProfileType.PC))
                profileTypeLock = ProfileType.PC;
            else
                profileTypeLock = ProfileType.BB;

            //Combine status messages before returning
            if (btReadyCheckOutput != null)
                statusMessage = (statusMessage == null ? "" : statusMessage + "\r\n") + btReadyCheckOutput;

            // The depth lock stays NaN whenever a depth message was set, or when the depth
            // reference is neither broadband nor bottom track.
            return statusMessage == null;
        }

        /// <summary>
        /// Kills the data collection/preview real time connection and resumes ensemble averaging calculations. When the data is kept,
        /// the collected samples are stored in the session as the station's data and the session is recalculated.
        /// </summary>
        public void FinishStationDataCollection(bool saveData)
        {
            if (!IsRealTimeDataCollectionActive)
                return;

            if (saveData)
            {
                _dataCollectionHelperAdcpMeasurement.CommitRealTimeSamples();

                byte[] ydffData;
                try
                {
                    ydffData = PortableIO.ReadAllBytes(_dataCollectionHelperAdcpMeasurement.DataSession.RawSession.GetAdcpMeasurementYdffDataStream(_dataCollectionHelperAdcpMeasurement.AdcpMeasurementId));
                }
                catch (Exception e) when (PlatformUtilities.IsCommonException(e))
                {
                    ydffData = null;
                }

                byte[] loggingData;
                try
                {
                    loggingData = PortableIO.ReadAllBytes(_dataCollectionHelperAdcpMeasurement.DataSession.RawSession.GetAdcpMeasurementJsonLogDataStream(_dataCollectionHelperAdcpMeasurement.AdcpMeasurementId));
                }
                catch (Exception e) when (PlatformUtilities.IsCommonException(e))
                {
                    loggingData = null;
                }
               
                // A temporary path is created only for non-empty data. Data without a path is
                // not written.
                var newAdcpData = new AdcpDataPaths(
                    ydffData != null && ydffData.Any() ? TemporaryStorageManager.GetTemporaryFile() : null,
                    loggingData != null && loggingData.Any() ? TemporaryStorageManager.GetTemporaryFile() : null);

                //We copy the data into temp files before adding it to the session. This way even if there is an exception that breaks
                //the method, we can always clean up the temporary files in the "finally" block before exiting this method

                try
                {
                    if (ydffData != null && newAdcpData.YdffDataPath != null)
                        PortableIO.WriteAllBytes(newAdcpData.YdffDataPath, ydffData);

                    if (loggingData != null && newAdcpData.JsonLogDataPath != null)
                        PortableIO.WriteAllBytes(newAdcpData.JsonLogDataPath, loggingData);

                    // The saved data gets a fresh data collection ID, separate from the preview
                    // measurement's ID.
                    var stationWithNewId = _stations[RealTimeStationIndex].Station.CloneWithChanges(adcpDataId: RawSession.GenerateNewAdcpMeasurementId(AdcpMeasurementType.Stationary, DateTime.UtcNow, null));
                    RawSession.AddStationData(stationWithNewId.AdcpDataId, new StationaryAdcpMeasurementConfiguration(
                        _dataCollectionDepthLock,
                        _dataCollectionProfileTypeLock,
                        _dataCollectionHelperAdcpMeasurement.IsInternalBleConnectionUsed),
                        newAdcpData);

                    //Load with newly generated measurement ID
                    var rawStructure = RawSession.LoadStationData(stationWithNewId.AdcpDataId);
                    _stations[RealTimeStationIndex] = new StationModel(new StationaryCalculationsHelperStationData(stationWithNewId, rawStructure.AdcpSessionInfo, rawStructure.Samples.ToList()), this);

                    ReorderStations();
                    SaveStationsList();  //Saving session measurements list and recalc
                }
                finally
                {
                    //Cleanup
                    if (ydffData != null && newAdcpData.YdffDataPath != null)
                        PortableIO.DeleteFileIfPresent(newAdcpData.YdffDataPath, true);

                    if (loggingData != null && newAdcpData.JsonLogDataPath != null)
                        PortableIO.DeleteFileIfPresent(newAdcpData.JsonLogDataPath, true);
                }
            }
            else
            {
                // When the data is discarded, the station that was added for this collection is
                // removed as well.
                _stations.RemoveAt(RealTimeStationIndex);
                ReorderStations();
            }

            RealTimeStationIndex = -1;

            Recalculate();
            RecreateDisplayHelperObjects();
        }

        public void UpdateStation(int stationIndex,
        Framework.Data.Stationary.Station station,
        bool transducerDepthApplyToAll,
        bool userWaterDepthApplyToAll,
        bool screeningDistanceApplyToAll,
        bool velocityMethodApplyToAll,
        bool extrapolationApplyToAll)
        {
            var wasSelectedTransectIndex = stationIndex;

            var stationModel = _stations[stationIndex];

            station = station.CloneWithChanges(
                adcpDataId: stationModel.Station.AdcpDataId);

            var updatedStation = new StationModel(new StationaryCalculationsHelperStationData(station, stationModel.CalculationsHelperData.AdcpSessionInfo, stationModel.CalculationsHelperData.Samples), this);
            
            if (station.Location == stationModel.Station.Location)
                _stations[stationIndex] = updatedStation;
            else
            {
                _stations.RemoveAt(stationIndex);

                // If no gap between the remaining stations brackets the new location, the station
                // is reinserted at its old index.
                var insertionIndex = wasSelectedTransectIndex;

                for (var i = 1; i < _stations.Count; i++)
                {
                    if ((_stations[i - 1].Station.Location < station.Location && station.Location < _stations[i].Station.Location) ||
                        (_stations[i - 1].Station.Location > station.Location && station.Location > _stations[i].Station.Location))
                    {
                        insertionIndex = i;
                        break;
                    }
                }

                _stations.Insert(insertionIndex, updatedStation);

                wasSelectedTransectIndex = insertionIndex;
            }

            if (transducerDepthApplyToAll || userWaterDepthApplyToAll || screeningDistanceApplyToAll || velocityMethodApplyToAll || extrapolationApplyToAll)
            {
                // These fields are copied to every station, including the one just edited. Each
                // station keeps its own samples and session info.
                for (int i = 0; i < Stations.Count; i++)
                {
                    var stat = _stations[i].Station;

                    var newStationData = new StationaryCalculationsHelperStationData(
                        stat.CloneWithChanges(
                            transducerDepth: transducerDepthApplyToAll ? station.TransducerDepth : _stations[i].Station.TransducerDepth,
                            userWaterDepth: userWaterDepthApplyToAll ? station.UserWaterDepth : _stations[i].Station.UserWaterDepth,
                            screeningDistance: screeningDistanceApplyToAll ? station.ScreeningDistance : _stations[i].Station.ScreeningDistance,
                            enableCompass: velocityMethodApplyToAll ? station.EnableCompass : _stations[i].Station.EnableCompass,
                            velocityMethod: velocityMethodApplyToAll ? station.VelocityMethod : _stations[i].Station.VelocityMethod,
                            extrapolationConfiguration: extrapolationApplyToAll ? station.ExtrapolationConfiguration : _stations[i].Station.ExtrapolationConfiguration),
                        _stations[i].CalculationsHelperData.AdcpSessionInfo,
                        _stations[i].CalculationsHelperData.Samples);

                    _stations[i] = new StationModel(newStationData, this);
                }
            }

            ReorderStations();
            SaveStationsList();

            Recalculate();
            RecreateDisplayHelperObjects();

            // The selection follows the edited station to its new index. This can point at a
            // different station if ReorderStations reversed the list.
            DisplayHelperAdcpMeasurement.SelectedSampleIndex = wasSelectedTransectIndex;
        }

        public void RemoveStation(int stationIndex)
        {
            //If removing the station being acquired, stop the acquisition.
            if (IsRealTimeDataCollectionActive)
            {
                // Collection is stopped whenever it is active, even if a different station is
                // being removed.
                RealTimeStationIndex = -1;
                DataCollectionMode = StationaryDataCollectionMode.NotSampling;
            }

            var removedStation = Stations[stationIndex];

            if (!string.IsNullOrEmpty(removedStation.Station.AdcpDataId))
            {
                // Stored station data is deleted only in a data collection session.
                if (IsDataCollection)
                    RawSession.DeleteStationData(removedStation.Station.AdcpDataId);
            }

            _stations.RemoveAt(stationIndex);

            ReorderStations();
            SaveStationsList();
        }

        private void Recalculate()
        {
            var calcHelperData = _stations.Select(st => st.CalculationsHelperData).ToList();
            _currentCalculationsHelper = new StationaryCalculationsHelper(_stationarySetup, calcHelperData);
        }

        public static TransectSetup CreateTransectSetupFromStationarySetup(StationarySetup stationarySetup, EdgeType startEdge)
        {
            //Note that MeasurementConfig is set to blank here because the transect shouldn't contain any cached measurement configuration.
            //The stationary setup as a whole and each individual station may be applying unique transducer depth and user water depth settings
            //that should NOT be replicated to all samples in the transect! (If edited later, this can lead to inconsistencies between which samples used moving
            //bed tests and/or the specific measurement configuration values the sample ended with when it was recorded back when this station was currently active.)
            return new TransectSetup(
                stationarySetup.SoftwareInformation,
                stationarySetup.SystemInformation,
                stationarySetup.SiteInformation,
                stationarySetup.SystemTest,
                stationarySetup.CompassCalibration,
                Framework.Data.MovingBoat.SystemConfiguration.Blank,
                EdgeConfiguration.Blank.CloneWithChanges(
                    startEdge: startEdge),
                ExtrapolationConfiguration.Blank,
                stationarySetup.CalculationThresholds,
                AdvancedDataCollectionSettings.Blank,
                IsSubsectionStatus.No);
        }

        #endregion Adding/updating/removing stations



        #region Station data collection

        private double _dataCollectionDepthLock = double.NaN;
        private ProfileType _dataCollectionProfileTypeLock = ProfileType.Invalid;

        private void StartStationDataCollection()
        {
            if (_dataCollectionHelperAdcpMeasurement != null)
            {
                _dataCollectionHelperAdcpMeasurement.Dispose();
                // Any earlier helper is disposed before the new one is created. Its thread sees
                // the reference change and exits.
                DataCollectionHelperAdcpMeasurement = null;
            }

            _dataCollectionDepthLock = double.NaN;
            _dataCollectionProfileTypeLock = ProfileType.Invalid;

            //Note that we save the transect setup from the transect that's about to be edited because the transect might be edited while acquiring a station, at which point the new settings aren't supposed to apply. For example say we're acquiring data with settings A when we're supposed to be acquiring data with settings B, but then the user edits the setting to C. If we didn't save B here, all samples being acquired would come out as C instead of B.
            DataCollectionHelperAdcpMeasurement = MovingBoatAdcpMeasurementModel.CreateNew(
                _displayHelperAdcpMeasurement.DataSession,
                AdcpMeasurementType.Stationary,
                CreateTransectSetupFromStationarySetup(StationarySetup, EdgeType.LeftBank));

            _dataCollectionHelperAdcpMeasurement.RealTimeCurrentStep = MovingBoatSampleType.Preview;

            var cachedDataCollectionMeasurement = _dataCollectionHelperAdcpMeasurement;

            RealTimeNumberOfSamplesLeft = -1;

            new Thread(() =>
            {
                var currentSampleCount = 0;

                // The loop ends when collection stops or when a newer helper replaces this one.
                // The captured reference lets an old thread tell that it has been replaced.
                while (IsRealTimeDataCollectionActive && cachedDataCollectionMeasurement == _dataCollectionHelperAdcpMeasurement)
                {
                    Thread.Sleep(100);

                    if (currentSampleCount != cachedDataCollectionMeasurement.Samples.Count)
                    {
                        PlatformUtilities.DispatcherInvoke(delegate
                        {
                            // Conditions are checked again on the dispatcher, because the state
                            // may have changed since the background thread checked them.
                            if (!IsRealTimeDataCollectionActive || cachedDataCollectionMeasurement != _dataCollectionHelperAdcpMeasurement)
                                return;

                            //Conditional logic is in the inner loop because the measurement could switch to data collection from preview midway

                            //Once data collection has started, apply the locked depth and profile type and move on from the ready check.
                            if (cachedDataCollectionMeasurement.RealTimeCurrentStep == MovingBoatSampleType.Preview &&
                                DataCollectionMode == StationaryDataCollectionMode.DataCollectionSampling)
                            {
                                cachedDataCollectionMeasurement.StationaryDataCollectionDepthLock = _dataCollectionDepthLock;
                                cachedDataCollectionMeasurement.StationaryDataCollectionProfileTypeLock = _dataCollectionProfileTypeLock;
                                cachedDataCollectionMeasurement.RealTimeCurrentStep = cachedDataCollectionMeasurement.RealTimeNextStep; //goes to DataCollect now after first sample
                            }

                            currentSampleCount = cachedDataCollectionMeasurement.Samples.Count;

                            var samples = cachedDataCollectionMeasurement.Samples.Select(s => s.GetRiverSample()).ToList();

                            if (_realTimeStationIndex >= 0)
                            {
                                _currentCalculationsHelper.UpdateStationSamples(_realTimeStationIndex, samples);
                                _stations[_realTimeStationIndex].CalculationsHelperData.UpdateSamples(samples);
                                _displayHelperAdcpMeasurement.StationaryUpdateSamplesAfterRealTimeStationAddedSamples(_stations.Select(s => new RiverData(s.CalculationsResultsData.StationRiverSample, s.CalculationsResultsData.StationRiverMoving, ProcessRiverState.MovingBoatStepType.MovingBoatStartEdge)).ToList());
                                // Samples left can never go below 0. Before the first sample it is
                                // -1, so progress shows 0.
                                RealTimeNumberOfSamplesLeft = Math.Max(0, _stations[_realTimeStationIndex].Station.StationAveragingInterval - samples.Count);
                            }
                        });
                    }
                }

                //Dispose model of real time session when done, including temp storage if used
                PlatformUtilities.DispatcherInvoke(() => cachedDataCollectionMeasurement.Dispose());
            })
            {
                IsBackground = true
            }.Start();
        }

        private void StopDataCollection()
        {
            if (_dataCollectionHelperAdcpMeasurement?.IsRealTime ?? false)
                _dataCollectionHelperAdcpMeasurement?.DiscardRealTimeSamples();

            _dataCollectionHelperAdcpMeasurement?.Dispose();
            DataCollectionHelperAdcpMeasurement = null;
        }

        #endregion Station data collection



        #region Station reordering/order determination

        /// <summary>
        /// Makes sure stations are in the proper order (banks are first and last), station number properties are in ascending order, and station calculations use the proper sample lists.
        /// </summary>
        private void ReorderStations()
        {
            if (!_stations.Any())
                return;

            StationModel[] sortedStations;

            try
            {
                // A bank must sit at an end of the location order. If the first bank found is at
                // neither end, the method returns early and keeps the current order. The finally
                // block still fixes the station times.
                var firstBankModel = _stations.FirstOrDefault(s => s.Station.StationType.IsBank());
                sortedStations = _stations.OrderBy(s => s.Station.Location).ToArray();

                //Left bank must be first and right bank must be last, unless there are no banks.
                if (firstBankModel != null && sortedStations.First() != firstBankModel)
                {
                    // When the first bank has the largest location, the list is reversed so that
                    // it comes first.
                    if (sortedStations.Last() == firstBankModel)
                        Array.Reverse(sortedStations);
                    else
                        return;
                }

                //Update items in collection to match what we computed is the new order.
                if (Enumerable.Range(0, _stations.Count).Any(ix => _stations[ix] != sortedStations[ix]))
                {
                    // Items are only replaced where they differ, so the collection raises as few
                    // change events as possible.
                    for (var i = 0; i < _stations.Count; i++)
                    {
                        if (_stations[i] != sortedStations[i])
                            _stations[i] = sortedStations[i];
                    }
                }

                //Update station number properties.
                for (var i = 0; i < _stations.Count; i++)
                {
                    if (_stations[i].Station.StationNumber != i + 1)
                        _stations[i].UpdateStationNumber(i + 1);
                }
            }

            finally
            {
                //If the station time is missing (missing station data file or Control Center did not have enough samples), populate it with the appropriate time using the previous or next station
                foreach (var x in _stations)
                {
                    // Stations with no samples of their own take the time of the nearest sampled
                    // station, so the time order across the channel stays continuous.
                    if (x.CalculationsResultsData.StationRiverSample != null && !x.CalculationsHelperData.Samples.Any())
                    {
                        var stationTime = GetStationTime(x);

                        if (stationTime != null && stationTime != x.CalculationsResultsData.StationRiverSample.SampleTime)
                        {
                            x.CalculationsResultsData.StationRiverSample = x.CalculationsResultsData.StationRiverSample.CloneWithNewNumberAndTime(x.CalculationsResultsData.StationRiverSample.SampleNumber, stationTime.Value);
                            x.ForceNotifyAllChanged();
                        }
                    }
                }
            }
        }

        private DateTime? GetStationTime(StationModel station)
        {
            //First we check the time of this station's own samples
            if (station.CalculationsHelperData.Samples.Any())
                return station.CalculationsHelperData.Samples.Last().SampleTime;

            //If that's empty, we try the preceding station with samples (lesser station number)
            var previousStation = _stations.Where(s => s.Station.StationNumber < station.Station.StationNumber).Where(s => s.CalculationsHelperData.Samples.Any()).LastOrDefault()?.CalculationsHelperData.Samples.Last().SampleTime;

            if (previousStation != null)
                return previousStation.Value;

            //Else we try the next station with samples (greater station number), which should be very rare for files that were correctly saved to the field
            var nextStation = _stations.Where(s => s.Station.StationNumber > station.Station.StationNumber).Where(s => s.CalculationsHelperData.Samples.Any()).FirstOrDefault()?.CalculationsHelperData.Samples.First().SampleTime;

            if (nextStation != null)
                return nextStation.Value;

            return null;
        }

        #endregion Station reordering/order determination



        #region Creating new stations

        /// <summary>
        /// Gets the default configuration for a new station. First tries to find a station template matching the specified type, and otherwise tries to find
        /// a template of the same type as the last matching station in <see cref="Stations"/>. Otherwise, simple defaults are returned.
        /// </summary>
        public Framework.Data.Stationary.Station GetNewStationDefaults(StationType stationTypeHint)
        {
            var referenceSource = Stations.LastOrDefault()?.Station.CloneWithChanges(
                adcpDataId: string.Empty) ?? Framework.Data.Stationary.Station.Blank;

            var reference = Stations.Count == 0
                ? referenceSource.CloneWithChanges(stationType: stationTypeHint, stationAveragingInterval: AppLogicSettings.StationaryDefaultAveragingInterval)
                : referenceSource.CloneWithChanges(stationType: stationTypeHint);

            // With fewer than two stations, or with both banks already placed, there is no spacing
            // to extend, so the location is left NaN. Otherwise it continues the last spacing.
            // Example: locations 10 then 12 give 14.
            if (Stations.Count < 2 || Stations.Count(st => st.Station.StationType.IsBank()) == 2)
                reference = reference.CloneWithChanges(location: double.NaN);
            else
                reference = reference.CloneWithChanges(location: 2 * Stations[Stations.Count - 1].Station.Location - Stations[Stations.Count - 2].Station.Location);

            if (stationTypeHint == StationType.OpenWater)
            {
                if (Stations.LastOrDefault()?.Station.StationType == StationType.IslandEdge)
                {
                    var pierCount = Stations.Count(st => st.Station.StationType == StationType.IslandEdge);

                    // An odd number of piers means a pier has been opened but not closed, so the
                    // next normal station is proposed as a pier.
                    if (pierCount % 2 != 0)
                        reference = reference.CloneWithChanges(stationType: StationType.IslandEdge);
                }
            }

            if (!StationarySetup.StationTemplates.Any())
                return reference;

            if (stationTypeHint.IsBank())
            {
                if (stationTypeHint == StationarySetup.StationTemplates.First().StationType)
                    return StationarySetup.StationTemplates.First();
                else if (stationTypeHint == StationarySetup.StationTemplates.Last().StationType)
                    return StationarySetup.StationTemplates.Last();

                return reference;
            }

            if (!Stations.Any())
                return reference;

            var minLocation = Stations.Min(st => st.Station.Location);
            var maxLocation = Stations.Max(st => st.Station.Location);

            // The template chosen lies outside the span already covered and is closest to the
            // first station.
            var result = StationarySetup.StationTemplates.Where(st => st.Location < minLocation || st.Location > maxLocation).OrderBy(st => Math.Abs(st.Location - Stations.First().Station.Location)).FirstOrDefault() ?? reference;

            // A bank type that is already used is switched to the other bank. If both banks are
            // used, it becomes a normal station.
            if (result.StationType.IsBank() && Stations.Any(st => st.Station.StationType == result.StationType))
            {
                result = result.CloneWithChanges(stationType: result.StationType.GetOtherBank());

                if (result.StationType.IsBank() && Stations.Any(st => st.Station.StationType == result.StationType))
                    result = result.CloneWithChanges(stationType: StationType.OpenWater);
            }

            return result;
        }

        #endregion Creating new stations

        public void UseStationUpdated(StationModel stationModel)
        {
            Recalculate();

            RecreateDisplayHelperObjects();

            HasUnsavedChanges = true;
        }

        #region Loading station data
        /// <summary>
        /// Loads the calculation data of a station from the session. Returns null if the station's data is missing.
        /// </summary>
        /// <param name="st">Station configuration</param>
        /// <returns>Station calculation data, or null</returns>
        private StationaryCalculationsHelperStationData LoadStationCalculationsData(Framework.Data.Stationary.Station st)
        {
            AdcpData data;
            if (st.StationType.IsBankOrIsland())
                data = null;
            else
            {
                // A normal station with no data ID is skipped entirely, as is one whose file
                // cannot be read.
                if (string.IsNullOrEmpty(st.AdcpDataId))
                    return null;

                try
                {
                    data = RawSession.LoadStationData(st.AdcpDataId);
                }
                catch (IOException)
                {
                    return null;
                }
            }
            
            return new StationaryCalculationsHelperStationData(st, data?.AdcpSessionInfo, (data != null) ? data.Samples.ToList() : new List<RiverSample>()); //An empty list is passed instead of null because the samples must not be null
        }
        #endregion
    }
}
