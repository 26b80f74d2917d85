/*
 * Exports .ft data files to CSV. On OK the dialog saves the view-model settings, asks for one or
 * more source files, then asks for an output folder that starts at the first file's folder, and
 * runs the export on a background thread. That thread writes four CSV files (dat, sum, ctl, dis)
 * for each source file, reports each file's successes and failures in message boxes, and pushes
 * progress to the view model through the dispatcher. When the thread finishes it closes the dialog
 * on the UI thread. Cancelling either picker leaves the dialog open and writes nothing.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TalteVan.Framework.Data;
using TalteVan.Framework.Export;
using TalteVan.Localization;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.UI.Mvvm.SharedModels;

namespace TalteVan.UI.Views.Export.Options
{
    /// <summary>
    /// Interaction logic for ExportDialog.xaml
    /// </summary>
    public partial class ExportDialog : SmartDialogWithModelBase<ExportDialogModel>
    {
        public ExportDialog() : base()
        {
            InitializeComponent();
            Loaded += (sender, e) => { };

            ViewModel = new ExportDialogModel();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveSettings();
            // The first filter entry matches both extensions, and the other two entries match one
            // extension each.
            OpenFileDialog dlg = new OpenFileDialog()
            {
                FileName = "",
                DefaultExt = ".ft",
                Filter = Lang.PC_OpenFile_AllFiles + "|*.ft;*.ft.edited|" + Lang.PC_Export_FilterDescriptor + "|*.ft|" + Lang.PC_Export_FtEditedDescriptor + "|*.ft.edited",
                Multiselect = true,
            };

            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // A true result means at least one file was picked, so FileNames[0] exists.
                var defaultSelectedPath = Path.GetDirectoryName(dlg.FileNames[0]);
                var outputDirectory = GetOutputDirectory(defaultSelectedPath);
                
                if (!string.IsNullOrEmpty(outputDirectory))
                {
                    // Both options are copied into locals here on the UI thread, so the worker
                    // uses the values they had when OK was pressed.
                    var isEnglishExportSelected = ViewModel.IsEnglishExportSelected;
                    var isShowHeadersSelected = ViewModel.IsShowHeadersSelected;

                    ViewModel.IsProcessing = true;
                    var exportThread = new Thread(() =>
                    {
                        ExportSelectedFiles(outputDirectory, dlg.FileNames, isShowHeadersSelected, isEnglishExportSelected);
                        // Close has to run on the UI thread, so it is marshalled through the
                        // dispatcher after every file has been processed.
                        AppContext.Dispatcher.Invoke(() =>
                        {
                            Close();
                        });
                    });
                    exportThread.Start();
                }
            }
        }   

        /// <summary>
        /// Walks the source files in order and writes four CSV outputs for each one from a single
        /// loaded DataFileComplete.
        /// </summary>
        private void ExportSelectedFiles(string outputDirectory, string[] fileNames,
            bool isShowHeadersSelected, bool isEnglishExportSelected)
        {
            for (int fileCount = 0; fileCount < fileNames.Length; fileCount++)
            {
                var fileName = fileNames[fileCount];
                var savePath = outputDirectory + Path.DirectorySeparatorChar + Path.GetFileName(fileName);
                // Path.GetFileName keeps the extension. For example, an output folder of C:\out
                // and a source of a.ft give C:\out\a.ft, and the outputs become
                // C:\out\a.ft.dat.csv and so on.
                var savePathWithoutExtension = Path.GetDirectoryName(savePath) + Path.DirectorySeparatorChar + Path.GetFileName(savePath);

                // These are reset on every iteration, so each summary message covers the outputs
                // of one source file.
                var fileExportsSucceeded = "";
                var fileExportsFailed = "";
                var dataFileComplete = new DataFileComplete(fileName);
                var dataFile = dataFileComplete.GetDataFile();

                // Each write has its own try block, so one failing output shows its error and is
                // recorded as failed while the remaining outputs are still attempted.
                try
                {
                    // The language flag is passed negated, so true means a non-English export.
                    WriteDat2.WriteFile(savePathWithoutExtension + ".dat.csv", dataFile, dataFileComplete.GetPointMeasurementDetails, isShowHeadersSelected, !isEnglishExportSelected);
                    fileExportsSucceeded = fileExportsSucceeded + Path.GetFileName(savePathWithoutExtension + ".dat.csv") + "\n";
                }
                catch (Exception e)
                {
                    fileExportsFailed = fileExportsFailed + Path.GetFileName(savePathWithoutExtension + ".dat.csv") + "\n";
                    MessageBox.Show(e.Message, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    WriteSum2.WriteFile(savePathWithoutExtension + ".sum.csv", dataFile, isShowHeadersSelected, !isEnglishExportSelected);
                    fileExportsSucceeded = fileExportsSucceeded + Path.GetFileName(savePathWithoutExtension + ".sum.csv") + "\n";
                }
                catch (Exception e)
                {
                    fileExportsFailed = fileExportsFailed + Path.GetFileName(savePathWithoutExtension + ".sum.csv") + "\n";
                    MessageBox.Show(e.Message, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    // Unlike the other three writers, the ctl writer takes no headers flag.
                    WriteCtl2.WriteFile(savePathWithoutExtension + ".ctl.csv", dataFile, dataFileComplete.GetPointMeasurementDetails, !isEnglishExportSelected);
                    fileExportsSucceeded = fileExportsSucceeded + Path.GetFileName(savePathWithoutExtension + ".ctl.csv") + "\n";
                }
                catch (Exception e)
                {
                    fileExportsFailed = fileExportsFailed + Path.GetFileName(savePathWithoutExtension + ".ctl.csv") + "\n";
                    MessageBox.Show(e.Message, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    WriteDis2.WriteFile(savePathWithoutExtension + ".dis.csv", dataFile, dataFileComplete.GetPointMeasurementDetails, isShowHeadersSelected, !isEnglishExportSelected);
                    fileExportsSucceeded = fileExportsSucceeded + Path.GetFileName(savePathWithoutExtension + ".dis.csv") + "\n";
                }
                catch (Exception e)
                {
                    fileExportsFailed = fileExportsFailed + Path.GetFileName(savePathWithoutExtension + ".dis.csv") + "\n";
                    MessageBox.Show(e.Message, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // Progress is sent after a file is finished, using its zero-based index. With 4
                // files the values sent are 0, 25, 50 and 75.
                SetProgressOnNewThread((fileCount * 100) / fileNames.Length);

                // Any recorded name plus its newline makes the length greater than 1, so this
                // branch means at least one output was written.
                if (fileExportsSucceeded.Length > 1)
                {
                    MessageBox.Show(Lang.PC_Export_FilesExportedSuccessfully + ":\n\n" + fileExportsSucceeded, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Information);   
                }
                else
                {
                    MessageBox.Show(Lang.PC_Export_FilesDidNotExport, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);   
                }

                if (fileExportsFailed.Length > 1)
                {
                    MessageBox.Show(Lang.PC_Export_FileExportsFailed + ":\n\n" + fileExportsFailed, Lang.PC_Export_Title,
                        MessageBoxButton.OK, MessageBoxImage.Warning);   
                }
            }
        }

        /// <summary>
        /// Returns the chosen folder, or null when the user cancels, in which case the caller skips
        /// the export.
        /// </summary>
        private string GetOutputDirectory(string defaultSelectedPath)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = Lang.PC_Export_SelectDirectory,
                SelectedPath = defaultSelectedPath,
            };
            System.Windows.Forms.DialogResult dialogResult = fbd.ShowDialog();
            
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                return fbd.SelectedPath;
            }

            return null;
        }
        /// <summary>
        /// Reads the current ProgressPercent on the UI thread and adds the increment to it; the
        /// return value is always 0.
        /// </summary>
        private int IncrementProgressOnNewThread(int progressIncrement)
        {
            AppContext.Dispatcher.Invoke(() =>
            {
                var progress = ViewModel.ProgressPercent;
                ViewModel.UpdateProgress(progress + progressIncrement);
            });

            return 0;
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the calling worker thread until the UI thread has applied the
        /// new progress value.
        /// </summary>
        private void SetProgressOnNewThread(int progress)
        {
            AppContext.Dispatcher.Invoke(() => { ViewModel.UpdateProgress(progress); });
        }
    }
}
