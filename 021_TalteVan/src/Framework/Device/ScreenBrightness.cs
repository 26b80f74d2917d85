namespace TalteVan.Framework.Device
{
    /// <summary>
    /// Members rise in brightness order from 30% at index 0 to 100% at index 4.
    /// </summary>
    public enum ScreenBrightness
    {
        /// <summary>
        /// 30%
        /// </summary>
        Minimum,
           
        /// <summary>
        /// 50%
        /// </summary>
        Low,

        /// <summary>
        /// 70%
        /// </summary>
        Medium,

        /// <summary>
        /// 85%
        /// </summary>
        High,

        /// <summary>
        /// 100%
        /// </summary>
        Maximum
    }
}
