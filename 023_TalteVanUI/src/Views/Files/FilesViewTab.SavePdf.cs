/*
 * Builds a PDF summary report of the open data file with MigraDoc when the save button is clicked,
 * then opens it. The handler first sets up styles, a dated page header, and a logo-and-title
 * table. It then snapshots several on-screen WPF panels to PNG files in the application data
 * folder and places them as images. Next it draws four line charts and a warning box for each
 * in-air beam check, and a chart plus a table for the air pressure readings. The whole document
 * exists only in memory until RenderDocument runs at the end, so every PNG it points to must
 * already be written by then. SummaryChartsGrid is forced visible at the start and hidden again at
 * the end.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe.Diagnostics;

using TalteVan.Globals;
using TalteVan.Globals.Persistence;

using TalteVan.Localization;

using TalteVan.Units;

using TalteVan.UI.Mvvm;
using TalteVan.UI.Controls.MessageBox;

using MigraDocCore.Rendering;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewTab : UserControlBase<FilesViewTabModel>
    {
        #region Button Events
        /// <summary>
        /// Click handler that does all of the work in one synchronous pass: it builds the document,
        /// writes the images, renders, saves to ViewModel.FileNameAndPath plus ".pdf", and opens
        /// the result. It returns nothing. Problems with the logo, rendering, saving or opening are
        /// reported through message boxes rather than thrown, so the handler always runs through to
        /// the final visibility reset.
        /// </summary>
        private void Button_SavePdfMigraDoc_OnClick(object sender, RoutedEventArgs e)
        {
            // The settings bag is read once here and used only to look up the "PdfIconImagePath"
            // logo path further down.
            PropertyBag pdfProperties = AppSettings.PdfSettings;
            // The charts grid is made visible before anything is captured, because a hidden
            // element has no layout to render; it is hidden again at the end of the handler.
            SummaryChartsGrid.Visibility = Visibility.Visible;

            // This object model only describes the layout. Nothing is drawn until the renderer
            // runs near the end, so the order in which sections, tables and charts are added here
            // is the order they appear in the PDF.
            MigraDocCore.DocumentObjectModel.Document document = new MigraDocCore.DocumentObjectModel.Document();
            // The title goes into the PDF's document information metadata; it is not printed on
            // any page.
            document.Info.Title = Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_DataCollectionEngine2;

            // "Normal" is the base style. Setting Verdana here carries over to styles based on it,
            // including the "Title" and "Table" styles added below, which also name Verdana
            // explicitly.
            MigraDocCore.DocumentObjectModel.Style style = document.Styles["Normal"];
            style.Font.Name = "Verdana";

            // The same style variable is reused for each style in turn. This one is the built-in
            // header style that the dated header paragraph picks up.
            style = document.Styles["Header"];
            // The right tab stop at 16 cm aligns the tab-prefixed date in the header with the
            // right edge of the text area.
            style.ParagraphFormat.AddTabStop("16cm", MigraDocCore.DocumentObjectModel.TabAlignment.Right);

            // A bold 18-point style based on "Normal", assigned below to the cell that holds the
            // report title.
            style = document.Styles.AddStyle("Title", "Normal");
            style.Font.Name = "Verdana";
            style.Font.Bold = true;
            style.Font.Size = 18;

            // A 10-point Verdana style based on "Normal", registered under the name "Table".
            style = document.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Verdana";
            style.Font.Size = 10;

            // This first section holds the header, the logo and title row, and the first captured
            // panels. Later blocks call AddSection to start each further part of the report.
            MigraDocCore.DocumentObjectModel.Section section = document.AddSection();
            MigraDocCore.DocumentObjectModel.HeaderFooter headerFooter = section.Headers.Primary;
            // The export time is read from the local clock, and the default DateTime.ToString
            // gives its format in the current culture.
            DateTime d = DateTime.Now;
            // The leading tab moves the date to the right-aligned tab stop.
            string date = "\t" + d.ToString();
            // The header paragraph uses the Header style, so the leading tab lines the date up
            // with the 16 cm right tab stop.
            headerFooter.AddParagraph(date);
            // Half a centimetre of space after the header keeps the date clear of the body on each
            // page.
            headerFooter.Format.SpaceAfter = "0.5cm";

            // These three variables are declared once and reassigned for every table and chart
            // that follows. Each block must set up its own table, column and row before using
            // them.
            MigraDocCore.DocumentObjectModel.Tables.Table table;
            MigraDocCore.DocumentObjectModel.Tables.Column column;
            MigraDocCore.DocumentObjectModel.Tables.Row row;

            // LastSection is still the section added above, so this table sits directly under the
            // header.
            table = document.LastSection.AddTable();
            // Borders are hidden so the logo and title look like free-standing page content rather
            // than a grid.
            table.Borders.Visible = false;
            // Padding values given as plain numbers are MigraDoc points: 5 points above and below
            // each cell's content.
            table.TopPadding = 5;
            table.BottomPadding = 5;

            // The 4 cm logo column and the 13 cm title column together make the row 17 cm wide.
            // The logo sits at the left and the title is right-aligned.
            column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(4));
            column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left);
            column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(13));
            column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Right);
            // A 50-point row height gives the 2 cm logo and the 18-point title a shared band to be
            // centred in.
            table.Rows.Height = 50;

            // The only row of this table; cell 0 receives the logo and cell 1 the title.
            row = table.AddRow();

            // The built-in default image is the starting value and is replaced only when the
            // configured file exists on disk.
            string imagePath = GlobalConstants.ApplicationDefaultPdfIconImagePath;

            // If the configured logo file is missing, the default image is used and the user is
            // told. The report is still produced.
            if (File.Exists(pdfProperties.GetString("PdfIconImagePath")))
            {
                // The path is read again, this time with the default image as the fallback for a
                // missing setting.
                imagePath = pdfProperties.GetString("PdfIconImagePath", GlobalConstants.ApplicationDefaultPdfIconImagePath);
            }
            else
            {
                // The notice is owned by the window that hosts this tab. It appears on every
                // export for as long as the configured logo file is missing.
                MessageBoxEx.Show(Window.GetWindow(this),
                                  Lang.PC_Settings_General_PdfImageFileNotFoundUsingDefaultImage,
                                  Lang.SS_Common_Information,
                                  MessageBoxIcon.Information,
                                  null);
            }

            // The logo is fixed at 2 cm high, and its width follows from the locked aspect ratio.
            MigraDocCore.DocumentObjectModel.Shapes.Image image = row.Cells[0].AddImage(imagePath);
            image.Height = "2cm";
            image.LockAspectRatio = true;
            // Centring the row vertically lines the logo and the title up against each other
            // within the 50-point band.
            row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            // The localized summary title goes into the right-hand cell. Assigning the "Title"
            // style to that cell makes it bold 18-point Verdana.
            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_SummaryTitle);
            row.Cells[1].Style = "Title";

            // The chart and series variables are reused for every chart in the beam check and
            // pressure blocks, in the same way as the table variables above.
            MigraDocCore.DocumentObjectModel.Shapes.Charts.Chart chart; // Chart to be inserted into document
            MigraDocCore.DocumentObjectModel.Shapes.Charts.Series series;

            // A zero width or height would make RenderTargetBitmap throw, so a view that has not
            // been laid out is left out of the report.
            if (PdfSingleColumnGrid.ActualWidth > 0 && PdfSingleColumnGrid.ActualHeight > 0)
            {
                // Create full page with a single bitmap image
                RenderTargetBitmap rtb = new RenderTargetBitmap((int) PdfSingleColumnGrid.ActualWidth, (int) PdfSingleColumnGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                // At 96 dpi one bitmap pixel equals one WPF device-independent unit, so the bitmap
                // matches the grid's laid-out size, with fractions dropped by the int casts.
                // Render draws the grid as it currently appears on screen.
                rtb.Render(PdfSingleColumnGrid);

                // Create a temporary location for the PNG file to be used by the PDF viewer
                string tempPath = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_Summary.png");

                // FileMode.Create overwrites the image from the previous export. MigraDoc reads
                // the file by path during rendering, so it has to stay in place until
                // RenderDocument finishes.
                using (FileStream file = new FileStream(tempPath, FileMode.Create))
                {
                    // A single-frame PNG is encoded from the bitmap. The using block closes the
                    // stream, so the file is complete on disk before MigraDoc reads it at render
                    // time.
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(rtb));
                    encoder.Save(file);
                }
                // Added to the first section, so the summary image follows the logo and title on
                // the first page.
                image = document.LastSection.AddImage(tempPath);
                image.LockAspectRatio = true;
                // Every captured panel in this handler is scaled to 16 cm wide, the same width as
                // the charts built later, with the height following from the image's own aspect
                // ratio.
                image.Width = "16cm";
            }

            // The configuration-changes panel goes through the same capture as the summary grid
            // and is skipped when it has no laid-out size.
            if (MeasurementSummaryConfigurationChanges.ActualHeight > 0 && MeasurementSummaryConfigurationChanges.ActualWidth > 0)
            {
                // Each capture uses a fixed file name in the application data folder, so every
                // export overwrites the previous image of that name. PdfMakeImageOfString uses a
                // Guid per file instead.
                string path = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_ConfigurationChanges.png");
                // The bitmap is sized from the panel's current layout, and the size check above
                // keeps both dimensions at one pixel or more.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int) MeasurementSummaryConfigurationChanges.ActualWidth, (int) MeasurementSummaryConfigurationChanges.ActualHeight, 96, 96, PixelFormats.Pbgra32);

                if (MeasurementSummaryConfigurationChanges != null)
                {
                    // The panel is drawn into the bitmap as currently shown, before encoding.
                    rtb.Render(MeasurementSummaryConfigurationChanges);

                    // FileMode.Create replaces any earlier file of this name, so the report never
                    // picks up a stale configuration image.
                    using (FileStream file = new FileStream(path, FileMode.Create))
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(rtb));
                        encoder.Save(file);
                    }

                    // This image also goes into the first section, after the summary image, so it
                    // flows on from that content rather than starting a page.
                    image = document.LastSection.AddImage(path);
                    image.LockAspectRatio = true;
                    image.Width = "16cm";
                }
            }

            // Render data grid
            // Export Data grid as an image
            Rect size = VisualTreeHelper.GetDescendantBounds(SummaryChartsGrid);
            // Descendant bounds are used here instead of ActualWidth, so content that extends past
            // the grid's own layout size is also captured.
            if (size.Width > 0 && size.Height > 0)
            {
                // Create full page with a single bitmap image
                RenderTargetBitmap rtb = new RenderTargetBitmap((int) size.Width, (int) size.Height, 96, 96, PixelFormats.Pbgra32);
                // The DrawingVisual is drawn into but never rendered; only the grid itself is
                // rendered into the bitmap below.
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext drawingContext = dv.RenderOpen())
                {
                    // A VisualBrush that paints the charts grid, drawn into the rectangle sized
                    // from the descendant bounds.
                    VisualBrush vb = new VisualBrush(SummaryChartsGrid);
                    drawingContext.DrawRectangle(vb, null, new Rect(new Point(), size.Size));
                }
                // Only this call fills the bitmap that is encoded below, using the grid's current
                // on-screen appearance.
                rtb.Render(SummaryChartsGrid);

                // Create a temporary location for the PNG file to be used by the PDF viewer
                string tempPath = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_SectionCharts.png");
                // The charts image is written and closed before its path is handed to the
                // document.
                using (FileStream file = new FileStream(tempPath, FileMode.Create))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(rtb));
                    encoder.Save(file);
                }

                // A new section starts the charts image on a new page.
                section = document.AddSection();
                // The image goes into the new section rather than LastSection of the first page.
                image = section.AddImage(tempPath);
                image.LockAspectRatio = true;
                image.Width = "16cm";
            }

            // The summary data grid is sized from its laid-out ActualWidth and ActualHeight, so
            // the bitmap covers what the grid currently occupies on screen.
            if (MeasurementSummaryDataGrid.ActualHeight > 0 && MeasurementSummaryDataGrid.ActualWidth > 0)
            {
                // Export Data grid as an image
                RenderTargetBitmap rtb = new RenderTargetBitmap((int) MeasurementSummaryDataGrid.ActualWidth, (int) MeasurementSummaryDataGrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);

                // Create a temporary location for the PNG file to be used by the PDF viewer
                string tempPath = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_Measurements.png");

                // The grid image is added only when there are summary rows, even if the grid has a
                // size.
                if (ViewModel.MeasurementSummaryList != null && ViewModel.MeasurementSummaryList.Count > 0)
                {
                    // Rendering happens inside the list check, so an empty or null summary list
                    // produces neither a PNG nor a page.
                    rtb.Render(MeasurementSummaryDataGrid);

                    // Writes FT2_Measurements.png and closes it before the document refers to it.
                    using (FileStream file = new FileStream(tempPath, FileMode.Create))
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(rtb));
                        encoder.Save(file);
                    }

                    // The measurements image gets its own section and so starts on a fresh page.
                    section = document.AddSection();
                    image = section.AddImage(tempPath);
                    image.LockAspectRatio = true;
                    image.Width = "16cm";
                }
            }

            // The warnings panel is captured whenever it has a laid-out size. Unlike the data
            // grid, no check on list contents is made.
            if (MeasurementSummaryWarnings.ActualHeight > 0 && MeasurementSummaryWarnings.ActualWidth > 0)
            {
                // Export Data grid as an image
                RenderTargetBitmap rtb = new RenderTargetBitmap((int) MeasurementSummaryWarnings.ActualWidth, (int) MeasurementSummaryWarnings.ActualHeight, 96, 96, PixelFormats.Pbgra32);

                // Create a temporary location for the PNG file to be used by the PDF viewer
                string tempPath = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_Warnings.png");

                // The warnings panel is drawn as currently displayed, then encoded to
                // FT2_Warnings.png.
                rtb.Render(MeasurementSummaryWarnings);

                using (FileStream file = new FileStream(tempPath, FileMode.Create))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(rtb));
                    encoder.Save(file);
                }

                // Warnings get their own section, after the measurements page.
                section = document.AddSection();
                image = section.AddImage(tempPath);
                image.LockAspectRatio = true;
                image.Width = "16cm";
            }

            // In-Air BeamChecks
            if (ViewModel.DataFileEdited != null && (ViewModel.DataFileEdited.BeamChecks != null && ViewModel.DataFileEdited.BeamChecks.Count > 0))
            {
                // Time zone offset for all results
                TimeSpan offset = ViewModel.DataFileEdited.Properties.LocalTimeUtcOffset;

                // Beam Check Charting
                for (int index = 0; index < ViewModel.DataFileEdited.BeamChecks.Count; index++)
                {
                    // The complete file's copy of the beam check is used for its samples, probe
                    // info and warnings.
                    BeamCheck check = ViewModel.FlowTrackerDataFileComplete.GetBeamCheck(ViewModel.DataFileEdited.BeamChecks[index]);
                    // A check with no samples is skipped entirely. Min() and Max() on the empty
                    // arrays would throw.
                    int count = check.Samples.Count;

                    // Only checks with samples produce a heading, charts and a warning box. Others
                    // add nothing to the report.
                    if (count > 0)
                    {
                        
                        // The first sample's time is taken as the start of the check for the
                        // heading.
                        DateTime s = check.Samples[0].Time;
                        // Sample times are shifted by the file's UTC offset so the heading shows
                        // local time.
                        DateTime beamCheckStartTime = (s.Add(offset));

                        // One array per statistic and beam (SNR, noise, peak position, peak level
                        // for beams 1 to 3), each sized to the sample count. Slot i holds sample i
                        // converted to display units.
                        double[] snr1 = new double[count];
                        double[] snr2 = new double[count];
                        double[] snr3 = new double[count];
                        double[] noise1 = new double[count];
                        double[] noise2 = new double[count];
                        double[] noise3 = new double[count];
                        double[] peakPos1 = new double[count];
                        double[] peakPos2 = new double[count];
                        double[] peakPos3 = new double[count];
                        double[] peakSnr1 = new double[count];
                        double[] peakSnr2 = new double[count];
                        double[] peakSnr3 = new double[count];

                        // Twelve matching arrays hold the running mean of each statistic up to
                        // each sample. They are plotted as the thick lines over the thin raw
                        // lines.
                        double[] snr1Avg = new double[count];
                        double[] snr2Avg = new double[count];
                        double[] snr3Avg = new double[count];
                        double[] noise1Avg = new double[count];
                        double[] noise2Avg = new double[count];
                        double[] noise3Avg = new double[count];
                        double[] peakPos1Avg = new double[count];
                        double[] peakPos2Avg = new double[count];
                        double[] peakPos3Avg = new double[count];
                        double[] peakSnr1Avg = new double[count];
                        double[] peakSnr2Avg = new double[count];
                        double[] peakSnr3Avg = new double[count];

                        // The position counter advanced by hand inside the foreach. It maps each
                        // sample to the same slot in all twenty-four arrays.
                        int i = 0;
                        foreach (DiagnosticsSample sample in check.Samples)
                        {
                            // ConvertToDisplayUnit turns stored values into the user's chosen
                            // display unit, so the charts, their axis ranges and the unit
                            // abbreviations in the chart labels all agree.
                            snr1[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Snr, sample.Adv.Snr.Beam0);
                            snr2[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Snr, sample.Adv.Snr.Beam1);
                            noise1[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Counts, sample.Beams[0].Statistics.NoiseLevel);
                            noise2[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Counts, sample.Beams[1].Statistics.NoiseLevel);
                            // Peak position is converted as a distance; its axis below is rounded
                            // to thousandths.
                            peakPos1[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Distance, sample.Beams[0].Statistics.PeakPosition);
                            peakPos2[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Distance, sample.Beams[1].Statistics.PeakPosition);
                            // Peak level is converted with the SNR measurement type, which is why
                            // its chart label shows the SNR unit abbreviation.
                            peakSnr1[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Snr, sample.Beams[0].Statistics.PeakLevel);
                            peakSnr2[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Snr, sample.Beams[1].Statistics.PeakLevel);

                            // Third-beam arrays stay at zero for samples that report two beams or
                            // fewer.
                            if (sample.Adv.Snr.GetBeamCount() > 2)
                            {
                                snr3[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Snr, sample.Adv.Snr.Beam2);
                                noise3[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Counts, sample.Beams[2].Statistics.NoiseLevel);
                                peakPos3[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Distance, sample.Beams[2].Statistics.PeakPosition);
                                peakSnr3[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Snr, sample.Beams[2].Statistics.PeakLevel);
                            }

                            // For the first sample the mean is the value itself, so it is copied
                            // directly instead of summed.
                            if (i < 1)
                            {
                                snr1Avg[i] = snr1[i];
                                snr2Avg[i] = snr2[i];
                                noise1Avg[i] = noise1[i];
                                noise2Avg[i] = noise2[i];
                                peakPos1Avg[i] = peakPos1[i];
                                peakPos2Avg[i] = peakPos2[i];
                                peakSnr1Avg[i] = peakSnr1[i];
                                peakSnr2Avg[i] = peakSnr2[i];

                                // The first-sample copy for beam 3 follows the same per-sample
                                // beam count test as the values above.
                                if (sample.Adv.Snr.GetBeamCount() > 2)
                                {
                                    snr3Avg[i] = snr3[i];
                                    noise3Avg[i] = noise3[i];
                                    peakPos3Avg[i] = peakPos3[i];
                                    peakSnr3Avg[i] = peakSnr3[i];
                                }
                            }
                            else
                            {
                                // Slots after index i are still zero from the array allocation, so
                                // summing the whole array gives the sum of samples 0..i, and the
                                // result is the running mean up to this sample. Example: values
                                // 10, 20, 30 give 10, 15, 20. This holds only while the arrays are
                                // filled strictly in order.
                                snr1Avg[i] = snr1.Sum() / (i + 1);
                                snr2Avg[i] = snr2.Sum() / (i + 1);
                                noise1Avg[i] = noise1.Sum() / (i + 1);
                                noise2Avg[i] = noise2.Sum() / (i + 1);
                                peakPos1Avg[i] = peakPos1.Sum() / (i + 1);
                                peakPos2Avg[i] = peakPos2.Sum() / (i + 1);
                                peakSnr1Avg[i] = peakSnr1.Sum() / (i + 1);
                                peakSnr2Avg[i] = peakSnr2.Sum() / (i + 1);

                                // Here each sample decides whether beam 3 gets a running mean.
                                // Which series and ranges appear on the charts is decided
                                // separately by check.ProbeInfo.NumberOfBeams.
                                if (sample.Adv.Snr.GetBeamCount() > 2)
                                {
                                    snr3Avg[i] = snr3.Sum() / (i + 1);
                                    noise3Avg[i] = noise3.Sum() / (i + 1);
                                    peakPos3Avg[i] = peakPos3.Sum() / (i + 1);
                                    peakSnr3Avg[i] = peakSnr3.Sum() / (i + 1);
                                }
                            }

                            // The counter advances only after both the value and its mean are
                            // stored, so the next sample's sums include this one.
                            i++;
                        }

                        // Min and Max run over whole arrays, which is safe because count is at
                        // least 1 here. Example: beam 1 from 20 to 35 and beam 2 from 22 to 40
                        // give snrMin 20 and snrMax 40.
                        double snrMin = Math.Min(snr1.Min(), snr2.Min());
                        double snrMax = Math.Max(snr1.Max(), snr2.Max());
                        // The third beam joins the axis range only when the probe reports more
                        // than two beams. Otherwise its all-zero array would pull the minimum down
                        // to zero.
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            snrMin = Math.Min(snrMin, snr3.Min());
                            snrMax = Math.Max(snrMax, snr3.Max());
                        }

                        // Noise range built the same way from beams 1 and 2, widened by beam 3 for
                        // probes with more than two beams.
                        double noiseMin = Math.Min(noise1.Min(), noise2.Min());
                        double noiseMax = Math.Max(noise1.Max(), noise2.Max());
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            noiseMin = Math.Min(noiseMin, noise3.Min());
                            noiseMax = Math.Max(noiseMax, noise3.Max());
                        }

                        // Peak level range, combined over the same beams as the SNR and noise
                        // ranges.
                        double peakSnrMin = Math.Min(peakSnr1.Min(), peakSnr2.Min());
                        double peakSnrMax = Math.Max(peakSnr1.Max(), peakSnr2.Max());
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            peakSnrMin = Math.Min(peakSnrMin, peakSnr3.Min());
                            peakSnrMax = Math.Max(peakSnrMax, peakSnr3.Max());
                        }

                        // Peak position range; this feeds the thousandths-rounded axis of the last
                        // data chart.
                        double peakPosMin = Math.Min(peakPos1.Min(), peakPos2.Min());
                        double peakPosMax = Math.Max(peakPos1.Max(), peakPos2.Max());
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            peakPosMin = Math.Min(peakPosMin, peakPos3.Min());
                            peakPosMax = Math.Max(peakPosMax, peakPos3.Max());
                        }

                        // The four chart flags start as pass and can only be set to true by the
                        // loop below, so a chart shows Fail if at least one matching warning
                        // exists.
                        bool snrWarning = false;
                        bool noiseWarning = false;
                        bool peakSnrWarning = false;
                        bool peakPosWarning = false;
                        // Warnings are grouped per chart. Several SNR warnings share one flag, and
                        // any matching warning marks that chart as failed.
                        if (check.AutoQualityControlWarnings != QualityControlWarnings.None)
                        {
                            // Each warning returned by ToList is tested against the four groups. A
                            // warning outside them sets no flag but still appears in the warning
                            // box at the end.
                            foreach (var t in check.AutoQualityControlWarnings.ToList())
                            {
                                // Three SNR-related warnings all map to the SNR chart.
                                if (t == QualityControlWarnings.ApproachingLowSnr || t == QualityControlWarnings.SnrDiffersBetweenBeams || t == QualityControlWarnings.LowSnr)
                                {
                                    snrWarning = true;
                                }

                                // The noise-level warning marks the noise chart as failed.
                                if (t == QualityControlWarnings.NoiseLevel)
                                {
                                    noiseWarning = true;
                                }

                                // The peak position warning maps to the peak position chart.
                                if (t == QualityControlWarnings.PeakPosition)
                                {
                                    peakPosWarning = true;
                                }

                                // The peak shape warning maps to the peak level chart, through
                                // peakSnrWarning.
                                if (t == QualityControlWarnings.PeakShape)
                                {
                                    peakSnrWarning = true;
                                }
                            }
                        }

                        // Each beam check starts in a new section, and so on a new page, with its
                        // four charts and its warning list.
                        section = document.AddSection();
                        // The heading joins the localized beam check and start time labels with
                        // the local start time, formatted in the current culture.
                        section.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MeasurementStartTime + "  " + beamCheckStartTime.ToString(CultureInfo.CurrentCulture));
                        // A blank paragraph spaces the heading from the first chart.
                        section.AddParagraph(" ");

                        #region Beam Check SNR
                        // Each data chart is a 16 by 5 cm line chart, the same width as the
                        // captured images above.
                        chart = section.AddChart();
                        chart.Type = MigraDocCore.DocumentObjectModel.Shapes.Charts.ChartType.Line;
                        chart.Width = "16cm";
                        chart.Height = "5cm";

                        // The header band above the plot holds a borderless two-column table: the
                        // chart label on the left and a Pass or Fail status cell on the right.
                        table = chart.HeaderArea.AddTable();
                        table.Borders.Visible = false;
                        // The 12 cm label column leaves the status cell to the right, centred in
                        // its own column.
                        column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(12));
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left);
                        column = table.AddColumn();
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center);

                        row = table.AddRow();
                        row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                        // These three cell variables each hold the label cell of a different chart
                        // header. Only row.Cells[1] is used for the status.
                        MigraDocCore.DocumentObjectModel.Tables.Cell leftCell, rightCell2, rightCell3;
                        leftCell = row.Cells[0];
                        // The label joins the beam check term, the SNR term and the display unit
                        // abbreviation in parentheses.
                        leftCell.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_StationTable_Snr + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")");

                        // The status cell reads Fail on red when any SNR warning was found,
                        // otherwise Pass on green.
                        if (snrWarning)
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        }
                        else
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                        }

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        series.Add(snr1);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Averaged Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // The beam 1 running mean, drawn thicker in the same red so it reads as
                        // the trend of the thin line.
                        series.Add(snr1Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 raw values in blue.
                        series.Add(snr2);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Averaged Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 running mean, thick blue.
                        series.Add(snr2Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Third-beam lines are drawn only for probes reporting more than two
                        // beams. This is the same test that widened the axis range above, so
                        // plotted lines and axis range agree.
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(snr3);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 0.5;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                            // Averaged Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(snr3Avg);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 2;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;
                        }

                        // Configure Axes
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        // The X axis runs from sample 1 to the sample count, so its points are
                        // sample numbers, not times.
                        chart.XAxis.MaximumScale = count;
                        // Starting the axis at 1 matches the first sample number.
                        chart.XAxis.MinimumScale = 1;
                        // This second assignment overrides the Outside tick mark set two lines
                        // above.
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.None;
                        // Tick labels are 6 point and axis titles 8 point, shared by every chart
                        // in the report.
                        chart.XAxis.TickLabels.Font.Size = 6;
                        chart.XAxis.Title.Font.Size = 8;

                        chart.YAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        // The axis is padded by 10% of the data range and 0.001 on each side,
                        // then rounded outward to whole units; the 0.001 keeps the span above zero
                        // when every sample is equal. Example: SNR from 20 to 40 gives a range of
                        // 20, a scale of 17 to 43, and a major tick of floor(0.2 * 26 * 1000) /
                        // 1000 = 5.2.
                        chart.YAxis.MaximumScale = Math.Ceiling(snrMax + 0.1 * (snrMax - snrMin) + 0.001);
                        chart.YAxis.MinimumScale = Math.Floor(snrMin - 0.1 * (snrMax - snrMin) - 0.001);
                        // The major tick is one fifth of the axis span, truncated to three
                        // decimals, so about five gridlines are drawn.
                        chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                        // Dashed major gridlines are drawn at each major tick, about five across
                        // the axis.
                        chart.YAxis.HasMajorGridlines = true;
                        chart.YAxis.MajorGridlines.LineFormat.DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle.Dash;
                        chart.YAxis.Title.Font.Size = 8;
                        chart.YAxis.TickLabels.Font.Size = 6;

                        //	Configure Plot area
                        chart.PlotArea.LineFormat.Visible = true;
                        chart.PlotArea.LineFormat.Width = 0.5;
                        chart.PlotArea.FillFormat.Visible = true;
                        chart.PlotArea.BottomPadding = 20;

                        #endregion Beam Check SNR

                        #region Beam Check Noise
                        // The noise chart repeats the SNR chart layout with noise values, the
                        // counts unit and the noise warning flag.
                        chart = section.AddChart();
                        chart.Type = MigraDocCore.DocumentObjectModel.Shapes.Charts.ChartType.Line;
                        chart.Width = "16cm";
                        chart.Height = "5cm";

                        table = chart.HeaderArea.AddTable();
                        table.Borders.Visible = false;
                        column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(12));
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left);
                        column = table.AddColumn();
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center);

                        row = table.AddRow();
                        row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                        leftCell = row.Cells[0];
                        // The noise label uses the counts unit abbreviation.
                        leftCell.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_NoiseLevel + "(" + Measurements.Counts.DisplayUnit.Abbreviation + ")");

                        // Fail on red only when the noise-level warning is present.
                        if (noiseWarning)
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        }
                        else
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                        }

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 1 noise raw values, thin red.
                        series.Add(noise1);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 1 noise running mean, thick red.
                        series.Add(noise1Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 noise raw values, thin blue.
                        series.Add(noise2);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 noise running mean, thick blue.
                        series.Add(noise2Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Beam 3 noise lines are added only for probes with more than two beams.
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(noise3);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 0.5;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(noise3Avg);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 2;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;
                        }

                        // Configure Axes
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        // The X axis spans the same sample numbers as the SNR chart, so the charts
                        // line up sample for sample.
                        chart.XAxis.MaximumScale = count;
                        chart.XAxis.MinimumScale = 1;
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.None;
                        chart.XAxis.TickLabels.Font.Size = 6;
                        chart.XAxis.Title.Font.Size = 8;

                        chart.YAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        // Whole-unit padding as for SNR. Example: noise from 50 to 60 gives a
                        // range of 10, a maximum of ceil(61.001) = 62, a minimum of floor(48.999)
                        // = 48, and a tick of floor(0.2 * 14 * 1000) / 1000 = 2.8.
                        chart.YAxis.MaximumScale = Math.Ceiling(noiseMax + 0.1 * (noiseMax - noiseMin) + 0.001);
                        chart.YAxis.MinimumScale = Math.Floor(noiseMin - 0.1 * (noiseMax - noiseMin) - 0.001);
                        chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                        chart.YAxis.HasMajorGridlines = true;
                        chart.YAxis.MajorGridlines.LineFormat.DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle.Dash;
                        chart.YAxis.Title.Font.Size = 8;
                        chart.YAxis.TickLabels.Font.Size = 6;

                        //	Configure Plot area
                        chart.PlotArea.LineFormat.Visible = true;
                        chart.PlotArea.LineFormat.Width = 0.5;
                        chart.PlotArea.FillFormat.Visible = true;
                        chart.PlotArea.BottomPadding = 20;

                        #endregion Beam Check Noise

                        #region Beam Check PeakSnr
                        // The peak level chart uses the same layout, fed by the peak level arrays
                        // and the peak shape flag.
                        chart = section.AddChart();
                        chart.Type = MigraDocCore.DocumentObjectModel.Shapes.Charts.ChartType.Line;
                        chart.Width = "16cm";
                        chart.Height = "5cm";

                        table = chart.HeaderArea.AddTable();
                        table.Borders.Visible = false;
                        column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(12));
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left);
                        column = table.AddColumn();
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center);

                        row = table.AddRow();
                        row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                        rightCell2 = row.Cells[0];
                        // The peak level label carries the SNR unit abbreviation, matching the SNR
                        // conversion used for its values.
                        rightCell2.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_PeakLevel + "(" + Measurements.Snr.DisplayUnit.Abbreviation + ")");

                        // Fail on red when the peak shape warning is present.
                        if (peakSnrWarning)
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        }
                        else
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                        }

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 1 peak level raw values, thin red.
                        series.Add(peakSnr1);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 1 peak level running mean, thick red.
                        series.Add(peakSnr1Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 peak level raw values, thin blue.
                        series.Add(peakSnr2);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 peak level running mean, thick blue.
                        series.Add(peakSnr2Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Beam 3 peak level lines are added only for probes with more than two
                        // beams.
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(peakSnr3);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 0.5;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(peakSnr3Avg);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 2;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;
                        }

                        // Configure Axes
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        chart.XAxis.MaximumScale = count;
                        chart.XAxis.MinimumScale = 1;
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.None;
                        chart.XAxis.TickLabels.Font.Size = 6;
                        chart.XAxis.Title.Font.Size = 8;

                        chart.YAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        // Same whole-unit padding and five-step tick rule as the SNR and noise
                        // charts.
                        chart.YAxis.MaximumScale = Math.Ceiling(peakSnrMax + 0.1 * (peakSnrMax - peakSnrMin) + 0.001);
                        chart.YAxis.MinimumScale = Math.Floor(peakSnrMin - 0.1 * (peakSnrMax - peakSnrMin) - 0.001);
                        chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                        chart.YAxis.HasMajorGridlines = true;
                        chart.YAxis.MajorGridlines.LineFormat.DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle.Dash;
                        chart.YAxis.Title.Font.Size = 8;
                        chart.YAxis.TickLabels.Font.Size = 6;

                        //	Configure Plot area
                        chart.PlotArea.LineFormat.Visible = true;
                        chart.PlotArea.LineFormat.Width = 0.5;
                        chart.PlotArea.FillFormat.Visible = true;
                        chart.PlotArea.BottomPadding = 20;

                        #endregion Beam Check PeakSnr

                        #region Beam Check PeakPos
                        // The last data chart shows peak position, in the distance display unit.
                        chart = section.AddChart();
                        chart.Type = MigraDocCore.DocumentObjectModel.Shapes.Charts.ChartType.Line;
                        chart.Width = "16cm";
                        chart.Height = "5cm";

                        table = chart.HeaderArea.AddTable();
                        table.Borders.Visible = false;
                        column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(12));
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left);
                        column = table.AddColumn();
                        column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center);

                        row = table.AddRow();
                        row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                        rightCell3 = row.Cells[0];
                        // The peak position label carries the distance unit abbreviation.
                        rightCell3.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_BeamCheckFile_BeamStatistics_PeakPosition + "(" + Measurements.Distance.DisplayUnit.Abbreviation + ")");

                        // Fail on red when the peak position warning is present.
                        if (peakPosWarning)
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Fail);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        }
                        else
                        {
                            row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck_Pass);
                            row.Cells[1].Shading.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                        }

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 1 peak position raw values, thin red.
                        series.Add(peakPos1);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 1 peak position running mean, thick red.
                        series.Add(peakPos1Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Red;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 peak position raw values, thin blue.
                        series.Add(peakPos2);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 0.5;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Series Data
                        series = chart.SeriesCollection.AddSeries();
                        // Beam 2 peak position running mean, thick blue.
                        series.Add(peakPos2Avg);
                        series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Blue;
                        series.LineFormat.Width = 2;
                        series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                        // Beam 3 peak position lines are added only for probes with more than two
                        // beams.
                        if (check.ProbeInfo.NumberOfBeams > 2)
                        {
                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(peakPos3);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 0.5;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                            // Series Data
                            series = chart.SeriesCollection.AddSeries();
                            series.Add(peakPos3Avg);
                            series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.Green;
                            series.LineFormat.Width = 2;
                            series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;
                        }

                        // Configure Axes
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        chart.XAxis.MaximumScale = count;
                        chart.XAxis.MinimumScale = 1;
                        chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.None;
                        chart.XAxis.TickLabels.Font.Size = 6;
                        chart.XAxis.Title.Font.Size = 8;

                        chart.YAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                        // Peak position values can be small fractions, so the padded scale is
                        // rounded outward to three decimals rather than to whole units. The extra
                        // 0.001 on each side keeps the span above zero when every sample is equal.
                        chart.YAxis.MaximumScale = Math.Ceiling(1000 * (peakPosMax + 0.1 * (peakPosMax - peakPosMin) + 0.001)) / 1000;
                        // The minimum is floored in thousandths, mirroring the ceiling on the
                        // maximum, so the data stays inside the axis.
                        chart.YAxis.MinimumScale = Math.Floor(1000 * (peakPosMin - 0.1 * (peakPosMax - peakPosMin) - 0.001)) / 1000;
                        // The tick is one fifth of the axis span, truncated to thousandths as in
                        // the other charts.
                        chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 1000) / 1000;
                        chart.YAxis.HasMajorGridlines = true;
                        chart.YAxis.MajorGridlines.LineFormat.DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle.Dash;
                        chart.YAxis.Title.Font.Size = 8;
                        chart.YAxis.TickLabels.Font.Size = 6;

                        //	Configure Plot area
                        chart.PlotArea.LineFormat.Visible = true;
                        chart.PlotArea.LineFormat.Width = 0.5;
                        chart.PlotArea.FillFormat.Visible = true;
                        chart.PlotArea.BottomPadding = 20;

                        #endregion Beam Check PeakPos

                        #region Beam Check QC Messages
                        // The chart is used only for its bordered header area, which lists the
                        // warnings. No series is added to it.
                        chart = section.AddChart();
                        // A line chart type is still set even though the chart holds no series.
                        // Only its header area is used.
                        chart.Type = MigraDocCore.DocumentObjectModel.Shapes.Charts.ChartType.Line;
                        chart.Width = "16cm";
                        // This box is shorter than the 5 cm data charts because it holds only text
                        // lines.
                        chart.Height = "4cm";
                        // A tab indents the box heading. Each warning line below uses two tabs so
                        // it sits further in than the heading.
                        chart.HeaderArea.AddParagraph("\t" + Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MesurementSummary_QualityControlTitle);
                        chart.HeaderArea.AddParagraph(" ");
                        // Every warning from ToList gets its own line, including those that set
                        // none of the four chart flags.
                        foreach (var t in check.AutoQualityControlWarnings.ToList())
                        {
                            // Translate gives the localized text for each warning.
                            chart.HeaderArea.AddParagraph("\t\t" + t.Translate());
                        }

                        // When the check has no warnings, a single "no warnings" line is shown so
                        // the box is never empty.
                        if (check.AutoQualityControlWarnings.ToList().Count < 1)
                        {
                            chart.HeaderArea.AddParagraph("\t\t" + Lang.PC_OpenFile_BeamCheckFile_NoWarnings);
                        }
                        // A blank line closes the list, and the solid 1-point header border then
                        // frames the heading and warnings as one box.
                        chart.HeaderArea.AddParagraph(" ");
                        chart.HeaderArea.LineFormat.DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle.Solid;
                        chart.HeaderArea.LineFormat.Width = 1;
                        #endregion Beam Check QC Messages
                    }
                }
            }

            // Pressure Measurements
            if (ViewModel.FlowTrackerDataFile != null && (ViewModel.FlowTrackerDataFile.AirPressureMeasurements != null && ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count > 0))
            {
                // Times in the pressure table are shown in local time using the same UTC offset as
                // the beam checks.
                TimeSpan offset = ViewModel.DataFileEdited.Properties.LocalTimeUtcOffset;

                // Air Pressure Measurements
                int count = ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count;
                // The count is at least 1 because of the condition above. Readings and their times
                // are stored in matching slots.
                double[] absPressure = new double[count];
                DateTime[] measurementTime = new DateTime[count];
                // These start at the opposite extremes so the first sample always replaces both;
                // count is at least 1 here.
                double maxValue = double.MinValue;
                double minValue = double.MaxValue;

                for (int i = 0; i < count; i++)
                {
                    // Pressure is converted to the display unit for the chart and the min and max.
                    // The table formats its own text from the raw value.
                    absPressure[i] = MeasurementExtensions.ConvertToDisplayUnit(Measurements.Pressure, ViewModel.FlowTrackerDataFile.AirPressureMeasurements[i].Pressure);
                    // Each reading's time is shifted by the same offset as the beam checks, so the
                    // table shows local time.
                    measurementTime[i] = (ViewModel.FlowTrackerDataFile.AirPressureMeasurements[i].Time).Add(offset);
                    // Tracks the largest converted reading for the axis maximum.
                    if (absPressure[i] > maxValue)
                    {
                        maxValue = absPressure[i];
                    }

                    // Tracks the smallest converted reading for the axis minimum.
                    if (absPressure[i] < minValue)
                    {
                        minValue = absPressure[i];
                    }
                }

                // The pressure readings start a new section after the beam checks, or after the
                // captured panels if there are no checks.
                section = document.AddSection();
                // This heading uses the unit's full Name, while the beam check labels use the unit
                // Abbreviation.
                section.AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_InAirPressureMeasurements + " (" + Measurements.Pressure.DisplayUnit.Name + ")");

                // A line chart needs at least two points, so a single reading appears only in the
                // table below.
                if (ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count > 1)
                {
                    // The pressure chart uses the same 16 by 5 cm line chart size as the beam
                    // check charts.
                    chart = section.AddChart();
                    chart.Type = MigraDocCore.DocumentObjectModel.Shapes.Charts.ChartType.Line;
                    chart.Width = "16cm";
                    chart.Height = "5cm";

                    // The header table gets one row whose cells are left empty, so the chart has a
                    // blank header band with no label or status.
                    table = chart.HeaderArea.AddTable();
                    table.Borders.Visible = false;
                    column = table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(12));
                    column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Left);
                    column = table.AddColumn();
                    column.Format.Alignment = (MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center);

                    row = table.AddRow();
                    row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                    // Series Data
                    series = chart.SeriesCollection.AddSeries();
                    // A single thick BlueViolet line with no running mean; point n is reading n.
                    series.Add(absPressure);
                    series.LineFormat.Color = MigraDocCore.DocumentObjectModel.Colors.BlueViolet;
                    series.LineFormat.Width = 2;
                    series.MarkerStyle = MigraDocCore.DocumentObjectModel.Shapes.Charts.MarkerStyle.None;

                    // Configure Axes
                    chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                    // Readings are numbered 1 to count on the X axis, matching the numbers in the
                    // table below.
                    chart.XAxis.MaximumScale = count;
                    chart.XAxis.MinimumScale = 1;
                    chart.XAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.None;
                    chart.XAxis.TickLabels.Font.Size = 6;
                    chart.XAxis.Title.Font.Size = 8;

                    chart.YAxis.MajorTickMark = MigraDocCore.DocumentObjectModel.Shapes.Charts.TickMarkType.Outside;
                    // Pressure is padded by 10% of the range plus 0.1 on each side, then rounded
                    // outward to two decimals. Example: 101.2 to 101.5 gives a scale of 101.07 to
                    // 101.63 and a tick of floor(0.2 * 0.56 * 100) / 100 = 0.11.
                    chart.YAxis.MaximumScale = Math.Ceiling(100 * (maxValue + 0.1 * (maxValue - minValue) + 0.1)) / 100;
                    chart.YAxis.MinimumScale = Math.Floor(100 * (minValue - 0.1 * (maxValue - minValue) - 0.1)) / 100;
                    chart.YAxis.MajorTick = Math.Floor(0.2 * (chart.YAxis.MaximumScale - chart.YAxis.MinimumScale) * 100) / 100;
                    chart.YAxis.HasMajorGridlines = true;
                    chart.YAxis.MajorGridlines.LineFormat.DashStyle = MigraDocCore.DocumentObjectModel.Shapes.DashStyle.Dash;
                    chart.YAxis.Title.Font.Size = 8;
                    chart.YAxis.TickLabels.Font.Size = 6;

                    //	Configure Plot area
                    chart.PlotArea.LineFormat.Visible = true;
                    chart.PlotArea.LineFormat.Width = 0.5;
                    chart.PlotArea.FillFormat.Visible = true;
                    chart.PlotArea.BottomPadding = 20;
                }

                // A blank paragraph separates the chart, or the heading when there is no chart,
                // from the table.
                section.AddParagraph(" ");
                table = section.AddTable();
                // Rows are 16 points high, compact enough for one line of 8-point text.
                table.Rows.Height = 16;
                // The columns hold the row number, the time and the pressure, with widths of 2, 6
                // and 6 cm.
                table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(2)).Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
                table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(6)).Format.Alignment = MigraDocCore.DocumentObjectModel.ParagraphAlignment.Center;
                table.AddColumn(MigraDocCore.DocumentObjectModel.Unit.FromCentimeter(6));
                // Visible 0.5-point black borders grid every cell, unlike the borderless layout
                // tables above.
                table.Borders.Visible = true;
                table.Borders.Color = MigraDocCore.DocumentObjectModel.Colors.Black;
                table.Borders.Width = 0.5;

                // The table has one row per reading: its 1-based number, its local time, and the
                // formatted pressure with its unit name.
                for (int i = 0; i < count; i++)
                {
                    // One row per reading, in the same order as the chart points.
                    row = table.AddRow();
                    row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;

                    // The 1-based reading number, in 8-point text.
                    row.Cells[0].AddParagraph(((i + 1).ToString())).Format.Font.Size = 8;
                    // The local time is formatted in the current culture, as in the beam check
                    // headings.
                    row.Cells[1].AddParagraph(measurementTime[i].ToString(CultureInfo.CurrentCulture)).Format.Font.Size = 8;
                    // The pressure text comes from ConvertToDisplayUnitAndFormat on the raw value,
                    // followed by the unit's full name.
                    row.Cells[2].AddParagraph(MeasurementExtensions.ConvertToDisplayUnitAndFormat(Measurements.Pressure, ViewModel.FlowTrackerDataFile.AirPressureMeasurements[i].Pressure) + " " + Measurements.Pressure.DisplayUnit.Name).Format.Font.Size = 8;
                }
            }

            // Render the PDF document and write it to a file
            PdfDocumentRenderer renderer = new PdfDocumentRenderer(true)
            {
                Document = document
            };

            // The report is written next to the data file, with ".pdf" appended to the full file
            // name.
            string filename = ViewModel.FileNameAndPath + ".pdf";

            // The two branches differ only in the delete step. Both render, save, close and
            // dispose in the same order.
            if (File.Exists(filename))
            {
                try
                {
                    // Rendering happens before the old file is deleted, so a rendering failure
                    // leaves the previous report in place.
                    renderer.RenderDocument();

                    // An existing report is deleted first, so an older PDF is replaced. If the
                    // file is open elsewhere, the delete throws and the message is shown.
                    File.Delete(filename);
                    // Saves the rendered PDF to the path next to the data file.
                    renderer.PdfDocument.Save(filename);

                    // The PDF document is closed and disposed once saved. The local references are
                    // then cleared.
                    renderer.PdfDocument.Close();
                    renderer.PdfDocument.Dispose();
                    renderer = null;
                    document = null;

                    document = new MigraDocCore.DocumentObjectModel.Document();
                    renderer = new PdfDocumentRenderer();
                }
                catch (Exception ex)
                {
                    // Any rendering or saving error is only shown to the user; the handler then
                    // goes on and still tries to open the file.
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
            else
            {
                try
                {
                    // No earlier report exists, so the rendered document is saved directly without
                    // a delete.
                    renderer.RenderDocument();

                    // Saves the new report next to the data file.
                    renderer.PdfDocument.Save(filename);

                    // Same close and dispose sequence as in the branch above.
                    renderer.PdfDocument.Close();
                    renderer.PdfDocument.Dispose();
                    renderer = null;
                    document = null;

                    document = new MigraDocCore.DocumentObjectModel.Document();
                    renderer = new PdfDocumentRenderer();
                }
                catch (Exception ex)
                {
                    // Rendering or saving errors in this branch are also only shown, and the
                    // handler goes on to try opening the file.
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }

            // Process.Start opens the PDF with the system's default handler for the file type.
            try { System.Diagnostics.Process.Start(filename); }
            catch (Exception ex) { System.Windows.MessageBox.Show(ex.Message); }
            // The charts grid is hidden again after the export, whether or not saving succeeded.
            SummaryChartsGrid.Visibility = Visibility.Hidden;
        }
        #endregion Button Events
    }
}
