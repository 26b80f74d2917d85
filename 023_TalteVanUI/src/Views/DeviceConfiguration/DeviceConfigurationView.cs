/*
 * Builds the device configuration menu: four large buttons stacked by a position incrementer, each
 * pushing a settings or template view, and a back soft button that pops this view.
 */
using TalteVan.Framework.Configuration;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.DeviceConfiguration.ApplicationSettings;
using TalteVan.UI.Views.DeviceConfiguration.ConfigurationTemplates;
using TalteVan.UI.Views.DeviceConfiguration.UserInterfaceSettings;
using TalteVan.Localization;

namespace TalteVan.UI.Views.DeviceConfiguration
{
	public sealed class DeviceConfigurationView : View
	{
		public DeviceConfigurationView()
			: base(Lang.HH_DeviceConfiguration_Title)
		{
			InitializeComponent();
		}

		public void InitializeComponent()
		{
			ControlPositionIncrementer c = new ControlPositionIncrementer(ControlPositionIncrementerType.View);

			FocusManager.Add(AddChild(new Button(Lang.HH_UserInterfaceSettings_Title, ButtonType.Large, c.ControlY, c.ShortcutKey,
				UIUtilities.LoadLocalImage(this, "UserInterfaceSettings.png"), (a, b) => Navigator.PushNormalView(new UserInterfaceSettingsView()))));

			c.Increment();

			FocusManager.Add(AddChild(new Button(Lang.HH_ApplicationSettings_Title, ButtonType.Large, c.ControlY, c.ShortcutKey,
				UIUtilities.LoadLocalImage(this, "ApplicationSettings.png"), (a, b) => Navigator.PushNormalView(new ApplicationSettingsView()))));

			c.Increment();

			FocusManager.Add(AddChild(new Button(DataCollectionMode.Discharge.Translate() + " " + Lang.HH_ConfigurationTemplates_Templates, ButtonType.Large, c.ControlY,
				c.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/DischargeMode.png"), (a, b) => Navigator.PushNormalView(new ConfigurationTemplatesView(DataCollectionMode.Discharge)))));

			c.Increment();

			FocusManager.Add(AddChild(new Button(DataCollectionMode.General.Translate() + " " + Lang.HH_ConfigurationTemplates_Templates, ButtonType.Large, c.ControlY,
				c.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/GeneralMode.png"), (a, b) => Navigator.PushNormalView(new ConfigurationTemplatesView(DataCollectionMode.General)))));

			c.Increment();

			LeftSoftButton = AddChild(new Button(Lang.HH_Home_BackButton, ButtonType.SoftLeftWithArrow, (a, b) => Navigator.PopView()));
		}
	}
}
