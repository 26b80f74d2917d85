/*
 * Code-behind for a ribbon tab that turns button clicks into calls on its view model to run,
 * pause, stop and record a beam check, to pick the sample range used for averaging, and to open a
 * saved beam-check file. The record button's IsChecked state is kept in step with the view model,
 * so stopping or pausing also ends any active recording. The start button's label changes to a
 * resume text after a pause and back after a stop. Saving, range selection and messages use modal
 * dialogs owned by the containing window.
 */
#region Using

using System.Windows;
using Unity;
using Microsoft.Win32;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Views.BeamCheck;

#endregion

namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// Interaction logic for BeamCheckRibbonTab.xaml
    /// </summary>
    public sealed partial class BeamCheckRibbonTab : MvvmRibbonTab<BeamCheckViewModel>
    {
        #region Constructor

        public BeamCheckRibbonTab()
        {
            InitializeComponent();
        }

        #endregion

        #region Start

        private void Start(object sender, RoutedEventArgs e)
        {
            ViewModel.Start();
        }

        #endregion

        #region Stop

        private void Stop(object sender, RoutedEventArgs e)
        {
            ViewModel.Stop();
            // A recording cannot outlive the session, so an active one is ended here and the
            // toggle unchecked to match.
            if (_recordButton.IsChecked)
            {
                ViewModel.StopRecording();
                _recordButton.IsChecked = false;
            }
            _startButton.Text = Lang.BeamCheck_Start;
        }

        #endregion

        #region Pause

        private void Pause(object sender, RoutedEventArgs e)
        {
            ViewModel.Pause();
            if (_recordButton.IsChecked)
            {
                ViewModel.StopRecording();
                _recordButton.IsChecked = false;
            }
            // The start button now reads as resume, and Stop sets it back to the start text.
            _startButton.Text = Lang.BeamCheck_Resume;
        }

        #endregion

        #region Record

        private void Record(object sender, RoutedEventArgs e)
        {
            // Clicking the toggle while it is checked stops the whole session, not only the
            // recording.
            if (_recordButton.IsChecked)
            {
                ViewModel.Stop();
                ViewModel.StopRecording();
                _recordButton.IsChecked = false;
            }
            else
            {
                var dialog = new SaveFileDialog { Filter = " (*.bng)|*.bng" };
                var ycs = ViewModel.AppContext.Connection.RealTimeSession.sensorInfo.SystemInfo.SerialNumber;
                // The suggested name is the sensor's serial number joined by an underscore to the
                // current local time.
                var filename = ycs + "_" + System.DateTime.Now.ToString("yyyyMMddhhmmss");
                dialog.FileName = filename;
                dialog.InitialDirectory = AppSettings.DownloadedFilesFolder;
                var result = dialog.ShowDialog(Window.GetWindow(this));
                // A cancelled or closed dialog returns here with the toggle unchanged.
                if (result.HasValue == false || result.Value == false)
                    return;

                var path = dialog.FileName;
                var record = ViewModel.StartRecording(path);
                // On failure a warning naming the path is shown, the toggle is unchecked and
                // StopRecording is still called.
                if (record == false)
                {
                    var caption = Lang.BeamCheck_Failedstartfile + " " + path;
                    MessageBox.Show(Window.GetWindow(this), caption, "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    _recordButton.IsChecked = false;
                    ViewModel.StopRecording();
                }
                else
                {
                    _recordButton.IsChecked = true;
                }
            }
        }
        #endregion

        #region SelectRange

        private void SelectRange(object sender, RoutedEventArgs e)
        {
            var dialog = new BeamCheckInputEditor(ViewModel.Resolver, (int)ViewModel.SampleCount);
            dialog.Owner = Window.GetWindow(this);
            dialog.FirstSampleNumber = (int)ViewModel.FirstAverageSample;
            dialog.LastSampleNumber = (int)ViewModel.LastAverageSample;
            var result = dialog.ShowDialog();
            // Only an explicit false cancels, and a null result falls through and applies the
            // values.
            if (result.HasValue && result.Value == false)
                return;

            // The editor works in int, and its values are cast back to the view model's uint
            // sample numbers.
            ViewModel.FirstAverageSample = (uint)dialog.FirstSampleNumber;
            ViewModel.LastAverageSample = (uint)dialog.LastSampleNumber;
            ViewModel.UpdateChart();
        }

        #endregion
        #region OpenBeamCheckFile

        private void OpenBeamCheckFile(object sender, RoutedEventArgs e)
        {
            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            mainWindow.TryCloseCurrentView();
            // When connected, the baud rate is set back to 9600, and the description is refreshed
            // only if that succeeds, before disconnecting. Otherwise any open file is closed, so
            // the open dialog starts with no active source.
            if (mainWindow.ViewModel.AppContext.IsConnected)
            {
                if (mainWindow.ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                    mainWindow.ViewModel.AppContext.ChangeConnectionDescription();
                ViewModel.AppContext.Disconnect();
            }
            else
                ViewModel.AppContext.CloseFile();

            mainWindow.OpenBeamCheckFileDialog();
        }
        #endregion
    }
}
