/*
 * Edits a stationary system configuration: the constructor copies each stored value into a text or
 * enum selection field, and validation turns the fields' last validated values back into a new
 * SystemConfiguration. The GPS projection line has no field of its own and is passed through
 * unchanged. The result is cleared at the start of every validation and set again only when all
 * fields pass, so a failed attempt never leaves an older result in place.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.Units;
using Measurements = TalteVan.Units.Measurements;

namespace TalteVan.AppLogic.Screens.Stationary.DataEditing
{
    using GpsProjectionLine = TalteVan.Framework.Data.Stationary.GpsProjectionLine;
    public class SystemConfigurationScreenModel : ScreenModelWithResultBase<SystemConfiguration>
    {
        /// <summary>
        /// Taken from the incoming configuration and copied into the result as is, unless it is
        /// replaced through GpsProjectionLine.
        /// </summary>
        private GpsProjectionLine _gpsProjectionLine;

        public SystemConfigurationScreenModel(SystemConfiguration systemConfiguration)
            : base(Lang.Common_SystemConfiguration)
        {
            // The fields are created by their initializers before this body runs, so they can be
            // filled here directly.
            TaglineAzimuth.SetNativeValue(systemConfiguration.TaglineAzimuth);
            Salinity.SetNativeValue(systemConfiguration.Salinity);
            TemperatureOverride.SetNativeValue(systemConfiguration.TemperatureOverride);
            SoundSpeedOverride.SetNativeValue(systemConfiguration.SoundSpeedOverride);
            DepthReference.SelectedNativeValue = systemConfiguration.DepthReference;
            TrackReference.SelectedNativeValue = systemConfiguration.TrackReference;
            DischargeMethod.SelectedNativeValue = systemConfiguration.DischargeMethod;
            HeadingSource.SelectedNativeValue = systemConfiguration.HeadingSource;
            _gpsProjectionLine = systemConfiguration.GpsProjectionLine;
        }

        /// <summary>
        /// Azimuth is bounded by 0.0 and 360.0; the other text fields use 0.0 to 42.0 for salinity,
        /// -5.0 to 100.0 for the temperature override and 1000.0 to 2000.0 for the sound speed
        /// override.
        /// </summary>
        public MeasurementValueTextField TaglineAzimuth { get; }
            = new MeasurementValueTextField(
                Lang.Common_TaglineAzimuth,
                Measurements.Angle,
                true,
                0.0,
                360.0);

        public MeasurementValueTextField Salinity { get; }
            = new MeasurementValueTextField(Lang.Measurements_Salinity, Measurements.Salinity, true, 0.0, 42.0);

        public MeasurementValueTextField TemperatureOverride { get; }
            = new MeasurementValueTextField(
                Lang.Common_TemperatureOverride,
                Measurements.Temperature,
                false,
                -5.0,
                100.0);

        public MeasurementValueTextField SoundSpeedOverride { get; }
            = new MeasurementValueTextField(
                Lang.Common_SoundSpeedOverride,
                Measurements.SoundSpeed,
                false,
                1000.0,
                2000.0);

        public EnumSelectionField<DepthReference> DepthReference { get; }
            = new EnumSelectionField<DepthReference>(Lang.Common_DepthReference);

        /// <summary>
        /// Offers only two choices, the enum's default value and BottomTrack, rather than every
        /// member.
        /// </summary>
        public EnumSelectionField<TrackReference> TrackReference { get; }
            = new EnumSelectionField<TrackReference>(
                Lang.Common_TrackReference,
                new[]
                {
                    default,
                    Framework.Data.TrackReference.
                        BottomTrack
                });

        public EnumSelectionField<DischargeMethod> DischargeMethod { get; }
            = new EnumSelectionField<DischargeMethod>(Lang.Common_DischargeMethod);

        public EnumSelectionField<HeadingSource> HeadingSource { get; }
            = new EnumSelectionField<HeadingSource>(Lang.Common_HeadingSource);

        /// <summary>
        /// False when the files manager's session is missing or is not a StationaryDataSession.
        /// </summary>
        public bool IsDataCollection =>
            (DataCollection.DataCollectionSessionFilesManager.DataSession as StationaryDataSession)
            ?.IsDataCollection ?? false;

        public GpsProjectionLine GpsProjectionLine
        {
            get => _gpsProjectionLine;
            set => SetProperty(ref _gpsProjectionLine,
                value); // we don't need any special processing, this screen is only used to pass the value around
        }

        protected override ValidationResult ValidateInternal()
        {
            // Clearing first means a caller reading the result after a failed validation gets null
            // rather than an earlier successful result.
            SetResult(null);

            var result = ValidateInputFields();

            if (!result.IsSuccessful)
            {
                return result;
            }

            // Values are passed by position, so their order has to follow the parameters of
            // SystemConfiguration's constructor.
            SetResult(
                new SystemConfiguration(
                    TaglineAzimuth.LastValidation.Value,
                    Salinity.LastValidation.Value,
                    TemperatureOverride.LastValidation.Value,
                    SoundSpeedOverride.LastValidation.Value,
                    DepthReference.LastValidation.Value,
                    TrackReference.LastValidation.Value,
                    DischargeMethod.LastValidation.Value,
                    HeadingSource.LastValidation.Value,
                    _gpsProjectionLine));

            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
