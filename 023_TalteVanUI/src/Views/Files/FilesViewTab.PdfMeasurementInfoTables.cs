/*
 * Builds two report tables with MigraDoc and appends each to the last section of the given
 * document, filling them from the view model, the loaded data file and the unit settings in
 * Measurements. PdfMakeMeasurementAndSensorInfoTables lays out five rows, each holding two
 * label/value pairs side by side. PdfMakeSampleNumberDischargeTable lays out a header row and a
 * value row for station count, averaging interval and total discharge. Both read the shared
 * _isUnwritableCharacters flag: when it is set, labels are drawn as images from
 * PdfMakeImageOfString rather than as text. Borders and alignment for each cell come from
 * PdfMakeCellBoundaries, and each method finishes by adding a blank paragraph.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Utilities;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;
using System.Xml.Serialization;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Interaction logic for FilesViewTab.xaml
    /// </summary>
    public partial class FilesViewTab : UserControlBase<FilesViewTabModel>
    {
        /// <summary>
        /// Fills five rows, each with a measurement or location label and value on the left and a
        /// sensor or software label and value on the right, then adds a trailing blank paragraph.
        /// </summary>
        private void PdfMakeMeasurementAndSensorInfoTables(Document doc)
        {
            // The document must already have a section, because the table is added to
            // doc.LastSection.
            Table t = doc.LastSection.AddTable();
            t.Style = "Table";

            // The five widths add up to 4.3 + 4.3 + 0.2 + 4.3 + 2.9 = 16.0 cm. Columns 0 and 1
            // hold the left label and value, and columns 3 and 4 hold the right label and value.
            t.AddColumn(Unit.FromCentimeter(4.3));
            t.AddColumn(Unit.FromCentimeter(4.3));
            // Column 2 is a narrow gap that separates the two label/value pairs. No row writes
            // content into it, and it only gets formatting from PdfMakeCellBoundaries.
            t.AddColumn(Unit.FromCentimeter(0.2));
            t.AddColumn(Unit.FromCentimeter(4.3));
            t.AddColumn(Unit.FromCentimeter(2.9));

            Row Row = t.AddRow();
            // Each row has two branches. When _isUnwritableCharacters is false, labels are added
            // as text paragraphs. When it is true, labels are added as images, and each image cell
            // is aligned to the bottom.
            if (!_isUnwritableCharacters)
            {
                Row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementStartTime);
                // A null or empty value leaves the value cell without a paragraph, so the cell
                // still gets its borders but stays blank.
                if (!string.IsNullOrEmpty(ViewModel.MeasurementStartTime))
                    Row.Cells[1].AddParagraph(ViewModel.MeasurementStartTime);

                Row.Cells[3].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_SensorType);
                if (!string.IsNullOrEmpty(ViewModel.SensorType))
                    Row.Cells[4].AddParagraph(ViewModel.SensorType);
            }
            else
            {
                // The label is drawn as an image by PdfMakeImageOfString with the argument 8.5.
                // The cell is aligned to the bottom, so the image sits at the same height as the
                // text value beside it.
                Row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementStartTime, 8.5));
                Row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.MeasurementStartTime))
                    Row.Cells[1].AddParagraph(ViewModel.MeasurementStartTime);

                Row.Cells[3].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_SensorType, 8.5));
                Row.Cells[3].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.SensorType))
                { 
                    // In the image branch, the sensor type is the only view model value drawn as
                    // an image. Start and stop times, serial numbers and versions are still added
                    // as text paragraphs in both branches.
                    Row.Cells[4].AddImage(PdfMakeImageOfString(ViewModel.SensorType, 8.5));
                    Row.Cells[4].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                }
            }

            // In the first row, the first boolean flag is true for all five cells. In the middle
            // rows it is false, and in the last row the third flag is true instead. Cells 0 and 3
            // are the only ones passed true as the fifth flag.
            PdfMakeCellBoundaries(Row, 0, 1, true, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 1, 1, true, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 2, 1, false, true, false, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 3, 1, true, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 4, 1, true, true, false, false, false, ParagraphAlignment.Center);

            Row = t.AddRow();
            if (!_isUnwritableCharacters)
            {
                Row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_MeasurementStopTime);
                if (!string.IsNullOrEmpty(ViewModel.MeasurementStopTime))
                    Row.Cells[1].AddParagraph(ViewModel.MeasurementStopTime);

                Row.Cells[3].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_SerialNumber);
                if (!string.IsNullOrEmpty(ViewModel.SerialNumber))
                    Row.Cells[4].AddParagraph(ViewModel.SerialNumber);
            }
            else
            {
                Row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MeasurementStopTime, 8.5));
                Row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.MeasurementStopTime))
                    Row.Cells[1].AddParagraph(ViewModel.MeasurementStopTime);

                Row.Cells[3].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_SerialNumber, 8.5));
                Row.Cells[3].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.SerialNumber))
                    Row.Cells[4].AddParagraph(ViewModel.SerialNumber);
            }

            // The second, third and fourth rows all use the same flag pattern, which has neither
            // the first-row flag nor the last-row flag set.
            PdfMakeCellBoundaries(Row, 0, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 1, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 2, 1, false, true, false, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 3, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 4, 1, false, true, false, false, false, ParagraphAlignment.Center);

            // Both strings stay as "-" when the coordinate is NaN, or when the GPS display unit
            // matches none of the three formats tested below. The position row then shows a dash
            // instead of being left empty.
            var latString = "-";
            var lonString = "-";

            // The latitude is formatted to match Measurements.GpsPosition.DisplayUnit. Decimal
            // degrees go through ConvertToDisplayDecimalsOnly, and the two degree/minute formats
            // go through LatitudeLongitudeConverter using the configured DisplayDecimals.
            if (!double.IsNaN(ViewModel.StartLocationLatitude))
            {
                // The second argument to NumberToStringDigits is true in the latitude calls and
                // false in the longitude calls further down. Apart from that, the two blocks are
                // identical.
                if (Measurements.GpsPosition.DisplayUnit == GpsPositionMeasurementType.DecimalDegrees)
                    latString = Measurements.GpsPosition.ConvertToDisplayDecimalsOnly(ViewModel.StartLocationLatitude);
                else if (Measurements.GpsPosition.DisplayUnit == GpsPositionMeasurementType.DegreesDecimalMinutes)
                    latString = LatitudeLongitudeConverter.NumberToStringDigits(ViewModel.StartLocationLatitude, true, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection, Measurements.GpsPosition.DisplayDecimals);
                else if (Measurements.GpsPosition.DisplayUnit == GpsPositionMeasurementType.DegreesMinutesDecimalSeconds)
                    latString = LatitudeLongitudeConverter.NumberToStringDigits(ViewModel.StartLocationLatitude, true, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection, Measurements.GpsPosition.DisplayDecimals);
            }
            // The longitude is handled exactly like the latitude, and it keeps "-" on NaN or on an
            // unmatched display unit.
            if (!double.IsNaN(ViewModel.StartLocationLongitude))
            {
                if (Measurements.GpsPosition.DisplayUnit == GpsPositionMeasurementType.DecimalDegrees)
                    lonString = Measurements.GpsPosition.ConvertToDisplayDecimalsOnly(ViewModel.StartLocationLongitude);
                else if (Measurements.GpsPosition.DisplayUnit == GpsPositionMeasurementType.DegreesDecimalMinutes)
                    lonString = LatitudeLongitudeConverter.NumberToStringDigits(ViewModel.StartLocationLongitude, false, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection, Measurements.GpsPosition.DisplayDecimals);
                else if (Measurements.GpsPosition.DisplayUnit == GpsPositionMeasurementType.DegreesMinutesDecimalSeconds)
                    lonString = LatitudeLongitudeConverter.NumberToStringDigits(ViewModel.StartLocationLongitude, false, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection, Measurements.GpsPosition.DisplayDecimals);
            }

            // The third row pairs the start latitude with the probe serial number, and the fourth
            // row pairs the start longitude with the firmware version.
            Row = t.AddRow();
            if (!_isUnwritableCharacters)
            {
                Row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_StartLocationLatitude);
                // The coordinate cell is always filled, unlike the other value cells, because
                // latString falls back to "-" and is never empty.
                Row.Cells[1].AddParagraph(latString);

                Row.Cells[3].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_ProbeSerialNumber);
                if (!string.IsNullOrEmpty(ViewModel.ProbeSerialNumber))
                    Row.Cells[4].AddParagraph(ViewModel.ProbeSerialNumber);
            }
            else
            {
                Row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_StartLocationLatitude, 8.5));
                Row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                Row.Cells[1].AddParagraph(latString);

                Row.Cells[3].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_ProbeSerialNumber, 8.5));
                Row.Cells[3].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.ProbeSerialNumber))
                    Row.Cells[4].AddParagraph(ViewModel.ProbeSerialNumber);
            }

            PdfMakeCellBoundaries(Row, 0, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 1, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 2, 1, false, true, false, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 3, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 4, 1, false, true, false, false, false, ParagraphAlignment.Center);

            Row = t.AddRow();
            if (!_isUnwritableCharacters)
            {
                Row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_StartLocationLongitude);
                Row.Cells[1].AddParagraph(lonString);

                Row.Cells[3].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_FirmwareVersion);
                if (!string.IsNullOrEmpty(ViewModel.FirmwareVersion))
                    Row.Cells[4].AddParagraph(ViewModel.FirmwareVersion);
            }
            else
            {
                Row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_StartLocationLongitude, 8.5));
                Row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                Row.Cells[1].AddParagraph(lonString);

                Row.Cells[3].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_FirmwareVersion, 8.5));
                Row.Cells[3].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.FirmwareVersion))
                    Row.Cells[4].AddParagraph(ViewModel.FirmwareVersion);
            }

            PdfMakeCellBoundaries(Row, 0, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 1, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 2, 1, false, true, false, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 3, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 4, 1, false, true, false, false, false, ParagraphAlignment.Center);

            Row = t.AddRow();
            if (!_isUnwritableCharacters)
            {
                Row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_CalculationsEngine);
                // The calculations engine is written out as its ToString() text, and that same
                // text is what the emptiness check tests.
                if (!string.IsNullOrEmpty(ViewModel.FlowTrackerDataFile.Properties.CalculationsEngine.ToString()))
                    Row.Cells[1].AddParagraph(ViewModel.FlowTrackerDataFile.Properties.CalculationsEngine.ToString());

                Row.Cells[3].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_SoftwareVersion);
                if (!string.IsNullOrEmpty(ViewModel.SoftwareVersion))
                    Row.Cells[4].AddParagraph(ViewModel.SoftwareVersion);
            }
            else
            {
                Row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_CalculationsEngine, 8.5));
                Row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.FlowTrackerDataFile.Properties.CalculationsEngine.ToString()))
                    Row.Cells[1].AddParagraph(ViewModel.FlowTrackerDataFile.Properties.CalculationsEngine.ToString());

                Row.Cells[3].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SystemInformation_SoftwareVersion, 8.5));
                Row.Cells[3].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                if (!string.IsNullOrEmpty(ViewModel.SoftwareVersion))
                    Row.Cells[4].AddParagraph(ViewModel.SoftwareVersion);
            }

            // The last row is the only one where the third flag is true, and only for cells 0, 1,
            // 3 and 4. The gap column keeps the same flags it has in every other row.
            PdfMakeCellBoundaries(Row, 0, 1, false, false, true, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 1, 1, false, true, true, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 2, 1, false, true, false, true, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 3, 1, false, false, true, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(Row, 4, 1, false, true, true, false, false, ParagraphAlignment.Center);

            // A paragraph holding a single space goes after the table, so that anything added to
            // the section next starts below it and does not touch the table.
            Paragraph paragraph = doc.LastSection.AddParagraph();
            paragraph.AddText(" ");
        }

        /// <summary>
        /// Builds a two-row summary table for station count, averaging interval and total
        /// discharge. When the data has been changed, the value row also shows the original file
        /// values in brackets. It finishes with a trailing blank paragraph.
        /// </summary>
        private void PdfMakeSampleNumberDischargeTable(Document doc)
        {
            // The table sets a 1 mm bottom padding that applies to its cells. The info table uses
            // the "Table" style instead.
            Table t = doc.LastSection.AddTable();
            t.BottomPadding = "1mm";

            // Six equal columns of 2.667 cm give 6 × 2.667 = 16.002 cm, which is about the same 16
            // cm total width as the info table.
            t.AddColumn(Unit.FromCentimeter(2.667));
            t.AddColumn(Unit.FromCentimeter(2.667));
            t.AddColumn(Unit.FromCentimeter(2.667));
            t.AddColumn(Unit.FromCentimeter(2.667));
            t.AddColumn(Unit.FromCentimeter(2.667));
            t.AddColumn(Unit.FromCentimeter(2.667));

            Row Row = t.AddRow();
            if (!_isUnwritableCharacters)
            {
                // MergeRight = 1 makes cells 0, 2 and 4 each span two columns. The result is three
                // header captions over column pairs 0–1, 2–3 and 4–5.
                Row.Cells[0].MergeRight = 1;
                Row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_NumberOfStations);
                Row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                Row.Cells[2].MergeRight = 1;
                // The unit name is added to the caption in parentheses. For example, a caption
                // "Total discharge" with DischargeUnits "m³/s" becomes "Total discharge (m³/s)".
                Row.Cells[2].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_AveragingInterval + " (" + ViewModel.AveragingTimeUnits + ")");
                Row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                Row.Cells[4].MergeRight = 1;
                Row.Cells[4].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_TotalDischarge + " (" + ViewModel.DischargeUnits + ")");
                Row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            }
            else
            {
                Row.Cells[0].MergeRight = 1;
                // The third argument, 5.334, equals 2 × 2.667, the width of the two merged
                // columns. Only these header images pass it; the info table's images pass only the
                // first two arguments.
                Row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_NumberOfStations, 8.5, 5.334));
                Row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
                Row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

                Row.Cells[2].MergeRight = 1;
                Row.Cells[2].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_AveragingInterval + " (" + ViewModel.AveragingTimeUnits + ")", 8.5, 5.334));
                Row.Cells[2].Format.Alignment = ParagraphAlignment.Center;
                Row.Cells[2].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;

                Row.Cells[4].MergeRight = 1;
                Row.Cells[4].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_TotalDischarge + " (" + ViewModel.DischargeUnits + ")", 8.5, 5.334));
                Row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
                Row.Cells[4].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
            }

            // All six header cells get the first flag, the last cell also gets the second flag,
            // and the first cell alone gets the fourth flag. Merged cells 1, 3 and 5 still receive
            // formatting calls of their own.
            PdfMakeCellBoundaries(Row, 0, 1, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 1, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 3, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 4, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(Row, 5, 1, true, true, false, false, true, ParagraphAlignment.Center);

            Row = t.AddRow();

            // When SomethingChangedShowOriginalData is true, the station and discharge column
            // pairs are split into two cells. The current value goes on the left and the file's
            // original value goes on the right, in italics and square brackets.
            if (ViewModel.SomethingChangedShowOriginalData)
            {
                // The current count comes from ViewModel.StationsCount and the original from
                // FlowTrackerDataFile.Stations.Count. For example, 12 current and 10 original
                // stations print as "12" and "[10]".
                Row.Cells[0].AddParagraph(ViewModel.StationsCount.ToString());

                Row.Cells[1].Format.Font.Italic = true;
                Row.Cells[1].AddParagraph("[" + ViewModel.FlowTrackerDataFile.Stations.Count.ToString() + "]");

                // The averaging interval has no original counterpart, so it stays merged across
                // columns 2–3 in both branches.
                Row.Cells[2].MergeRight = 1;
                Row.Cells[2].AddParagraph(ViewModel.AveragingInterval);

                // The current total is ViewModel.TotalDischarge and the original is
                // FlowTrackerDataFile.Calculations.Discharge. Both go through
                // Measurements.Flow.ConvertToDisplayUnitFixedAndFormat, so they appear in the same
                // display unit.
                Row.Cells[4].AddParagraph(Measurements.Flow.ConvertToDisplayUnitFixedAndFormat(ViewModel.TotalDischarge));
                Row.Cells[5].Format.Font.Italic = true;
                Row.Cells[5].AddParagraph("[" + Measurements.Flow.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Discharge) + "]");

                // Current values are aligned right and originals aligned left. Each pair then sits
                // together across the boundary between its two columns, for example "12 [10]",
                // instead of being pushed to the outer edges.
                PdfMakeCellBoundaries(Row, 0, 1, false, false, true, true, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(Row, 1, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(Row, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 4, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(Row, 5, 1, false, true, true, false, false, ParagraphAlignment.Left);
            }
            else
            {
                // Without changes, each value spans its two columns and is centred, with no
                // bracketed original shown.
                Row.Cells[0].MergeRight = 1;
                Row.Cells[0].AddParagraph(ViewModel.StationsCount.ToString());

                Row.Cells[2].MergeRight = 1;
                Row.Cells[2].AddParagraph(ViewModel.AveragingInterval);

                Row.Cells[4].MergeRight = 1;
                Row.Cells[4].AddParagraph(Measurements.Flow.ConvertToDisplayUnitFixedAndFormat(ViewModel.TotalDischarge));

                PdfMakeCellBoundaries(Row, 0, 1, false, false, true, true, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 1, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 4, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(Row, 5, 1, false, true, true, false, false, ParagraphAlignment.Center);
            }

            // As at the end of the info table, a single-space paragraph separates this table from
            // the content that follows it in the section.
            Paragraph paragraph = doc.LastSection.AddParagraph();
            paragraph.AddText(" ");
        }
    }
}
