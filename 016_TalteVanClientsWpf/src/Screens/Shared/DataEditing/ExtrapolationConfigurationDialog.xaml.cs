/*
 * Edits an ExtrapolationConfiguration in a dialog, building an
 * ExtrapolationConfigurationScreenModel from it in the constructor. The OK handler only awaits the
 * base dialog's CloseAsync.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.DataEditing.Extrapolation;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data;

namespace TalteVan.Clients.Wpf.Screens.Shared.DataEditing
{
    public partial class ExtrapolationConfigurationDialog : SmartDialogWithModel<ExtrapolationConfigurationScreenModel>
    {
        public ExtrapolationConfigurationDialog(ExtrapolationConfiguration extrapolationConfiguration, bool showApplyToAll)
        {
            InitializeComponent();
            ViewModel = new ExtrapolationConfigurationScreenModel(extrapolationConfiguration);
            // ViewModel has to be assigned first, because the caller's choice to show or hide the
            // apply-to-all option is written onto that model's ApplyToAll.
            ViewModel.ApplyToAll.IsVisible = showApplyToAll;
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            // When the model rejects the values, the dialog stays open.
            await CloseAsync();
        }
    }
}
