/*
 * Reads a delimited text file in which each row describes one template, and writes one
 * ".ft_template" file for each accepted row into the same folder as the input file. The dialog
 * model supplies four unit choices (temperature, sound speed, water speed and angle), a flag to
 * skip the header and a flag to overwrite existing files. Pressing OK runs the whole conversion
 * and then shows a report. Each row is read by fixed column position into a DataFile, converted
 * from the chosen units, checked by FilesViewTabHelper and then serialized. A bad value or a
 * failed check skips only that row and adds a line to the report. The parser picks units by list
 * index, so the model must keep building its unit list in the same order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Globalization;
using System.Timers;
using System.IO;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Configuration;
using TalteVan.Globals;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.Files;
using TalteVan.Units;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace TalteVan.UI.Views.TemplateFileMaker
{
    /// <summary>
    /// Interaction logic for TemplateUnits.xaml
    /// </summary>
    public partial class TemplateUnits : SmartDialogWithModelBase<TemplateUnitsDialogModel>
    {
        /// <summary>
        /// Path of the input file. It is read only when OK is pressed, and its folder is also where
        /// every template file is written.
        /// </summary>
        private readonly string _csvFile;
        /// <summary>
        /// The view model is created after InitializeComponent. It starts with IgnoreHeader and
        /// OverwriteExistingFiles both false, and with one unit entry for each of the four
        /// converted quantities.
        /// </summary>
        public TemplateUnits(string csvFile)
        {
            _csvFile = csvFile;
            InitializeComponent();
            this.ViewModel = new TemplateUnitsDialogModel();
        }

        /// <summary>
        /// Runs the conversion and then closes the dialog. If there is no view model, the dialog
        /// closes without reading the file.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                Close();
                return;
            }

            // The returned text is the report built row by row. It is null when the outer catch
            // has already shown an error, or when nothing was added, for example when the file
            // holds only a header that is skipped.
            string folderPath = MakeTemplateFiles();
            if (folderPath != null)
            {
                MessageBox.Show(folderPath);
            }
            Close();
        }

        /// <summary>
        /// Closes without reading the input file or writing anything.
        /// </summary>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Parses the input CSV file to create the template files
        /// </summary>
        private string MakeTemplateFiles()
        {
            // Starts as null so that the method can return null when no row adds any text.
            // Appending to null with += gives just the appended text.
            string message = null;
            try
            {
                // The four indices match the order of the Add calls in the
                // TemplateUnitsDialogModel constructor. If the list has fewer than four entries,
                // the outer catch handles the exception and no file is written.
                var unitList = ViewModel.TemplateUnitsList.ToList();
                var tempUnit = unitList[0];
                var soundSpeedUnit = unitList[1];
                var speedUnit = unitList[2];
                var angleUnit = unitList[3];

                // ToArray reads the whole file at once. A missing or unreadable file throws, and
                // the outer catch reports it.
                IEnumerable<string> lines = File.ReadLines(_csvFile);
                var linesParsed = lines.ToArray();
                if (linesParsed.Length == 0)
                {
                    // The loop below does not run for an empty file, so this warning is the whole
                    // report.
                    message += Lang.PC_OpenFile_TemplateFile_NoSettingsInFileWarning;
                }

                for (int index = 0; index < linesParsed.Length; index++)
                {
                    // Only the first line is skipped, and only when the option is set. A later
                    // blank line is still processed: it splits into one empty field, so it becomes
                    // a template with the default name and default settings.
                    if (index == 0 && ViewModel.IgnoreHeader)
                    {
                        continue;
                    }

                    var line = linesParsed[index];
                    // Fields are split on the first character of the current culture's list
                    // separator. This is typically a comma for English cultures and a semicolon
                    // for many European ones. The split uses that single character and takes no
                    // account of quotes, so a value cannot contain the separator.
                    string[] values =
                        line.Split(CultureInfo.CurrentCulture.TextInfo.ListSeparator.FirstOrDefault());

                    // Configuration Tab
                    DataCollectionMode dataCollectionMode = DataCollectionMode.Discharge;
                    // Each column below is read only when the row is long enough to contain it. A
                    // short row leaves every later setting at the default of a new DataFile.
                    int valueCount = values.Length;

                    // File
                    var fileName = values[0];
                    if (String.IsNullOrEmpty(fileName))
                    {
                        // Split always returns at least one element, so values[0] exists. The
                        // number appended is the line's index in the file, counting the header.
                        // For example, a nameless third line gets the default name followed by
                        // "2".
                        fileName = Lang.PC_OpenFile_TemplateFileDefaultFileName + Convert.ToString(index);
                    }

                    // Mode
                    int i = 1;
                    // Column 1 holds the mode. It is read before the DataFile is built because the
                    // configuration is constructed from the mode.
                    if (valueCount > i)
                    {
                        // The mode must match the translated name of General in the current UI
                        // language, ignoring case. Any other text, or no text, leaves the mode as
                        // Discharge.
                        if (!String.IsNullOrEmpty(values[i]) && string.Equals(DataCollectionMode.General.Translate(),
                                values[i], StringComparison.CurrentCultureIgnoreCase))
                        {
                            dataCollectionMode = DataCollectionMode.General;
                        }
                    }

                    var dataFile = new DataFile(new DataFileProperties(),
                        new DataCollectionConfiguration(dataCollectionMode));

                    // Site Name
                    i++;
                    // Columns 2 to 5 are copied as text. An empty cell keeps the default value
                    // instead of writing an empty string.
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            dataFile.Properties.SiteName = values[i];
                        }
                    }

                    // Site ID
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            dataFile.Properties.SiteNumber = values[i];
                        }
                    }

                    // Operator
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            dataFile.Properties.Operator = values[i];
                        }
                    }

                    // Site Comment
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            dataFile.Properties.Comment = values[i];
                        }
                    }

                    // Averaging Interval
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var avgInterval = Convert.ToDouble(values[i]);
                                dataFile.Configuration.AveragingTime = TimeSpan.FromSeconds(avgInterval);
                            }
                            catch (Exception ex)
                            {
                                // A value that cannot be parsed adds one line naming the file and
                                // the setting. The continue then abandons the whole row: no later
                                // column is read, no file is written and no save or check message
                                // follows for that row.
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_AveragingTime + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Salinity
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var salinity = Convert.ToDouble(values[i]);
                                // Column 7 is stored as parsed, with no unit conversion.
                                dataFile.Configuration.Salinity = salinity;
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Temp.
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var temp = Convert.ToDouble(values[i]);
                                // Column 8 is read in the temperature unit chosen in the dialog
                                // and stored in its base unit.
                                dataFile.Configuration.Temperature = tempUnit.SelectedTemplateUnit.ConvertToBaseUnit(temp);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // SoundSpeed
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var soundSpeed = Convert.ToDouble(values[i]);
                                // Column 9 uses the chosen sound speed unit, the second entry in
                                // the unit list.
                                dataFile.Configuration.SoundSpeed = soundSpeedUnit.SelectedTemplateUnit.ConvertToBaseUnit(soundSpeed);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_SoundSpeed + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Mounting Correction
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var mountCorVal = Convert.ToDouble(values[i]);
                                // Column 10 is converted from the FractionPercent display unit,
                                // not from a unit chosen in the dialog.
                                dataFile.Configuration.MountingCorrection = MeasurementExtensions.ConvertFromDisplayUnit(Measurements.FractionPercent, mountCorVal);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_MountingCorrection + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // SNR threshold
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var onBottomVal = Convert.ToDouble(values[i]);
                                // Column 11 is converted from the Snr display unit.
                                dataFile.Configuration.QualityControl.SnrThreshold =
                                    MeasurementExtensions.ConvertFromDisplayUnit(Measurements.Snr, onBottomVal);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SnrThreshold + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Max Std Error
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var maxStdError = Convert.ToDouble(values[i]);
                                // Column 12 uses the chosen water speed unit, the third entry in
                                // the unit list, because the standard error threshold is a speed.
                                dataFile.Configuration.QualityControl.StdErrorThreshold = speedUnit.SelectedTemplateUnit.ConvertToBaseUnit(maxStdError);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_StdErrorThreshold + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Spike ppercentage
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var maxState = Convert.ToDouble(values[i]);
                                // Column 13 uses the FractionPercent display unit, like the
                                // mounting correction.
                                dataFile.Configuration.QualityControl.SpikeThreshold =
                                    MeasurementExtensions.ConvertFromDisplayUnit(Measurements.FractionPercent, maxState);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SpikeThreshold + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Velocity Angle
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var velAngleVal = Convert.ToDouble(values[i]);
                                // Columns 14 and 15 both use the chosen angle unit, the fourth
                                // entry in the unit list.
                                dataFile.Configuration.QualityControl.VelocityAngleForWarning = angleUnit.SelectedTemplateUnit.ConvertToBaseUnit(velAngleVal);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_VelocityAngle + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // Tilt Angle
                    i++;
                    if (valueCount > i)
                    {
                        if (!String.IsNullOrEmpty(values[i]))
                        {
                            try
                            {
                                var tiltAngleVal = Convert.ToDouble(values[i]);
                                dataFile.Configuration.QualityControl.TiltAngleForWarning = angleUnit.SelectedTemplateUnit.ConvertToBaseUnit(tiltAngleVal);
                            }
                            catch (Exception ex)
                            {
                                message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_TiltAngle + ": " + ex.Message  + "\n";
                                continue;
                            }
                        }
                    }

                    // The columns after tilt angle are read only for Discharge rows. For General
                    // rows, any further columns are ignored, and the discharge settings keep their
                    // defaults.
                    if (dataCollectionMode == DataCollectionMode.Discharge)
                    {
                        // Discharge Method
                        i++;
                        // Column 16. A Discharge row that stops before this column keeps every
                        // discharge setting at its default.
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                // Text that matches neither the MidSection nor the MeanSection
                                // translation becomes None, not an error.
                                var equation = DischargeEquation.None;
                                if (string.Equals(DischargeEquation.MidSection.Translate(), values[i], StringComparison.CurrentCultureIgnoreCase))
                                {
                                    equation = DischargeEquation.MidSection;
                                }

                                // This check runs after the MidSection check, so if both
                                // translations matched the same text, MeanSection would be the
                                // value kept.
                                if (string.Equals(DischargeEquation.MeanSection.Translate(), values[i], StringComparison.CurrentCultureIgnoreCase))
                                {
                                    equation = DischargeEquation.MeanSection;
                                }

                                dataFile.Configuration.Discharge.DischargeEquation = equation;
                            }
                        }

                        // Uncertainty Method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                // Text that matches neither the ISO nor the IVE translation
                                // becomes None.
                                var methodUnc = DischargeUncertainty.None;
                                // Column 17, matched against translated names in the same way as
                                // column 16.
                                if (string.Equals(DischargeUncertainty.Iso.Translate(), values[i], StringComparison.CurrentCultureIgnoreCase))
                                {
                                    methodUnc = DischargeUncertainty.Iso;
                                }

                                if (String.Equals(DischargeUncertainty.Ive.Translate(), values[i], StringComparison.CurrentCultureIgnoreCase))
                                {
                                    methodUnc = DischargeUncertainty.Ive;
                                }

                                dataFile.Configuration.Discharge.DischargeUncertainty = methodUnc;
                            }
                        }

                        // Reference Method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                // Any text other than the Rated translation becomes Measured.
                                var methodRef = DischargeReference.Measured;
                                // Column 18. This is the only text column where unmatched text
                                // falls back to a real method (Measured) instead of None.
                                if (string.Equals(DischargeReference.Rated.Translate(), values[i], StringComparison.CurrentCultureIgnoreCase))
                                {
                                    methodRef = DischargeReference.Rated;
                                }

                                dataFile.Configuration.Discharge.DischargeReference = methodRef;
                            }
                        }

                        // Max Station Discharge for Caution
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var maxCuationVal = Convert.ToDouble(values[i]);
                                    // Columns 19 to 22 are percentages converted through the
                                    // FractionPercent display unit, and a parse failure skips the
                                    // row as above.
                                    dataFile.Configuration.Discharge.MaxStationDischargeForCaution =
                                        MeasurementExtensions.ConvertFromDisplayUnit(Measurements.FractionPercent,
                                            maxCuationVal);
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeCaution + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Max Station Discharge for Warning
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var maxWarningVal = Convert.ToDouble(values[i]);
                                    dataFile.Configuration.Discharge.MaxStationDischargeForWarning =
                                        MeasurementExtensions.ConvertFromDisplayUnit(Measurements.FractionPercent,
                                            maxWarningVal);
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeWarning + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Max Depth Station Change for Warning
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var maxStationVal = Convert.ToDouble(values[i]);
                                    dataFile.Configuration.Discharge.MaxDepthChangeForWarning =
                                        MeasurementExtensions.ConvertFromDisplayUnit(Measurements.FractionPercent,
                                            maxStationVal);
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDepthChangeWarning + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Max Spacing Change for Warning
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var maxSpacingWarningVal = Convert.ToDouble(values[i]);
                                    dataFile.Configuration.Discharge.MaxSpacingChangeForWarning =
                                        MeasurementExtensions.ConvertFromDisplayUnit(Measurements.FractionPercent,
                                            maxSpacingWarningVal);
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxSpacingChangeWarning + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // 0.2 0.6 0.8 velocity method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    // Columns 23 to 27 are parsed with Convert.ToBoolean. It
                                    // accepts "True" or "False" in any case, ignoring surrounding
                                    // white space. Other text, such as "1" or "yes", throws, and
                                    // the row is skipped with a message naming the translated
                                    // velocity method.
                                    var val = Convert.ToBoolean(values[i]);
                                    dataFile.Configuration.Discharge.VelocityMethods.TwoTenthsSixTenthsEightTenths = val;
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + VelocityMethod.TwoTenthsSixTenthsEightTenths.Translate() + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Kreps velocity method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var val = Convert.ToBoolean(values[i]);
                                    dataFile.Configuration.Discharge.VelocityMethods.Kreps = val;
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + VelocityMethod.Kreps.Translate() + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Five point velocity method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var val = Convert.ToBoolean(values[i]);
                                    dataFile.Configuration.Discharge.VelocityMethods.FivePoint = val;
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + VelocityMethod.FivePoint.Translate() + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Six point velocity method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var val = Convert.ToBoolean(values[i]);
                                    dataFile.Configuration.Discharge.VelocityMethods.SixPoint = val;
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + VelocityMethod.SixPoint.Translate() + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }

                        // Vertical velocity curve method
                        i++;
                        if (valueCount > i)
                        {
                            if (!String.IsNullOrEmpty(values[i]))
                            {
                                try
                                {
                                    var val = Convert.ToBoolean(values[i]);
                                    dataFile.Configuration.Discharge.VelocityMethods.VerticalVelocityCurve = val;
                                }
                                catch (Exception ex)
                                {
                                    message += fileName + ": " + Lang.PC_OpenFile_CsvInputErrorWarning + " " + VelocityMethod.VerticalVelocityCurve.Translate() + ": " + ex.Message + "\n";
                                    continue;
                                }
                            }
                        }
                    }

                    // The output goes next to the input file, so the name in column 0 decides the
                    // target path. Two rows with the same name target the same file.
                    var directoryPath = System.IO.Path.GetDirectoryName(_csvFile);
                    // For example, a row named "SiteA" is written as "SiteA.ft_template".
                    var fileNameTemplate = fileName + ".ft_template";
                    string filePath = System.IO.Path.Combine(directoryPath, fileNameTemplate);
                    // The default is true, so General rows pass the station warning check without
                    // running it. Only Discharge rows are checked against those settings.
                    bool wsCheck = true;

                    if (dataCollectionMode == DataCollectionMode.Discharge)
                    {
                        // Only Discharge rows run the station warning check, because only they
                        // read those settings from the file.
                        wsCheck = FilesViewTabHelper.CheckStationWarningSettings(dataFile.Configuration);
                    }
                    
                    // The && operator stops at the first check that fails, so the later checks run
                    // only when the earlier ones pass. A row that fails any check gets the
                    // configuration-check message below instead of being saved.
                    if (FilesViewTabHelper.CheckDataCollectionConfiguration(dataFile.Configuration) && FilesViewTabHelper.CheckQualityControlSettings(dataFile.Configuration) && wsCheck)
                    {
                        try
                        {
                            // The existence test runs for each row in turn. When two rows share a
                            // name, the second row sees the file the first row wrote: it
                            // overwrites that file if overwriting is on, and otherwise it reports
                            // that the file already exists.
                            if (!File.Exists(filePath))
                            {
                                dataFile.Serialize().Save(filePath);
                                message += fileNameTemplate + ":  " + Lang.PC_OpenFile_CsvTemplateFileSaveSuccess + "\n";
                            }
                            else if (ViewModel.OverwriteExistingFiles)
                            {
                                dataFile.Serialize().Save(filePath);
                                message += fileNameTemplate + ":  " + Lang.PC_OpenFile_CsvTemplateFileOverwritten + "\n";
                            }
                            else
                            {
                                // The file is left untouched and nothing new is written for this
                                // row.
                                message += fileNameTemplate + ":  " +
                                           Lang.PC_OpenFile_CsvTemplateFileAlreadyExists + "\n";
                            }
                            // Leaves the row here so that the configuration-check failure text
                            // after this block is not also added.
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // A serialization or save failure affects only this row. The exception
                            // text follows the translated failure message directly, with no
                            // separator added.
                            message += fileNameTemplate + ":  " + Lang.PC_OpenFile_CsvTemplateFileSaveFailure +
                                       ex.Message + "\n";
                            continue;
                        }
                    }

                    // This is reached only when one of the checks above returned false.
                    message += fileNameTemplate + ":  " +
                                           Lang.PC_OpenFile_CsvTemplateFileSaveFailedConfigurationCheck + "\n"; 
                    
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-value and per-save handlers ends the whole run.
                // This includes a missing input file or a short unit list. Report lines gathered
                // so far are not shown, because null is returned and the caller then shows
                // nothing.
                MessageBox.Show(Lang.PC_OpenFile_CsvInputErrorWarning + ": " + ex.Message);
                return null;
            }
            // One line for each row that was processed, saved, skipped or rejected, in file order.
            return message;
        }
    }

    /// <summary>
    /// Holds the dialog's unit choices and the two run options that MakeTemplateFiles reads when OK
    /// is pressed.
    /// </summary>
    public class TemplateUnitsDialogModel : ModelBase
    {
        public TemplateUnitsDialogModel()
        {
            // The order of the Add calls is part of the contract with MakeTemplateFiles, which
            // reads indices 0 to 3 as temperature, sound speed, water speed and angle. Inserting
            // or reordering entries changes which unit converts which column.
            IList<TemplateUnitsModel> templateUnits = new List<TemplateUnitsModel>();

            //Temperature
            templateUnits.Add(new TemplateUnitsModel(this, Measurements.Temperature));

            //Sound Speed
            templateUnits.Add(new TemplateUnitsModel(this, Measurements.SoundSpeed));

            //Speed
            templateUnits.Add(new TemplateUnitsModel(this, Measurements.WaterSpeed));

            //Angle
            templateUnits.Add(new TemplateUnitsModel(this, Measurements.Angle));

            // Wrapping the list keeps callers from adding or removing entries, which would shift
            // the indices the parser depends on.
            TemplateUnitsList = new ReadOnlyCollection<TemplateUnitsModel>(templateUnits);
        }

        /// <summary>
        /// Set only in the constructor, so the four entries exist for the model's whole life.
        /// </summary>
        public ReadOnlyCollection<TemplateUnitsModel> TemplateUnitsList
        {
            get;
            private set;
        }

        public bool IgnoreHeader
        {
            get;
            set;
        }

        /// <summary>
        /// When false, a template file that already exists is reported and left unchanged instead
        /// of being replaced.
        /// </summary>
        public bool OverwriteExistingFiles
        {
            get;
            set;
        }
    }
}
