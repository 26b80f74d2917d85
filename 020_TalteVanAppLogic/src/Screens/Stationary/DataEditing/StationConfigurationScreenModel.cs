/*
 * Backs the screen that creates or edits one stationary-measurement station and, when validation
 * succeeds, hands back a freshly built Station as the screen result. UpdateStationData loads the
 * input fields from a Station. The property-change handlers keep the fields consistent with each
 * other: Location and Distance drive each other, and the station type drives the ice fields and
 * the velocity-correction controls. ValidateInternal runs the field, GPS and under-ice checks and
 * then assembles the result. When a station is being added, PreviousStation and NextStation step
 * through the existing stations using _stationIndex, and only the final slot, the station being
 * configured, accepts input. NewStationUpdateGpsDistanceWorker polls GPS fixes once a second until
 * Dispose. Each fix is projected onto the GPS projection line to derive Location. Two flags stop
 * Location and Distance updates from echoing into each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using TalteVan.Framework;
using TalteVan.Framework.Calculations.GpsProjectionLine;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using Station = TalteVan.Framework.Data.Stationary.Station;
using StationType = TalteVan.Framework.Data.Stationary.StationType;
using VelocityMethod = TalteVan.Framework.Data.Stationary.VelocityMethod;
using StationTypeExtensions = TalteVan.Framework.Data.Stationary.StationTypeExtensions;
using static TalteVan.Framework.Data.MovingBoat.TransectSetup;

namespace TalteVan.AppLogic.Screens.Stationary.DataEditing
{
    using GpsProjectionLine = TalteVan.Framework.Data.Stationary.GpsProjectionLine;
    public sealed partial class StationConfigurationScreenModel : ScreenModelWithResultBase<Station>, IDisposable
    {
        /// <summary>
        /// Station being edited. ValidateInternal reads it with ?., so it may be null there. When
        /// present, it is left out of the numbering and location-uniqueness checks.
        /// </summary>
        private readonly Station _originalStation;
        /// <summary>
        /// Existing stations in list order. The index arithmetic elsewhere assumes that station
        /// number n sits at index n - 1.
        /// </summary>
        private readonly IList<Station> _allStations;
        private readonly GpsProjectionLine _gpsProjectionLine;
        /// <summary>
        /// Known location of a reference station, paired with its recorded GPS fix in the next
        /// field. GPS-derived locations are offsets from this pair. A NaN here, or an undefined
        /// fix, blanks Location and Distance instead.
        /// </summary>
        private readonly double _projectedLineDistanceOriginStationLocation;
        private readonly XyData _projectedLineDistanceOriginStationGpsLocation;
        /// <summary>
        /// Latest GPS fix, with X holding longitude and Y holding latitude, as built in
        /// NewStationUpdateGpsDistanceWorker.
        /// </summary>
        private XyData _gpsLocation;
        private ExtrapolationConfiguration _extrapolationConfiguration;
        private bool _extrapolationConfigurationApplyToAll;
        private bool _useGpsForLocation;
        private bool _enableDistance;
        private bool _enablePreviousButton;
        private bool _enableNextButton;
        private bool _enableInputControls;
        private bool _enableFlowAngleCorrectionControls;
        private bool _showVelocityCoefficientMethodControls;
        private bool _showChezysCoefficientControls;
        private bool _transducerDepthApplyToAll;
        private bool _userWaterDepthApplyToAll;
        private bool _screeningDistanceApplyToAll;
        private bool _velocityMethodApplyToAll;
        /// <summary>
        /// Reentrancy guards. While one is set, a text change in Distance (or Location) is not fed
        /// back into the other field, so the two handlers cannot recurse into each other.
        /// </summary>
        private bool _doNotUpdateDistanceOnPropertyChange;
        private bool _doNotUpdateLocationOnPropertyChange;
        /// <summary>
        /// Browsing position. -1 disables PreviousStation and NextStation. Values 0 to Count - 1
        /// show an existing station, and a value equal to Count shows the station being configured.
        /// </summary>
        private int _stationIndex;
        private readonly bool _isStationaryTemplate;
        /// <summary>
        /// Chooses between UpdateMidSectionVelocityCorrectionFactor and
        /// UpdateMeanSectionVelocityCorrectionFactor; each returns immediately for the other
        /// method.
        /// </summary>
        private readonly bool _isMidSectionMethod;
        private bool _isEdgeOrIsland;
        private const double DefaultVelocityCorrectionFactor = 1.0;
        /// <summary>
        /// Factor UpdateMeanSectionVelocityCorrectionFactor uses for a new station while the
        /// velocity-coefficient controls are shown and Chezy does not apply.
        /// </summary>
        private const double DefaultVelocityCorrectionFactorForBank = 0.707;
        /// <summary>
        /// Gravitational acceleration in m/s², used in the Chezy-based correction factor.
        /// </summary>
        private const double GravitationalAccelerationConstant = 9.81;
        private bool _displayTransducerDepthWarning;
        /// <summary>
        /// Read by the GPS polling loop, which ends on its next pass after this is set.
        /// </summary>
        private bool _isDisposed;


        /// <summary>
        /// Shows the warning when the typed transducer depth, converted from display to native
        /// units, exceeds Blank.TransducerDepthWarningThreshold. Ice stations and unparsable text
        /// always hide it.
        /// </summary>
        private void UpdateTransducerDepthWarningVisibility()
        {
            double transducerDepth;
            bool success = double.TryParse(TransducerDepth.Text, out transducerDepth);

            if (StationType.SelectedNativeValue != TalteVan.Framework.Data.Stationary.StationType.Ice && success)
            {
                DisplayTransducerDepthWarning = MeasurementExtensions.ConvertFromDisplayUnit(Measurements.Depth,
                    transducerDepth) > Blank.TransducerDepthWarningThreshold;
            }
            else
            {
                DisplayTransducerDepthWarning = false;
            }
        }

        public bool IsAddingNewStation { get; }

        public GpsProjectionLine GpsProjectionLine { get; }


        public EnumSelectionField<StationType> StationType { get; }

        public MeasurementValueTextField Location { get; }

        public bool UseGpsForLocation
        {
            get { return _useGpsForLocation; }
            set
            {
                if (!SetProperty(ref _useGpsForLocation, value))
                {
                    return;
                }
                // Distance can be typed only when GPS is not driving Location and a previous
                // station exists to measure from. Example: adding while three stations exist with
                // GPS off gives true; editing station 1 gives false.
                EnableDistance = (!_useGpsForLocation || !CanComputeGpsDistance) && ((IsAddingNewStation ? _allStations.Count > 0 : _originalStation.StationNumber > 1));

                // Turning GPS on immediately replaces Location with the GPS-projected value, if
                // one can be computed.
                if (_useGpsForLocation)
                {
                    UpdateGpsDistance();
                }
            }
        }

        /// <summary>
        /// Steps back one existing station, clamped at index 0, and shows it read-only, including
        /// its station type.
        /// </summary>
        public void PreviousStation()
        {
            if (_stationIndex == -1)
            {
                return;
            }

            if (_stationIndex > 0)
            {
                _stationIndex--;
            }
            else
            {
                _stationIndex = 0;
            }

            // Passes false for useOriginalStation so the distance is measured between two stored
            // stations rather than from the typed location.
            Station station = _allStations[_stationIndex];
            UpdatePreviousNextButtons();
            UpdateStationData(station, station.Location, false, true);
        }

        /// <summary>
        /// Steps forward, clamped at Count. Reaching Count shows _originalStation again and
        /// re-enables input through UpdatePreviousNextButtons.
        /// </summary>
        public void NextStation()
        {
            if (_stationIndex == -1)
            {
                return;
            }

            int count = _allStations.Count;

            if (_stationIndex < count)
            {
                _stationIndex++;
            }
            else
            {
                _stationIndex = count;
            }

            // The slot after the last existing station stands for the station being configured.
            bool useOriginalStation = _stationIndex == count;
            Station nextStation = useOriginalStation ? _originalStation : _allStations[_stationIndex];
            UpdatePreviousNextButtons();
            UpdateStationData(nextStation, nextStation.Location, useOriginalStation, true);
        }

        public bool EnableDistance
        {
            get { return _enableDistance; }
            set { SetProperty(ref _enableDistance, value); }
        }

        public bool EnablePreviousButton
        {
            get { return _enablePreviousButton; }
            set { SetProperty(ref _enablePreviousButton, value); }
        }

        public bool EnableNextButton
        {
            get { return _enableNextButton; }
            set { SetProperty(ref _enableNextButton, value); }
        }

        /// <summary>
        /// False while browsing an existing station during an add, which makes the loaded values
        /// view-only.
        /// </summary>
        public bool EnableInputControls
        {
            get { return _enableInputControls; }
            set { SetProperty(ref _enableInputControls, value); }
        }

        public bool EnableFlowAngleCorrectionControls
        {
            get { return _enableFlowAngleCorrectionControls; }
            set { SetProperty(ref _enableFlowAngleCorrectionControls, value); }
        }

        public bool ShowVelocityCoefficientMethodControls
        {
            get { return _showVelocityCoefficientMethodControls; }
            set { SetProperty(ref _showVelocityCoefficientMethodControls, value); }
        }

        public bool ShowChezysCoefficientControls
        {
            get { return _showChezysCoefficientControls; }
            set { SetProperty(ref _showChezysCoefficientControls, value); }
        }

        public bool IsEdgeOrIsland
        {
            get { return _isEdgeOrIsland; }
            set { SetProperty(ref _isEdgeOrIsland, value); }
        }

        public bool CanComputeGpsDistance { get; }

        public bool IsUseGpsVisible { get; }

        public MeasurementValueTextField Distance { get; }

        public MeasurementValueTextField IceThickness { get; }

        public MeasurementValueTextField WaterSurfaceToBottomOfIce { get; }

        public BoolSelectionField IsSlushPresent { get; }

        public MeasurementValueTextField WaterSurfaceToBottomOfSlush { get; }

        public MeasurementValueTextField TransducerDepth { get; }

        public bool TransducerDepthApplyToAll
        {
            get
            {
                return _transducerDepthApplyToAll;
            }
            set
            {
                SetProperty(ref _transducerDepthApplyToAll, value);
            }
        }

        public MeasurementValueTextField TransducerDepthBelowIce { get; }

        public MeasurementValueTextField UserWaterDepth { get; }

        public bool UserWaterDepthApplyToAll
        {
            get
            {
                return _userWaterDepthApplyToAll;
            }
            set
            {
                SetProperty(ref _userWaterDepthApplyToAll, value);
            }
        }

        public MeasurementValueTextField ScreeningDistance { get; }

        public bool ScreeningDistanceApplyToAll
        {
            get
            {
                return _screeningDistanceApplyToAll;
            }
            set
            {
                SetProperty(ref _screeningDistanceApplyToAll, value);
            }
        }

        public MeasurementValueTextField GaugeHeight { get; }

        public MeasurementValueTextField AuxiliaryGaugeHeight { get; }

        public EnumSelectionField<VelocityMethod> VelocityMethod { get; }

        public bool VelocityMethodApplyToAll
        {
            get
            {
                return _velocityMethodApplyToAll;
            }
            set
            {
                SetProperty(ref _velocityMethodApplyToAll, value);
            }
        }

        public IntTextField StationAveragingInterval { get; }

        public DoubleTextField VelocityCorrectionFactor { get; }

        public DateTimeTextField GaugeHeightObservationTime { get; }

        public ExtrapolationConfiguration ExtrapolationConfiguration
        {
            get
            {
                return _extrapolationConfiguration;
            }
            set
            {
                SetProperty(ref _extrapolationConfiguration, value);
            }
        }

        public bool ExtrapolationConfigurationApplyToAll
        {
            get
            {
                return _extrapolationConfigurationApplyToAll;
            }
            set
            {
                SetProperty(ref _extrapolationConfigurationApplyToAll, value);
            }
        }

        /// <summary>
        /// Set by the polling loop. ValidateInternal copies it into the new Station.
        /// </summary>
        public XyData GpsLocation
        {
            get { return _gpsLocation; }
            private set { SetProperty(ref _gpsLocation, value); }
        }

        public bool RecordGpsLocation { get; }

        public EnumSelectionField<VelocityCoefficientMethod> VelocityCoefficientMethod { get; }

        public DoubleTextField ChezysCoefficient { get; }

        public DoubleTextField FlowAngleCorrection { get; }

        public bool DisplayTransducerDepthWarning
        {
            get { return _displayTransducerDepthWarning; }
            set { SetProperty(ref _displayTransducerDepthWarning, value); }
        }

        /// <summary>
        /// Ice-specific fields are visible only for ice stations. TransducerDepthBelowIce is always
        /// hidden, and the slush-depth field follows the IsSlushPresent selection alone.
        /// </summary>
        private void UpdateControls()
        {
            bool isIce = StationType.SelectedNativeValue == TalteVan.Framework.Data.Stationary.StationType.Ice;
            WaterSurfaceToBottomOfIce.IsVisible = isIce;
            IceThickness.IsVisible = isIce;
            IsSlushPresent.IsVisible = isIce;
            TransducerDepthBelowIce.IsVisible = false;

            WaterSurfaceToBottomOfSlush.IsVisible = IsSlushPresent.SelectedNativeValue;
        }

        /// <summary>
        /// Decides whether the velocity-coefficient method controls apply. It compares the selected
        /// type with the previous station's type, which counts as OpenWater when there is no
        /// previous station.
        /// </summary>
        private void UpdateVelocityCoefficientMethodControls()
        {
            TalteVan.Framework.Data.Stationary.StationType previousStationType = TalteVan.Framework.Data.Stationary.StationType.OpenWater;
            Station previousStation = GetPreviousStation();

            if (previousStation != null)
            {
                previousStationType = previousStation.StationType;
            }

            // Each flag tests one condition: previous was a bank; a bank is selected after an
            // existing station; an island follows a non-island; or an island is followed by
            // something that is neither bank nor island.
            bool originalStationStateChangedFromBankToNonBank = IsBank(previousStationType);
            bool originalStationStateChangedFromNonBankToBank = previousStation != null && IsBank(StationType.SelectedNativeValue);
            bool originalStationStateChangedFromNonIslandToIsland = !IsIsland(previousStationType) && IsIsland(StationType.SelectedNativeValue);
            bool originalStationStateChangedFromIslandToNonBankOrNonIsland = IsIsland(previousStationType) && !IsBankOrIsland(StationType.SelectedNativeValue);

            // Mid-section measurements never show these controls. The Chezy field appears only
            // when the controls are shown and Chezy is the chosen method.
            ShowVelocityCoefficientMethodControls = !_isMidSectionMethod && (originalStationStateChangedFromBankToNonBank || originalStationStateChangedFromNonBankToBank || originalStationStateChangedFromNonIslandToIsland || originalStationStateChangedFromIslandToNonBankOrNonIsland);
            ShowChezysCoefficientControls = ShowVelocityCoefficientMethodControls && VelocityCoefficientMethod.SelectedNativeValue == Framework.Data.Stationary.VelocityCoefficientMethod.Chezys;
        }

        /// <summary>
        /// When adding, returns the last station in the list. When editing, returns the entry just
        /// before _originalStation. Returns null for the first station, or when the station is not
        /// in the list, since IndexOf then gives -1.
        /// </summary>
        private Station GetPreviousStation()
        {
            Station previousStation = null;

            if (IsAddingNewStation)
            {
                if (_allStations.Count > 0)
                {
                    previousStation = _allStations[_allStations.Count - 1];
                }
            }
            else
            {
                int index = _allStations.IndexOf(_originalStation);

                if (index > 0)
                {
                    previousStation = _allStations[index - 1];
                }
            }
            return previousStation;
        }

        /// <summary>
        /// Templates and edits never browse, so their inputs stay enabled. During an add, buttons
        /// follow _stationIndex within 0 to Count, and input is enabled only on the Count slot.
        /// </summary>
        private void UpdatePreviousNextButtons()
        {
            if (_isStationaryTemplate)
            {
                EnableInputControls = true;
                EnablePreviousButton = false;
                EnableNextButton = false;
                return;
            }
            if (IsAddingNewStation == false)
            {
                EnableInputControls = true;
                EnablePreviousButton = false;
                EnableNextButton = false;
                return;
            }
            int min = 0;
            int max = _allStations.Count;
            EnablePreviousButton = _stationIndex > min;
            EnableNextButton = _stationIndex < max;
            EnableInputControls = _stationIndex == _allStations.Count;
        }

        /// <summary>
        /// Copies every stored value of a station into the input fields.
        /// </summary>
        private void UpdateStationData(Station station, double location, bool useOriginalStation, bool updateStationType)
        {
            Location.SetNativeValue(location);
            // Location was set just above. Distance is recalculated here with the guard raised, so
            // the new Distance text does not rewrite Location through OnDistancePropertyChanged.
            _doNotUpdateDistanceOnPropertyChange = true;
            UpdateDistanceBetweenStations(location, useOriginalStation);
            _doNotUpdateDistanceOnPropertyChange = false;

            if (updateStationType)
            {
                StationType.SelectedNativeValue = station.StationType;
            }
            IceThickness.SetNativeValue(station.IceThickness);
            WaterSurfaceToBottomOfIce.SetNativeValue(station.WaterSurfaceToBottomOfIce);
            WaterSurfaceToBottomOfSlush.SetNativeValue(station.WaterSurfaceToBottomOfSlush);
            TransducerDepth.SetNativeValue(station.TransducerDepth);
            // The value below the ice is not stored on Station, so it is reset to 0 on every load.
            TransducerDepthBelowIce.SetNativeValue(0);
            UserWaterDepth.SetNativeValue(station.UserWaterDepth);
            ScreeningDistance.SetNativeValue(station.ScreeningDistance);
            GaugeHeight.SetNativeValue(station.GaugeHeight);
            AuxiliaryGaugeHeight.SetNativeValue(station.AuxiliaryGaugeHeight);
            StationAveragingInterval.SetNativeValue(station.StationAveragingInterval);
            VelocityCorrectionFactor.SetNativeValue(station.VelocityCorrectionFactor);
            GaugeHeightObservationTime.SetNativeValue(station.GaugeHeightObservationTime);
            ExtrapolationConfiguration = station.ExtrapolationConfiguration;
            VelocityCoefficientMethod.SelectedNativeValue = station.VelocityCoefficientMethod;
            ChezysCoefficient.SetNativeValue(station.ChezysCoefficient);
            VelocityMethod.SelectedNativeValue = station.VelocityMethod;
            FlowAngleCorrection.SetNativeValue(station.FlowAngleCorrection);
            // Runs last so it sees the freshly loaded VelocityCorrectionFactor and station type.
            UpdateMidSectionVelocityCorrectionFactor(station.UserWaterDepth);
        }

        /// <summary>
        /// Clears the result first, so any failed path leaves no Station behind. It then refreshes
        /// the GPS location and fills in a hidden, unparsable Chezy value before the input fields
        /// are validated.
        /// </summary>
        protected override ValidationResult ValidateInternal()
        {
            SetResult(null);
            UpdateGpsDistance();
            UpdateChezysCoefficientIfInvalid();
            ValidationResult validation = ValidateInputFields();
            if (!validation.IsSuccessful)
            {
                // A Location error while GPS drives the location is reported as a context error on
                // this screen rather than on the field, keeping the same message.
                if (ReferenceEquals(validation.ErrorModel, Location))
                {
                    if (!UseGpsForLocation)
                    {
                        return validation;
                    }
                    // Bypass the location validation if auto updating location from GPS
                    return new ValidationResult(ValidationType.Context, false, validation.ErrorMessage, this);
                }
                return validation;
            }

            // With GPS selected, a station can only be saved once a fix has been received.
            if (_useGpsForLocation && _gpsLocation.IsUndefined)
            {
                return new ValidationResult(ValidationType.Context, false, IsAddingNewStation ? Lang.Stationary_GpsLocationNotRecordedForThisStationPleaseWaitOrUncheckUseGps : Lang.Stationary_GpsLocationNotRecordedForThisStation, this);
            }
            if (!IsTransducerDepthValidForUnderIceMethod())
            {
                return new ValidationResult(ValidationType.Context, false,
                    double.IsNaN(WaterSurfaceToBottomOfSlush.LastValidation.Value) ? Lang.Stationary_TransducerDepth_Ice : Lang.Stationary_TransducerDepth_IceAndSlush, this);
            }
            // The station number counts the other stations located before this one. Example:
            // others at 0, 5 and 10 with a new location of 7 gives 1 + 2 = 3. The AzimuthOrEnu
            // test fills a boolean argument. SpecifyKind only relabels the observation time as UTC
            // without shifting it.
            Station station = new Station(StationType.LastValidation.Value,
                1 + _allStations.Count(s => s != _originalStation && s.Location < Location.LastValidation.Value), _originalStation?.AdcpDataId,
                Location.LastValidation.Value, _useGpsForLocation,
                _originalStation?.UseStation ?? true, TransducerDepth.LastValidation.Value,
                IceThickness.LastValidation.Value, WaterSurfaceToBottomOfIce.LastValidation.Value, WaterSurfaceToBottomOfSlush.LastValidation.Value, UserWaterDepth.LastValidation.Value,
                ScreeningDistance.LastValidation.Value, GaugeHeight.LastValidation.Value, AuxiliaryGaugeHeight.LastValidation.Value, VelocityMethod.LastValidation.Value == Framework.Data.Stationary.VelocityMethod.AzimuthOrEnu,
                VelocityCorrectionFactor.LastValidation.Value,
                StationAveragingInterval.LastValidation.Value, DateTime.SpecifyKind(GaugeHeightObservationTime.LastValidation.Value, DateTimeKind.Utc),
                ExtrapolationConfiguration, _gpsLocation, VelocityCoefficientMethod.LastValidation.Value, ChezysCoefficient.LastValidation.Value, VelocityMethod.LastValidation.Value,
                FlowAngleCorrection.LastValidation.Value);
            SetResult(station);
            return ValidationResult.DefaultSuccessContextValidation;
        }

        /// <summary>
        /// Polls the connection driver every second until Dispose. A fix is used only if its
        /// timestamp is under 5 seconds older than DateTime.UtcNow, so stale positions never move
        /// Location.
        /// </summary>
        private async void NewStationUpdateGpsDistanceWorker()
        {
            while (!_isDisposed)
            {
                DateTime timeStamp;
                double latitude;
                double longitude;
                if (AppLogicContext.Connection.ConnectionDriver != null && AppLogicContext.Connection.ConnectionDriver.GetLastGpsLocation(out timeStamp, out latitude,
                        out longitude))
                {
                    if (timeStamp.AddSeconds(5) > DateTime.UtcNow)
                    {
                        GpsLocation = new XyData(longitude, latitude);
                        UpdateGpsDistance();
                    }
                }
                // The wait happens after each check, so Dispose stops the loop within about one
                // second.
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Only ice stations are checked. The transducer must be at least as deep as the ice
        /// bottom, or as the deeper of the ice and slush bottoms when slush is given. Example: ice
        /// 0.4, slush 0.6, transducer 0.5 fails; a depth equal to the limit passes.
        /// </summary>
        private bool IsTransducerDepthValidForUnderIceMethod()
        {
            if (StationType.LastValidation.Value != TalteVan.Framework.Data.Stationary.StationType.Ice)
            {
                return true; // Not relevant, return true
            }
            if (double.IsNaN(WaterSurfaceToBottomOfSlush.LastValidation.Value))
            {
                if (TransducerDepth.LastValidation.Value < WaterSurfaceToBottomOfIce.LastValidation.Value)
                {
                    return false;
                }
            }
            else if (TransducerDepth.LastValidation.Value < Math.Max(WaterSurfaceToBottomOfSlush.LastValidation.Value, WaterSurfaceToBottomOfIce.LastValidation.Value))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes Location from the current GPS fix. It does nothing when GPS is off, cannot be
        /// used, or input is disabled. A missing fix or an unusable reference station blanks both
        /// fields.
        /// </summary>
        private void UpdateGpsDistance()
        {
            if (!CanComputeGpsDistance || !_useGpsForLocation)
            {
                return;
            }
            if (!EnableInputControls)
            {
                return;
            }
            if (_gpsLocation.IsUndefined)
            {
                Location.Text = "";
                Distance.Text = "";
                return;
            }
            if (IsAddingNewStation)
            {
                if (!_allStations.Any())
                {
                    // This is the first station added and will get a distance of 0
                    return;
                }
            }
            else if (_allStations.FirstOrDefault() == _originalStation)
            {
                // This is the start station and will get a distance of 0
                return;
            }
            if (double.IsNaN(_projectedLineDistanceOriginStationLocation) || _projectedLineDistanceOriginStationGpsLocation.IsUndefined)
            {
                // This gps station is not on the line, do not show location 
                Location.Text = "";
                Distance.Text = "";
                return;
            }
            // Both the fix and the reference station are projected onto the same line, and only
            // the difference between them is added. Example: reference location 10, reference
            // projection 3 and fix projection 8 give Location 15.
            double stationProjectedDistance = GpsProjectionLineCalculator.FindProjectedDistance(_gpsProjectionLine.StartLatitude, _gpsProjectionLine.StartLongitude,
                _gpsProjectionLine.EndLatitude, _gpsProjectionLine.EndLongitude, _gpsLocation.Y, _gpsLocation.X);
            double originStationProjectedDistance = GpsProjectionLineCalculator.FindProjectedDistance(_gpsProjectionLine.StartLatitude, _gpsProjectionLine.StartLongitude,
                _gpsProjectionLine.EndLatitude, _gpsProjectionLine.EndLongitude, _projectedLineDistanceOriginStationGpsLocation.Y, _projectedLineDistanceOriginStationGpsLocation.X);
            Location.SetNativeValue(_projectedLineDistanceOriginStationLocation + stationProjectedDistance - originStationProjectedDistance);
        }

        /// <summary>
        /// With originalStation false, the passed location is replaced by the browsed station's
        /// stored location and measured against the station before it. Otherwise the typed location
        /// is compared with the previous station, or with the last station when adding.
        /// </summary>
        private void UpdateDistanceBetweenStations(double currentStationLocation, bool originalStation)
        {
            if (!originalStation)
            {
                if (_stationIndex == 0)
                {
                    // First station (nothing to compare)
                    Distance.SetNativeValue(0.0);
                    return;
                }
                currentStationLocation = (_allStations[_stationIndex]).Location;
                double previousStationLocation = (_allStations[_stationIndex - 1]).Location;
                double diff = Math.Abs(currentStationLocation - previousStationLocation);
                Distance.SetNativeValue(diff);
                return;
            }
            // If user leaves all stations
            if (_allStations.Count == 0)
            {
                Distance.SetNativeValue(0.0);
                return;
            }
            // If there is no measurement value (do not compute with not valid numbers)
            if (double.IsNaN(currentStationLocation))
            {
                Distance.SetNativeValue(0.0);
                return;
            }
            if (IsAddingNewStation)
            {
                double theDistance = Math.Abs(currentStationLocation - _allStations.Last().Location);
                Distance.SetNativeValue(theDistance);
                return;
            }
            int stationNumber = _originalStation.StationNumber;

            if (stationNumber <= 1)
            {
                // First (can't compare to anything else)
                Distance.SetNativeValue(0.0);
                return;
            }
            // A station number beyond Count falls through and leaves Distance unchanged.
            if (stationNumber > 1 && stationNumber <= _allStations.Count)
            {
                // Somewhere in the middle
                int previousStationArrayIndex = stationNumber - 2; //  Index offsets (1 and 0)
                double theDistance = Math.Abs(currentStationLocation - _allStations[previousStationArrayIndex].Location);
                Distance.SetNativeValue(theDistance);
            }
        }

        /// <summary>
        /// Converts a typed distance back into a location. The station's side follows the direction
        /// in which the existing stations progress.
        /// </summary>
        private void UpdateLocationFromDistance(double distance)
        {
            if (double.IsNaN(distance))
            {
                Location.SetNativeValue(double.NaN);
                return;
            }
            if (IsAddingNewStation)
            {
                // With one existing station, distance is added. With more, the sign of the step
                // between the last two stations decides. Example: 10 then 15 with distance 5 gives
                // 20; 15 then 10 gives 5; equal locations subtract.
                bool addToLocation = _allStations.Count == 1;

                if (_allStations.Count > 1)
                {
                    int lastIndex = _allStations.Count;
                    addToLocation = _allStations[lastIndex - 1].Location - _allStations[lastIndex - 2].Location > 0;
                }
                double lastLocation = _allStations.Last().Location;
                double theLocation = addToLocation ? lastLocation + distance : lastLocation - distance;
                Location.SetNativeValue(theLocation);
                return;
            }
            // When editing, the direction comes from this station's stored location relative to
            // its predecessor, and the new location is measured from that predecessor.
            int stationNumber = _originalStation.StationNumber;

            if (stationNumber > 1 && stationNumber <= _allStations.Count)
            {
                // Somewhere in the middle
                int previousStationArrayIndex = stationNumber - 2; // Index offsets (1 and 0)
                double myLocation = _allStations[stationNumber - 1].Location;
                double previousLocation = _allStations[previousStationArrayIndex].Location;
                double theLocation = myLocation - previousLocation > 0 ? previousLocation + distance : previousLocation - distance;
                Location.SetNativeValue(theLocation);
            }
        }

        /// <summary>
        /// Mid-section only, and only when adding.
        /// </summary>
        private void UpdateMidSectionVelocityCorrectionFactor(double userWaterDepth)
        {
            if (!_isMidSectionMethod)
            {
                return;
            }
            if (!IsAddingNewStation)
            {
                return;
            }

            double velocityCorrectionFactor;
            // A factor of exactly 0 left over from an earlier bank or island is restored to 1.0
            // before deciding whether this station needs 0 again.
            if (double.TryParse(VelocityCorrectionFactor.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out velocityCorrectionFactor) && velocityCorrectionFactor == 0)
            {
                VelocityCorrectionFactor.SetNativeValue(DefaultVelocityCorrectionFactor);
            }
            if (!IsBankOrIsland(StationType.SelectedNativeValue))
            {
                return; // Not a bank or island edge
            }
            if (double.IsNaN(userWaterDepth))
            {
                return; // User did not enter data (bank station or island is handled by UserWaterDepth property changed)
            }
            if (userWaterDepth > 0)
            {
                return; // User did not enter a User Depth of 0 (0 edge dist is handled by UserWaterDepth property changed)
            }
            // A bank or island edge with a typed water depth of 0 or less gets a correction factor
            // of 0.
            VelocityCorrectionFactor.SetNativeValue(0d);
        }

        /// <summary>
        /// Mean-section counterpart. For a new station it picks 0, 0.707 or 1.0 from the station
        /// types. A usable Chezy coefficient then overrides that choice, and this also applies when
        /// editing.
        /// </summary>
        private void UpdateMeanSectionVelocityCorrectionFactor()
        {
            if (_isMidSectionMethod)
            {
                return;
            }

            double velocityCorrectionFactor = double.NaN;

            if (IsAddingNewStation)
            {
                Station previousStation = GetPreviousStation();
                TalteVan.Framework.Data.Stationary.StationType previousStationType = TalteVan.Framework.Data.Stationary.StationType.OpenWater;

                if (previousStation != null)
                {
                    previousStationType = previousStation.StationType;
                }

                // The first flag holds only for a bank with no previous station. The second holds
                // when both the previous and the selected types are island edges. Either one sets
                // the factor to 0.
                bool changedFromNonBankToBank = previousStation == null && IsBank(StationType.SelectedNativeValue);
                bool changedFromNonIslandToIsland = IsIsland(previousStationType) && IsIsland(StationType.SelectedNativeValue);

                if (changedFromNonBankToBank || changedFromNonIslandToIsland)
                {
                    velocityCorrectionFactor = 0d;
                }
                else
                {
                    // Reads the field written by UpdateVelocityCoefficientMethodControls, which
                    // must run first.
                    velocityCorrectionFactor = _showVelocityCoefficientMethodControls ? DefaultVelocityCorrectionFactorForBank : DefaultVelocityCorrectionFactor;
                }
            }
            double chezysCoefficient;

            if (VelocityCoefficientMethod.SelectedNativeValue == Framework.Data.Stationary.VelocityCoefficientMethod.Chezys && _showVelocityCoefficientMethodControls && (double.TryParse(ChezysCoefficient.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out chezysCoefficient)))
            {
                double sqrtG = Math.Sqrt(GravitationalAccelerationConstant);
                // Example: C = 30, √g ≈ 3.132; 30/3.132 × (6.264/33.132 + 0.3) ≈ 4.684, so the
                // factor ≈ 4.684/5.684 ≈ 0.824.
                double value = (chezysCoefficient / sqrtG * ((2 * sqrtG / (sqrtG + chezysCoefficient)) + 0.3));
                velocityCorrectionFactor = (value / (value + 1));
            }

            // NaN means nothing applied, for example when editing without Chezy, and the existing
            // factor is kept.
            if (!double.IsNaN(velocityCorrectionFactor))
            {
                VelocityCorrectionFactor.SetNativeValue(velocityCorrectionFactor);
            }
        }

        /// <summary>
        /// While the Chezy field is hidden, unparsable text is replaced by
        /// FrameworkConstants.DefaultChezysCoefficient before ValidateInputFields runs.
        /// </summary>
        private void UpdateChezysCoefficientIfInvalid()
        {
            if (ShowChezysCoefficientControls)
            {
                return;
            }

            double chezysCoefficient;
            if (!double.TryParse(ChezysCoefficient.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out chezysCoefficient))
            {
                ChezysCoefficient.SetNativeValue(FrameworkConstants.DefaultChezysCoefficient);
            }
        }

        private bool IsBank(TalteVan.Framework.Data.Stationary.StationType stationType)
        {
            return (stationType == TalteVan.Framework.Data.Stationary.StationType.LeftBank || stationType == TalteVan.Framework.Data.Stationary.StationType.RightBank);
        }

        private bool IsIsland(TalteVan.Framework.Data.Stationary.StationType stationType)
        {
            return stationType == TalteVan.Framework.Data.Stationary.StationType.IslandEdge;
        }

        /// <summary>
        /// Same as IsBank, with IslandEdge included.
        /// </summary>
        private bool IsBankOrIsland(TalteVan.Framework.Data.Stationary.StationType stationType)
        {
            return (stationType == TalteVan.Framework.Data.Stationary.StationType.LeftBank ||
                stationType == TalteVan.Framework.Data.Stationary.StationType.RightBank ||
                stationType == TalteVan.Framework.Data.Stationary.StationType.IslandEdge);
        }

        /// <summary>
        /// Sets the flag once; repeated calls do nothing. Its effect is to end the GPS polling
        /// loop.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
        }

        /// <summary>
        /// Returns an error message or null. It rejects duplicates and locations on the wrong side
        /// of a bank. The comparisons are in native units, excluding _originalStation.
        /// </summary>
        private string ValidateLocation(InputField<double> field, double value)
        {
            double[] otherStationLocations = _allStations.Where(st => st != _originalStation).Select(st => st.Location).ToArray();

            // Locations closer than 0.01 count as the same position. Example: 5.004 clashes with
            // an existing 5.0.
            if (otherStationLocations.Any(st => Math.Abs(st - value) < 0.01))
            {
                return Lang.Stationary_LocationAlreadyUsed;
            }

            // With no such bank these are null, and every lifted comparison with null is false, so
            // the bank tests below pass.
            double? leftBankLocation = _allStations.FirstOrDefault(st => st.StationType == TalteVan.Framework.Data.Stationary.StationType.LeftBank)?.Location;
            double? rightBankLocation = _allStations.FirstOrDefault(st => st.StationType == TalteVan.Framework.Data.Stationary.StationType.RightBank)?.Location;

            bool isLeftBank = StationType.SelectedNativeValue == TalteVan.Framework.Data.Stationary.StationType.LeftBank;
            bool isRightBank = StationType.SelectedNativeValue == TalteVan.Framework.Data.Stationary.StationType.RightBank;

            // A non-bank station may not sit on the opposite side of a bank from the other
            // stations. Example: left bank at 0, others at 5 and 10, new value -2 fails.
            if ((value < leftBankLocation && otherStationLocations.Any(location => location > leftBankLocation) && !isLeftBank) ||
                (value > leftBankLocation && otherStationLocations.Any(location => location < leftBankLocation) && !isLeftBank) ||
                (value < rightBankLocation && otherStationLocations.Any(location => location > rightBankLocation) && !isRightBank) ||
                (value > rightBankLocation && otherStationLocations.Any(location => location < rightBankLocation) && !isRightBank))
            {
                return Lang.Stationary_StationsOutsideEdges;
            }

            // A bank must lie beyond every other station. Example: others at 0 and 10 reject a
            // bank at 5. With no other stations, both All calls are true, so the test passes.
            if (StationTypeExtensions.IsBank(StationType.SelectedNativeValue) &&
                !otherStationLocations.All(location => location > value) &&
                !otherStationLocations.All(location => location < value))
            {
                return Lang.Stationary_StationsOutsideEdges;
            }
            return null;
        }

        /// <summary>
        /// Order matters here. The velocity-coefficient visibility is updated before the
        /// mean-section factor that reads it. IsEdgeOrIsland is set before it gates the flow-angle
        /// controls.
        /// </summary>
        private void OnStationTypePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
                UpdateControls();
                UpdateTransducerDepthWarningVisibility();
                UpdateVelocityCoefficientMethodControls();
                UpdateMeanSectionVelocityCorrectionFactor();
                IsEdgeOrIsland = IsBankOrIsland(StationType.SelectedNativeValue);
                EnableFlowAngleCorrectionControls = VelocityMethod.SelectedNativeValue == Framework.Data.Stationary.VelocityMethod.Magnitude && !IsEdgeOrIsland;

                double userWaterDepth;
                if (double.TryParse(UserWaterDepth.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out userWaterDepth))
                {
                    // The typed water depth is converted using the Distance field's measurement
                    // before the mid-section factor check.
                    UpdateMidSectionVelocityCorrectionFactor(MeasurementExtensions.ConvertFromDisplayUnit(Distance.Measurement, userWaterDepth));
                }
            }
        }

        private void OnIsSlushPresentPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
                UpdateControls();
            }
        }

        /// <summary>
        /// Typed locations refresh Distance. The raised flag keeps that Distance change from
        /// rewriting Location, and unparsable text leaves Distance as it was.
        /// </summary>
        private void OnLocationPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "Text") && !_doNotUpdateLocationOnPropertyChange)
            {
                _doNotUpdateDistanceOnPropertyChange = true;

                double location;
                if (double.TryParse(Location.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out location))
                {
                    UpdateDistanceBetweenStations(MeasurementExtensions.ConvertFromDisplayUnit(Location.Measurement, location), true);
                }
                _doNotUpdateDistanceOnPropertyChange = false;
            }
        }

        private void OnTransducerDepthPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "Text"))
            {
                UpdateTransducerDepthWarningVisibility();
            }
        }

        /// <summary>
        /// Mirror of OnLocationPropertyChanged. A parsable distance, converted to native units,
        /// updates Location, and Location's handler is muted meanwhile.
        /// </summary>
        private void OnDistancePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "Text") && !_doNotUpdateDistanceOnPropertyChange)
            {
                _doNotUpdateLocationOnPropertyChange = true;

                double distance;
                if (double.TryParse(Distance.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out distance))
                {
                    UpdateLocationFromDistance(MeasurementExtensions.ConvertFromDisplayUnit(Distance.Measurement, distance));
                }
                _doNotUpdateLocationOnPropertyChange = false;
            }
        }

        /// <summary>
        /// A parsable water depth, converted with the Distance field's measurement, can set or
        /// restore the mid-section factor.
        /// </summary>
        private void OnUserWaterDepthPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            double userWaterDepth;
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "Text") && double.TryParse(UserWaterDepth.Text, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out userWaterDepth))
            {
                UpdateMidSectionVelocityCorrectionFactor(MeasurementExtensions.ConvertFromDisplayUnit(Distance.Measurement, userWaterDepth));
            }
        }

        /// <summary>
        /// Recomputes visibility before the factor, since the factor depends on it.
        /// </summary>
        private void OnVelocityCoefficientMethodPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
                UpdateVelocityCoefficientMethodControls();
                UpdateMeanSectionVelocityCorrectionFactor();
            }
        }

        /// <summary>
        /// Each parsable Chezy edit recalculates the mean-section factor.
        /// </summary>
        private void OnChezysCoefficientPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "Text"))
            {
                UpdateMeanSectionVelocityCorrectionFactor();
            }
        }

        /// <summary>
        /// Flow-angle correction is editable only for the Magnitude method at a station that is not
        /// a bank or island.
        /// </summary>
        private void OnVelocityMethodPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
                EnableFlowAngleCorrectionControls = VelocityMethod.SelectedNativeValue == Framework.Data.Stationary.VelocityMethod.Magnitude && !IsEdgeOrIsland;
            }
        }
    }
}
