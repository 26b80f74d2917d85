/*
 * Holds the state behind the settings dialog. The constructor restores the last selected tab from
 * the "SettingsDialog" property bag, builds the tab models, and wraps every known measurement,
 * sorted by name, in a MeasurementModel. The user-interface tab model and each measurement model
 * get this instance, so they can call SetRestartNeeded. SaveChanges writes the tab index,
 * measurement display units and the tab settings back, then persists AppSettings.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Globals.Persistence;
using TalteVan.UI.Mvvm;
using TalteVan.Units;

namespace TalteVan.UI.Views.Settings
{
    public class SettingsDialogModel : ModelBase
    {
        private int _selectedTab;

        public SettingsDialogModel()
        {
            var settings = AppSettings.ControlSettings.GetPropertyBag("SettingsDialog", new PropertyBag());
            // With no stored value the field's default 0 is kept, so the first tab opens.
            _selectedTab = settings.GetInt(nameof(SelectedTab), _selectedTab);

            UserInterfaceTabModel = new SettingsUserInterfaceTabModel(this);
            GeneralTabModel = new SettingsGeneralTabModel();
            PdfFormatTabModel = new SettingsPdfFormatTabModel();

            MeasurementsList = new ReadOnlyCollection<MeasurementModel>(Measurements.AllMeasurements.OrderBy(m => m.Name)
                .Select(m => new MeasurementModel(this, m)).ToArray());
        }

        #region Properties
        public int SelectedTab
        {
            get { return _selectedTab; }
            set { SetProperty(ref _selectedTab, value); }
        }

        public SettingsUserInterfaceTabModel UserInterfaceTabModel { get; private set; }

        public SettingsGeneralTabModel GeneralTabModel { get; private set; }

        public ReadOnlyCollection<MeasurementModel> MeasurementsList { get; private set; }

        public SettingsPdfFormatTabModel PdfFormatTabModel { get; private set; }

        /// <summary>
        /// Whether the application needs to restart after the dialog closes.
        /// </summary>
        public bool RestartNeeded { get; private set; }

        #endregion

        /// <summary>
        /// The flag only goes from false to true; nothing here clears it for the life of the
        /// dialog.
        /// </summary>
        public void SetRestartNeeded()
        {
            RestartNeeded = true;
        }

        public void SaveChanges()
        {
            // A fresh bag replaces whatever was stored under "SettingsDialog", so only SelectedTab
            // survives.
            var propertyBag = new PropertyBag();
            propertyBag.SetInt(nameof(SelectedTab), _selectedTab);

            AppSettings.ControlSettings.SetPropertyBag("SettingsDialog", propertyBag);

            // update measurement display settings
            Measurements.SaveDisplayUnitsForNextApplicationRun(MeasurementsList
                .Select(m => new MeasurementDisplaySettings(m.Measurement, m.Unit, m.DisplayDecimals.Key)));

            UserInterfaceTabModel.SaveSettingsToAppSettings();
            GeneralTabModel.SaveSettingsToAppSettings();

            // save the app settings
            AppSettings.Save();
        }
    }
}
