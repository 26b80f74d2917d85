/*
 * A view model that edits or creates one station of a stationary measurement and, on successful
 * validation, yields a new Station as its result. The constructor works out which station types
 * may be chosen from the existing stations, then fills the input fields from the passed station or
 * from a blank one. It wires a Location validator that keeps stations apart and banks at the outer
 * ends, and it re-runs the visibility rules whenever the type or the slush selection changes.
 * ValidateInternal checks every field, then assembles the Station from the last validated values.
 * Settings this screen does not edit come from the original station.
 */
namespace TalteVan.AppLogic.Screens.Stationary.DataEditing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Framework;
    using Framework.Data;
    using Framework.Data.Stationary;
    using Framework.UI.InputFields;
    using Framework.UI.InputFields.Selection;
    using Framework.UI.InputFields.Text;
    using Framework.UI.Mvvm;
    using Globals;
    using Localization;
    using Units;
    using Station = TalteVan.Framework.Data.Stationary.Station;
    using StationType = TalteVan.Framework.Data.Stationary.StationType;

    /// <summary>
    /// The result is null until validation succeeds. After that it is a freshly built Station,
    /// never the instance passed in.
    /// </summary>
    public class StationConfigurationsScreenModel : ScreenModelWithResultBase<Station>
    {
        /// <summary>
        /// Null when the screen is opened without a station. Every later use goes through a
        /// null-conditional, a null-coalescing operator or a null check, except the edit-only type
        /// branch.
        /// </summary>
        private readonly Station _originalStation;
        /// <summary>
        /// The stations already in the measurement. It is read for the adding/editing decision, the
        /// allowed types, the suggested location, duplicate and bank-order checks, and the station
        /// number assigned on validation.
        /// </summary>
        private readonly IList<Station> _allStations;
        /// <summary>
        /// Not exposed as an input field; it is copied from the station at construction and passed
        /// straight into the result.
        /// </summary>
        private ExtrapolationConfiguration _extrapolationConfiguration;
        private bool _extrapolationConfigurationApplyToAll;
        private bool _transducerDepthApplyToAll;
        private bool _userWaterDepthApplyToAll;
        private bool _screeningDistanceApplyToAll;
        private bool _enableCompassApplyToAll;

        /// <summary>
        /// The passed station may be null. In that case the blank station supplies the starting
        /// values, while _originalStation stays null.
        /// </summary>
        public StationConfigurationsScreenModel(Station station, bool allowAddEdgeWithOtherStation, IList<Station> allStations) : base(Lang.Common_StationTemplates)
        {
            _originalStation = station;
            _allStations = allStations;
            if (station == null)
                station = Station.Blank;

            // Adding versus editing depends only on membership in allStations, so a passed station
            // that is not in the list is treated as a new station.
            IsAddingNewStation = !allStations.Contains(station);

            StationType[] allowedStationTypesForStation;
            // Ordered cases: an existing first-numbered bank may switch sides; a first station or
            // any bank is restricted to banks; an edited non-bank keeps its type; a new station
            // may also take a bank type only when allowAddEdgeWithOtherStation is set. For
            // example, with no stations yet, a new open-water station still falls into the second
            // case and is offered only LeftBank or RightBank.
            if (!IsAddingNewStation && station.StationType.IsBank() && station.StationNumber == 1)
                allowedStationTypesForStation = new[] {Framework.Data.Stationary.StationType.LeftBank, Framework.Data.Stationary.StationType.RightBank};
            else if (allStations.Count == 0 || station.StationType.IsBank())
            {
                // A bank already exists, so the choice narrows to the passed station's own type,
                // or, when adding a new station, the opposite of the existing bank.
                if (allStations.Any(s => s.StationType.IsBank()))
                {
                    // We have another station already as bank, so we can only add a station opposite of that
                    allowedStationTypesForStation = new[]
                                                    {
                                                        IsAddingNewStation
                                                            ? allStations.First(s => s.StationType.IsBank()).StationType
                                                                         .GetOtherBank()
                                                            : station.StationType
                                                    };

                    // The ConnectionDriver may be null, and the null-coalescing operator then
                    // treats it as no operation in progress. While a sampling or utilities
                    // operation runs, the bank's type may also be changed to one of the three
                    // non-bank types.
                    if (AppLogicContext.Connection.ConnectionDriver?.IsSamplingOrUtilitiesOperationInProgress ?? false)
                        allowedStationTypesForStation = allowedStationTypesForStation
                                                       .Concat(new[] {Framework.Data.Stationary.StationType.OpenWater, Framework.Data.Stationary.StationType.Ice, Framework.Data.Stationary.StationType.IslandEdge})
                                                       .ToArray();
                }
                else
                    allowedStationTypesForStation = new[] {Framework.Data.Stationary.StationType.LeftBank, Framework.Data.Stationary.StationType.RightBank};
            }
            else if (!IsAddingNewStation)
                allowedStationTypesForStation = new[] {_originalStation.StationType};
            else if (allowAddEdgeWithOtherStation)
            {
                // Any bank type already used by a station is removed from the full enum list. If a
                // left bank exists, for example, the new station may be anything except LeftBank.
                var existingEdges = allStations.Where(st => st.StationType.IsBank()).Select(st => st.StationType);
                allowedStationTypesForStation = GlobalUtilities.EnumGetValues<StationType>()
                                                              .Where(stt => !existingEdges.Contains(stt)).ToArray();
            }
            else
            {
                // Without permission to add an edge, a new station may never be a bank, whatever
                // banks exist.
                allowedStationTypesForStation = GlobalUtilities.EnumGetValues<StationType>().Where(stt => !stt.IsBank())
                                                              .ToArray();
            }

            // The initial selection is the passed station's type even when that type is not among
            // the allowed items.
            StationType = new EnumSelectionField<StationType>(Lang.Common_Stationary_StationType, allowedStationTypesForStation)
                          {SelectedNativeValue = station.StationType};

            // A new station is numbered one past the current count. An edited station keeps its
            // existing number in the title.
            Title = (IsAddingNewStation ? Lang.Stationary_AddStation : Lang.Stationary_EditStation) +
                    $" #{(IsAddingNewStation ? _allStations.Count + 1 : _originalStation.StationNumber)}";

            // When appending after two or more stations and the last is not a bank, the next
            // location is extrapolated linearly from the last two. Stations at 8 and 10 give 2 ×
            // 10 − 8 = 12. Otherwise the passed or blank station's location is used.
            var startingValue = IsAddingNewStation && _allStations.Count >= 2 &&
                                !_allStations.Last().StationType.IsBank()
                ? 2 * _allStations.Last().Location - _allStations[_allStations.Count - 2].Location
                : station.Location;

            // A non-null passed station always wins over the extrapolated suggestion, even when it
            // is not in the list and so counts as being added.
            if (_originalStation != null)
                startingValue = _originalStation.Location;

            // The observation time field uses the open data session's local UTC offset. Without a
            // session it uses a zero offset.
            if (DataCollection.DataCollectionSessionFilesManager.DataSession != null)
                GaugeHeightObservationTime = new DateTimeTextField(Lang.Common_Stationary_GaugeHeightObservationTime,
                                                                   DataCollection.DataCollectionSessionFilesManager
                                                                                 .DataSession.Properties
                                                                                 .DataCollectionLocalTimeUtcOffset,
                                                                   FrameworkConstants.MinSensibleDate,
                                                                   FrameworkConstants.MaxSensibleDate);
            else
                GaugeHeightObservationTime = new DateTimeTextField(Lang.Common_Stationary_GaugeHeightObservationTime, TimeSpan.Zero, FrameworkConstants.MinSensibleDate, FrameworkConstants.MaxSensibleDate);

            // Location takes the computed suggestion. Distance and TransducerDepthBelowIce start
            // at zero rather than from the station, and IsSlushPresent is not set from the
            // station.
            Location.SetNativeValue(startingValue);
            Distance.SetNativeValue(0);
            IceThickness.SetNativeValue(station.IceThickness);
            WaterSurfaceToBottomOfIce.SetNativeValue(station.WaterSurfaceToBottomOfIce);
            WaterSurfaceToBottomOfSlush.SetNativeValue(station.WaterSurfaceToBottomOfSlush);
            TransducerDepth.SetNativeValue(station.TransducerDepth);
            TransducerDepthBelowIce.SetNativeValue(0);
            UserWaterDepth.SetNativeValue(station.UserWaterDepth);
            ScreeningDistance.SetNativeValue(station.ScreeningDistance);
            GaugeHeight.SetNativeValue(station.GaugeHeight);
            AuxiliaryGaugeHeight.SetNativeValue(station.AuxiliaryGaugeHeight);
            StationAveragingInterval.SetNativeValue(station.StationAveragingInterval);
            // The compass flag is shown as a coordinate-system choice, one option label per
            // boolean value.
            EnableCompass.SelectedNativeValue = station.EnableCompass;
            VelocityCorrectionFactor.SetNativeValue(station.VelocityCorrectionFactor);
            GaugeHeightObservationTime.SetNativeValue(station.GaugeHeightObservationTime);
            ExtrapolationConfiguration = station.ExtrapolationConfiguration;

            // Runs once after the fields are filled, so that ice and slush visibility match the
            // initial selection before any change events are wired.
            UpdateControls();
            
            // The type picker stays editable for a new station. For an existing station it is
            // editable only when that station is a bank and more than one type is offered, as in
            // the first-bank or in-progress-operation cases.
            StationType.IsEnabled = IsAddingNewStation ||
                                    (StationType.SelectedNativeValue.IsBank() && StationType.Items.Count > 1);

            // A null return means the location is valid. Any string returned is the error shown
            // for the field. StationType is read at validation time, so changing the type affects
            // the next check.
            Location.AdditionalValidation += (field, value) =>
            {
                // The station being edited is excluded, so its own current location does not count
                // as a clash.
                var existingStationLocations = _allStations.Where(st => st != _originalStation).Select(st => st.Location).ToArray();

                // Locations closer than 0.01 are treated as equal. A value of 5.005 is rejected
                // when a station already sits at 5.0.
                if (existingStationLocations.Any(st => Math.Abs(st - value) < 0.01))
                    return Lang.Stationary_LocationAlreadyUsed;

                // Both bank locations are null when that bank does not exist. Lifted comparisons
                // with null are false, so every clause below that involves a missing bank never
                // triggers.
                var leftBankLocation = _allStations.FirstOrDefault(st => st.StationType == Framework.Data.Stationary.StationType.LeftBank)?.Location;
                var rightBankLocation = _allStations.FirstOrDefault(st => st.StationType == Framework.Data.Stationary.StationType.RightBank)?.Location;

                // A non-left-bank station may not lie on the opposite side of the left bank from
                // any existing station, and likewise for the right bank. With the left bank at 0
                // and a station at 5, a new open-water station at −2 is rejected.
                if ((value < leftBankLocation && existingStationLocations.Any(esl => esl > leftBankLocation) && 
                     StationType.SelectedNativeValue != Framework.Data.Stationary.StationType.LeftBank) ||
                    (value > leftBankLocation && existingStationLocations.Any(esl => esl < leftBankLocation) && 
                     StationType.SelectedNativeValue != Framework.Data.Stationary.StationType.LeftBank) ||
                    (value < rightBankLocation && existingStationLocations.Any(esl => esl > rightBankLocation) && 
                     StationType.SelectedNativeValue != Framework.Data.Stationary.StationType.RightBank) ||
                    (value > rightBankLocation && existingStationLocations.Any(esl => esl < rightBankLocation) && 
                     StationType.SelectedNativeValue != Framework.Data.Stationary.StationType.RightBank))
                {
                    return Lang.Stationary_StationsOutsideEdges;
                }
                    
                // A bank must lie beyond all other stations, either below every one or above every
                // one. With no other stations both All checks are true, so any location passes.
                if (StationType.SelectedNativeValue.IsBank() &&
                    !existingStationLocations.All(esl => esl > value) && 
                    !existingStationLocations.All(esl => esl < value))
                {
                    return Lang.Stationary_StationsOutsideEdges;
                }

                return null;
            };
            // The property-name filter keeps other property changes on the field from re-running
            // the visibility rules.
            StationType.PropertyChanged += (sender, args) =>
                                           {
                                               if (GlobalUtilities.IsNullOrValue(args.PropertyName,
                                                                                 nameof(SelectionField<StationType>.
                                                                                            SelectedNativeValue)))
                                               {
                                                   UpdateControls();
                                               }
                                           };
            // The slush selection drives only the visibility of the slush depth field. The filter
            // uses the SelectionField<StationType> member name, which is the same property name
            // whatever the type argument.
            IsSlushPresent.PropertyChanged += (sender, args) =>
                                              {
                                                  if (GlobalUtilities.IsNullOrValue(args.PropertyName,
                                                                                    nameof(SelectionField<StationType>.
                                                                                               SelectedNativeValue)))
                                                  {
                                                      UpdateControls();
                                                  }
                                              };
        }

        /// <summary>
        /// Fixed at construction, so switching the type later never turns an edit into an add.
        /// </summary>
        public bool IsAddingNewStation { get; }

        public EnumSelectionField<StationType> StationType { get; }

        public MeasurementValueTextField Location { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_Location, Measurements.Distance);

        public MeasurementValueTextField Distance { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_Distance, Measurements.Distance, true, 0.0, null);

        public MeasurementValueTextField IceThickness { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_IceThickness, Measurements.Depth, true, 0.0, null);

        public MeasurementValueTextField WaterSurfaceToBottomOfIce { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_WaterSurfaceToBottomOfIce, Measurements.Depth, true, 0.0, null);

        public BoolSelectionField IsSlushPresent { get; } = new BoolSelectionField(Lang.Common_Stationary_IsSlushPresent,
                                                                                   Lang.Common_Yes, Lang.Common_No);

        public MeasurementValueTextField WaterSurfaceToBottomOfSlush { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_WaterSurfaceToBottomOfSlush, Measurements.Depth, true, 0.0, null);

        public MeasurementValueTextField TransducerDepth { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_TransducerDepth, Measurements.Depth, true, 0.0, null);

        /// <summary>
        /// This and the other ApplyToAll flags are stored through SetProperty and exposed. Nothing
        /// in this class reads them when building the result.
        /// </summary>
        public bool TransducerDepthApplyToAll
        {
            get { return _transducerDepthApplyToAll; }
            set
            {
                SetProperty(ref _transducerDepthApplyToAll, value);
            }
        }

        public MeasurementValueTextField TransducerDepthBelowIce { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_TransducerDepthBelowIce, Measurements.Depth, true, 0.0, null);

        public MeasurementValueTextField UserWaterDepth { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_UserWaterDepth, Measurements.Depth, true, 0.0, null);

        public bool UserWaterDepthApplyToAll
        {
            get { return _userWaterDepthApplyToAll; }
            set
            {
                SetProperty(ref _userWaterDepthApplyToAll, value);
            }
        }

        public MeasurementValueTextField ScreeningDistance { get; } =
            new MeasurementValueTextField(Lang.Common_ScreeningDistance, Measurements.Depth, true, 0.0, null);

        public bool ScreeningDistanceApplyToAll
        {
            get { return _screeningDistanceApplyToAll; }
            set
            {
                SetProperty(ref _screeningDistanceApplyToAll, value);
            }
        }

        public MeasurementValueTextField GaugeHeight { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_GaugeHeight, Measurements.Depth, true, 0.0, null);

        public MeasurementValueTextField AuxiliaryGaugeHeight { get; } =
            new MeasurementValueTextField(Lang.Common_Stationary_AuxiliaryGaugeHeight, Measurements.Depth, true, 0.0, null);

        public BoolSelectionField EnableCompass { get; } =
            new BoolSelectionField(Lang.Common_CoordinateSystem, Lang.Enum_CoordinateSystem_Enu, Lang.Enum_CoordinateSystem_Xyz);

        public bool EnableCompassApplyToAll
        {
            get { return _enableCompassApplyToAll; }
            set
            {
                SetProperty(ref _enableCompassApplyToAll, value);
            }
        }

        public IntTextField StationAveragingInterval { get; } =
            new IntTextField(Lang.Common_Stationary_AveragingTime, 5, 1000);

        /// <summary>
        /// The "F3" format shows the factor with three decimal places.
        /// </summary>
        public DoubleTextField VelocityCorrectionFactor { get; } =
            new DoubleTextField(Lang.Common_Stationary_VelocityCorrectionFactor, "F3", true);

        public DateTimeTextField GaugeHeightObservationTime { get; }

        /// <summary>
        /// Goes through SetProperty, so a bound view sees the change when the configuration is
        /// replaced.
        /// </summary>
        public ExtrapolationConfiguration ExtrapolationConfiguration
        {
            get { return _extrapolationConfiguration; }
            set { SetProperty(ref _extrapolationConfiguration, value); }
        }

        public bool ExtrapolationConfigurationApplyToAll
        {
            get { return _extrapolationConfigurationApplyToAll; }
            set { SetProperty(ref _extrapolationConfigurationApplyToAll, value); }
        }

        /// <summary>
        /// Ice-specific fields are shown only for the Ice type. Open water and bank types hide
        /// them.
        /// </summary>
        private void UpdateControls()
        {
            var isIceOnly = StationType.SelectedNativeValue == Framework.Data.Stationary.StationType.Ice;

            WaterSurfaceToBottomOfIce.IsVisible = isIceOnly;
            IceThickness.IsVisible = isIceOnly;
            IsSlushPresent.IsVisible = isIceOnly;
            TransducerDepthBelowIce.IsVisible = isIceOnly;
            // This depends only on the slush selection, not on the ice check above.
            WaterSurfaceToBottomOfSlush.IsVisible = IsSlushPresent.SelectedNativeValue;
        }

        #region Validation

        protected override ValidationResult ValidateInternal()
        {
            // Clearing first ensures a failed validation never leaves a Station from an earlier
            // successful run as the result.
            SetResult(null);

            // Every field must pass, including the Location validator, before any LastValidation
            // value is read below.
            var resultOfFieldValidation = ValidateInputFields();

            if (!resultOfFieldValidation.IsSuccessful)
                return resultOfFieldValidation;

            // The station number is one plus the count of other stations with a smaller location.
            // With others at 0, 5 and 10 and this one at 7, two lie below, so it becomes station
            // 3. A new station gets no ADCP data id, and its UseStation setting defaults to true.
            var station = new Station(StationType.LastValidation.Value,
                                      1 + _allStations.Count(s => s != _originalStation &&
                                                                  s.Location < Location.LastValidation.Value),
                                      _originalStation?.AdcpDataId, Location.LastValidation.Value,
                                      false, _originalStation?.UseStation ?? true, TransducerDepth.LastValidation.Value,
                                      IceThickness.LastValidation.Value,
                                      WaterSurfaceToBottomOfIce.LastValidation.Value,
                                      WaterSurfaceToBottomOfSlush.LastValidation.Value, UserWaterDepth.LastValidation.Value,
                                      ScreeningDistance.LastValidation.Value, GaugeHeight.LastValidation.Value,
                                      AuxiliaryGaugeHeight.LastValidation.Value,
                                      EnableCompass.LastValidation.Value,
                                      VelocityCorrectionFactor.LastValidation.Value,
                                      StationAveragingInterval.LastValidation.Value,
                                      DateTime.SpecifyKind(GaugeHeightObservationTime.LastValidation.Value, DateTimeKind.Utc),
                                      ExtrapolationConfiguration,
                                      // A template has no GPS position; the settings this screen does not edit are kept.
                                      XyData.UndefinedValue,
                                      (_originalStation ?? Station.Blank).VelocityCoefficientMethod,
                                      (_originalStation ?? Station.Blank).ChezysCoefficient,
                                      (_originalStation ?? Station.Blank).VelocityMethod,
                                      (_originalStation ?? Station.Blank).FlowAngleCorrection);
            // The result is set only after the Station is fully built, so callers see either null
            // or a complete station.
            SetResult(station);
            return ValidationResult.DefaultSuccessContextValidation;
        }

        #endregion
    }
}
