using TalteVan.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.UI.Views.Main;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// Model for settings' general tab.
    /// </summary>
    public class SettingsGeneralTabModel : ModelBase
    {
        #region Fields

        private bool _showPairedDeviceConnectionOption;
        private bool _showDownloadOptionsDialog;
        private bool _checkForCrashReports;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsGeneralTabModel()
        {
            // Works on copies of the settings so edits stay local until SaveSettingsToAppSettings
            // is called; closing without saving leaves AppSettings as it was.
            _showPairedDeviceConnectionOption = AppSettings.ShowPairedDeviceConnectionOption;
            _showDownloadOptionsDialog = AppSettings.ShowDownloadOptionsDialog;
            _checkForCrashReports = AppSettings.CheckForCrashReports;

            // Needs the main window to be up before the settings tab is built, since its view
            // model is read here.
            MainWindowModel = AppContext.MainWindow.ViewModel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Label for language
        /// </summary>
        public string LanguageLabel
        {
            get
            {
                // Holds the word in several languages so the label stays readable whatever
                // language is currently selected.
                string langTitle = "Language/Lenguaje/Langage/Sprache";
                // Compared in upper case so a match is found regardless of case; when the current
                // translation is already in the list it is not added twice.
                if (!langTitle.ToUpperInvariant().Contains(Lang.PC_Settings_Language.ToUpperInvariant()))
                {
                    // Example: a translation "Taal" gives
                    // "Taal/Language/Lenguaje/Langage/Sprache".
                    langTitle = string.Format("{0}/{1}", Lang.PC_Settings_Language, langTitle);
                }
                return langTitle;
            }
        }

        /// <summary>
        /// If true, user will be asked to select a port to open every time the app is opened. When 
        /// false the user is asked to select a port only if a device is not already connected.
        /// </summary>
        public bool ShowPairedDeviceConnectionOption
        {
            get { return _showPairedDeviceConnectionOption; }
            set { SetProperty(ref _showPairedDeviceConnectionOption, value); }
        }

        /// <summary>
        /// If true, user will be asked to choose options when downloading a measurement.
        /// </summary>
        public bool ShowDownloadOptionsDialog
        {
            get { return _showDownloadOptionsDialog; }
            set { SetProperty(ref _showDownloadOptionsDialog, value); }
        }

        /// <summary>
        /// If true then application checks for crash reports.
        /// </summary>
        public bool CheckForCrashReports
        {
            get { return _checkForCrashReports; }
            set { SetProperty(ref _checkForCrashReports, value); }
        }

        /// <summary>
        /// Provides access to the main ViewModel
        /// </summary>
        public MainWindowModel MainWindowModel { get; private set; }

        /// <summary>
        /// Saves the data in the MODEL to the AppSettings class. Save Settings will save everything
        /// in AppSettings to the file, so majority of this is handled when the 
        /// SettingsDialogModel.SaveSettings method is called by the UI. 
        /// </summary>
        public void SaveSettingsToAppSettings()
        {
            // Copies only to AppSettings in memory; writing to the file is left to the settings
            // dialog's save.
            AppSettings.ShowPairedDeviceConnectionOption = _showPairedDeviceConnectionOption;
            AppSettings.ShowDownloadOptionsDialog = _showDownloadOptionsDialog;
            AppSettings.CheckForCrashReports = _checkForCrashReports;
        }
        #endregion
    }
}
