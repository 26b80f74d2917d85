using System.Windows;
using Microsoft.Win32;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.PlanDeploymentFileSelection
{
    /// <summary>
    /// Interaction logic for PlanDeploymentFileSelectionDialog.xaml: picks the system
    /// configuration file a deployment is planned in, an existing one or a new one.
    /// </summary>
    public sealed partial class PlanDeploymentFileSelectionDialog : Window
    {
        private const string FileFilterExtension = "*.taltevan_system_config";

        public PlanDeploymentFileSelectionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The configuration file to open, set when the dialog closes with OK.
        /// </summary>
        public string FileName { get; private set; }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            string filter = Lang.Common_SystemConfigurationFile + " (" + FileFilterExtension + ")|" + FileFilterExtension;
            if (_openExistingRadioButton.IsChecked == true)
            {
                var openFileDialog = new OpenFileDialog { Filter = filter, CheckFileExists = true, CheckPathExists = true };
                if (openFileDialog.ShowDialog(this) != true)
                {
                    return;
                }
                FileName = openFileDialog.FileName;
            }
            else
            {
                var saveFileDialog = new SaveFileDialog { Filter = filter, InitialDirectory = AppSettings.DownloadedFilesFolder };
                if (saveFileDialog.ShowDialog(this) != true)
                {
                    return;
                }
                bool isPipe = _newPipeRadioButton.IsChecked == true;
                bool isPlus = isPipe || _newPlusRadioButton.IsChecked == true;
                PlanDeploymentTemplate.CreatePlan(isPlus, isPipe).SaveToFile(saveFileDialog.FileName);
                FileName = saveFileDialog.FileName;
            }

            DialogResult = true;
        }
    }
}
