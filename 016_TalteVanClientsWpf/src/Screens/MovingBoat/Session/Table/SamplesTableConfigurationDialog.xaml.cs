/*
 * Dialog for choosing samples-table columns: its model is built from the given display data, OK
 * writes the selection back through SaveConfiguration and closes, and the other button closes
 * without saving.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.Clients.Wpf.Controls.SmartDialog;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Table
{
    public partial class SamplesTableConfigurationDialog : SmartDialogWithModel<SamplesTableConfigurationDialogModel>
    {

        public SamplesTableConfigurationDialog(MovingBoatDisplayDataModel displayData)
        {
            InitializeComponent();

            ViewModel = new SamplesTableConfigurationDialogModel(displayData);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveConfiguration();

            Close();
        }
    }
}
