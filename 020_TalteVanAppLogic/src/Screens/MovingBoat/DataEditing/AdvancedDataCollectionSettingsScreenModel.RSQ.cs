using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
	public partial class AdvancedDataCollectionSettingsScreenModel
	{
		/// <summary>
		/// The cell sizes offered are those with a known profile start; the raw bottom-track modes
		/// are 0 (disabled), 1 and 2. The profile start follows the chosen method and cell size.
		/// </summary>
		public AdvancedDataCollectionSettingsScreenModel(AdvancedDataCollectionSettings advancedDataCollectionSettings)
			: base(Lang.Common_AdvancedDataCollectionSettings)
		{
			ManualModeEnabled = new BoolSelectionField(Lang.Common_AdvancedDataCollectionSettings_ManualMode, Lang.Common_Yes, Lang.Common_No)
				{ SelectedNativeValue = advancedDataCollectionSettings.ManualModeEnabled };
			// Only PC and BB are offered, so any other stored method is shown as PC.
			ManualModeProfileMethod = new EnumSelectionField<ProfileType>(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_ProfileMethod, new[] { ProfileType.PC, ProfileType.BB })
				{ SelectedNativeValue = advancedDataCollectionSettings.ManualModeProfileMethod == ProfileType.BB ? ProfileType.BB : ProfileType.PC };
			// Both cell-size fields start from the same stored size. A field whose list lacks that
			// size starts on its own first size.
			ManualModePCCellSize = NewCellSizeField(AdvancedDataCollectionSettings.PCProfileCellSizeCellStarts.Select(p => p.CellSize), advancedDataCollectionSettings.ManualModeCellSize);
			ManualModeBBCellSize = NewCellSizeField(AdvancedDataCollectionSettings.BBProfileCellSizeCellStarts.Select(p => p.CellSize), advancedDataCollectionSettings.ManualModeCellSize);
			ManualModeProfileStartDisplay = new MeasurementValueTextField(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_ProfileStart, Measurements.Depth, false) { IsEnabled = false };
			// Counts 1 to 128 are offered. A stored count of zero or below is shown as 1.
			ManualModeCellCount = new SelectionField<int>(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_CellCount,
				Enumerable.Range(1, 128).Select(count => new SelectionFieldItem<int>(count, count.ToString(CultureInfo.CurrentCulture))))
				{ SelectedNativeValue = advancedDataCollectionSettings.ManualModeCellCount > 0 ? advancedDataCollectionSettings.ManualModeCellCount : 1 };
			// Enumerable.Range(0, 3) yields the modes 0, 1 and 2.
			BottomTrackRawMode = new SelectionField<int>(Lang.Common_AdvancedDataCollectionSettings_BottomTrackRawMode,
				Enumerable.Range(0, 3).Select(mode => new SelectionFieldItem<int>(mode, AdvancedDataCollectionSettings.GetBottomTrackRawModeDisplayText(mode))))
				{ SelectedNativeValue = advancedDataCollectionSettings.BottomTrackRawMode };

			// Any change to the mode, the method or either cell size recomputes the displayed
			// profile start.
			ManualModeEnabled.PropertyChanged += HandleManualModeProfileStartUpdates;
			ManualModeProfileMethod.PropertyChanged += HandleManualModeProfileStartUpdates;
			ManualModePCCellSize.PropertyChanged += HandleManualModeProfileStartUpdates;
			ManualModeBBCellSize.PropertyChanged += HandleManualModeProfileStartUpdates;
			// This runs once with a null property name, so the profile start matches the seeded
			// values before any user change.
			HandleManualModeProfileStartUpdates(this, new System.ComponentModel.PropertyChangedEventArgs(null));
		}

		/// <summary>Sizes in metres, shown in display units; the settings' size is chosen when offered, else the first.</summary>
		private static SelectionField<double> NewCellSizeField(System.Collections.Generic.IEnumerable<double> cellSizes, double selected)
		{
			// The sizes are materialized so sizes[0] and the match use one enumeration. The
			// sequence must not be empty, because sizes[0] is evaluated even when a match exists.
			var sizes = cellSizes.ToArray();
			return new SelectionField<double>(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_CellSize,
				sizes.Select(size => new SelectionFieldItem<double>(size, Measurements.ProfileRange.ConvertToDisplayUnitAndFormat(size) + " " + Measurements.ProfileRange.DisplayUnit.Abbreviation)))
				{ SelectedNativeValue = sizes.Where(size => System.Math.Abs(size - selected) < 0.0001).DefaultIfEmpty(sizes[0]).First() };
		}
	}
}
