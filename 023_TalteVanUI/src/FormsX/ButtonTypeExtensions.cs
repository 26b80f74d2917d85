using System.Drawing;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Where each kind of button sits and how large it is: large and menu buttons span the
    /// content area, soft buttons take their half of the bottom band.
    /// </summary>
    public static class ButtonTypeExtensions
    {
        public static int DefaultCenterX(this ButtonType buttonType)
        {
            if (buttonType.IsLeft())
            {
                return UIConstants.SoftButtonWidth / 2;
            }
            if (buttonType.IsRight())
            {
                return UIConstants.ScreenSize.Width - UIConstants.SoftButtonWidth / 2;
            }
            return UIConstants.ScreenSize.Width / 2;
        }

        public static Size DefaultSize(this ButtonType buttonType)
        {
            if (buttonType.IsLeft() || buttonType.IsRight())
            {
                return new Size(UIConstants.SoftButtonWidth, 33);
            }
            return buttonType == ButtonType.MenuButton ? new Size(UIConstants.ScreenSize.Width - 40, 32) : new Size(UIConstants.ScreenSize.Width - 8, 38);
        }

        public static bool IsLeft(this ButtonType buttonType)
        {
            return buttonType == ButtonType.SoftLeft || buttonType == ButtonType.SoftLeftWithArrow;
        }

        public static bool IsRight(this ButtonType buttonType)
        {
            return buttonType == ButtonType.SoftRight || buttonType == ButtonType.SoftRightWithArrow;
        }
    }
}
