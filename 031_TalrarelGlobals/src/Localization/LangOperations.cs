using System.IO;
using Microsoft.Win32;

namespace Talrarel.Globals.Localization
{
    public static partial class LangOperations
    {
        /// <summary>
        /// The settings key under HKEY_CURRENT_USER whose value LanguageFile names the language file
        /// the user chose (written by the program's AppSettings.SetLanguageFile).
        /// </summary>
        private const string SettingsKeyPath = @"SOFTWARE\TalteVan\IQ\00";

        /// <summary>
        /// The language file chosen in the settings, or null when none is chosen (an empty value is
        /// the Default entry) or the chosen file is gone, so the English texts stay.
        /// </summary>
        public static string GetBestLanguageFile()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(SettingsKeyPath))
            {
                var languageFile = key == null ? null : key.GetValue("LanguageFile") as string;
                return !string.IsNullOrEmpty(languageFile) && File.Exists(languageFile) ? languageFile : null;
            }
        }
    }
}
