/*
 * Full-screen recovery screen that keeps desktop communication running so PC software can pull
 * files or upgrade the firmware. Three labels share one area and only one is shown at a time. A
 * background thread polls the mainboard buttons every 50 ms and runs a three-state machine: '1'
 * asks for confirmation, '.' restarts communication, and '9' within 5 s of the confirmation prompt
 * formats the storage drive and soft-resets the device. Label changes from that thread go through
 * Invoke onto the UI thread.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TalteVan.Framework.Communication.Desktop;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;
using TalteVan.UI.Tools;

namespace TalteVan.Loader
{
    internal sealed class RecoveryModeView : Form
    {
        private readonly DesktopCommunicator _desktopCommunicator;
        private readonly Label _infoLabel;
        private readonly Label _confirmationLabel;
        private readonly Label _resettingLabel;

        public RecoveryModeView(bool disableBluetooth)
        {
            FullScreen.StartFullScreen(this);
            // Communication is switched on at construction; the disableBluetooth flag from the
            // loader is passed to the communicator.
            _desktopCommunicator = new DesktopCommunicator(new CpuSpeedDriver(), disableBluetooth) { Mode = DesktopCommunicatorMode.CommunicationOn };
            BackColor = Color.Black;
            ForeColor = Color.White;

            Controls.Add(new Label
            {
                Text = "FlowTracker Recovery Mode\r\nLoader " + GlobalUtilities.GetBuildVersionAndDateString(),
                Bounds = new Rectangle(0, 20, Width, 50),
                TextAlign = ContentAlignment.TopCenter,
                ForeColor = ForeColor,
                BackColor = BackColor
            });

            Controls.Add(_infoLabel = new Label
            {
                Text = "Use the PC software to download the files from the recorder or upgrade the firmware."
                 + "\r\n\r\nPress '.' to restart the communication."
                 + "\r\nPress '1' to reset the device to factory state."
                 + "\r\n\r\nReboot the device to exit recovery mode and return to normal operation.",
                Bounds = new Rectangle(0, 70, Width, 170),
                TextAlign = ContentAlignment.TopCenter,
                ForeColor = ForeColor,
                BackColor = BackColor
            });

            // Uses the info label's bounds so the warning replaces it in place.
            Controls.Add(_confirmationLabel = new Label
            {
                Text = "WARNING:\r\nAll data and software upgrades will be lost!\r\n\r\nPress '9' to continue",
                Bounds = _infoLabel.Bounds,
                TextAlign = ContentAlignment.TopCenter,
                ForeColor = Color.Red,
                BackColor = BackColor,
                Visible = false
            });

            Controls.Add(_resettingLabel = new Label
            {
                Text = "Resetting - please wait. The device will restart automatically when done.",
                Bounds = _infoLabel.Bounds,
                TextAlign = ContentAlignment.TopCenter,
                ForeColor = ForeColor,
                BackColor = BackColor,
                Visible = false
            });

            // As a background thread it does not keep the process alive once the form closes.
            var keyboardScanner = new Thread(KeyboardScannerThread) {IsBackground = true};
            keyboardScanner.Start();
        }

        private enum Mode { Normal, WaitingForConfirmation, Resetting }

        private void KeyboardScannerThread()
        {
            Mode mode = Mode.Normal;
            var confirmationTimeout = TimeSpan.FromSeconds(5);
            var confirmationTimer = DateTime.MinValue;
            while (true)
            {
                switch (mode)
                {
                    case Mode.Normal:
                        // Checked before the dot button in the same pass, so Button1 wins when
                        // both read true.
                        if (HardwareBridge.MainboardCurrentlyPressedButton == MainboardButtonCode.Button1)
                        {
                            Invoke(new Action(() =>
                            {
                                _infoLabel.Visible = false;
                                _confirmationLabel.Visible = true;
                            }));
                            confirmationTimer = DateTime.UtcNow;
                            mode = Mode.WaitingForConfirmation;
                        }
                        if (HardwareBridge.MainboardCurrentlyPressedButton == MainboardButtonCode.ButtonDot)
                        {
                            // Runs on the UI thread, so the screen and this scanner both block for
                            // the 3 s off period. If '.' is still held afterwards, the restart
                            // repeats.
                            Invoke(new Action(() =>
                            {
                                _desktopCommunicator.Mode = DesktopCommunicatorMode.Off;
                                Thread.Sleep(3000);
                                _desktopCommunicator.Mode = DesktopCommunicatorMode.CommunicationOn;
                            }));
                        }
                        break;
                    case Mode.WaitingForConfirmation:
                        // The 5 s window counts from when '1' was seen, and the timeout is tested
                        // first. A '9' pressed after 5 s returns to the normal screen instead of
                        // resetting.
                        if (DateTime.UtcNow - confirmationTimer > confirmationTimeout)
                        {
                            Invoke(new Action(() =>
                            {
                                _infoLabel.Visible = true;
                                _confirmationLabel.Visible = false;
                            }));
                            mode = Mode.Normal;
                        }
                        else if (HardwareBridge.MainboardCurrentlyPressedButton == MainboardButtonCode.Button9)
                        {
                            Invoke(new Action(() =>
                            {
                                _confirmationLabel.Visible = false;
                                _resettingLabel.Visible = true;
                            }));
                            mode = Mode.Resetting;
                        }
                        break;
                    case Mode.Resetting:
                        string formatStorageCardResult = null;
                        // The communicator is disposed and 10 s pass before the format starts.
                        _desktopCommunicator.Dispose();
                        Thread.Sleep(10000);
                        formatStorageCardResult = GlobalHardwareControl.FormatStorageDrive();
                        // A non-null result is shown as the label text and the thread then blocks
                        // forever (Sleep(-1)), leaving the device on that message until it is
                        // rebooted.
                        if (formatStorageCardResult != null)
                        {
                            Invoke(new Action(() =>
                            {
                                _resettingLabel.Text = formatStorageCardResult;
                            }));
                            Thread.Sleep(-1);
                        }
                        // Reached only when the format returned null.
                        GlobalHardwareControl.SoftReset("Done");
                        return;
                }
                Thread.Sleep(50);
            }
        }
    }
}
