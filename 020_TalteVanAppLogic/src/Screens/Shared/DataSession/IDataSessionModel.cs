/*
 * Declares what a data session model exposes: its kind, unsaved-change tracking, saving, display
 * names and unit updates, with change notification through INotifyPropertyChanged.
 */
namespace TalteVan.AppLogic.Screens.Shared.DataSession
{
    public interface IDataSessionModel : System.ComponentModel.INotifyPropertyChanged
    {
        bool IsStationary { get; }
        bool IsDataCollection { get; }

        /// <summary>
        /// Settable, so callers can raise or clear the flag as well as read it.
        /// </summary>
        bool HasUnsavedChanges { get; set; }
        string GetSessionDisplayName();
        bool IsRealTimeDataCollectionActive { get; }

        TalteVan.Framework.Data.SessionStorage.DataSession RawSession { get; }
        void Save(bool isLocked);
        void SaveAs(string path);
        void CommitPendingChangesToTemporaryStorage();

        string DisplayTimeZoneName { get; }
        void UpdateOnUnitsChanged();
    }
}
