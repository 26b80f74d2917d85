/*
 * Supplies the view model for the recorded file configuration viewer: a system status display
 * model with device status, site memory, smart sensor, gage height and area completed sections
 * enabled and isRecordedFiles set to false. The snapshot passed to the constructor is stored in
 * that model, and the model cannot be replaced after construction.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.UI.UserControls.SystemStatusDisplay;

namespace Talrarel.UI.Dialogs.RecordedFileConfigurationViewer
{
    public sealed class RecordedFileConfigurationViewerDialogModel: 
        ControlModelBase
    {
        public RecordedFileConfigurationViewerDialogModel(IResolver resolver,
            DeviceInfoSnapshot deviceInfoSnapshot): 
            base(resolver)
        {
            SystemStatusDisplayControlModel = new SystemStatusDisplayControlModel(
                base.Resolver,
                isDeviceStatusCodeEnabled: true,
                isSiteMemoryEnabled: true,
                isSmartSensorStatusEnabled: true,
                isPopulateGageHeightWithWaterLevelEnabled: true,
                isRecordedFiles: false,
                isAreaCompletedEnabled: true);
            SystemStatusDisplayControlModel.DeviceInfoSnapshot = deviceInfoSnapshot;
        }

        public SystemStatusDisplayControlModel SystemStatusDisplayControlModel
        {
            get;
            private set;
        }
    }
}
