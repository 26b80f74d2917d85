/*
 * Horizontal (left, center, right) and vertical (top, middle, bottom) alignment choices.
 */
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Middle,
        Bottom
    }
}
