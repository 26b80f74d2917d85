using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Utilities;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// Defines the view-model model for <see cref="SettingsUserInterfaceTab"/>.
    /// </summary>
    public class SettingsUserInterfaceTabModel : ModelBase
    {
        #region Private Members

        private readonly SettingsDialogModel _settingsDialogModel;
        private KeyValuePair<string, string> _language;
        private TouchMode _touchMode;
        private DisplayTheme _displayTheme;
        private int _scalePercent;

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless constructor to allow explicit definition in XAML for design-mode only.
        /// </summary>
        public SettingsUserInterfaceTabModel(): this(null)
        {
            // This constructor passes a null dialog model to the other one, so any language,
            // theme, touch or scale change at runtime would throw when it calls SetRestartNeeded;
            // it is therefore allowed only in design mode.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                throw new InvalidOperationException();
        }

        /// <summary>
        /// Initializes a new <see cref="SettingsUserInterfaceTabModel"/> instance.
        /// </summary>
        /// <param name="settingsDialogModel">Our <see cref="SettingsDialog"/> model instance.</param>
        public SettingsUserInterfaceTabModel(SettingsDialogModel settingsDialogModel)
        {
            _settingsDialogModel = settingsDialogModel;
            
            // Initialize properties from settings configuration.
            _touchMode = AppSettings.TouchMode;
            _displayTheme = AppSettings.DisplayTheme;
            // Scale is stored as a fraction and shown as a whole percentage, so 1.25 becomes 125;
            // SaveSettingsToAppSettings divides by 100 to reverse this.
            _scalePercent = (int)Math.Round(AppSettings.Scale * 100.0);

            // Construct our Languages list.
            string selectedLanguage = LangOperations.GeActiveLanguageFile();
            LanguagesList = new List<KeyValuePair<string, string>>();
            // The auto-detect option has a null key, and saving it writes an empty string as the
            // active language file. Its label always carries the English text "Auto Detect" so
            // users can find it whatever the current language is.
            var autoDetectOption = new KeyValuePair<string, string>(null, Lang.PC_Common_AutoDetect + (Lang.PC_Common_AutoDetect.Contains("Auto Detect") ? "" : "/Auto Detect"));
            LanguagesList.Add(autoDetectOption);
            // Get the *.lang files from the language folders.
            string[] languageFiles = Directory.Exists(LangOperations.LanguagesFolder) ? Directory.GetFiles(LangOperations.LanguagesFolder, "*.lang") : new string[0];
            // Union removes any path that appears in both the standard and custom language lists,
            // so a file is listed only once.
            if (Directory.Exists(LangOperations.CustomLanguagesFolder))
                languageFiles = languageFiles.Union(Directory.GetFiles(LangOperations.CustomLanguagesFolder, "*.lang")).ToArray();
            // Make sure each language file contents is valid.
            foreach (var languageFile in languageFiles)
            {
                try
                {
                    // Get the translation data and native name used as the option name.
                    Translation translation = Lang.ParseTranslationData(File.ReadAllText(languageFile, Encoding.UTF8));
                    string languageDescription = LangOperations.GetCultureNativeName(translation.CultureName);
                    // A file whose culture has no native name is left out of the list without any
                    // error.
                    if (languageDescription == null) continue;
                    // Example: a custom file named "fr-CA.lang" whose culture has the native name
                    // "français" produces the text "français/Custom fr-CA".
                    string menuText = string.Concat(languageDescription, "/", (languageFile.StartsWith(LangOperations.CustomLanguagesFolder, StringComparison.OrdinalIgnoreCase) ? "Custom " : ""), Path.GetFileNameWithoutExtension(languageFile));
                    var option = new KeyValuePair<string, string>(languageFile, menuText);
                    LanguagesList.Add(option);

                    // Remember our selected option.
                    if (string.Equals(languageFile, selectedLanguage, StringComparison.InvariantCultureIgnoreCase))
                        autoDetectOption = option;
                }
                catch (InvalidDataException) { }
            }
            // If no file matches the active language file, auto-detect stays selected. Assigning
            // the field directly, instead of the property, avoids setting the restart-needed flag.
            _language = autoDetectOption;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the language label.
        /// </summary>
        public string LanguageLabel
        {
            get
            {
                // The label always includes the fixed multilingual text, and the translated word
                // is added in front only when that text does not already contain it, with case
                // ignored.
                string baseText = "Language/Lenguaje/Langage/Sprache";
                if (!baseText.ToUpperInvariant().Contains(Lang.PC_Settings_Language.ToUpperInvariant()))
                    return Lang.PC_Settings_Language + "/" + baseText;
                return baseText;
            }
        }

        /// <summary>
        /// Represents the currently selected language.
        /// </summary>
        public KeyValuePair<string, string> Language
        {
            get { return _language; }
            set
            {
                // A restart is flagged only when the value actually changes, so setting the same
                // option again does not ask for a restart.
                if (SetProperty(ref _language, value))
                    _settingsDialogModel.SetRestartNeeded();
            }
        }

        /// <summary>
        /// The list of displayable languages.
        /// </summary>
        public List<KeyValuePair<string, string>> LanguagesList { get; private set; }

        /// <summary>
        /// Gets or sets the display theme.
        /// </summary>
        public DisplayTheme DisplayTheme
        {
            get { return _displayTheme; }
            set
            {
                if (SetProperty(ref _displayTheme, value))
                    _settingsDialogModel.SetRestartNeeded();
            }
        } 

        /// <summary>
        /// Represents the GUI touch mode.
        /// </summary>
        public TouchMode TouchMode
        {
            get { return _touchMode; }
            set
            {
                if (SetProperty(ref _touchMode, value))
                    _settingsDialogModel.SetRestartNeeded();
            }
        }

        /// <summary>
        /// Represents the GUI scale percent.
        /// </summary>
        public int ScalePercent
        {
            get { return _scalePercent; }
            set
            {
                if (SetProperty(ref _scalePercent, value))
                    _settingsDialogModel.SetRestartNeeded();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Save the current settings
        /// </summary>
        public void SaveSettingsToAppSettings()
        {
            // Set our language.
            LangOperations.SetActiveLanguageFile(Language.Key ?? "");  // Key is the language file path.
            
            // Set our GUI settings.
            AppSettings.TouchMode = _touchMode;
            AppSettings.DisplayTheme = _displayTheme;
            // Example: a ScalePercent of 90 is stored as a Scale of 0.9.
            AppSettings.Scale = _scalePercent / 100.0;
        }

        #endregion
    }

    /// <summary>
    /// Represents the User interface tab used in the settings dialog.
    /// </summary>
    public partial class SettingsUserInterfaceTab : UserControlBase<SettingsUserInterfaceTabModel>
    {
        /// <summary>
        /// Initializes a new <see cref="SettingsUserInterfaceTab"/> instance.
        /// </summary>
        public SettingsUserInterfaceTab()
            : base()
        {
            InitializeComponent();
        }
    }
}
