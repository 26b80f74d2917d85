/*
 * Code-behind for the units tab. Its two button handlers call the shared view model's
 * SetPredefinedUnits with either the metric or the imperial unit type.
 */
using System.Windows;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Units.Tools;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public partial class SettingsUnitsTab : UserControlBase<SettingsScreenModelEx>
    {
        public SettingsUnitsTab()
        {
            InitializeComponent();
        }

        private void SetAllToMetric(object sender, RoutedEventArgs e)
        {
            ViewModel.SetPredefinedUnits(UnitType.Metric);
        }

        private void SetAllToImperial(object sender, RoutedEventArgs e)
        {
            ViewModel.SetPredefinedUnits(UnitType.Imperial);
        }
    }
}
