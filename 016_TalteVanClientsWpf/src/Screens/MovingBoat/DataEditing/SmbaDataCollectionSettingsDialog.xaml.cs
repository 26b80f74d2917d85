/*
 * Code-behind for the SMBA data collection settings dialog. It takes no arguments and builds a new
 * screen model each time it is opened.
 */
using System.Windows;

using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaDataCollection;
using TalteVan.Clients.Wpf.Controls.SmartDialog;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing
{
    /// <summary>
    /// Interaction logic for SmbaDataCollectionSettingsDialog.xaml
    /// </summary>
    public partial class SmbaDataCollectionSettingsDialog : SmartDialogWithModel<SmbaDataCollectionSettingsScreenModel>
    {
        public SmbaDataCollectionSettingsDialog()
        {
            InitializeComponent();

            // When the current session is a moving-boat session, its active SMBA settings are set
            // to null before the model is built. Other session types are left unchanged.
            if (WpfContext.MainWindow.ViewModel.DataSession is MovingBoatDataSessionModel viewModel)
            {
                viewModel.ActiveSmbaDataCollectionSettings = null;
            }
            
            ViewModel = new SmbaDataCollectionSettingsScreenModel();
        }

        #region Event Handlers
        /// <summary>
        /// Ok only closes the dialog.
        /// </summary>
        private async void Ok(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }
        #endregion
    }
}
