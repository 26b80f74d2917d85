using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.UI.UserControls.SystemStatusDisplay;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    /// <summary>
    /// The model an editor dialog works on: the system configuration view (instrument or plan
    /// file) or a recorded file being recalculated.
    /// </summary>
    public interface ISystemConfigurationEditorViewModel : IControlModel
    {
        DeviceInfoSnapshot DeviceInfoSnapshot { get; }

        SystemStatusDisplayControlModel SystemStatusDisplayControlModel { get; }

        void SaveChanges();
    }
}
