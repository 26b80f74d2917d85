/*
 * Builds the station editor, either for one of the measurement's stations or for a new one
 * appended after them. It works out the station's index, whether GPS can place it along the
 * projection line, and which station is the origin for GPS distances. It then creates every input
 * field, seeds the fields from the station, and derives the enabled and visible controls. Change
 * handlers are attached only after all of this. For a new, non-template station, GPS distance
 * updating starts last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Localization;
using TalteVan.Units;
using Station = TalteVan.Framework.Data.Stationary.Station;
using StationType = TalteVan.Framework.Data.Stationary.StationType;
using VelocityMethod = TalteVan.Framework.Data.Stationary.VelocityMethod;
using StationTypeExtensions = TalteVan.Framework.Data.Stationary.StationTypeExtensions;
namespace TalteVan.AppLogic.Screens.Stationary.DataEditing
{
    using GpsProjectionLine = TalteVan.Framework.Data.Stationary.GpsProjectionLine;

    public sealed partial class StationConfigurationScreenModel
    {
        /// <summary>
        /// Edits the given station, or a new one when it is not among all stations. A new station
        /// of a measurement can page back through the stations before it (shown read-only), and
        /// with a defined projection line its location can follow the GPS position. Without
        /// allowAddEdgeWithOtherStation a non-bank station cannot be made a bank.
        /// </summary>
        public StationConfigurationScreenModel(Station station, bool allowAddEdgeWithOtherStation, IList<Station> allStations,
            GpsProjectionLine gpsProjectionLine, bool isStationaryTemplate, DischargeMethod dischargeMethod)
            : base(Lang.Common_Station)
        {
            _originalStation = station;
            // A null list is treated as no stations, so Contains, Count and IndexOf below always
            // have a list to work on.
            _allStations = allStations ?? new Station[0];
            _gpsProjectionLine = gpsProjectionLine;
            _isStationaryTemplate = isStationaryTemplate;
            _isMidSectionMethod = dischargeMethod == DischargeMethod.MidSection;
            IsAddingNewStation = !_allStations.Contains(station);
            // A new station takes the index after the last one. With three stations it gets index
            // 3; an existing station keeps its list position.
            _stationIndex = IsAddingNewStation ? _allStations.Count : _allStations.IndexOf(station);
            GpsProjectionLine = gpsProjectionLine;
            // GPS distances need a projection line that is present and defined.
            CanComputeGpsDistance = gpsProjectionLine != null && !gpsProjectionLine.IsUndefined;
            // The Use GPS choice is never offered for a template, even when the line is defined.
            IsUseGpsVisible = !isStationaryTemplate && CanComputeGpsDistance;
            // Only a new station outside a template records its GPS location.
            RecordGpsLocation = !isStationaryTemplate && IsAddingNewStation;

            // The first station located by GPS is the origin of distances along the projection line.
            var origin = _allStations.FirstOrDefault(st => st.UseGpsForLocation && !st.GpsLocation.IsUndefined);
            // With no GPS-located station there is no origin: the location is NaN and the GPS
            // location is undefined.
            _projectedLineDistanceOriginStationLocation = origin?.Location ?? double.NaN;
            _projectedLineDistanceOriginStationGpsLocation = origin?.GpsLocation ?? XyData.UndefinedValue;
            // A new station starts without a GPS position; an existing one keeps its stored
            // position.
            _gpsLocation = IsAddingNewStation ? XyData.UndefinedValue : station.GpsLocation;

            // Bank types are offered only when allowed, or when the station already is a bank, so
            // editing never removes its current type from the list.
            var stationTypes = allowAddEdgeWithOtherStation || StationTypeExtensions.IsBank(station.StationType)
                ? Enum.GetValues(typeof(StationType)).Cast<StationType>()
                : Enum.GetValues(typeof(StationType)).Cast<StationType>().Where(type => !StationTypeExtensions.IsBank(type));
            StationType = new EnumSelectionField<StationType>(Lang.Common_Stationary_StationType, stationTypes);
            // Location is validated with the extra ValidateLocation check on top of its range.
            Location = new MeasurementValueTextField(Lang.Common_Stationary_Location, Measurements.Distance, true) { AdditionalValidation = ValidateLocation };
            Distance = new MeasurementValueTextField(Lang.Common_Stationary_Distance, Measurements.Distance, false);
            IceThickness = new MeasurementValueTextField(Lang.Common_Stationary_IceThickness, Measurements.Depth, true, 0.0, null);
            WaterSurfaceToBottomOfIce = new MeasurementValueTextField(Lang.Common_Stationary_WaterSurfaceToBottomOfIce, Measurements.Depth, true, 0.0, null);
            IsSlushPresent = new BoolSelectionField(Lang.Common_Stationary_IsSlushPresent, Lang.Common_Yes, Lang.Common_No);
            WaterSurfaceToBottomOfSlush = new MeasurementValueTextField(Lang.Common_Stationary_WaterSurfaceToBottomOfSlush, Measurements.Depth, false, 0.0, null);
            TransducerDepth = new MeasurementValueTextField(Lang.Common_Stationary_TransducerDepth, Measurements.Depth, true, 0.0, null);
            TransducerDepthBelowIce = new MeasurementValueTextField(Lang.Common_Stationary_TransducerDepthBelowIce, Measurements.Depth, false);
            UserWaterDepth = new MeasurementValueTextField(Lang.Common_Stationary_UserWaterDepth, Measurements.Depth, false, 0.0, null);
            ScreeningDistance = new MeasurementValueTextField(Lang.Common_ScreeningDistance, Measurements.Depth, true, 0.0, null);
            GaugeHeight = new MeasurementValueTextField(Lang.Common_Stationary_GaugeHeight, Measurements.Depth, false);
            AuxiliaryGaugeHeight = new MeasurementValueTextField(Lang.Common_Stationary_AuxiliaryGaugeHeight, Measurements.Depth, false);
            VelocityMethod = new EnumSelectionField<VelocityMethod>(Lang.Stationary_VelocityMethod);
            // The averaging interval is limited to 1 through 1000.
            StationAveragingInterval = new IntTextField(Lang.Common_Stationary_AveragingTime, 1, 1000);
            VelocityCorrectionFactor = new DoubleTextField(Lang.Common_Stationary_VelocityCorrectionFactor, "F3", true, 0.0, null);
            // Times are entered in the computer's current UTC offset and limited to the
            // framework's sensible date range.
            GaugeHeightObservationTime = new DateTimeTextField(Lang.Common_Stationary_GaugeHeightObservationTime, DateTimeOffset.Now.Offset, FrameworkConstants.MinSensibleDate, FrameworkConstants.MaxSensibleDate);
            VelocityCoefficientMethod = new EnumSelectionField<VelocityCoefficientMethod>(Lang.Common_VelocityCoefficientMethod);
            ChezysCoefficient = new DoubleTextField(Lang.Common_ChezysCoefficient, "F2", true, 0.0, null);
            // The flow angle correction is limited to -180 through 180.
            FlowAngleCorrection = new DoubleTextField(Lang.Stationary_FlowAngleCorrection, "F1", true, -180.0, 180.0);

            // The stored UseGpsForLocation flag applies only when the Use GPS choice is shown.
            _useGpsForLocation = IsUseGpsVisible && station.UseGpsForLocation;
            // Slush counts as present when the station has a slush depth, meaning the value is not
            // NaN.
            IsSlushPresent.SelectedNativeValue = !double.IsNaN(station.WaterSurfaceToBottomOfSlush);
            // Seeding must come before the next lines, which read the selected station type and
            // velocity method from the fields it fills.
            UpdateStationData(station, station.Location, true, true);
            IsEdgeOrIsland = IsBankOrIsland(StationType.SelectedNativeValue);
            // Flow angle correction is enabled only for the magnitude velocity method on a station
            // that is neither bank nor island.
            EnableFlowAngleCorrectionControls = VelocityMethod.SelectedNativeValue == Framework.Data.Stationary.VelocityMethod.Magnitude && !IsEdgeOrIsland;
            // Distance can be typed unless GPS supplies it, and only when a station precedes this
            // one. A new first station in an empty list, or station number 1, leaves it disabled.
            EnableDistance = (!_useGpsForLocation || !CanComputeGpsDistance) && (IsAddingNewStation ? _allStations.Count > 0 : station.StationNumber > 1);
            UpdatePreviousNextButtons();
            UpdateControls();
            UpdateVelocityCoefficientMethodControls();
            UpdateTransducerDepthWarningVisibility();

            // The handlers are attached after seeding, so the values set above do not trigger
            // them.
            StationType.PropertyChanged += OnStationTypePropertyChanged;
            IsSlushPresent.PropertyChanged += OnIsSlushPresentPropertyChanged;
            Location.PropertyChanged += OnLocationPropertyChanged;
            TransducerDepth.PropertyChanged += OnTransducerDepthPropertyChanged;
            Distance.PropertyChanged += OnDistancePropertyChanged;
            UserWaterDepth.PropertyChanged += OnUserWaterDepthPropertyChanged;
            VelocityCoefficientMethod.PropertyChanged += OnVelocityCoefficientMethodPropertyChanged;
            ChezysCoefficient.PropertyChanged += OnChezysCoefficientPropertyChanged;
            VelocityMethod.PropertyChanged += OnVelocityMethodPropertyChanged;

            // RecordGpsLocation is set only for a new station outside a template, so the worker
            // starts only in that case.
            if (RecordGpsLocation)
                NewStationUpdateGpsDistanceWorker();
        }
    }
}
