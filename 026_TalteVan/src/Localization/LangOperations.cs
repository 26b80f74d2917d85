using System;
using System.Globalization;
using System.IO;
using TalteVan.Globals;
using TalteVan.Globals.Tools;

namespace TalteVan.Localization
{
    /// <summary>
    /// Language files of the handheld and the FlowTracker desktop program: "*.lang" files shipped
    /// beside the program and ones the user imported.
    /// </summary>
    public static class LangOperations
    {
        private const string SettingsName = "Localization";
        private const string ActiveLanguageFileSetting = "ActiveLanguageFile";

        public static readonly string LanguagesFolder = Path.Combine(GlobalConstants.ApplicationExeFolder, "Languages");

        public static readonly string CustomLanguagesFolder = Path.Combine(GlobalConstants.ApplicationSettingsFolder, "Custom Languages");

        public static bool CheckCultureNameIsValid(string cultureName)
        {
            return GetCulture(cultureName) != null;
        }

        /// <summary>
        /// The culture's name in its own language, e.g. "Deutsch" for "de"; null for an invalid name.
        /// </summary>
        public static string GetCultureNativeName(string cultureName)
        {
            return GetCulture(cultureName)?.NativeName;
        }

        /// <summary>
        /// The language file the user chose, or "" for automatic choice.
        /// </summary>
        public static string GeActiveLanguageFile()
        {
            return SettingsManager.LoadSettings(SettingsName).GetString(ActiveLanguageFileSetting, "");
        }

        /// <summary>
        /// Takes effect when the program starts next.
        /// </summary>
        public static void SetActiveLanguageFile(string path)
        {
            var settings = SettingsManager.LoadSettings(SettingsName);
            settings.SetString(ActiveLanguageFileSetting, path ?? "");
            SettingsManager.SaveSettings(SettingsName, settings);
        }

        /// <summary>
        /// The chosen file while it exists; otherwise the shipped file named after the user's
        /// language ("de-DE.lang", then "de.lang"); otherwise null, which means English.
        /// </summary>
        public static string GetBestLanguageFile()
        {
            var activeLanguageFile = GeActiveLanguageFile();
            if (!string.IsNullOrEmpty(activeLanguageFile) && File.Exists(activeLanguageFile))
                return activeLanguageFile;

            foreach (var name in new[] { CultureInfo.CurrentUICulture.Name, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName })
            {
                var path = Path.Combine(LanguagesFolder, name + ".lang");
                if (name.Length > 0 && File.Exists(path))
                    return path;
            }
            return null;
        }

        public static void ExportToCsv(string path, Translation translation)
        {
            using (var stream = File.Create(path))
                translation.ExportToCsv(stream);
        }

        private static CultureInfo GetCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return null;
            try
            {
                return new CultureInfo(cultureName);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
