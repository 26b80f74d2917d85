/*
 * Shows a modal editor for an area equation and returns the edited equation. ShowDialog builds the
 * window around an AreaEquationEditorModel seeded from the given equation, blocks until it closes,
 * then returns the private _result field. Only OkButtonClick sets that field, and only after the
 * view model passes CheckIsValid, so closing the window any other way returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;


namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    public sealed partial class AreaEquationEditor : MvvmWindow<AreaEquationEditorModel>
    {
        private AreaEquationEditor(IResolver resolver, AreaEquation areaEquation)
        {
            this.InitializeComponent();
            this.ViewModel = new AreaEquationEditorModel(resolver, areaEquation);
        }

        /// <summary>
        /// Stays null unless OK succeeds; ShowDialog returns it as the dialog's answer.
        /// </summary>
        private AreaEquation _result;

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Invalid input keeps the window open behind a warning, so the user can correct it and
            // press OK again.
            if (!this.ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Reverses the view model constructor's conversions. The stages and ConstantB go from
            // display length unit to base unit. ConstantA is copied for Quadratic and converted
            // together with ConstantC for Power. ConstantC is copied for Power and area-converted
            // for any other type.
            _result = new AreaEquation(
                this.ViewModel.EquationType,
                PresentationConstants.LengthUnit.ConvertToBaseUnit(this.ViewModel.MinStage.Value),
                PresentationConstants.LengthUnit.ConvertToBaseUnit(this.ViewModel.MaxStage.Value),
                this.ViewModel.EquationType == AreaEquationType.Quadratic ? this.ViewModel.ConstantA.Value : AreaEquationExtensions.ConvertDisplayToNativePowerConstantA(this.ViewModel.ConstantA.Value, this.ViewModel.ConstantC.Value, PresentationConstants.LengthUnit),
                PresentationConstants.LengthUnit.ConvertToBaseUnit(this.ViewModel.ConstantB.Value),
                this.ViewModel.EquationType == AreaEquationType.Power ? this.ViewModel.ConstantC.Value : PresentationConstants.AreaUnit.ConvertToBaseUnit(this.ViewModel.ConstantC.Value));

            this.Close();
        }

        public static AreaEquation ShowDialog(IResolver resolver, AreaEquation areaEquation, Window owner)
        {
            var window = new AreaEquationEditor(resolver, areaEquation) { Owner = owner };
            window.ShowDialog();
            return window._result;
        }
    }
}
