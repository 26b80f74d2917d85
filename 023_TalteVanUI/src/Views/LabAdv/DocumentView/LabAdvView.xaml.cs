/*
 * Code-behind for a view: each time the data context changes, it subscribes to the view model's
 * property notifications and collapses a grid once the accelerometer reports at least five
 * samples, while two click handlers write pressure-sensor calibration state into the view model.
 */
using System.Windows;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.LabAdv.DocumentView
{
    public partial class LabAdvView : UserControlBase<LabAdvViewModel>
    {
        public LabAdvView()
        {
            InitializeComponent();

            DataContextChanged += (sender, args) =>
            {
                // A null view model (for example, when the data context is cleared) gets no
                // subscription; each non-null data context gets its own handler.
                if (ViewModel != null)
                    ViewModel.PropertyChanged += (param0, param1) =>
                    {
                        // Once collapsed, the grid stays collapsed, so later notifications return
                        // here without checking the sample count.
                        if (_workaroundGridForBottomChartsNotDrawingWhenTooMany.Visibility == Visibility.Collapsed) return;
                        if (ViewModel.Accelerometer.TotalNumberOfSamples < 5) return;

                        _workaroundGridForBottomChartsNotDrawingWhenTooMany.Visibility = Visibility.Collapsed;
                    };
            };
        }

        private void PrePressureSensorCalibration(object sender, RoutedEventArgs e)
        {
            ViewModel.Operation = LabAdvViewOperation.PrePressureSensorCalibration;
        }

        private void PostponePressureSensorCalibration(object sender, RoutedEventArgs e)
        {
            ViewModel.IsPressureSensorCalibrationPostponed = true;
        }
    }
}
