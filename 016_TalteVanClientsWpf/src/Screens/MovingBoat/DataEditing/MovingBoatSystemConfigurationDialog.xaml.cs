/*
 * Code-behind for the moving-boat system configuration dialog. It wraps the given configuration in
 * a screen model and closes on Ok, and the caller reads the result from the model.
 */
using System.Windows;

using TalteVan.AppLogic.Screens.MovingBoat.DataEditing;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data.MovingBoat;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing
{
    /// <summary>
    /// Interaction logic for MovingBoatSystemConfigurationDialog.xaml
    /// </summary>
    public partial class MovingBoatSystemConfigurationDialog : SmartDialogWithModel<SystemConfigurationScreenModel>
    {
        public MovingBoatSystemConfigurationDialog(SystemConfiguration systemConfiguration, bool showApplyToAll)
        {
            InitializeComponent();
            ViewModel = new SystemConfigurationScreenModel(systemConfiguration);
            // The flag is set after the model is created because it lives on the model's
            // ApplyToAll field.
            ViewModel.ApplyToAll.IsVisible = showApplyToAll;
        }

        #region Event Handlers
        private async void Ok(object sender, RoutedEventArgs e)
        {
            await CloseAsync();
        }
        #endregion
    }
}
