namespace CALDAREX.WinForms
{
    /// <summary>
    /// Handler signature raised with the sender and a ColorChangeArgs describing the change.
    /// </summary>
    public delegate void ColorChangedHandler(object sender, ColorChangeArgs e);

    /// <summary>
    /// Event data of a colour change. No handler reads anything from it yet.
    /// </summary>
    public class ColorChangeArgs : System.EventArgs
    {
    }
}
