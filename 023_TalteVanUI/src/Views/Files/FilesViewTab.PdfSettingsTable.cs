/*
 * Builds parts of a MigraDoc PDF report for the files view: bordered tables of quality-control
 * settings, in-air pressure measurements and beam check warnings, plus pictures of on-screen WPF
 * panels. Every table sits on a grid about 16 cm wide whose first and last columns hold no text
 * and frame the inner columns, and each cell is styled through PdfMakeCellBoundaries. The header
 * row and the final row get a different flag pattern from the rows between. The
 * _isUnwritableCharacters field decides for each text whether it enters as a paragraph or as an
 * image from PdfMakeImageOfString, and panel pictures reach AddImage as PNG paths from
 * PdfGetTempRenderFile. Each method appends to the section it is given or to the document's last
 * section, so the caller's call order is the order in the PDF.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TalteVan.Framework.Data.Calculations;

using TalteVan.Globals;

using TalteVan.Localization;

using TalteVan.Units;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Control that contains the file information.
    /// </summary>
    public partial class FilesViewTab
    {
        /// <summary>
        /// Method that generates the controls layout that represents QC setting values found on Settings Tab.
        /// </summary>
        private void PdfMakeQualityControlSettingsTable(Document doc)
        {
            // The table is appended to doc.LastSection, so the document must already hold a
            // section when this runs.
            var table = doc.LastSection.AddTable();
            table.Style = "Table";

            // The four columns total 16 cm (2 + 6 + 6 + 2); only the two 6 cm inner columns carry
            // text, and the outer ones exist for framing.
            table.AddColumn(Unit.FromCentimeter(2.0));
            table.AddColumn(Unit.FromCentimeter(6.0));
            table.AddColumn(Unit.FromCentimeter(6.0));
            table.AddColumn(Unit.FromCentimeter(2.0));

            var row = table.AddRow();
            // MergeRight = 1 joins cell 1 with cell 2, so the title spans 6 + 6 = 12 cm, which is
            // the 12.0 passed to the image fallback below; single value cells get 6.0 to match one
            // inner column.
            row.Cells[1].MergeRight = 1;
            // When _isUnwritableCharacters is set, every text in this method is added as an image
            // from PdfMakeImageOfString instead of a paragraph, so both branches must be kept in
            // step whenever a row's text changes.
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_Title);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_Title, 8.5, 12.0));
            }
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            // Header row pattern: the first flag is true only for the two inner cells, and the
            // fifth flag is true for all four cells, unlike the value rows, which pass false in
            // the fifth position for cells 2 and 3.
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1.0, true, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, true, ParagraphAlignment.Center);

            // The depth and spacing warning rows exist only for discharge files, so the table has
            // five rows (header plus four values) or seven rows (header plus six values).
            if (ViewModel.IsDischargeFile)
            {
                row = table.AddRow();
                if (!_isUnwritableCharacters)
                {
                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDepthChangeWarning);
                    // Percent values get ViewModel.PercentUnits appended with no space, while the
                    // SNR, velocity and angle values further down are joined to their unit with a
                    // space.
                    row.Cells[2].AddParagraph(Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.Discharge.MaxDepthChangeForWarning) + ViewModel.PercentUnits);
                }
                else
                {
                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDepthChangeWarning, 8.5));
                    row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.Discharge.MaxDepthChangeForWarning) + ViewModel.PercentUnits, 8.5, 6.0));
                }
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
                // Label cell 1 is left aligned and value cell 2 centered; this set of flags is
                // shared by every value row except the last one.
                PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, true, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 2, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
            }

            if (ViewModel.IsDischargeFile)
            {
                row = table.AddRow();
                if (!_isUnwritableCharacters)
                {
                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxSpacingChangeWarning);
                    row.Cells[2].AddParagraph(Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.Discharge.MaxSpacingChangeForWarning) + ViewModel.PercentUnits);
                }
                else
                {
                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxSpacingChangeWarning, 8.5));
                    row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.Discharge.MaxSpacingChangeForWarning) + ViewModel.PercentUnits, 8.5, 6.0));
                }
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, true, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 2, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
            }

            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SnrThreshold);
                // Each value goes through its own quantity's converter (Snr here, WaterSpeed for
                // the standard error, Angle for the two angle limits, FractionPercent for
                // percentages) before its unit text is appended.
                row.Cells[2].AddParagraph(Measurements.Snr.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.SnrThreshold) + " " + ViewModel.SnrUnits);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SnrThreshold, 8.5));
                row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.Snr.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.SnrThreshold) + " " + ViewModel.SnrUnits, 8.5, 6.0));
            }
            row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);

            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_StdErrorThreshold);
                row.Cells[2].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.StdErrorThreshold) + " " + ViewModel.VelocityUnits);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_StdErrorThreshold, 8.5));
                row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.StdErrorThreshold) + " " + ViewModel.VelocityUnits, 8.5, 6.0));
            }
            row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);

            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SpikeThreshold);
                row.Cells[2].AddParagraph(Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.SpikeThreshold) + ViewModel.PercentUnits);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SpikeThreshold, 8.5));
                row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.SpikeThreshold) + ViewModel.PercentUnits, 8.5, 6.0));
            }
            row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);

            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_VelocityAngle);
                row.Cells[2].AddParagraph(Measurements.Angle.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.VelocityAngleForWarning) + " " + ViewModel.VelocityAngleUnits);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_VelocityAngle, 8.5));
                row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.Angle.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.VelocityAngleForWarning) + " " + ViewModel.VelocityAngleUnits, 8.5, 6.0));
            }
            row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);

            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_TiltAngle);
                row.Cells[2].AddParagraph(Measurements.Angle.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.TiltAngleForWarning) + " " + ViewModel.VelocityAngleUnits);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_TiltAngle, 8.5));
                row.Cells[2].AddImage(PdfMakeImageOfString(Measurements.Angle.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.QualityControl.TiltAngleForWarning) + " " + ViewModel.VelocityAngleUnits, 8.5, 6.0));
            }
            row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            // The tilt angle row is the last row of the table and is the only one passing true as
            // the third flag for cells 1 and 2. A row added after it must take over that pattern,
            // and this row must then use the middle-row pattern.
            PdfMakeCellBoundaries(row, 1, 1.0, false, false, true, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1.0, false, true, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, true, false, ParagraphAlignment.Center);

            // A paragraph holding a single space follows the table, keeping it apart from whatever
            // is appended to the section next.
            var para = doc.LastSection.AddParagraph();
            para.AddText(" ");
        }

        /// <summary>
        /// Method that generates the controls layout that represents Warning Panel values found on Measurement Tab.
        /// </summary>
        private void PdfMakeMeasurementWarningsDataGrid(Section section)
        {
            // make sure that there is data in the control
            if (MeasurementSummaryWarnings.ActualHeight > 0 && MeasurementSummaryWarnings.ActualWidth > 0)
            {
                // render the image of the datagrid to a PNG file
                var image = section.AddImage(PdfGetTempRenderFile("Warnings", MeasurementSummaryWarnings, (int)MeasurementSummaryWarnings.ActualWidth, (int)MeasurementSummaryWarnings.ActualHeight));
                // for some reason AddImage() doesn't scale images
                // automatically to the page size, so we will have
                // to it manually based on the actual control size
                // and the (hard-coded) page height
                const double pageHeight = 750;
                // The bitmap behind this image was rendered at the panel's ActualWidth and
                // ActualHeight truncated to whole pixels at 96 DPI. LockAspectRatio keeps that
                // width-to-height ratio once Width is fixed below.
                image.LockAspectRatio = true;
                // Worked numbers: a warnings panel 1500 units tall takes this branch and gets
                // ScaleHeight 750 / 1500 = 0.5, while a 600-unit panel skips it and is just set 16
                // cm wide. Left is computed from MeasurementSummaryDataGrid.ActualHeight with
                // InvariantCulture and "F" (two decimals), so a height of 1500 gives "2.60cm" with
                // a period separator.
                if (MeasurementSummaryWarnings.ActualHeight > pageHeight)
                {
                    // restricting it to a 14cm width, and then locking the 
                    // aspect ratio scales it so the height to fit to the 
                    // available width
                    image.Width = (Unit)"14cm";
                    // this value is basically how much we need to scale the 
                    // control to fit the page height
                    image.ScaleHeight = (pageHeight / MeasurementSummaryWarnings.ActualHeight);
                    // moving it to the right slightly makes it print nicer
                    image.Left = ((1.3 * MeasurementSummaryDataGrid.ActualHeight / pageHeight).ToString("F", CultureInfo.InvariantCulture) + "cm");
                }
                else
                {
                    // restricting it to a 16cm width so its a nice fit on 
                    // the page, and then locking the aspect ratio results 
                    // in its actual size
                    image.Width = (Unit)"16cm";
                }
            }
        }

        /// <summary>
        /// Method that generates the controls layout that represents Supplemental Data found on file.
        /// </summary>
        private void PdfMakeSupplementalDataGrid(Section section)
        {
            // make sure that there is data in the control
            if (SupplementalDataSummaryPanel.ActualHeight > 0 && SupplementalDataSummaryPanel.ActualWidth > 0)
            {
                // render the image of the datagrid to a PNG file
                var image = section.AddImage(PdfGetTempRenderFile("Supplemental", SupplementalDataSummaryPanel, (int)SupplementalDataSummaryPanel.ActualWidth, (int)SupplementalDataSummaryPanel.ActualHeight));
                // The supplemental panel is rendered at its on-screen size like the warnings panel
                // but with no page-height check. Whenever it is drawn it is set 16 cm wide with
                // the ratio locked, so a tall panel keeps its full proportional height.
                image.LockAspectRatio = true;
                image.Width = (Unit)"16cm";               
            }
        }

        /// <summary>
        /// numberOfAirPressureMeasurements sets the row count and indexes both pressureTime and
        /// ViewModel.FlowTrackerDataFile.AirPressureMeasurements, so each must hold at least that
        /// many entries or an IndexOutOfRangeException is thrown.
        /// </summary>
        private void PdfMakeAirPressureMeasurementsTable(Section section, int numberOfAirPressureMeasurements, DateTime[] pressureTime)
        {
            // The leading single-space paragraph separates this table from the content added
            // before it in the section.
            section.AddParagraph(" ");
            var table = section.AddTable();
            // The bare 16.0 converts to a MigraDoc Unit in points, giving every row the same
            // minimum height.
            table.Rows.Height = 16.0;
            // Five centered columns, 2 + 2 + 6 + 4 + 2 = 16 cm; columns 0 and 4 stay empty and
            // frame the three data columns.
            table.AddColumn(Unit.FromCentimeter(2.0)).Format.Alignment = ParagraphAlignment.Center;
            table.AddColumn(Unit.FromCentimeter(2.0)).Format.Alignment = ParagraphAlignment.Center;
            table.AddColumn(Unit.FromCentimeter(6.0)).Format.Alignment = ParagraphAlignment.Center;
            table.AddColumn(Unit.FromCentimeter(4.0)).Format.Alignment = ParagraphAlignment.Center;
            table.AddColumn(Unit.FromCentimeter(2.0)).Format.Alignment = ParagraphAlignment.Center;

            var r = table.AddRow();
            // MergeRight = 2 spans cells 1 through 3, 2 + 6 + 4 = 12 cm, which is the 12.0 given
            // to the image fallback below.
            r.Cells[1].MergeRight = 2;
            if (!_isUnwritableCharacters)
            {
                // The header carries the pressure unit's full Name in parentheses, while each
                // value row appends the unit's Abbreviation instead.
                r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_InAirPressureMeasurements + " (" + Measurements.Pressure.DisplayUnit.Name + ")");
            }
            else
            {
                r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_InAirPressureMeasurements + " (" + Measurements.Pressure.DisplayUnit.Name + ")", 8.5, 12.0));
            }
            r.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(r, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 1, 1.0, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 2, 1.0, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 3, 1.0, true, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 4, 1.0, false, false, false, true, true, ParagraphAlignment.Center);
            // Each pass i adds one row: cell 1 shows the 1-based number i + 1, cell 2 shows
            // pressureTime[i] in the current culture, and cell 3 shows the i-th pressure reading.
            // For example, three measurements give rows numbered 1, 2 and 3 below the header.
            for (var i = 0; i < numberOfAirPressureMeasurements; ++i)
            {
                r = table.AddRow();
                // Text paragraphs here use an 8-point font, whereas the image fallback for the
                // pressure cell is given 8.5.
                r.Cells[1].AddParagraph((i + 1).ToString()).Format.Font.Size = 8.0;
                r.Cells[2].AddParagraph(pressureTime[i].ToString(System.Globalization.CultureInfo.CurrentCulture)).Format.Font.Size = 8.0;
                if (!_isUnwritableCharacters)
                {
                    r.Cells[3].AddParagraph(Measurements.Pressure.ConvertToDisplayUnitAndFormat(ViewModel.FlowTrackerDataFile.AirPressureMeasurements[i].Pressure) + " " + Measurements.Pressure.DisplayUnit.Abbreviation).Format.Font.Size = 8.0;
                }
                else
                {
                    r.Cells[3].AddImage(PdfMakeImageOfString(Measurements.Pressure.ConvertToDisplayUnitAndFormat(ViewModel.FlowTrackerDataFile.AirPressureMeasurements[i].Pressure) + " " + Measurements.Pressure.DisplayUnit.Abbreviation, 8.5));
                }
                // These are the middle-row flags; whichever row ends up last is restyled again
                // after the loop.
                PdfMakeCellBoundaries(r, 0, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(r, 1, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(r, 2, 1.0, false, false, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(r, 3, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(r, 4, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
            }

            // r now refers to the last row added, which gets the third flag set on cells 1 to 3 to
            // close the table. With zero measurements the loop never runs and r is still the
            // header row, so these calls restyle the header's cells.
            PdfMakeCellBoundaries(r, 0, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 1, 1.0, false, false, true, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 2, 1.0, false, false, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 3, 1.0, false, true, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(r, 4, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
        }

        /// <summary>
        /// Adds a six-column table headed by the automated beam check quality-control title, with
        /// one row per entry in beamCheck.AutoQualityControlWarnings, or a single no-warnings row
        /// when that collection is empty.
        /// </summary>
        private void PdfMakeBeamCheckWarningsTable(Document doc, TalteVan.Framework.Data.BeamCheck beamCheck)
        {
            // table header style
            var table = doc.LastSection.AddTable();
            table.Style = "Table";
            table.Rows.Height = 12.0;
            // Font size 8.5 on the table applies to its paragraphs and matches the 8.5 passed to
            // each image fallback in this method.
            table.Format.Font.Size = 8.5;
            // Six columns of 2.667 cm make 16.002 cm, close to the 16 cm width of the other
            // tables.
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            var row = table.AddRow();
            // MergeRight = 3 joins cells 1 to 4, 4 × 2.667 = 10.668 cm, the width handed to the
            // header image fallback; every warning row merges the same span.
            row.Cells[1].MergeRight = 3;
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MesurementSummary_QualityControlTitle);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementSummary_AutomatedBeamCheck + " " + Lang.PC_OpenFile_FileTab_MesurementSummary_QualityControlTitle, 8.5, 10.668));
            }
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1.0, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1.0, true, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1.0, false, false, false, true, true, ParagraphAlignment.Center);

            // table values
            foreach (var warning in beamCheck.AutoQualityControlWarnings.ToList())
            {
                // Each warning's Translate() text fills the merged cell, left aligned, and the row
                // takes the middle-row flag pattern.
                row = table.AddRow();
                row.Cells[1].MergeRight = 3;
                if (!_isUnwritableCharacters)
                {
                    row.Cells[1].AddParagraph(warning.Translate());
                }
                else
                {
                    row.Cells[1].AddImage(PdfMakeImageOfString(warning.Translate(), 8.5));
                }
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 1, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 2, 1.0, false, false, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 3, 1.0, false, false, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 4, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 5, 1.0, false, false, false, true, false, ParagraphAlignment.Center);
            }

            // The warnings are listed again here to count them; with none, the no-warnings row is
            // added and row refers to it, otherwise row is still the last warning row from the
            // loop.
            if (beamCheck.AutoQualityControlWarnings.ToList().Count < 1)
            {
                // This row gets no middle-row styling; its only boundary calls are the closing
                // ones that follow.
                row = table.AddRow();
                row.Cells[1].MergeRight = 3;
                if (!_isUnwritableCharacters)
                {
                    row.Cells[1].AddParagraph(Lang.PC_OpenFile_BeamCheckFile_NoWarnings);
                }
                else
                {
                    row.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_BeamCheckFile_NoWarnings, 8.5));
                }
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            }

            // Closing flags for whichever row is last: the third flag is set on cells 1 through 4.
            // For the last warning row these calls come after the middle-row calls already made in
            // the loop.
            PdfMakeCellBoundaries(row, 0, 1.0, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1.0, false, false, true, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1.0, false, false, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1.0, false, false, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1.0, false, true, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1.0, false, false, false, true, false, ParagraphAlignment.Center);

            // A spacer paragraph follows the table, as after the quality-control settings table.
            var para = doc.LastSection.AddParagraph();
            para.AddText(" ");
        }

        /// <summary>
        /// Helper function for creating a unique temporarly file name for running a PDF rendering.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="visual"></param>
        /// <param name="actualWidth"></param>
        /// <param name="actualHeight"></param>
        /// <returns></returns>
        private static string PdfGetTempRenderFile(string tag, Visual visual, int actualWidth, int actualHeight)
        {
            // The bitmap's pixel size equals the given width and height; at 96 DPI one pixel
            // equals one WPF device-independent unit, so a control's ActualWidth and ActualHeight
            // map one-to-one to pixels, and Pbgra32 keeps transparency.
            var targetBitmap = new RenderTargetBitmap(actualWidth, actualHeight, 96d, 96d, PixelFormats.Pbgra32);
            // The name is "FT2_" + tag + "_" + a new Guid + ".png" in the application data folder,
            // for example FT2_Warnings_<guid>.png, so repeated reports and the two panel tags
            // never write to the same file.
            var pngFileTarget = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_" + tag + "_" + Guid.NewGuid() + ".png");
            // Render runs outside the try block, so an exception from it reaches the caller; only
            // failures while opening, encoding or writing the file are caught.
            targetBitmap.Render(visual);
            try
            {
                // FileMode.Create overwrites any file of the same name, and the using block closes
                // the stream so the file is complete before the path is returned.
                using (var outStream = new FileStream(pngFileTarget, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(targetBitmap));
                    encoder.Save(outStream);
                }
            }
            catch (Exception ex)
            {
                // On a write failure the user sees the exception message and the method still
                // returns the path, which may then point at an absent or partial file.
                MessageBox.Show(ex.Message);
            }

            // The file is not deleted here; the returned path goes straight into the caller's
            // AddImage.
            return pngFileTarget;
        }
    }
}
