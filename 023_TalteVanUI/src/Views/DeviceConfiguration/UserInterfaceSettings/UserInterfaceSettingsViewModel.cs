using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;

namespace TalteVan.UI.Views.DeviceConfiguration.UserInterfaceSettings
{
    /// <summary>
    /// Edits stay here until ValidateInput saves them. The language is a .lang file from the
    /// languages or custom languages folder; null stands for English.
    /// </summary>
    public class UserInterfaceSettingsViewModel : ModelBase
    {
        private string _language;
        private BeeperUsage _beeperUsage;
        private ThemeKind _themeKind;
        private int _fontSize;

        public UserInterfaceSettingsViewModel()
        {
            LanguageFiles = new[] { (string)null }
                .Concat(new[] { LangOperations.LanguagesFolder, LangOperations.CustomLanguagesFolder }
                    .Where(Directory.Exists)
                    .SelectMany(folder => Directory.GetFiles(folder, "*.lang")))
                .ToList();
            _language = Lang.CurrentTranslationLanguageFilePath;
            _beeperUsage = FrameworkSettings.BeeperUsage;
            _themeKind = AppSettings.ThemeKind;
            _fontSize = AppSettings.FontSize;
        }

        public IList<string> LanguageFiles { get; private set; }

        public string Language
        {
            get { return _language; }
            set { SetProperty(ref _language, value, "Language"); }
        }

        public BeeperUsage BeeperUsage
        {
            get { return _beeperUsage; }
            set { SetProperty(ref _beeperUsage, value, "BeeperUsage"); }
        }

        public ThemeKind ThemeKind
        {
            get { return _themeKind; }
            set { SetProperty(ref _themeKind, value, "ThemeKind"); }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set { SetProperty(ref _fontSize, value, "FontSize"); }
        }

        public void ValidateInput(bool saveIfValid)
        {
            if (!saveIfValid)
                return;
            FrameworkSettings.BeeperUsage = _beeperUsage;
            AppSettings.ThemeKind = _themeKind;
            AppSettings.FontSize = _fontSize;
            AppSettings.Save();
            LangOperations.SetActiveLanguageFile(_language);
        }

        /// <summary>
        /// Language, theme and font size are read by this application at its start, so restarting
        /// it is enough; the one device-level font setting (the registry's extended font) is
        /// removed by the board test in this version.
        /// </summary>
        public bool CheckRebootRequired()
        {
            return false;
        }
    }
}
