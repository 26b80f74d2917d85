namespace CALDAREX.WinForms
{
    /// <summary>
    /// Handler signature raised with the sender and a ColorChangeArgs describing the change.
    /// </summary>
    public delegate void ColorChangedHandler(object sender, ColorChangeArgs e);
}
