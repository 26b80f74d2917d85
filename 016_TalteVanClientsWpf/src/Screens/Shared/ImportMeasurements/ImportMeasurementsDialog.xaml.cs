/*
 * Lets the user pick measurements of a session from a list, and returns the whole view model as
 * the dialog result on Ok, or null on close.
 */
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data.SessionStorage;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Screens.Shared.ImportMeasurements
{
    public partial class ImportMeasurementsDialog : SmartDialogWithModelAndResult<ImportMeasurementsDialogModel>
    {
        public ImportMeasurementsDialog(DataSession dataSession)
        {
            InitializeComponent();

            ViewModel = new ImportMeasurementsDialogModel(dataSession);
        }
        private void Ok(object sender, RoutedEventArgs e)
        {
            Close(ViewModel);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Close(null);
        }

        private void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change replaces the selection with a fresh read-only array of the list's
            // selected items; every item must be a string or the cast throws.
            ViewModel.SelectedMeasurements = new ReadOnlyCollection<string>(((ListBox)sender).SelectedItems.Cast<string>().ToArray());
        }
    }
}
