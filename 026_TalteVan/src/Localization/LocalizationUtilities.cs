using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.Tools;

namespace TalteVan.Localization
{
    /// <summary>
    /// Languages of hosts with platform utilities: the built-in ones the platform lists, by name
    /// (e.g. "de"), and imported ones, named "*" plus their file name without extension.
    /// </summary>
    public static class LocalizationUtilities
    {
        private const string CustomLanguageExtension = ".lang-rsq";
        private const string SettingsName = "Localization";
        private const string ActiveLanguageSetting = "ActiveLanguage";

        public static bool CheckCultureNameIsValid(string cultureName)
        {
            return LangOperations.CheckCultureNameIsValid(cultureName);
        }

        public static IList<string> GetLanguagesList()
        {
            var languages = PlatformUtilities.GetBuiltInLanguages().ToList();
            if (Directory.Exists(LocalizationConstants.CustomLanguagesFolder))
                languages.AddRange(Directory.GetFiles(LocalizationConstants.CustomLanguagesFolder, "*" + CustomLanguageExtension).Select(f => "*" + Path.GetFileNameWithoutExtension(f)));
            return languages;
        }

        public static Stream OpenLanguageFile(string name)
        {
            if (name.StartsWith("*"))
                return File.OpenRead(Path.Combine(LocalizationConstants.CustomLanguagesFolder, name.Substring(1) + CustomLanguageExtension));
            return PlatformUtilities.OpenBuiltInLanguage(name);
        }

        /// <summary>
        /// The saved language while it is still listed; otherwise the listed language named after
        /// the user's language ("de-DE", then "de"); otherwise null, which means English.
        /// </summary>
        public static string GetActiveLanguage()
        {
            var languages = GetLanguagesList();
            var saved = SettingsManager.LoadSettings(SettingsName).GetString(ActiveLanguageSetting, null);
            if (saved != null && languages.Contains(saved))
                return saved;
            return new[] { CultureInfo.CurrentUICulture.Name, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName }.FirstOrDefault(languages.Contains);
        }

        /// <summary>
        /// Takes effect when the libraries are initialized again.
        /// </summary>
        public static void SaveActiveLanguage(string name)
        {
            var settings = SettingsManager.LoadSettings(SettingsName);
            settings.SetString(ActiveLanguageSetting, name);
            SettingsManager.SaveSettings(SettingsName, settings);
        }

        /// <summary>
        /// The "Language" label in the current language, followed by the English word when they
        /// differ, so a user can find the setting whatever language is shown.
        /// </summary>
        public static string GetMultilingualLanguageLabel()
        {
            return Lang.Common_Language + (Lang.Common_Language.Contains("Language") ? "" : " / Language");
        }
    }
}
