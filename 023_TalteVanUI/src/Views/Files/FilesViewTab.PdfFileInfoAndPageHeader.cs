using System;
using System.Globalization;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Partial Class for Files Tab methods
    /// </summary>
    public partial class FilesViewTab
    {
        /// <summary>
        /// This helper functions sets the boundaries for each specified cell.
        /// </summary>
        /// <param name="row">
        /// The parent row where the cell resides.
        /// </param>
        /// <param name="cellNumber">
        /// The index of the cell to set.
        /// </param>
        /// <param name="width">
        /// The width in pixels of the lines to set.
        /// </param>
        /// <param name="topBorder">
        /// True to show the top border of the cell.
        /// </param>
        /// <param name="rightBorder">
        /// True to show the right border of the cell.
        /// </param>
        /// <param name="bottomBorder">
        /// True to show the bottom border of the cell.
        /// </param>
        /// <param name="leftBorder">
        /// True to show the left border of the cell.
        /// </param>
        /// <param name="bold">
        /// True if the text in the cell should be bold.
        /// </param>
        /// <param name="align">
        /// The alignment of the text in the cell.
        /// </param>
        private void PdfMakeCellBoundaries(Row row, int cellNumber, double width, bool topBorder, bool rightBorder,
            bool bottomBorder, bool leftBorder, bool bold, ParagraphAlignment align)
        {
            // Width applies to all four borders, and the flags only switch visibility. Alignment
            // is set on the whole column, not just this cell, so the last call for a column
            // decides alignment for every row.
            row.Cells[cellNumber].Borders.Width = width;
            row.Cells[cellNumber].Borders.Top.Visible = topBorder;
            row.Cells[cellNumber].Borders.Right.Visible = rightBorder;
            row.Cells[cellNumber].Borders.Bottom.Visible = bottomBorder;
            row.Cells[cellNumber].Borders.Left.Visible = leftBorder;
            row.Cells[cellNumber].Format.Font.Bold = bold;
            row.Cells[cellNumber].Column.Format.Alignment = align;
        }

        /// <summary>
        /// This helper function creates the File Info portion of the table used for the general header and the file header.
        /// </summary>
        /// <param name="doc">
        /// The Document to add these fields to.
        /// </param>
        /// <param name="outputImageHeight">
        /// The printed height of the iconLocation in cm.
        /// </param>
        private void PdfMakeFileInfoTable(Document doc, double outputImageHeight)
        {
            var pAppSettings = AppSettings.PdfSettings;

            // Add in a little space between the File Info portion and the acoustic data on portrait PDFs. 
            Paragraph paragraph = doc.LastSection.AddParagraph();
            // Spacing depends on the icon height, and 2 cm is treated as the baseline. Icons
            // shorter than 2 cm give a negative SpaceBefore, for example 1.5 cm gives "-0.50cm".
            paragraph.Format.SpaceBefore = (outputImageHeight - 2).ToString("F", CultureInfo.InvariantCulture) + "cm";
            paragraph.AddText(" ");

            // If every setting that is in the FileInfo table is set to false, don't print it. 
            if (!pAppSettings.GetBool("PdfFileInfoIncludeComments", true) &&
                !pAppSettings.GetBool("PdfFileInfoIncludeFileName", true) &&
                !pAppSettings.GetBool("PdfFileInfoIncludeOperator", true) &&
                !pAppSettings.GetBool("PdfFileInfoIncludeSiteName", true) &&
                !pAppSettings.GetBool("PdfFileInfoIncludeSiteNumber", true))
            {
                return;
            }

            Table table = doc.LastSection.AddTable();
            table.AddColumn(Unit.FromCentimeter(3.0));
            table.AddColumn(Unit.FromCentimeter(5.7));
            table.AddColumn(Unit.FromCentimeter(4.4));
            table.AddColumn(Unit.FromCentimeter(2.9));

            // Since all of these columns are optional, we need to keep track of if we print anything, so we know
            // if we need to create a new table row. 
            bool printedData = false;
            // Only one row exists before the optional fields run; each later field adds its own
            // row only after something has already printed. So the first printed field always
            // reuses this row, and with comments off the last printed row is the one that gets the
            // closing bottom border.
            Row row = table.AddRow();

            // PDF SITE NAME
            if (pAppSettings.GetBool("PdfFileInfoIncludeSiteName", true))
            {
                if (!_isUnwritableCharacters)
                {
                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_SiteName);
                    PdfMakeCellBoundaries(row, 0, 1.0, true, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.SiteName))
                    {
                        row.Cells[1].AddParagraph(ViewModel.EditedProperties.SiteName);
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, true, true, false, false, false, ParagraphAlignment.Left);
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    // Label images use size 8.5 and value images use 9. Both are bottom-aligned so
                    // their baselines line up with each other.
                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_SiteName, 8.5));
                    PdfMakeCellBoundaries(row, 0, 1.0, true, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.SiteName))
                    {
                        row.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.EditedProperties.SiteName, 9));
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, true, true, false, false, false, ParagraphAlignment.Left);

                    row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                    row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                }

                // The value spans columns 1 to 3, which is 5.7 + 4.4 + 2.9 = 13 cm next to the 3
                // cm label column.
                row.Cells[1].MergeRight = 2;
                printedData = true;
            }

            // PDF SITE NUMBER
            if (pAppSettings.GetBool("PdfFileInfoIncludeSiteNumber", true))
            {
                // A top border is drawn only on the first printed row, through !printedData. Later
                // rows join the one above without a doubled line.
                if (printedData)
                {
                    row = table.AddRow();
                }
                if (!_isUnwritableCharacters)
                {
                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_SiteNumber);
                    // PdfMakeCellBoundaries below also hides this border, so that call is what
                    // controls it.
                    row.Cells[0].Borders.Right.Visible = false; //We don't want a long grey line from number to id. 
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.SiteNumber))
                    {
                        row.Cells[1].AddParagraph(ViewModel.EditedProperties.SiteNumber);
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, false, false, false, ParagraphAlignment.Left);
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_SiteNumber, 8.5));
                    row.Cells[0].Borders.Right.Visible = false; //We don't want a long grey line from number to id. 
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.SiteNumber))
                    {
                        row.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.EditedProperties.SiteNumber, 9));
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, false, false, false, ParagraphAlignment.Left);

                    row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                    row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                }

                row.Cells[1].MergeRight = 2;
                printedData = true;
            }

            // PDF OPERATOR
            if (pAppSettings.GetBool("PdfFileInfoIncludeOperator", true))
            {
                if (printedData)
                {
                    row = table.AddRow();
                }
                if (!_isUnwritableCharacters)
                { 
                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_Operator);
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.Operator))
                    {
                        row.Cells[1].AddParagraph(ViewModel.EditedProperties.Operator);
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, false, false, false, ParagraphAlignment.Left);
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_Operator, 8.5));
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.Operator))
                    {
                        row.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.EditedProperties.Operator, 9));
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, false, false, false, ParagraphAlignment.Left);

                    row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                    row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                }

                row.Cells[1].MergeRight = 2;
                printedData = true;
            }

            // PDF FILE NAME
            if (pAppSettings.GetBool("PdfFileInfoIncludeFileName", true))
            {
                if (printedData)
                {
                    row = table.AddRow();
                }
                if (!_isUnwritableCharacters)
                {
                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_FileName);
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.FileName))
                    {
                        row.Cells[1].AddParagraph(ViewModel.FileName);
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, false, false, false, ParagraphAlignment.Left);
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_FileInformation_FileName, 8.5));
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, false, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.FileName))
                    {
                        row.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.FileName, 9));
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, false, false, false, ParagraphAlignment.Left);

                    row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                    row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                }

                row.Cells[1].MergeRight = 2;
                printedData = true;
            }

            // PDF COMMENTS
            if (printedData && pAppSettings.GetBool("PdfFileInfoIncludeComments", true))
            {
                row = table.AddRow();
            }
            
            if (pAppSettings.GetBool("PdfFileInfoIncludeComments", true))
            {
                if (!_isUnwritableCharacters)
                {
                    row.Cells[0].AddParagraph(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_Comment);

                    //We want this border to be bottom bold if we have another row after this one. If we don't have another row after this one,
                    //we want the final row to have a border at the bottom. 
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, true, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.Comment))
                    {
                        row.Cells[1].AddParagraph(ViewModel.EditedProperties.Comment);
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, true, false, false, ParagraphAlignment.Left);
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    // The comment label image uses size 8 instead of the 8.5 used for the other
                    // labels.
                    row.Cells[0].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_Comment, 8));

                    //We want this border to be bottom bold if we have another row after this one. If we don't have another row after this one,
                    //we want the final row to have a border at the bottom. 
                    PdfMakeCellBoundaries(row, 0, 1.0, !printedData, false, true, true, true, ParagraphAlignment.Left);
                    if (!string.IsNullOrEmpty(ViewModel.EditedProperties.Comment))
                    {
                        row.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.EditedProperties.Comment, 9));
                    }
                    PdfMakeCellBoundaries(row, 1, 1.0, !printedData, true, true, false, false, ParagraphAlignment.Left);

                    row.Cells[0].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                    row.Cells[1].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Bottom;
                }

                row.Cells[1].MergeRight = 2;
            }
            else
            {
                // With comments off, the last printed row must close the table itself. Without
                // these lines the table would have no bottom line. If no earlier field printed
                // either, the method has already returned above, so this row always holds a field.
                row.Cells[0].Borders.Bottom.Visible = true;
                row.Cells[1].Borders.Bottom.Visible = true;
            }
            
            // Add a little spacing between the file info portion and the rest of the PDF report.
            paragraph = doc.LastSection.AddParagraph();
            paragraph.AddText(" ");
        }

        /// <summary>
        /// Adds a date and time to the top right corner of the footer and descriptive title and TalteVan icon in the header.
        /// Also creates the portion of the table used for both the general header and the file header. 
        /// </summary>
        /// <param name="doc">
        /// The Document to add these fields to.
        /// </param>
        /// <param name="iconLocation">
        /// A string that represents the path to the icon file that is to be used.
        /// </param>
        /// <param name="iconHeight">
        /// The height in pixels of the iconLocation.
        /// </param>
        /// <param name="iconWidth">
        /// The width in pixels of the iconLocation.
        /// </param>
        /// <param name="outputIconHeight">
        /// The printed height of the iconLocation in cm.
        /// </param>
        private void PdfMakePageHeaderAndFooter(Document doc, string iconLocation, int iconHeight, int iconWidth, 
            double outputIconHeight)
        {
            var pAppSettings = AppSettings.PdfSettings;

            // A new section is added on every call. PdfMakeFileInfoTable writes to
            // doc.LastSection, so it must run after this method to land under this header.
            Section section = doc.AddSection();

            // Add the DateTime to the footer.
            HeaderFooter footer = section.Footers.Primary;
            // Local time at build. DateTime's default ToString uses the current culture for both
            // date and time. The leading tab moves the text to the footer's tab stop.
            DateTime pTime = System.DateTime.Now;
            string p = "\t" + pTime;
            footer.AddParagraph(p);

            // Create a table to keep the header nicely formatted. 
            Table table = section.Headers.Primary.AddTable();
            // These borders are drawn on the header table on every page the section's primary
            // header appears on.
            table.Borders.Visible = true;
            table.Borders.Width = 1.0;
            table.BottomPadding = 2;
            table.TopPadding = 2;
            table.RightPadding = 10;
            // Scales the icon width by the same ratio that maps pixel height to printed height. A
            // 200x100 px icon printed 2 cm high gives 200 / (100 / 2) = 4 cm. A zero iconHeight
            // makes the divisor zero, so the double result becomes infinity or NaN rather than an
            // exception.
            double outputIconWidth = iconWidth / (iconHeight / outputIconHeight);
            int padding = 8;
            Column column =
                table.AddColumn(Unit.FromCentimeter(outputIconWidth) + padding);
            column.Format.Alignment = ParagraphAlignment.Center;
            // The two columns share a fixed 16 cm header width, and the padding added to the icon
            // column is taken back from the title column. An icon wider than 16 cm would make this
            // width negative.
            column = table.AddColumn(Unit.FromCentimeter(16.0 - outputIconWidth) - padding);
            column.Format.Alignment = ParagraphAlignment.Center;

            // Add in the title and icon at the top of the PDF.
            Row row = table.AddRow();
            row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            // Only Height is set explicitly. LockAspectRatio keeps the width in proportion so it
            // matches the computed outputIconWidth.
            Image image = row.Cells[0].AddImage(iconLocation);
            image.Height = outputIconHeight.ToString("F", CultureInfo.InvariantCulture) + "cm";
            image.LockAspectRatio = true;

            // Stored titles override the localized defaults. A stored empty string suppresses the
            // title, since the empty checks below skip adding it.
            string pdfHeaderText = pAppSettings.GetString("PdfHeaderTitle", Lang.PC_OpenFile_FileTab_SummaryTitle);
            string pdfGeneralHeaderText = pAppSettings.GetString("PdfHeaderTitleGeneral",
                Lang.PC_OpenFile_FileTab_GeneralMeasurementSummary_Title);
            // Discharge files use the summary title. All other files use the general title.
            if (ViewModel.IsDischargeFile)
            {
                if (!_isUnwritableCharacters)
                {
                    if (!string.IsNullOrEmpty(pdfHeaderText))
                    {
                        row.Cells[1].AddParagraph(pdfHeaderText);
                    }
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    if (!string.IsNullOrEmpty(pdfHeaderText))
                    {
                        // Here the title image is limited to the width of the title column. The
                        // general-summary branch below passes no width.
                        row.Cells[1].AddImage(PdfMakeImageOfString(pdfHeaderText, 18, 16.0 - outputIconWidth));
                    }
                }
            }
            else
            {
                if (!_isUnwritableCharacters)
                {
                    if (!string.IsNullOrEmpty(pdfGeneralHeaderText))
                    {
                        row.Cells[1].AddParagraph(pdfGeneralHeaderText);
                    }
                }
                // Create an image instead of writing this on the column. Use proper font size for each line.
                else
                {
                    if (!string.IsNullOrEmpty(pdfGeneralHeaderText))
                    {
                        row.Cells[1].AddImage(PdfMakeImageOfString(pdfGeneralHeaderText, 18));
                    }
                }
            }

            // The Title style and centering apply to the cell's content. When the title is drawn
            // as an image, the style has no effect on the text inside the image.
            row.Cells[1].Style = "Title";
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
        }
    }
}
