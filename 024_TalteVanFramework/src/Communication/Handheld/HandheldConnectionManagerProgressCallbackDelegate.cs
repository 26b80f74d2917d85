namespace TalteVan.Framework.Communication.Handheld
{
    /// <summary>
    /// Delegate for providing progress reporting in the HandheldCOnnectionManager
    /// </summary>
    /// <param name="message">string to be displayed</param>
    /// <param name="progressPercent">null if no percent should be displayed, 0-100 otherwise</param>
    public delegate void HandheldConnectionManagerProgressCallbackDelegate(
        string message, int? progressPercent);
}
