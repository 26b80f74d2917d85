using System.Windows;
using TalteVan.Framework.Data;
using TalteVan.UI.Controls.SmartDialog;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Edits the station of the grid's selected row through the files view model's
    /// CurrentPointData (display units). The station type and velocity method windows change it
    /// too; Apply hands it to the model, which computes the file again.
    /// </summary>
    public partial class FilesViewTabEditStationDataControl : SmartDialogBase
    {
        public FilesViewTabEditStationDataControl()
        {
            InitializeComponent();
            Loaded += (sender, e) => ShowStationTypeAndVelocityMethod();
        }

        private FilesViewTabModel ViewModel
        {
            get { return DataContext as FilesViewTabModel; }
        }

        private void ShowStationTypeAndVelocityMethod()
        {
            if (ViewModel == null || ViewModel.CurrentPointData == null)
                return;
            StationTypeButton.Content = ViewModel.CurrentPointData.StationType.Translate();
            VelocityMethodButton.Content = ViewModel.CurrentPointData.VelocityMethod.Translate();
        }

        private void StationTypeButton_OnClick(object sender, RoutedEventArgs e)
        {
            new FilesViewSettingsControlStationType { ViewModel = ViewModel, Owner = Window.GetWindow(this) }.ShowDialog();
            ShowStationTypeAndVelocityMethod();
        }

        private void VelocityMethodButton_OnClick(object sender, RoutedEventArgs e)
        {
            new FilesViewSettingsControlVelocityMethod { ViewModel = ViewModel, Owner = Window.GetWindow(this) }.ShowDialog();
            ShowStationTypeAndVelocityMethod();
        }

        private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.CurrentPointData.StationHasChanged = true;
            ViewModel.ApplyCurrentPointData();
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
