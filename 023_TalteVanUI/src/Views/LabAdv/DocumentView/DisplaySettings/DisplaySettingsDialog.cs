/*
 * Dialog showing display settings over the shared LabAdvViewModel; Cancel only closes it and does
 * not restore anything.
 */
using System.Windows;
using System.Windows.Controls;
using TalteVan.UI.Controls.SmartDialog;

namespace TalteVan.UI.Views.LabAdv.DocumentView.DisplaySettings
{
    public partial class DisplaySettingsDialog : SmartDialogWithModelBase<DisplaySettingsDialogModel>
    {
        public DisplaySettingsDialog(LabAdvViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = new DisplaySettingsDialogModel(viewModel);
        }
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
