/*
 * Shows parsed CSV rows in a grid, lets the user pick which columns hold Y, Z and, for pipe
 * imports, Z2, and converts the chosen rows into positions in base length units. The constructor
 * builds one grid column per field of the widest row and fills the field-name combos through
 * RecreateFieldNamesAndReassignData, which runs again whenever the first-line checkbox is toggled.
 * OK parses every data row using the combos, unit and checkboxes. On success it publishes
 * ResultPositions and IsPipeImport and saves the unit and import type to AppSettings before
 * closing. Callers read those properties afterwards, and ResultPositions stays null if the dialog
 * is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;

namespace Talrarel.UI.Dialogs.CsvImportWizard
{
	public sealed partial class CsvImportWizardDialog : Window
	{
		private readonly string[][] _csvData;
		/// <summary>
		/// Same rows without row 0, shown in the grid when the first line holds field names; for a
		/// one-row file it is empty.
		/// </summary>
		private readonly string[][] _csvDataNoFirstLine;

		public List<PositionYzz2> ResultPositions { get; private set; }

		public bool IsPipeImport { get; private set; }

		#region --Constructors--

		public CsvImportWizardDialog(bool isServiceModeEnabled, string[][] csvData)
		{
			InitializeComponent();

			_csvData = csvData;
			// An empty file is rejected here, so later code can read _csvData[0] and take Max over
			// the rows without a guard.
			if (_csvData.Length == 0)
			{
				throw new NonfatalApplicationException(Lang.CsvImportWizard_EmptyFile);
			}

			_csvDataNoFirstLine = new string[_csvData.Length - 1][];
			Array.Copy(_csvData, 1, _csvDataNoFirstLine, 0, _csvDataNoFirstLine.Length);

			// Rows may be ragged, and the widest one decides the column count: rows of 2, 3 and 2
			// fields give three columns.
			var maxDataColumns = _csvData.Max(r => r.Length);

			for (int i = 0; i < maxDataColumns; ++i)
			{
				// Each column binds to an indexer path such as "[1]", which reads the field at
				// that position from the row's string array.
				_dataGrid.Columns.Add(new DataGridTextColumn
					{
						Width = 100,
						Binding = new System.Windows.Data.Binding("[" + i.ToString(NumberFormatInfo.InvariantInfo) + "]"),
					});
			}

			RecreateFieldNamesAndReassignData();

			_importTypeCombo.SelectedIndex = 0;
			// Y and Z default to the first two columns. When a third column exists, Z2 defaults to
			// it and the second import type is preselected.
			if (_dataGrid.Columns.Count >= 2)
			{
				_yFieldCombo.SelectedIndex = 0;
				_zFieldCombo.SelectedIndex = 1;
			}
			if (_dataGrid.Columns.Count >= 3)
			{
				_z2FieldCombo.SelectedIndex = 2;
				_importTypeCombo.SelectedIndex = 1;
			}

			foreach (var unit in LengthMeasurementType.Instance.Units)
			{
				_unitsCombo.Items.Add(unit);
			}
			// The modulo keeps a stored index in range when the unit list is shorter: stored 5
			// with four units selects index 1.
			_unitsCombo.SelectedIndex = AppSettings.CsvImportWizardUnitsIndex % _unitsCombo.Items.Count;

			var importTypes = new List<string>();
			importTypes.Add(Lang.Enum_ChannelType_Irregularopenchannel);
			importTypes.Add(Lang.Enum_ChannelType_Irregularpipe);
			_importTypeCombo.ItemsSource = importTypes;
		}

		#endregion --Constructors--

		#region --Event handlers--

		private void CancelButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OkButtonClick(object sender, RoutedEventArgs e)
		{
			var unit = (IUnitOfMeasurement)_unitsCombo.SelectedItem;
			var convertedArrays = new List<PositionYzz2>();
			int skippedCount = 0;

			bool isPipe = _importTypeCombo.SelectedIndex == 1;

			// Works on _csvData rather than the grid source, so the header row is skipped by index
			// and not counted as a skipped row.
			for (int i = 0; i < _csvData.Length; ++i)
			{
				if (i == 0 && (_fieldNamesInFirstLine.IsChecked == true))
				{
					continue;	// skip the first line
				}

				var fields = _csvData[i];			

				// A row is skipped when any selected column is unselected or lies beyond that
				// row's length; Z2 only matters for pipe imports.
				if (fields.Length <= _yFieldCombo.SelectedIndex || _yFieldCombo.SelectedIndex < 0 ||
					fields.Length <= _zFieldCombo.SelectedIndex || _zFieldCombo.SelectedIndex < 0 ||
					(isPipe && (fields.Length <= _z2FieldCombo.SelectedIndex || _z2FieldCombo.SelectedIndex < 0)))
				{
					++skippedCount;
					continue;
				}

				var ys = fields[_yFieldCombo.SelectedIndex].Trim();
				var zs = fields[_zFieldCombo.SelectedIndex].Trim();
				// Open-channel imports get a literal "0", which parses to a Z2 of zero.
				var z2s = isPipe ? fields[_z2FieldCombo.SelectedIndex].Trim() : "0";

				if (string.IsNullOrEmpty(ys) || string.IsNullOrEmpty(zs) || isPipe && string.IsNullOrEmpty(z2s))
				{
					++skippedCount;
					continue;
				}

				double y, z, z2;

				// Parsing uses invariant culture, so a decimal point is expected whatever the
				// user's locale.
				if (!double.TryParse(ys, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out y))
				{
					++skippedCount;
					continue;
				}
				if (!double.TryParse(zs, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out z))
				{
					++skippedCount;
					continue;
				}
				if (!double.TryParse(z2s, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out z2))
				{
					++skippedCount;
					continue;
				}

				if (_invertZ.IsChecked == true)
				{
					z = -z;
					z2 = -z2;
				}

				convertedArrays.Add(new PositionYzz2(unit.ConvertToBaseUnit(y), unit.ConvertToBaseUnit(z), unit.ConvertToBaseUnit(z2)));
			}

			if (skippedCount > 0)
			{
				var msg = string.Format(CultureInfo.CurrentCulture, Lang.CsvImportWizard_RowsToBeSkippedDueToConversionError, skippedCount);

				// Choosing Cancel leaves the dialog open with no result set, so the user can
				// change the columns and try again.
				if (MessageBoxResult.OK != MessageBox.Show(this, msg, Title, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk))
				{
					return;
				}
			}

			ResultPositions = convertedArrays;
			IsPipeImport = isPipe;

			AppSettings.CsvImportWizardUnitsIndex = _unitsCombo.SelectedIndex;
			AppSettings.CsvImportWizardIsPipeImport = _importTypeCombo.SelectedIndex == 1;
			AppSettings.Save();

			Close();
		}

		private void FieldNamesInFirstLineClicked(object sender, RoutedEventArgs e)
		{
			RecreateFieldNamesAndReassignData();
		}

		#endregion --Event handlers--

		private void RecreateFieldNamesAndReassignData()
		{
			var fieldNames = new List<string>();
			var data = _csvData[0];
			
			for (int i = 0; i < _dataGrid.Columns.Count; ++i)
			{
				// A header cell is used only when the checkbox is set and that cell exists and is
				// not blank. Otherwise a numbered name such as "Column 3" is shown.
				var field = (_fieldNamesInFirstLine.IsChecked == true && data.Length > i && !string.IsNullOrWhiteSpace(data[i]))
					? data[i].Trim()
					: "Column " + (i + 1).ToString(NumberFormatInfo.CurrentInfo);
				fieldNames.Add(field);
				_dataGrid.Columns[i].Header = field;
			}

			// Replacing ItemsSource clears a combo's selection, so each index is saved first and
			// restored afterwards.
			var yFieldIndex = _yFieldCombo.SelectedIndex;
			_yFieldCombo.ItemsSource = fieldNames;
			_yFieldCombo.SelectedIndex = yFieldIndex;
			
			var zFieldIndex = _zFieldCombo.SelectedIndex;
			_zFieldCombo.ItemsSource = fieldNames;
			_zFieldCombo.SelectedIndex = zFieldIndex;

            var zFieldIndex2 = _z2FieldCombo.SelectedIndex;
            _z2FieldCombo.ItemsSource = fieldNames;
            _z2FieldCombo.SelectedIndex = zFieldIndex2;

			_dataGrid.ItemsSource = _fieldNamesInFirstLine.IsChecked == true ? _csvDataNoFirstLine : _csvData;
		}
	}
}
