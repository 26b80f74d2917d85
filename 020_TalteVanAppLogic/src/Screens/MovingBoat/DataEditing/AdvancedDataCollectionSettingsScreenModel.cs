/*
 * Edits the advanced data collection settings for a moving-boat measurement and turns the edited
 * fields into an AdvancedDataCollectionSettings result. HandleManualModeProfileStartUpdates keeps
 * a read-only profile start display in step with the manual mode toggle, the profile method and
 * the cell size of that method. ValidateInternal checks the input fields and then builds the
 * result from the same fields.
 */
using System.ComponentModel;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
	public partial class AdvancedDataCollectionSettingsScreenModel : ScreenModelWithResultBase<AdvancedDataCollectionSettings>
	{
		public BoolSelectionField ManualModeEnabled { get; }
		public EnumSelectionField<ProfileType> ManualModeProfileMethod { get; }
		public SelectionField<double> ManualModePCCellSize { get; }
		public SelectionField<double> ManualModeBBCellSize { get; }
		public MeasurementValueTextField ManualModeProfileStartDisplay { get; }
		public SelectionField<int> ManualModeCellCount { get; }
		public SelectionField<int> BottomTrackRawMode { get; }

		void HandleManualModeProfileStartUpdates(object sender, PropertyChangedEventArgs e)
		{
			// Returns unless GlobalUtilities.IsNullOrValue accepts the changed property name
			// against Text, so changes to other properties do not trigger a recompute.
			if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(TextFieldBase<int>.Text)) == false)
				return;

			// If manual mode is disabled, N/A is displayed.
			if (ManualModeEnabled.SelectedNativeValue == false)
			{
				ManualModeProfileStartDisplay.SetNativeValue(double.NaN);
				return;
			}

			// A cell size of zero or less for the selected profile method has no profile start.
			if ((ManualModeProfileMethod.SelectedNativeValue == ProfileType.PC && ManualModePCCellSize.SelectedNativeValue <= 0) ||
				(ManualModeProfileMethod.SelectedNativeValue == ProfileType.BB && ManualModeBBCellSize.SelectedNativeValue <= 0))
			{
				ManualModeProfileStartDisplay.SetNativeValue(double.NaN);
				return;
			}

			// Only the cell size that belongs to the selected method is used; for example, with PC
			// selected the BB cell size is ignored even if it is zero.
			var profileStart = AdvancedDataCollectionSettings.GetProfileStartForCellSize(ManualModeProfileMethod.SelectedNativeValue,
				ManualModeProfileMethod.SelectedNativeValue == ProfileType.PC ? ManualModePCCellSize.SelectedNativeValue : ManualModeBBCellSize.SelectedNativeValue);
			ManualModeProfileStartDisplay.SetNativeValue(profileStart);
		}

		protected override ValidationResult ValidateInternal()
		{
			// Clears any earlier result so that a failed validation leaves no stale settings
			// behind.
			SetResult(null);

			var validation = base.ValidateInputFields();
			if (validation.IsSuccessful == false)
				return validation;

			var enableManual = ManualModeEnabled.SelectedNativeValue;
			var profileMethod = ManualModeProfileMethod.SelectedNativeValue;
			var cellSize = profileMethod == ProfileType.PC ? ManualModePCCellSize.SelectedNativeValue : ManualModeBBCellSize.SelectedNativeValue;
			// The cell count comes from the field's last validation value rather than from its
			// selection.
			var cellCount = ManualModeCellCount.LastValidation.Value;
			var rawMode = BottomTrackRawMode.SelectedNativeValue;

			SetResult(new AdvancedDataCollectionSettings(enableManual, profileMethod, cellSize, cellCount, rawMode));

			return ValidationResult.DefaultSuccessContextValidation;
		}
	}
}
