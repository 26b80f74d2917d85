/*
 * Code-behind for the main window's toolbar: each click handler opens a dialog or launches an
 * external process or URL, or guards a view switch. The main window view model's current
 * ContentViewModel acts as shared state and decides which actions are allowed. A device or LabAdv
 * view blocks others, and a files view with open files blocks connecting. Language import parses
 * the chosen file, stores it as the active custom language and can restart the app.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Views.About;
using TalteVan.UI.Views.Device;
using TalteVan.UI.Views.Device.Connect;
using TalteVan.UI.Views.Export.Options;
using TalteVan.UI.Views.Files;
using TalteVan.UI.Views.FlowTracker1Import;
using TalteVan.UI.Views.LabAdv.ConfigurationDialog;
using TalteVan.UI.Views.LabAdv.DocumentView;
using TalteVan.UI.Views.Settings;
using TalteVan.UI.Views.TemplateFileMaker;

namespace TalteVan.UI.Views.Main
{
    public partial class MainToolBar
    {
        public MainToolBar()
        {
            InitializeComponent();
            
            // The compensation applies to the left, top and right edges only; the bottom margin
            // stays 0.
            double compensation = UIUtilities.GetWindowFrameCompensationMargin();
            _windowFrameCompensationGrid.Margin = new Thickness(compensation, compensation, compensation, 0);
        }
        
        private void Close(object sender, RoutedEventArgs e)
        {
            AppContext.MainWindow.Close();
        }
        
        private void Minimize(object sender, RoutedEventArgs e)
        {
            AppContext.MainWindow.WindowState = WindowState.Minimized;
        }
        
        private void Settings(object sender, RoutedEventArgs e)
        {
            new SettingsDialog().Show(Window.GetWindow(this));
        }

        /// <summary>
        /// Turns the whole container of main controls on or off at once rather than one button at a
        /// time.
        /// </summary>
        public void SetMainControlsEnabled(bool enabled)
        {
            _mainControls.IsEnabled = enabled;
        }

        private void About(object sender, RoutedEventArgs e)
        {
            new AboutDialog().Show(Window.GetWindow(this));
        }

        private void Translator(object sender, RoutedEventArgs e)
        {
            Process.Start(GlobalConstants.TranslatorApplicationPath);
        }

        /// <summary>
        /// The checks run in order: a device view or LabAdv view refuses with an error. An existing
        /// files view is asked to open another file, and no content view opens a new files view.
        /// Any other non-null content type makes the click do nothing.
        /// </summary>
        private void Files(object sender, RoutedEventArgs e)
        {
            if (AppContext.MainWindow.ViewModel.ContentViewModel is DeviceViewModel)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_DisconnectBeforeOpeningFiles, Lang.SS_Common_Error, MessageBoxIcon.Error);
                return;
            }

            if (AppContext.MainWindow.ViewModel.ContentViewModel is LabAdvViewModel)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_CloseFilesAndDisconnectDevicesFirst, Lang.SS_Common_Error, MessageBoxIcon.Error);
                return;
            }
            
            if (AppContext.MainWindow.ViewModel.ContentViewModel != null)
            {
                if (AppContext.MainWindow.ViewModel.ContentViewModel is FilesViewTabModel)
                {
                    FilesViewTabModel filesViewModel = AppContext.MainWindow.ViewModel.ContentViewModel as FilesViewTabModel;
                    filesViewModel.OpenFileFromMainToolBar();
                }
            }
            else
            {
                AppContext.MainWindow.ViewModel.OpenContentView<FilesViewTabModel>();
            }
        }

        /// <summary>
        /// Connecting is refused when a device is already connected, a LabAdv view is shown, or a
        /// files view has files open. A files view with no open files, or no content at all, lets
        /// the connect dialog open.
        /// </summary>
        private void Device(object sender, RoutedEventArgs e)
        {
            if (AppContext.MainWindow.ViewModel.ContentViewModel is DeviceViewModel)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_AlreadyConnected, Lang.SS_Common_Error, MessageBoxIcon.Error);
                return;
            }

            if (AppContext.MainWindow.ViewModel.ContentViewModel is LabAdvViewModel)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_CloseFilesAndDisconnectDevicesFirst, Lang.SS_Common_Error, MessageBoxIcon.Error);
                return;
            }

            FilesViewTabModel filesViewModel = AppContext.MainWindow.ViewModel.ContentViewModel as FilesViewTabModel;
            if (filesViewModel != null && filesViewModel.AreFilesOpen)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_CloseFilesBeforeConnecting, Lang.SS_Common_Error, MessageBoxIcon.Error);
                return;
            }
            
            new ConnectDialog().Show(Window.GetWindow(this));
        }
        
        private void Export(object sender, RoutedEventArgs e)
        {
            new ExportDialog().Show(Window.GetWindow(this));
        }

        private void ImportLanguageFile(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = Lang.PC_Main_LocalizationFile + "|*.lang",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };

            // ShowDialog returns a nullable bool; comparing with false lets both true and null
            // proceed to the import.
            if (ofd.ShowDialog(Window.GetWindow(this)) != false)
            {
                DoImportLanguageFile(ofd.FileName);
            }
        }
        
        /// <summary>
        /// The copy keeps the source file name but lives in the custom languages folder, so
        /// importing a second file with the same name targets the same path.
        /// </summary>
        private async void DoImportLanguageFile(string fileName)
        {
            string targetFileName = Path.Combine(LangOperations.CustomLanguagesFolder, Path.GetFileName(fileName));
            if (File.Exists(targetFileName))
            {
                var overwriteResult = await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.PC_Main_LocalizationFileExistsOverwrite, Lang.SS_Common_Warning, null, MessageBoxEx.OkCancelButtons);
                // ButtonIndex 0 is the first of the OK/Cancel buttons; a dismissed box (null) or
                // Cancel aborts before anything is written.
                if (overwriteResult == null || overwriteResult.ButtonIndex != 0)
                    return;
            }

            bool exceptionOccured = false;
            
            try
            {
                GlobalUtilities.CreateFolderForFileIfNeeded(targetFileName);
                
                // The source is parsed and then written again through ExportToCsv, so the stored
                // copy is produced from the parsed translation, and a parse failure stops before
                // the active language changes.
                Translation sourceTranslation = Lang.ParseTranslationData(File.ReadAllText(fileName));
                LangOperations.ExportToCsv(targetFileName, sourceTranslation);

                LangOperations.SetActiveLanguageFile(targetFileName);

                // Accepting the restart prompt flags a restart and turns off the close
                // confirmation so the main window closes without asking; declining keeps the new
                // language file active but unused until the next start.
                var result = await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.PC_Settings_RestartNeeded, Lang.SS_Common_Information, null, MessageBoxEx.OkCancelButtons);
                if (result != null && result.ButtonIndex == 0)
                {
                    AppContext.RestartNeeded = true;
                    AppContext.ConfirmMainWindowClosing = false;
                    AppContext.MainWindow.Close();
                }
            }
            catch (IOException)
            {
                exceptionOccured = true;
            }
            catch (InvalidDataException)
            {
                exceptionOccured = true;
            }

            // Only IOException and InvalidDataException lead to this generic error box; other
            // exceptions are not handled in this method.
            if (exceptionOccured)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.SS_Common_Error);
            }
        }

        private void FlowTracker1Import(object sender, RoutedEventArgs e)
        {
            new FlowTracker1ImportDialog().Show(Window.GetWindow(this));
        }

        private void Manual(object sender, RoutedEventArgs e)
        {
            // Queues the launch on the dispatcher instead of running it inside the click handler
            // itself.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    Process.Start(GlobalConstants.UsersManualUrl);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    MessageBox.Show(Window.GetWindow(this), Lang.PC_Main_ErrorDisplayingHelpFile, "FlowTracker2", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }));
        }
        
        private void NewDischargeTemplate(object sender, RoutedEventArgs e)
        {
            NewTemplateInternal(DataCollectionMode.Discharge);
        }
        
        private void NewGeneralTemplate(object sender, RoutedEventArgs e)
        {
            NewTemplateInternal(DataCollectionMode.General);
        }
        
        /// <summary>
        /// Both template buttons share this path and differ only in the data collection mode passed
        /// in.
        /// </summary>
        private void NewTemplateInternal(DataCollectionMode dataCollectionMode)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Filter = Lang.PC_OpenFile_TemplateFile + "|*.ft_template",
                    OverwritePrompt = true,
                    CheckPathExists = true
                };

                if (dialog.ShowDialog(Window.GetWindow(this)) != false)
                {
                    // The template is a new DataFile with default properties and a configuration
                    // built only from the mode, serialized and saved to the chosen path; any
                    // exception here, dialog or save, shows the generic error.
                    DataCollectionConfiguration configuration = new DataCollectionConfiguration(dataCollectionMode);
                    DataFile dataFile = new DataFile(new DataFileProperties(), configuration);
                    dataFile.Serialize().Save(dialog.FileName);
                }
            }
            catch (Exception)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.SS_Common_Error);
            }
        }

        private void MultipleTemplatesFromCsv(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Title = Lang.PC_OpenFile_MakeMultipleTemplateFiles,
                    Filter = Lang.PC_OpenFile_CsvFile + "|*.csv",
                    Multiselect = false,
                    CheckFileExists = true,
                    CheckPathExists = true
                };
                
                bool? result = dialog.ShowDialog(Window.GetWindow(this));
                // Cancel returns without action; a null result would make Value throw, which the
                // catch below turns into the generic error.
                if (!result.Value)
                    return;

                // TemplateUnits receives the CSV path and handles the rest of the
                // multiple-template work.
                new TemplateUnits(dialog.FileName).Show(Window.GetWindow(this));
            }
            catch (Exception)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.SS_Common_Error);
            }
        }

        /// <summary>
        /// LabAdv is allowed when no content view is shown or when a files view has no files open;
        /// a files view with open files, or any other content view, is refused.
        /// </summary>
        private void LabAdv(object sender, RoutedEventArgs e)
        {
            FilesViewTabModel filesViewModel = AppContext.MainWindow.ViewModel.ContentViewModel as FilesViewTabModel;
            if (filesViewModel != null)
            {
                if (filesViewModel.AreFilesOpen)
                {
                    MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_CloseFilesBeforeConnecting, Lang.SS_Common_Error, MessageBoxIcon.Error);
                    return;
                }
            }
            else if (AppContext.MainWindow.ViewModel.ContentViewModel != null)
            {
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Device_CloseFilesAndDisconnectDevicesFirst, Lang.SS_Common_Error, MessageBoxIcon.Error);
                return;
            }
    
            new LabAdvConfigurationDialog().Show(Window.GetWindow(this));
        }
    }
}
