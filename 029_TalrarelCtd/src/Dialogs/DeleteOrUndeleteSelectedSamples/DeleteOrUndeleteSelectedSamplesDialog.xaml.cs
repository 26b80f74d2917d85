/*
 * Modal WPF prompt for selected samples: a caller checks DialogResult for true, then reads
 * IsDelete to choose deleting or undeleting.
 */
using System.Windows;

namespace Talrarel.Ctd.Dialogs.DeleteOrUndeleteSelectedSamples
{
    public sealed partial class DeleteOrUndeleteSelectedSamplesDialog : Window
    {
        public DeleteOrUndeleteSelectedSamplesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only meaningful when DialogResult is true; cancelling leaves it false.
        /// </summary>
        public bool IsDelete { get; private set; }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set, so ShowDialog returns false.
            Close();
        }

        private void UndeleteButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been shown with ShowDialog.
            DialogResult = true;
            IsDelete = false;
            Close();
        }

        private void DeleteButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            IsDelete = true;
            Close();
        }
    }
}
