using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;
using TalteVan.Units;
using System.IO;
using System.Linq;

namespace TalteVan.AppLogic.Screens.Shared.DataSession
{
    /// <summary>
    /// Base abstract class for representing a data session (raw or real-time)
    /// </summary>
    /// <typeparam name="T">The raw data session class</typeparam>
    public abstract class DataSessionModelBase<T> : ScreenModelBase, IDataSessionModel where T : Framework.Data.SessionStorage.DataSession
    {
        private bool _hasUnsavedChanges;

        /// <summary>
        /// Gets a value indicating whether this instance is a data collection session
        /// </summary>
        public abstract bool IsDataCollection { get; }
        /// <summary>
        /// Gets a value indicating whether this instance is an active data collection session
        /// </summary>
        public abstract bool IsRealTimeDataCollectionActive { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is stationary.
        /// </summary>
        public bool IsStationary => RawSession is StationaryDataSession;

        /// <summary>
        /// Save the session
        /// </summary>
        /// <param name="isLocked">Whether the session is locked</param>
        public abstract void Save(bool isLocked);
        /// <summary>
        /// Save the session to a new location
        /// </summary>
        /// <param name="path">The new location to save to</param>
        public abstract void SaveAs(string path);
        /// <summary>
        /// Commit pending changes while the session is unlocked to temporary storage.
        /// </summary>
        public abstract void CommitPendingChangesToTemporaryStorage();
        /// <summary>
        /// Update for a change to <see cref="EditableSessionModel.SelectedUnitsFormat"/>.
        /// </summary>
        public abstract void UpdateOnUnitsChanged();

        /// <summary>
        /// Gets or sets a value indicating whether there are unsaved changes to this data session.
        /// </summary>
        public bool HasUnsavedChanges
        {
            get { return _hasUnsavedChanges; }
            set { SetProperty(ref _hasUnsavedChanges, value); }
        }
        /// <summary>
        /// Gets the Raw Data Session
        /// </summary>
        public T RawSession { get; }
        Framework.Data.SessionStorage.DataSession IDataSessionModel.RawSession => RawSession;

        /// <summary>
        /// Gets the display name for the time zone of the data session
        /// </summary>
        public string DisplayTimeZoneName => UnitsUtilities.GetDisplayTimeZoneName(RawSession.Properties.DataCollectionLocalTimeUtcOffset, true);

        /// <summary>
        /// A real-time session is titled with its process name plus a real-time tag. Otherwise the
        /// title is the session file name without its extension.
        /// </summary>
        protected DataSessionModelBase(T rawSession) : base(rawSession.IsDataCollection ? rawSession.Process.Translate() + " (" + Lang.Common_RealTime + ")" : Path.GetFileNameWithoutExtension(rawSession.SessionPath))
        {
            RawSession = rawSession;
        }

        /// <summary>
        /// Gets the text to display for this session in ProjectExplorer.
        /// </summary>
        /// <returns>The session display name.</returns>
        public string GetSessionDisplayName()
        {
            if (RawSession.IsDataCollection)
                return Lang.Common_DataCollection;
            if (!TemporaryStorageManager.IsPathInTemporaryStorage(RawSession.SessionPath))
                return Path.GetFileName(RawSession.SessionPath);
            if (RawSession is Framework.Data.MovingBoat.MovingBoatDataSession mbds)
            {
                var measurementIds = mbds.ListAdcpMeasurements().Select(m => m.MeasurementId).ToArray();
                if (measurementIds.Length >= 1)
                    return string.Join(", ", measurementIds);
            }
            return "#";
        }
    }
}
