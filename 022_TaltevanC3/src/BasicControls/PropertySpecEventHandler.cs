/*
 * Declares the callback signature for events that carry PropertySpecEventArgs.
 */
namespace Taltevan.C3.BasicControls
{
    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
