/*
 * Handles the ribbon commands of the data management view: exporting the displayed samples to CSV,
 * exporting per-beam profile data to a set of CSV files, computing summary statistics,
 * recalculating flow, exporting to MATLAB, and opening or clearing IQ data files. Each handler
 * reads its inputs from the DataManagementViewModel behind the tab, mainly DisplayDataSet,
 * SelectedFiles, the field selection list and AppContext. Most handlers check the selection first
 * and show a warning and return when it does not fit. The CSV exports gather rows as strings and
 * write them as ASCII when every line allows it, otherwise as UTF-8. Failures in the export and
 * recalculation handlers go to GlobalUtilities.HandleCommonExceptionTypes and are rethrown when it
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Divelements.SandRibbon;
using Talrarel.BusinessLogic.Devices;
using Talrarel.BusinessLogic.Export;
using Talrarel.BusinessLogic.FileStorage;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Framework.Units;
using Talrarel.UI.Dialogs.RecalculateFlow;
using Point = System.Windows.Point;
using Vector = System.Windows.Vector;

namespace Talrarel.UI.Views.DataManagement
{
	/// <summary>
	/// Interaction logic for DataManagementRibbonTab.xaml
	/// </summary>
	public sealed partial class DataManagementRibbonTab : MvvmRibbonTab<DataManagementViewModel>
	{
		public DataManagementRibbonTab()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Resetting the sort only schedules a refresh of the display data set on the view model;
		/// this handler keeps no sort state of its own.
		/// </summary>
		private void ResetSorting(object sender, RoutedEventArgs e)
		{
            ViewModel.ScheduleUpdateDisplayDataSet();
		}

        /// <summary>
        /// Writes the rows of DisplayDataSet, in time order, to a user-chosen CSV file, with one
        /// column per element of each field ticked in the field list. Both guards must pass before
        /// the save dialog opens: there must be samples to export, and the table must be visible.
        /// </summary>
        private void Export(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null data set and an empty one are treated alike; both stop the export with
                // the same warning.
                if (ViewModel.DisplayDataSet == null || !ViewModel.DisplayDataSet.SamplesOrderedByTime.Any())
                {
                    MessageBox.Show(
                        Window.GetWindow(this),
                        Lang.WarningMessage_SelectExportFiles,
                        GlobalConstants.MessageBoxCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    return;
                }

                if (!ViewModel.IsTableVisible)
                {
                    MessageBox.Show(
                        Window.GetWindow(this),
                        Lang.WarningMessage_SelectExportFields,
                        GlobalConstants.MessageBoxCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    return;
                }

                // The suggested name and folder come from the first sample in file order, so the
                // dialog opens next to that sample's source file; indexing element 0 relies on the
                // guard above having found samples.
                var fileSelector = new SaveFileDialog
                                       {
                                           FileName = ViewModel.DisplayDataSet.SamplesOrderedByFile[0].FileName,
                                           InitialDirectory = System.IO.Path.GetDirectoryName(ViewModel.DisplayDataSet.SamplesOrderedByFile[0].DeviceFileData.FilePath),
                                           Filter = Lang.Common_CsvFile + " (*.csv)|*.csv"
                                       };

                // ShowDialog returns a nullable bool, so any result other than true, including
                // closing the dialog, ends the export without writing.
                if (fileSelector.ShowDialog(Window.GetWindow(this)) != true)
                {
                    return;
                }

                // Prepare spreadsheet header record array
                var spreadsheetRecordHeader = new[]
                {
                   string.Join(",",
                               ViewModel
                               .SortedForDisplayDataGridFieldsAll
                               .Where(field => field.IsSelected)
                               .SelectMany(
                                   f => Enumerable.Range(0, f.DisplayField.ElementCount).Select(
                                        elementIndex => CommonUtilities.Quote(f.DisplayField.GetDisplayNameWithUnits(elementIndex))))
                       )
                };

                // Prepare spreadsheet data record array
                var samplesExported = ViewModel.DisplayDataSet.SamplesOrderedByTime;
                // Each data row walks the same selected fields in the same order as the header and
                // expands each field into ElementCount values, so column n of every row lines up
                // with header column n; a field with ElementCount 3 yields three adjacent columns.
                // Header names are quoted with CommonUtilities.Quote, while values are used as
                // DisplayFields.GetExportString returns them. The Select is lazy, so rows are
                // built only when the sequence is enumerated.
                var spreadsheetRecordData = samplesExported.Select(sample => string.Join(",",
                                                  ViewModel
                                                  .SortedForDisplayDataGridFieldsAll
                                                  .Where(field => field.IsSelected)
                                                  .SelectMany(
                                                      f => Enumerable.Range(0, f.DisplayField.ElementCount).Select(
                                                          elementIndex => DisplayFields.GetExportString(sample, f.DisplayField, elementIndex)))
                                                  )
                );

                // The single header line comes first and the data rows follow. Because this
                // sequence is deferred, the ASCII check in the write call and the write itself
                // each enumerate it, so every row string is built once for the check and once for
                // the write.
                var spreadsheetRecords = spreadsheetRecordHeader.Concat(spreadsheetRecordData);

                // Write the spreadsheet file as ASCII if no special characters are being used
                File.WriteAllLines(
                    fileSelector.FileName,
                    spreadsheetRecords,
                    spreadsheetRecords.All(line => CommonUtilities.CanEncodeToAscii(line)) ? Encoding.ASCII : Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // When HandleCommonExceptionTypes returns false, the bare throw rethrows the
                // exception with its original stack trace; when it returns true, the handler
                // simply ends.
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the profile data of one selected file into several CSV files that share a chosen
        /// base name, one file per profile quantity. The checks run in order: the file scan must be
        /// finished, exactly one file must be selected, that file must have the elite option unless
        /// service mode is on, and the display data set must hold samples.
        /// </summary>
        private void ProfileExport(object sender, RoutedEventArgs e)
        {
            // Returns silently while the file scan is still running; no warning is shown for this
            // case.
            if (!ViewModel.IsFileScanFinished)
            {
                return;
            }

            // Zero selected files and several selected files both get this warning.
            if (ViewModel.SelectedFiles.Count != 1)
            {
                MessageBox.Show(
                   Window.GetWindow(this),
                   Lang.WarningMessage_ProfileExportSingleIqFile,
                   GlobalConstants.MessageBoxCaption,
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);

                return;
            }

            // Service mode overrides the elite-option requirement, so a standard file can still be
            // profile-exported in service mode.
            if (!ViewModel.SelectedFiles[0].FileInfo.IsEliteOptionEnabled && !ViewModel.AppContext.IsServiceModeEnabled)
            {
                MessageBox.Show(
                   Window.GetWindow(this),
                   Lang.WarningMessage_ProfileExportIqStandard,
                   GlobalConstants.MessageBoxCaption,
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return;
            }

            if (ViewModel.DisplayDataSet == null || !ViewModel.DisplayDataSet.SamplesOrderedByTime.Any())
            {
                MessageBox.Show(
                   Window.GetWindow(this),
                   Lang.WarningMessage_SelectSingleIQPlusFile,
                   GlobalConstants.MessageBoxCaption,
                   MessageBoxButton.OK,
                   MessageBoxImage.Exclamation);
                return;
            }

            // The all-files filter is used because the chosen name is only a base; the suffixes
            // added below supply the .csv extension.
            var fileSelector = new SaveFileDialog
            {
                FileName = ViewModel.DisplayDataSet.SamplesOrderedByFile[0].FileName,
                InitialDirectory = System.IO.Path.GetDirectoryName(ViewModel.DisplayDataSet.SamplesOrderedByFile[0].DeviceFileData.FilePath),
                Filter = Lang.Common_AllFiles + " (*.*)|*.*"
            };

            if (fileSelector.ShowDialog(Window.GetWindow(this)) != true)
            {
                return;
            }

            // The export setting decides whether every cell of a profile is written or only the
            // cells the exporter reports as good; it applies to every file written below.
            var allCells = AppSettings.ProfileDataExport == ProfileDataExport.AllCells;

            // The elite flag here is read from the first sample's DeviceFileData, not from the
            // selected file's FileInfo used in the guard above. In this branch the velocity, SNR,
            // standard deviation and beam velocity files are written, plus correlation and signal
            // strength in service mode, which makes six files. A chosen name "run" gives
            // "run_VEL.csv", "run_SNR.csv" and so on.
            if (ViewModel.AppContext.IsServiceModeEnabled || ViewModel.DisplayDataSet.SamplesOrderedByFile[0].DeviceFileData.IsEliteOptionEnabled)
            {
                // The last argument is true for XZ velocity, standard deviation and beam velocity
                // and false for SNR, correlation and signal strength; it is passed through to the
                // exporter's GetProfileData.
                ExportProfileData(fileSelector.FileName + "_VEL.csv", "XZ Velocity", ProfileDisplayFields.VelocityXyz, allCells, ViewModel.AppContext.IsServiceModeEnabled, true);
                ExportProfileData(fileSelector.FileName + "_SNR.csv", "SNR", ProfileDisplayFields.Snr, allCells, ViewModel.AppContext.IsServiceModeEnabled, false);
                if (ViewModel.AppContext.IsServiceModeEnabled)
                {
                    ExportProfileData(fileSelector.FileName + "_CORR.csv", "Correlation", ProfileDisplayFields.Correlation, allCells, ViewModel.AppContext.IsServiceModeEnabled, false);
                    ExportProfileData(fileSelector.FileName + "_AMP.csv", "Signal Strength", ProfileDisplayFields.SignalStrength, allCells, ViewModel.AppContext.IsServiceModeEnabled, false);
                }
                ExportProfileData(fileSelector.FileName + "_STDDEV.csv", "Velocity Standard Deviation", ProfileDisplayFields.VelocityStandardDeviation, allCells, ViewModel.AppContext.IsServiceModeEnabled, true);
                ExportProfileData(fileSelector.FileName + "_VELBEAM.csv", "Beam Velocity", ProfileDisplayFields.VelocityBeam, allCells, ViewModel.AppContext.IsServiceModeEnabled, true);
            }
            else
            {
                // Only the SNR file is written when neither service mode nor the elite flag on the
                // device data is set.
                ExportProfileData(fileSelector.FileName + "_SNR.csv", "SNR", ProfileDisplayFields.Snr, allCells, ViewModel.AppContext.IsServiceModeEnabled, false);
            }
        }

        /// <summary>
        /// Writes one profile quantity for every displayed sample to fileName in two passes over
        /// DisplayDataSet.SamplesOrderedByTime. The first pass asks the exporter for each sample's
        /// profile only to find the largest cell count, which fixes the column count. The second
        /// pass asks again for each sample and writes one row per usable sample. statusMessage only
        /// fills the busy text. Rows are built in one reused string array of fixed length, so every
        /// joined row has as many fields as the header.
        /// </summary>
        private void ExportProfileData(string fileName, string statusMessage, ProfileDisplayField profileField, bool allCells, bool isServiceModeEnabled, bool isVelocity)
        {
            try
            {
                var profileExporter = new ProfileExporter();

                // OpenExportFile is given the source path of the first sample in time order. If it
                // fails, the method returns without writing, and the finally block still calls
                // ClearBusy even though SetBusy has not run yet.
                if (!profileExporter.OpenExportFile(ViewModel.DisplayDataSet.SamplesOrderedByTime[0].DeviceFileData.FilePath))
                {
                    return;
                }

                // Update the status bar
                var message = string.Format(Lang.BusyMessage_Exportingprofiledata, statusMessage);
                ViewModel.AppContext.SetBusy(message);

                // Get the maximum number of cells per profile
                var samples = ViewModel.DisplayDataSet.SamplesOrderedByTime.Count;
                var maximumCells = 0;
                // SNR is requested as its own derived data type; every other profile field,
                // including correlation, signal strength and standard deviation, is requested with
                // the VelocityXyz type.
                var profileDataType = profileField == ProfileDisplayFields.Snr ? ProfileDerivedData.DerivedDataType.Snr : ProfileDerivedData.DerivedDataType.VelocityXyz;

                for (int index = 0; index < samples; index++)
                {
                    var fileData = ViewModel.DisplayDataSet.SamplesOrderedByTime[index].DeviceFileData;
                    var sampleIndex = ViewModel.DisplayDataSet.SamplesOrderedByTime[index].SampleIndex;
                    // FistSubsampleIndex maps a sample's index within its file to its first
                    // subsample; -1 marks a sample without one, and such samples are skipped in
                    // both passes, so they add no row.
                    var subsampleIndex = fileData.FistSubsampleIndex[sampleIndex];
                    if (subsampleIndex == -1)
                    {
                        continue;
                    }

                    // The boolean array has one entry per field in ProfileFields.AllProfileFields
                    // and is true only where the field equals the requested NativeField. When
                    // NativeField is null, no entry matches and the following argument is false. A
                    // false return from GetProfileData skips the sample.
                    if (!profileExporter.GetProfileData(
                        subsampleIndex,
                        fileData,
                        profileDataType,
                        ProfileFields.AllProfileFields.Select(f => f == profileField.NativeField).ToArray(),
                        profileField.NativeField != null,
                        profileField.FieldIndex,
                        isServiceModeEnabled,
                        isVelocity))
                    {
                        continue;
                    }

                    var data = profileExporter.Data;

                    if (data == null)
                    {
                        continue;
                    }

                    var invalid = false;
                    // Only the first four beam arrays are checked, and the sample counts as
                    // invalid if any of them is empty. Passing this check is what lets the second
                    // pass read the first point of beams 0 and 2 for the cell starts, provided the
                    // exporter returns at least three beams.
                    for (var i = 0; i < data.Length; i++)
                    {
                        if (i == 4)
                        {
                            break;
                        }
                        if (data[i].Length == 0)
                        {
                            invalid = true;
                            break;
                        }
                    }
                    if (invalid)
                    {
                        continue;
                    }

                    // With all cells, the column count follows the longest of the first four beam
                    // arrays; otherwise it follows the largest good-cell count the exporter
                    // reports. Example: beams of 20, 20, 18 and 18 cells with good counts 12, 12,
                    // 10 and 10 give 20 cell groups with all cells and 12 with good cells only.
                    if (allCells)
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (i == 4)
                            {
                                break;
                            }
                            maximumCells = Math.Max(maximumCells, data[i].Length);
                        }
                    }
                    else
                    {
                        foreach (var goodCell in profileExporter.GoodCells)
                        {
                            maximumCells = Math.Max(maximumCells, goodCell);
                        }
                    }
                }

                // The fixed header has eight sample and beam-setting columns plus four cell size
                // and cell start columns, 12 in all. Service mode adds six more, for pulse
                // separation, ambiguity velocity and ping counts, which gives 18.
                const int FIXED_HEADER_LENGTH = 12;
                const int SERVICE_MODE_HEADER_LENGTH = 18;
                const int ELEMENT_HEADERS = 6;
                var headerLength = FIXED_HEADER_LENGTH;
                if (isServiceModeEnabled)
                {
                    headerLength = SERVICE_MODE_HEADER_LENGTH;
                }
                // Each cell contributes six columns: center location, element 0, element 1, skew
                // location, element 2 and element 3. With 20 cells and service mode off, the array
                // has 20 * 6 + 12 = 132 entries. The same array is reused later as the buffer for
                // every data row.
                var header = new string[maximumCells * ELEMENT_HEADERS + headerLength];
                var exportLines = new List<string>();

                // Print the header row
                var index1 = 0;
                // index1 always points at the slot just written, and each later assignment
                // pre-increments it, so the header fills slots 0 to headerLength - 1 before the
                // cell loop.
                header[index1] = "Sample Number";
                header[++index1] = "Sample Time";
                header[++index1] = "Blanking Distance (Center) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Blanking Distance (Skew) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Pulse Length (Center) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Pulse Length (Skew) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Ping Method (Center)";
                header[++index1] = "Ping Method (Skew)";
                // These six service-mode columns sit between the ping methods and the cell
                // geometry, matching where the data rows write the same values.
                if (isServiceModeEnabled)
                {
                    header[++index1] = "Pulse Separation (Center) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                    header[++index1] = "Pulse Separation (Skew) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                    header[++index1] = "Ambiguity Velocity (Center) (" + PresentationConstants.VelocityUnitAbbreviation + ")";
                    header[++index1] = "Ambiguity Velocity (Skew) (" + PresentationConstants.VelocityUnitAbbreviation + ")";
                    header[++index1] = "Number of Pings (Center)";
                    header[++index1] = "Number of Pings (Skew)";
                }
                header[++index1] = "Cell Size (Center) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Cell Start (Center) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Cell Size (Skew) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                header[++index1] = "Cell Start (Skew) (" + PresentationConstants.LengthUnitAbbreviation + ")";

                // Column names number the cells from 1. The element names come from
                // profileField.ElementNames indexes 0 to 3, so the field must provide at least
                // four. A unit suffix in brackets is added only when the field has a Unit;
                // otherwise a single space follows the name.
                for (var cellIndex = 0; cellIndex < maximumCells; cellIndex++)
                {
                    var cellNumber = cellIndex + 1;
                    header[++index1] = "Cell" + cellNumber + " Location (Center) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                    var unit = profileField.Unit == null ? " " : " (" + profileField.Unit.Abbreviation + ")";
                    header[++index1] = "Cell" + cellNumber + " " + profileField.DisplayName + "." + profileField.ElementNames[0] + unit;
                    header[++index1] = "Cell" + cellNumber + " " + profileField.DisplayName + "." + profileField.ElementNames[1] + unit;
                    header[++index1] = "Cell" + cellNumber + " Location (Skew) (" + PresentationConstants.LengthUnitAbbreviation + ")";
                    header[++index1] = "Cell" + cellNumber + " " + profileField.DisplayName + "." + profileField.ElementNames[2] + unit;
                    header[++index1] = "Cell" + cellNumber + " " + profileField.DisplayName + "." + profileField.ElementNames[3] + unit;
                }

                // The header line is queued, not written. It reaches the file together with the
                // first data row, so if no sample produces a row, the file is never created.
                exportLines.Add(String.Join(",", header));
                // isFileCreated chooses between creating the file with WriteAllLines and appending
                // with AppendAllLines; it turns true after the first write.
                var isFileCreated = false;

                // Print the data rows
                for (int sampleIndex = 0; sampleIndex < samples; ++sampleIndex)
                {
                    // Resetting index1 makes each row overwrite the shared array from slot 0;
                    // slots a row does not reach keep whatever the previous row or the header left
                    // there.
                    index1 = 0;
                    var fileData = ViewModel.DisplayDataSet.SamplesOrderedByTime[sampleIndex].DeviceFileData;
                    var configSampleIndex = ViewModel.DisplayDataSet.SamplesOrderedByTime[sampleIndex].SampleIndex;
                    var profileFieldMultiplier = profileField.Unit;
                    // The same skip rules as in the first pass apply: no first subsample, a false
                    // GetProfileData, null Data, or an empty beam among the first four each drop
                    // the sample, and no row is written for it.
                    var subsampleIndex = fileData.FistSubsampleIndex[configSampleIndex];
                    if (subsampleIndex == -1)
                    {
                        continue;
                    }

                    if (!profileExporter.GetProfileData(
                        subsampleIndex,
                        fileData,
                        profileDataType,
                        ProfileFields.AllProfileFields.Select(f => f == profileField.NativeField).ToArray(),
                        profileField.NativeField != null,
                        profileField.FieldIndex,
                        isServiceModeEnabled,
                        isVelocity))
                    {
                        continue;
                    }

                    var data = profileExporter.Data;
                    // Beams supplies per-beam settings such as blanking distance, pulse length and
                    // ping method; indexes 0 and 2 fill the center and skew columns throughout the
                    // row. GoodCells holds a good-cell count per beam and limits the written cells
                    // when not all cells are exported.
                    var beams = profileExporter.Beams;
                    var goodCellCount = profileExporter.GoodCells;
                    if (data == null)
                    {
                        continue;
                    }

                    var invalid = false;
                    for (var i = 0; i < data.Length; i++)
                    {
                        if (i == 4)
                        {
                            break;
                        }
                        if (data[i].Length == 0)
                        {
                            invalid = true;
                            break;
                        }
                    }
                    if (invalid)
                    {
                        continue;
                    }

                    // Cell sizes come from the beam settings, while the cell starts come from the
                    // Y of the first point of beams 0 and 2; each start is then treated as the
                    // start of that beam's first cell when cell locations are computed below.
                    double cellSize = beams[0].CellSize, cs_center = CellStartCenterInM(data), skewCellSize = beams[2].CellSize, cs_skew = CellStartSkewInM(data);

                    // Sample number and time are formatted with the invariant culture, so these
                    // columns do not depend on the machine's regional settings.
                    header[index1] = ViewModel.DisplayDataSet.SamplesOrderedByTime[sampleIndex].SampleNumber.ToString(CultureInfo.InvariantCulture);
                    header[++index1] = ViewModel.DisplayDataSet.SamplesOrderedByTime[sampleIndex].SampleTime.ToString(NumberFormatInfo.InvariantInfo);
                    header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[0].BlankingDistance).ToString(CultureInfo.InvariantCulture);
                    header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[2].BlankingDistance).ToString(CultureInfo.InvariantCulture);
                    // A pulse length of zero is replaced in this column by the beam's cell size;
                    // the same rule applies to the skew beam below.
                    if (beams[0].PulseLength != 0)
                    {
                        header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[0].PulseLength).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[0].CellSize).ToString(CultureInfo.InvariantCulture);
                    }
                    if (beams[2].PulseLength != 0)
                    {
                        header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[2].PulseLength).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[2].CellSize).ToString(CultureInfo.InvariantCulture);
                    }

                    // Ping methods are written as two-letter codes: IC for incoherent, PC for
                    // pulse coherent, BB for broadband, and an empty field for any other value.
                    // Beam 0 fills the center column and beam 2 the skew column.
                    switch (beams[0].PingMethod)
                    {
                        case ProfileDataPerBeam.EPingMethod.Incoherent:
                            header[++index1] = "IC";
                            break;
                        case ProfileDataPerBeam.EPingMethod.PulseCoherent:
                            header[++index1] = "PC";
                            break;
                        case ProfileDataPerBeam.EPingMethod.Broadband:
                            header[++index1] = "BB";
                            break;
                        default:
                            header[++index1] = "";
                            break;
                    }
                    switch (beams[2].PingMethod)
                    {
                        case ProfileDataPerBeam.EPingMethod.Incoherent:
                            header[++index1] = "IC";
                            break;
                        case ProfileDataPerBeam.EPingMethod.PulseCoherent:
                            header[++index1] = "PC";
                            break;
                        case ProfileDataPerBeam.EPingMethod.Broadband:
                            header[++index1] = "BB";
                            break;
                        default:
                            header[++index1] = "";
                            break;
                    }

                    // These values are written only in service mode, in the same order as the six
                    // service-mode header columns. Ambiguity velocity is converted with the
                    // velocity unit and the separations with the length unit, while ping counts
                    // are written as plain numbers.
                    if (isServiceModeEnabled)
                    {
                        header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[0].PulseSeparation).ToString(CultureInfo.InvariantCulture);
                        header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(beams[2].PulseSeparation).ToString(CultureInfo.InvariantCulture);
                        header[++index1] = PresentationConstants.VelocityUnit.ConvertFromBaseUnit(beams[0].VelAmbiguity).ToString(CultureInfo.InvariantCulture);
                        header[++index1] = PresentationConstants.VelocityUnit.ConvertFromBaseUnit(beams[2].VelAmbiguity).ToString(CultureInfo.InvariantCulture);
                        header[++index1] = beams[0].Pings.ToString(CultureInfo.InvariantCulture);
                        header[++index1] = beams[2].Pings.ToString(CultureInfo.InvariantCulture);
                    }

                    // The four cell geometry columns are converted from base units to the
                    // presentation length unit just before the per-cell columns start.
                    header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(cellSize).ToString(CultureInfo.InvariantCulture);
                    header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(cs_center).ToString(CultureInfo.InvariantCulture);
                    header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(skewCellSize).ToString(CultureInfo.InvariantCulture);
                    header[++index1] = PresentationConstants.LengthUnit.ConvertFromBaseUnit(cs_skew).ToString(CultureInfo.InvariantCulture);

                    // For each cell index, the beam loop writes beam 0 as a location then a value,
                    // beam 1 as a value, beam 2 as a location then a value, and beam 3 as a value.
                    // That gives the header's six columns per cell when the exporter returns at
                    // least four beams; beams after the fourth are never written.
                    for (var cellIndex = 0; cellIndex < maximumCells; cellIndex++)
                    {
                        for (var beamIndex = 0; beamIndex < data.Length; beamIndex++)
                        {
                            if (beamIndex == 4)
                            {
                                break;
                            }

                            // Cell locations
                            if (beamIndex == 0)
                            {
                                // The location is the middle of the cell: the start, plus half a
                                // cell, plus the whole cells before it. Example: start 0.10, size
                                // 0.20 and cellIndex 2 give 0.10 + 0.10 + 0.40 = 0.60 in base
                                // units before conversion.
                                var cellStart = cs_center + cellSize / 2 + cellIndex * cellSize;
                                // Cells past the end of the beam array, or past its good-cell
                                // count in good-cells mode, get "#N/A" instead of a location. This
                                // way rows with fewer cells than maximumCells still fill every
                                // column.
                                if (allCells)
                                {
                                    header[++index1] = data[beamIndex] != null && cellIndex < data[beamIndex].Length ? PresentationConstants.LengthUnit.ConvertFromBaseUnit(cellStart).ToString(CultureInfo.InvariantCulture) : "#N/A";
                                }
                                else
                                {
                                    header[++index1] = data[beamIndex] != null && cellIndex < goodCellCount[beamIndex] ? PresentationConstants.LengthUnit.ConvertFromBaseUnit(cellStart).ToString(CultureInfo.InvariantCulture) : "#N/A";
                                }
                            }
                            if (beamIndex == 2)
                            {
                                // Same calculation as for the center beam, using the skew start
                                // and the skew cell size.
                                var cellStart = cs_skew + skewCellSize / 2 + cellIndex * skewCellSize;
                                if (allCells)
                                {
                                    header[++index1] = data[beamIndex] != null && cellIndex < data[beamIndex].Length ? PresentationConstants.LengthUnit.ConvertFromBaseUnit(cellStart).ToString(CultureInfo.InvariantCulture) : "#N/A";
                                }
                                else
                                {
                                    header[++index1] = data[beamIndex] != null && cellIndex < goodCellCount[beamIndex] ? PresentationConstants.LengthUnit.ConvertFromBaseUnit(cellStart).ToString(CultureInfo.InvariantCulture) : "#N/A";
                                }
                            }

                            // Actual data
                            var strCell = "#N/A";
                            // The value written is the X of the cell's point, converted from base
                            // units. The same bounds rule as for locations decides between a value
                            // and "#N/A".
                            if (allCells)
                            {
                                if (data[beamIndex] != null && cellIndex < data[beamIndex].Length)
                                {
                                    strCell = profileFieldMultiplier.ConvertFromBaseUnitOrNoUnit(data[beamIndex][cellIndex].X).ToString(CultureInfo.InvariantCulture);
                                }
                            }
                            else
                            {
                                if (data[beamIndex] != null && cellIndex < goodCellCount[beamIndex])
                                {
                                    strCell = profileFieldMultiplier.ConvertFromBaseUnitOrNoUnit(data[beamIndex][cellIndex].X).ToString(CultureInfo.InvariantCulture);
                                }
                            }
                            // double.NaN formatted with the invariant culture yields "NaN", which
                            // is replaced so that missing values read as "#N/A", like out-of-range
                            // cells.
                            if (strCell == "NaN")
                            {
                                strCell = "#N/A";
                            }
                            header[++index1] = strCell;
                        }
                    }
                    // After this join, exportLines holds either the header and this row, for the
                    // first row written, or only this row.
                    exportLines.Add(String.Join(",", header));

                    var exportLineEnumerable = exportLines;

                    // The encoding is chosen separately for each write. The first write covers the
                    // header and the first row, and later appends cover one row each, so a row may
                    // be appended as UTF-8 after earlier ones were written as ASCII.
                    if (!isFileCreated)
                    {
                        // Write the file as ASCII if no special characters are being used
                        File.WriteAllLines(
                            fileName,
                            exportLineEnumerable,
                            exportLineEnumerable.All(line => CommonUtilities.CanEncodeToAscii(line)) ? Encoding.ASCII : Encoding.UTF8);
                        isFileCreated = true;
                    }
                    else
                    {
                        // Write the file as ASCII if no special characters are being used
                        File.AppendAllLines(
                            fileName,
                            exportLineEnumerable,
                            exportLineEnumerable.All(line => CommonUtilities.CanEncodeToAscii(line)) ? Encoding.ASCII : Encoding.UTF8);
                    }

                    // Clearing after every write keeps exportLines from growing and keeps rows
                    // from being written more than once.
                    exportLines.Clear();
                }

                // CloseExportFile is reached only when no exception was thrown; an exception jumps
                // past it to the catch.
                profileExporter.CloseExportFile();
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    throw;
                }
            }
            finally
            {
                // ClearBusy runs on every exit path, including the early return and rethrown
                // exceptions, so the busy state set above does not stay on.
                ViewModel.AppContext.ClearBusy();
            }
        }

        /// <summary>
        /// Returns the Y of the first point of beam 0, which ExportProfileData uses as the start of
        /// the first center-beam cell; a null array gives -1.0. The call in ExportProfileData
        /// passes only arrays whose first four beams passed the non-empty check.
        /// </summary>
        private double CellStartCenterInM(Point[][] data)
        {
            if (data == null)
            {
                return -1.0;
            }
            var beam0 = data[0];
            var startCell = beam0[0].Y;
            return startCell;
        }

        /// <summary>
        /// Computes the cell size as the Y distance between the first two points of beam 0, which
        /// needs at least two points in that beam. Example: Y values 0.30 and 0.50 give 0.20.
        /// ExportProfileData takes its cell sizes from the beam settings instead.
        /// </summary>
        private double CellSizeCenterInM(Point[][] data)
        {
            if (data == null)
            {
                return -1.0;
            }
            var beam0 = data[0];
            var cellSize = beam0[1].Y - beam0[0].Y;
            return cellSize;
        }

        /// <summary>
        /// Skew counterpart of CellStartCenterInM, reading the first point of beam 2.
        /// </summary>
        private double CellStartSkewInM(Point[][] data)
        {
            if (data == null)
            {
                return -1.0;
            }
            var beam2 = data[2];
            var startCell = beam2[0].Y;
            return startCell;
        }

        /// <summary>
        /// Skew counterpart of CellSizeCenterInM, reading beam 2; it too needs at least two points
        /// in that beam.
        /// </summary>
        private double CellSizeSkewInM(Point[][] data)
        {
            if (data == null)
            {
                return -1.0;
            }
            var beam2 = data[2];
            var cellSize = beam2[1].Y - beam2[0].Y;
            return cellSize;
        }

        /// <summary>
        /// Shows summary statistics for the samples of a single file, optionally limited to a
        /// sample number range or a date range chosen in StatisticsInputEditor. It fills two
        /// tables. The first holds mean, standard deviation, minimum and maximum for each element
        /// of the non-volume fields shown in statistics, and the second holds start, end and
        /// delivered values for the volume fields. Both tables, the file name, and a line for the
        /// first and last used samples go to a modal StatisticsView.
        /// </summary>
        private void DataStatistics(object sender, RoutedEventArgs e)
        {
            // Check to make sure that at least one record was selected
            if (ViewModel.DisplayDataSet == null || !ViewModel.DisplayDataSet.SamplesOrderedByTime.Any())
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    Lang.WarningMessage_SelectStatisticsFiles,
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }
            var dataSet = ViewModel.DisplayDataSet;
            if (dataSet == null)
            {
                return;
            }

            // Check to make sure that only one record was selected
            if (dataSet.Files.Count > 1)
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    Lang.WarningMessage_SelectSingleStatisticsFile,
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return;
            }

            // The editor starts with the data set's sample number and time ranges; missing bounds
            // fall back to 0 or GlobalConstants.UswMinDate.
            var statisticsInputEditor = new StatisticsInputEditor(ViewModel.Resolver)
            {
                MinimumSampleNumber = dataSet.SampleNumberMin ?? 0,
                MaximumSampleNumber = dataSet.SampleNumberMax ?? 0,
                MinDateTime = dataSet.SampleTimeMin ?? GlobalConstants.UswMinDate,
                MaxDateTime = dataSet.SampleTimeMax ?? GlobalConstants.UswMinDate,
                Owner = Window.GetWindow(this)
            };

            if (statisticsInputEditor.ShowDialog() == false) // true if OK hit, cancel or x will be false
            {
                return;
            }

            // The samples option is tested before the date range option in every loop below, so
            // when both are checked only the sample number filter is applied. The values of an
            // option that is not checked are never read.
            bool useSamples = statisticsInputEditor.ViewModel.IsSelectedSamplesChecked;
            int minSampleNumber = useSamples ? statisticsInputEditor.MinimumSampleNumber : 0;
            int maxSampleNumber = useSamples ? statisticsInputEditor.MaximumSampleNumber : 0;
            bool useDateRange = statisticsInputEditor.ViewModel.IsSelectedDateRangeChecked;
            DateTime minDate = useDateRange ? statisticsInputEditor.MinDateTime : DateTime.Now;
            DateTime maxDate = useDateRange ? statisticsInputEditor.MaxDateTime : DateTime.Now;

            DataTable Measurement_Statistics = new DataTable();
            DataTable Statistics_Volumes = new DataTable();
            // Clear table 1
            Measurement_Statistics.Columns.Clear();
            Measurement_Statistics.Rows.Clear();

            // Clear table 2
            Statistics_Volumes.Columns.Clear();
            Statistics_Volumes.Rows.Clear();

            // The measurement table has a string field name followed by four double columns.
            DataColumn dc1 = new DataColumn("FieldName");
            DataColumn dc2 = new DataColumn("Mean");
            DataColumn dc3 = new DataColumn("StandardDeviation");
            DataColumn dc4 = new DataColumn("Minimum");
            DataColumn dc5 = new DataColumn("Maximum");

            dc1.DataType = System.Type.GetType("System.String");
            dc2.DataType = System.Type.GetType("System.Double");
            dc3.DataType = System.Type.GetType("System.Double");
            dc4.DataType = System.Type.GetType("System.Double");
            dc5.DataType = System.Type.GetType("System.Double");

            Measurement_Statistics.Columns.Add(dc1);
            Measurement_Statistics.Columns.Add(dc2);
            Measurement_Statistics.Columns.Add(dc3);
            Measurement_Statistics.Columns.Add(dc4);
            Measurement_Statistics.Columns.Add(dc5);

            // Start and last sample default to the first and last samples in file order, which is
            // what the summary line shows when no filter is used; with a filter, the loops below
            // overwrite them. Indexing at 0 and Count - 1 needs at least one sample in file order.
            var samplesInFile = dataSet.SamplesOrderedByFile.Count;
            int startSampleNumber = dataSet.SamplesOrderedByFile[0].SampleNumber;
            DateTime startSampleTime = dataSet.SamplesOrderedByFile[0].SampleTime;
            int lastSampleNumber = dataSet.SamplesOrderedByFile[samplesInFile - 1].SampleNumber;
            DateTime lastSampleTime = dataSet.SamplesOrderedByFile[samplesInFile - 1].SampleTime;

            // The returned array is indexed by FieldIndex and marks the non-system fields the
            // current display needs. A field is processed only when it is both flagged
            // ShowInStatistics and needed, and fields are taken in display-name order.
            var currentFieldsNeededForDisplay = ViewModel.GetCurrentNonSystemFieldsNeededForDisplay();
            foreach (var df in DisplayFields.AllDisplayFields
                                        .Where(f => f.ShowInStatistics && currentFieldsNeededForDisplay[f.FieldIndex])
                                        .OrderBy(f => f.DisplayName))
            {
                var numElements = df.ElementCount;

                for (var elementIndex = 0; elementIndex < numElements; elementIndex++)
                {
                    var dn = df.GetDisplayNameWithUnits(elementIndex);
                    var unit = df.Unit;
                    var fieldIndex = df.FieldIndex;
                    // Volume fields are left out of the measurement table and handled in the
                    // volume table below.
                    if (fieldIndex == DisplayFields.VolumeTotalField.FieldIndex ||
                        fieldIndex == DisplayFields.VolumePositiveField.FieldIndex ||
                        fieldIndex == DisplayFields.VolumeNegativeField.FieldIndex)
                    {
                        continue;
                    }
                    var selectedValues = new List<double>();
                    var selectedCount = 0;

                    // Every sample in file order is visited for each field element. A sample is
                    // skipped only when the active filter rejects it, so with no filter all
                    // samples are used.
                    for (var i = 0; i < dataSet.SamplesOrderedByFile.Count; i++)
                    {
                        // if user has chosen to evaluate based on samples
                        if (useSamples)
                        {
                            var ds = dataSet.SamplesOrderedByFile[i];
                            var sn = ds.SampleNumber;
                            if (sn < minSampleNumber || sn > maxSampleNumber)
                            {
                                continue;
                            }
                            // The first and last accepted samples set the start and end shown in
                            // the summary. This runs again for every field element, so the values
                            // that remain are those from the last element processed.
                            selectedCount++;

                            if (selectedCount == 1)
                            {
                                startSampleNumber = dataSet.SamplesOrderedByFile[i].SampleNumber;
                                startSampleTime = dataSet.SamplesOrderedByFile[i].SampleTime;
                            }

                            lastSampleNumber = dataSet.SamplesOrderedByFile[i].SampleNumber;
                            lastSampleTime = dataSet.SamplesOrderedByFile[i].SampleTime;
                        }
                        // else if user is evaluating based on date ranges
                        else if (useDateRange)
                        {
                            var ds = dataSet.SamplesOrderedByFile[i];
                            var sampleTime = ds.SampleTime;
                            // Milliseconds are dropped before comparing, so a sample at
                            // 12:00:05.750 compares as 12:00:05.000 and falls inside a range that
                            // ends at 12:00:05.
                            var sampleTimeWithoutMs = sampleTime.AddMilliseconds(-sampleTime.Millisecond);
                            if (sampleTimeWithoutMs < minDate || sampleTimeWithoutMs > maxDate)
                            {
                                continue;
                            }
                            selectedCount++;

                            if (selectedCount == 1)
                            {
                                startSampleNumber = dataSet.SamplesOrderedByFile[i].SampleNumber;
                                startSampleTime = dataSet.SamplesOrderedByFile[i].SampleTime;
                            }

                            lastSampleNumber = dataSet.SamplesOrderedByFile[i].SampleNumber;
                            lastSampleTime = dataSet.SamplesOrderedByFile[i].SampleTime;
                        }

                        // Values are converted from base units to the field's display unit before
                        // the statistics are taken, so mean, minimum and maximum are in the unit
                        // shown in the field name.
                        selectedValues.Add(unit.ConvertFromBaseUnitOrNoUnit(dataSet.SamplesOrderedByFile[i][df.FieldIndex, elementIndex]));
                    }

                    // If the filter leaves no samples for a field, the warning is shown and the
                    // whole method returns; no statistics view opens, even when earlier fields
                    // already produced rows.
                    if (selectedValues.Count == 0)
                    {
                        MessageBox.Show(
                            Window.GetWindow(this),
                            Lang.WarningMessage_SelectStatisticsRange,
                            GlobalConstants.MessageBoxCaption,
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                        return;
                    }

                    var mean = selectedValues.Average();
                    var standardDeviation = GetStandardDeviation(selectedValues);
                    var min = selectedValues.Min();
                    var max = selectedValues.Max();

                    DataRow dr = Measurement_Statistics.NewRow();
                    dr[dc1] = dn;
                    dr[dc2] = mean;
                    dr[dc3] = standardDeviation;
                    dr[dc4] = min;
                    dr[dc5] = max;

                    Measurement_Statistics.Rows.Add(dr);
                    selectedValues.Clear();
                }
            }

            // The volume table has a string name and three double columns: value at start, value
            // at end, and their difference.
            DataColumn dc1_2 = new DataColumn("VolumeName");
            DataColumn dc2_2 = new DataColumn("VolumeAtStart");
            DataColumn dc3_2 = new DataColumn("VolumeAtEnd");
            DataColumn dc4_2 = new DataColumn("VolumeDelivered");

            dc1_2.DataType = System.Type.GetType("System.String");
            dc2_2.DataType = System.Type.GetType("System.Double");
            dc3_2.DataType = System.Type.GetType("System.Double");
            dc4_2.DataType = System.Type.GetType("System.Double");

            Statistics_Volumes.Columns.Add(dc1_2);
            Statistics_Volumes.Columns.Add(dc2_2);
            Statistics_Volumes.Columns.Add(dc3_2);
            Statistics_Volumes.Columns.Add(dc4_2);

            foreach (var df in DisplayFields.AllDisplayFields
                                        .Where(f => f.ShowInStatistics && currentFieldsNeededForDisplay[f.FieldIndex])
                                        .OrderBy(f => f.DisplayName))
            {
                var numElements = df.ElementCount;

                for (var elementIndex = 0; elementIndex < numElements; elementIndex++)
                {
                    var unit = df.Unit;
                    var fieldIndex = df.FieldIndex;
                    var strName = "";
                    double valueAtStart = 0.0, valueAtEnd = 0.0, totalVolume = 0.0;
                    int startSample = 0, endSample = 0;

                    if (fieldIndex == DisplayFields.VolumeTotalField.FieldIndex ||
                        fieldIndex == DisplayFields.VolumePositiveField.FieldIndex ||
                        fieldIndex == DisplayFields.VolumeNegativeField.FieldIndex)
                    {
                        // startSample ends at the index one before the last sample whose number is
                        // at or below the minimum, clamped to 0, and endSample at the first sample
                        // at or above the maximum. Example: sample numbers 1 to 10 in order with a
                        // range of 3 to 7 give startSample 1 (sample 2) and endSample 6 (sample
                        // 7). If no sample reaches the maximum, endSample stays 0.
                        if (useSamples)
                        {
                            for (var i = 0; i < dataSet.SamplesOrderedByFile.Count; i++)
                            {
                                var ds = dataSet.SamplesOrderedByFile[i];
                                var sn = ds.SampleNumber;
                                if (sn <= minSampleNumber)
                                {
                                    startSample = i - 1;
                                    if (startSample == -1)
                                    {
                                        startSample = 0;
                                    }
                                }
                                if (sn >= maxSampleNumber)
                                {
                                    endSample = i;
                                    break;
                                }
                            }
                        }
                        else if (useDateRange)
                        {
                            // The date variant uses the same rule on millisecond-free sample
                            // times: startSample is one before the last sample at or before
                            // minDate, and endSample is the first sample at or after maxDate.
                            for (var i = 0; i < dataSet.SamplesOrderedByFile.Count; i++)
                            {
                                var ds = dataSet.SamplesOrderedByFile[i];
                                var sampleTime = ds.SampleTime;
                                var sampleTimeWithoutMs = sampleTime.AddMilliseconds(-sampleTime.Millisecond);
                                if (sampleTimeWithoutMs <= minDate)
                                {
                                    startSample = i - 1;
                                    if (startSample == -1)
                                    {
                                        startSample = 0;
                                    }
                                }
                                if (sampleTimeWithoutMs >= maxDate)
                                {
                                    endSample = i;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Without a filter, the end is the last sample in file order, and the
                            // start value comes from the recorded file's device state instead of
                            // from a sample.
                            endSample = dataSet.SamplesOrderedByFile.Count - 1;
                        }

                        strName = df.DisplayName;
                        if (useSamples || useDateRange)
                        {
                            // With a filter, the start value is read from the sample picked above,
                            // so the delivered volume is the change between the two chosen
                            // samples.
                            valueAtStart = unit.ConvertFromBaseUnitOrNoUnit(dataSet.SamplesOrderedByFile[startSample][df.FieldIndex, elementIndex]);
                        }
                        else
                        {
                            // RecordedFileInfo is built from the first file's path to read the
                            // volume totals stored in its device configuration. The total,
                            // positive or negative volume is matched to the field and then
                            // converted to the display unit, like the sample values.
                            var fileName = dataSet.Files[0].FilePath;
                            var deviceConfig = new RecordedFileInfo(fileName).DeviceConfiguration;
                            if (fieldIndex == DisplayFields.VolumeTotalField.FieldIndex)
                            {
                                valueAtStart = deviceConfig.IqState.VolumeTotal;
                            }
                            else if (fieldIndex == DisplayFields.VolumePositiveField.FieldIndex)
                            {
                                valueAtStart = deviceConfig.IqState.VolumePositive;
                            }
                            else if (fieldIndex == DisplayFields.VolumeNegativeField.FieldIndex)
                            {
                                valueAtStart = deviceConfig.IqState.VolumeNegative;
                            }
                            valueAtStart = unit.ConvertFromBaseUnitOrNoUnit(valueAtStart);
                        }

                        valueAtEnd = unit.ConvertFromBaseUnitOrNoUnit(dataSet.SamplesOrderedByFile[endSample][df.FieldIndex, elementIndex]);

                        // Delivered volume is end minus start. Example: 150.0 at the end and 120.0
                        // at the start give 30.0; a negative difference is kept as it is.
                        totalVolume = valueAtEnd - valueAtStart;

                        DataRow dr = Statistics_Volumes.NewRow();
                        dr[dc1_2] = strName;
                        dr[dc2_2] = valueAtStart;
                        dr[dc3_2] = valueAtEnd;
                        dr[dc4_2] = totalVolume;

                        Statistics_Volumes.Rows.Add(dr);
                    }
                }
            }

            // The summary line says whether the whole file or a subset was used; the first and
            // last used sample numbers and times follow it.
            string msgBoxMsg = Lang.DataStatistics_FullFile;
            if (useSamples || useDateRange)
            {
                msgBoxMsg = Lang.DataStatistics_SubsetFile;
            }

            // The sample time is appended with DateTime's default ToString, so its format follows
            // the current culture.
            var msgBoxStart = Lang.DataStatistics_FirstSample + " #" + startSampleNumber + ", " + startSampleTime;
            var msgBoxEnd = Lang.DataStatistics_LastSample + " #" + lastSampleNumber + ", " + lastSampleTime;

            var statisticsView = new StatisticsView(
                Measurement_Statistics,
                Statistics_Volumes,
                dataSet.SamplesOrderedByFile[0].FileName,
                dataSet.SamplesOrderedByFile[0].DeviceFileData.FilePath,
                msgBoxMsg,
                msgBoxStart,
                msgBoxEnd)
            {
                Owner = Window.GetWindow(this)
            };
            // ShowDialog blocks until the statistics window is closed; its result is not used.
            statisticsView.ShowDialog();
        }

        /// <summary>
        /// Computes the sample standard deviation: it takes the mean, sums the squared deviations,
        /// divides by n - 1 and takes the square root. Example: 2, 4 and 6 give a mean of 4,
        /// squared deviations 4, 0 and 4 summing to 8, 8 / 2 = 4, and a result of 2. With a single
        /// value the divisor is zero, and 0 / 0 in double arithmetic makes the result NaN.
        /// </summary>
        private static double GetStandardDeviation(List<double> selectedValues)
        {
            double ret = 0;
            double sum = 0;
            double sum1 = 0;

            var sampleSize = selectedValues.Count;

            for (var i = 0; i < sampleSize; i++)
            {
                sum += selectedValues[i];
            }

            var average = (sum / sampleSize);

            for (var i = 0; i < sampleSize; i++)
            {
                sum1 += Math.Pow((selectedValues[i] - average), 2);
            }

            ret = Math.Sqrt(sum1 / (sampleSize - 1));

            return ret;
        }

        /// <summary>
        /// Select-all always ticks standard and system fields. Elite fields are ticked only for
        /// plus users or in service mode, and service-mode fields only in service mode; when these
        /// are not allowed they are actively unticked. Fields of any other type keep their current
        /// selection.
        /// </summary>
        private void SelectAllClicked(object sender, RoutedEventArgs e)
        {
            foreach (var field in ViewModel.SortedForDisplayDataGridFieldsAll)
            {
                switch (field.DisplayField.FieldType)
                {
                    case FieldType.Standard:
                    case FieldType.System:
                        field.IsSelected = true;
                        break;
                    case FieldType.Elite:
                        field.IsSelected = ViewModel.IsPlusUser || ViewModel.AppContext.IsServiceModeEnabled;
                        break;
                    case FieldType.ServiceMode:
                        field.IsSelected = ViewModel.AppContext.IsServiceModeEnabled;
                        break;
                }
            }
        }

        /// <summary>
        /// Unticks every field, whatever its type.
        /// </summary>
        private void UnSelectAllClicked(object sender, RoutedEventArgs e)
        {
            foreach (var field in ViewModel.SortedForDisplayDataGridFieldsAll)
            {
                field.IsSelected = false;
            }
        }

        /// <summary>
        /// Opens the flow recalculation dialog for the single selected IQ file. It applies the same
        /// scan, count and elite-or-service-mode checks as the profile export, plus two checks on
        /// the recorded device configuration.
        /// </summary>
        private void RecalculateFlowButton(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsFileScanFinished)
            {
                return;
            }

            if (ViewModel.SelectedFiles.Count != 1)
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    Lang.WarningMessage_RecalculateFlowSingleIqFile,
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            if (!ViewModel.SelectedFiles[0].FileInfo.IsEliteOptionEnabled && !ViewModel.AppContext.IsServiceModeEnabled)
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    Lang.WarningMessage_RecalculateFlowIqStandard,
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            try
            {
                var fileSelection = ViewModel.SelectedFiles[0];
                // The file path is built from the downloaded-files folder and the file's relative
                // path, not taken from the display data set.
                var fileName = System.IO.Path.Combine(AppSettings.DownloadedFilesFolder, fileSelection.FileInfo.RelativePath);

                var deviceConfig = new RecordedFileInfo(fileName).DeviceConfiguration;
                string msg;

                // Recalculation is refused unless exactly one subsample profile was recorded; the
                // warning text includes the recorded count.
                if (deviceConfig.RecordSubsampleProfiles != 1)
                {
                    msg = String.Format(
                        Lang.WarningMessage_RecordOneProfileData,
                        deviceConfig.RecordSubsampleProfiles);

                    MessageBox.Show(
                        Window.GetWindow(this),
                        msg,
                        GlobalConstants.MessageBoxCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    return;
                }

                // A file whose configuration lacks the setup structure is also refused before the
                // dialog opens.
                if (!deviceConfig.HasSetupStructure)
                {
                    MessageBox.Show(
                        Window.GetWindow(this),
                        Lang.WarningMessage_NoHeaderStructure,
                        GlobalConstants.MessageBoxCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    return;
                }

                var recalculateView = new RecalculateFlowDialog(ViewModel.Resolver, fileName) { Owner = Window.GetWindow(this) };

                // Only a true dialog result leads to the selection toggle; cancelling or closing
                // the dialog leaves the selection alone.
                if (recalculateView.ShowDialog() == true)
                {
                    // Setting IsSelected to false and back to true leaves the file selected, but
                    // passes it through a deselect and a reselect, so whatever responds to its
                    // selection state runs again after the recalculation.
                    fileSelection.IsSelected = false;
                    fileSelection.IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Exports the single selected IQ file through MatlabExporter, with the same scan, count
        /// and elite-or-service-mode checks as the other profile commands. Progress reporting and
        /// abort checks go through the view model's ReportProgressAndCheckAbort.
        /// </summary>
        private void MatlabExport(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsFileScanFinished)
            {
                return;
            }

            if (ViewModel.SelectedFiles.Count != 1)
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    Lang.WarningMessage_MatlabExportSingleIqFile,
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return;
            }

            if (!ViewModel.SelectedFiles[0].FileInfo.IsEliteOptionEnabled && !ViewModel.AppContext.IsServiceModeEnabled)
            {
                MessageBox.Show(
                    Window.GetWindow(this),
                    Lang.WarningMessage_MatlabExportIqStandard,
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                var fileSelection = ViewModel.SelectedFiles[0];
                var fileName = System.IO.Path.Combine(AppSettings.DownloadedFilesFolder, fileSelection.FileInfo.RelativePath);
                ViewModel.AppContext.SetBusy(Lang.DataManagement_MatlabExport);
                try
                {
                    var operationStatusHandler = new OperationStatusHandler(ViewModel.ReportProgressAndCheckAbort);
                    // The shared profile export setting is passed here as a good-cells-only flag,
                    // which is true only when the setting is GoodCellsOnly.
                    var goodCellsOnly = AppSettings.ProfileDataExport == ProfileDataExport.GoodCellsOnly;
                    MatlabExporter.Export(fileName, ViewModel.AppContext.IsServiceModeEnabled, operationStatusHandler, goodCellsOnly);
                }
                finally
                {
                    // The inner finally clears the busy state before any message box appears,
                    // whether the export succeeded or threw. An exception then reaches the outer
                    // catch and skips the success message.
                    ViewModel.AppContext.ClearBusy();
                }
                // The message names the source path with its extension changed to .mat.
                MessageBox.Show(
                    Window.GetWindow(this),
                    String.Format(Lang.Common_Export_Success, System.IO.Path.ChangeExtension(fileName, ".mat")),
                    GlobalConstants.MessageBoxCaption,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Before switching to the beam check dialog, the handler records which data view was
        /// active and closes the current view and file. When a connection exists, it lowers the
        /// baud rate to 9600 if needed and disconnects.
        /// </summary>
        private void OpenBeamCheckFile(object sender, RoutedEventArgs e)
        {
            // LastDataViewWasDatabase is stored as the opposite of AreSelectedFilesDisplayed, so
            // it is true when the database view, not the selected-files view, was shown.
            AppSettings.LastDataViewWasDatabase = !ViewModel.AreSelectedFilesDisplayed;

            var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
            mainWindow.TryCloseCurrentView();
            ViewModel.AppContext.CloseFile();
            if (ViewModel.AppContext.Connection != null)
            {
                // Change baud rate back to 9600 if currently at higher baud rate
                if (mainWindow.ViewModel.AppContext.Connection.ChangeBaudRateTo9600())
                {
                    // Change description of connection
                    mainWindow.ViewModel.AppContext.ChangeConnectionDescription();
                }
                // Disconnect runs whether or not the baud rate had to change.
                ViewModel.AppContext.Disconnect();
            }

            mainWindow.OpenBeamCheckFileDialog();
        }

        /// <summary>
        /// Lets the user pick one or more .iq files and adds their names to the names of the files
        /// already selected. It saves that list as PreviouslyOpenFiles and reopens the data
        /// management view. Any exception shows its message in a plain message box.
        /// </summary>
        private void OpenIqFile(object sender, RoutedEventArgs e)
        {
            try
            {
                var filesList = new List<string>();
                if (ViewModel.SelectedFiles.Count > 0)
                {
                    // Existing selections are kept by name only. The list is not de-duplicated, so
                    // a file picked again is added a second time.
                    filesList = ViewModel.SelectedFiles.Select(f => f.Name).ToList();
                }
                var dialog = new OpenFileDialog
                {
                    Filter = Lang.Common_IqDataFile + "|*.iq",
                    Multiselect = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                };

                if (dialog.ShowDialog(Window.GetWindow(this)) != true)
                {
                    return;
                }

                foreach (string fileName in dialog.FileNames)
                {
                    // The variable extension holds the whole file name, and the test accepts any
                    // name containing ".iq" in any letter case, so "data.iq" and "DATA.IQ" both
                    // pass. The first rejected name shows a warning and returns before the
                    // settings change, so none of the picked files are added.
                    var extension = System.IO.Path.GetFileName(fileName);
                    if (extension != null && !extension.ToLower().Contains(".iq"))
                    {
                        MessageBox.Show(Window.GetWindow(this), Lang.WarningMessage_SelectedFileIsNotAnIqFile + "\r\r" + fileName,
                                        GlobalConstants.MessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }
                    filesList.Add(System.IO.Path.GetFileName(fileName));
                }

                // The list is wrapped in a ReadOnlyCollection before it is stored in the settings.
                AppSettings.PreviouslyOpenFiles = new ReadOnlyCollection<string>(filesList);
                // A FilesDatabase is constructed from the full paths of the picked files and is
                // not kept; the view is reopened only after it has been built.
                new FilesDatabase(dialog.FileNames);

                var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
                mainWindow.TryCloseCurrentView();
                mainWindow.OpenDataManagement();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ClearIqFilesFromView(object sender, RoutedEventArgs e)
        {
            // Only Yes clears the view; No and Cancel do nothing.
            var result = MessageBox.Show(Lang.DataManagement_ClearSelectedFilesFromView, GlobalConstants.MessageBoxCaption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // The selected-files cache is deleted and the data management view reopened.
                    // File.Delete does not throw when the file is already absent, while other IO
                    // errors land in the catch.
                    File.Delete(GlobalConstants.MainApplicationSelectedFilesCache);
                    var mainWindow = ViewModel.Resolver.Resolve<MainWindow>();
                    mainWindow.TryCloseCurrentView();
                    mainWindow.OpenDataManagement();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Shows the selected-files button group only while the selected files are displayed and
        /// collapses it otherwise; nothing happens while ViewModel is null.
        /// </summary>
        private void UpdateSelectedFilesButtons(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                if (ViewModel.AreSelectedFilesDisplayed)
                {
                    _selectedFilesButtonGroup.Visibility = Visibility.Visible;
                }
                else
                {
                    _selectedFilesButtonGroup.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
