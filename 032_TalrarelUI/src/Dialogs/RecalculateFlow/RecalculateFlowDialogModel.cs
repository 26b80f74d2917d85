/*
 * Holds the state behind the recalculate flow dialog for one recorded file. The constructor reads
 * the file's device configuration, wraps it in a device snapshot and hands that to a system status
 * display model, which is the only store of the snapshot afterwards. Editors reach the
 * configuration through the DeviceInfoSnapshot property, and SaveChanges swaps in a new snapshot
 * with a cloned configuration, which raises a change notification. The site memory choice starts
 * from the file's workspace file and is written back by the dialog when it saves.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.UI.UserControls.SystemStatusDisplay;
using Talrarel.UI.Views.SystemConfiguration.Editors;

namespace Talrarel.UI.Dialogs.RecalculateFlow
{
    public sealed class RecalculateFlowDialogModel :
        ControlModelBase,
        ISystemConfigurationEditorViewModel
    {
        /// <summary>
        /// Creates the status display model before any code reads DeviceInfoSnapshot, because the
        /// property reads and writes through that model and would fail while it is null.
        /// </summary>
        public RecalculateFlowDialogModel(IResolver resolver, string filePath)
            : base(resolver)
        {
            FilePath = filePath;

            RecordedFileInfo fileInfo = new RecordedFileInfo(FilePath);
            // The configuration keeps the local path of the recorded file it came from.
            fileInfo.DeviceConfiguration.FilePathLocal = filePath;

            // The snapshot marks the file as recalculating, not running and without recorder
            // errors; battery voltage is NaN, memory figures are zero, board version is unknown
            // and there are no new files.
            DeviceInfoSnapshot deviceInfo =
                new DeviceInfoSnapshot(false, true, false, double.NaN, 0, 0, 0,
                InstrumentBoardVersion.Unknown, null, 
                fileInfo.DeviceConfiguration);

            // Site memory defaults to on when the file has no workspace file; otherwise the saved
            // workspace value is used.
            _useSiteMemory = 
                (fileInfo.WorkspaceFile == null ||
                fileInfo.WorkspaceFile.UseSiteMemory) ? true : false;

            SystemStatusDisplayControlModel = new SystemStatusDisplayControlModel(
                base.Resolver,
                isDeviceStatusCodeEnabled: false,
                isSiteMemoryEnabled: true,
                isSmartSensorStatusEnabled: false,
                isPopulateGageHeightWithWaterLevelEnabled: false,
                isRecordedFiles: true,
                isAreaCompletedEnabled: false);
            SystemStatusDisplayControlModel.DeviceInfoSnapshot = deviceInfo;
        }

        public string FilePath
        {
            get;
            private set;
        }

        public SystemStatusDisplayControlModel SystemStatusDisplayControlModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Always notifies on set, even when the same snapshot is assigned, unlike UseSiteMemory.
        /// </summary>
        public Talrarel.BusinessLogic.Devices.DeviceInfoSnapshot DeviceInfoSnapshot
        {
            get
            {
                return SystemStatusDisplayControlModel.DeviceInfoSnapshot;
            }
            set
            {
                SystemStatusDisplayControlModel.DeviceInfoSnapshot = value;
                NotifyPropertyChanged("DeviceInfoSnapshot");
            }
        }

        private bool _useSiteMemory;

        public bool UseSiteMemory
        {
            get { return _useSiteMemory; }
            set 
            {
                // Skips the notification when the value does not change.
                if (_useSiteMemory == value)
                {
                    return;
                }
                _useSiteMemory = value; 
                NotifyPropertyChanged("UseSiteMemory");
            }
        }

        /// <summary>
        /// Copies every snapshot field, replacing only the configuration with the result of its
        /// Clone(), and assigns through the property so bound views are notified.
        /// </summary>
        public void SaveChanges()
        {
            this.DeviceInfoSnapshot =
                new DeviceInfoSnapshot(
                this.DeviceInfoSnapshot.IsRunning,
                this.DeviceInfoSnapshot.IsRecalculating,
                this.DeviceInfoSnapshot.IsRecorderErrorDetected,
                this.DeviceInfoSnapshot.BatteryVoltage,
                this.DeviceInfoSnapshot.FreeMemoryMegabytes,
                this.DeviceInfoSnapshot.FreeMemoryPercent,
                this.DeviceInfoSnapshot.FreeMemoryDays,
                this.DeviceInfoSnapshot.InstrumentBoardVersion,
                this.DeviceInfoSnapshot.NewFiles,
                this.DeviceInfoSnapshot.DeviceConfiguration.Clone());
        }
    }
}
