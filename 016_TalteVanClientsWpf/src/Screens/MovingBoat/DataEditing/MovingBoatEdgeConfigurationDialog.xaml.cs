/*
 * Code-behind for the moving-boat edge configuration dialog. It builds the edge screen model from
 * the configuration, mode, UTC offset and real-time flag, and sets whether apply-to-all is shown.
 * It then focuses the first visible bank text box.
 */
using System;
using System.Windows;

using TalteVan.AppLogic.Screens.MovingBoat.DataEditing;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data.MovingBoat;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing
{
    /// <summary>
    /// Interaction logic for MovingBoatEdgeConfigurationDialog.xaml
    /// </summary>
    public partial class MovingBoatEdgeConfigurationDialog : SmartDialogWithModel<EdgeConfigurationScreenModel>
    {
        public MovingBoatEdgeConfigurationDialog(EdgeConfiguration edgeConfiguration, EdgeConfigurationMode mode, TimeSpan dataCollectionLocalTimeUtcOffset,
                                                 bool showApplyToAll, bool isRealTime)
        {
            InitializeComponent();
            ViewModel = new EdgeConfigurationScreenModel(edgeConfiguration, mode, dataCollectionLocalTimeUtcOffset, isRealTime);
            ViewModel.ApplyToAll.IsVisible = showApplyToAll;
            // The left bank wins when both banks are visible. If neither is visible, no box gets
            // focus.
            if (ViewModel.LeftBank.IsVisible)
            {
                _validatedTextBoxLeftBank.TextBox.Focus();
            }
            else if (ViewModel.RightBank.IsVisible)
            {
                _validatedTextBoxRightBank.TextBox.Focus();
            }
        }

        #region Event Handlers
        /// <summary>
        /// Ok only closes; the caller reads the model's result afterwards.
        /// </summary>
        private async void Ok(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }
        #endregion
    }
}
