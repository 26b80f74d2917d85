namespace Taltevan.C4.Diagnostics
{
    /// <summary>
    /// Handler signature raised with the sender and a PropertySpecEventArgs.
    /// </summary>
    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
