/*
 * Shows a combo box of the supported batteries above two text boxes for voltage and percent full,
 * placed side by side. Picking a battery writes its key to the view model. Property changes from
 * the view model come back through ViewModelPropertyChanged and update the controls.
 */
using System.Globalization;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.BatteriesData;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Units;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Views.Utilities.BatteryData
{
    /// <summary>
    /// The battery type (saved as soon as it changes), the battery voltage and the percent full.
    /// </summary>
    public class BatteryDataView : ViewWithModelBase<BatteryDataViewModel>
    {
        private ComboBox<Battery> _batteryType;
        private TextBox _voltage;
        private TextBox _percentFull;

        public BatteryDataView()
            : base(Lang.HH_Utilities_BatteryData_Title)
        {
            InitializeComponent();
            // InitializeComponent runs first because ViewModelPropertyChanged writes straight into
            // the controls it creates.
            ViewModel = new BatteryDataViewModel();
        }

        public void InitializeComponent()
        {
            var scrollBox = AddChild(new ScrollBox());
            var incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            FocusManager.Add(_batteryType = scrollBox.AddChild(new ComboBox<Battery>(Lang.HH_Utilities_BatteryData_BatteryType, incrementer.ControlY, ControlWithLabelConfiguration.Left,
                FrameworkSettings.SupportedBatteries.Select(b => b.Name), FrameworkSettings.SupportedBatteries,
                (a, b) => ViewModel.BatteryType = _batteryType.SelectedKey)));
            incrementer.Increment();
            _voltage = scrollBox.AddChild(new TextBox(Lang.HH_Utilities_BatteryData_BatteryVoltage, new System.Drawing.Rectangle(0, incrementer.ControlY - 18, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            _percentFull = scrollBox.AddChild(new TextBox(Lang.HH_Utilities_BatteryData_PercentFull, new System.Drawing.Rectangle(160, incrementer.ControlY - 18, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            LeftSoftButton = AddChild(new Button(Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, (a, b) => View.Navigator.PopView()));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // A null property name refreshes every control. The key is set only when it differs,
            // so a change that came from the combo box is not written back to it.
            if (UIUtilities.IsNullOrValue(propertyName, "BatteryType") && _batteryType.SelectedKey != ViewModel.BatteryType)
                _batteryType.SelectedKey = ViewModel.BatteryType;
            if (UIUtilities.IsNullOrValue(propertyName, "Voltage"))
                _voltage.Value = Measurements.Voltage.ConvertToDisplayUnitAndFormatWithUnitName(ViewModel.Voltage);
            if (UIUtilities.IsNullOrValue(propertyName, "PercentFull"))
                _percentFull.Value = ViewModel.PercentFull.ToString(NumberFormatInfo.InvariantInfo) + " %";
        }
    }
}
