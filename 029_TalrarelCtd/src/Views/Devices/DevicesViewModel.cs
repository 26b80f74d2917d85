/*
 * View model for the devices view that holds the devices control model and the logs control model
 * it receives through its constructor.
 */
using System.ComponentModel;
using Talrarel.Ctd.UserControls.Devices;
using Talrarel.Ctd.UserControls.Logs;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.Views.Devices
{
    [Component]
    public class DevicesViewModel
    {
        public DevicesControlModel DevicesControlModel { get; private set; }
        public LogsControlModel LogsControlModel { get; private set; }

        /// <summary>
        /// Both models are stored exactly as passed, with no null checks.
        /// </summary>
        public DevicesViewModel(DevicesControlModel devicesControlModel,
            LogsControlModel logsControlModel)
        {
            DevicesControlModel = devicesControlModel;
            LogsControlModel = logsControlModel;
        }
    }
}
