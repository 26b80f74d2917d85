/*
 * Edits a moving-boat system configuration: text and selection fields hold each setting, and
 * ValidateInternal turns them into a SystemConfiguration result. Changes to selections and child
 * properties re-run ShowHideControls, so the moving bed and heading fields appear only when they
 * apply. Changes to text refresh the transducer depth warning. Validation first clears the result,
 * then validates the input fields and rejects GGA or VTG track references without ENU. Only after
 * that does it build the result from each field's last validated value.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using System.ComponentModel;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
	public partial class SystemConfigurationScreenModel : ScreenModelWithResultBase<SystemConfiguration>
	{
		public MeasurementValueTextField TransducerDepth { get; }
		public MeasurementValueTextField ScreeningDistance { get; }
		public MeasurementValueTextField Salinity { get; }
		public MeasurementValueTextField TemperatureOverride { get; }
		public MeasurementValueTextField SoundSpeedOverride { get; }
		public MeasurementValueTextField MagneticDeclination { get; }
		public MeasurementValueTextField GpsOffsetX { get; }
		public MeasurementValueTextField GpsOffsetY { get; }
		public MeasurementValueTextField GpsCompassHeadingAlignment { get; }
		public MeasurementValueTextField InternalCompassHeadingCorrection { get; }
		public EnumSelectionField<CoordinateSystem> CoordinateSystem { get; }
		public EnumSelectionField<DepthReference> DepthReference { get; }
		public EnumSelectionField<TrackReference> TrackReference { get; }
		public EnumSelectionField<HeadingSource> HeadingSource { get; }
		public EnumSelectionField<MovingBedCorrectionType> MovingBedCorrection { get; }
		public BoolSelectionField ApplyToAll { get; }

		/// <summary>
		/// The moving bed correction from the starting configuration. The result keeps it unless
		/// the user chooses None.
		/// </summary>
		private readonly MovingBedCorrection _originalMovingBedCorrection;

		private bool _displayTransducerDepthWarning = false;
		/// <summary>
		/// True when the entered transducer depth, converted to internal units, exceeds the Blank
		/// transect setup's threshold.
		/// </summary>
		public bool DisplayTransducerDepthWarning
		{
			get => _displayTransducerDepthWarning;
			set => SetProperty(ref _displayTransducerDepthWarning, value);
		}

		private void ShowHideControls()
		{
			// The moving bed choice shows only for a bottom-track reference, and only when there
			// is more than one item to choose from.
			MovingBedCorrection.IsVisible = TrackReference.SelectedNativeValue == Framework.Data.TrackReference.BottomTrack && MovingBedCorrection.Items.Count > 1;
			GpsCompassHeadingAlignment.IsVisible = HeadingSource.SelectedNativeValue == Framework.Data.HeadingSource.GpsCompass;
			InternalCompassHeadingCorrection.IsVisible = HeadingSource.SelectedNativeValue == Framework.Data.HeadingSource.InternalCompass;
		}

		private void UpdateTransducerDepthWarningVisibility()
		{
			// Parses the raw text in the current culture and converts it from the display unit
			// before the comparison. Text that does not parse hides the warning.
			if (double.TryParse(TransducerDepth.Text, out var transducerVal))
				DisplayTransducerDepthWarning = Units.Measurements.Depth.ConvertFromDisplayUnit(transducerVal) > TransectSetup.Blank.TransducerDepthWarningThreshold;
			else
				DisplayTransducerDepthWarning = false;
		}

		protected override ValidationResult ValidateInternal()
		{
			// The result is cleared first, so a failed validation leaves no earlier result behind.
			SetResult(null);

			var validationResult = ValidateInputFields();
			if (!validationResult.IsSuccessful)
				return validationResult;

			// GGA and VTG track references are accepted only with the ENU coordinate system.
			if (CoordinateSystem.SelectedNativeValue != Framework.Data.CoordinateSystem.Enu && (TrackReference.SelectedNativeValue == Framework.Data.TrackReference.Gga || TrackReference.SelectedNativeValue == Framework.Data.TrackReference.Vtg))
				return new ValidationResult(ValidationType.Context, false, Lang.MovingBoat_SystemConfiguration_Gps_Enu_Error, this);

			// The LastValidation values are read only after ValidateInputFields has succeeded
			// above.
			SetResult(new SystemConfiguration(TransducerDepth.LastValidation.Value, ScreeningDistance.LastValidation.Value,
				Salinity.LastValidation.Value, TemperatureOverride.LastValidation.Value, SoundSpeedOverride.LastValidation.Value,
				MagneticDeclination.LastValidation.Value, GpsOffsetX.LastValidation.Value, GpsOffsetY.LastValidation.Value, GpsCompassHeadingAlignment.LastValidation.Value,
				InternalCompassHeadingCorrection.LastValidation.Value, CoordinateSystem.LastValidation.Value, DepthReference.LastValidation.Value,
				TrackReference.LastValidation.Value, HeadingSource.LastValidation.Value,
				MovingBedCorrection.SelectedNativeValue != MovingBedCorrectionType.None ? _originalMovingBedCorrection : Framework.Data.MovingBoat.MovingBedCorrection.None));
			return ValidationResult.DefaultSuccessContextValidation;
		}

		private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			ShowHideControls();
		}

		private void OnSelectionChanged(object sender, PropertyChangedEventArgs args)
		{
			ShowHideControls();
		}

		private void OnTextFieldPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// The sender is not checked, so a Text change on any subscribed field re-evaluates the
			// warning.
			if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(MeasurementValueTextField.Text)))
				UpdateTransducerDepthWarningVisibility();
		}
	}
}
