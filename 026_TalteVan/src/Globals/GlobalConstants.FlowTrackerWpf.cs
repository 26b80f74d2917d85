using System;
using System.IO;

namespace TalteVan.Globals
{
    /// <summary>
    /// Constants of the desktop FlowTracker program (TalteVan.FlowTracker).
    /// </summary>
    public static partial class GlobalConstants
    {
        /// <summary>
        /// The desktop program's own data (crash reports, lab licences and logs, extracted probe
        /// firmware) in the user's local application data.
        /// </summary>
        public static readonly string ApplicationDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyName, MainApplicationName);

        /// <summary>
        /// The translator program is built into the same folder.
        /// </summary>
        public static readonly string TranslatorApplicationPath = Path.Combine(ApplicationExeFolder, "TalteVan.Translator.exe");

        public static readonly string UsersManualUrl = "https://" + Website + "/" + MainApplicationName + "/manual";

        /// <summary>
        /// The logo at the top of the PDF reports unless the user picks another image.
        /// </summary>
        public static readonly string ApplicationDefaultPdfIconImagePath = Path.Combine(ApplicationExeFolder, "Assets", "PdfIcon.png");

        /// <summary>
        /// The report logo's default height, which is also the smallest allowed, and its largest.
        /// </summary>
        public const double ApplicationDefaultPdfIconImageHeightCentimeters = 2;
        public const double ApplicationMaximumPdfIconImageHeightCentimeters = 5;
    }
}
