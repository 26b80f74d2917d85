/*
 * Handles the main window's toolbar commands: each click handler opens a dialog, starts a process,
 * or flips and saves a setting. Starting a new data collection goes through NewDataCollection,
 * which checks the storage location, connects, checks firmware and creates a session; the two
 * starting handlers then wrap DataCollectionSessionFilesManager.DataSession in a screen model and
 * set it on the view model. The Manual handler reads the keyboard modifiers at click time to
 * choose between downloading, refreshing cloud settings, or opening the local file or the online
 * manual. Language import parses a translation file, writes it into the custom languages folder,
 * makes it active and reinitialises the libraries.
 */
namespace TalteVan.Clients.Wpf.Screens.Main
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using AppLogic;
    using AppLogic.DataCollection;
    using AppLogic.Screens.Shared.DataSession;
    using AppLogic.Screens.MovingBoat.DataSession;
    using AppLogic.Screens.Stationary.DataSession;
    using Controls.MessageBox;
    using Framework.Data;
    using Framework.Data.MovingBoat;
    using Framework.Data.SessionStorage;
    using Framework.Data.Stationary;
    using Framework.Tools.CloudTools;
    using Globals;
    using Localization;
    using Mvvm;
    using Settings;
    using HardwareUtilities;
    using Templates;
    using About;

    // MainToolbar
    public partial class MainToolBar : UserControlBase<MainWindowModel>
    {
        public MainToolBar()
        {
            this.InitializeComponent();
        }

        // Settings
        private async void Settings(object sender, RoutedEventArgs e)
        {
            await new SettingsDialog().ShowAsync(Window.GetWindow(this));
        }

        // Hardware utilities
        private async void HardwareUtilities(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so that only the constructor's IOException is caught here;
            // failures while showing the dialog are not turned into this error box.
            HardwareUtilitiesDialog dialog;
            try
            {
                // The screen model refuses, with its own message, when no instrument it can work
                // with is connected.
                dialog = new HardwareUtilitiesDialog();
            }
            catch (IOException exception)
            {
                await WpfUtilities.ShowErrorMessageBox(Window.GetWindow(this), exception);
                return;
            }

            await dialog.ShowAsync(Window.GetWindow(this));
        }

        // About
        private async void About(object sender, RoutedEventArgs e)
        {
            await new AboutDialog().ShowAsync(Window.GetWindow(this));
        }

        // Translator
        private void Translator(object sender, RoutedEventArgs e)
        {
            // Starts a second instance of the application's own executable with the "translator"
            // argument instead of opening a window in this process.
            Process.Start(WpfConstants.ApplicationExePath, "translator");
        }

        // Import language file
        private void ImportLanguageFile(object sender, RoutedEventArgs e)
        {
            // Offers only files with the .lang-rsq extension, under a localized filter
            // description, and allows a single existing file.
            var ofd = new Microsoft.Win32.OpenFileDialog { Filter = Lang.Wpf_Main_ToolBar_LocalizationFile + "|*.lang-rsq", Multiselect = false, CheckFileExists = true, CheckPathExists = true };

            if (ofd.ShowDialog(Window.GetWindow(this)) == false)
            {
                return;
            }

            this.DoImportLanguageFile(ofd.FileName);
        }

        /// <summary>
        /// Keeps the chosen file's name in the custom languages folder; for example a chosen
        /// de.lang-rsq becomes de.lang-rsq in that folder.
        /// </summary>
        private async void DoImportLanguageFile(string fileName)
        {
            var outputFile = PortableIO.PathCombine(LocalizationConstants.CustomLanguagesFolder, Path.GetFileName(fileName));

            if (File.Exists(outputFile))
            {
                var response = await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Wpf_Main_ToolBar_LocalizationFileExistsOverwrite, Lang.Common_Warning, 0, 1, null, MessageBoxEx.OkCancelButtons, MessageBoxIcon.CustomOrNone);
                // ButtonIndex 0 is the first of the OK/Cancel buttons, so any other answer leaves
                // the existing file untouched.
                if (response.ButtonIndex != 0)
                {
                    return;
                }
            }

            try
            {
                GlobalUtilities.CreateFolderForFileIfNeeded(outputFile);
                using (var stream = File.OpenRead(fileName))
                {
                    // The input is parsed before the destination is created, so an unreadable
                    // translation fails before any existing file is overwritten.
                    var newTranslation = Lang.LoadTranslationData(stream);
                    using (var outStream = File.Create(outputFile))
                    {
                        // The stored file holds what ExportToCsv writes, not a byte copy of the
                        // chosen file.
                        newTranslation.ExportToCsv(outStream);
                    }
                }

                // Saves the name without extension and prefixed with an asterisk; for de.lang-rsq
                // that is "*de".
                LocalizationUtilities.SaveActiveLanguage("*" + Path.GetFileNameWithoutExtension(outputFile));
                // Runs after the active language has been saved, so the reinitialised libraries
                // are set up with the newly saved choice.
                GlobalLibraryInitializer.ReinitializeAllLibraries();
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e))
            {
                // Only exceptions that IsCommonException accepts get this generic error box; any
                // other exception leaves the async void method uncaught.
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Common_Error, null, 0, -1);
            }
        }

        // Manually-file
        private async void Manual(object sender, RoutedEventArgs e)
        {
            // check to see if we have the pdf manual downloaded
            var combinedInternalDataFolder = PortableIO.PathCombine(PlatformUtilities.InternalDataFolder, "Manual");
            // The local manual always lives at InternalDataFolder\Manual\rsq-manual.pdf.
            var rsqManualDirectoryAndFilename = PortableIO.PathCombine(combinedInternalDataFolder, "rsq-manual.pdf");
            var manualIsDownloaded = File.Exists(rsqManualDirectoryAndFilename);

            // check to see if download manual ctrl + shift
            var downloadManual = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) &&
                                 ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift);

            // check to see if force check for user manual ctrl + alt
            var forceCheckForUserManualUpdate = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) &&
                                                ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt);


            // if user wants the manual download, then download new manual now...
            if (downloadManual)
            {
                // Ctrl+Shift replaces the existence flag with the download result, so a failed
                // download falls through to opening the online manual URL.
                manualIsDownloaded = await CloudTools.DownloadManualFromCloud(AppLogicSettings.CloudManualUrl, rsqManualDirectoryAndFilename);
            }

            // check for manual update logic
            if (forceCheckForUserManualUpdate)
            {
                // Ctrl+Alt refreshes the cloud configuration and never opens the manual; with
                // Ctrl, Shift and Alt all held, the download above runs first and this branch
                // still follows.
                try
                {
                    var latestRsqSoftwareConfigInformation = await CloudTools.GetLatestSoftwareConfigurationInformation("https://apps.vendor.example/software/rsq/configuration.json");
                    AppLogicSettings.CloudSoftwareDownloadUrl = latestRsqSoftwareConfigInformation.SoftwareDownloadUrl;
                    AppLogicSettings.CloudManualUrl = latestRsqSoftwareConfigInformation.ManualUrl;
                    AppLogicSettings.CloudConfigurationFileModifiedDate = latestRsqSoftwareConfigInformation.ConfigurationFileModifiedDate;
                    AppLogicSettings.CloudManualCreationDate = latestRsqSoftwareConfigInformation.ManualCreationDate;

                    // A download happens only when the cloud creation date differs from the
                    // locally recorded one, in either direction.
                    var downloadNewManual = AppLogicSettings.CloudManualCreationDate != AppLogicSettings.LocalManualCreationDate;
                    if (downloadNewManual)
                    {
                        downloadNewManual = await CloudTools.DownloadManualFromCloud(AppLogicSettings.CloudManualUrl, rsqManualDirectoryAndFilename);
                    }

                    // if new manual was downloaded update local manual creation date
                    if (downloadNewManual)
                    {
                        // The local date advances only when the download reported success, so a
                        // failed download is tried again on the next forced check.
                        AppLogicSettings.LocalManualCreationDate = latestRsqSoftwareConfigInformation.ManualCreationDate;
                    }

                    // Persists the refreshed cloud URLs and dates even when no new manual was
                    // downloaded; any failure up to and including this save is swallowed below.
                    AppLogicSettings.Save();
                }
                catch (Exception)
                {
                    // ignored
                }

                return;
            }

            // check to see if manual is downloaded
            if (manualIsDownloaded)
            {
                // Opening is queued on the dispatcher; if Application.Current or its Dispatcher is
                // null, nothing opens and no message appears.
                Application.Current?.Dispatcher?.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        // manual downloaded; open it...
                        Process.Start(rsqManualDirectoryAndFilename);
                    }
                    catch
                    {
                        await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.CloudTools_ErrorOpeningManual, "RSQ", 0, -1);
                    }
                }));
            }
            else
            {
                // Without a local copy, the stored CloudManualUrl is handed to Process.Start, and
                // a failure there shows the download error message.
                Application.Current?.Dispatcher?.BeginInvoke(new Action(async () =>
                {
                    try
                    {
                        // manual not downloaded; open url to download it...
                        Process.Start(AppLogicSettings.CloudManualUrl);
                    }
                    catch
                    {
                        await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.CloudTools_ErrorDownloadingManual, "RSQ", 0, -1);
                    }
                }));
            }
        }

        // Send Feedback
        private void SendFeedback(object sender, RoutedEventArgs e)
        {
            // Opens the default mail handler through a mailto link; EscapeDataString
            // percent-encodes the subject's spaces and parentheses.
            Process.Start("mailto:support@vendor.example?subject=" + Uri.EscapeDataString("RSQ Feedback (v3.2 for Windows)"));
        }

        // Templates
        private async void MovingBoatTemplates(object sender, RoutedEventArgs e)
        {
            await this.OpenSiteTemplatesDialog(DataCollectionProcess.MovingBoat);
        }

        private async void StationaryTemplates(object sender, RoutedEventArgs e)
        {
            await this.OpenSiteTemplatesDialog(DataCollectionProcess.Stationary);
        }

        /// <summary>
        /// Shared by both template handlers: without a configured storage location an error box is
        /// shown and the templates dialog is not opened.
        /// </summary>
        private async Task OpenSiteTemplatesDialog(DataCollectionProcess process)
        {
            if (!PlatformUtilities.IsDataStorageLocationConfigured) {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Wpf_Common_PleaseConfigureDataStorageLocation, Lang.Common_Error, 0, -1);
                return;
            }

            await new TemplatesDialog(process).ShowAsync(Window.GetWindow(this));
        }

        /// <summary>
        /// Returns true only after the storage check, connection, firmware check and session
        /// creation all succeed; callers then read the session from
        /// DataCollectionSessionFilesManager.DataSession.
        /// </summary>
        private async Task<bool> NewDataCollection(DataCollectionProcess dataCollectionProcess)
        {
            // Chart zoom and colour-map ranges are reset before any check, so even a refused
            // attempt clears them.
            AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData.ChartsDisplayData.ResetZoomAndColorMapRanges();

            if (!PlatformUtilities.IsDataStorageLocationConfigured)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Wpf_Common_PleaseConfigureDataStorageLocation, Lang.Common_Error, 0, -1);
                return false;
            }

            try
            {
                // A false from Connect or from the firmware check ends the attempt without an
                // error box here.
                if (!await WpfContext.MainWindow.Connect(true))
                {
                    return false;
                }

                if (!await WpfContext.MainWindow.CheckMinimumFirmwareVersionForDataCollection())
                {
                    return false;
                }

                DataCollectionSessionFilesManager.NewDataCollectionSession(dataCollectionProcess);
                return true;
            }
            catch (Exception exception)
            {
                // DataSession objects may have already been set up by a subsequent step, so they must be reset to avoid errors.
                if (this.ViewModel.DataSession != null)
                {
                    // Cleanup runs only when the view model already holds a session, and its own
                    // failures are swallowed so the original exception is what gets shown.
                    try
                    {
                        DataCollectionSessionFilesManager.DiscardDataCollectionSession();
                        // Cleared through the main window's view model after the session files are
                        // discarded.
                        WpfContext.MainWindow.ViewModel.DataSession = null;
                    }
                    catch
                    {
                    }
                }

                await WpfUtilities.ShowErrorMessageBox(Window.GetWindow(this), exception);
                return false;
            }
        }

        private async void NewMovingBoatDataCollection(object sender, RoutedEventArgs e)
        {
            // Closes the popup toolbar panel holding the clicked button before the awaited checks
            // begin.
            WpfUtilities.ClosePopupToolBarPanel(sender);
            if (!await this.NewDataCollection(DataCollectionProcess.MovingBoat))
            {
                return;
            }

            // The cast relies on NewDataCollection having created the session for MovingBoat just
            // before.
            var dataSessionModel = new MovingBoatDataSessionModel((MovingBoatDataSession)DataCollectionSessionFilesManager.DataSession);
            // The default site template is applied to the raw session before the model is set on
            // the view model.
            dataSessionModel.RawSession.SetTransectSetupTemplate(SiteTemplatesManager.LoadMovingBoatTemplate(SiteTemplatesManager.GetDefaultTemplateName()));

            this.ViewModel.DataSession = dataSessionModel;
            // One real-time transect measurement is added only after the model has been set on the
            // view model.
            dataSessionModel.AddRealTimeAdcpMeasurement(AdcpMeasurementType.Transect);
        }

        private async void NewStationaryDataCollection(object sender, RoutedEventArgs e)
        {
            WpfUtilities.ClosePopupToolBarPanel(sender);
            if (!await this.NewDataCollection(DataCollectionProcess.Stationary))
            {
                return;
            }

            // Stationary sessions get no template and no initial measurement here.
            var dataSessionModel = new StationaryDataSessionModel((StationaryDataSession)DataCollectionSessionFilesManager.DataSession);

            this.ViewModel.DataSession = dataSessionModel;
        }

        private async void NoDataCollectionAllowedWarning(object sender, RoutedEventArgs e)
        {
            // Shows the post-processing-only information message; nothing else happens on this
            // click.
            await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Wpf_Main_PostProcessingOnlyInstance, Lang.Common_Information, 0, -1);
        }

        // Utilities
        private void ShowSummaryPanelClick(object sender, RoutedEventArgs e)
        {
            // Each click inverts the setting and saves it at once.
            AppLogicSettings.MovingBoatShowSummaryPanel = !AppLogicSettings.MovingBoatShowSummaryPanel;
            AppLogicSettings.Save();
        }

        private void ShowQCWarningsPanelClick(object sender, RoutedEventArgs e)
        {
            // Same toggle-and-save pattern, for the QC warnings panel.
            AppLogicSettings.MovingBoatShowQCWarnings = !AppLogicSettings.MovingBoatShowQCWarnings;
            AppLogicSettings.Save();
        }
    }
}
