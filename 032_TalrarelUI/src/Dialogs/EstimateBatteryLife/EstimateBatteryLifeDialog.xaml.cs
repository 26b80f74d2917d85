#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Globals.Localization;
using Talrarel.UI.Views.SystemConfiguration;

#endregion

namespace Talrarel.UI.Dialogs.EstimateBatteryLife
{
    /// <summary>
    /// Interaction logic for EstimateBatteryLifeDialog.xaml
    /// </summary>
    public sealed partial class EstimateBatteryLifeDialog 
    {
        #region Constructor

        /// <summary>
        /// The estimate battery life dialog is used to re-calculate
        /// battery life based on user input values.
        /// </summary>
        public EstimateBatteryLifeDialog(SystemConfigurationViewModel systemConfigurationViewModel)
        {
            InitializeComponent();

            // Create the ViewModel
            ViewModel = new EstimateBatteryLifeDialogModel(systemConfigurationViewModel);
        }

        #endregion

        #region Event Handling Methods

        /// <summary>
        /// Calculate the estimated battery life based on user input values
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event arguments</param>
        private void CalculateButtonClick(object sender, RoutedEventArgs e)
        {
            // The calculation only runs once both inputs pass validation. Otherwise the user is
            // asked to fix the errors and nothing is recalculated.
            if (!ViewModel.CheckIsValid())
            {
                MessageBox.Show(this,
                                Lang.Common_FixValidationErrors,
                                "TalteVan IQ: Intelligent Flow",
                                MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                return;
            }

            // The result is written to the view model's EstimateBatteryLife value rather than
            // returned, so bindings show it.
            ViewModel.CalculateEstimatedBatteryLifeInDays();
        }

        #endregion
    }
}
