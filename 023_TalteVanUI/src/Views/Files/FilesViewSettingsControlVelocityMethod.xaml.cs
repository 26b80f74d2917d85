/*
 * Lets the user pick a new velocity method for the station being edited. When the window loads,
 * the Loaded handler unchecks every radio button and hides the choices that don't fit three
 * things: the raw station's method, the point's depth fraction and the edited configuration's
 * discharge equation. Apply writes the checked button's method into the current point data and
 * marks the station as changed. Cancel closes without writing.
 */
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
        /// Runs from the Loaded handler, so ViewModel must be set by then; without it the buttons
        /// keep what the markup gave them. Apart from Depth Only, buttons are only ever collapsed
        /// here, and the Manual button's visibility is never touched.
        /// </summary>
        private void UpdateRadioButtonVisibility()
        {
            if (ViewModel == null) return;

            // With nothing checked, pressing Apply without a new click leaves the point unchanged.
            Editor_FivePointButton.IsChecked = false;
            Editor_268Button.IsChecked = false;
            Editor_28Button.IsChecked = false;
            Editor_6Button.IsChecked = false;
            Editor_DepthOnlyButton.IsChecked = false;
            Editor_NoneButton.IsChecked = false;
            Editor_ManualButton.IsChecked = false;
            Editor_VelocityCurveButton.IsChecked = false;

            // Under a culture whose decimal separator is a comma, the dots in the fraction labels
            // become commas, e.g. 0.2 becomes 0,2; a later pass finds no dots and changes nothing.
            if(string.Equals(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ","))
            {
                Editor_268Button.Content = Editor_268Button.Content.ToString().Replace(".", ",");
                Editor_28Button.Content = Editor_28Button.Content.ToString().Replace(".", ",");
                Editor_6Button.Content = Editor_6Button.Content.ToString().Replace(".", ",");
            }
            // The choices follow the raw data's method, not the edited one, so reopening the
            // window after a change offers the same set.
            var vm = ViewModel.CurrentPointRawData.VelocityMethod;

            // Keep in mind that the current point is the station that is being edited
            if (vm == VelocityMethod.TwoTenthsEightTenths ||
                vm == VelocityMethod.SixTenths ||
                vm == VelocityMethod.DepthOnly ||
                vm == VelocityMethod.FiveTenths ||
                vm == VelocityMethod.Kreps ||
                vm == VelocityMethod.ManualEntry ||
                vm == VelocityMethod.None ||
                vm == VelocityMethod.VerticalVelocityCurve)
            {
                // For these methods none of the multipoint or curve choices are offered, leaving
                // None, Manual and Depth Only to the checks below and to the markup.
                Editor_FivePointButton.Visibility = Visibility.Collapsed;
                Editor_268Button.Visibility = Visibility.Collapsed;
                Editor_28Button.Visibility = Visibility.Collapsed;
                Editor_6Button.Visibility = Visibility.Collapsed;
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;
            }

            if (vm == VelocityMethod.None) // 0
            {
                Editor_NoneButton.Visibility = Visibility.Collapsed;
            }

            if (vm == VelocityMethod.TwoTenthsSixTenthsEightTenths)
            {
                Editor_FivePointButton.Visibility = Visibility.Collapsed;
                Editor_268Button.Visibility = Visibility.Collapsed;
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;

                // At 0.2 or 0.8 the 0.6 button is hidden; at 0.6 the 2/8 button is hidden.
                // Matching allows 0.01, e.g. 0.595 gives |0.595 - 0.6| = 0.005 < 0.01 and counts
                // as 0.6, while a fraction such as 0.4 hides neither.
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

            // A five-point station can still step down to 2/6/8, 2/8 or 0.6.
            if (vm == VelocityMethod.FivePoint)
            {
                Editor_FivePointButton.Visibility = Visibility.Collapsed;
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;
            }

            // A six-point station keeps every choice except the velocity curve.
            if (vm == VelocityMethod.SixPoint)
            {
                Editor_VelocityCurveButton.Visibility = Visibility.Collapsed;
            }

            // Depth Only is offered only when the edited configuration uses the Shen Northwestern
            // discharge equation (as on the handheld); otherwise it is always hidden.
            if (ViewModel.EditedConfiguration != null && ViewModel.EditedConfiguration.Discharge.DischargeEquation == TalteVan.Framework.Configuration.DischargeEquation.ShenNorthwestern)
                Editor_DepthOnlyButton.Visibility = Visibility.Visible;
            else
                Editor_DepthOnlyButton.Visibility = Visibility.Collapsed;

            UpdateLayout();
        }

        /// <summary>
        /// The checks run in order, so if more than one button were checked the last one, Depth
        /// Only, would win. None, Manual, curve and Depth Only also clear DepthFractional to NaN,
        /// while the fraction methods keep the point's existing fraction.
        /// </summary>
        private void ButtonChangeVelocityMethodApply_OnClick(object sender, RoutedEventArgs e)
        {
            if (Editor_FivePointButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.FivePoint;    // 8
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_268Button.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.TwoTenthsSixTenthsEightTenths; // 5
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_28Button.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.TwoTenthsEightTenths;  // 4
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_6Button.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.SixTenths;  // 3
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_NoneButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.None;         // 0
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_ManualButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.ManualEntry;       // 2
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_VelocityCurveButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.VerticalVelocityCurve;    // 10
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }
            if (Editor_DepthOnlyButton.IsChecked == true)
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.DepthOnly;  // 1
                ViewModel.CurrentPointData.DepthFractional = double.NaN;
                ViewModel.CurrentPointData.StationHasChanged = true;
            }

            Close();
        }

        /// <summary>
        /// Nothing is written before Apply, so closing here leaves the point untouched.
        /// </summary>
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
