/*
 * Builds a PDF report for the open measurement file with MigraDoc, saves it as the data file's
 * path plus .pdf, then asks the system to open it. The button handler reads the PDF settings and
 * sets up styles, header and footer. It then calls the PdfMake helpers in a fixed order, each
 * appending to one shared Document, so call order is content order. Two local flags carry state
 * between blocks: pdf_boxes_present adds a spacer paragraph once content exists, and
 * some_tables_made starts a new section before the next table step. Beam-check and air-pressure
 * charts are built inline from per-sample arrays with padded, rounded axis ranges.
 */
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Themes;
using TalteVan.Units;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Application = System.Windows.Application;
using ICSharpCode.SharpZipLib.Zip;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using System.Windows.Media.Animation;
using Paragraph = MigraDocCore.DocumentObjectModel.Paragraph;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Section = MigraDocCore.DocumentObjectModel.Section;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using Unit = MigraDocCore.DocumentObjectModel.Unit;
using Image = System.Drawing.Image;
using Colors = MigraDocCore.DocumentObjectModel.Colors;
using VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment;
using DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using System.Drawing.Imaging;

namespace TalteVan.UI.Views.Files
{
	public partial class FilesViewTab : UserControlBase<FilesViewTabModel>
	{
    #region

        /// <summary>
        /// Click handler that builds the whole report on the UI thread, with nothing awaited, then
        /// renders, saves and opens it. It reads view model state (IsDischargeFile,
        /// HasSupplementalData, DataFileEdited, FlowTrackerDataFileComplete, FlowTrackerDataFile,
        /// FileNameAndPath) and the PdfSettings store. Every setting it reads defaults to true, or
        /// to a GlobalConstants value, when absent. Blocks are added in this order: header and
        /// footer, summary boxes, discharge charts, measurement table, quality control,
        /// supplemental data, beam checks, air pressure.
        /// </summary>
        private void SavePdfAlternateFormat_ButtonClick(object sender, RoutedEventArgs e)
        {
            // Starts as the application's default logo. It is replaced by the configured path only
            // when that file exists, and in that case the pixel size is read too.
            var logoPath = GlobalConstants.ApplicationDefaultPdfIconImagePath;
            // Pixel height and width of the configured logo. They stay 0 when the default logo is
            // used, and are passed that way to PdfMakePageHeaderAndFooter.
            var pdfLogoHeight = 0;
            var pdfLogoWidth = 0;

            var pdfSettings = AppSettings.PdfSettings;
            // Logo height in centimetres, read once and handed to the header and to every file
            // info table call. The same setting also decides, measured against 3.25, whether the
            // discharge charts can sit with the summary boxes.
            var iconImageCentimeters = pdfSettings.GetDouble("PdfIconImageHeightCentimeters", GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters);

            // The lookup falls back to the default path. So when no path is configured, this tests
            // whether the default logo file exists; if even that is absent, the message below is
            // shown and logoPath stays on the default.
            if (File.Exists(pdfSettings.GetString("PdfIconImagePath", GlobalConstants.ApplicationDefaultPdfIconImagePath)))
            {
                logoPath = pdfSettings.GetString("PdfIconImagePath", GlobalConstants.ApplicationDefaultPdfIconImagePath);
                // Image.FromFile keeps the file open until the image is disposed, so the using
                // block reads only the two dimensions and releases it. A file that exists but is
                // not a readable image throws here, before anything is built, and nothing in this
                // method catches it.
                using (var logoImage = Image.FromFile(logoPath))
                {
                    pdfLogoHeight = logoImage.Height;
                    pdfLogoWidth = logoImage.Width;
                }
            }
            else
            {
                // Shown when the configured file is missing. The export still goes on with the
                // default logo path and zero pixel sizes.
                MessageBoxEx.Show(Window.GetWindow(this), Lang.PC_Settings_General_PdfImageFileNotFoundUsingDefaultImage, Lang.SS_Common_Information, MessageBoxIcon.Information);
            }

            // Made visible for the duration of the build and set back to Hidden at the very end,
            // after the save and open attempts.
            SummaryChartsGrid.Visibility = Visibility.Visible;

            // Every PdfMake helper below receives this document or one of its sections and appends
            // to it. Content therefore appears in the order the calls below run.
            var document = new Document();

            // Sets the PDF metadata title from a localized string; it is document information, not
            // text on a page.
            document.Info.Title = Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_DataCollectionEngine2;

            // Normal is the base style. Its font carries over to styles derived from it, including
            // the Title and Table styles added below.
            var style = document.Styles["Normal"];
            style.Font.Name = "Verdana";

            style = document.Styles["Footer"];
            // Right-aligned tab stop at 16 cm in footers, the same width as the 16 cm charts and
            // the 6+2+2+6 cm legend tables below.
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            style = document.Styles["Header"];
            // Keeps 1 cm between the page header and the body text.
            style.ParagraphFormat.SpaceAfter = Unit.FromCentimeter(1);

            // Adds a bold 18-point style named Title, based on Normal.
            style = document.Styles.AddStyle("Title", "Normal");
            style.Font.Name = "Verdana";
            style.Font.Bold = true;
            style.Font.Size = 18;

            // The 8.5-point Table style is referenced by name in the beam-check legend tables
            // below, so it has to be in document.Styles before rendering.
            style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Verdana";
            style.Font.Size = 8.5;

            // Builds the page header and footer from the logo chosen above. In the default-logo
            // case the pixel sizes passed are 0, while the height in centimetres is passed as read
            // from the settings.
            PdfMakePageHeaderAndFooter(document, logoPath, pdfLogoHeight, pdfLogoWidth, iconImageCentimeters);

            // Becomes true once any block has written content. Later blocks test it to put a
            // spacer paragraph first and to place their tables and charts in section_2 rather than
            // document.LastSection.
            var pdf_boxes_present = false;

            // Stays true unless the discharge charts were placed with the summary boxes. When
            // false, the chart step of the second block is skipped, so the charts are not drawn
            // twice.
            var is_charts_in_alt_format = true;

            // Spacer paragraph in the first section before any boxes: 0.5 cm above and below,
            // holding a single space. The variable named section holds a Paragraph here and in
            // every later use.
            var section = document.LastSection.AddParagraph();
            section.Format.SpaceBefore = "0.5cm";
            section.Format.SpaceAfter = "0.5cm";
            section.AddText(" ");

            // The box block runs when at least one of the eight box settings is on. Each GetBool
            // defaults to true, so with no stored settings every box is requested, subject to the
            // IsDischargeFile checks inside.
            if (pdfSettings.GetBool("PdfBoxIncludeTimeLocationSensorBox", true) ||
                pdfSettings.GetBool("PdfBoxIncludeStationsAveragingDischargeBox", true) ||
                pdfSettings.GetBool("PdfBoxIncludeWidthAreaPerimeterBox", true) ||
                pdfSettings.GetBool("PdfBoxIncludeSnrDepthVelocityBox", true) ||
                pdfSettings.GetBool("PdfBoxIncludeTemperatureDepthVelocityBox", true) ||
                pdfSettings.GetBool("PdfBoxIncludeDischargeAndSettingsBoxes", true) ||
                pdfSettings.GetBool("PdfBoxIncludeSummaryBox", true) ||
                pdfSettings.GetBool("PdfBoxIncludeConfigurationChangesBox", true))
            {
                // Each block in this method opens with a call to the file info table, so the same
                // file info table is repeated at the top of every block.
                PdfMakeFileInfoTable(document, iconImageCentimeters);

                if (pdfSettings.GetBool("PdfBoxIncludeTimeLocationSensorBox", true))
                {
                    // Time, location and sensor tables. Unlike the discharge boxes, they are added
                    // for any file type.
                    PdfMakeMeasurementAndSensorInfoTables(document);
                }

                // Three of the boxes need IsDischargeFile as well as their setting:
                // stations/averaging/discharge, width/area/perimeter and the discharge tables. For
                // other files they are skipped without notice even when enabled.
                if (pdfSettings.GetBool("PdfBoxIncludeStationsAveragingDischargeBox", true) && ViewModel.IsDischargeFile)
                {
                    PdfMakeSampleNumberDischargeTable(document);
                }

                if (pdfSettings.GetBool("PdfBoxIncludeWidthAreaPerimeterBox", true) && ViewModel.IsDischargeFile)
                {
                    PdfMakeWidthAreaPerimeterTable(document);
                }

                if (pdfSettings.GetBool("PdfBoxIncludeSnrDepthVelocityBox", true))
                {
                    // SNR, mean depth and mean velocity box, added for any file type when enabled.
                    PdfMakeSnrMeanDepthMeanVelocityTable(document);
                }

                if (pdfSettings.GetBool("PdfBoxIncludeTemperatureDepthVelocityBox", true))
                {
                    PdfMakeTemperatureMaxDepthMaxVelocityTable(document);
                }

                if (pdfSettings.GetBool("PdfBoxIncludeDischargeAndSettingsBoxes", true) && ViewModel.IsDischargeFile)
                {
                    PdfMakeDischargeTables(document);
                }

                if (pdfSettings.GetBool("PdfBoxIncludeSummaryBox", true))
                {
                    // The summary and configuration-changes boxes close the block and depend only
                    // on their own settings.
                    PdfMakeSummaryOverviewTextBox(document);
                }

                if (pdfSettings.GetBool("PdfBoxIncludeConfigurationChangesBox", true))
                {
                    PdfMakeConfigurationChangesTextBox(document);
                }

                // Discharge charts join the box pages only for non-discharge files whose logo is
                // under 3.25 cm tall. The setting read again here equals iconImageCentimeters.
                // Example: a non-discharge file with a 3.0 cm logo gets the charts here and clears
                // is_charts_in_alt_format. With a 3.5 cm logo, or for any discharge file, the
                // charts go into the second block.
                if (pdfSettings.GetBool("PdfChartIncludeDischargeCharts", true) && !ViewModel.IsDischargeFile && pdfSettings.GetDouble("PdfIconImageHeightCentimeters", GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters) < 3.25)
                {
                    PdfMakeDischargeCharts(document.LastSection);
                    is_charts_in_alt_format = false;
                }

                // Set after the box block even when every enabled box was skipped by the
                // IsDischargeFile checks, since the spacer and file info table were already
                // written.
                pdf_boxes_present = true;
            }
            
            // The second block runs when any of six chart or table settings is on. The
            // supplemental, beam-check and pressure steps add their own data checks, so this block
            // can run and still add nothing but a new section.
            if (pdfSettings.GetBool("PdfChartIncludeDischargeCharts", true) ||
                pdfSettings.GetBool("PdfTablesIncludeMeasurementTable", true) ||
                pdfSettings.GetBool("PdfTablesIncludeQualityControlTable", true) ||
                pdfSettings.GetBool("PdfTablesIncludeSupplementalData", true) ||
                pdfSettings.GetBool("PdfChartIncludeAutomatedBeamCheck", true) ||
                pdfSettings.GetBool("PdfChartIncludePressureCalibration", true))
            {
                // The section these blocks write to: the first one when nothing precedes them, so
                // the blocks that write to section_2 directly (the beam check charts and the air
                // pressure table) reach the document too.
                var section_2 = document.LastSection;

                // After the boxes, the second block starts in a section of its own, which MigraDoc
                // begins on a new page by default. section_2 and document.LastSection then name
                // the same section.
                if (pdf_boxes_present)
                {
                    section_2 = document.AddSection();
                }

                // Set by the chart, measurement, quality-control and supplemental steps. Each
                // later step that sees it true opens a new section first, so consecutive table
                // steps start on separate pages. The beam-check and pressure steps read it but do
                // not set it.
                var some_tables_made = false;

                if (pdfSettings.GetBool("PdfChartIncludeDischargeCharts", true))
                {
                    // Skipped when the charts were already placed with the boxes; see
                    // is_charts_in_alt_format.
                    if (is_charts_in_alt_format)
                    {
                        // Spacer only when boxes come before. It goes into document.LastSection,
                        // which at this point is the section added for this block.
                        if (pdf_boxes_present)
                        {
                            section = document.LastSection.AddParagraph();
                            section.Format.SpaceBefore = "0.5cm";
                            section.Format.SpaceAfter = "0.5cm";
                            section.AddText(" ");
                        }
                        
                        // Chart step content, in order: the file info table, then the station
                        // warnings settings for discharge files, then the charts.
                        PdfMakeFileInfoTable(document, iconImageCentimeters);

                        if (ViewModel.IsDischargeFile)
                        {
                            PdfMakeStationWarningsSettingsTable(document);
                        }

                        // With boxes before, section_2 is the section added at the start of this
                        // block. Without them, the charts go to the last section, which is the
                        // first section unless a helper added one.
                        PdfMakeDischargeCharts(pdf_boxes_present ? section_2 : document.LastSection);
                        // Marks that a table page exists, so the measurement, quality-control and
                        // supplemental steps open new sections.
                        some_tables_made = true;
                        pdf_boxes_present = true;
                    }
                }

                if (pdfSettings.GetBool("PdfTablesIncludeMeasurementTable", true))
                {
                    // Example: with charts and the measurement table both enabled,
                    // some_tables_made is true here, so a new section is added and the measurement
                    // table starts on the page after the charts. Without the charts, the table
                    // stays in the section opened for this block.
                    if (some_tables_made)
                    {
                        section_2 = document.AddSection();
                    }

                    // The spacer goes into the newest section, right before this step's file info
                    // table.
                    if (pdf_boxes_present)
                    {
                        section = document.LastSection.AddParagraph();
                        section.Format.SpaceBefore = "0.5cm";
                        section.Format.SpaceAfter = "0.5cm";
                        section.AddText(" ");

                    }
                    
                    // Measurement step content: the file info table first, then the measurements
                    // summary grid in the chosen section.
                    PdfMakeFileInfoTable(document, iconImageCentimeters);
                    PdfMakeMeasurementsSummaryDataGrid(pdf_boxes_present ? section_2 : document.LastSection);
                    some_tables_made = true;
                    pdf_boxes_present = true;
                }

                // Quality-control step, with the same section and spacer rules as the measurement
                // step.
                if (pdfSettings.GetBool("PdfTablesIncludeQualityControlTable", true))
                {
                    if (some_tables_made)
                    {
                        section_2 = document.AddSection();
                    }

                    if (pdf_boxes_present)
                    {
                        section = document.LastSection.AddParagraph();
                        section.Format.SpaceBefore = "0.5cm";
                        section.Format.SpaceAfter = "0.5cm";
                        section.AddText(" ");
                    }
                    
                    PdfMakeFileInfoTable(document, iconImageCentimeters);
                    // The quality-control settings table is appended through the document, then
                    // the warnings grid is written into the chosen section right after it.
                    PdfMakeQualityControlSettingsTable(document);
                    PdfMakeMeasurementWarningsDataGrid(pdf_boxes_present ? section_2 : document.LastSection);
                    some_tables_made = true;
                    pdf_boxes_present = true;
                }

                // Needs both supplemental data in the view model and the setting. With no data
                // nothing is added, and some_tables_made keeps its value.
                if ((ViewModel.HasSupplementalData) && pdfSettings.GetBool("PdfTablesIncludeSupplementalData", true))
                {
                    if (some_tables_made)
                    {
                        section_2 = document.AddSection();
                    }

                    if (pdf_boxes_present)
                    {
                        section = document.LastSection.AddParagraph();
                        section.Format.SpaceBefore = "0.5cm";
                        section.Format.SpaceAfter = "0.5cm";
                        section.AddText(" ");
                    }
                    
                    PdfMakeFileInfoTable(document, iconImageCentimeters);
                    // The summary panel is made visible before its grid is turned into PDF
                    // content; this handler does not hide it again.
                    SupplementalDataSummaryPanel.Visibility = Visibility.Visible;
                    PdfMakeSupplementalDataGrid(pdf_boxes_present ? section_2 : document.LastSection);
                    some_tables_made = true;
                    pdf_boxes_present = true;
                }

                // Checked left to right, so BeamChecks is read only when DataFileEdited is set,
                // and Count only when the list exists. Each beam check that has samples then adds
                // two pages.
                if (pdfSettings.GetBool("PdfChartIncludeAutomatedBeamCheck", true) && ViewModel.DataFileEdited != null && ViewModel.DataFileEdited.BeamChecks != null && ViewModel.DataFileEdited.BeamChecks.Count > 0)
                {
                    // UTC offset of the measurement. It is added to sample times so the chart
                    // caption shows local time.
                    var offset = ViewModel.DataFileEdited.Properties.LocalTimeUtcOffset;

                    for (var i = 0; i < ViewModel.DataFileEdited.BeamChecks.Count; i++)
                    {
                        // Entries that record no samples are skipped before the full beam check is
                        // fetched with GetBeamCheck.
                        if (ViewModel.DataFileEdited.BeamChecks[i].NumberOfSamples >= 1)
                        {
                            var beam_check = ViewModel.FlowTrackerDataFileComplete.GetBeamCheck(ViewModel.DataFileEdited.BeamChecks[i]);

                            // The number of loaded samples sizes every array below and sets the X
                            // axis range. A fetched beam check with no samples is skipped by the
                            // next test.
                            var num_beam_check_samples = beam_check.Samples.Count;

                            if (num_beam_check_samples > 0)
                            {
                                // Time of the first sample, shifted by the offset. It labels both
                                // pages of this beam check.
                                var date = beam_check.Samples[0].Time;
                                var beam_start = date.Add(offset);

                                // Raw per-sample values for SNR, noise, peak position and peak
                                // level, one array per beam. A new double array starts at zero,
                                // and the running means below rely on that. Beam 3 entries are
                                // written only when the sample reports more than two SNR beams.
                                var beam_check_snr_1 = new double[num_beam_check_samples];
                                var beam_check_snr_2 = new double[num_beam_check_samples];
                                var beam_check_snr_3 = new double[num_beam_check_samples];

                                var beam_check_noise_1 = new double[num_beam_check_samples];
                                var beam_check_noise_2 = new double[num_beam_check_samples];
                                var beam_check_noise_3 = new double[num_beam_check_samples];

                                var beam_check_position_1 = new double[num_beam_check_samples];
                                var beam_check_position_2 = new double[num_beam_check_samples];
                                var beam_check_position_3 = new double[num_beam_check_samples];

                                var beam_check_peak_1 = new double[num_beam_check_samples];
                                var beam_check_peak_2 = new double[num_beam_check_samples];
                                var beam_check_peak_3 = new double[num_beam_check_samples];

                                // Running means of the raw arrays above, drawn as a thick line
                                // beside each thin raw line.
                                var beam_check_snr_1_2 = new double[num_beam_check_samples];
                                var beam_check_snr_2_2 = new double[num_beam_check_samples];
                                var beam_check_snr_3_2 = new double[num_beam_check_samples];

                                var beam_check_noise_1_2 = new double[num_beam_check_samples];
                                var beam_check_noise_2_2 = new double[num_beam_check_samples];
                                var beam_check_noise_3_2 = new double[num_beam_check_samples];

                                var beam_check_position_1_2 = new double[num_beam_check_samples];
                                var beam_check_position_2_2 = new double[num_beam_check_samples];
                                var beam_check_position_3_2 = new double[num_beam_check_samples];

                                var beam_check_peak_1_2 = new double[num_beam_check_samples];
                                var beam_check_peak_2_2 = new double[num_beam_check_samples];
                                var beam_check_peak_3_2 = new double[num_beam_check_samples];

                                // Index of the current sample. All raw and mean arrays of a sample
                                // are filled at index j before j advances.
                                var j = 0;
                                
                                foreach (var sample in beam_check.Samples)
                                {
                                    // Each value is converted to its display unit before it is
                                    // stored, so charts, axis ranges and unit labels share one
                                    // unit system. Peak level uses the SNR converter, and peak
                                    // position the distance converter.
                                    beam_check_snr_1[j] = Measurements.Snr.ConvertToDisplayUnit(sample.Adv.Snr.Beam0);
                                    beam_check_snr_2[j] = Measurements.Snr.ConvertToDisplayUnit(sample.Adv.Snr.Beam1);

                                    beam_check_noise_1[j] = Measurements.Counts.ConvertToDisplayUnit(sample.Beams[0].Statistics.NoiseLevel);
                                    beam_check_noise_2[j] = Measurements.Counts.ConvertToDisplayUnit(sample.Beams[1].Statistics.NoiseLevel);

                                    beam_check_position_1[j] = Measurements.Distance.ConvertToDisplayUnit(sample.Beams[0].Statistics.PeakPosition);
                                    beam_check_position_2[j] = Measurements.Distance.ConvertToDisplayUnit(sample.Beams[1].Statistics.PeakPosition);

                                    beam_check_peak_1[j] = Measurements.Snr.ConvertToDisplayUnit(sample.Beams[0].Statistics.PeakLevel);
                                    beam_check_peak_2[j] = Measurements.Snr.ConvertToDisplayUnit(sample.Beams[1].Statistics.PeakLevel);

                                    // The third beam is read only when the SNR record reports more
                                    // than two beams; otherwise its arrays keep their zeros.
                                    if (sample.Adv.Snr.GetBeamCount() > 2)
                                    {
                                        beam_check_snr_3[j] = Measurements.Snr.ConvertToDisplayUnit(sample.Adv.Snr.Beam2);

                                        beam_check_noise_3[j] = Measurements.Counts.ConvertToDisplayUnit(sample.Beams[2].Statistics.NoiseLevel);

                                        beam_check_position_3[j] = Measurements.Distance.ConvertToDisplayUnit(sample.Beams[2].Statistics.PeakPosition);

                                        beam_check_peak_3[j] = Measurements.Snr.ConvertToDisplayUnit(sample.Beams[2].Statistics.PeakLevel);
                                    }
                                                            
                                    // For the first sample, the mean is the value itself.
                                    if (j < 1)
                                    {
                                        beam_check_snr_1_2[j] = beam_check_snr_1[j];
                                        beam_check_snr_2_2[j] = beam_check_snr_2[j];
                                        beam_check_noise_1_2[j] = beam_check_noise_1[j];
                                        beam_check_noise_2_2[j] = beam_check_noise_2[j];
                                        beam_check_position_1_2[j] = beam_check_position_1[j];
                                        beam_check_position_2_2[j] = beam_check_position_2[j];
                                        beam_check_peak_1_2[j] = beam_check_peak_1[j];
                                        beam_check_peak_2_2[j] = beam_check_peak_2[j];

                                        if (sample.Adv.Snr.GetBeamCount() > 2)
                                        {
                                            beam_check_snr_3_2[j] = beam_check_snr_3[j];
                                            beam_check_noise_3_2[j] = beam_check_noise_3[j];
                                            beam_check_position_3_2[j] = beam_check_position_3[j];
                                            beam_check_peak_3_2[j] = beam_check_peak_3[j];
                                        }
                                    }
                                    else
                                    {
                                        // Sum covers the whole array, but the slots after j are
                                        // still zero, so it equals the sum of samples 0 to j.
                                        // Example: SNR values 10, 20, 30 give means 10, 15 and 20.
                                        // Each step re-sums the full array, so n samples cost
                                        // about n² additions. The sums stay correct only while
                                        // samples are written in order into fresh arrays.
                                        beam_check_snr_1_2[j] = beam_check_snr_1.Sum() / (j + 1);
                                        beam_check_snr_2_2[j] = beam_check_snr_2.Sum() / (j + 1);
                                        beam_check_noise_1_2[j] = beam_check_noise_1.Sum() / (j + 1);
                                        beam_check_noise_2_2[j] = beam_check_noise_2.Sum() / (j + 1);
                                        beam_check_position_1_2[j] = beam_check_position_1.Sum() / (j + 1);
                                        beam_check_position_2_2[j] = beam_check_position_2.Sum() / (j + 1);
                                        beam_check_peak_1_2[j] = beam_check_peak_1.Sum() / (j + 1);
                                        beam_check_peak_2_2[j] = beam_check_peak_2.Sum() / (j + 1);

                                        if (sample.Adv.Snr.GetBeamCount() > 2)
                                        {
                                            beam_check_snr_3_2[j] = beam_check_snr_3.Sum() / (j + 1);
                                            beam_check_noise_3_2[j] = beam_check_noise_3.Sum() / (j + 1);
                                            beam_check_position_3_2[j] = beam_check_position_3.Sum() / (j + 1);
                                            beam_check_peak_3_2[j] = beam_check_peak_3.Sum() / (j + 1);
                                        }
                                    }

                                    j++;
                                }

                                // Axis limits come from the raw arrays only. A running mean always
                                // lies between the smallest and largest raw value so far, so the
                                // thick lines fit inside the same range.
                                var snr_axis_minimum = Math.Min(beam_check_snr_1.Min(), beam_check_snr_2.Min());
                                var snr_axis_maximum = Math.Max(beam_check_snr_1.Max(), beam_check_snr_2.Max());

                                // Beam 3 counts toward the range when the probe info reports more
                                // than two beams. This test uses ProbeInfo, while filling the
                                // arrays used the per-sample SNR beam count.
                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    snr_axis_minimum = Math.Min(snr_axis_minimum, beam_check_snr_3.Min());
                                    snr_axis_maximum = Math.Max(snr_axis_maximum, beam_check_snr_3.Max());
                                }

                                var noise_axis_minimum = Math.Min(beam_check_noise_1.Min(), beam_check_noise_2.Min());
                                var noise_axis_maximum = Math.Max(beam_check_noise_1.Max(), beam_check_noise_2.Max());

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    noise_axis_minimum = Math.Min(noise_axis_minimum, beam_check_noise_3.Min());
                                    noise_axis_maximum = Math.Max(noise_axis_maximum, beam_check_noise_3.Max());
                                }

                                // Peak-position limits feed the axis further down that is rounded
                                // to thousandths.
                                var position_axis_minimum = Math.Min(beam_check_position_1.Min(), beam_check_position_2.Min());
                                var position_axis_maximum = Math.Max(beam_check_position_1.Max(), beam_check_position_2.Max());

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    position_axis_minimum = Math.Min(position_axis_minimum, beam_check_position_3.Min());
                                    position_axis_maximum = Math.Max(position_axis_maximum, beam_check_position_3.Max());
                                }

                                // Peak-level limits, in SNR display units like the SNR chart.
                                var peak_axis_minimum = Math.Min(beam_check_peak_1.Min(), beam_check_peak_2.Min());
                                var peak_axis_maximum = Math.Max(beam_check_peak_1.Max(), beam_check_peak_2.Max());

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    peak_axis_minimum = Math.Min(peak_axis_minimum, beam_check_peak_3.Min());
                                    peak_axis_maximum = Math.Max(peak_axis_maximum, beam_check_peak_3.Max());
                                }

                                // Pass or fail state of the four charts. Each starts as pass, and
                                // only a matching automatic quality-control warning turns it to
                                // fail.
                                var noise_test = false;
                                var snr_test = false;
                                var position_test = false;
                                var peak_test = false;

                                // With no warnings, all four charts show Pass. Otherwise each
                                // listed warning is compared with four kinds: NoiseLevel, LowSnr,
                                // PeakPosition and PeakShape set the noise, SNR, position and peak
                                // flags. Any other warning changes no chart.
                                if (beam_check.AutoQualityControlWarnings != QualityControlWarnings.None)
                                {
                                    foreach (var warnings in beam_check.AutoQualityControlWarnings.ToList())
                                    {
                                        // Beam Noise
                                        if (warnings == QualityControlWarnings.NoiseLevel)
                                        {
                                            noise_test = true;
                                        }

                                        //SNR Test
                                        if (warnings == QualityControlWarnings.LowSnr)
                                        {
                                            snr_test = true;
                                        }

                                        //Peak Position
                                        if (warnings == QualityControlWarnings.PeakPosition)
                                        {
                                            position_test = true;
                                        }

                                        //Peak SNR
                                        if (warnings == QualityControlWarnings.PeakShape)
                                        {
                                            peak_test = true;
                                        }
                                    }
                                }

                                // Adds a new section when an earlier table step ran.
                                // some_tables_made is not changed in this loop, so for later beam
                                // checks this test gives the same answer as for the first.
                                if (some_tables_made)
                                {
                                    section_2 = document.AddSection();
                                }

                                // Spacer before the first page of this beam check whenever any
                                // content came before it.
                                if (pdf_boxes_present)
                                {
                                    section = document.LastSection.AddParagraph();
                                    section.Format.SpaceBefore = "0.5cm";
                                    section.Format.SpaceAfter = "0.5cm";
                                    section.AddText(" ");
                                }

                                // From here on, every later step sees content before it.
                                pdf_boxes_present = true;

                                // File info table at the top of the beam check's first page.
                                PdfMakeFileInfoTable(document, iconImageCentimeters);

                                //Table#1
                                var table = document.LastSection.AddTable();
                                // Legend table that maps each beam to its line colour, with
                                // 8-point text and 1-point borders.
                                table.Style = "Table";
                                table.Borders.Visible = true;
                                table.Borders.Width = 1;
                                table.Rows.Height = 10;
                                table.Format.Font.Size = 8;

                                // Columns of 6, 2, 2 and 6 cm, 16 cm in all. The outer columns
                                // have their borders turned off and act as margins, so the label
                                // and colour swatch sit in the middle of the width.
                                var column = table.AddColumn(Unit.FromCentimeter(6));
                                column.Borders.Visible = false;
                                column.Shading.Color = Colors.White;

                                column = table.AddColumn(Unit.FromCentimeter(2));
                                column.Borders.Visible = true;
                                column.Shading.Color = Colors.White;

                                column = table.AddColumn(Unit.FromCentimeter(2));
                                column.Borders.Visible = true;
                                column.Shading.Color = Colors.White;

                                column = table.AddColumn(Unit.FromCentimeter(6));
                                column.Borders.Visible = false;
                                column.Shading.Color = Colors.White;

                                // One row per beam: cell 0 is empty with its borders hidden, cell
                                // 1 holds the bold beam label, cell 2 is a swatch filled with the
                                // beam's colour, and cell 3 is empty with only its left border
                                // kept to close the swatch.
                                var row = table.AddRow();
                                row.Format.Font.Bold = true;
                                row.Borders.Width = 1;
                                row.Borders.Visible = true;
                                row.Cells[0].Borders.Bottom.Visible = false;
                                row.Cells[0].Borders.Left.Visible = false;
                                row.Cells[0].Borders.Top.Visible = false;

                                // When _isUnwritableCharacters is set, the label goes in as an
                                // image from PdfMakeImageOfString at 8.5 points instead of as
                                // text. The same choice is made for every string in this block.
                                if (!_isUnwritableCharacters)
                                {
                                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam1);
                                }
                                else
                                {
                                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam1, 8.5));
                                }

                                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                                // Red for beam 1, matching the red series in every chart below.
                                // Swatch colours and series colours have to be changed together.
                                row.Cells[2].Shading.Color = Colors.Red;
                                row.Cells[3].Borders.Bottom.Visible = false;
                                row.Cells[3].Borders.Right.Visible = false;
                                row.Cells[3].Borders.Left.Visible = true;
                                row.Cells[3].Borders.Top.Visible = false;

