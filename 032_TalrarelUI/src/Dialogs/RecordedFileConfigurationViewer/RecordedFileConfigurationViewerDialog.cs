/*
 * Opens a read-only dialog that shows the device configuration of a recorded file. The
 * configuration is wrapped in a snapshot with all status flags off, NaN battery voltage and zero
 * memory figures, and passed to the view model. The given file name is appended to the title as it
 * is.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Dialogs.RecordedFileConfigurationViewer
{
    public sealed partial class RecordedFileConfigurationViewerDialog : 
        MvvmWindow<RecordedFileConfigurationViewerDialogModel>
    {
        public RecordedFileConfigurationViewerDialog(IResolver resolver,
            string fileName, DeviceConfiguration deviceConfiguration)
        {
            this.InitializeComponent();

            this.Title = this.Title + ": " + fileName;

            ViewModel = new RecordedFileConfigurationViewerDialogModel(resolver,
                new DeviceInfoSnapshot(
                false,
                false,
                false,
                double.NaN,
                0, 0, 0,
                InstrumentBoardVersion.Unknown,
                null,
                deviceConfiguration));
        }
    }
}
