/*
 * Shows a placeholder label for a connecting probe, then swaps it for labels with the probe's
 * model line, serial number, firmware version and beam count. The swap happens in the view-model
 * change handler once ProbeInfo is set. The Back soft button pops the view.
 */
using System.Drawing;
using System.Globalization;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using FontStyle = System.Drawing.FontStyle;
using StringAlignment = System.Drawing.StringAlignment;

namespace TalteVan.UI.Views.About
{
    public sealed class ProbeInfoView : ViewWithModelBase<ProbeInfoViewModel>
    {
        private Label _connecting;

        public ProbeInfoView()
            : base(Lang.HH_About_ProbeInfo)
        {
            InitializeComponent();
            // The view model is assigned after the child controls exist, so the property-change
            // handler always finds the placeholder label in place.
            ViewModel = new ProbeInfoViewModel();
        }

        private void InitializeComponent()
        {
            _connecting = AddChild(new Label(new Rectangle(0, 110, Frame.Width, 20))
            {
                Text = Lang.HH_Other_Connecting,
            });

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Back, ButtonType.SoftLeftWithArrow, 
                (a,b) => Navigator.PopView()));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Only notifications that pass the IsNullOrValue check for "ProbeInfo" can rebuild the
            // labels.
            if (propertyName.IsNullOrValue("ProbeInfo"))
            {
                if (_connecting != null && ViewModel.ProbeInfo != null)
                {
                    RemoveChild(_connecting);
                    // Clearing the field makes this block run at most once, so later ProbeInfo
                    // notifications never add a second set of labels.
                    _connecting = null;
                    
                    // The four labels sit 25 pixels apart, at y 70, 95, 120 and 145, spanning the
                    // spot where the placeholder was at y 110.
                    AddChild(new Label(new Rectangle(0, 70, Frame.Width, 20))
                        {
                            Text = "FlowTracker2 " + Lang.HH_Other_Probe,
                            Font = Fonts.GetFont(FontStyle.Bold)
                        });

                    AddChild(new Label(new Rectangle(0, 95, Frame.Width, 20))
                        {
                            Text = Lang.HH_About_SerialNumber + " " + ViewModel.ProbeInfo.SerialNumber,
                        });

                    AddChild(new Label(new Rectangle(0, 120, Frame.Width, 20))
                        {
                            Text = Lang.HH_About_ProbeFirmware + " v" + ViewModel.ProbeInfo.FirmwareVersion,
                        });

                    // The beam count is formatted with the invariant culture, so the digits do not
                    // change with the device locale.
                    AddChild(new Label(new Rectangle(0, 145, Frame.Width, 20))
                        {
                            Text = Lang.HH_About_NumberOfBeams + ": " + ViewModel.ProbeInfo.NumberOfBeams.ToString(CultureInfo.InvariantCulture.NumberFormat),
                        });
                }
            }
        }

    }
}
