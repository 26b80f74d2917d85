/*
 * Dialog that lets the user choose the top and bottom extrapolation methods and an exponent for a
 * stationary session, then applies them. Entering the exponent with Enter or double-clicking a
 * sensitivity row notifies the view model. Applying validates the exponent, builds one fit for the
 * top and one for the bottom, and passes both to the view model before closing.
 */
using TalteVan.AppLogic.Screens.Stationary.DataSession; 
using TalteVan.AppLogic.Screens.Stationary.DataSession.ExtrapMethod; 
using TalteVan.Clients.Wpf.Controls.SmartDialog; 
using TalteVan.Framework.Data; 
using TalteVan.Localization; 
using System.Threading.Tasks; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Input; 


namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.ExtrapMethod
{ 
    public partial class StationaryExtrapMethodDialog 
    : SmartDialogWithModel<StationaryExtrapMethodModel>
    { 
        public StationaryExtrapMethodDialog(StationaryDataSessionModel stationaryDataStationModel)
        { 
            InitializeComponent(); 
            // The view model is created from the session after InitializeComponent and becomes the
            // dialog's model.
            ViewModel = new StationaryExtrapMethodModel(stationaryDataStationModel); 
        } 
 
        private void Close(object sender, RoutedEventArgs e)
        { 
            base.Close(); 
        } 
 
        private void OnExponentTextBoxKeyDown(object sender, KeyEventArgs e)
        { 
            // Only the Enter key reports an exponent change; other keys are left to the text box.
            if (e.Key != Key.Return) 
                return; 
 
            ViewModel.ExponentValueChanged(); 
        } 
 
        private void OnExtrapMeanVelocitySensitivityMouseDoubleClick(object sender, MouseButtonEventArgs e)
        { 
            var dataGrid = sender as DataGrid; 
            // Passes the selected row index, or null if the sender is not a DataGrid.
            ViewModel.ExtrapMeanVelocitySensitivityChanged(dataGrid?.SelectedIndex); 
        } 
 
        private async void ApplyToSelected(object sender, RoutedEventArgs e)
        { 
            await Apply(); 
        } 
 

        /// <summary>
        /// On a failed exponent validation, shows an error and returns with the dialog still open,
        /// so nothing is applied.
        /// </summary>
        private async Task Apply()
        { 
            // Validating Exponent 
            var exponentValidationResult = ViewModel.Exponent.Validate(); 
            if (!exponentValidationResult.IsSuccessful) 
            { 
                await WpfUtilities.ShowErrorMessageBox(this, Lang.Common_ValidationError_InvalidValue + ": " + Lang.ExtrapMethod_Exponent); 
                return; 
            } 
 
            // Uses the value from the validation just run, not the raw text.
            var exponent = ViewModel.Exponent.LastValidation.Value; 
 
            var selectedTopExtrapMethodTypeValue = ViewModel.TopExtrapolationMethodType.SelectedNativeValue; 
            // The top fit always uses the full profile.
            ProfilePart topProfilePart = new ProfilePart(ProfilePartType.Full, 0.2, 1); 
            ExtrapolationFit topFit = new ExtrapolationFit(selectedTopExtrapMethodTypeValue, topProfilePart, exponent); 
 
            var selectedBottomExtrapMethodTypeValue = ViewModel.BottomExtrapolationMethodType.SelectedNativeValue; 
            // The no-slip fit uses the bottom fraction of the profile; any other method the full profile.
            ProfilePart bottomProfilePart = new ProfilePart(selectedBottomExtrapMethodTypeValue == ExtrapolationMethod.NoSlip ? ProfilePartType.Fraction : ProfilePartType.Full, 0.2, 1); 
            ExtrapolationFit bottomFit = new ExtrapolationFit(selectedBottomExtrapMethodTypeValue, bottomProfilePart, exponent); 
 
            // The station is updated before the dialog closes.
            ViewModel.UpdateStationBasedOnModifiedExtrapolation(topFit, bottomFit); 
            base.Close(); 
        } 
    } 
}
