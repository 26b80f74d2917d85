using System;
using System.Threading;
using CALDAREX.Ycp;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    public sealed partial class TerminalEmulatorScreenModel
    {
        /// <summary>
        /// Lines from the instrument are read on a background thread until the model is disposed;
        /// the callback then runs on the UI thread.
        /// </summary>
        public TerminalEmulatorScreenModel(YcpMaster ycpMaster, Action finishedCallback) : base(Lang.Common_TerminalEmulator)
        {
            _ycpMaster = ycpMaster;
            _finishedCallback = finishedCallback;
            Command = new StringTextField(Lang.Common_Command);
            Received = new StringTextField(Lang.Common_Received, true);
            new Thread(BackgroundWorker) { IsBackground = true }.Start();
        }
    }
}
