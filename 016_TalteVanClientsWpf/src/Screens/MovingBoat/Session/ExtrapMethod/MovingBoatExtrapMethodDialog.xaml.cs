/*
 * Dialog for choosing top and bottom extrapolation methods and a shared exponent, then writing
 * them into the transect setup of one or all of the given measurements. The view model is built
 * from one data item per measurement, and its fit mode is on when the saved setting is the
 * per-measurement fit type. Key and double-click handlers forward to the view model. Apply
 * validates the exponent, builds both fits once and replaces each target measurement's setup with
 * a changed clone before closing.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ExtrapMethod;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.Settings;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Globals;
using TalteVan.Localization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ExtrapMethod
{
    /// <summary>
    /// Interaction logic for MovingBoatExtrapMethodDialog.xaml
    /// </summary>
    public partial class MovingBoatExtrapMethodDialog : SmartDialogWithModel<MovingBoatExtrapMethodModel>
    {
        #region Private fields

        private readonly List<MovingBoatAdcpMeasurementModel> _movingBoatAdcpMeasurements;
        /// <summary>
        /// The measurement targeted by apply-to-selected; it is matched against the list entries
        /// with ==, so if it is not among them nothing is changed.
        /// </summary>
        private readonly MovingBoatAdcpMeasurementModel _movingBoatSelectedMeasurement;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MovingBoatExtrapMethodDialog"/> class.
        /// </summary>
        public MovingBoatExtrapMethodDialog(List<MovingBoatAdcpMeasurementModel> movingBoatAdcpMeasurements, MovingBoatAdcpMeasurementModel movingBoatSelectedMeasurement)
        {
            _movingBoatAdcpMeasurements = movingBoatAdcpMeasurements;
            _movingBoatSelectedMeasurement = movingBoatSelectedMeasurement;
            InitializeComponent();
            ViewModel = new MovingBoatExtrapMethodModel(_movingBoatAdcpMeasurements.Select(m => new MovingBoatExtrapMethodDataItemModel(m)),WpfSettings.MovingBoatExtrapMethodFitType==ExtrapMethodFitType.Measurement);
        }

        #endregion

        #region Event Handlers

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnExponentTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Enter key commits the typed exponent to the view model; other keys are
            // ignored here.
            if (e.Key != Key.Return)
                return;
            ViewModel.ExponentValueChanged();
        }

        private void OnExtrapDischargeSensitivityMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            DataGrid dt = sender as DataGrid;
            // If the sender is not a DataGrid, a null index is passed.
            ViewModel.ExtrapDischargeSensitivityChanged(dt?.SelectedIndex);

        }

        private async void ApplyToSelected(object sender, RoutedEventArgs e)
        {
            await Apply(false);
        }

        private async void ApplyToAll(object sender, RoutedEventArgs e)
        {
            await Apply(true);
        }

        private async Task Apply(bool applyToAll)
        {
            // An invalid exponent shows an error and returns without closing, so no measurement is
            // changed.
            if (!ViewModel.Exponent.Validate().IsSuccessful)
            {
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Common_ValidationError_InvalidValue + @": " + Lang.ExtrapMethod_Exponent);
                return;
            }

            // LastValidation holds the parsed result of the Validate call just above, so this read
            // depends on that call coming first.
            double exponentValue = ViewModel.Exponent.LastValidation.Value;

            // Apply value for top extrapolation method

            var topEstrapolationMethod = ViewModel.TopExtrapolationMethodType.SelectedNativeValue;
            // The top fit always uses the full profile.
            var topProfilePart = new ProfilePart(ProfilePartType.Full, 0.2, 1);
            var topExtrapolationFit = new ExtrapolationFit(topEstrapolationMethod, topProfilePart, exponentValue);

            // Apply value for bottom extrapolation method
            var bottomExtrapolationMethod = ViewModel.BottomExtrapolationMethodType.SelectedNativeValue;
            // The no-slip fit uses the bottom fraction of the profile; any other method the full profile.
            var bottomProfilePart = new ProfilePart((bottomExtrapolationMethod == ExtrapolationMethod.NoSlip)
                ? ProfilePartType.Fraction
                : ProfilePartType.Full, 0.2, 1);
            // Both fits share the one exponent and are built once, so every targeted measurement
            // gets the same fit objects.
            var bottomExtrapolationFit = new ExtrapolationFit(bottomExtrapolationMethod, bottomProfilePart, exponentValue);

            foreach (MovingBoatAdcpMeasurementModel adcpMeasurement in _movingBoatAdcpMeasurements)
            {
                if (applyToAll || adcpMeasurement == _movingBoatSelectedMeasurement)
                {
                     TransectSetup setup = adcpMeasurement.TransectSetup;


                    // Update the transect set-up to reflect the exponent value.
                    ExtrapolationConfiguration config = setup.ExtrapolationConfiguration.CloneWithChanges(topExtrapolation: topExtrapolationFit, bottomExtrapolation: bottomExtrapolationFit);
                    // The setup is replaced by a clone, not edited in place: the extrapolation
                    // configuration keeps its other settings and swaps only the top and bottom
                    // fits, and the new setup is assigned back to the measurement.
                    adcpMeasurement.TransectSetup =setup.CloneWithChanges(extrapolationConfiguration:config);
                }
            }

            // The dialog closes after a valid apply, even when no measurement matched.
            Close();
        }

        #endregion
    }
}
