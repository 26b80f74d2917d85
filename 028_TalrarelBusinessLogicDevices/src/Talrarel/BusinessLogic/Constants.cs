/*
 * Gathers application-wide names and locations: the registry key, the data and exe folders taken
 * from GlobalConstants, the language folders, two document addresses and the translator
 * executable. Static readonly fields initialize in textual order, so both base folders are set
 * before the Path.Combine fields use them.
 */
using System.IO;
using Talrarel.Globals;

namespace Talrarel.BusinessLogic
{
    public static class Constants
    {
        /// <summary>
        /// Const values are copied into referencing assemblies at compile time, so a change needs
        /// those assemblies rebuilt.
        /// </summary>
        public const string ApplicationName = "TalteVan IQ: Intelligent Flow";

        public const string SettingsRegistryPath = @"SOFTWARE\TalteVan\IQ\00";

        public static readonly string ApplicationDataFolder = GlobalConstants.MainApplicationDataFolder;

        public static readonly string ApplicationExeFolder = GlobalConstants.MainApplicationExeFolder;

        /// <summary>
        /// Shipped languages sit beside the executable; custom ones sit under the writable data
        /// folder.
        /// </summary>
        public static readonly string LanguagesFolder = Path.Combine(ApplicationExeFolder, "Languages");

        public static readonly string CustomLanguagesFolder = Path.Combine(ApplicationDataFolder, "Custom Languages");

        /// <summary>
        /// Despite the Path suffix, this and the next field hold web addresses, not local paths.
        /// </summary>
        public static readonly string UsersHelpFilePath = "https://apps.taltevan.example/software/iq/iq-manual.pdf";

        public static readonly string SoftwareReleaseNotesPath = "https://apps.taltevan.example/software/iq/iq-software-release-notes.pdf";

        public static readonly string TranslatorApplicationPath = Path.Combine(ApplicationExeFolder, "Talrarel.Translator.exe");
    }
}
