/*
 * Routed-event handlers that move the shared LabAdvViewModel between operations by setting its
 * Operation property: into pressure sensor calibration, on to the post-calibration step, or back
 * to data collection.
 */
using TalteVan.UI.Mvvm;
using System.Windows;

namespace TalteVan.UI.Views.LabAdv.DocumentView.PressureSensorCalibration
{
    /// <summary>
    /// Interaction logic for PressureSensorCalibrationControl.xaml
    /// </summary>
    public partial class PressureSensorCalibrationControl : UserControlBase<LabAdvViewModel>
    {
        public PressureSensorCalibrationControl()
        {
            InitializeComponent();
        }

        private void PressureSensorCalibration(object sender, RoutedEventArgs e)
        {
            ViewModel.Operation = LabAdvViewOperation.PressureSensorCalibration;
        }

        /// <summary>
        /// Finishing calibration returns the view model to data collection, not to the
        /// post-calibration step.
        /// </summary>
        private void DonePressureSensorCalibration(object sender, RoutedEventArgs e)
        {
            ViewModel.Operation = LabAdvViewOperation.DataCollection;
        }

        private void PostPressureSensorCalibration(object sender, RoutedEventArgs e)
        {
            ViewModel.Operation = LabAdvViewOperation.PostPressureSensorCalibration;
        }
    }
}
