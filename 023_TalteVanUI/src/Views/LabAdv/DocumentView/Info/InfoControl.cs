/*
 * Button handlers for the info panel. They start pressure sensor calibration by clearing the
 * postponed flag and switching the shared view model's operation. They also open the display
 * settings dialog owned by this window, finish the recording, and ask the main window to close the
 * content view.
 */
using System.Windows;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.DocumentView.DisplaySettings;

namespace TalteVan.UI.Views.LabAdv.DocumentView.Info
{
    public partial class InfoControl : UserControlBase<InfoControlModel>
    {
        public InfoControl()
        {
            InitializeComponent();
        }

        private void CalibratePressureSensor(object sender, RoutedEventArgs e)
        {
            this.ViewModel.LabAdvViewModel.IsPressureSensorCalibrationPostponed = false;
            this.ViewModel.LabAdvViewModel.Operation = LabAdvViewOperation.PrePressureSensorCalibration;
        }

        private void DisplaySettings(object sender, RoutedEventArgs e)
        {
            var dialog = new DisplaySettingsDialog(ViewModel.LabAdvViewModel);
            dialog.Show(Window.GetWindow(this));
        }

        private void StopRecording(object sender, RoutedEventArgs e)
        {
            // Finishing disposes the shared LabAdvViewModel through InfoControlModel.IsFinished.
            this.ViewModel.Finish();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            AppContext.MainWindow.ViewModel.CloseContentView();
        }
    }
}
