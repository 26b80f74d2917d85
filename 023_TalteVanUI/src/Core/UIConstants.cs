using System.Drawing;
using TalteVan.Localization;
using TalteVan.UI.Tools;

namespace TalteVan.UI
{
    /// <summary>
    /// Layout constants of the handheld screen (320 x 240 pixels): a 33 pixel title band at the
    /// top, a 33 pixel soft-button band at the bottom and the scroll area between them.
    /// </summary>
    public static class UIConstants
    {
        public static readonly Size ScreenSize = new Size(320, 240);

        /// <summary>
        /// The area between the title band and the soft-button band.
        /// </summary>
        public static readonly Rectangle DefaultScrollArea = new Rectangle(0, 34, 320, 172);

        public static readonly int SoftButtonsY = ScreenSize.Height - 17;
        public static readonly int SoftButtonWidth = 160;
        public static readonly int ButtonMargin = 4;
        public static readonly int ButtonArrowWidth = 8;
        public static readonly int ButtonArrowHeight = 5;
        public static readonly int SelectionLineWidth = 2;

        public static readonly int ControlWithLabelWidth = 312;
        public static readonly int ControlWithLabelCenterX = ScreenSize.Width / 2;
        public static readonly int ControlWithLabelHeightLabelLeft = 36;
        public static readonly int ControlWithLabelHeightLabelTop = 50;
        public static readonly int ControlWithLabelFrameMargin = 4;
        public static readonly int ControlWithLabelLabelLeftMargin = 2;
        public static readonly int ControlWithLabelTextBoxMargin = 4;
        public static readonly int ControlWithLabelTextBoxHeight = 24;
        public static readonly int ControlWithLabelTextBoxContentMargin = 2;
        public static readonly int ControlWithLabelArrowHeight = 12;
        public static readonly int ControlInputWidth = 130;

        public static readonly int DischargeStationsControlMargin = 6;

        /// <summary>
        /// The smallest of the font sizes the user interface settings offer.
        /// </summary>
        public static readonly int SmallFontSize = 10;

        public static readonly Font StandardFont = Fonts.GetFont();

        public static readonly string[] XyzLabels = { Lang.SS_Common_X, Lang.SS_Common_Y, Lang.SS_Common_Z };
        public static readonly string[] BeamLabels = { "1", "2", "3" };

        /// <summary>
        /// Set when a setting that takes effect on the next run was changed; the program then
        /// starts itself again on exit.
        /// </summary>
        public static bool RestartRequired;

        /// <summary>
        /// The handheld views are never hosted by a designer.
        /// </summary>
        public static bool IsInDesignMode = false;
    }
}
