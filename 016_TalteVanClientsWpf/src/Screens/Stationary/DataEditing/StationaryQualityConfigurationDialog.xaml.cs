/*
 * A dialog that edits a QualityConfiguration through its screen model; OK closes it only when the
 * fields validate and the rated discharge is above zero.
 */
using System;
using System.Windows;
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data.Stationary;

namespace TalteVan.Clients.Wpf.Screens.Stationary.DataEditing
{
    public partial class StationaryQualityConfigurationDialog : SmartDialogWithModel<QualityConfigurationScreenModel>
    {
        public StationaryQualityConfigurationDialog(QualityConfiguration qualityConfiguration)
        {
            InitializeComponent();

            ViewModel = new QualityConfigurationScreenModel(qualityConfiguration);
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            try
            {
                // The || short-circuits, so the rated discharge is only read after a successful
                // Validate. A failed validation and a rated discharge of 0 or below both show the
                // same message, and the dialog stays open.
                if (!ViewModel.Validate() || ViewModel.RatedDischarge.LastValidation.Value <= 0)
                {
                    await WpfUtilities.ShowErrorMessageBox(this, Localization.Lang.Stationary_RatedDischargeMustBeGreaterThanZero);
                    return;
                }

                Close();
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ex);
            }
        }
    }
}
