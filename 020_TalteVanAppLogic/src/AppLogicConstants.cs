/*
 * Holds app-wide constants for file naming, file extensions and the maximum site image size, plus
 * the design-mode flag.
 */
using TalteVan.Framework.Utilities;

namespace TalteVan.AppLogic
{
    public static partial class AppLogicConstants
    {
        #region Public Field Definitions

        public const string MissingFileNameComponentSubstitution = "_";

        public const string SitePhotosFileExtension = ".jpg";
        public const string BeamCheckFileExtension = ".beamcheck";

        public const int SiteImageMaxWidthHeight = 1024;

        /// <summary>
        /// Starts true and is overwritten by GlobalLibraryInitializer.InitializeAllLibraries.
        /// </summary>
        public static bool IsInDesignMode { get; internal set; } = true;

        #endregion
    }
}
