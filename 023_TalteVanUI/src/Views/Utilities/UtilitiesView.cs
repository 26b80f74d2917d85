/*
 * Builds the utilities menu as large scroll-box buttons that open each tool; the pressure sensor
 * entry appears only when FrameworkSettings.UsePressureSensor is set.
 */
using TalteVan.Framework;
using TalteVan.Framework.Device;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.Utilities
{
    public sealed class UtilitiesView : View
    {
        public UtilitiesView() : base(Lang.HH_Utilities_Title)
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            var scrollBox = AddChild(new ScrollBox());
            var controlPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_Utilities_SystemClock_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadLocalImage(this, "SystemClock.png"), delegate { Navigator.PushNormalView(new SystemClock.SystemClockView(Lang.HH_Utilities_Title)); })));
            controlPositionIncrementer.Increment();
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_Utilities_Recorder_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadLocalImage(this, "Recorder.png"), delegate { Navigator.PushNormalView(new Recorder.RecorderView()); })));
            controlPositionIncrementer.Increment();
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_Utilities_BatteryData_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadLocalImage(this, "BatteryData.png"), delegate { Navigator.PushNormalView(new BatteryData.BatteryDataView()); })));
            controlPositionIncrementer.Increment();
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_RawData_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadLocalImage(this, "RawVelocityData.png"), delegate { Navigator.PushNormalView(new RawData.RawDataView()); })));
            controlPositionIncrementer.Increment();
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_AutomatedBeamCheck_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/AutomatedBeamCheck.png"), delegate { Navigator.PushPopupView(new AutomatedBeamCheck.AutomatedBeamCheckView()); })));
            controlPositionIncrementer.Increment();
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_BeamCheck_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadLocalImage(this, "BeamCheck.png"), delegate { Navigator.PushNormalView(new BeamCheck.BeamCheckView()); })));
            controlPositionIncrementer.Increment();
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_Utilities_GpsData_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadLocalImage(this, "GpsData.png"), delegate { Navigator.PushNormalView(new GpsData.GpsDataView()); })));
            controlPositionIncrementer.Increment();
            if (FrameworkSettings.UsePressureSensor)
            {
                FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_Utilities_PressureSensor_Title, ButtonType.Large, controlPositionIncrementer.ControlY, controlPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/PressureSensor.png"), delegate { Navigator.PushNormalView(new PressureSensor.PressureSensorView()); })));
                controlPositionIncrementer.Increment();
            }
            FocusManager.Add(scrollBox.AddChild(new Button(Lang.HH_Utilities_SystemMaintenance_Title, ButtonType.Large, controlPositionIncrementer.ControlY, KeypadKey.Undefined, delegate { Navigator.PushNormalView(new SystemMaintenance.SystemMaintenanceView()); })));
            controlPositionIncrementer.Increment();
            LeftSoftButton = AddChild(new Button(Lang.HH_Home_BackButton, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));
        }
    }
}
