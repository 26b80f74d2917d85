using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TalteVan.Framework.Handheld;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// Represents the Units settings tab.
    /// </summary>
    public partial class SettingsUnitsTab : DockPanel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new <see cref="SettingsUnitsTab"/> instance.
        /// </summary>
        public SettingsUnitsTab()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Event handler for the Set All Metric button click event.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">RoutedEventArgs args.</param>
        private void SetAllToMetric(object sender, RoutedEventArgs e)
        {
            // The Metric and Imperial buttons share this handler and differ only by the preset
            // they pass.
            SetUnitInternal(UnitType.Metric);
        }

        /// <summary>
        /// Event handler for the Set All Imperial button click event.
        /// </summary>
        /// <param name="sender">Object sending the event.</param>
        /// <param name="e">RoutedEventArgs args.</param>
        private void SetAllToImperial(object sender, RoutedEventArgs e)
        {
            SetUnitInternal(UnitType.English);
        }

        private void SetUnitInternal(UnitType unitType)
        {
            // The handler does nothing unless the DataContext is a SettingsDialogModel.
            SettingsDialogModel model = DataContext as SettingsDialogModel;
            if (model == null)
                return;
            var defaultSettings = MeasurementDisplayDefaults.GetDefaultUnits(unitType);
            foreach (var unitModel in model.MeasurementsList)
            {
                // A measurement with no default in the preset keeps its current unit and decimal
                // places.
                var defaultSetting = defaultSettings.FirstOrDefault(s => s.Measurement == unitModel.Measurement);
                if (defaultSetting != null)
                {
                    unitModel.Unit = defaultSetting.DisplayUnit;
                    // The decimal places are changed only when the preset's decimal count appears
                    // in DisplayDecimalsList; KeyValuePair is a struct, so a missing count gives a
                    // default pair with a null Value and the current value is kept.
                    var displayDecimals = MeasurementModel.DisplayDecimalsList.FirstOrDefault(item => item.Key == defaultSetting.DisplayDecimals);
                    if (displayDecimals.Value != null)
                        unitModel.DisplayDecimals = displayDecimals;
                }
            }
        }

        #endregion
    }
}
