using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.UI;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.Framework.UI.InputFields;
using TalteVan.UI.Views.LabAdv;
using TalteVan.UI.Views.LabAdv.BeamCheck;
using TalteVan.UI.Views.LabAdv.Data;
using TalteVan.UI.Views.LabAdv.DocumentView;
using TalteVan.UI.Views.LabAdv.ForceFirmwareUpgrade;
using TalteVan.UI.Views.LabAdv.ProbeInfo;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace TalteVan.UI.Views.LabAdv.ConfigurationDialog
{
    public partial class LabAdvConfigurationDialog : SmartDialogWithModelBase<LabAdvConfigurationDialogModel>
    {
        public LabAdvConfigurationDialog()
        {
            InitializeComponent();
            ViewModel = new LabAdvConfigurationDialogModel();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Validates the configuration and saves it to the file. Displays an error message if needed.
        /// </summary>
        /// <returns>Returns true if successful.</returns>
        private async Task<bool> ValidateAndSave()
        {
            // Validation and saving happen together in the view model, so a true result also means
            // the configuration file on disk matches the fields.
            var validationResult = ViewModel.ValidateAndSave();

            // If validation failed
            if (!validationResult.IsSuccessful)
            {
                // The error box is awaited so the caller only returns false after the user has
                // dismissed it.
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.SS_Common_PleaseFixAllErrors, Lang.SS_Common_Error, null, null, 0, MessageBoxIcon.CustomOrNone, null);
                return false;
            }

            return true;
        }

        #region Main button bar

        /// <summary>
        /// Handles the the start button click.  This will save the files to the disk upon valid input fields,
        /// close this dialog, and start the document view.
        /// </summary>
        private async void StartButtonClick(object sender, RoutedEventArgs e)
        {
            if (await ValidateAndSave())
            {
                // Only the configuration captured by the last successful validation is used, so
                // later edits to the fields cannot leak into the run.
                var configuration = ViewModel.GetLastValidatedConfiguration();

                // Handle a potential auto beam check
                if (configuration.RunAutomatedBeamCheckOnStart)
                {
                    // The beam check dialog is told to start logging when done, so this dialog
                    // stays open here and the document view is not opened from this branch.
                    await BeamCheckInternal(true, true);
                }
                else
                {
                    // Close runs before the content view opens; any error is then shown against
                    // the owner of this window rather than against the closed dialog itself.
                    Close();
                    try
                    {
                        AppContext.MainWindow.ViewModel.OpenContentView(new LabAdvViewModel(ViewModel.GetLastValidatedConfiguration()));
                    }
                    catch (Exception ex)
                    {
                        MessageBoxEx.Show(Window.GetWindow(this).Owner, ex.Message, Lang.SS_Common_Error, MessageBoxIcon.Error, null);
                    }
                }
            }
        }

        private void SelectFileLoggingLocation(object sender, RoutedEventArgs e)
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                ShowNewFolderButton = true,
                Description = Lang.PC_LabAdv_Configuration_FileLoggingLocation,
                SelectedPath = ViewModel.FileLoggingLocation.Text
            };
            // The folder dialog is a Windows Forms dialog, so the WPF window handle is wrapped in
            // a NativeWindow to make this dialog its owner and keep it modal over it.
            System.Windows.Forms.NativeWindow win32Window = new System.Windows.Forms.NativeWindow();
            win32Window.AssignHandle(new WindowInteropHelper(Window.GetWindow(this)).Handle);
            if (System.Windows.Forms.DialogResult.OK != folderBrowserDialog.ShowDialog(win32Window))
            {
                return;
            }

            // Cancelling leaves the logging location unchanged; only a confirmed folder is written
            // into the field.
            ViewModel.FileLoggingLocation.SetNativeValue(folderBrowserDialog.SelectedPath);
        }

        /// <summary>
        /// Handles the save button click.  This will save the data to the disk if input fields are valid.
        /// </summary>
        private async void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            if (!await ValidateAndSave())
            {
                return;
            }

            try
            {
                // Save the config to a visible location
                var saveFileDialog = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = Lang.PC_LabAdv_Configuration_Title + "|*.labadv_config",
                    CheckPathExists = true,
                    AddExtension = true
                };
                System.Windows.Forms.NativeWindow win32Window = new System.Windows.Forms.NativeWindow();
                win32Window.AssignHandle(new WindowInteropHelper(Window.GetWindow(this)).Handle);
                if (saveFileDialog.ShowDialog(win32Window) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // The save dialog only copies the file that ValidateAndSave just wrote to the
                // last-configuration path, so validation must succeed first or a stale file would
                // be exported.
                System.IO.File.Copy(LabAdvUtilities.LastConfigurationPath, saveFileDialog.FileName, true);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(Window.GetWindow(this), ex.Message, Lang.SS_Common_Error, MessageBoxIcon.Error, null);
            }
        }

        /// <summary>
        /// Handles the load button click
        /// </summary>
        private void LoadButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Get the configuration file name
                var openFileDialog = new System.Windows.Forms.OpenFileDialog()
                {
                    Filter = Lang.PC_LabAdv_Configuration_Title + "|*.labadv_config",
                    CheckPathExists = true,
                    AddExtension = true
                };
                System.Windows.Forms.NativeWindow win32Window = new System.Windows.Forms.NativeWindow();
                win32Window.AssignHandle(new WindowInteropHelper(Window.GetWindow(this)).Handle);
                if (openFileDialog.ShowDialog(win32Window) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // Settings are read from the chosen file through a PropertyBag; a missing or
                // malformed file surfaces as an exception shown below.
                var configurationFromFile = new LabAdvConfiguration(new PropertyBag(openFileDialog.FileName));

                // Store the contents in the AppData folder
                var json = configurationFromFile.Serialize();
                json.Save(LabAdvUtilities.LastConfigurationPath);
                // A new view model is built so the dialog re-reads the configuration just written
                // to the last-configuration path; the loaded file is never bound directly.
                ViewModel = new LabAdvConfigurationDialogModel();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(Window.GetWindow(this), ex.Message, Lang.SS_Common_Error, MessageBoxIcon.Error, null);
            }
        }

        /// <summary>
        /// Handles the manual beam check button click.  Saves the user input fields then shows the
        /// dialog once validation is valid.  Displays messages on validation or exception errors.
        /// </summary>
        private async void ManualBeamCheckButtonClick(object sender, RoutedEventArgs e)
        {
            await BeamCheckInternal(false, false);
        }

        /// <summary>
        /// Handles the automated beam check button click.  Saves the user input fields then shows the
        /// dialog once validation is valid.  Displays messages on validation or exception errors.
        /// </summary>
        private async void AutomatedBeamCheckButtonClick(object sender, RoutedEventArgs e)
        {
            await BeamCheckInternal(true, false);
        }

        /// <summary>
        /// Launches the Beam Check dialog when validation succeeds. Otherwise it shows an error message box.
        /// </summary>
        /// <param name="isAutomatedBeamCheck">Whether or not this is from the Automated (probe internal 400 Hz) button press</param>
        /// <param name="automatedBeamCheckStartLoggingWhenDone">If an automated beam check occurs, should logging occur when it is finished?</param>
        private async Task BeamCheckInternal(bool isAutomatedBeamCheck, bool automatedBeamCheckStartLoggingWhenDone)
        {
            if (!await ValidateAndSave())
            {
                return;
            }
            try
            {
                // Validation has already passed above; this second call re-saves and guards the
                // same rule, reporting a failure through the shared catch as a nonfatal error.
                var validationResult = ViewModel.ValidateAndSave();

                // If any fields failed to validate, return
                if (!validationResult.IsSuccessful)
                {
                    throw new NonfatalApplicationException(Lang.SS_Common_PleaseFixAllErrors);
                }

                // Manual checks pass false for both flags; only the Start path asks for logging to
                // begin after an automated check.
                var beamCheck = new LabAdvBeamCheckDialog(ViewModel.GetLastValidatedConfiguration(), isAutomatedBeamCheck, automatedBeamCheckStartLoggingWhenDone);
                // Show is modeless, so this dialog stays usable while the beam check window is
                // open.
                beamCheck.Show(Window.GetWindow(this));
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(Window.GetWindow(this), ex.Message, Lang.SS_Common_Error, MessageBoxIcon.CustomOrNone, null);
            }
        }

        /// <summary>
        /// Launches the Probe Info dialog when validation succeeds. Otherwise it shows an error message box.
        /// </summary>
        private async void ProbeInfoButtonClick(object sender, RoutedEventArgs e)
        {
            if (!await ValidateAndSave())
            {
                return;
            }
            try
            {
                var validationResult = ViewModel.ValidateAndSave();

                // If any fields failed to validate, return
                if (!validationResult.IsSuccessful)
                {
                    throw new NonfatalApplicationException(Lang.SS_Common_PleaseFixAllErrors);
                }

                var beamCheck = new LabAdvProbeInfoDialog(ViewModel.GetLastValidatedConfiguration());
                // Like the beam check, the probe info window is modeless and owned by this window.
                beamCheck.Show(Window.GetWindow(this));
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(Window.GetWindow(this), ex.Message, Lang.SS_Common_Error, MessageBoxIcon.CustomOrNone, null);
            }
        }

        /// <summary>
        /// Launches the force firmware upgrade dialog.  Asks user if they are sure about this.
        /// </summary>
        private async void ForceFirmwareUpgradeClick(object sender, RoutedEventArgs e)
        {
            if (!await ValidateAndSave())
            {
                return;
            }

            try
            {
                var validationResult = ViewModel.ValidateAndSave();

                // If any fields failed to validate, return
                if (!validationResult.IsSuccessful)
                {
                    throw new NonfatalApplicationException(Lang.SS_Common_PleaseFixAllErrors);
                }

                var messageBoxResult = await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this), Lang.HH_Utilities_SystemMaintenance_ForceProbeUpgrade_ConfirmationWarning,
                    Lang.SS_Common_Warning, null, new string[] { Lang.SS_Common_Continue, Lang.SS_Common_Cancel }, 0, MessageBoxIcon.CustomOrNone, null);
                // A null result means the box closed without a button, which is treated the same
                // as Cancel; only the Continue button proceeds.
                if (messageBoxResult == null || messageBoxResult.ButtonText != Lang.SS_Common_Continue)
                {
                    return;
                }

                // Unlike the beam check and probe info windows, the firmware upgrade is shown
                // modally with this window as owner, so the dialog is blocked until it ends.
                var window = new LabAdvForceFirmwareUpgradeDialog(ViewModel.GetLastValidatedConfiguration());
                window.Owner = Window.GetWindow(this);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(Window.GetWindow(this), ex.Message, Lang.SS_Common_Error, MessageBoxIcon.CustomOrNone, null);
            }
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_LabAdv_Help, Lang.SS_Common_Information, MessageBoxIcon.CustomOrNone, null);
        }

        #endregion // Main button bar
    }
}
