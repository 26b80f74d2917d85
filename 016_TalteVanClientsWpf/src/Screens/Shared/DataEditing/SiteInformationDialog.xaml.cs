/*
 * Edits SiteInformation in a dialog, building a SiteInformationScreenModel from it in the
 * constructor. The OK handler only awaits the base dialog's CloseAsync.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.DataEditing.SiteInformation;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data;

namespace TalteVan.Clients.Wpf.Screens.Shared.DataEditing
{
    public partial class SiteInformationDialog : SmartDialogWithModel<SiteInformationScreenModel>
    {
        public SiteInformationDialog(SiteInformation siteInformation, bool showApplyToAll, bool showGaugeHeightInfo)
        {
            InitializeComponent();
            ViewModel = new SiteInformationScreenModel(siteInformation);
            // Both visibility flags come from the caller and are set on the model created just
            // above. They control whether the apply-to-all option and the gauge height section are
            // shown.
            ViewModel.ApplyToAll.IsVisible = showApplyToAll;
            ViewModel.GaugeHeightInformation.IsVisible = showGaugeHeightInfo;
        }

        private async void Ok(object sender, RoutedEventArgs e)
        {
            // When the model rejects the values, the dialog stays open.
            await CloseAsync();
        }
    }
}
