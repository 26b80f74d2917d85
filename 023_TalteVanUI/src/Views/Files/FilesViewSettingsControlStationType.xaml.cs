using System.Windows;
using TalteVan.Framework.Data;

using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewSettingsControlStationType : WindowBase<FilesViewTabModel>
    {
        public FilesViewSettingsControlStationType()
        {
            InitializeComponent();
        }

        private void ButtonChangeStationApply_OnClick(object sender, RoutedEventArgs e)
        {
            // With nothing selected, Apply does nothing and the window stays open.
            if (Editor_StationTypeComboBox.SelectedIndex < 0) return;

            var selected = (StationType)Editor_StationTypeComboBox.SelectedItem;
            
            // Open-water and ice stations get back the original method from the raw data; every
            // other type is set to None.
            if(selected == StationType.OpenWater || selected == StationType.Ice)
            {
                ViewModel.CurrentPointData.VelocityMethod = ViewModel.CurrentPointRawData.VelocityMethod;
            }
            else
            {
                ViewModel.CurrentPointData.VelocityMethod = VelocityMethod.None;
            }

            ViewModel.CurrentPointData.StationType = (StationType)selected;

            ViewModel.CurrentPointData.StationHasChanged = true;
            Close();
        }

        private void ButtonChangeStationCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // The combo box shows the station type without writing it, so Cancel leaves the
            // station as it was.
            Close();
        }
    }
}
