/*
 * Code-behind for the dialog that edits the advanced data collection settings of a moving-boat
 * transect setup. It builds its screen model from the given settings, and Ok only closes the
 * dialog.
 */
using System.Windows;

using TalteVan.AppLogic.Screens.MovingBoat.DataEditing;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.Shared.DataEditing;
using TalteVan.Framework.Data;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing
{
    /// <summary>
    /// Interaction logic for AdvancedDataCollectionSettingsDialog.xaml
    /// </summary>
    public partial class AdvancedDataCollectionSettingsDialog : SmartDialogWithModel<AdvancedDataCollectionSettingsScreenModel>
    {
        public AdvancedDataCollectionSettingsDialog(AdvancedDataCollectionSettings advancedDataCollectionSettings)
        {
            InitializeComponent();
            // EditTransectSetupSection reads the edit from this model's GetResult() once the
            // dialog has closed.
            ViewModel = new AdvancedDataCollectionSettingsScreenModel(advancedDataCollectionSettings);
        }

        #region Event Handlers
        /// <summary>
        /// Closing is the only action here; the result stays on the model, not in this handler.
        /// </summary>
        private async void Ok(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }
        #endregion
    }
}
