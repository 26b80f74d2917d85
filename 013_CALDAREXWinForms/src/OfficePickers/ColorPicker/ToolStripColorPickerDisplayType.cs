/*
 * Ways a tool strip color picker can draw its button: image, text, underline combinations, or
 * nothing.
 */
namespace OfficePickers.ColorPicker
{
    public enum ToolStripColorPickerDisplayType
    {
        NormalImage,
        NormalImageAndText,
        UnderLineAndImage,
        UnderLineAndText,
        UnderLineTextAndImage,
        UnderLineOnly,
        None,
        Text
    }
}
