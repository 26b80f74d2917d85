/*
 * Sets up the editing fields for one system configuration. The constructor creates every field,
 * fills each one from the configuration, and only then attaches the change handlers. It then runs
 * the visibility updates once, so the screen opens in the same state a user edit would leave it
 * in.
 */
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
	public partial class SystemConfigurationScreenModel
	{
		/// <summary>
		/// Fields are seeded from the configuration, so an untouched screen validates back to it.
		/// The moving-bed correction can only be kept or dropped (it comes from a loop or SMBA
		/// test), so its choices are None and the configuration's own type.
		/// </summary>
		public SystemConfigurationScreenModel(SystemConfiguration systemConfiguration) : base(Lang.Common_SystemConfiguration)
		{
			// The fourth and fifth arguments are the lower and upper limits; a null upper limit
			// leaves depth open-ended above zero. The third argument is false only for the two
			// override fields.
			TransducerDepth = new MeasurementValueTextField(Lang.Common_TransducerDepth, Measurements.Depth, true, 0.0, null);
			ScreeningDistance = new MeasurementValueTextField(Lang.Common_ScreeningDistance, Measurements.Depth, true, 0.0, null);
			Salinity = new MeasurementValueTextField(Lang.Measurements_Salinity, Measurements.Salinity, true, 0.0, 42.0);
			TemperatureOverride = new MeasurementValueTextField(Lang.Common_TemperatureOverride, Measurements.Temperature, false, -5.0, 100.0);
			SoundSpeedOverride = new MeasurementValueTextField(Lang.Common_SoundSpeedOverride, Measurements.SoundSpeed, false, 1000.0, 2000.0);
			MagneticDeclination = new MeasurementValueTextField(Lang.Common_MagneticDeclination, Measurements.Angle, true, -180.0, 180.0);
			// Neither GPS offset is given limits, so any value is accepted for them.
			GpsOffsetX = new MeasurementValueTextField(Lang.Common_GpsOffsetX, Measurements.Distance, true);
			GpsOffsetY = new MeasurementValueTextField(Lang.Common_GpsOffsetY, Measurements.Distance, true);
			GpsCompassHeadingAlignment = new MeasurementValueTextField(Lang.Common_GpsCompassHeadingAlignment, Measurements.Angle, true, -180.0, 180.0);
			InternalCompassHeadingCorrection = new MeasurementValueTextField(Lang.Common_InternalCompassHeadingCorrection, Measurements.Angle, true, -180.0, 180.0);
			CoordinateSystem = new EnumSelectionField<CoordinateSystem>(Lang.Common_CoordinateSystem);
			DepthReference = new EnumSelectionField<DepthReference>(Lang.Common_DepthReference);
			TrackReference = new EnumSelectionField<TrackReference>(Lang.Common_TrackReference);
			HeadingSource = new EnumSelectionField<HeadingSource>(Lang.Common_HeadingSource);
			// The configuration's whole correction object is kept here, while the selection field
			// below holds only its type.
			_originalMovingBedCorrection = systemConfiguration.MovingBedCorrection;
			// Distinct collapses the list when the configuration already has no correction. For
			// example, None plus None becomes the single choice None, so the field never lists the
			// same entry twice.
			MovingBedCorrection = new EnumSelectionField<MovingBedCorrectionType>(Lang.Common_MovingBedCorrection,
				new[] { MovingBedCorrectionType.None, _originalMovingBedCorrection.CorrectionType }.Distinct());
			ApplyToAll = new BoolSelectionField(Lang.Common_ApplyToAllMeasurements, Lang.Common_Yes, Lang.Common_No, false);

			// Values are seeded before any handler is attached, so seeding raises no
			// OnSelectionChanged, OnChildPropertyChanged or OnTextFieldPropertyChanged calls.
			TransducerDepth.SetNativeValue(systemConfiguration.TransducerDepth);
			ScreeningDistance.SetNativeValue(systemConfiguration.ScreeningDistance);
			Salinity.SetNativeValue(systemConfiguration.Salinity);
			TemperatureOverride.SetNativeValue(systemConfiguration.TemperatureOverride);
			SoundSpeedOverride.SetNativeValue(systemConfiguration.SoundSpeedOverride);
			MagneticDeclination.SetNativeValue(systemConfiguration.MagneticDeclination);
			GpsOffsetX.SetNativeValue(systemConfiguration.GpsOffsetX);
			GpsOffsetY.SetNativeValue(systemConfiguration.GpsOffsetY);
			GpsCompassHeadingAlignment.SetNativeValue(systemConfiguration.GpsCompassHeadingAlignment);
			InternalCompassHeadingCorrection.SetNativeValue(systemConfiguration.InternalCompassHeadingCorrection);
			CoordinateSystem.SelectedNativeValue = systemConfiguration.CoordinateSystem;
			DepthReference.SelectedNativeValue = systemConfiguration.DepthReference;
			TrackReference.SelectedNativeValue = systemConfiguration.TrackReference;
			HeadingSource.SelectedNativeValue = systemConfiguration.HeadingSource;
			// Selecting the original type makes an untouched field map back to the kept correction
			// object.
			MovingBedCorrection.SelectedNativeValue = _originalMovingBedCorrection.CorrectionType;

			TrackReference.PropertyChanged += OnSelectionChanged;
			HeadingSource.PropertyChanged += OnSelectionChanged;
			MovingBedCorrection.PropertyChanged += OnChildPropertyChanged;
			TransducerDepth.PropertyChanged += OnTextFieldPropertyChanged;
			// The handlers were attached after seeding and did not run for it, so the initial
			// control visibility and the transducer-depth warning are computed explicitly here.
			ShowHideControls();
			UpdateTransducerDepthWarningVisibility();
		}
	}
}
