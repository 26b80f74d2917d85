/*
 * Builds a fixed about screen of labels and a logo, with soft buttons to go back or open probe
 * info.
 */
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.Framework;
using TalteVan.Globals;
using TalteVan.Localization;
using System.Drawing;

namespace TalteVan.UI.Views.About
{
    public sealed class AboutView : View
    {
        public AboutView() : base(Lang.HH_About_Title)
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            AddChild(new Label(new Rectangle(0, 40, Frame.Width, 20)) { Text = "FlowTracker2 " + Lang.HH_Other_Handheld, Font = Fonts.GetFont(FontStyle.Bold) });
            AddChild(new Label(new Rectangle(0, 60, Frame.Width, 20)) { Text = Lang.HH_About_SerialNumber + " " + FrameworkSettings.GetHandheldInfo().SerialNumber });

            var isFactoryFirmware = GlobalConstants.ApplicationExeFolder.Replace("\\", "").Replace("/", "").StartsWith(GlobalPaths.FlashDiskPath.Replace("\\", "").Replace("/", ""));
            AddChild(new Label(new Rectangle(0, 80, Frame.Width, 20)) { Text = (isFactoryFirmware ? Lang.HH_About_FactoryFirmware : Lang.HH_About_UpgradedFirmware) + " " + GlobalUtilities.GetBuildVersionAndDateString() });

            AddChild(UIUtilities.CreatePictureBoxFromLocalAssetCentered(this, "Logo.png", new Point(Frame.Width / 2, 130)));
            AddChild(new Label(new Rectangle(0, 158, Frame.Width, 20)) { Text = @"www.instruments.example", Font = Fonts.GetFont(FontStyle.Underline), Color = Appearance.Theme.BlueTextColor });
            AddChild(new Label(new Rectangle(0, 180, Frame.Width, 20)) { Text = @"+1-555-0100" });

            LeftSoftButton = AddChild(new Button(Lang.HH_Home_BackButton, ButtonType.SoftLeftWithArrow, (a, b) => View.Navigator.PopView()));
            RightSoftButton = AddChild(new Button(Lang.HH_About_ProbeInfo, ButtonType.SoftRightWithArrow, (a, b) => View.Navigator.PushNormalView(new ProbeInfoView())));
        }

    }
}
