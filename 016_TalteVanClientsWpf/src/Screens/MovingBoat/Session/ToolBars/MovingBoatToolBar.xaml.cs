/*
 * Toolbar code-behind whose click handlers open analysis dialogs and export the moving-boat data
 * session bound as its view model. Most handlers follow one path: read the session, pick a set of
 * measurements (those enabled in the session summary, the selected one, or all), warn and stop if
 * the set is empty, and for file exports ask for a target path. They then start a UI-blocking busy
 * status, load any missing samples from a background task that hands each load to the dispatcher,
 * and clear the busy status in a finally block before running the exporter or opening the dialog.
 * Matlab and Agila exports delegate both path choice and writing to static exporter classes and
 * only report the path they return.
 */
using Microsoft.Win32;
using SharpKml.Dom;
using SharpKml.Engine;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Export;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ExtrapMethod;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.LoopMethodResults;
using TalteVan.Clients.Wpf.Screens.Settings;
using TalteVan.Clients.Wpf.Screens.HardwareUtilities;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching;
using TalteVan.Clients.Wpf.Screens.Shared.BeamCheckMeasurements;
using TalteVan.Clients.Wpf.Screens.Shared.ExportToNewSession;
using TalteVan.Clients.Wpf.Screens.Shared.SitePhotos;
using TalteVan.Clients.Wpf.Screens.MovingBoat.Session.SmbaMethodResults;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ToolBars
{
    public partial class MovingBoatToolBar : UserControlBase<MovingBoatDataSessionModel>
    {
        public MovingBoatToolBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the beam switching dialog for the currently selected measurement, owned by the
        /// window that hosts this toolbar.
        /// </summary>
        private async void BeamSwitching(object? sender, RoutedEventArgs e)
        {
            await new BeamSwitchingDialog(ViewModel.SelectedAdcpMeasurement).ShowAsync(Window.GetWindow(this));
        }

        private async void ExtrapMethod(object? sender, RoutedEventArgs e)
        {
            // Reading ViewModel once into a local means the list building, the sample loading and
            // the dialog all use the same session object across the awaits below.
            var dataSession = ViewModel;
            if (dataSession == null)
                return;

            List<MovingBoatAdcpMeasurementModel> adcpMeasurements;
            // A measurement fit works on every enabled transect. Other fit types use only the
            // selected one. Only the composite branch can produce an empty list, because the other
            // branch always holds exactly one entry.
            if (WpfSettings.MovingBoatExtrapMethodFitType == ExtrapMethodFitType.Measurement)
            {
                adcpMeasurements = dataSession.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            }
            else
            {
                adcpMeasurements = new List<MovingBoatAdcpMeasurementModel> { dataSession.SelectedAdcpMeasurement };
            }

            // With a measurement fit and no transect enabled, the user gets a message and no
            // dialog opens.
            if (adcpMeasurements.Count == 0)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_NoEnabledTransectMeasurementsInDataSession);
                return;
            }

            // The start call is paired with the finish call in the finally block, so the busy
            // indicator is cleared even if a sample load throws.
            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.ExtrapMethod_LoadingSamples);
            try
            {
                // The loop itself runs on a pool thread, but each load is handed to the UI
                // dispatcher through PlatformUtilities.DispatcherInvoke; awaiting the task keeps
                // this handler from blocking while the loads are queued and run.
                await Task.Run(() =>
                {
                    foreach (var adcpMeasurement in adcpMeasurements)
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            // The SamplesLoaded check skips measurements already in memory, so
                            // reopening the dialog does not reload them; every export below
                            // repeats this guard.
                            if (!adcpMeasurement.SamplesLoaded)
                                adcpMeasurement.LoadSamples();
                        });
                    }
                });
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }

            // Samples are loaded before this point, so the dialog receives measurements with data
            // in memory, plus the selected one so it knows which transect is current.
            await new MovingBoatExtrapMethodDialog(adcpMeasurements, dataSession.SelectedAdcpMeasurement).ShowAsync(Window.GetWindow(this));
        }

        /// <summary>
        /// Opens the loop moving-bed results only when the session holds at least one loop
        /// measurement; otherwise it shows a warning and returns.
        /// </summary>
        private async void LoopMethod(object? sender, RoutedEventArgs e)
        {
            var dataSession = ViewModel;
            if (dataSession == null)
                return;

            // The type test runs over all measurements, not just those enabled in the session
            // summary, so a disabled loop test still lets the dialog open.
            if (!dataSession.AdcpMeasurements.Where(m => m.AdcpMeasurementType == AdcpMeasurementType.Loop).ToArray().Any())
            {
                // Shown with the localized warning title and the warning icon; the handler returns
                // after the box is closed.
                await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.Wpf_Main_ToolBar_NoLoopMeasurements,
                    Lang.Common_Warning,
                    0,
                    -1,
                    null,
                    null,
                    MessageBoxIcon.Warning);
                return;
            }

            // The dialog receives the whole session and its IsDataCollection flag rather than a
            // filtered list.
            await new MovingBoatLoopMethodResultsDialog(dataSession, dataSession.IsDataCollection).ShowAsync(Window.GetWindow(this));
        }

        /// <summary>
        /// Same shape as the loop handler, but it looks for SMBA measurements and opens the SMBA
        /// results dialog.
        /// </summary>
        private async void SmbaMethod(object? sender, RoutedEventArgs e)
        {
            var dataSession = ViewModel;
            if (dataSession == null)
                return;

            if (!dataSession.AdcpMeasurements.Where(m => m.AdcpMeasurementType == AdcpMeasurementType.Smba).ToArray().Any())
            {
                await MessageBoxEx.ShowAsync(
                    Window.GetWindow(this),
                    Lang.Wpf_Main_ToolBar_NoSmbaMeasurements,
                    Lang.Common_Warning,
                    0,
                    -1,
                    null,
                    null,
                    MessageBoxIcon.Warning);
                return;
            }

            await new MovingBoatSmbaMethodResultsDialog(dataSession, dataSession.IsDataCollection).ShowAsync(Window.GetWindow(this));
        }

        /// <summary>
        /// Passes exportAll false to the shared Matlab routine.
        /// </summary>
        private void MatlabExport(object? sender, RoutedEventArgs e)
        {
            ExportToMatlab(false);
        }

        /// <summary>
        /// Passes exportAll true to the shared Matlab routine.
        /// </summary>
        private void MatlabExportAll(object? sender, RoutedEventArgs e)
        {
            ExportToMatlab(true);
        }

        /// <summary>
        /// Closes the export drop-down first, then lets MatlabExporter handle the path prompt and
        /// the writing.
        /// </summary>
        private async void ExportToMatlab(bool exportAll)
        {
            _exportDropDownButton.IsChecked = false;

            // Existing files are not skipped and the intermediate export mode is off for both menu
            // entries.
            var exportedPath = await MatlabExporter.ExportToMatlab(Window.GetWindow(this), ViewModel, exportAll, skipFilesThatArePresent: false, intermediateMatlabExport: false);

            // A null path is treated as nothing to report, so the handler ends without any
            // message.
            if (exportedPath == null)
                return;

            // The localized label and the exported path are split across two lines of the message.
            var messageText = $"{Lang.Wpf_Main_ToolBar_MatlabExportSuccessfullySavedTo}: \r\n{exportedPath}";
            await MessageBoxEx.ShowAsync(Window.GetWindow(this), messageText);
        }

        private void NetCdfExport(object? sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the ASCII discharge summary (.dis) for the session after loading samples for
        /// every enabled transect.
        /// </summary>
        private async void AsciiSummary(object? sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            // Only enabled measurements are checked and loaded here, while the exporter itself is
            // given the whole session.
            var adcpMeasurements = ViewModel.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (adcpMeasurements.Count == 0)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_NoEnabledTransectMeasurementsInDataSession);
                return;
            }

            // The default file name is the session title with .dis, and AddExtension appends .dis
            // when the user types a name without one.
            var dialog = new SaveFileDialog
            {
                Filter = "ASCII Discharge Summary File|*.dis",
                CheckPathExists = true,
                FileName = $@"{ViewModel.Title}.dis",
                AddExtension = true
            };
            // ShowDialog returns a nullable bool; false and null are both treated as a cancel.
            if (dialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            // Declared outside the task so the lambda can assign it through the dispatcher and
            // then call Export from the pool thread.
            AsciiSummaryExporter? exporter = null;
            var summaryList = new List<string>();

            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Exporting);
            try
            {
                await Task.Run(() =>
                {
                    foreach (var adcpMeasurement in adcpMeasurements)
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            if (!adcpMeasurement.SamplesLoaded)
                                adcpMeasurement.LoadSamples();
                        });
                    }

                    // The exporter is built on the UI thread only after every load call above has
                    // been issued.
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        exporter = new AsciiSummaryExporter(ViewModel);
                    });

                    // Export runs on the pool thread, and its result replaces the empty list
                    // created above.
                    summaryList = exporter?.Export();
                });
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }

            // An empty summary gets the same message as having no enabled transects, and no file
            // is written.
            if (summaryList.Count == 0)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_NoEnabledTransectMeasurementsInDataSession);
                return;
            }

            // WriteAllLines creates the file or replaces the contents of an existing one.
            File.WriteAllLines(dialog.FileName, summaryList);
            await MessageBoxEx.ShowAsync(Window.GetWindow(this), "Ascii discharge summary is exported successfully!");
        }

        /// <summary>
        /// Builds the summary report set: every enabled transect plus each loop or SMBA measurement
        /// that an enabled transect names as its moving-bed correction source.
        /// </summary>
        private async void SummaryReport(object? sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            var adcpMeasurements = ViewModel.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (adcpMeasurements.Count == 0)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_NoEnabledTransectMeasurementsInDataSession);
                return;
            }

            // Collects source ids without duplicates: if two transects are both corrected from the
            // same loop test, its id appears once.
            List<string> correctionMovingBedIdList = new List<string>();
            foreach (var adcpMeasurement in adcpMeasurements)
            {
                // Transects with no moving-bed correction contribute no ids.
                if (adcpMeasurement.TransectSetup.SystemConfiguration.MovingBedCorrection != MovingBedCorrection.None)
                {
                    foreach (var mBedId in adcpMeasurement.TransectSetup.SystemConfiguration.MovingBedCorrection.SourceMeasurementIds)
                    {
                        if (!correctionMovingBedIdList.Contains(mBedId))
                            correctionMovingBedIdList.Add(mBedId);
                    }
                }
            }

            // This pass covers all measurements, not only enabled ones, so a correction source is
            // added even when it is itself disabled in the session summary.
            foreach (var adcpMeasurement in ViewModel.AdcpMeasurements)
            {
                // Only loop and SMBA measurements can be added here, so an id that belongs to a
                // transect adds nothing.
                if (adcpMeasurement.AdcpMeasurementType == AdcpMeasurementType.Loop || adcpMeasurement.AdcpMeasurementType == AdcpMeasurementType.Smba)
                {
                    foreach (var uId in correctionMovingBedIdList)
                    {
                        if (adcpMeasurement.AdcpMeasurementId == uId)
                        {
                            // The ids in the list are distinct, so each matching measurement is
                            // appended at most once by this loop.
                            adcpMeasurements.Add(adcpMeasurement);
                        }
                    }
                }
            }



            // Unlike the Matlab and Kml exports, the drop-down closes only after the empty check
            // has passed.
            _exportDropDownButton.IsChecked = false;

            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Generating_Summary_Report);
            try
            {
                await Task.Run(() =>
                {
                    // Samples are loaded for the appended correction measurements as well as the
                    // transects, so the report dialog gets data for both.
                    foreach (var adcpMeasurement in adcpMeasurements)
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            if (!adcpMeasurement.SamplesLoaded)
                                adcpMeasurement.LoadSamples();
                        });
                    }
                });
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }

            await new SummaryReportDialog(ViewModel, adcpMeasurements).ShowAsync(Window.GetWindow(this));
        }

        /// <summary>
        /// Writes the FlowPack CSV for the session after loading samples for the enabled transects.
        /// </summary>
        private async void FlowPackExport(object? sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            var adcpMeasurements = ViewModel.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (adcpMeasurements.Count == 0)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_NoEnabledTransectMeasurementsInDataSession);
                return;
            }

            // Unlike the ASCII exports, no default file name is proposed.
            var dialog = new SaveFileDialog
            {
                Filter = "FlowPack CSV (Comma delimited) File|*.csv",
                CheckPathExists = true,
                AddExtension = true
            };
            if (dialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            // The drop-down is closed only after the user has confirmed a file.
            _exportDropDownButton.IsChecked = false;

            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Exporting);
            try
            {
                await Task.Run(() =>
                {
                    foreach (var adcpMeasurement in adcpMeasurements)
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            if (!adcpMeasurement.SamplesLoaded)
                                adcpMeasurement.LoadSamples();
                        });
                    }
                });
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }

            // Here the exporter is built and run on the UI thread after the busy status has been
            // cleared, not inside the background task.
            var exporter = new FlowPackCsvExporter(ViewModel);
            var summaryList = exporter.Export();
            File.WriteAllLines(dialog.FileName, summaryList);

            await MessageBoxEx.ShowAsync(Window.GetWindow(this), "FlowPack csv (comma delimited) file is exported successfully!");
        }


        /// <summary>
        /// Exports only the selected measurement to KML.
        /// </summary>
        private void KmlExport(object? sender, RoutedEventArgs e)
        {
            ExportToKml(false);
        }

        /// <summary>
        /// Exports every measurement in the session to KML.
        /// </summary>
        private void KmlExportAll(object? sender, RoutedEventArgs e)
        {
            ExportToKml(true);
        }

        private async void ExportToKml(bool exportAll)
        {
            // The drop-down closes before the null check, so it also closes when there is no
            // session.
            _exportDropDownButton.IsChecked = false;

            if (ViewModel == null)
                return;

            var dialog = new SaveFileDialog
            {
                Filter = "Kml File|*.kml",
                CheckPathExists = true,
                AddExtension = true
            };
            if (dialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            TalteVan.Globals.PortableIO.DeleteFileIfPresent(dialog.FileName, false); // delete so that old file doesn't cause a crash in the export.

            // Both branches yield the same read-only collection type, which is then passed to
            // KmlExporter.Export.
            ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel> adcpMeasurements;
            if (exportAll)
            {
                // The export-all case uses every measurement, with no filter on the enabled flag
                // or on the measurement type.
                adcpMeasurements = ViewModel.AdcpMeasurements;
            }
            else
            {
                // The single-measurement case wraps the selected measurement in a one-item
                // collection.
                var adcpMeasurementItemsSource = new ObservableCollection<MovingBoatAdcpMeasurementModel>
                {
                    ViewModel.SelectedAdcpMeasurement!
                };
                adcpMeasurements = new ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel>(adcpMeasurementItemsSource);
            }

            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Exporting);
            try
            {
                await Task.Run(() =>
                {
                    foreach (var adcpMeasurement in adcpMeasurements)
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            if (!adcpMeasurement.SamplesLoaded)
                                adcpMeasurement.LoadSamples();
                        });
                    }
                });
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }

            var exporter = new KmlExporter();

            // Wraps the root element built by KmlExporter in a SharpKml KmlFile so it can be
            // saved.
            var kml = KmlFile.Create(exporter.Export(adcpMeasurements), true);

            // File.OpenWrite does not truncate an existing file, which is why the target is
            // deleted before this point; the using block disposes the stream after saving.
            using (var stream = File.OpenWrite(dialog.FileName))
                kml.Save(stream);

            try
            {
                // Asks the shell to open the new file; any exception is swallowed, so a failed
                // launch does not turn a finished export into an error.
                System.Diagnostics.Process.Start(dialog.FileName);
            }
            catch (Exception)
            {
            }
        }

        private async void ExportToNewSession(object? sender, RoutedEventArgs e)
        {
            // The dialog receives the whole session rather than a filtered set of measurements.
            await new ExportToNewSessionDialog(ViewModel!.RawSession).ShowAsync(Window.GetWindow(this));
        }

        private async void SiteLocation(object? sender, RoutedEventArgs e)
        {
            await WpfUtilities.ShowNotImplementedMessageBox(Window.GetWindow(this));
        }

        private async void SitePhotos(object? sender, RoutedEventArgs e)
        {
            // Opens the site photos dialog on the raw session behind the view model.
            await new SitePhotosDialog(ViewModel!.RawSession).ShowAsync(Window.GetWindow(this));
        }

        private async void BeamChecks(object? sender, RoutedEventArgs e)
        {
            // Opens the beam check measurements dialog on the raw session.
            await new BeamCheckMeasurementsDialog(ViewModel.RawSession).ShowAsync(Window.GetWindow(this));
        }

        private async void CompassCalibrations(object? sender, RoutedEventArgs e)
        {
            // Unlike the dialogs above, the compass calibration dialog receives the view model
            // itself.
            await new CompassCalibrationDialog(ViewModel!).ShowAsync(Window.GetWindow(this));
        }

        /// <summary>
        /// Produces several ASCII files from one chosen name: the chosen .dis path plus .snr and
        /// .sum files beside it, all built from the whole session.
        /// </summary>
        private async void AsciiExportAll(object? sender, RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            var adcpMeasurements = ViewModel.AdcpMeasurements.Where(measurement => measurement.IsEnabledInSessionSummary).ToList();
            if (adcpMeasurements.Count == 0)
            {
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Exports_NoEnabledTransectMeasurementsInDataSession);
                return;
            }

            var dialog = new SaveFileDialog
            {
                Filter = "ASCII Discharge Summary File|*.dis",
                FileName = $@"{ViewModel.Title}.dis",
                CheckPathExists = true,
                AddExtension = true
            };
            if (dialog.ShowDialog(Window.GetWindow(this)) != true)
                return;

            AsciiMovingBoatVelocityCellExporter? exporterVelocity = null;
            AsciiMovingBoatSnrCellExporter? exporterSnr = null;
            AsciiSummaryExporter? exporter = null;
            AsciiMovingBoatTransectSummaryExporter? exporterTransectSummary = null;
            var summaryList = new List<string>();

            // Cleared only in the catch block; it decides whether the final success message is
            // shown.
            bool successfulExport = true;
            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Exporting);
            try
            {
                await Task.Run(() =>
                {
                    foreach (var adcpMeasurement in adcpMeasurements)
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            if (!adcpMeasurement.SamplesLoaded)
                                adcpMeasurement.LoadSamples();
                        });
                    }
                    // All four exporters are constructed in one dispatcher call, and their exports
                    // then run on the pool thread.
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        exporterVelocity = new AsciiMovingBoatVelocityCellExporter(ViewModel);
                        exporterSnr = new AsciiMovingBoatSnrCellExporter(ViewModel);
                        exporter = new AsciiSummaryExporter(ViewModel);
                        exporterTransectSummary = new AsciiMovingBoatTransectSummaryExporter(ViewModel);
                    });

                    summaryList = exporter?.Export();

                    // ChangeExtension keeps folder and base name: with survey.dis chosen, the SNR
                    // file is survey.snr and the transect summary is survey.sum.
                    exporterSnr.ExportFile(Path.ChangeExtension(dialog.FileName, ".snr"));
                    exporterVelocity.ExportFile(dialog.FileName);
                    exporterTransectSummary.ExportFile(Path.ChangeExtension(dialog.FileName, ".sum"));
                });

                File.WriteAllLines(dialog.FileName, summaryList);
            }
            catch (Exception ex)
            {
                // An exception from any exporter or from the write ends up here and is shown as
                // plain text in a standard message box.
                MessageBox.Show(ex.Message);
                successfulExport = false;
                
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }
            
            if (successfulExport == true)
            {
                // The success message names the folder the files went to, taken from the chosen
                // path.
                await MessageBoxEx.ShowAsync(Window.GetWindow(this), Lang.Common_AllAsciiFilesExportedSuccessfully + "\n\n" + Path.GetDirectoryName(dialog.FileName));
            }
        }

        private void AgliaExport(object? sender, RoutedEventArgs e)
        {
            // Passes exportAll false to the shared Agila routine.
            ExportToAgila(false);
        }
        private void AgilaExportAll(object? sender, RoutedEventArgs e)
        {
            // Passes exportAll true to the shared Agila routine.
            ExportToAgila(true);
        }
        /// <summary>
        /// Mirrors the Matlab routine: the drop-down is closed, AgilaExporter chooses the path and
        /// writes, and a null result ends the handler silently.
        /// </summary>
        private async void ExportToAgila(bool exportAll)
        {
            _exportDropDownButton.IsChecked = false;

            // Existing files are not skipped; there is no intermediate mode argument here.
            var exportedPath = await AgilaExporter.ExportToAgila(Window.GetWindow(this), ViewModel, exportAll, skipFilesThatArePresent: false);

            if (exportedPath == null)
                return;

            var messageText = $"{Lang.Wpf_Main_ToolBar_AgilaExportSuccessfullySavedTo}: \r\n{exportedPath}";
            await MessageBoxEx.ShowAsync(Window.GetWindow(this), messageText);
        }
    }
}
