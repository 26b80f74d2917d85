/*
 * Builds a maintenance menu. The probe-upgrade button opens its view only after a warning box is
 * confirmed with Ok. The battery logger button appears only when diagnostics are enabled.
 */
using TalteVan.Framework;
using TalteVan.Framework.Device;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Utilities.SystemMaintenance.BatteryLogger;
using TalteVan.UI.Views.Utilities.SystemMaintenance.ForceProbeUpgrade;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Views.Utilities.SystemMaintenance
{
	public sealed class SystemMaintenanceView : View
	{
		#region Constructors' underlings

		public SystemMaintenanceView()
			: base(Lang.HH_Utilities_SystemMaintenance_Title)
		{
			InitializeComponent();
		}

		#endregion

		public void InitializeComponent()
		{
			var scroll = AddChild<ScrollBox>(new ScrollBox());
            var incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

            FocusManager.Add(scroll.AddChild<Button>(new Button(Lang.HH_Utilities_SystemMaintenance_ForceProbeUpgrade_Title, ButtonType.Large, incrementer.ControlY, KeypadKey.Undefined, (a, b) => View.Navigator.PushPopupView(new MessageBox(Lang.HH_Utilities_SystemMaintenance_ForceProbeUpgrade_ConfirmationWarning, Lang.SS_Common_Warning, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok, (sender, e) => { if (e.ButtonType == MessageBoxButtonType.Ok) { View.Navigator.PushPopupView(new ForceProbeUpgradeView()); } })))));
            incrementer.Increment();
            if (FrameworkSettings.EnableDiagnostics)
            {
                FocusManager.Add(scroll.AddChild<Button>(new Button("Battery Logger", ButtonType.Large, incrementer.ControlY, incrementer.ShortcutKey, (a, b) => View.Navigator.PushPopupView(new BatteryLoggerView()))));
                incrementer.Increment();
            }

			LeftSoftButton = AddChild<Button>(new Button(Lang.SS_Common_Back, ButtonType.SoftLeftWithArrow, (a, b) => View.Navigator.PopView()));
		}
	}
}
