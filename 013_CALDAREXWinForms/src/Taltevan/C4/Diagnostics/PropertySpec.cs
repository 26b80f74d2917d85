namespace Taltevan.C4.Diagnostics
{
    /// <summary>
    /// Handler signature raised with the sender and a PropertySpecEventArgs.
    /// </summary>
    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);

    /// <summary>
    /// Event data for a PropertySpecEventHandler. No handler reads anything from it yet.
    /// </summary>
    public class PropertySpecEventArgs : System.EventArgs
    {
    }
}
