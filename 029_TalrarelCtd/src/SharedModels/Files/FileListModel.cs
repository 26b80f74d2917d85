/*
 * Keeps a read-only observable list of FileModel wrappers for the CTD files that pass the current
 * DataFilter. A filter change rebuilds the whole list from the database, newest cast first, while
 * a single-file update event adds, removes or refreshes only that file. After each rebuild, add or
 * remove, it publishes a new array-backed snapshot for other threads and raises
 * ThreadSafeListSnapshotUpdated, which checks that the caller is on the application dispatcher
 * thread. It also keeps a selected-file count from NotifySelectionChanged calls, relays selection
 * events, and asks every item to refresh when display units or the sample-list type change.
 * Dispose detaches its three event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Settings;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.Units;

namespace Talrarel.Ctd.SharedModels.Files
{
    [Component(Lifestyle.Singleton)]
    public sealed class FileListModel : ReadOnlyObservableCollection<FileModel>, IDisposable
    {
        #region Public members

        #region Public properties
        public DatabaseConnector DatabaseConnector { get; private set; }
        public DataFilter DataFilter { get; private set; }
        public CtdFileManager CtdFileManager { get; private set; }

        /// <summary>
        /// Gets an immutable list created from a snapshot of the current
        /// 'FileModel' items in the contained 'ObservableCollection'. This
        /// thread-safe list is updated when an item is added, removed, or
        /// replaced in the original observable container.
        /// </summary>
        public ReadOnlyCollection<FileModel> ThreadSafeListSnapshot { get; private set; }

        /// <summary>
        /// Maintained only by NotifySelectionChanged and never recounted from the items, so it
        /// stays correct only if each selection change is reported exactly once.
        /// </summary>
        public int SelectedItemsCount { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The base class wraps this new ObservableCollection; the class edits it through Items,
        /// while outside code sees only the read-only view.
        /// </summary>
        public FileListModel(DatabaseConnector databaseConnector, DataFilter dataFilter, CtdFileManager ctdFileManager)
            : base(new ObservableCollection<FileModel>())
        {
            DatabaseConnector = databaseConnector;
            DataFilter = dataFilter;
            CtdFileManager = ctdFileManager;

            // Calling the handler directly fills the list and snapshot before the subscriptions
            // exist; because the handler verifies dispatcher access, construction must happen on
            // the UI thread.
            DataFilterChangedEventHandler(this, new EventArgs());
            DataFilter.FilterChanged += DataFilterChangedEventHandler;
            CtdFileManager.CtdFileUpdated += CtdFileUpdatedEventHandler;
            AppSettings.SettingsUpdated += SettingsUpdated;
        }

        #endregion

        #endregion

        #region Private members

        /// <summary>
        /// These four fields keep the last-seen settings so SettingsUpdated can tell whether
        /// anything relevant changed.
        /// </summary>
        private SampleListType _sampleListType = AppSettings.ChartsSampleListType;
        private IUnitOfMeasurement _conductivityDisplayUnit = CtdConductivityMeasurement.Instance.DisplayUnit;
        private IUnitOfMeasurement _temperatureDisplayUnit = CtdTemperatureMeasurement.Instance.DisplayUnit;
        private IUnitOfMeasurement _pressureDisplayUnit = CtdPressureMeasurement.Instance.DisplayUnit;

        /// <summary>
        /// Tells all contained <see cref="FileModel"/> instances to notify all subscribers that their
        /// sample-derived values may have changed (due to changing Display Units, or because a new
        /// SampleListType was selected).
        /// </summary>
        private void SettingsUpdated(object sender, EventArgs e)
        {
            // Settings updates can concern unrelated settings; items refresh only when one of
            // these four values differs. The unit comparisons are by reference, since they are
            // interface-typed.
            if (_sampleListType != AppSettings.ChartsSampleListType
                || _conductivityDisplayUnit != CtdConductivityMeasurement.Instance.DisplayUnit
                || _temperatureDisplayUnit != CtdTemperatureMeasurement.Instance.DisplayUnit
                || _pressureDisplayUnit != CtdPressureMeasurement.Instance.DisplayUnit)
            {
                _sampleListType = AppSettings.ChartsSampleListType;
                _conductivityDisplayUnit = CtdConductivityMeasurement.Instance.DisplayUnit;
                _temperatureDisplayUnit = CtdTemperatureMeasurement.Instance.DisplayUnit;
                _pressureDisplayUnit = CtdPressureMeasurement.Instance.DisplayUnit;

                // Each item is notified; the list itself is not rebuilt.
                foreach (FileModel fileModel in this)
                    fileModel.NotifyDisplayValuesChanged();
            }
        }

        private void DataFilterChangedEventHandler(object sender, EventArgs e)
        {
            // VerifyAccess throws InvalidOperationException when called off the dispatcher thread,
            // which guards every change below to the observable collection.
            Application.Current.Dispatcher.VerifyAccess();

            // Items are deselected before being dropped, so nothing removed from the list remains
            // marked as selected.
            foreach (var fileModel in Items)
                fileModel.IsSelected = false;

            Items.Clear();

            using (CtdDatabaseModel ctdDatabaseModel = DatabaseConnector.GetCtdDatabaseModel())
            {
                // Because the result is an IQueryable, the filter predicate is applied as an
                // expression on the database query.
                IQueryable<CtdFile> ctdFilesQueryable = ctdDatabaseModel.CtdFiles.Where(DataFilter.FilterPredicate);
                var orderedCtdFilesQueryable = ctdFilesQueryable.OrderByDescending(c => c.CastTime);
                var ctdFiles = orderedCtdFilesQueryable;
                // The query is enumerated inside the using block, so the database model is still
                // alive while rows are read and wrapped.
                foreach (var ctdFile in ctdFiles)
                    Items.Add(new FileModel(this, ctdFile));
            }
            // A single snapshot is published after the whole rebuild, not once per added item.
            UpdateThreadSafeListSnapshot();
        }

        private void CtdFileUpdatedEventHandler(object sender, CtdFileUpdatedEventArgs e)
        {
            // Null when the updated file is not currently shown.
            var fileModel = Items.FirstOrDefault(f => f.Id == e.Id);

            using (CtdDatabaseModel ctdDatabaseModel = DatabaseConnector.GetCtdDatabaseModel())
            {
                IQueryable<CtdFile> ctdFilesQueryable = ctdDatabaseModel.CtdFiles.Where(DataFilter.FilterPredicate);
                // Re-querying through the filter means a file that still exists but no longer
                // matches the filter is treated as missing.
                CtdFile dbFile = ctdFilesQueryable.FirstOrDefault(f => f.Id == e.Id);

                // The file neither matches the filter nor is shown, so nothing changes.
                if (dbFile == null && fileModel == null) return;

                if (dbFile == null) // Missing, so just remove it if it exists
                {
                    // fileModel cannot be null here, since the case where both are null has
                    // already returned.
                    fileModel.IsSelected = false;
                    Items.Remove(fileModel);
                    UpdateThreadSafeListSnapshot();
                    return;
                }

                // The insert position is the number of items whose serial number sorts ordinally
                // before the new file's; with shown serials "A", "A", "C" and a new "B", the index
                // is 2.
                if (fileModel == null) // Not in the list yet, so just add one
                {
                    // Add it in serial number order
                    int index = Items.Count(f => String.CompareOrdinal(f.DeviceSerialNumber, dbFile.Device.SerialNumber) < 0);
                    Items.Insert(index, new FileModel(this, dbFile));
                    UpdateThreadSafeListSnapshot();
                    return;
                }
                // Already in the list, update it
                fileModel.InitializePropertiesFromDbFile(dbFile);
            }
        }

        /// <summary>
        /// ToArray copies the items, so later changes to Items never affect a published snapshot;
        /// each update replaces the snapshot instead of modifying it.
        /// </summary>
        private void UpdateThreadSafeListSnapshot()
        {
            ThreadSafeListSnapshot = new ReadOnlyCollection<FileModel>(Items.ToArray());
            NotifyThreadSafeListSnapshotUpdated();
        }

        #region Event for thread-safe, immutable list update

        public event EventHandler ThreadSafeListSnapshotUpdated;

        private void NotifyThreadSafeListSnapshotUpdated()
        {
            Application.Current.Dispatcher.VerifyAccess();
            if (ThreadSafeListSnapshotUpdated != null)
                ThreadSafeListSnapshotUpdated(this, new EventArgs());
        }
        #endregion

        #region FileSelectionChanged handler stuff

        public event EventHandler<FileSelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// The count moves by one per event and is reset to zero on SelectionCleared; for example,
        /// two selected files followed by FileUnselected give 1.
        /// </summary>
        internal void NotifySelectionChanged(FileSelectionChangeType selectionChangeType,
            FileModel fileModel)
        {
            Application.Current.Dispatcher.VerifyAccess();

            switch (selectionChangeType)
            {
                case FileSelectionChangeType.SelectionCleared:
                    SelectedItemsCount = 0;
                    break;
                case FileSelectionChangeType.FileSelected:
                    SelectedItemsCount++;
                    break;
                case FileSelectionChangeType.FileUnselected:
                    SelectedItemsCount--;
                    break;
            }

            if (SelectionChanged != null)
                SelectionChanged(this,
                    new FileSelectionChangedEventArgs(selectionChangeType, fileModel));
        }

        public event EventHandler<FileSelectionChangedEventArgs> DisplayedChartsSelectionChanged;

        /// <summary>
        /// Unlike NotifySelectionChanged, this relays the event without touching
        /// SelectedItemsCount.
        /// </summary>
        internal void NotifyDisplayedChartsSelectionChanged(FileSelectionChangeType selectionChangeType,
            FileModel fileModel)
        {
            Application.Current.Dispatcher.VerifyAccess();

            if (DisplayedChartsSelectionChanged != null)
                DisplayedChartsSelectionChanged(this,
                    new FileSelectionChangedEventArgs(selectionChangeType, fileModel));
        }
        #endregion

        /// <summary>
        /// AppSettings.SettingsUpdated is a static event, so without this unsubscription that event
        /// would keep the instance alive.
        /// </summary>
        public void Dispose()
        {
            DataFilter.FilterChanged -= DataFilterChangedEventHandler;
            CtdFileManager.CtdFileUpdated -= CtdFileUpdatedEventHandler;
            AppSettings.SettingsUpdated -= SettingsUpdated;
        }

        #endregion
    }
}