                                row = table.AddRow();
                                row.Format.Font.Bold = true;
                                row.Borders.Width = 1;
                                row.Borders.Visible = true;
                                row.Cells[0].Borders.Bottom.Visible = false;
                                row.Cells[0].Borders.Left.Visible = false;
                                row.Cells[0].Borders.Top.Visible = false;

                                if (!_isUnwritableCharacters)
                                {
                                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam2);
                                }
                                else
                                {
                                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam2, 8.5));
                                }

                                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                                // Blue for beam 2, matching the blue series.
                                row.Cells[2].Shading.Color = Colors.Blue;
                                row.Cells[3].Borders.Bottom.Visible = false;
                                row.Cells[3].Borders.Right.Visible = false;
                                row.Cells[3].Borders.Left.Visible = true;
                                row.Cells[3].Borders.Top.Visible = false;

                                // Third legend row only when the probe info reports more than two
                                // beams, the same test that adds the green series.
                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    row = table.AddRow();
                                    row.Format.Font.Bold = true;
                                    row.Borders.Width = 1;
                                    row.Borders.Visible = true;
                                    row.Cells[0].Borders.Bottom.Visible = false;
                                    row.Cells[0].Borders.Left.Visible = false;
                                    row.Cells[0].Borders.Top.Visible = false;

                                    if (!_isUnwritableCharacters)
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam3);
                                    }
                                    else
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam3, 8.5));
                                    }

                                    row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                                    row.Cells[2].Shading.Color = Colors.Green;
                                    row.Cells[3].Borders.Bottom.Visible = false;
                                    row.Cells[3].Borders.Right.Visible = false;
                                    row.Cells[3].Borders.Left.Visible = true;
                                    row.Cells[3].Borders.Top.Visible = false;
                                }



                                //Table#2
                                section = document.LastSection.AddParagraph();
                                // A paragraph of two spaces in LastSection after the legend. The
                                // second page's copy of this paragraph later receives a third
                                // space.
                                section.AddText(" ");
                                section.AddText(" ");

                                if (!_isUnwritableCharacters)
                                {
                                    // The charts and their caption go into section_2, which is
                                    // LastSection, so they follow the legend in order.
                                    section_2.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MeasurementStartTime + "  " + beam_start.ToString(CultureInfo.CurrentCulture));
                                }
                                else
                                {
                                    section_2.AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MeasurementStartTime + "  " + beam_start.ToString(CultureInfo.CurrentCulture), 8.5));
                                }

                                // Empty line between the caption and the first chart.
                                section_2.AddParagraph(" ");

                                // SNR chart: a line chart 16 cm wide and 5 cm tall, the same size
                                // as the other three beam-check charts.
                                var chart = section_2.AddChart();
                                chart.Type = ChartType.Line;
                                chart.Width = "16cm";
                                chart.Height = "5cm";

                                // The chart header holds a one-row table: a 12 cm left column for
                                // the title with its unit, and a second column of default width
                                // for the Pass or Fail cell.
                                var header_table = chart.HeaderArea.AddTable();
                                header_table.Borders.Visible = false;

                                column = header_table.AddColumn(Unit.FromCentimeter(12));
                                column.Format.Alignment = ParagraphAlignment.Left;

                                column = header_table.AddColumn();
                                column.Format.Alignment = ParagraphAlignment.Center;

                                row = header_table.AddRow();
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                                if (!_isUnwritableCharacters)
                                {
                                    // The title includes the SNR display unit abbreviation in
                                    // parentheses, so it follows the unit the values were
                                    // converted to.
                                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_StationTable_Snr + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")");

                                    // Fail on red when the LowSnr warning was found, otherwise
                                    // Pass on green.
                                    if (snr_test)
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }
                                else
                                {
                                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_StationTable_Snr + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")", 8.5));

                                    if (snr_test)
                                    {
                                        // In the image path, the Pass and Fail words pass an extra
                                        // argument of 2 to PdfMakeImageOfString, unlike the
                                        // titles.
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }

                                // For each beam, a thin 0.5-point raw line is followed by a
                                // 2-point running-mean line in the same colour. That gives four
                                // series for two beams and six for three.
                                var series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_snr_1);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_snr_1_2);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_snr_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_snr_2_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_snr_3);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 0.5;
                                    series.MarkerStyle = MarkerStyle.None;

                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_snr_3_2);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 2;
                                    series.MarkerStyle = MarkerStyle.None;
                                }

                                // MajorTickMark is set to Outside and then to None, so the X axis
                                // ends up with no tick marks. The scale runs from 1 to the sample
                                // count.
                                chart.XAxis.MajorTickMark = TickMarkType.Outside;
                                chart.XAxis.MaximumScale = num_beam_check_samples;
                                chart.XAxis.MinimumScale = 1;
                                chart.XAxis.MajorTickMark = TickMarkType.None;
                                chart.XAxis.TickLabels.Font.Size = 6;
                                chart.XAxis.Title.Font.Size = 8;

                                chart.YAxis.MajorTickMark = TickMarkType.Outside;
                                // Pads the SNR axis by 10% of the data span and 0.001 at each end,
                                // then rounds outward to whole units so that no line touches the
                                // plot border, also when every sample is equal. Example: min 20.4
                                // and max 30.2 give a span of 9.8. The axis then runs from
                                // floor(19.419) = 19 to ceil(31.181) = 32.
                                chart.YAxis.MaximumScale = Math.Ceiling(snr_axis_maximum + 0.1 * (snr_axis_maximum - snr_axis_minimum) + 0.001);
                                chart.YAxis.MinimumScale = Math.Floor(snr_axis_minimum - 0.1 * (snr_axis_maximum - snr_axis_minimum) - 0.001);

                                // The major tick is one fifth of the axis span, truncated to three
                                // decimals. Example: a span of 13 gives a tick of 2.6, about five
                                // gridlines. If truncation leaves zero, the tick falls back to a
                                // quarter of the span. That needs a span under 0.005, which the
                                // whole-unit bounds above, at least 2 apart, do not give.
                                if (Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000 > 0)
                                {
                                    chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                                }
                                else
                                {
                                    // Fallback when a fifth of the span truncates to zero.
                                    chart.YAxis.MajorTick = (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale)/4;
                                }
                                
                                // Dashed major gridlines at every MajorTick step, a 0.5-point
                                // frame around the plot and 20 points of padding below it. All
                                // four beam-check charts use these same settings.
                                chart.YAxis.HasMajorGridlines = true;
                                chart.YAxis.MajorGridlines.LineFormat.DashStyle = DashStyle.Dash;
                                chart.YAxis.Title.Font.Size = 8;
                                chart.YAxis.TickLabels.Font.Size = 6;
                                chart.PlotArea.LineFormat.Visible = true;
                                chart.PlotArea.LineFormat.Width = 0.5;
                                chart.PlotArea.FillFormat.Visible = true;
                                chart.PlotArea.BottomPadding = 20;

                                // Noise chart, second on the first page. Its Pass or Fail follows
                                // the NoiseLevel warning.
                                chart = section_2.AddChart();
                                chart.Type = ChartType.Line;
                                chart.Width = "16cm";
                                chart.Height = "5cm";

                                header_table = chart.HeaderArea.AddTable();
                                header_table.Borders.Visible = false;

                                column = header_table.AddColumn(Unit.FromCentimeter(12));
                                column.Format.Alignment = ParagraphAlignment.Left;

                                column = header_table.AddColumn();
                                column.Format.Alignment = ParagraphAlignment.Center;

                                row = header_table.AddRow();
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                                if (!_isUnwritableCharacters)
                                {
                                    // Noise values and their axis title use the counts display
                                    // unit.
                                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_NoiseLevel + "(" + Measurements.Counts.DisplayUnit.Abbreviation + ")");

                                    if (noise_test)
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }
                                else
                                {
                                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_NoiseLevel + "(" + Measurements.Counts.DisplayUnit.Abbreviation + ")", 8.5));

                                    if (noise_test)
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }

                                series = chart.SeriesCollection.AddSeries();
                                // Same series layout and colours as the SNR chart, filled from the
                                // noise arrays.
                                series.Add(beam_check_noise_1);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_noise_1_2);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_noise_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_noise_2_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_noise_3);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 0.5;
                                    series.MarkerStyle = MarkerStyle.None;

                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_noise_3_2);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 2;
                                    series.MarkerStyle = MarkerStyle.None;
                                }

                                chart.XAxis.MajorTickMark = TickMarkType.Outside;
                                chart.XAxis.MaximumScale = num_beam_check_samples;
                                chart.XAxis.MinimumScale = 1;
                                chart.XAxis.MajorTickMark = TickMarkType.None;
                                chart.XAxis.TickLabels.Font.Size = 6;
                                chart.XAxis.Title.Font.Size = 8;

                                chart.YAxis.MajorTickMark = TickMarkType.Outside;
                                // Same whole-unit padding as the SNR axis. Example: noise from 40
                                // to 50 pads to 51.001 and 38.999, so the axis runs from 38 to 52
                                // and the major tick is 2.8.
                                chart.YAxis.MaximumScale = Math.Ceiling(noise_axis_maximum + 0.1 * (noise_axis_maximum - noise_axis_minimum) + 0.001);
                                chart.YAxis.MinimumScale = Math.Floor(noise_axis_minimum - 0.1 * (noise_axis_maximum - noise_axis_minimum) - 0.001);

                                if (Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000 > 0)
                                {
                                    chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                                }
                                else
                                {
                                    chart.YAxis.MajorTick = (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) / 4;
                                }

                                chart.YAxis.HasMajorGridlines = true;
                                chart.YAxis.MajorGridlines.LineFormat.DashStyle = DashStyle.Dash;
                                chart.YAxis.Title.Font.Size = 8;
                                chart.YAxis.TickLabels.Font.Size = 6;
                                chart.PlotArea.LineFormat.Visible = true;
                                chart.PlotArea.LineFormat.Width = 0.5;
                                chart.PlotArea.FillFormat.Visible = true;
                                chart.PlotArea.BottomPadding = 20;

                                // The beam-check warnings table closes the first page. It is
                                // appended through the document, after the two charts.
                                PdfMakeBeamCheckWarningsTable(document, beam_check);

                                // The second page starts here. section_2 now names the new
                                // section, so the spacer, file info table, legend, caption and
                                // both charts below all land in it.
                                section_2 = document.AddSection();

                                section = document.LastSection.AddParagraph();
                                section.Format.SpaceBefore = "0.5cm";
                                section.Format.SpaceAfter = "0.5cm";
                                section.AddText(" ");

                                // File info table repeated at the top of the second page.
                                PdfMakeFileInfoTable(document, iconImageCentimeters);
                                
                                //Table#1 (Repeat)
                                table = document.LastSection.AddTable();
                                // Legend repeated unchanged, since the peak and position charts
                                // use the same beam colours.
                                table.Style = "Table";
                                table.Borders.Visible = true;
                                table.Borders.Width = 1;
                                table.Rows.Height = 10;
                                table.Format.Font.Size = 8;

                                column = table.AddColumn(Unit.FromCentimeter(6));
                                column.Borders.Visible = false;
                                column.Shading.Color = Colors.White;

                                column = table.AddColumn(Unit.FromCentimeter(2));
                                column.Borders.Visible = true;
                                column.Shading.Color = Colors.White;

                                column = table.AddColumn(Unit.FromCentimeter(2));
                                column.Borders.Visible = true;
                                column.Shading.Color = Colors.White;

                                column = table.AddColumn(Unit.FromCentimeter(6));
                                column.Borders.Visible = false;
                                column.Shading.Color = Colors.White;

                                row = table.AddRow();
                                row.Format.Font.Bold = true;
                                row.Borders.Width = 1;
                                row.Borders.Visible = true;
                                row.Cells[0].Borders.Bottom.Visible = false;
                                row.Cells[0].Borders.Left.Visible = false;
                                row.Cells[0].Borders.Top.Visible = false;

                                if (!_isUnwritableCharacters)
                                {
                                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam1);
                                }
                                else
                                {
                                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam1, 8.5));
                                }

                                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                                row.Cells[2].Shading.Color = Colors.Red;
                                row.Cells[3].Borders.Bottom.Visible = false;
                                row.Cells[3].Borders.Right.Visible = false;
                                row.Cells[3].Borders.Left.Visible = true;
                                row.Cells[3].Borders.Top.Visible = false;

                                row = table.AddRow();
                                row.Format.Font.Bold = true;
                                row.Borders.Width = 1;
                                row.Borders.Visible = true;
                                row.Cells[0].Borders.Bottom.Visible = false;
                                row.Cells[0].Borders.Left.Visible = false;
                                row.Cells[0].Borders.Top.Visible = false;

                                if (!_isUnwritableCharacters)
                                {
                                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam2);
                                }
                                else
                                {
                                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam2, 8.5));
                                }

                                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                                row.Cells[2].Shading.Color = Colors.Blue;
                                row.Cells[3].Borders.Bottom.Visible = false;
                                row.Cells[3].Borders.Right.Visible = false;
                                row.Cells[3].Borders.Left.Visible = true;
                                row.Cells[3].Borders.Top.Visible = false;

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    row = table.AddRow();
                                    row.Format.Font.Bold = true;
                                    row.Borders.Width = 1;
                                    row.Borders.Visible = true;
                                    row.Cells[0].Borders.Bottom.Visible = false;
                                    row.Cells[0].Borders.Left.Visible = false;
                                    row.Cells[0].Borders.Top.Visible = false;

                                    if (!_isUnwritableCharacters)
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam3);
                                    }
                                    else
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationPointSnrChart_Legend_Beam3, 8.5));
                                    }

                                    row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
                                    row.Cells[2].Shading.Color = Colors.Green;
                                    row.Cells[3].Borders.Bottom.Visible = false;
                                    row.Cells[3].Borders.Right.Visible = false;
                                    row.Cells[3].Borders.Left.Visible = true;
                                    row.Cells[3].Borders.Top.Visible = false;
                                }



                                //Table#2 (Repeat)
                                section = document.LastSection.AddParagraph();
                                // This paragraph later gets a third space, just before the
                                // warnings table is repeated.
                                section.AddText(" ");
                                section.AddText(" ");

                                if (!_isUnwritableCharacters)
                                {
                                    // Caption repeated so the second page also shows the beam
                                    // check start time.
                                    section_2.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MeasurementStartTime + "  " + beam_start.ToString(CultureInfo.CurrentCulture));
                                }
                                else
                                {
                                    section_2.AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MeasurementStartTime + "  " + beam_start.ToString(CultureInfo.CurrentCulture), 8.5));
                                }

                                section_2.AddParagraph(" ");

                                // Peak-level chart. Its Pass or Fail follows the PeakShape
                                // warning.
                                chart = section_2.AddChart();
                                chart.Type = ChartType.Line;
                                chart.Width = "16cm";
                                chart.Height = "5cm";

                                header_table = chart.HeaderArea.AddTable();
                                header_table.Borders.Visible = false;

                                column = header_table.AddColumn(Unit.FromCentimeter(12));
                                column.Format.Alignment = ParagraphAlignment.Left;

                                column = header_table.AddColumn();
                                column.Format.Alignment = ParagraphAlignment.Center;

                                row = header_table.AddRow();
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                                if (!_isUnwritableCharacters)
                                {
                                    // The unit shown is the SNR display unit, because peak levels
                                    // were converted with the SNR converter.
                                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_PeakLevel + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")");

                                    if (peak_test)
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }
                                else
                                {
                                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_PeakLevel + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")", 8.5));

                                    if (peak_test)
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_peak_1);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_peak_1_2);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_peak_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_peak_2_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_peak_3);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 0.5;
                                    series.MarkerStyle = MarkerStyle.None;

                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_peak_3_2);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 2;
                                    series.MarkerStyle = MarkerStyle.None;
                                }

                                chart.XAxis.MajorTickMark = TickMarkType.Outside;
                                chart.XAxis.MaximumScale = num_beam_check_samples;
                                chart.XAxis.MinimumScale = 1;
                                chart.XAxis.MajorTickMark = TickMarkType.None;
                                chart.XAxis.TickLabels.Font.Size = 6;
                                chart.XAxis.Title.Font.Size = 8;

                                chart.YAxis.MajorTickMark = TickMarkType.Outside;
                                // Whole-unit padding as for the SNR axis. Example: peak levels
                                // from 60 to 70 give an axis from 58 to 72 and a major tick of
                                // 2.8.
                                chart.YAxis.MaximumScale = Math.Ceiling(peak_axis_maximum + 0.1 * (peak_axis_maximum - peak_axis_minimum) + 0.001);
                                chart.YAxis.MinimumScale = Math.Floor(peak_axis_minimum - 0.1 * (peak_axis_maximum - peak_axis_minimum) - 0.001);

                                if (Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000 > 0)
                                {
                                    chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                                }
                                else
                                {
                                    chart.YAxis.MajorTick = (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) / 4;
                                }

                                chart.YAxis.HasMajorGridlines = true;
                                chart.YAxis.MajorGridlines.LineFormat.DashStyle = DashStyle.Dash;
                                chart.YAxis.Title.Font.Size = 8;
                                chart.YAxis.TickLabels.Font.Size = 6;
                                chart.PlotArea.LineFormat.Visible = true;
                                chart.PlotArea.LineFormat.Width = 0.5;
                                chart.PlotArea.FillFormat.Visible = true;
                                chart.PlotArea.BottomPadding = 20;

                                // Peak-position chart, second on this page. Its Pass or Fail
                                // follows the PeakPosition warning.
                                chart = section_2.AddChart();
                                chart.Type = ChartType.Line;
                                chart.Width = "16cm";
                                chart.Height = "5cm";

                                header_table = chart.HeaderArea.AddTable();
                                header_table.Borders.Visible = false;

                                column = header_table.AddColumn(Unit.FromCentimeter(12));
                                column.Format.Alignment = ParagraphAlignment.Left;

                                column = header_table.AddColumn();
                                column.Format.Alignment = ParagraphAlignment.Center;

                                row = header_table.AddRow();
                                row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                                if (!_isUnwritableCharacters)
                                {
                                    // The title carries the distance display unit used for the
                                    // position values.
                                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_PeakPosition + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")");

                                    if (position_test)
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }
                                else
                                {
                                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_PeakPosition + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")", 8.5));

                                    if (position_test)
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Red;
                                    }
                                    else
                                    {
                                        row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass, 8.5, 2));
                                        row.Cells[1].Shading.Color = Colors.Green;
                                    }
                                }

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_position_1);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_position_1_2);
                                series.LineFormat.Color = Colors.Red;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_position_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 0.5;
                                series.MarkerStyle = MarkerStyle.None;

                                series = chart.SeriesCollection.AddSeries();
                                series.Add(beam_check_position_2_2);
                                series.LineFormat.Color = Colors.Blue;
                                series.LineFormat.Width = 2;
                                series.MarkerStyle = MarkerStyle.None;

                                if (beam_check.ProbeInfo.NumberOfBeams > 2)
                                {
                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_position_3);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 0.5;
                                    series.MarkerStyle = MarkerStyle.None;

                                    series = chart.SeriesCollection.AddSeries();
                                    series.Add(beam_check_position_3_2);
                                    series.LineFormat.Color = Colors.Green;
                                    series.LineFormat.Width = 2;
                                    series.MarkerStyle = MarkerStyle.None;
                                }

                                chart.XAxis.MajorTickMark = TickMarkType.Outside;
                                chart.XAxis.MaximumScale = num_beam_check_samples;
                                chart.XAxis.MinimumScale = 1;
                                chart.XAxis.MajorTickMark = TickMarkType.None;
                                chart.XAxis.TickLabels.Font.Size = 6;
                                chart.XAxis.Title.Font.Size = 8;

                                chart.YAxis.MajorTickMark = TickMarkType.Outside;
                                // Unlike the other three charts, this axis is rounded outward to
                                // thousandths rather than whole units, so a span of a few
                                // hundredths is not stretched to a whole unit. Example: positions
                                // from 0.1204 to 0.1604 give a span of 0.04, a maximum of
                                // ceil(165.4)/1000 = 0.166 and a minimum of floor(115.4)/1000 =
                                // 0.115.
                                chart.YAxis.MaximumScale = Math.Ceiling((position_axis_maximum + 0.1 * (position_axis_maximum - position_axis_minimum) + 0.001) * 1000) / 1000;
                                chart.YAxis.MinimumScale = Math.Floor((position_axis_minimum - 0.1 * (position_axis_maximum - position_axis_minimum) - 0.001) * 1000) / 1000;

                                // On this axis the fallback can be reached. Example: positions all
                                // at 0.1504 give bounds of 0.152 and 0.149, a span of 0.003. A
                                // fifth of it, 0.0006, truncates to 0 at three decimals, so the
                                // tick becomes 0.003 / 4 = 0.00075. For the 0.115 to 0.166 axis
                                // above, the tick is 0.01.
                                if (Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000 > 0)
                                {
                                    chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                                }
                                else
                                {
                                    chart.YAxis.MajorTick = (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) / 4;
                                }

                                chart.YAxis.HasMajorGridlines = true;
                                chart.YAxis.MajorGridlines.LineFormat.DashStyle = DashStyle.Dash;
                                chart.YAxis.Title.Font.Size = 8;
                                chart.YAxis.TickLabels.Font.Size = 6;
                                chart.PlotArea.LineFormat.Visible = true;
                                chart.PlotArea.LineFormat.Width = 0.5;
                                chart.PlotArea.FillFormat.Visible = true;
                                chart.PlotArea.BottomPadding = 20;


                                // Adds a third space to this page's two-space paragraph, and an
                                // empty paragraph in section_2, before the warnings table is
                                // repeated.
                                section.AddText(" ");
                                section_2.AddParagraph(" ");


                                // The warnings table is repeated at the end of the second page, so
                                // both pages carry the check results.
                                PdfMakeBeamCheckWarningsTable(document, beam_check);
                            }
                        }
                    }
                }

                // The air pressure step needs a FlowTrackerDataFile with at least one pressure
                // measurement, and the setting on. The data checks come first, so the setting is
                // not read when there is no data.
                if (ViewModel.FlowTrackerDataFile != null && ViewModel.FlowTrackerDataFile.AirPressureMeasurements != null && ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count > 0 && pdfSettings.GetBool("PdfChartIncludePressureCalibration", true))
                {
                    // The offset is read from DataFileEdited, the same source the beam checks use,
                    // while the pressures come from FlowTrackerDataFile.
                    var offset = ViewModel.DataFileEdited.Properties.LocalTimeUtcOffset;

                    var airpressureMeasurementsCount = ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count;

                    var airpressureArray = new double[airpressureMeasurementsCount];

                    var dateTimeArray = new DateTime[airpressureMeasurementsCount];

                    // Seeds for the running maximum and minimum. The count is at least 1 here, so
                    // the first measurement replaces both.
                    var highestDisplayedValue = double.MinValue;
                    var lowestDisplayedValue = double.MaxValue;

                    for (var j = 0; j < airpressureMeasurementsCount; j++)
                    {
                        // Each pressure is stored in the display unit, and its time is shifted to
                        // local time at the same index. The times go to the table and the
                        // pressures to the chart.
                        airpressureArray[j] = Measurements.Pressure.ConvertToDisplayUnit(ViewModel.FlowTrackerDataFile.AirPressureMeasurements[j].Pressure);

                        dateTimeArray[j] = ViewModel.FlowTrackerDataFile.AirPressureMeasurements[j].Time.Add(offset);

                        if (airpressureArray[j] > highestDisplayedValue)
                        {
                            highestDisplayedValue = airpressureArray[j];
                        }

                        if (airpressureArray[j] < lowestDisplayedValue)
                        {
                            lowestDisplayedValue = airpressureArray[j];
                        }
                    }

                    // Adds a new page when an earlier table step ran, as for the beam checks.
                    if (some_tables_made)
                    {
                        section_2 = document.AddSection();
                    }

                    if (pdf_boxes_present)
                    {
                        section = document.LastSection.AddParagraph();
                        section.Format.SpaceBefore = "0.5cm";
                        section.Format.SpaceAfter = "0.5cm";
                        section.AddText(" ");
                    }

                    pdf_boxes_present = true;

                    // File info table at the top of the pressure page.
                    PdfMakeFileInfoTable(document, iconImageCentimeters);

                    // The table goes into section_2, the first section when no section was added
                    // for this block.
                    PdfMakeAirPressureMeasurementsTable(section_2, airpressureMeasurementsCount, dateTimeArray);


                    // The chart needs at least two measurements; with one, only the table is
                    // written.
                    if (ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count > 1)
                    {
                        var chart = section_2.AddChart();
                        chart.Type = ChartType.Line;
                        chart.Width = "16cm";
                        chart.Height = "5cm";

                        var header_table = chart.HeaderArea.AddTable();
                        header_table.Borders.Visible = false;

                        var column = header_table.AddColumn(Unit.FromCentimeter(12));
                        column.Format.Alignment = ParagraphAlignment.Left;

                        column = header_table.AddColumn();
                        column.Format.Alignment = ParagraphAlignment.Center;

                        var row = header_table.AddRow();
                        row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                        // One BlueViolet 2-point series of the pressures in measurement order. No
                        // legend table is added for it.
                        var series = chart.SeriesCollection.AddSeries();
                        series.Add(airpressureArray);
                        series.LineFormat.Color = Colors.BlueViolet;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MarkerStyle.None;

                        chart.XAxis.MajorTickMark = TickMarkType.Outside;
                        // X axis from 1 to the measurement count, with tick marks left off as on
                        // the beam-check charts.
                        chart.XAxis.MaximumScale = airpressureMeasurementsCount;
                        chart.XAxis.MinimumScale = 1;
                        chart.XAxis.MajorTickMark = TickMarkType.None;
                        chart.XAxis.TickLabels.Font.Size = 6;
                        chart.XAxis.Title.Font.Size = 8;

                        chart.YAxis.MajorTickMark = TickMarkType.Outside;
                        // Pads by 10% of the span plus 0.1 at each end and rounds outward to
                        // hundredths. Example: pressures from 98.5 to 99.5 give an axis of about
                        // 98.3 to 99.7.
                        chart.YAxis.MaximumScale = Math.Ceiling((highestDisplayedValue + 0.1 * (highestDisplayedValue - lowestDisplayedValue) + 0.1) * 100) / 100;
                        chart.YAxis.MinimumScale = Math.Floor((lowestDisplayedValue - 0.1 * (highestDisplayedValue - lowestDisplayedValue) - 0.1) * 100) / 100;
                        // The tick is a fifth of the span, cut to hundredths, with no fallback.
                        // The 0.1 padding keeps the span near 0.2 or more, so the tick stays above
                        // zero. For the 98.3 to 99.7 axis it is about 0.28.
                        chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 100) / 100;
                        chart.YAxis.HasMajorGridlines = true;
                        chart.YAxis.MajorGridlines.LineFormat.DashStyle = DashStyle.Dash;
                        chart.YAxis.Title.Font.Size = 8;
                        chart.YAxis.TickLabels.Font.Size = 6;
                        chart.PlotArea.LineFormat.Visible = true;
                        chart.PlotArea.LineFormat.Width = 0.5;
                        chart.PlotArea.FillFormat.Visible = true;
                        chart.PlotArea.BottomPadding = 20;
                    }
                }
            }


            // Saving the document
			{
				// PdfDocumentRenderer(true) renders with Unicode text encoding, and the whole
				// document built above is handed to it.
				var renderer = new PdfDocumentRenderer(true) { Document = document };
				{
					// The .pdf extension is appended to FileNameAndPath as it is, so any extension
					// already in the name stays. An earlier report at that path is replaced.
					var path = ViewModel.FileNameAndPath + ".pdf";

					if (File.Exists(path))
					{
						try
						{
							// Rendering runs before the delete, so a failure while laying out the
							// document leaves the previous PDF untouched. Only a failure in Save
							// after the delete leaves no file.
							renderer.RenderDocument();
							File.Delete(path);
							renderer.PdfDocument.Save(path);
							renderer.PdfDocument.Close();
							renderer.PdfDocument.Dispose();
							renderer = null;
							document = null;
							document = new Document();
							renderer = new PdfDocumentRenderer();
						}
						catch (Exception ex)
						{
							// Errors from rendering or saving show only their message. The handler
							// then goes on to the open attempt and to hiding the grid.
							System.Windows.MessageBox.Show(ex.Message);
						}
					}
					else
					{
						try
						{
							// Same render, save, close and dispose sequence as above, without the
							// delete.
							renderer.RenderDocument();
							renderer.PdfDocument.Save(path);
							renderer.PdfDocument.Close();
							renderer.PdfDocument.Dispose();
							renderer = null;
							document = null;
							document = new Document();
							renderer = new PdfDocumentRenderer();
						}
						catch (Exception ex)
						{
							System.Windows.MessageBox.Show(ex.Message);
						}
					}

				    try
				    {
                        // Hands the PDF path to Process.Start. This runs whether or not the save
                        // succeeded, and any failure, such as no file at the path, is shown in its
                        // own message box.
                        System.Diagnostics.Process.Start(path);

                    }
				    catch (Exception ex)
				    {
				        System.Windows.MessageBox.Show(ex.Message);
				    }
				}
			}

			// Hidden again after saving and opening. Both steps catch their errors, so this line
			// is reached unless something outside those try blocks throws.
			SummaryChartsGrid.Visibility = Visibility.Hidden;
        }

        #endregion
    }
}
