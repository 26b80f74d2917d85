/*
 * Builds the view state for one connected handheld. It wraps the communicator, reads the device
 * info once at construction to form a display string and an upgrade flag, and tracks whether any
 * folder item is selected. Two handlers on FolderItems keep HasSelection current: one for list
 * changes and one for item property changes. RemotePath drives DisplayPath, which trims the
 * data-files folder prefix unless admin mode is on. Dispose releases the wrapped communicator
 * once.
 */
using TalteVan.Framework.Communication;
using TalteVan.Framework.Communication.Handheld;
using TalteVan.Framework.Communication.Handheld.Commands;
using TalteVan.Globals;
using TalteVan.UI.Mvvm.SharedModels;
using TalteVan.UI.Mvvm.SharedModels.Device;
using Talrarel.Framework.UI.Collections;
using TalteVan.UI.Views.Main;
using System;
using System.Linq;

namespace TalteVan.UI.Views.Device
{
    public class DeviceViewModel : ModelBase, IDisposable
    {
        public DeviceViewModel(HandheldCommunicator handheldCommunicator)
        {
            HandheldCommunicator = new HandheldCommunicatorModel(handheldCommunicator);
            TaskManager = AppContext.TaskManager;
            FolderItems = new NotifyItemsChangedObservableCollection<FolderItemModel>();
            // Adding, removing or clearing items recomputes the flag, so removing the only
            // selected item turns HasSelection false.
            FolderItems.CollectionChanged += (sender, e) => HasSelection = FolderItems.Any(f => f.IsSelected);
            FolderItems.ItemChanged += (sender, e) =>
            {
                // An item change recomputes the flag only when its property name passes this check
                // against IsSelected, so changes to other item properties leave HasSelection
                // alone.
                if (GlobalUtilities.StringIsNullEmptyOrValue(e.PropertyName, "IsSelected"))
                    HasSelection = FolderItems.Any(f => f.IsSelected);
            };
            // Get the device info.
            var info = HandheldCommunicator.GetConnectionTimeDeviceInfo();
            DeviceInfoText = info.DeviceSerialNumber + " v" + info.DeviceFirmwareVersion + (info.IsLoader ? " - Loader" : "");
            // The Version constructor throws for a string such as "1", and the empty catch then
            // leaves UpgradeAvailable false. For a non-loader device, "1.5" gives 1.5 < 2.0 and
            // sets the flag true.
            try
            {
                var deviceVersion = new Version(info.DeviceFirmwareVersion);
                var upgradeVersion = new Version("2.0");
                UpgradeAvailable = deviceVersion < upgradeVersion && !info.IsLoader;
            }
            catch { }
        }

        public HandheldCommunicatorModel HandheldCommunicator { get; private set; }
        public UserInterfaceTaskManager TaskManager { get; private set; }
        public NotifyItemsChangedObservableCollection<FolderItemModel> FolderItems { get; private set; }
        public string DeviceInfoText { get; private set; }
        public bool UpgradeAvailable { get; private set; }


        public bool HasSelection
        {
            get { return _hasSelection; }
            private set { SetProperty(ref _hasSelection, value); }
        }
        private bool _hasSelection = false;

        public bool IsAdminModeOn
        {
            get { return _isAdminModeOn; }
            set { SetProperty(ref _isAdminModeOn, value); }
        }
        private bool _isAdminModeOn = false;

        public string RemotePath
        {
            get { return _remotePath; }
            set
            {
                if (SetProperty(ref _remotePath, value, "RemotePath"))
                {
                    // DisplayPath is derived only here, when SetProperty reports that RemotePath
                    // changed, so toggling IsAdminModeOn alone does not recompute it. With admin
                    // mode off, the data-files folder itself shows as "/" and a deeper path shows
                    // only the text after that prefix.
                    if (_isAdminModeOn)
                        DisplayPath = _remotePath;
                    else
                        DisplayPath = _remotePath == CommunicationUtilities.DataFilesFolderPath ? 
                            "/" : _remotePath.Substring(CommunicationUtilities.DataFilesFolderPath.Length);
                }
            }
        }
        private string _remotePath = CommunicationUtilities.DataFilesFolderPath;

        public string DisplayPath
        {
            get { return _displayPath; }
            private set { SetProperty(ref _displayPath, value, "DisplayPath"); }
        }
        private string _displayPath = "/";

        public StatusMessagesPopupControlModel StatusMessagesPopupControlModel { get; private set; }
        private bool _isDisposed;

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            HandheldCommunicator.Dispose();
        }
    }
}
