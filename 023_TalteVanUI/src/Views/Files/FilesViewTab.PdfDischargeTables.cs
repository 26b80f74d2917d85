/*
 * Builds the discharge part of the exported PDF as a single seven-column MigraDoc table. The left
 * block compares the ISO and IVE discharge uncertainties by category. The right block lists
 * discharge and data collection settings read from ViewModel.EditedConfiguration. Columns 0 and 4
 * never receive content: they separate and border the two blocks, with column 1 for category
 * labels, columns 2 and 3 for the ISO and IVE values, column 5 for setting names and column 6 for
 * setting values. Each row is filled first, then all seven of its cells go through
 * PdfMakeCellBoundaries. When _isUnwritableCharacters is set, localized labels and translated
 * setting values are drawn as images by PdfMakeImageOfString, while formatted numbers stay text.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using TalteVan.Framework.Configuration;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Units;

using Document = MigraDocCore.DocumentObjectModel.Document;
using Unit = MigraDocCore.DocumentObjectModel.Unit;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Interaction logic for FilesViewTab.xaml
    /// </summary>
    public partial class FilesViewTab : UserControlBase<FilesViewTabModel>
    {
        /// <summary>
        /// Appends to doc.LastSection, so the caller must already have added a section to doc. The
        /// view model's uncertainties and configuration are read at call time, so the table shows
        /// whatever values they hold when the PDF is generated; the only output is what gets added
        /// to doc.
        /// </summary>
        private void PdfMakeDischargeTables(Document doc)
        {
            // When the characters cannot be written as text, the labels are added as images instead.
            Table table = doc.LastSection.AddTable();
            // The table takes its default formatting from the document style named Table.
            table.Style = "Table";

            // The seven widths add up to about 15.13 cm. Several image box widths below are
            // derived from them: the merged title in the first row uses 2.3 + 1.5667 + 1.5667 =
            // 5.4334 cm, and the merged data collection title uses 4.7 + 3.3 = 8.0 cm. A width
            // changed here has to be changed in those boxWidthInCm arguments too. Columns must
            // exist before AddRow so that each row gets cells 0 to 6.
            table.AddColumn(Unit.FromCentimeter(1.13333));
            table.AddColumn(Unit.FromCentimeter(2.3));
            table.AddColumn(Unit.FromCentimeter(1.5667));
            table.AddColumn(Unit.FromCentimeter(1.5667));
            // Narrow gutter between the uncertainty block (columns 1 to 3) and the settings block
            // (columns 5 and 6); no row adds content to it.
            table.AddColumn(Unit.FromCentimeter(0.5667));
            table.AddColumn(Unit.FromCentimeter(4.7));
            table.AddColumn(Unit.FromCentimeter(3.3));

            // Standard .NET percent format with one decimal. The value is multiplied by 100, so
            // 0.0523 prints as 5.2 % (symbol and spacing depend on the current culture). The
            // uncertainty values must therefore be fractions, not percentages.
            const string uncertaintyFormat = "P1";

            // Row[1](0) - Contains just a title for Row 2. 
            Row row = table.AddRow();
            // Cell 1 spans columns 1 to 3, so the title sits over the category, ISO and IVE
            // columns. Cells 2 and 3 still exist and are still passed to PdfMakeCellBoundaries
            // below.
            row.Cells[1].MergeRight = 2;

            // This test is repeated in every row. Both branches fill the same cells, so the layout
            // is the same whether labels end up as text or as images.
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Title);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeEquationType);
                // Comes from the edited configuration rather than from Lang, so the PDF shows the
                // equation type currently set in the view model.
                row.Cells[6].AddParagraph(ViewModel.EditedConfiguration.Discharge.DischargeEquation.Translate());
            }
            else
            {
                // The 5.4334 cm box equals the merged width of columns 1 to 3, so the image fills
                // the merged title cell.
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Title,
                    fontSize: 8.5,
                    boxWidthInCm: 5.4334));
                // The alignment is set in both branches, so the merged cell is centred whether it
                // holds a paragraph or an image.
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;

                // 4.7 cm and 3.3 cm are the widths of columns 5 and 6, so each image is sized to
                // its own column.
                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeEquationType,
                    fontSize: 8.5,
                    boxWidthInCm: 4.7));
                row.Cells[6].AddImage(PdfMakeImageOfString(
                    ViewModel.EditedConfiguration.Discharge.DischargeEquation.Translate(),
                    fontSize: 8.5, 
                    boxWidthInCm: 3.3));
            }
            // One call per cell, indices 0 to 6, made after the cell content is added. The boolean
            // arguments are not the same in every row, so each row keeps its own seven calls, and
            // they must move with the row if rows are reordered or inserted.
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, true, false, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, true, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            // The setting name in cell 5 is left-aligned and its value in cell 6 is centred; this
            // also holds in every later row that uses these cells.
            PdfMakeCellBoundaries(row, 5, 1, true, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, true, true, false, false, false, ParagraphAlignment.Center);

            // Row[2](2) - The ISO uncertainties and the formula type.
            row = table.AddRow();
            // Column headings for the comparison block: category, ISO and IVE over columns 1, 2
            // and 3.
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Category);
                row.Cells[2].AddParagraph(Lang.PC_OpenFile_TileTab_DischargeMeasurementSummary_DischargeUncertainty_Iso);
                row.Cells[3].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Ive);

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeUncertainty);
                row.Cells[6].AddParagraph(ViewModel.EditedConfiguration.Discharge.DischargeUncertainty.Translate());
            }
            else
            {
                // No boxWidthInCm is given here, unlike the ISO and IVE headings, which are sized
                // to their 1.5667 cm columns.
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Category,
                    fontSize: 8.5));

                row.Cells[2].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_TileTab_DischargeMeasurementSummary_DischargeUncertainty_Iso,
                    fontSize: 8.5,
                    boxWidthInCm: 1.5667));

                row.Cells[3].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Ive,
                    fontSize: 8.5,
                    boxWidthInCm: 1.5667));

                // As with the category heading, the box width is left to PdfMakeImageOfString
                // rather than set to the 4.7 cm of column 5.
                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeUncertainty,
                    fontSize: 8.5));
                row.Cells[6].AddImage(PdfMakeImageOfString(
                    ViewModel.EditedConfiguration.Discharge.DischargeUncertainty.Translate(),
                    fontSize: 8.5,
                    boxWidthInCm: 3.3));
            }
            // The booleans here match the first row for cells 0 and 4, but the first boolean is
            // false for every cell.
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, false, false, false, ParagraphAlignment.Center);

            // Row[3](3) - The first of the uncertainties, Accuracy, and the discharge reference.
            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                // The first category row; it is also the last row that has content in the settings
                // block before the data collection title.
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Accuracy);

                // NaN marks an uncertainty that is not available. The cell is then left empty,
                // with no dash, unlike the setting values in column 6 of later rows, which print
                // "-".
                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Accuracy))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Accuracy.ToString(uncertaintyFormat));
                }

                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Accuracy))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Accuracy.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeReference);
                // The discharge reference is the last discharge setting; the settings block
                // continues with the data collection title two rows further down.
                row.Cells[6].AddParagraph(ViewModel.EditedConfiguration.Discharge.DischargeReference.Translate());
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Accuracy,
                    fontSize: 8.5));

                // The formatted numbers stay text in this branch too; only the labels and the
                // translated setting value in cell 6 become images.
                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Accuracy))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Accuracy.ToString(uncertaintyFormat));
                }

                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Accuracy))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Accuracy.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeReference,
                    fontSize: 8.5));
                row.Cells[6].AddImage(PdfMakeImageOfString(
                    ViewModel.EditedConfiguration.Discharge.DischargeReference.Translate(),
                    fontSize: 8.5,
                    boxWidthInCm: 3.3));
            }
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            // The third boolean is true for cells 5 and 6 here and in the Depth row. Among the
            // rows below, only the Overall row sets it again, for cells 1 to 3 and 5 to 6.
            PdfMakeCellBoundaries(row, 5, 1, false, false, true, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, true, false, false, ParagraphAlignment.Center);

            // Row[4](1) - Depth.
            row = table.AddRow();
            // Only the label depends on the mode. The ISO and IVE values are added after the
            // branch because they are text in both modes. Cells 5 and 6 get no content in this
            // row, which leaves a gap between the discharge settings and the data collection
            // title.
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Depth);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Depth,
                    fontSize: 8.5));
            }
            // Cell format alignment applies to the whole cell, so setting it after the content has
            // the same effect as the Width row, which sets it first.
            row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
            if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Depth))
            {
                row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Depth.ToString(uncertaintyFormat));
            }
            if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Depth))
            {
                row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Depth.ToString(uncertaintyFormat));
            }
            // Cell 0 gets left alignment here and in the Velocity row, but centred alignment in
            // all other rows; it has no content in either case.
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, false, false, true, true, ParagraphAlignment.Center);
            // Cells 5 and 6 are the only cells in this row whose first and third booleans are both
            // true.
            PdfMakeCellBoundaries(row, 5, 1, true, false, true, false, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, true, false, true, false, false, ParagraphAlignment.Center);

            // Row[5](2) - Velocity, and the Data Collection Settings title.
            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Velocity);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Velocity,
                    fontSize: 8.5));
            }
            if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Velocity))
            {
                row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Velocity.ToString(uncertaintyFormat));
            }
            if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Velocity))
            {
                row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Velocity.ToString(uncertaintyFormat));
            }

            // Merging gives 4.7 + 3.3 = 8.0 cm, the box width passed to the title image below.
            // Cell 6 is still passed to PdfMakeCellBoundaries even though it is covered by the
            // merge.
            row.Cells[5].MergeRight = 1;
            if (!_isUnwritableCharacters)
            {
                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Title);
            }
            else
            {
                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Title,
                    fontSize: 8.5, 
                    boxWidthInCm: 8.0));
            }
            // The title is centred across both merged columns in either mode.
            row.Cells[5].Format.Alignment = ParagraphAlignment.Center;
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, false, false, false, ParagraphAlignment.Center);

            // Row[6](1) - Width and Salinity
            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                // The alignment is set before the label here, but after it in the Depth row; the
                // cell format ends up the same either way.
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Width);

                // Same NaN rule as the rows above: a missing ISO or IVE width leaves the cell
                // blank.
                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Width))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Width.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Width))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Width.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity);
            }
            else
            {
                row.Cells[1].Format.Alignment = ParagraphAlignment.Left;
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Width, fontSize: 8.5));

                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Width))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Width.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Width))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Width.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity, fontSize: 8.5));
            }
            // The salinity value is added after the branch because it is text in both modes. The
            // cell holds the formatted value from Measurements.Salinity, one space, then
            // ViewModel.SalinityUnits. A NaN setting prints "-", so a missing setting still shows
            // something, while a missing uncertainty leaves its cell blank.
            if (!double.IsNaN(ViewModel.EditedConfiguration.Salinity))
            {
                row.Cells[6].AddParagraph(
                    Measurements.Salinity.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.Salinity) +
                    " " +
                    ViewModel.SalinityUnits);
            }
            else
            {
                row.Cells[6].AddParagraph("-");
            }
            // This row and the Method and Number of Stations rows pass identical arguments to all
            // seven calls, so a change to one usually belongs in all three.
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, false, false, false, ParagraphAlignment.Center);

            // Row[7](1) - Method and Temperature
            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                // The Method uncertainty uses the same P1 formatting and NaN handling as the other
                // categories.
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Method);

                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Method))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Method.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Method))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Method.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Method, fontSize: 8.5));

                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Method))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Method.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Method))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Method.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature, fontSize: 8.5));
            }
            // Built like the salinity cell: formatted value, a space, then
            // ViewModel.TemperatureUnits, or "-" when the setting is NaN.
            if (!double.IsNaN(ViewModel.EditedConfiguration.Temperature))
            {
                row.Cells[6].AddParagraph(
                    Measurements.Temperature.ConvertToDisplayUnitFixedAndFormat(
                        ViewModel.EditedConfiguration.Temperature) + 
                    " " + 
                    ViewModel.TemperatureUnits);
            }
            else
            {
                row.Cells[6].AddParagraph("-");
            }
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, false, false, false, ParagraphAlignment.Center);

            // Row[8](1) - Number of Stations and Sound Speed
            row = table.AddRow();
            if (!_isUnwritableCharacters)
            {
                // NumberOfStations is formatted with P1 like the other categories, so it is shown
                // as a percentage and not as a count.
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_NumberOfStations);
                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.NumberOfStations))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.NumberOfStations.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.NumberOfStations))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.NumberOfStations.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_SoundSpeed);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_NumberOfStations, fontSize: 8.5));
                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.NumberOfStations))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.NumberOfStations.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.NumberOfStations))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.NumberOfStations.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_SoundSpeed, fontSize: 8.5));
            }
            // Built like the salinity cell, with Measurements.SoundSpeed and
            // ViewModel.SoundSpeedUnits, or "-" when NaN.
            if (!double.IsNaN(ViewModel.EditedConfiguration.SoundSpeed))
            {
                row.Cells[6].AddParagraph(
                    Measurements.SoundSpeed.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.SoundSpeed) +
                    " " +
                    ViewModel.SoundSpeedUnits);
            }
            else
            {
                row.Cells[6].AddParagraph("-");
            }
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, false, false, false, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, false, false, false, ParagraphAlignment.Center);

            // Row[9](1) - Overall
            row = table.AddRow();
            // The last row of both blocks. Overall closes the uncertainty block and the mounting
            // correction closes the data collection settings.
            if (!_isUnwritableCharacters)
            {
                row.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Overall);

                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Overall))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Overall.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Overall))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Overall.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_MountingCorrection);
            }
            else
            {
                row.Cells[1].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_DischargeUncertainty_Overall, fontSize: 8.5));

                if (!double.IsNaN(ViewModel.IsoDischargeUncertainty.Overall))
                {
                    row.Cells[2].AddParagraph(ViewModel.IsoDischargeUncertainty.Overall.ToString(uncertaintyFormat));
                }
                if (!double.IsNaN(ViewModel.IveDischargeUncertainty.Overall))
                {
                    row.Cells[3].AddParagraph(ViewModel.IveDischargeUncertainty.Overall.ToString(uncertaintyFormat));
                }

                row.Cells[5].AddImage(PdfMakeImageOfString(
                    Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_MountingCorrection, fontSize: 8.5));
            }
            // The mounting correction goes through Measurements.FractionPercent and
            // ViewModel.PercentUnits, not the P1 format, so its percent text follows the same
            // display formatting as the other settings rather than that of the uncertainties.
            if (!double.IsNaN(ViewModel.EditedConfiguration.MountingCorrection))
            {
                row.Cells[6].AddParagraph(
                    Measurements.FractionPercent.ConvertToDisplayUnitFixedAndFormat(ViewModel.EditedConfiguration.MountingCorrection) + 
                        " " + 
                        ViewModel.PercentUnits);
            }
            else
            {
                row.Cells[6].AddParagraph("-");
            }
            PdfMakeCellBoundaries(row, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
            // The third boolean is true for cells 1 to 3 and 5 to 6 in this row only. It matches
            // the Accuracy and Depth rows, where it is true for cells 5 and 6, and it differs from
            // every other row of the table.
            PdfMakeCellBoundaries(row, 1, 1, false, false, true, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 2, 1, false, false, true, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 3, 1, false, true, true, false, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 4, 1, false, true, false, true, true, ParagraphAlignment.Center);
            PdfMakeCellBoundaries(row, 5, 1, false, false, true, true, true, ParagraphAlignment.Left);
            PdfMakeCellBoundaries(row, 6, 1, false, true, true, false, false, ParagraphAlignment.Center);

            // Add an empty paragraph after the table (Padding for effect).
            Paragraph paragraph = doc.LastSection.AddParagraph();
            // A single space gives the paragraph text content instead of leaving it empty.
            paragraph.AddText(" ");
        }
    }
}
