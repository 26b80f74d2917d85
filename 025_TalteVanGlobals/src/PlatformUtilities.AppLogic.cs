namespace TalteVan.Globals
{
    public static partial class PlatformUtilities
    {
        /// <summary>
        /// Set by the host when it runs on a small display; charts then start without legends.
        /// </summary>
        public static bool IsSmallScreen { get; set; }
    }
}
