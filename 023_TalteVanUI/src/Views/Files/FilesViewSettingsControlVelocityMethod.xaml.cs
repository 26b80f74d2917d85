using System;
using System.Globalization;
using System.Windows;

using TalteVan.Framework.Data;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewSettingsControlVelocityMethod : WindowBase<FilesViewTabModel>
    {
        public FilesViewSettingsControlVelocityMethod()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears every radio button, localises the depth labels, then hides the options not
        /// offered for the station's original velocity method.
        /// </summary>
        private void UpdateRadioButtonVisibility()
        {
            // Runs from the Loaded event, which can fire before a view model is attached.
            if (ViewModel == null) return;

            Editor_FivePointButton.IsChecked = false;
            Editor_268Button.IsChecked = false;
            Editor_28Button.IsChecked = false;
            Editor_6Button.IsChecked = false;
            Editor_DepthOnlyButton.IsChecked = false;
            Editor_NoneButton.IsChecked = false;
            Editor_ManualButton.IsChecked = false;
            Editor_VelocityCurveButton.IsChecked = false;

            // Rewrites the button text in place; because it runs on every Loaded, the replace must
            // stay idempotent, which it is since a second pass finds no dots.
            if(string.Equals(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ","))
            {
                Editor_268Button.Content = Editor_268Button.Content.ToString().Replace(".", ",");
                Editor_28Button.Content = Editor_28Button.Content.ToString().Replace(".", ",");
                Editor_6Button.Content = Editor_6Button.Content.ToString().Replace(".", ",");
            }
            // Visibility is decided from the raw, unedited method, not from the method already
            // changed in the edited data.
            var vm = ViewModel.CurrentPointRawData.VelocityMethod;

            // Keep in mind that the current point is the station that is being edited
            if (vm == VelocityMethod.e031TwoEight ||
                vm == VelocityMethod.e031SixTenths ||
                vm == VelocityMethod.e031DepthOnly ||
                vm == VelocityMethod.e031SingleDepthTenFifths ||
                vm == VelocityMethod.e031SurfaceTenFifths ||
                vm == VelocityMethod.e031Manual ||
                vm == VelocityMethod.e031None ||
                vm == VelocityMethod.e031CurveFit)
            {
                Editor_FivePointButton.Visibility = Visibility.Collapsed;
                Editor_268Button.Visibility = Visibility.Collapsed;
                Editor_28Button.Visibility = Visibility.Collapsed;
                Editor_6Button.Visibility = Visibility.Collapsed;
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;
            }

            if (vm == VelocityMethod.e031None) // 0
            {
                Editor_NoneButton.Visibility = Visibility.Collapsed;
            }

            if (vm == VelocityMethod.e031TwoEightSix)
            {
                Editor_FivePointButton.Visibility = Visibility.Collapsed;
                Editor_268Button.Visibility = Visibility.Collapsed;
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;

                // Depth fractions are compared with a 0.01 tolerance because they are doubles; a
                // point at 0.2 or 0.8 cannot switch to 0.6 only, and a point at 0.6 cannot switch
                // to 0.2 / 0.8.
                if (Math.Abs(ViewModel.CurrentPointData.DepthFractional - 0.8) < 0.01)
                {
                    Editor_6Button.Visibility = Visibility.Collapsed;
                }
                if (Math.Abs(ViewModel.CurrentPointData.DepthFractional - 0.2) < 0.01)
                {
                    Editor_6Button.Visibility = Visibility.Collapsed;
                }
                if (Math.Abs(ViewModel.CurrentPointData.DepthFractional - 0.6) < 0.01)
                {
                    Editor_28Button.Visibility = Visibility.Collapsed;
                }
            }

            if (vm == VelocityMethod.e031FivePoint)
            {
                Editor_FivePointButton.Visibility = Visibility.Collapsed;
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;
            }

            if (vm == VelocityMethod.e031TenthsDepth)
            {
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;
            }

            // Depth Only is offered only when the edited configuration uses the depth-only
            // discharge equation; otherwise it is always hidden.
            if (ViewModel.EditedConfiguration != null && ViewModel.EditedConfiguration.Discharge.DischargeEquation == TalteVan.Framework.Configuration.DischargeEquation.CitationType_DepthOnly)
                Editor_DepthOnlyButton.Visibility = Visibility.Visible;
            else
                Editor_DepthOnlyButton.Visibility = Visibility.Collapsed;

            UpdateLayout();
        }

        private void ButtonChangeVelocityMethodApply_OnClick(object sender, RoutedEventArgs e)
        {
            // The checks are independent ifs, but radio buttons in one panel allow at most one
            // checked, so only one branch runs; with none checked nothing changes and the window
            // just closes.
            if (Editor_FivePointButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031FivePoint;    // 8
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_268Button.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031TwoEightSix; // 5
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_28Button.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031TwoEight;  // 4
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_6Button.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031SixTenths;  // 3
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_NoneButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031None;         // 0
                // Methods without a measured depth clear the depth fraction to NaN; the
                // depth-based methods keep the existing fraction.
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_ManualButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031Manual;       // 2
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_VelocityCurveButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031CurveFit;    // 10
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_DepthOnlyButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.e031DepthOnly;  // 1
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }

            Close();
        }

        private void ButtonChangeVelocityMethodCancel_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateRadioButtonVisibility();
        }
    }
}
