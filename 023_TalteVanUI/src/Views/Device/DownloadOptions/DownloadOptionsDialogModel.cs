/*
 * Holds the download options and persists them in the application settings. The constructor loads
 * each value from the "DownloadOptions" property bag, and SaveSettings writes them back under the
 * same keys, so the two must stay in step. The do-not-show flag lives outside the bag as the
 * inverse of AppSettings.ShowDownloadOptionsDialog.
 */
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Device.DownloadOptions
{
    public class DownloadOptionsDialogModel : ModelBase
    {
        private string _downloadLocation;
        private DownloadFolderOrganization _folderOrganization;
        private DownloadConflictResolution _conflictResolution;
        private bool _removeDownloadedFilesFromDevice;
        private bool _doNotShowThisDialogAgain;

        public DownloadOptionsDialogModel()
        {
            // Each read passes the field's current value as the default, and at this point those
            // are the type defaults: null for the location, the enums' zero value and false.
            var bag = AppSettings.ControlSettings.GetPropertyBag("DownloadOptions", new PropertyBag());
            _downloadLocation = bag.GetString("DownloadLocation", _downloadLocation);
            _folderOrganization = bag.GetEnum("FolderOrganization", _folderOrganization);
            _conflictResolution = bag.GetEnum("ConflictResolution", _conflictResolution);
            _removeDownloadedFilesFromDevice = bag.GetBool("RemoveDownloadedFilesFromDevice", _removeDownloadedFilesFromDevice);
            _doNotShowThisDialogAgain = !AppSettings.ShowDownloadOptionsDialog;
        }

        public string DownloadLocation
        {
            get { return _downloadLocation; }
            set { SetProperty(ref _downloadLocation, value); }
        }

        public DownloadFolderOrganization FolderOrganization
        {
            get { return _folderOrganization; }
            set { SetProperty(ref _folderOrganization, value); }
        }

        public DownloadConflictResolution ConflictResolution
        {
            get { return _conflictResolution; }
            set { SetProperty(ref _conflictResolution, value); }
        }

        public bool RemoveDownloadedFilesFromDevice
        {
            get { return _removeDownloadedFilesFromDevice; }
            set { SetProperty(ref _removeDownloadedFilesFromDevice, value); }
        }

        public bool DoNotShowThisDialogAgain
        {
            get { return _doNotShowThisDialogAgain; }
            set { SetProperty(ref _doNotShowThisDialogAgain, value); }
        }

        public void SaveSettings()
        {
            // The bag is built fresh from the current field values rather than from the one loaded
            // in the constructor.
            var bag = new PropertyBag();
            bag.SetString("DownloadLocation", _downloadLocation);
            bag.SetEnum("FolderOrganization", _folderOrganization);
            bag.SetEnum("ConflictResolution", _conflictResolution);
            bag.SetBool("RemoveDownloadedFilesFromDevice", _removeDownloadedFilesFromDevice);
            // Both the dialog flag and the bag are updated before AppSettings.Save is called once
            // at the end.
            AppSettings.ShowDownloadOptionsDialog = !_doNotShowThisDialogAgain;
            AppSettings.ControlSettings.SetPropertyBag("DownloadOptions", bag);
            AppSettings.Save();
        }
    }
}
