/*
 * Builds parts of a MigraDoc PDF report from the files tab: a framed summary-of-changes box, an
 * optional configuration-changes box, a three-row discharge warning-threshold table, and pictures
 * of the on-screen charts and measurement grid. The text blocks are narrow-margin tables whose
 * middle columns are merged into one cell, with borders set cell by cell through
 * PdfMakeCellBoundaries. Each localized or view-model text is added as a paragraph, or, when
 * _isUnwritableCharacters is set, as an image from PdfMakeImageOfString. Table methods append to
 * doc.LastSection and end with a one-space paragraph as a gap; the chart and grid methods render
 * live WPF elements through PdfGetTempRenderFile, so those elements must already be laid out.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.Units;
using System.Data;
using System.Globalization;
using System.Windows;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewTab
	{
		#region Private Methods

		/// <summary>
		/// Adds a framed box with a bold centered title row and a text row holding
		/// ViewModel.SummaryOfChanges, plus a footnote row when original data is shown. Five 2.667
		/// cm columns and one 2.867 cm column make 16.202 cm; cells 0 and 5 act as side margins
		/// around the merged middle.
		/// </summary>
		private void PdfMakeSummaryOverviewTextBox(Document doc)
		{
			var table = doc.LastSection.AddTable();

			table.Style = "Table";
			table.BottomPadding = "1mm";
			table.AddColumn(Unit.FromCentimeter(2.667));
			table.AddColumn(Unit.FromCentimeter(2.667));
			table.AddColumn(Unit.FromCentimeter(2.667));
			table.AddColumn(Unit.FromCentimeter(2.667));
			table.AddColumn(Unit.FromCentimeter(2.667));
			table.AddColumn(Unit.FromCentimeter(2.867));

			var r = table.AddRow();
			r.Format.Font.Bold = true;
			r.Format.Alignment = ParagraphAlignment.Center;
			PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);

			// Cell 1 spans cells 1 to 4, so its width is 4 × 2.667 = 10.668 cm, the same figure
			// passed as the image width when the title is rendered as a picture.
			r.Cells[1].MergeRight = 3;

			if (!_isUnwritableCharacters)
			{
				r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_OverviewSummary);
			}
			else
			{
				r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_OverviewSummary, 8.5, 10.668));
			}
			// Middle cells get the first flag set here and the third flag set in whichever row
			// closes the box, while the margin cells' flags pair up around the merged block; keep
			// these patterns aligned if rows are added or removed.
			PdfMakeCellBoundaries(r, 1, 1, true, false, false, true, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 3, 1, true, false, false, false, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 4, 1, true, true, false, false, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 5, 1, false, false, false, true, true, ParagraphAlignment.Center);

			r = table.AddRow();
			r.Format.Font.Bold = false;
			r.Format.Alignment = ParagraphAlignment.Left;
			r.Cells[1].MergeRight = 3;
			// An empty or null summary still gets a paragraph holding a single space, so the
			// merged cell is never left without content in that case.
			if (string.IsNullOrEmpty(ViewModel.SummaryOfChanges) == false)
			{
				if (!_isUnwritableCharacters)
				{
					if (string.IsNullOrEmpty(ViewModel.SummaryOfChanges) == false)
					{
						r.Cells[1].AddParagraph(ViewModel.SummaryOfChanges);
					}
				}
				else
				{
					if (string.IsNullOrEmpty(ViewModel.SummaryOfChanges) == false)
					{
						r.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.SummaryOfChanges, 8.5));
					}
				}
			}
			else
			{
				r.Cells[1].AddParagraph(" ");
			}
			// When original data is shown, this text row is left open at the bottom and a third,
			// italic footnote row closes the box instead; otherwise the flag pattern below closes
			// the box on the text row itself.
			if (ViewModel.SomethingChangedShowOriginalData)
			{
				PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 1, 1, false, false, false, true, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 3, 1, false, false, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 4, 1, false, true, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 5, 1, false, false, false, true, false, ParagraphAlignment.Center);

				r = table.AddRow();
				r.Format.Alignment = ParagraphAlignment.Left;
				r.Cells[1].MergeRight = 3;
				if (!_isUnwritableCharacters)
				{
					// The asterisk is prepended to the localized footnote text in both the
					// paragraph and the image branch.
					r.Cells[1].AddParagraph('*' + Lang.PC_OpenFileFileTab_DataInBracketsIsOriginalData);
				}
				else
				{
					r.Cells[1].AddImage(PdfMakeImageOfString('*' + Lang.PC_OpenFileFileTab_DataInBracketsIsOriginalData, 8.5));
				}
				// Italic and 8.5 pt are set on the cell after its content is added, and they apply
				// to the footnote cell only.
				r.Cells[1].Format.Font.Italic = true;
				r.Cells[1].Format.Font.Size = 8.5;
				PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 1, 1, false, false, true, true, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 4, 1, false, true, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 5, 1, false, false, false, true, false, ParagraphAlignment.Center);
			}
			else
			{
				PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 1, 1, false, false, true, true, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 4, 1, false, true, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 5, 1, false, false, false, true, false, ParagraphAlignment.Center);
			}
			// A paragraph holding one space separates this box from whatever the caller adds next
			// to the same section.
			var par = doc.LastSection.AddParagraph();
			par.AddText(" ");
		}

		/// <summary>
		/// Adds nothing at all, not even the spacer paragraph, unless ShowConfigurationChangesPanel
		/// is true. The columns are 1.667 + 4 × 3.167 + 1.667 = 16.002 cm, and the box always has
		/// exactly two rows, title and text.
		/// </summary>
		private void PdfMakeConfigurationChangesTextBox(Document doc)
		{
			if (ViewModel.ShowConfigurationChangesPanel)
			{
				var table = doc.LastSection.AddTable();

				table.Style = "Table";
				table.BottomPadding = "1mm";
				table.AddColumn(Unit.FromCentimeter(1.667));
				table.AddColumn(Unit.FromCentimeter(3.167));
				table.AddColumn(Unit.FromCentimeter(3.167));
				table.AddColumn(Unit.FromCentimeter(3.167));
				table.AddColumn(Unit.FromCentimeter(3.167));
				table.AddColumn(Unit.FromCentimeter(1.667));

				var r = table.AddRow();
				r.Format.Font.Bold = true;
				r.Format.Alignment = ParagraphAlignment.Center;
				PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);

				r.Cells[1].MergeRight = 3;
				if (!_isUnwritableCharacters)
				{
					r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_MesurementSummary_ConfigurationChanges);
				}
				else
				{
					// 12.668 cm is the merged width of cells 1 to 4 (4 × 3.167).
					r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_MesurementSummary_ConfigurationChanges, 8.5, 12.668));
				}
				PdfMakeCellBoundaries(r, 1, 1, true, false, false, true, true, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 3, 1, true, false, false, false, true, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 4, 1, true, true, false, false, true, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 5, 1, false, false, false, true, true, ParagraphAlignment.Center);

				r = table.AddRow();
				r.Format.Font.Bold = false;
				r.Format.Alignment = ParagraphAlignment.Left;
				r.Cells[1].MergeRight = 3;
				// Unlike the summary box, an empty or null ConfigurationChanges leaves the merged
				// cell with no content.
				if (!_isUnwritableCharacters)
				{
					if (string.IsNullOrEmpty(ViewModel.ConfigurationChanges) == false)
					{
						r.Cells[1].AddParagraph(ViewModel.ConfigurationChanges);
					}
				}
				else
				{
					if (string.IsNullOrEmpty(ViewModel.ConfigurationChanges) == false)
					{
						r.Cells[1].AddImage(PdfMakeImageOfString(ViewModel.ConfigurationChanges, 8.5));
					}
				}
				// This row always closes the box, using the same closing flag pattern as the
				// summary box.
				PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 1, 1, false, false, true, true, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 3, 1, false, false, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 4, 1, false, true, true, false, false, ParagraphAlignment.Center);
				PdfMakeCellBoundaries(r, 5, 1, false, false, false, true, false, ParagraphAlignment.Center);
				var par = doc.LastSection.AddParagraph();
				par.AddText(" ");
			}
		}

		/// <summary>
		/// Adds a five-column, 16 cm table (1.5 + 5 + 7 + 1 + 1.5) with a merged title and three
		/// rows, one per discharge band, each with a label, a condition and a colored swatch in
		/// column 3. Row height 10 and width 1 are plain numbers, so MigraDoc reads them as points.
		/// </summary>
		private void PdfMakeStationWarningsSettingsTable(Document doc)
		{
			var table = doc.LastSection.AddTable();
			table.Style = "Table";
			table.Borders.Visible = true;
			table.Borders.Width = 1;
			table.Rows.Height = 10;
			table.Format.Font.Size = 8;

			// Define Columns
			table.AddColumn(Unit.FromCentimeter(1.5));
			table.AddColumn(Unit.FromCentimeter(5.0));
			table.AddColumn(Unit.FromCentimeter(7.0));
			table.AddColumn(Unit.FromCentimeter(1.0));
			table.AddColumn(Unit.FromCentimeter(1.5));

			// AddHeader
			var r = table.AddRow();

			// Cell 1 spans cells 1 to 3, 5 + 7 + 1 = 13 cm, matching the width given to the title
			// image.
			r.Cells[1].MergeRight = 2;
			if (!_isUnwritableCharacters)
			{
				r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_Title);
			}
			else
			{
				r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_Title, 8.5, 13));
			}
			r.Cells[1].Format.Alignment = ParagraphAlignment.Center;
			PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 1, 1, true, false, false, true, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 2, 1, true, false, false, false, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 3, 1, true, true, false, false, true, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 4, 1, false, false, false, true, true, ParagraphAlignment.Center);

			// First band, shaded green. If the caution and warning limits format as 80 and 90 with
			// PercentUnits "%", the three conditions read "label < 80%", "80% <= label < 90%" and
			// "label >= 90%", so the bands meet without a gap or overlap.
			r = table.AddRow();
			if (!_isUnwritableCharacters)
			{
				r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeOK);
				r.Cells[2].AddParagraph(Lang.PC_OpenFile_FileTab_StationTable_Discharge + @" < " + MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForCaution) + ViewModel.PercentUnits);
			}
			else
			{
				// Image widths 5 and 7 match the widths of columns 1 and 2.
				r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeOK, 8.5, 5));
				r.Cells[2].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationTable_Discharge + @" < " + MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForCaution) + ViewModel.PercentUnits, 8.5, 7));
			}
			r.Cells[2].Format.Alignment = ParagraphAlignment.Center;
			r.Cells[3].Shading.Color = Colors.LightGreen;
			PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
			PdfMakeCellBoundaries(r, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 4, 1, false, false, false, true, false, ParagraphAlignment.Center);

			// Middle band, shaded yellow; its lower bound is MaxStationDischargeForCaution and its
			// upper bound MaxStationDischargeForWarning, the same values used in the rows before
			// and after it.
			r = table.AddRow();
			if (!_isUnwritableCharacters)
			{
				r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeCaution);
				r.Cells[2].AddParagraph(MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForCaution) + ViewModel.PercentUnits + @" <= " + Lang.PC_OpenFile_FileTab_StationTable_Discharge + @" < " + MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForWarning) + ViewModel.PercentUnits);
			}
			else
			{
				r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeCaution, 8.5, 5));
				r.Cells[2].AddImage(PdfMakeImageOfString(MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForCaution) + ViewModel.PercentUnits + @" <= " + Lang.PC_OpenFile_FileTab_StationTable_Discharge + @" < " + MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForWarning) + ViewModel.PercentUnits, 8.5, 7));
			}
			r.Cells[2].Format.Alignment = ParagraphAlignment.Center;
			r.Cells[3].Shading.Color = Colors.Yellow;
			PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 1, 1, false, false, false, true, true, ParagraphAlignment.Left);
			PdfMakeCellBoundaries(r, 2, 1, false, false, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 3, 1, false, true, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 4, 1, false, false, false, true, false, ParagraphAlignment.Center);

			// Last band, shaded red; only this row sets the third flag on cells 1 to 3, which
			// closes the table's framed block at the bottom.
			r = table.AddRow();
			if (!_isUnwritableCharacters)
			{
				r.Cells[1].AddParagraph(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeWarning);
				r.Cells[2].AddParagraph(Lang.PC_OpenFile_FileTab_StationTable_Discharge + @" >= " + MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForWarning) + ViewModel.PercentUnits);
			}
			else
			{
				r.Cells[1].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeWarning, 8.5, 5));
				r.Cells[2].AddImage(PdfMakeImageOfString(Lang.PC_OpenFile_FileTab_StationTable_Discharge + " >= " + MeasurementExtensions.ConvertToDisplayUnitFixedAndFormat(Measurements.FractionPercent, ViewModel.EditedConfiguration.Discharge.MaxStationDischargeForWarning) + ViewModel.PercentUnits, 8.5, 7));
			}
			r.Cells[2].Format.Alignment = ParagraphAlignment.Center;
			r.Cells[3].Shading.Color = Colors.Red;
			PdfMakeCellBoundaries(r, 0, 1, false, true, false, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 1, 1, false, false, true, true, true, ParagraphAlignment.Left);
			PdfMakeCellBoundaries(r, 2, 1, false, false, true, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 3, 1, false, true, true, false, false, ParagraphAlignment.Center);
			PdfMakeCellBoundaries(r, 4, 1, false, false, false, true, false, ParagraphAlignment.Center);

			var par = doc.LastSection.AddParagraph();
			par.AddText(" ");
		}

		/// <summary>
		/// Renders SummaryChartsGrid to a temporary image and places it in the section. Nothing is
		/// added when the grid's descendant bounds have zero width or height, for example before
		/// layout.
		/// </summary>
		private void PdfMakeDischargeCharts(Section section)
		{
			var propertyBag = AppSettings.PdfSettings;

			var rr = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(SummaryChartsGrid);
			if (rr.Width > 0 && rr.Height > 0)
			{
				// The bounds are truncated to whole pixels for rendering; with LockAspectRatio,
				// setting just Height or just Width below fixes the other one.
				var s = section.AddImage(PdfGetTempRenderFile("Charts", SummaryChartsGrid, (int)rr.Width, (int)rr.Height));
				s.LockAspectRatio = true;
				const double grs = 850;
				// The left offset shrinks in steps as the chart gets wider, and a later check
				// overrides an earlier one: width 700 gives 1 cm, 800 gives 0.6 cm, 900 gives 0.2
				// cm.
				s.Left = "1cm";

				if (rr.Width > 750)
				{
					s.Left = "0.6cm";
				}

				if (rr.Width > 820)
				{
					s.Left = "0.2cm";
				}

				// Charts narrower than 850 are sized by height, others by width. For width 800,
				// the height is 16 cm, or 15.5 cm if the PdfIconImageHeightCentimeters setting
				// (default taken from GlobalConstants) is above 4.9; for width 900, the width is
				// set to 16 cm.
				if (rr.Width < grs)
				{
					s.Height = "16cm";
					if (propertyBag.GetDouble("PdfIconImageHeightCentimeters",
						GlobalConstants.ApplicationDefaultPdfIconImageHeightCentimeters) > 4.9)
					{
						s.Height = "15.5cm";
					}
				}
				else
				{
					s.Width = "16cm";
				}
			}
		}

		/// <summary>
		/// Renders the measurement summary grid to an image, choosing MeasurementSummaryDataGrid
		/// for discharge files and MeasurementSummaryGeneralDataGrid otherwise. Both grids are
		/// checked against the same MeasurementSummaryList, and nothing is added when the grid has
		/// zero height or the list is null or empty.
		/// </summary>
		private void PdfMakeMeasurementsSummaryDataGrid(Section section)
		{
			if (ViewModel.IsDischargeFile)
			{
				if (MeasurementSummaryDataGrid.ActualHeight > 0 &&
					MeasurementSummaryDataGrid.ActualHeight > 0 &&
					ViewModel.MeasurementSummaryList != null &&
					ViewModel.MeasurementSummaryList.Count > 0)
				{
					var s = section.AddImage(PdfGetTempRenderFile("Measurements",
						MeasurementSummaryDataGrid,
						(int)MeasurementSummaryDataGrid.ActualWidth,
						(int)MeasurementSummaryDataGrid.ActualHeight));
					s.LockAspectRatio = true;
					const double rs = 950;

					// Grids taller than 950 are drawn 14 cm wide with ScaleHeight 950 / height,
					// and Left is then recalculated as height / 950 in cm, replacing the 0.9 cm
					// just set. For height 1140: ScaleHeight ≈ 0.833 and Left becomes "1.20cm",
					// because "F" with the invariant culture gives two decimals and a dot
					// separator. Shorter grids are simply set 16 cm wide.
					if (MeasurementSummaryDataGrid.ActualHeight > rs)
					{
						s.Width = "14cm";
						s.Left = "0.9cm";
						s.ScaleHeight = rs / MeasurementSummaryDataGrid.ActualHeight;

						s.Left = ((1.0 * MeasurementSummaryDataGrid.ActualHeight / rs).ToString("F", CultureInfo.InvariantCulture) + "cm");
					}
					else
					{
						s.Width = "16cm";
					}
				}
			}
			else
			{
				// Same placement and scaling rules as the discharge branch, applied to the general
				// grid.
				if (MeasurementSummaryGeneralDataGrid.ActualHeight > 0 &&
					MeasurementSummaryGeneralDataGrid.ActualHeight > 0 &&
					ViewModel.MeasurementSummaryList != null &&
					ViewModel.MeasurementSummaryList.Count > 0)
				{
					var s = section.AddImage(PdfGetTempRenderFile("Measurements",
						MeasurementSummaryGeneralDataGrid,
						(int)MeasurementSummaryGeneralDataGrid.ActualWidth,
						(int)MeasurementSummaryGeneralDataGrid.ActualHeight));
					s.LockAspectRatio = true;
					const double rs = 950;

					if (MeasurementSummaryGeneralDataGrid.ActualHeight > rs)
					{
						s.Width = "14cm";
						s.Left = "0.9cm";
						s.ScaleHeight = rs / MeasurementSummaryGeneralDataGrid.ActualHeight;

						s.Left = ((1.0 * MeasurementSummaryGeneralDataGrid.ActualHeight / rs).ToString("F", CultureInfo.InvariantCulture) + "cm");
					}
					else
					{
						s.Width = "16cm";
					}
				}
			}
		}

		#endregion Private Methods
	}
}
