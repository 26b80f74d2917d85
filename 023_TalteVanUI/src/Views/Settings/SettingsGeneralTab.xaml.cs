/*
 * Runs LabAdv license loading from the general settings tab: a confirmation box leads to a file
 * picker, the chosen file goes to LabAdvLicenseManager.AddLicense, and on success the main window
 * model's IsLabAdvLogicEnabled flag is set and the returned name is reported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.Tools;

namespace TalteVan.UI.Views.Settings
{
    /// <summary>
    /// UserControl for settings' general tab.
    /// </summary>
    public partial class SettingsGeneralTab : UserControlBase<SettingsGeneralTabModel>
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsGeneralTab()
        {
            InitializeComponent();
        }

        #endregion


        #region Event Handlers

        private async void EnableLabAdvFunctionality(object sender, RoutedEventArgs e)
        {
            // Only an Ok answer continues; a null result is treated like Cancel.
            if ((await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.PC_LabAdv_EnableMessage, Lang.SS_Common_Information, null, new[] { Lang.SS_Common_Ok, Lang.SS_Common_Cancel }, 0, MessageBoxIcon.CustomOrNone))?.ButtonText == Lang.SS_Common_Ok)
                AddLabAdvLicense(sender, e);
        }

        private void AddLabAdvLicense(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog { Filter = $"{Lang.PC_LabAdv_Configuration_Title}|*.labadv_license" };
            // Both a cancelled dialog (false) and no result (null) end here without loading
            // anything.
            if (openDialog.ShowDialog(Window.GetWindow(this)) is false or null)
                return;
            string fileName;
            try
            {
                fileName = LabAdvLicenseManager.AddLicense(openDialog.FileName);
                // This line is reached only when AddLicense returns without throwing, so a failed
                // load leaves the flag as it was.
                ViewModel.MainWindowModel.IsLabAdvLogicEnabled = true;
                MessageBoxEx.Show(Window.GetWindow(this), $"{Lang.PC_LabAdv_LicenseSuccessfullyLoaded} {fileName}",
                    Lang.SS_Common_Information, MessageBoxIcon.Information);
            }
            catch (Exception exception)
            {
                // Any exception from loading or from setting the flag is shown as an error box
                // instead of propagating.
                MessageBoxEx.Show(Window.GetWindow(this), exception.Message, Lang.SS_Common_Error, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
