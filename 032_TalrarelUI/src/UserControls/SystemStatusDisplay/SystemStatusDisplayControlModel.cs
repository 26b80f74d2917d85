/*
 * Holds what the system status display shows. A set of flags, fixed at construction, chooses which
 * parts of the device information are visible. A device snapshot, replaced by callers, supplies
 * the data. Setting the snapshot always raises a change notification, so bound views refresh even
 * when the same instance is assigned again.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.UI.UserControls.SystemStatusDisplay
{
    /// <summary>
    /// The system status shown beside the configuration editors: the device snapshot and which of
    /// its parts are shown. Offline means a deployment plan file rather than a connected
    /// instrument.
    /// </summary>
    public sealed class SystemStatusDisplayControlModel : ControlModelBase
    {
        /// <summary>
        /// This can be null until a caller sets a snapshot.
        /// </summary>
        private DeviceInfoSnapshot _deviceInfoSnapshot;

        /// <summary>
        /// Every flag defaults to false, so callers pass only the parts they want shown by name.
        /// The flags have private setters and raise no notification, so they stay as constructed
        /// for the model's lifetime.
        /// </summary>
        public SystemStatusDisplayControlModel(IResolver resolver,
            bool isDeviceStatusCodeEnabled = false,
            bool isOffline = false,
            bool isSiteMemoryEnabled = false,
            bool isSmartSensorStatusEnabled = false,
            bool isPopulateGageHeightWithWaterLevelEnabled = false,
            bool isAreaCompletedEnabled = false,
            bool isRecordedFiles = false)
            : base(resolver)
        {
            IsDeviceStatusCodeEnabled = isDeviceStatusCodeEnabled;
            IsOffline = isOffline;
            IsSiteMemoryEnabled = isSiteMemoryEnabled;
            IsSmartSensorStatusEnabled = isSmartSensorStatusEnabled;
            IsPopulateGageHeightWithWaterLevelEnabled = isPopulateGageHeightWithWaterLevelEnabled;
            IsAreaCompletedEnabled = isAreaCompletedEnabled;
            IsRecordedFiles = isRecordedFiles;
        }

        public bool IsDeviceStatusCodeEnabled { get; private set; }
        public bool IsOffline { get; private set; }
        public bool IsSiteMemoryEnabled { get; private set; }
        public bool IsSmartSensorStatusEnabled { get; private set; }
        public bool IsPopulateGageHeightWithWaterLevelEnabled { get; private set; }
        public bool IsAreaCompletedEnabled { get; private set; }
        public bool IsRecordedFiles { get; private set; }

        public DeviceInfoSnapshot DeviceInfoSnapshot
        {
            get { return _deviceInfoSnapshot; }
            set
            {
                // There is no equality check. A snapshot that was changed in place and assigned
                // again still makes bindings re-read it.
                _deviceInfoSnapshot = value;
                NotifyPropertyChanged("DeviceInfoSnapshot");
            }
        }
    }
}
