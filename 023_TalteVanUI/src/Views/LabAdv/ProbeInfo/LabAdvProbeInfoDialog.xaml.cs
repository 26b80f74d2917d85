using System.Windows;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.UI.Views.LabAdv.Data;

namespace TalteVan.UI.Views.LabAdv.ProbeInfo
{
    /// <summary>
    /// Shows the connected probe's information and whether it holds a lab licence.
    /// </summary>
    public partial class LabAdvProbeInfoDialog : SmartDialogWithModelBase<LabAdvProbeInfoDialogModel>
    {
        public LabAdvProbeInfoDialog(LabAdvConfiguration configuration)
        {
            InitializeComponent();
            ViewModel = new LabAdvProbeInfoDialogModel(configuration);
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
