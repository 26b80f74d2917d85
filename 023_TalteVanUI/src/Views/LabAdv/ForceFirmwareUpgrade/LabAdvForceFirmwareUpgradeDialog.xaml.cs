/*
 * Keeps the probe in forced firmware-upgrade mode while this dialog is open. The view model's
 * constructor switches the driver to ForceFirmwareUpgrade and starts a background thread that
 * checks the mode every 100 ms. When the driver reports Off, the thread sets IsDone on the UI
 * dispatcher, the dialog's property handler closes the window, and the Closed handler disposes the
 * model. Disposing ends the polling loop, whose finally block sets the driver mode to Off.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.Data;

namespace TalteVan.UI.Views.LabAdv.ForceFirmwareUpgrade
{
    /// <summary>
    /// Interaction logic for LabAdvForceFirmwareUpgradeDialog.xaml
    /// </summary>
    public partial class LabAdvForceFirmwareUpgradeDialog : WindowBase<LabAdvForceFirmwareUpgradeDialogModel>
    {
        public LabAdvForceFirmwareUpgradeDialog(LabAdvConfiguration configuration)
        {
            InitializeComponent();
            ViewModel = new LabAdvForceFirmwareUpgradeDialogModel(configuration);
            // Every property change is checked against IsDone, so the window closes once the
            // polling thread reports completion.
            ViewModel.PropertyChanged += OnModelPropertyChanged;
            // Closing by any route disposes the view model, which ends the polling thread and so
            // turns the driver off.
            Closed += OnClosed;
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (ViewModel.IsDone)
            {
                Close();
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            ViewModel.Dispose();
        }

        private async void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            var result = await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.HH_Utilities_SystemMaintenance_ForceProbeUpgrade_CancelConfirmation, Lang.SS_Common_Warning, null, new[] { Lang.SS_Common_Cancel + " " + Lang.SS_Common_Upgrade, Lang.SS_Common_Wait }, 0, MessageBoxIcon.CustomOrNone, null);
            // Closes unless the box returned null or the user chose Wait. Choosing to cancel ends
            // the upgrade through OnClosed and Dispose.
            if (result != null && result.ButtonText != Lang.SS_Common_Wait)
            {
                Close();
            }
        }
    }

    public class LabAdvForceFirmwareUpgradeDialogModel : ModelBase, IDisposable
    {
        private bool _isDone;
        private bool _isDisposed;

        public LabAdvForceFirmwareUpgradeDialogModel(LabAdvConfiguration configuration)
        {
            // In the designer no communicator or thread is created, so ProbeCommunicator stays
            // null, which Dispose checks for.
            if (UIConstants.IsInDesignMode)
            {
                return;
            }

            ProbeCommunicator = new Tools.LabAdvProbeCommunicatorModel(configuration);
            ProbeCommunicator.Driver.Mode = ProbeOperationMode.ForceFirmwareUpgrade;

            // Marked as a background thread so it cannot keep the process alive. It exits when
            // Dispose sets _isDisposed, noticed within about one 100 ms sleep, or when the driver
            // itself returns to Off.
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (!_isDisposed)
                    {
                        System.Threading.Thread.Sleep(100);

                        if (ProbeCommunicator.Driver.Mode == ProbeOperationMode.Off)
                        {
                            // Set through the UI dispatcher because the dialog reacts to this
                            // change by closing its window.
                            AppContext.Dispatcher.InvokeAsync(() => IsDone = true);
                            break;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit path, including disposal and exceptions, so the driver is
                    // left in Off mode.
                    ProbeCommunicator.Driver.Mode = ProbeOperationMode.Off;
                }

            }) { IsBackground = true }.Start();
        }

        public Tools.LabAdvProbeCommunicatorModel ProbeCommunicator { get; private set; }

        public bool IsDone
        {
            get { return _isDone; }
            private set { SetProperty(ref _isDone, value); }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (ProbeCommunicator != null)
            {
                ProbeCommunicator.Dispose();
            }
        }
    }
}
