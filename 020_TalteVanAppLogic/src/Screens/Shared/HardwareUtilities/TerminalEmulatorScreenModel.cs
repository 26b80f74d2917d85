/*
 * Backs a text terminal over the YCP channel. SendCommand echoes the typed line into Received with
 * a ">" prefix and writes it to the instrument. BackgroundWorker blocks until Dispose, so it needs
 * its own thread, and appends each line it reads to Received on the UI dispatcher. Dispose only
 * sets the flag that ends the worker's loop.
 */
using System;
using CALDAREX.Ycp;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    public sealed partial class TerminalEmulatorScreenModel : ScreenModelBase, IDisposable
    {
        private readonly YcpMaster _ycpMaster;

        private readonly Action _finishedCallback;

        private bool _isDisposed;

        public StringTextField Command { get; }

        public StringTextField Received { get; }

        public void BackgroundWorker()
        {
            try
            {
                while (!_isDisposed)
                {
                    string line;

                    try
                    {
                        // Reads with a timeout of 100. Common or C4 exceptions are swallowed and
                        // the loop tries again, so it keeps rechecking the disposal flag.
                        line = _ycpMaster.ReadLine(100);

                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            // The accumulated text goes through TruncateTopLines with a limit of
                            // 100000 before it is assigned.
                            Received.Text = GlobalUtilities.TruncateTopLines(Received.Text + line + "\r\n", 100000);
                        });
                    }
                    catch (Exception e) when (C4Helper.IsCommonOrC4Exception(e))
                    {
                    }
                }
            }
            finally
            {
                // The finished callback is raised on the dispatcher when the loop exits for any
                // reason.
                if (_finishedCallback != null)
                {
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        _finishedCallback.Invoke();
                    });
                }
            }
        }

        public void SendCommand()
        {
            string line = Command.Text ?? "";

            Command.Text = "";

            Received.Text = Received.Text + "\r\n>" + line + "\r\n";

            _ycpMaster.WriteLine(line);
        }

        public void ClearDisplay()
        {
            Received.Text = "";
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
        }
    }
}
