/*
 * Builds a scrolling settings form for discharge calculation options and keeps it in two-way sync
 * with a DischargeSettingsViewModel. Each control's change handler writes its value into the view
 * model, and ViewModelPropertyChanged copies view-model values back into the controls. The
 * soft-left button validates the input, saves through the supplied action only when values
 * changed, and then leaves the view.
 */
using System;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DischargeSettings
{
    public class DischargeSettingsView : ViewWithModelBase<DischargeSettingsViewModel>
    {
        /// <param name="backButton">
        /// Text displayed for back button, set to empty or null for no back button.
        /// </param>
        /// <param name="isTemplate">
        /// Allow any equation, or only the one specified
        /// </param>
        public DischargeSettingsView(string backButton, bool isTemplate, TalteVan.Framework.Configuration.DataCollectionConfiguration configuration,
            Action saveAction)
            : base(Lang.HH_Configuration_Discharge_Title)
        {
            _saveAction = saveAction;

            // A template offers every DischargeEquation value; otherwise the combo lists only the
            // configuration's current equation, so the equation cannot be switched.
            InitializeComponent(backButton,
                isTemplate
                    ? GlobalUtilities.EnumGetValues<DischargeEquation>()
                    : new[]
                    {
                        configuration.Discharge.DischargeEquation
                    });
            // The controls exist before ViewModel is set, and their handlers read ViewModel only
            // when they fire.
            ViewModel = new DischargeSettingsViewModel(configuration);
        }

        private readonly Action _saveAction;

        private ComboBox<DischargeEquation> _dischargeEquation;
        private ComboBox<DischargeUncertainty> _dischargeUncertainty;
        /// <summary>
        /// Shares the row of _dischargeUncertainty, because no increment separates them;
        /// ViewModelPropertyChanged shows exactly one of the two, depending on whether the equation
        /// is Japanese. Its single fixed choice has a handler that does nothing, so it never
        /// changes the view model.
        /// </summary>
        private ComboBox<DischargeUncertainty> _dischargeUncertaintyJapanese;
        private ComboBox<DischargeReference> _dischargeReference;
        private TextBox _maxStationDischargeForCaution;
        private TextBox _maxStationDischargeForWarning;
        private TextBox _maxDepthChangeForWarning;
        private TextBox _maxSpacingChangeForWarning;
        private TextBox _sixTenthsMethodDepth;
        private ComboBox<VelocityMethod> _preferredUnderIceMethod;

        /// <summary>
        /// Each control is placed at yInc's current position and registered with FocusManager in
        /// creation order. On the back button, a validation result is passed to SetErrorControl and
        /// the view stays open. Otherwise _saveAction runs only if CheckOriginalValuesChanged
        /// reported a change, and then the view is popped.
        /// </summary>
        private void InitializeComponent(string backButton, DischargeEquation[] allowedEquations)
        {
            var scrollBox = AddChild(new ScrollBox());
            var yInc = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

            FocusManager.Add(_dischargeEquation =
                scrollBox.AddChild(new ComboBox<DischargeEquation>(Lang.HH_Configuration_Discharge_DischargeEquation,
                    yInc.ControlY, ControlWithLabelConfiguration.Left,
                    allowedEquations.Select(eq => eq.Translate()), allowedEquations,
                    (a, b) => { ViewModel.DischargeEquation = _dischargeEquation.SelectedKey; })));
            yInc.Increment();

            var uncertainties = new[]
            {
                DischargeUncertainty.Iso,
                DischargeUncertainty.Ive,
            };
            FocusManager.Add(_dischargeUncertainty =
                scrollBox.AddChild(new ComboBox<DischargeUncertainty>(Lang.HH_Configuration_Discharge_DischargeUncertainty,
                    yInc.ControlY, ControlWithLabelConfiguration.Left,
                    uncertainties.Select(v => v.Translate()),
                    uncertainties,
                    (a, b) => { ViewModel.DischargeUncertainty = _dischargeUncertainty.SelectedKey; })));

            //Doesn't need to add this filed to allowing the slide
            FocusManager.Add(_dischargeUncertaintyJapanese =
                scrollBox.AddChild(new ComboBox<DischargeUncertainty>(Lang.HH_Configuration_Discharge_DischargeUncertainty, yInc.ControlY, ControlWithLabelConfiguration.Left,
                    new[] { DischargeUncertainty.ISO_Japanese.Translate() },
                    new[] { DischargeUncertainty.ISO_Japanese }, (a, b) => { return; })));

            yInc.Increment();

            FocusManager.Add(_dischargeReference =
                scrollBox.AddChild(new ComboBox<DischargeReference>(Lang.HH_Configuration_Discharge_DischargeReference,
                    yInc.ControlY, ControlWithLabelConfiguration.Left,
                    (a, b) => { ViewModel.DischargeReference = _dischargeReference.SelectedKey; })));
            yInc.Increment();

            FocusManager.Add(
                _maxStationDischargeForCaution = scrollBox.AddChild(new TextBox(DischargeSettingsValidation.MaxStationDischargeForCaution, yInc.ControlY, ControlWithLabelConfiguration.Left, Lang.SS_Common_Disabled,
                    (a, b) => { ViewModel.MaxStationDischargeForCaution = _maxStationDischargeForCaution.Value; })));
            yInc.Increment();

            FocusManager.Add(
                _maxStationDischargeForWarning = scrollBox.AddChild(new TextBox(DischargeSettingsValidation.MaxStationDischargeForWarning, yInc.ControlY, ControlWithLabelConfiguration.Left, Lang.SS_Common_Disabled,
                    (a, b) => { ViewModel.MaxStationDischargeForWarning = _maxStationDischargeForWarning.Value; })));
            yInc.Increment();

            FocusManager.Add(
                _maxDepthChangeForWarning = scrollBox.AddChild(new TextBox(DischargeSettingsValidation.MaxDepthChangeForWarning, yInc.ControlY, ControlWithLabelConfiguration.Left, Lang.SS_Common_Disabled,
                    (a, b) => { ViewModel.MaxDepthChangeForWarning = _maxDepthChangeForWarning.Value; })));
            yInc.Increment();

            FocusManager.Add(
                _maxSpacingChangeForWarning = scrollBox.AddChild(new TextBox(DischargeSettingsValidation.MaxSpacingChangeForWarning, yInc.ControlY, ControlWithLabelConfiguration.Left, Lang.SS_Common_Disabled,
                    (a, b) => { ViewModel.MaxSpacingChangeForWarning = _maxSpacingChangeForWarning.Value; })));
            yInc.Increment();

            FocusManager.Add(
                _sixTenthsMethodDepth = scrollBox.AddChild(new TextBox(DischargeSettingsValidation.SixTenthsMethodDepth, yInc.ControlY, ControlWithLabelConfiguration.Left, null,
                    (a, b) => { ViewModel.SixTenthsMethodDepth = _sixTenthsMethodDepth.Value; })));
            yInc.Increment();

            var vms = new[] { VelocityMethod.SixTenths, VelocityMethod.TenTwoSixSevenZero };
            FocusManager.Add(_preferredUnderIceMethod = scrollBox.AddChild(new ComboBox<VelocityMethod>(Lang.HH_Configuration_Discharge_PreferredUnderIceMethod, yInc.ControlY,
                ControlWithLabelConfiguration.Left,
                vms.Select(vm => vm.Translate()),
                vms,
                (a, b) => { ViewModel.PreferredUnderIceMethod = _preferredUnderIceMethod.SelectedKey; })));
            yInc.Increment();

            LeftSoftButton =
                AddChild(new Button(backButton, ButtonType.SoftLeftWithArrow, (a, b) =>
                {
                    var changed = CheckOriginalValuesChanged();

                    var result = ViewModel.ValidateInput(changed);
                    if (result != null)
                    {
                        SetErrorControl(result);
                        return;
                    }

                    if (changed)
                    {
                        _saveAction();
                    }

                    View.Navigator.PopView();
                }));
        }

        /// <summary>
        /// Each block runs when UIUtilities.IsNullOrValue matches its property name, and it assigns
        /// a control only when that control differs from the view model, leaving matching controls
        /// untouched.
        /// </summary>
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "DischargeEquation"))
            {
                if (_dischargeEquation.SelectedKey != ViewModel.DischargeEquation)
                {
                    _dischargeEquation.SelectedKey = ViewModel.DischargeEquation;
                }

                // Visibility is re-evaluated on every equation update, even when the selected key
                // already matched.
                _dischargeUncertainty.IsVisible = (ViewModel.DischargeEquation != DischargeEquation.Japanese);
                _dischargeUncertaintyJapanese.IsVisible = (ViewModel.DischargeEquation == DischargeEquation.Japanese);
            }

            if (UIUtilities.IsNullOrValue(propertyName, "DischargeUncertainty") && _dischargeUncertainty.SelectedKey != ViewModel.DischargeUncertainty)
            {
                _dischargeUncertainty.SelectedKey = ViewModel.DischargeUncertainty;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "DischargeReference") && _dischargeReference.SelectedKey != ViewModel.DischargeReference)
            {
                _dischargeReference.SelectedKey = ViewModel.DischargeReference;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "MaxStationDischargeForCaution")
                && _maxStationDischargeForCaution.Value != ViewModel.MaxStationDischargeForCaution)
            {
                _maxStationDischargeForCaution.Value = ViewModel.MaxStationDischargeForCaution;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "MaxStationDischargeForWarning")
                && _maxStationDischargeForWarning.Value != ViewModel.MaxStationDischargeForWarning)
            {
                _maxStationDischargeForWarning.Value = ViewModel.MaxStationDischargeForWarning;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "MaxDepthChangeForWarning")
                && _maxDepthChangeForWarning.Value != ViewModel.MaxDepthChangeForWarning)
            {
                _maxDepthChangeForWarning.Value = ViewModel.MaxDepthChangeForWarning;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "MaxSpacingChangeForWarning")
                && _maxSpacingChangeForWarning.Value != ViewModel.MaxSpacingChangeForWarning)
            {
                _maxSpacingChangeForWarning.Value = ViewModel.MaxSpacingChangeForWarning;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "SixTenthsMethodDepth") && _sixTenthsMethodDepth.Value != ViewModel.SixTenthsMethodDepth)
            {
                _sixTenthsMethodDepth.Value = ViewModel.SixTenthsMethodDepth;
            }

            if (UIUtilities.IsNullOrValue(propertyName, "PreferredUnderIceMethod") && _preferredUnderIceMethod.SelectedKey != ViewModel.PreferredUnderIceMethod)
            {
                _preferredUnderIceMethod.SelectedKey = ViewModel.PreferredUnderIceMethod;
            }
        }
    }
}
