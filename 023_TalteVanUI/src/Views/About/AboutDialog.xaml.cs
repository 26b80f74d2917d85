using System.Diagnostics;
using System.Windows;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.Globals;

namespace TalteVan.UI.Views.About
{
    public class AboutDialogModel : ModelBase
    {
        public AboutDialogModel()
        {
            // The version text is read once when the model is created and is not refreshed while
            // the dialog stays open.
            VersionText = GlobalUtilities.GetBuildVersionAndDateString();
        }

        public string VersionText { get; private set; }
    }
    
    /// <summary>
    /// This dialog displays information about the software 
    /// </summary>
    public partial class AboutDialog : SmartDialogWithModelBase<AboutDialogModel>
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public AboutDialog()
        {
            InitializeComponent();

            // The view model is assigned after InitializeComponent, so bindings built from the
            // XAML then pick up VersionText.
            ViewModel = new AboutDialogModel();
        }

        #region Event Handlers

        /// <summary>
        /// Handles a click on the web site link
        /// </summary>
        /// <param name="sender">who called the method</param>
        /// <param name="e"></param>
        private void LinkClicked(object sender, RoutedEventArgs e)
        {
            // Opens the site with the system's default handler for http links instead of inside
            // the application.
            Process.Start("http://www.vendor.example");
        }

        /// <summary>
        /// Handles a click on the cancel button
        /// </summary>
        /// <param name="sender">who called the method</param>
        /// <param name="e"></param>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
