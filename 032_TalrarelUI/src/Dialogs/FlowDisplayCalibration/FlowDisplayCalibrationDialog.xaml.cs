#region Usings

using System;
using System.Windows;
using System.Windows.Input;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.UI.Dialogs.FlowDisplayCalibration
{
    /// <summary>
    /// Interaction logic for FlowDisplayCalibrationDialog.xaml
    /// </summary>
    public partial class FlowDisplayCalibrationDialog 
    {
        public AppContextModel AppContext;

        #region Constructor

        /// <summary>
        /// The dialog is to calibrate the flow display
        /// </summary>
        /// <param name="appContext">App context for application</param>
        public FlowDisplayCalibrationDialog(AppContextModel appContext)
        {
            InitializeComponent();

            // Set references
            AppContext = appContext;
        }

        #endregion

        #region Event handling
        /// <summary>
        /// Close the dialog
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event data</param>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // And close the dialog
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// close the dialog
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event data</param>
        private void WindowClosed(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
        
        /// <summary>
        /// Set the flow display to 4mA
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event data</param>
        private void Output4mAButtonClick(object sender, RoutedEventArgs e)
        {
            // Nothing is sent to the device unless the user answers OK. Cancel or closing the
            // message box leaves the output unchanged.
            if (MessageBoxResult.OK != MessageBox.Show(this, Lang.FlowDisplayCalibration_Output4mAButton, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Information))
            {
                return;
            }

            // Range index 0 selects 4 mA.
            SetAoValues(0);
        }

        /// <summary>
        /// Set the flow display to 20mA
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event data</param>
        private void Output20mAButtonClick(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK != MessageBox.Show(this, Lang.FlowDisplayCalibration_Output20mAButton, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Information))
            {
                return;
            }

            // Range index 1 selects 20 mA and 2 selects 12 mA, so the indexes do not follow
            // ascending current. Keep each button paired with its index.
            SetAoValues(1);
        }

        /// <summary>
        /// Set the flow display to 12mA
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event data</param>
        private void Output12mAButtonClick(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.OK != MessageBox.Show(this, Lang.FlowDisplayCalibration_Output12mAButton, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Information))
            {
                return;
            }

            SetAoValues(2);
        }

        /// <summary>
        /// Marks the application busy and shows a wait cursor while the device call runs. The call
        /// is synchronous, so the dialog does not respond until it returns.
        /// </summary>
        private void SetAoValues(int nRange)
        {
            AppContext.SetBusy("");
            Mouse.OverrideCursor = Cursors.Wait;
            AppContext.Connection.SetAoValues(nRange);
            Mouse.OverrideCursor = Cursors.Arrow;
            AppContext.ClearBusy();
        }
    }
}
