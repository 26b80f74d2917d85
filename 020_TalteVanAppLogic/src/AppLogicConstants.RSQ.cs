namespace TalteVan.AppLogic
{
    public static partial class AppLogicConstants
    {
        /// <summary>
        /// The first firmware version (1.06, released 01/31/2020) that data collection accepts;
        /// the instrument reports it as 106.
        /// </summary>
        public const double SupportedFirmwareVersionV106 = 1.06;
    }
}
