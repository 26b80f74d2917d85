namespace TalteVan.UI.Mvvm.SharedModels.Device
{
    /// <summary>
    /// Reports progress through an optional callback: a null callback (none given) is skipped.
    /// </summary>
    public static class ProgressReportCallbackExtensions
    {
        /// <summary>
        /// The plain callback takes the percentage alone; a message is not passed on.
        /// </summary>
        public static void ReportProgress(this ProgressReportCallback callback, double progressPercent, string progressMessage = null)
        {
            callback?.Invoke(progressPercent);
        }

        public static void ReportProgress<T>(this ProgressReportCallback<T> callback, double progressPercent, string progressMessage, T info)
        {
            callback?.Invoke(progressPercent, progressMessage, info);
        }
    }
}
