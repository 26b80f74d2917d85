/*
 * Lists button styles: large, soft left and soft right, each optionally with an arrow, plus
 * MenuButton, Type6 and Normal.
 */
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    public enum ButtonType
    {
        Large,
        LargeWithArrow,
        SoftLeft,
        SoftLeftWithArrow,
        SoftRight,
        SoftRightWithArrow,
        MenuButton,
        Type6,
        Normal
    }
}
