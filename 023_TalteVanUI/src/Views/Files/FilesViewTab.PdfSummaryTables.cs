/*
 * Builds three two-row summary tables at the end of a MigraDoc PDF document, each showing three
 * measured quantities side by side. Each method adds a six-column table to the document's last
 * section. The first row holds three labels with their units, each label spanning two merged
 * columns; the second row holds the formatted values. When the view model's
 * SomethingChangedShowOriginalData is set, each pair of cells is left unmerged so the current
 * value sits beside the original value in italic brackets. Labels are drawn as images through
 * PdfMakeImageOfString when _isUnwritableCharacters is set, and every cell's borders and alignment
 * go through PdfMakeCellBoundaries. The methods keep no state of their own, so the order they are
 * called in only decides the order the tables appear.
 */
using System;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using TalteVan.Localization;
using TalteVan.Units;
using Paragraph = MigraDocCore.DocumentObjectModel.Paragraph;
using Table = MigraDocCore.DocumentObjectModel.Tables.Table;
using Unit = MigraDocCore.DocumentObjectModel.Unit;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewTab
    {
        /// <summary>
        /// Appends the table of total width, total area and wetted perimeter to the document,
        /// followed by a spacer paragraph. Width and perimeter use the distance units and area uses
        /// the area units, both in the header and through the matching Measurements converter in
        /// the data row.
        /// </summary>
        private void PdfMakeWidthAreaPerimeterTable(Document doc)
        {
            // The table is added to the document's last section, so the caller must have created a
            // section before this runs.
            var table = doc.LastSection.AddTable();

            // The string converts to a MigraDoc Unit and sets the space below the content of every
            // cell in this table.
            table.BottomPadding = "1mm";

            //Add the standard columns to the table.
            table.AddColumn(Unit.FromCentimeter(2.667));
            // Six equal columns of 2.667 cm give 16.002 cm in total; merged in pairs they form
            // three 5.334 cm blocks, one per quantity.
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));

            //Add a Row and Set the Heading Format for Text or Images and Cell Border Sizes
            var row = table.AddRow();
            // Both branches build the same three labels; the else branch renders each label as an
            // image instead of as paragraph text.
            if (!_isUnwritableCharacters)
            {
                // MergeRight = 1 joins cell 0 with cell 1, so nothing is written into cell 1 of
                // this row; cells 2 and 4 are merged the same way.
                row.Cells[0].MergeRight = 1;
                // The closing parenthesis lives in the format string, so a label "Total Width"
                // with units "m" becomes "Total Width (m)".
                row.Cells[0].AddParagraph(String.Format("{0}{1}{2})",Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_TotalWidth
                    , @" ("
                    ,ViewModel.DistanceUnits));
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(String.Format("{0}{1}{2})",Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_TotalArea
                    ,@" ("
                    ,ViewModel.AreaUnits));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].MergeRight = 1;
                row.Cells[4].AddParagraph(String.Format("{0}{1}{2})",Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_WettedPerimeter
                    ,@" ("
                    ,ViewModel.DistanceUnits));
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            }
            else
            {
                row.Cells[0].MergeRight = 1;
                // Same text as the paragraph branch, passed with 8.5 and 5.334; 5.334 is exactly
                // twice the 2.667 cm column width, the span of the merged pair.
                row.Cells[0].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})",Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_TotalWidth
                    , @" ("
                    , ViewModel.DistanceUnits), 8.5,5.334));
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})",Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_TotalArea
                    , @" ("
                    , ViewModel.AreaUnits), 8.5,5.334));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].MergeRight = 1;
                row.Cells[4].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})",Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_WettedPerimeter
                    ,@" ("
                    ,ViewModel.DistanceUnits), 8.5,5.334));
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            }

            // One call per physical cell, including the merged-away cells 1, 3 and 5. Only cell 0
            // gets the fourth flag set and only cell 5 gets the second, so if columns are added or
            // removed these first and last positions must move with them.
            PdfMakeCellBoundaries(row, 0, 1, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, true, true, false, false, true, ParagraphAlignment.Center);

            //Add A New Row with the Table Data
            row = table.AddRow();
            // In this branch the pairs stay unmerged: the even cells take the current value and
            // the odd cells take the original value.
            if (ViewModel.SomethingChangedShowOriginalData)
            {
                // The current value comes from the view model's TotalWidth, while the bracketed
                // original beside it is read from FlowTrackerDataFile.Calculations.Width.
                row.Cells[0].AddParagraph(Measurements.Distance.ConvertToDisplayUnitFixedAndFormat(ViewModel.TotalWidth));
                row.Cells[1].Format.Font.Italic = true;
                // Brackets and italics mark the value in cell 1 as the original, so the reader can
                // set it against the current value in cell 0.
                row.Cells[1].AddParagraph(@"["
                    + Measurements.Distance.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Width) + @"]");

                row.Cells[2].AddParagraph(Measurements.Area.ConvertToDisplayUnitFixedAndFormat(ViewModel.TotalArea));
                row.Cells[3].Format.Font.Italic = true;
                row.Cells[3].AddParagraph(@"["
                    + Measurements.Area.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Area) + @"]");

                row.Cells[4].AddParagraph(Measurements.Distance.ConvertToDisplayUnitFixedAndFormat(ViewModel.WettedPerimeter));
                row.Cells[5].Format.Font.Italic = true;
                // The original wetted perimeter comes from the view model's
                // WettedPerimeterOriginal, not from FlowTrackerDataFile.Calculations as the width
                // and area originals do.
                row.Cells[5].AddParagraph(@"["
                    + Measurements.Distance.ConvertToDisplayUnitFixedAndFormat(ViewModel.WettedPerimeterOriginal) + @"]");
                // Current values are right-aligned and originals left-aligned, so each pair meets
                // at the middle of the merged header block above it.
                PdfMakeCellBoundaries(row, 0, 1, false, false, true, true, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 1, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 3, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 4, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 5, 1, false, true, true, false, false, ParagraphAlignment.Left);
            }
            else
            {
                // With no change to show, each value is centered across its merged pair, lining up
                // with the header.
                row.Cells[0].MergeRight = 1;
                row.Cells[0].AddParagraph(Measurements.Distance.ConvertToDisplayUnitFixedAndFormat(ViewModel.TotalWidth));
                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(Measurements.Area.ConvertToDisplayUnitFixedAndFormat(ViewModel.TotalArea));
                row.Cells[4].MergeRight = 1;
                row.Cells[4].AddParagraph(Measurements.Distance.ConvertToDisplayUnitFixedAndFormat(ViewModel.WettedPerimeter));

                PdfMakeCellBoundaries(row, 0, 1, false, false, true, true, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 1, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 4, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 5, 1, false, true, true, false, false, ParagraphAlignment.Center);
            }

            // A paragraph holding a single space after the table gives a gap before the next
            // content added to the same section.
            var paragraph = doc.LastSection.AddParagraph();
            paragraph.AddText(" ");

        }

        /// <summary>
        /// Appends the table of mean SNR, mean depth and a velocity figure, followed by a spacer
        /// paragraph. The velocity column depends on IsDischargeFile: discharge files show the mean
        /// velocity, and all other files show the average velocity.
        /// </summary>
        private void PdfMakeSnrMeanDepthMeanVelocityTable(Document doc)
        {
            var table = doc.LastSection.AddTable();

            table.BottomPadding = "1mm";

            //Add the standard columns to the table.
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));

            //Add a Row and Set the Heading Format for Text or Images and Cell Border Sizes
            var row = table.AddRow();
            // The paragraph branch joins the label with plain concatenation, while the image
            // branch uses String.Format; both produce text like "Label (units)".
            if (!_isUnwritableCharacters)
            {
                row.Cells[0].MergeRight = 1;
                row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanSnr
                    + " ("
                    + ViewModel.SnrUnits + ")");
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanDepth
                    + " ("
                    + ViewModel.DepthUnits + ")");
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                // Cell 4 is merged here but gets no content yet, because its label depends on
                // IsDischargeFile, which is checked after both branches.
                row.Cells[4].MergeRight = 1;
            }
            else
            {
                row.Cells[0].MergeRight = 1;
                row.Cells[0].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})", Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanSnr
                    , @" ("
                    , ViewModel.SnrUnits), 8.5, 5.334));
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})", Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanDepth
                    , @" ("
                    , ViewModel.DepthUnits), 8.5, 5.334));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].MergeRight = 1;
            }
            // Four combinations are possible: mean or average velocity label, each rendered as
            // text or as an image depending on _isUnwritableCharacters.
            if (ViewModel.IsDischargeFile)
            {
                if (!_isUnwritableCharacters)
                {
                    row.Cells[4].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanVelocity + " ("
                    + ViewModel.VelocityUnits + ")");
                }
                else
                {
                    row.Cells[4].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanVelocity + " (" + ViewModel.VelocityUnits + ")", 8.5, 5.334));
                }

            }
            else
            {
                if (!_isUnwritableCharacters)
                {
                    row.Cells[4].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_AverageVelocity + " ("
                    + ViewModel.VelocityUnits + ")");
                }
                else
                {
                    row.Cells[4].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_AverageVelocity + " (" + ViewModel.VelocityUnits + ")",
                        8.5, 5.334));
                }

            }
            // The alignment of cell 4 is set once here because its content was added in any of
            // four branches above.
            row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            // Uses the same boundary pattern as the header row of the other two tables, so all
            // three tables match visually.
            PdfMakeCellBoundaries(row, 0, 1, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, true, true, false, false, true, ParagraphAlignment.Center);

            //Add A New Row with the Table Data
            row = table.AddRow();
            // Original values for SNR and depth are read from FlowTrackerDataFile.Calculations;
            // the velocity original depends on the file type.
            if (ViewModel.SomethingChangedShowOriginalData)
            {
                row.Cells[0].AddParagraph(Measurements.Snr.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanSnr));
                row.Cells[1].Format.Font.Italic = true;
                row.Cells[1].AddParagraph(@"["
                    + Measurements.Snr.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Snr) + @"]");

                row.Cells[2].AddParagraph(Measurements.Depth.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanDepth));
                row.Cells[3].Format.Font.Italic = true;
                row.Cells[3].AddParagraph(@"["
                    + Measurements.Depth.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Depth) + @"]");

                // This check must agree with the header check on IsDischargeFile, or the label and
                // the value in column 4 would describe different quantities.
                if (ViewModel.IsDischargeFile)
                {
                    row.Cells[4].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanVelocity));
                    row.Cells[5].Format.Font.Italic = true;
                    // For discharge files the original shown is only the X component of
                    // Calculations.Velocity, set against the view model's MeanVelocity.
                    row.Cells[5].AddParagraph(@"["
                        + Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Velocity.X) + @"]");
                }
                else
                {
                    row.Cells[4].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.AverageVelocity));
                    row.Cells[5].Format.Font.Italic = true;
                    // For files that are not discharge files, the original average velocity comes
                    // from the view model's AverageVelocityOriginal.
                    row.Cells[5].AddParagraph(@"["
                        + Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.AverageVelocityOriginal) + @"]");
                }
                // The alignment pattern matches the width and area table: right for current
                // values, left for originals.
                PdfMakeCellBoundaries(row, 0, 1, false, false, true, true, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 1, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 3, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 4, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 5, 1, false, true, true, false, false, ParagraphAlignment.Left);
            }
            else
            {
                // The merged layout repeats the IsDischargeFile choice so that the value in cell 4
                // matches its label.
                row.Cells[0].MergeRight = 1;
                row.Cells[0].AddParagraph(Measurements.Snr.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanSnr));
                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(Measurements.Depth.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanDepth));
                row.Cells[4].MergeRight = 1;
                if (ViewModel.IsDischargeFile)
                {
                    row.Cells[4].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanVelocity));
                }
                else
                {
                    row.Cells[4].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.AverageVelocity));
                }
                PdfMakeCellBoundaries(row, 0, 1, false, false, true, true, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 1, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 4, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 5, 1, false, true, true, false, false, ParagraphAlignment.Center);
            }
            // The spacer paragraph after this table separates it from whatever is added to the
            // section next.
            var paragraph = doc.LastSection.AddParagraph();
            paragraph.AddText(" ");

        }

        /// <summary>
        /// Appends the table of mean temperature, maximum depth and maximum velocity, followed by a
        /// spacer paragraph. It uses the same header, data-row and boundary layout as the other two
        /// tables, with no file-type branch.
        /// </summary>
        private void PdfMakeTemperatureMaxDepthMaxVelocityTable(Document doc)
        {
            var table = doc.LastSection.AddTable();

            table.BottomPadding = "1mm";

            //Add the standard columns to the table.
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));
            table.AddColumn(Unit.FromCentimeter(2.667));

            //Add a Row and Set the Heading Format for Text or Images and Cell Border Sizes
            var row = table.AddRow();
            // The header label text here comes from MeanTemperature, MaxDepth and MaxVelocity,
            // each followed by the view model's temperature, depth or velocity units.
            if (!_isUnwritableCharacters)
            {
                row.Cells[0].MergeRight = 1;
                row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanTemperature
                    + " ("
                    + ViewModel.TemperatureUnits + ")");
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MaxDepth
                    + " ("
                    + ViewModel.DepthUnits + ")");
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].MergeRight = 1;
                row.Cells[4].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MaxVelocity
                    + " ("
                    + ViewModel.VelocityUnits + ")");
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            }
            else
            {
                row.Cells[0].MergeRight = 1;
                // The image is made from the same "Label (units)" text as the paragraph branch and
                // passed the same 8.5 and 5.334 arguments as the other tables.
                row.Cells[0].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})", Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MeanTemperature
                    , @" ("
                    , ViewModel.TemperatureUnits), 8.5, 5.334));
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})", Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MaxDepth
                    , @" ("
                    , ViewModel.DepthUnits), 8.5, 5.334));
                row.Cells[2].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[4].MergeRight = 1;
                row.Cells[4].AddImage(PdfMakeImageOfString(String.Format("{0}{1}{2})", Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_Summary_MaxVelocity
                    , @" ("
                    , ViewModel.VelocityUnits), 8.5, 5.334));
                row.Cells[4].Format.Alignment = ParagraphAlignment.Center;
            }

            // The header cells get the same flags as in the other tables; keep these in step if
            // one table's borders change.
            PdfMakeCellBoundaries(row, 0, 1, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, true, true, false, false, true, ParagraphAlignment.Center);

            //Add A New Row with the Table Data
            row = table.AddRow();
            // Only the temperature original is read from FlowTrackerDataFile.Calculations; the
            // maximum depth and maximum velocity originals come from the view model's
            // MaxDepthOriginal and MaxVelocityOriginal.
            if (ViewModel.SomethingChangedShowOriginalData)
            {
                // Temperature is formatted with the Temperature converter, depth with Depth and
                // velocity with WaterSpeed, matching the units named in the header row.
                row.Cells[0].AddParagraph(Measurements.Temperature.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanTemperature));
                row.Cells[1].Format.Font.Italic = true;
                row.Cells[1].AddParagraph(@"["
                    + Measurements.Temperature.ConvertToDisplayUnitFixedAndFormat(ViewModel.FlowTrackerDataFile.Calculations.Temperature) + @"]");

                row.Cells[2].AddParagraph(Measurements.Depth.ConvertToDisplayUnitFixedAndFormat(ViewModel.MaxDepth));
                row.Cells[3].Format.Font.Italic = true;
                row.Cells[3].AddParagraph(@"["
                    + Measurements.Depth.ConvertToDisplayUnitFixedAndFormat(ViewModel.MaxDepthOriginal) + @"]");

                row.Cells[4].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.MaxVelocity));
                row.Cells[5].Format.Font.Italic = true;
                row.Cells[5].AddParagraph(@"["
                    + Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.MaxVelocityOriginal) + @"]");
                // The flags repeat the data-row pattern of the other tables, so their outer edges
                // line up when the tables are stacked.
                PdfMakeCellBoundaries(row, 0, 1, false, false, true, true, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 1, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 3, 1, false, false, true, false, false, ParagraphAlignment.Left);
                PdfMakeCellBoundaries(row, 4, 1, false, false, true, false, false, ParagraphAlignment.Right);
                PdfMakeCellBoundaries(row, 5, 1, false, true, true, false, false, ParagraphAlignment.Left);
            }
            else
            {
                // Each value is centered across its merged pair when there is no original data to
                // show.
                row.Cells[0].MergeRight = 1;
                row.Cells[0].AddParagraph(Measurements.Temperature.ConvertToDisplayUnitFixedAndFormat(ViewModel.MeanTemperature));
                row.Cells[2].MergeRight = 1;
                row.Cells[2].AddParagraph(Measurements.Depth.ConvertToDisplayUnitFixedAndFormat(ViewModel.MaxDepth));
                row.Cells[4].MergeRight = 1;
                row.Cells[4].AddParagraph(Measurements.WaterSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.MaxVelocity));

                PdfMakeCellBoundaries(row, 0, 1, false, false, true, true, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 1, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 4, 1, false, false, true, false, false, ParagraphAlignment.Center);
                PdfMakeCellBoundaries(row, 5, 1, false, true, true, false, false, ParagraphAlignment.Center);
            }

            // A trailing space paragraph ends this table the same way as the other two.
            var paragraph = doc.LastSection.AddParagraph();
            paragraph.AddText(" ");

        }
    }
}
