/*
 * Presents one moving-boat session to the screens as measurement models. Loading wraps each stored
 * measurement except unsupported and stationary ones, in index order. A real-time measurement is
 * kept apart from the list until it is committed, and then it is added and selected. Every
 * measurement's configuration change is forwarded as the session's ConfigurationDataChanged event
 * and marks the session unsaved. The selection decides which measurements keep samples in memory.
 * Saving pushes each measurement's changes to temporary storage, writes the summary file and then
 * saves the raw session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic.Export;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaDataCollection;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    /// <summary>
    /// Screens query this class for the measurements of a moving-boat session: the stored
    /// measurements, the one being recorded in real time, the selection and the session summary.
    /// </summary>
    public class MovingBoatDataSessionModel : DataSessionModelBase<MovingBoatDataSession>, IDisposable
    {
        /// <summary>
        /// Holds only committed measurements; the real-time measurement is absent until
        /// CommitRealTimeAdcpMeasurement adds it.
        /// </summary>
        private readonly ObservableCollection<MovingBoatAdcpMeasurementModel> _adcpMeasurements;
        private MovingBoatAdcpMeasurementModel _selectedAdcpMeasurement;
        /// <summary>
        /// Non-null exactly while real-time collection runs, which is what
        /// IsRealTimeDataCollectionActive reports.
        /// </summary>
        private MovingBoatAdcpMeasurementModel _realTimeAdcpMeasurement;
        private SmbaDataCollectionSettings _activeSmbaDataCollectionSettings;
        private bool _isDisposed;

        public MovingBoatDataSessionModel(MovingBoatDataSession rawSession) : base(rawSession)
        {
            IsDataCollection = rawSession.IsDataCollection;
            // Unsupported and stationary measurements remain in the raw session but get no model
            // here.
            _adcpMeasurements = new ObservableCollection<MovingBoatAdcpMeasurementModel>(
                rawSession.ListAdcpMeasurements()
                    .Where(m => m.MeasurementType != AdcpMeasurementType.Unsupported && m.MeasurementType != AdcpMeasurementType.Stationary)
                    .OrderBy(m => m.MeasurementIndex)
                    .Select(m => MovingBoatAdcpMeasurementModel.LoadExisting(this, m.MeasurementId)));
            // Later measurements are subscribed in AddMeasurement or
            // ResetSelectedMeasurementToOriginalSettings, and DeleteMeasurement and the reset
            // unsubscribe them.
            foreach (var measurement in _adcpMeasurements)
                measurement.ConfigurationDataChanged += MeasurementConfigurationDataChanged;
            // Screens can observe the list through this wrapper, but only this class changes it.
            AdcpMeasurements = new ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel>(_adcpMeasurements);

            SessionSummary = new MovingBoatSessionSummaryModel(this);
            // The summary must exist before the selection is set, because the selection setter
            // reads SessionSummary.
            SessionSummary.UpdateSessionSummary();
            // Selecting the last measurement loads its samples; an empty session leaves the
            // selection null.
            SelectedAdcpMeasurement = _adcpMeasurements.LastOrDefault();
        }

        public event EventHandler<MovingBoatDataSessionConfigurationDataChangedEventArgs> ConfigurationDataChanged;

        public override bool IsDataCollection { get; }
        public override bool IsRealTimeDataCollectionActive => _realTimeAdcpMeasurement != null;

        public ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel> AdcpMeasurements { get; }
        public MovingBoatSessionSummaryModel SessionSummary { get; }

        /// <summary>
        /// Only the selected measurement keeps its samples in memory; selecting another one loads
        /// its samples and unloads those of the previous selection.
        /// </summary>
        public MovingBoatAdcpMeasurementModel SelectedAdcpMeasurement
        {
            get => _selectedAdcpMeasurement;
            set
            {
                var previous = _selectedAdcpMeasurement;
                // Setting the same measurement again returns here, with no loading or unloading.
                if (!SetProperty(ref _selectedAdcpMeasurement, value))
                    return;
                // The new selection's samples load before the previous selection's are released.
                _selectedAdcpMeasurement?.LoadSamples();
                // A previous selection that was removed from the list is not unloaded here,
                // because its caller disposes it. One with unsaved changes keeps its samples in
                // memory.
                if (previous != null && _adcpMeasurements.Contains(previous) && !previous.HasUnsavedChanges)
                    previous.UnloadSamples();
                // Keeps the summary selection on the same measurement; it becomes null if no
                // summary item refers to it.
                if (_selectedAdcpMeasurement != null && SessionSummary.SelectedSessionSummaryItem?.Measurement != _selectedAdcpMeasurement)
                    SessionSummary.SelectedSessionSummaryItem = SessionSummary.SessionSummaryItems.FirstOrDefault(s => s.Measurement == _selectedAdcpMeasurement);
            }
        }

        public MovingBoatAdcpMeasurementModel RealTimeAdcpMeasurement
        {
            get => _realTimeAdcpMeasurement;
            private set
            {
                // IsRealTimeDataCollectionActive is derived from this field, so it is announced
                // along with it.
                if (SetProperty(ref _realTimeAdcpMeasurement, value))
                    NotifyPropertyChanged(nameof(IsRealTimeDataCollectionActive));
            }
        }

        /// <summary>
        /// Set while an SMBA is being recorded station by station; null otherwise.
        /// </summary>
        public SmbaDataCollectionSettings ActiveSmbaDataCollectionSettings
        {
            get => _activeSmbaDataCollectionSettings;
            set => SetProperty(ref _activeSmbaDataCollectionSettings, value);
        }

        #region Real-time measurement

        /// <summary>
        /// Starts a new real-time measurement from the session's transect template. Sampling starts
        /// when its first step is set. An SMBA starts station by station with the saved SMBA data
        /// collection settings.
        /// </summary>
        public MovingBoatAdcpMeasurementModel AddRealTimeAdcpMeasurement(AdcpMeasurementType adcpMeasurementType)
        {
            // Only one real-time measurement can run at a time.
            if (_realTimeAdcpMeasurement != null)
                throw new InvalidOperationException("A real-time measurement is already active");

            // Settings that are already active are reused; otherwise the saved ones are read,
            // defaulting to 1 measurement of 300 samples.
            if (adcpMeasurementType == AdcpMeasurementType.Smba && ActiveSmbaDataCollectionSettings == null)
            {
                var settings = SettingsManager.LoadSettings("SmbaDataCollectionSettings");
                ActiveSmbaDataCollectionSettings = new SmbaDataCollectionSettings(
                    settings.GetInt("NumberOfMeasurements", 1), settings.GetInt("NumberOfSamplesPerMeasurement", 300), 0);
            }

            // The new measurement is not added to the list or the session until it is committed.
            RealTimeAdcpMeasurement = MovingBoatAdcpMeasurementModel.CreateNew(this, adcpMeasurementType, RawSession.GetTransectSetupTemplate());
            return _realTimeAdcpMeasurement;
        }

        /// <summary>
        /// Stores the real-time measurement in the session and makes it the selected measurement.
        /// </summary>
        public void CommitRealTimeAdcpMeasurement()
        {
            var measurement = _realTimeAdcpMeasurement;
            if (measurement == null)
                return;

            // The samples are committed first; AddMeasurement then marks the session unsaved and
            // raises ConfigurationDataChanged.
            measurement.CommitRealTimeSamples();
            // Real-time collection is reported as ended before the measurement appears in the
            // list.
            RealTimeAdcpMeasurement = null;
            AddMeasurement(measurement);
            SelectedAdcpMeasurement = measurement;
        }

        public void DiscardRealtimeAdcpMeasurement()
        {
            var measurement = _realTimeAdcpMeasurement;
            if (measurement == null)
                return;

            // Observers lose the reference before the measurement is disposed; it is never added
            // to the session.
            RealTimeAdcpMeasurement = null;
            measurement.Dispose();
        }

        #endregion

        #region Measurement editing

        public void DeleteMeasurement(MovingBoatAdcpMeasurementModel measurement)
        {
            // The real-time measurement is not in the list or in storage, so it is discarded
            // instead of deleted.
            if (measurement == _realTimeAdcpMeasurement)
            {
                DiscardRealtimeAdcpMeasurement();
                return;
            }

            // The measurement is deleted from storage and unsubscribed, and the summary updated,
            // before it leaves the list and is disposed.
            RawSession.DeleteAdcpMeasurement(measurement.AdcpMeasurementId);
            measurement.ConfigurationDataChanged -= MeasurementConfigurationDataChanged;
            SessionSummary.UpdateSessionSummary(measurement);
            _adcpMeasurements.Remove(measurement);
            if (_selectedAdcpMeasurement == measurement)
            {
                // Clearing the field first means the setter sees no previous selection and skips
                // the unload. If the list is now empty, LastOrDefault gives null,
                // SetProperty(null, null) reports no change, and the explicit notification below
                // still informs observers.
                _selectedAdcpMeasurement = null;
                SelectedAdcpMeasurement = _adcpMeasurements.LastOrDefault();
                NotifyPropertyChanged(nameof(SelectedAdcpMeasurement));
            }
            measurement.Dispose();
            // The session is marked unsaved and ConfigurationDataChanged fires even though the
            // deleted measurement itself raised nothing.
            NotifyConfigurationDataChanged();
        }

        /// <summary>
        /// Copies measurements of another session into this one; each gets the next free index of
        /// this session. A null list copies every measurement.
        /// </summary>
        public void CopyAdcpMeasurementsFromAnotherSession(Framework.Data.SessionStorage.DataSession sourceSession, IList<string> measurementIds)
        {
            // A null id list matches every measurement; ToArray fixes the set in index order
            // before any copy changes this session.
            var sourceMeasurements = sourceSession.ListAdcpMeasurements()
                .Where(m => measurementIds == null || measurementIds.Contains(m.MeasurementId))
                .OrderBy(m => m.MeasurementIndex)
                .ToArray();
            MovingBoatAdcpMeasurementModel lastCopied = null;
            foreach (var source in sourceMeasurements)
            {
                // Each copy gets a new id built from its type, time and local time tag.
                var newId = RawSession.GenerateNewAdcpMeasurementId(source.MeasurementType, source.MeasurementTime, source.LocalTimeTag);
                RawSession.CopyAdcpMeasurementFromAnotherSession(sourceSession, source.MeasurementId, newId);
                lastCopied = MovingBoatAdcpMeasurementModel.LoadExisting(this, newId);
                AddMeasurement(lastCopied);
            }
            // Nothing copied leaves the selection unchanged; otherwise the last copy becomes
            // selected.
            if (lastCopied != null)
                SelectedAdcpMeasurement = lastCopied;
        }

        /// <summary>
        /// Drops the post-processing changes of the selected measurement and reloads it with the
        /// settings it was recorded with.
        /// </summary>
        public void ResetSelectedMeasurementToOriginalSettings()
        {
            var measurement = _selectedAdcpMeasurement;
            if (measurement == null)
                return;

            // Storage is reverted first so the reload below reads the original configuration.
            RawSession.RevertAdcpMeasurementToOriginalConfiguration(measurement.AdcpMeasurementId);
            // The index is kept so the reloaded model takes the old one's place in the list.
            var index = _adcpMeasurements.IndexOf(measurement);
            measurement.ConfigurationDataChanged -= MeasurementConfigurationDataChanged;
            SessionSummary.UpdateSessionSummary(measurement);

            var reloaded = MovingBoatAdcpMeasurementModel.LoadExisting(this, measurement.AdcpMeasurementId);
            reloaded.ConfigurationDataChanged += MeasurementConfigurationDataChanged;
            _adcpMeasurements[index] = reloaded;
            SessionSummary.UpdateSessionSummary(reloaded);
            // With the field cleared, the setter sees no previous selection, so the replaced model
            // is disposed below instead of unloaded.
            _selectedAdcpMeasurement = null;
            SelectedAdcpMeasurement = reloaded;
            measurement.Dispose();
            NotifyConfigurationDataChanged();
        }

        private void AddMeasurement(MovingBoatAdcpMeasurementModel measurement)
        {
            _adcpMeasurements.Add(measurement);
            measurement.ConfigurationDataChanged += MeasurementConfigurationDataChanged;
            SessionSummary.UpdateSessionSummary(measurement);
            NotifyConfigurationDataChanged();
        }

        private void MeasurementConfigurationDataChanged(object sender, MovingBoatAdcpMeasurementConfigurationDataChangedEventArgs e)
        {
            NotifyConfigurationDataChanged();
        }

        private void NotifyConfigurationDataChanged()
        {
            // Every configuration change marks the session unsaved; only Save and SaveAs clear the
            // flag.
            HasUnsavedChanges = true;
            ConfigurationDataChanged?.Invoke(this, new MovingBoatDataSessionConfigurationDataChangedEventArgs(this));
        }

        #endregion

        #region Saving

        public override void Save(bool isLocked)
        {
            // Measurement changes go to temporary storage first, so the summary and the session
            // save both see them.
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
            foreach (var measurement in _adcpMeasurements)
                measurement.SaveChanges();
        }

        /// <summary>
        /// The summary file is written only when at least one measurement is enabled in the summary.
        /// </summary>
        public void SaveSummaryFile()
        {
            // With no measurement enabled in the summary, no summary file is written at all.
            if (!_adcpMeasurements.Any(m => m.IsEnabledInSessionSummary))
                return;
            // The summary reads the samples of every measurement it lists.
            foreach (var measurement in _adcpMeasurements.Where(m => m.IsEnabledInSessionSummary && !m.SamplesLoaded))
                measurement.LoadSamples();
            RawSession.SaveSummaryFile(this.GenerateExport());
        }

        public override void UpdateOnUnitsChanged()
        {
            // The real-time measurement is included too; the null-conditional check skips it when
            // none is running and skips measurements without loaded samples.
            foreach (var measurement in _adcpMeasurements.Concat(new[] { _realTimeAdcpMeasurement }).Where(m => m?.SamplesLoaded == true))
                measurement.ReinitializeDisplayData();
        }

        #endregion

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            // Disposing discards a running real-time measurement rather than committing it.
            DiscardRealtimeAdcpMeasurement();
            foreach (var measurement in _adcpMeasurements)
                measurement.DisplayData?.Charts.ForceUpdateSettings();
            MovingBoatDisplayDataModel.SaveConfiguration();
            SessionSummary.Dispose();
            foreach (var measurement in _adcpMeasurements)
                measurement.Dispose();

            // The raw session may already be disposed. A data-collection session first moves
            // pending measurement changes to temporary storage.
            if (!RawSession.IsDisposed)
            {
                if (IsDataCollection)
                    CommitPendingChangesToTemporaryStorage();
                RawSession.Dispose();
            }
        }
    }
}
