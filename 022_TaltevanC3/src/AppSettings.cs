namespace Taltevan.C3
{
    /// <summary>
    /// The settings a data session and its real-time session share. The flow-meter program keeps
    /// the defaults; it sets none of them.
    /// </summary>
    public class AppSettings
    {
    }
}
