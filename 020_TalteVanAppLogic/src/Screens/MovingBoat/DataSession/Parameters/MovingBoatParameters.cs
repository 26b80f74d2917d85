/*
 * Builds the full set of parameters that can be shown, charted or exported for one moving-boat
 * measurement, as a read-only collection. Each parameter holds names, a group, an optional
 * measurement type for unit conversion, and a delegate that pulls a number, a text or a per-cell
 * profile out of a MovingBoatSampleModel. The constructor creates every parameter once, in a fixed
 * order. The stationary parameters are added to the collection only for a stationary summary. The
 * getter methods read the sample's processed results, raw data or station, convert SI values to
 * the current display unit, and fall back to NaN, null or an empty string when that data is
 * absent. A few getters read other parameters of this collection, so they rely on the constructor
 * having assigned those properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using CoordinateSystem = TalteVan.Framework.Data.CoordinateSystem;
using TrackReference = TalteVan.Framework.Data.TrackReference;
using DepthReference = TalteVan.Framework.Data.DepthReference;
using TalteVan.Framework.Utilities;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    /// <summary>
    /// The list passed to the base constructor starts empty. The constructor fills it through the
    /// protected Items list, so the collection order is the order of the Items.Add calls below.
    /// Callers can read the collection but cannot change it.
    /// </summary>
    public class MovingBoatParameters : ReadOnlyCollection<MovingBoatParameter>
    {
        #region Constructors

        /// <summary>
        /// Fixed at construction from the measurement's offset in hours, for example 2 gives two
        /// hours. A later change to that offset on the measurement is not seen by
        /// GetStringSampleTime.
        /// </summary>
        private readonly TimeSpan _dataCollectionUtcTimeOffset;

        /// <summary>
        /// Getters read the measurement configuration, the status window and the sample list
        /// through this property each time they run, so they reflect the state at the moment of the
        /// call rather than at construction.
        /// </summary>
        public MovingBoatDisplayDataModel DisplayData { get; }

	    /// <summary>
	    /// Builds every parameter in one pass. The local factory functions fix the parameter type
	    /// and the flags shared by each kind, so the Items.Add lines only supply names, a group, a
	    /// measurement type and the value delegate.
	    /// </summary>
	    public MovingBoatParameters(MovingBoatDisplayDataModel displayData)
            : base(new List<MovingBoatParameter>())
        {
            DisplayData = displayData;
            // TimeSpan.FromHours accepts fractional hours, so an offset of 5.5 becomes five hours
            // thirty minutes.
            _dataCollectionUtcTimeOffset = TimeSpan.FromHours(displayData.Measurement.DataCollectionUtcTimeOffset);
            // Must be created before any parameter, because every factory call below passes one of
            // its group members.
            Groups = new MovingBoatParameterGroups();

            // Every parameter is built once here. The stationary tab parameters are listed only for
            // a stationary summary, whose samples are stations; a few general parameters read the
            // station instead of the sample there.
            var isStationary = displayData.Measurement.IsStationarySummary;
            // Four beam names, so each per-beam parameter has four elements and its getter
            // receives element indexes 0 to 3.
            var beams = new[] { Lang.Common_Beam + " 1", Lang.Common_Beam + " 2", Lang.Common_Beam + " 3", Lang.Common_Beam + " 4" };
            // Two element names. Getters treat element 0 as the first coordinate and element 1 as
            // the second; GetDoubleUtm, for example, returns X for 0 and Y for any other index.
            var xy = new[] { Lang.Common_X, Lang.Common_Y };
            // Four component names for the velocity parameters. The element index picks a row of
            // the velocity arrays, so the order here must match the row order in those arrays.
            var components = new[] { Lang.Common_X, Lang.Common_Y, Lang.Common_Z, Lang.Common_Error };
            // Indexes 0 to MaxGpsRecordsPerSample minus 1. Each raw GPS parameter turns them into
            // element names with a GetString… method that only formats the index, so those
            // elements are named "0" to "9".
            var gpsRecords = Enumerable.Range(0, MaxGpsRecordsPerSample).ToArray();

            // Creates time-series parameters. It passes no colors and no cell screening, and
            // always sets the flag in the charts position. When isChartingOnly is set, it clears
            // the export flag and the two other flags that take !isChartingOnly, so the parameter
            // can be charted but is dropped elsewhere.
            MovingBoatParameter TimeSeries(string invariantName, string name, MovingBoatParameterGroup group, Measurement measurement,
                Func<MovingBoatSampleModel, int, double> getValue, IList<string> elementNames = null, bool isDiagnostic = false, bool isChartingOnly = false) =>
                new MovingBoatParameter(invariantName, name, group, MovingBoatParameterType.TimeSeries, measurement, null, elementNames, null, false,
                    !isChartingOnly, true, !isChartingOnly, !isChartingOnly, isDiagnostic, getValue);

            // Text parameters carry no measurement type, so no unit conversion applies. Their
            // getter receives a bool that asks for invariant text instead of the localized form.
            MovingBoatParameter Text(string invariantName, string name, MovingBoatParameterGroup group, MovingBoatTextParameterType textType,
                Func<MovingBoatSampleModel, bool, string> getText) =>
                new MovingBoatParameter(invariantName, name, group, MovingBoatParameterType.Text, textParameterType: textType, getTextParameterDisplayValueFunc: getText);

            // Forwards to BuildProfileParameter with no element colors and with charts always on;
            // isChartingOnly only turns the export flag off. A null elementNames stays null
            // through the null-conditional ToArray.
            MovingBoatParameter Profile(string invariantName, string name, MovingBoatParameterGroup group, Measurement measurement,
                Func<MovingBoatSampleModel, int, double[]> getCells, IList<string> elementNames = null, bool cellScreening = false, bool isDiagnostic = false, bool isChartingOnly = false) =>
                BuildProfileParameter(invariantName, name, group, measurement, elementNames?.ToArray(), null, cellScreening, true, !isChartingOnly, getCells, isDiagnostic);

            // General
            Items.Add(SampleNumber = Text(nameof(SampleNumber), Lang.Common_SampleNumber, Groups.General, MovingBoatTextParameterType.SampleNumber, isStationary ? GetStringStationNumber : (Func<MovingBoatSampleModel, bool, string>)GetStringSampleNumber));
            // Sample time is shown as local display time in 24-hour format; see
            // GetStringSampleTime for the offset.
            Items.Add(SampleTime = Text(nameof(SampleTime), Lang.Parameters_General_SampleTime, Groups.General, MovingBoatTextParameterType.SampleTime, GetStringSampleTime));
            // Seconds since the first sample plus one, so the first sample already shows one
            // second.
            Items.Add(TotalDuration = TimeSeries(nameof(TotalDuration), Lang.Parameters_General_TotalDuration, Groups.General, Measurements.TimeSpan, GetDoubleTotalDuration));
            // Text comes from the sample type's enum name, or its translation.
            Items.Add(SampleType = Text(nameof(SampleType), Lang.Parameters_General_SampleType, Groups.General, MovingBoatTextParameterType.SampleType, GetStringSampleType));
            // For a stationary summary both the label and the getter change: the row shows whether
            // the station is used, not whether bottom track is used.
            Items.Add(UseBottomTrack = Text(nameof(UseBottomTrack), isStationary ? Lang.Parameters_General_UseStation : Lang.Parameters_General_UseBottomTrack, Groups.General, MovingBoatTextParameterType.UseBottomTrack, isStationary ? GetStringStationType : (Func<MovingBoatSampleModel, bool, string>)GetStringUseBottomTrack));
            // Shows the one-based number of the disabled beam, or an empty text when no beam is
            // disabled.
            Items.Add(DisabledBeams = Text(nameof(DisabledBeams), Lang.Parameters_General_DisabledBeams, Groups.General, MovingBoatTextParameterType.DisabledBeams, GetStringDisabledBeams));
            // Diagnostic and without a measurement type, so the getter's integer step value is
            // charted as it is.
            Items.Add(Step = TimeSeries(nameof(Step), Lang.Parameters_General_Step, Groups.General, null, GetDoubleStep, isDiagnostic: true));

            // Compass and system
            Items.Add(Heading = TimeSeries(nameof(Heading), Lang.Parameters_System_Heading, Groups.Compass, Measurements.Angle, GetDoubleHeading));
            // Pitch, Roll and Heading read the compass block of the raw data and convert from
            // degrees to the angle display unit.
            Items.Add(Pitch = TimeSeries(nameof(Pitch), Lang.Parameters_System_Pitch, Groups.Compass, Measurements.Angle, GetDoublePitch));
            Items.Add(Roll = TimeSeries(nameof(Roll), Lang.Parameters_System_Roll, Groups.Compass, Measurements.Angle, GetDoubleRoll));
            // Magnetic error is treated as a fraction and shown with the fraction/percent
            // measurement type.
            Items.Add(MagneticError = TimeSeries(nameof(MagneticError), Lang.Parameters_Compass_MagneticError, Groups.Compass, Measurements.FractionPercent, GetDoubleMagneticError));
            // Voltage and temperature come from the raw sensor block.
            Items.Add(Voltage = TimeSeries(nameof(Voltage), Lang.Parameters_System_Voltage, Groups.System, Measurements.Voltage, GetDoubleVoltage));
            Items.Add(Temperature = TimeSeries(nameof(Temperature), Lang.Parameters_System_Temperature, Groups.System, Measurements.Temperature, GetDoubleTemperature));
            // Cell size and cell start come from the processed results and use the depth display
            // unit.
            Items.Add(CellSize = TimeSeries(nameof(CellSize), Lang.Parameters_System_CellSize, Groups.System, Measurements.Depth, GetDoubleCellSize));
            Items.Add(CellStart = TimeSeries(nameof(CellStart), Lang.Parameters_System_CellStart, Groups.System, Measurements.Depth, GetDoubleCellStart));

            // GPS
            Items.Add(NumberOfSatellites = TimeSeries(nameof(NumberOfSatellites), Lang.Parameters_Gps_NumberOfSatellites, Groups.Gps, null, GetDoubleNumberOfSatellites));
            // Fix quality, satellite count and HDOP have no measurement type, so their raw numbers
            // are shown as they are.
            Items.Add(FixQuality = TimeSeries(nameof(FixQuality), Lang.Parameters_Gps_FixQuality, Groups.Gps, null, GetDoubleFixQuality));
            Items.Add(Hdop = TimeSeries(nameof(Hdop), Lang.Parameters_Gps_Hdop, Groups.Gps, null, GetDoubleHdop));
            // Altitude and geoid height both use the distance display unit.
            Items.Add(Altitude = TimeSeries(nameof(Altitude), Lang.Parameters_Gps_Altitude, Groups.Gps, Measurements.Distance, GetDoubleAltitude));
            // The numeric latitude and longitude are the end-of-sample GPS position, converted
            // with the GPS position measurement type.
            Items.Add(Latitude = TimeSeries(nameof(Latitude), Lang.Parameters_Gps_Latitude, Groups.Gps, Measurements.GpsPosition, GetDoubleLatitude));
            Items.Add(Longitude = TimeSeries(nameof(Longitude), Lang.Parameters_Gps_Longitude, Groups.Gps, Measurements.GpsPosition, GetDoubleLongitude));
            // Same end-of-sample latitude as the numeric parameter, but as text in the format that
            // matches the GPS position display unit.
            Items.Add(LatitudeText = Text(nameof(LatitudeText), Lang.Parameters_Gps_Latitude, Groups.Gps, MovingBoatTextParameterType.LatitudeType, GetStringLatitudeText));
            Items.Add(LongitudeText = Text(nameof(LongitudeText), Lang.Parameters_Gps_Longitude, Groups.Gps, MovingBoatTextParameterType.LongitudeType, GetStringLongitudeText));
            // Taken from the processed spatial track, not from the raw GGA record.
            Items.Add(GpsUtc = TimeSeries(nameof(GpsUtc), Lang.Parameters_Gps_Utc, Groups.Gps, null, GetDoubleGpsUtc));
            Items.Add(GpsAge = TimeSeries(nameof(GpsAge), Lang.Parameters_Gps_Age, Groups.Gps, null, GetDoubleGpsAge));
            Items.Add(GpsGeoid = TimeSeries(nameof(GpsGeoid), Lang.Parameters_Gps_Geoid, Groups.Gps, Measurements.Distance, GetDoubleGpsGeoid));
            // Two elements, the end X and end Y of the spatial track in UTM, converted as
            // distances.
            Items.Add(Utm = TimeSeries(nameof(Utm), Lang.Parameters_Gps_Utm, Groups.Gps, Measurements.Distance, GetDoubleUtm, xy));
            // Diagnostic angle between the bottom-track and GGA end positions; see GetDoubleGcBc.
            Items.Add(GcBc = TimeSeries(nameof(GcBc), Lang.Parameters_Gps_GcBc, Groups.Gps, Measurements.Angle, GetDoubleGcBc, isDiagnostic: true));
            // Diagnostic ratio of bottom-track to GGA distance; see GetDoubleDbtDgps.
            Items.Add(DbtDgps = TimeSeries(nameof(DbtDgps), Lang.Parameters_Gps_DbtDgps, Groups.Gps, null, GetDoubleDbtDgps, isDiagnostic: true));
            // HDT heading, normalized into 0 to 360 degrees before conversion.
            Items.Add(HdtHeading = TimeSeries(nameof(HdtHeading), Lang.Parameters_Gps_HdtHeading, Groups.Gps, Measurements.Angle, GetDoubleGpsHdt));

            // Raw GPS records, one element per record of the sample
            Items.Add(GgaTimeStamp = TimeSeries(nameof(GgaTimeStamp), Lang.Parameters_RawGps_GgaTimeStamp, Groups.RawGps, null, GetDoubleGga, gpsRecords.Select(GetStringGgaTimeStamp).ToArray()));
            // Each raw GPS parameter has one element per GPS record of the sample, up to
            // MaxGpsRecordsPerSample. A sample with fewer records yields NaN for the missing
            // elements.
            Items.Add(GgaLatitude = TimeSeries(nameof(GgaLatitude), Lang.Parameters_RawGps_GgaLatitude, Groups.RawGps, null, GetDoubleGgaLatitude, gpsRecords.Select(GetStringGgaLatitude).ToArray()));
            Items.Add(GgaLongitude = TimeSeries(nameof(GgaLongitude), Lang.Parameters_RawGps_GgaLongitude, Groups.RawGps, null, GetDoubleGgaLongitude, gpsRecords.Select(GetStringGgaLongitude).ToArray()));
            Items.Add(GgaQuality = TimeSeries(nameof(GgaQuality), Lang.Parameters_RawGps_GgaQuality, Groups.RawGps, null, GetDoubleGgaQuality, gpsRecords.Select(GetStringGgaQuality).ToArray()));
            Items.Add(GgaAltitude = TimeSeries(nameof(GgaAltitude), Lang.Parameters_RawGps_GgaAltitude, Groups.RawGps, null, GetDoubleGgaAltitude, gpsRecords.Select(GetStringGgaAltitude).ToArray()));
            Items.Add(GgaUtc = TimeSeries(nameof(GgaUtc), Lang.Parameters_RawGps_GgaUtc, Groups.RawGps, null, GetDoubleGgaUtc, gpsRecords.Select(GetStringGgaUtc).ToArray()));
            // The VTG parameters use the same record list as the GGA ones; a record supplies both
            // sentence kinds.
            Items.Add(VtgTimeStamp = TimeSeries(nameof(VtgTimeStamp), Lang.Parameters_RawGps_VtgTimeStamp, Groups.RawGps, null, GetDoubleVtgTimeStamp, gpsRecords.Select(GetStringVtgTimeStamp).ToArray()));
            Items.Add(VtgTmgTrue = TimeSeries(nameof(VtgTmgTrue), Lang.Parameters_RawGps_VtgTmgTrue, Groups.RawGps, null, GetDoubleVtmTmgTrue, gpsRecords.Select(GetStringVtgTmgTrue).ToArray()));
            Items.Add(VtgTmgMag = TimeSeries(nameof(VtgTmgMag), Lang.Parameters_RawGps_VtgTmgMag, Groups.RawGps, null, GetDoubleVtmTmgMag, gpsRecords.Select(GetStringVtgTmgMag).ToArray()));
            Items.Add(VtgSogMps = TimeSeries(nameof(VtgSogMps), Lang.Parameters_RawGps_VtgSogMps, Groups.RawGps, null, GetDoubleVtmSpeed, gpsRecords.Select(GetStringVtgSpeed).ToArray()));
            Items.Add(VtgMode = TimeSeries(nameof(VtgMode), Lang.Parameters_RawGps_VtgMode, Groups.RawGps, null, GetDoubleVtmMode, gpsRecords.Select(GetStringVtgMode).ToArray()));
            // All raw GPS sentences of the sample, joined into one text with CRLF line breaks.
            Items.Add(RawGpsStrings = Text(nameof(RawGpsStrings), Lang.Parameters_RawGps_RawGpsStrings, Groups.RawGps, MovingBoatTextParameterType.RawGpsStrings, GetStringRawGpsString));

            // Discharge
            Items.Add(TotalDischarge = TimeSeries(nameof(TotalDischarge), Lang.Parameters_Summary_TotalDischarge, Groups.Summary, Measurements.Discharge, isStationary ? GetDoubleStationTotalDischarge : (Func<MovingBoatSampleModel, int, double>)GetDoubleTotalDischarge));
            // The top, bottom, middle, left and right parts read matching fields of the
            // accumulated discharge and share the discharge display unit.
            Items.Add(TopDischarge = TimeSeries(nameof(TopDischarge), Lang.Parameters_Summary_TopDischarge, Groups.Summary, Measurements.Discharge, GetDoubleTopDischarge));
            Items.Add(BottomDischarge = TimeSeries(nameof(BottomDischarge), Lang.Parameters_Summary_BottomDischarge, Groups.Summary, Measurements.Discharge, GetDoubleBottomDischarge));
            Items.Add(MiddleDischarge = TimeSeries(nameof(MiddleDischarge), Lang.Parameters_Summary_MiddleDischarge, Groups.Summary, Measurements.Discharge, GetDoubleMiddleDischarge));
            Items.Add(LeftDischarge = TimeSeries(nameof(LeftDischarge), Lang.Parameters_Summary_LeftDischarge, Groups.Summary, Measurements.Discharge, GetDoubleLeftDischarge));
            Items.Add(RightDischarge = TimeSeries(nameof(RightDischarge), Lang.Parameters_Summary_RightDischarge, Groups.Summary, Measurements.Discharge, GetDoubleRightDischarge));
            // A per-cell discharge profile; cell screening can blank cells outside the valid range
            // or masked cells.
            Items.Add(DischargePerCell = Profile(nameof(DischargePerCell), Lang.Parameters_Summary_DischargePerCell, Groups.Summary, Measurements.Discharge, GetTotalQParameterData, cellScreening: true));
            // The count of valid cells from the extrapolation results, shown without units.
            Items.Add(Cells = TimeSeries(nameof(Cells), Lang.Parameters_Summary_Cells, Groups.Summary, null, GetDoubleCells));
            // Diagnostic value: cell water speed divided by mean bottom-track contrast; see
            // GetMovingBedTestProbability.
            Items.Add(MovingBedProbability = TimeSeries(nameof(MovingBedProbability), Lang.Parameters_Summary_MovingBedProbability, Groups.Summary, null, GetMovingBedTestProbability, isDiagnostic: true));
            // Resolves to the instance GetDepth overload, which returns the full water depth and
            // not the cell-limited depth of the static overload. A stationary summary shows the
            // station depth instead.
            Items.Add(Depth = TimeSeries(nameof(Depth), Lang.Parameters_Summary_Depth, Groups.Summary, Measurements.Depth, isStationary ? GetStationDepth : (Func<MovingBoatSampleModel, int, double>)GetDepth));
            // Bearing of the sample's start-to-end displacement, in 0 to 360 degrees.
            Items.Add(BoatDirection = TimeSeries(nameof(BoatDirection), Lang.Parameters_Summary_BoatDirection, Groups.Summary, Measurements.Angle, GetBoatDirection));
            Items.Add(MeanDirection = TimeSeries(nameof(MeanDirection), Lang.Parameters_Summary_MeanDirection, Groups.Summary, Measurements.Angle, GetMeanDirection));
            Items.Add(BoatSpeed = TimeSeries(nameof(BoatSpeed), Lang.Parameters_Summary_BoatSpeed, Groups.Summary, Measurements.WaterSpeed, GetDoubleBoatSpeed));
            // Ratio taken from the quality results, with no unit conversion.
            Items.Add(BoatWaterSpeedRatio = TimeSeries(nameof(BoatWaterSpeedRatio), Lang.Parameters_Summary_BoatWaterSpeedRatio, Groups.Summary, null, GetBoatWaterSpeedRatio));
            Items.Add(MeanSpeed = TimeSeries(nameof(MeanSpeed), Lang.Parameters_Summary_MeanSpeed, Groups.Summary, Measurements.WaterSpeed, GetMeanSpeed));
            // Two elements; each picks one component of the spatial-track velocity.
            Items.Add(BoatVelocity = TimeSeries(nameof(BoatVelocity), Lang.Parameters_Summary_BoatVelocity, Groups.Summary, Measurements.WaterSpeed, GetDoubleBoatVelocity, xy));
            Items.Add(MeanVelocity = TimeSeries(nameof(MeanVelocity), Lang.Parameters_Summary_MeanVelocity, Groups.Summary, Measurements.WaterSpeed, GetDoubleMeanVelocity, xy));
            Items.Add(TrackXy = TimeSeries(nameof(TrackXy), Lang.Parameters_Summary_TrackXy, Groups.Summary, Measurements.Distance, GetDoubleTrackXy, xy));
            // For a stationary summary this row becomes the station location, with the Location
            // label.
            Items.Add(TrackDistance = TimeSeries(nameof(TrackDistance), isStationary ? Lang.Common_Location : Lang.Parameters_Summary_TrackDistance, Groups.Summary, Measurements.Distance, isStationary ? GetStationLocation : (Func<MovingBoatSampleModel, int, double>)GetDoubleTrackDistance));
            // Distance made good from the spatial track.
            Items.Add(Dmg = TimeSeries(nameof(Dmg), Lang.Parameters_Summary_Dmg, Groups.Summary, Measurements.Distance, GetDmg));

            // Bottom track
            Items.Add(VerticalBeamRange = TimeSeries(nameof(VerticalBeamRange), Lang.Parameters_BottomTrack_VerticalBeamRange, Groups.BottomTrack, Measurements.Depth, GetBoatBeamVertTrackRange));
            // Bottom-track depth plus sensor depth, or NaN when the bottom-track depth is
            // effectively zero.
            Items.Add(BottomTrackRange = TimeSeries(nameof(BottomTrackRange), Lang.Parameters_BottomTrack_BottomTrackRange, Groups.BottomTrack, Measurements.Depth, GetBoatBeamBTTrackRange));
            // Per-beam bottom-track range plus sensor depth; four elements named by beam.
            Items.Add(BottomTrackBeamRange = TimeSeries(nameof(BottomTrackBeamRange), Lang.Parameters_BottomTrack_BottomTrackBeamRange, Groups.BottomTrack, Measurements.Depth, GetBottomTrackRange, beams));
            // Five elements: the four beam names followed by the vertical-beam label. The getter
            // sends the first four to BottomTrackBeamRange and the fifth to VerticalBeamRange.
            Items.Add(AllBeamsBeamRange = TimeSeries(nameof(AllBeamsBeamRange), Lang.Parameters_BottomTrack_AllBeamsBeamRange, Groups.BottomTrack, Measurements.Depth, GetDoubleAllBeamsBeamRange, beams.Concat(new[] { Lang.Parameters_BottomTrack_DepthReferenceType_Vb }).ToArray()));
            // Mean contrast over the beams; the per-beam and strength variants below are
            // diagnostic.
            Items.Add(BottomTrackContrast = TimeSeries(nameof(BottomTrackContrast), Lang.Parameters_BottomTrack_BottomTrackContrast, Groups.BottomTrack, Measurements.Snr, GetBottomTrackBTContrast));
            Items.Add(BottomTrackBeamContrast = TimeSeries(nameof(BottomTrackBeamContrast), Lang.Parameters_BottomTrack_BottomTrackBeamContrast, Groups.BottomTrack, Measurements.Snr, GetBottomTrackContrast, beams, isDiagnostic: true));
            Items.Add(BottomTrackStrength = TimeSeries(nameof(BottomTrackStrength), Lang.Parameters_BottomTrack_BottomTrackStrength, Groups.BottomTrack, Measurements.Snr, GetBottomTrackBtStrength, isDiagnostic: true));
            Items.Add(BottomTrackBeamStrength = TimeSeries(nameof(BottomTrackBeamStrength), Lang.Parameters_BottomTrack_BottomTrackBeamStrength, Groups.BottomTrack, Measurements.Snr, GetBottomTrackStrength, beams, isDiagnostic: true));
            // Reads the configured coordinate system on each call into a local and passes it by
            // ref. GetDoubleBottomVelocityComponent can then replace it for a stationary station
            // without changing the configuration.
            Items.Add(BottomVelocity = TimeSeries(nameof(BottomVelocity), Lang.Parameters_BottomTrack_BottomVelocity, Groups.BottomTrack, Measurements.WaterSpeed, (s, e) =>
            {
                var coordinateSystem = DisplayData.Measurement.TransectSetup.SystemConfiguration.CoordinateSystem;
                return GetDoubleBottomVelocityComponent(s, e, ref coordinateSystem);
            }, components));
            // Frequency of the bottom-track beam set, in the frequency display unit.
            Items.Add(BottomTrackFrequency = TimeSeries(nameof(BottomTrackFrequency), Lang.Parameters_BottomTrack_BottomTrackFrequency, Groups.BottomTrack, Measurements.Frequency, GetDoubleBottomTrackFrequency));
            // The three text parameters describe which source the sample actually used, worked out
            // from the configuration and the status window; see GetTrackReference and
            // GetDepthReference.
            Items.Add(TrackReferenceText = Text(nameof(TrackReferenceText), Lang.Parameters_BottomTrack_TrackReference, Groups.BottomTrack, MovingBoatTextParameterType.TrackReferenceType, TrackReferenceToString));
            Items.Add(DepthReferenceText = Text(nameof(DepthReferenceText), Lang.Parameters_BottomTrack_DepthReference, Groups.BottomTrack, MovingBoatTextParameterType.DepthReferenceType, DepthReferenceToString));
            Items.Add(BottomTrackPingTypeText = Text(nameof(BottomTrackPingTypeText), Lang.Parameters_BottomTrack_PingType, Groups.BottomTrack, MovingBoatTextParameterType.BottomTrackPingType, TrackReferenceTypeToString));

            // Water track
            Items.Add(SpeedInLastCell = TimeSeries(nameof(SpeedInLastCell), Lang.Parameters_WaterTrack_SpeedInLastCell, Groups.WaterTrack, Measurements.WaterSpeed, GetBottomVelocity));
            // Speed, direction and the velocity components are per-cell profiles with cell
            // screening enabled.
            Items.Add(Speed = Profile(nameof(Speed), Lang.Parameters_WaterTrack_Speed, Groups.WaterTrack, Measurements.WaterSpeed, GetSpeedParameterData, cellScreening: true));
            Items.Add(Direction = Profile(nameof(Direction), Lang.Parameters_WaterTrack_Direction, Groups.WaterTrack, Measurements.Angle, GetDirectionParameterData, cellScreening: true));
            Items.Add(ProfileVelocity = Profile(nameof(ProfileVelocity), Lang.Parameters_WaterTrack_ProfileVelocity, Groups.WaterTrack, Measurements.WaterSpeed, GetProfileVelocityParameterData, components, cellScreening: true));
            // Per-beam amplitude profile. The whole chain is null-conditional, so a sample with no
            // river data gives a null cell array. Snr parameters also get no first or last valid
            // cell index in BuildProfileParameter.
            Items.Add(Snr = Profile(nameof(Snr), Lang.Parameters_WaterTrack_Snr, Groups.WaterTrack, Measurements.Snr, (s, e) => s.RiverData?.RiverMoving.PResult.Amplitude[e].Select(v => Measurements.Snr.ConvertToDisplayUnit(v)).ToArray(), beams));
            // Per-beam velocity standard deviation from the processed results, converted as water
            // speed; diagnostic only.
            Items.Add(VelocityStandardDeviation = Profile(nameof(VelocityStandardDeviation), Lang.Parameters_WaterTrack_VelocityStandardDeviation, Groups.WaterTrack, Measurements.WaterSpeed, (s, e) => s.RiverData?.RiverMoving.PResult.VelocityStandardDeviation[e].Select(v => Measurements.WaterSpeed.ConvertToDisplayUnit(v)).ToArray(), beams, isDiagnostic: true));
            // Reads the expected standard deviation from the raw river sample's profile beams
            // instead of the processed results.
            Items.Add(VelocityExpectedStandardDeviation = Profile(nameof(VelocityExpectedStandardDeviation), Lang.Parameters_WaterTrack_VelocityExpectedStandardDeviation, Groups.WaterTrack, Measurements.WaterSpeed, (s, e) => s.GetRiverSample()?.ProfileBeams[e].CellVelocityExpectedStdDev.Select(v => Measurements.WaterSpeed.ConvertToDisplayUnit(v)).ToArray(), beams, isDiagnostic: true));
            // No measurement type, so correlation values are passed on without conversion.
            Items.Add(Correlation = Profile(nameof(Correlation), Lang.Parameters_WaterTrack_Correlation, Groups.WaterTrack, null, (s, e) => s.RiverData?.RiverMoving.PResult.VelocityCorrelation[e], beams, isDiagnostic: true));
            // Water-track frequency returns NaN when the sample has no river data; see
            // GetDoubleWaterTrackFrequency.
            Items.Add(WaterTrackFrequency = TimeSeries(nameof(WaterTrackFrequency), Lang.Parameters_WaterTrack_WaterTrackFrequency, Groups.WaterTrack, Measurements.Frequency, GetDoubleWaterTrackFrequency));
            // The same profiling type as a number, for charts, and as text below.
            Items.Add(WaterProfilingTypeNumber = TimeSeries(nameof(WaterProfilingTypeNumber), Lang.Parameters_WaterTrack_WaterProfilingType, Groups.WaterTrack, null, GetDoubleProfileType));
            Items.Add(WaterProfilingTypeText = Text(nameof(WaterProfilingTypeText), Lang.Parameters_WaterTrack_WaterProfilingType, Groups.WaterTrack, MovingBoatTextParameterType.WaterProfilingType, ProfileTypeToString));

            // Stationary stations
            StationaryStationType = Text(nameof(StationaryStationType), Lang.Common_Stationary_StationType, Groups.Summary, MovingBoatTextParameterType.SampleType, GetStringSampleStationType);
            // All stationary parameters are built for every measurement so their properties are
            // always set. Getters such as GetDoubleStationTrueVelocity read
            // StationaryNormalVelocityTimeSeries and StationaryMeanFlowAngle directly.
            StationaryStationDischarge = TimeSeries(nameof(StationaryStationDischarge), Lang.Parameters_Stationary_StationDischarge, Groups.Summary, Measurements.Discharge, GetDoubleSampleStationDischarge);
            StationaryNormalVelocityProfile = Profile(nameof(StationaryNormalVelocityProfile), Lang.Parameters_Stationary_NormalVelocity, Groups.Summary, Measurements.WaterSpeed, GetNormalVelocityProfileData);
            StationaryMeanFlowAngle = TimeSeries(nameof(StationaryMeanFlowAngle), Lang.Parameters_Stationary_MeanFlowAngle, Groups.Summary, Measurements.Angle, GetDoubleMeanFlowAngle);
            // Charting-only: kept in charts but left out of export; it charts the rotated mean
            // velocity components.
            StationaryTrueVelocityForChartingOnly = TimeSeries(nameof(StationaryTrueVelocityForChartingOnly), Lang.Parameters_Stationary_TrueVelocity, Groups.Summary, Measurements.WaterSpeed, GetDoubleTrueVelocityForCharting, xy, isChartingOnly: true);
            StationaryPercentMeasured = TimeSeries(nameof(StationaryPercentMeasured), Lang.Parameters_Summary_PercentMeasured, Groups.Summary, Measurements.FractionPercent, GetDoubleStationPercentMeasured);
            StationaryPercentDischarge = TimeSeries(nameof(StationaryPercentDischarge), Lang.Parameters_Stationary_PercentDischarge, Groups.Summary, Measurements.FractionPercent, GetDoubleStationPercentDischarge);
            // A profile with a single cell holding the station's percent discharge, so it can be
            // drawn with the profile charts; charting-only.
            StationaryPercentDischargeAsProfileParameterForChartingOnly = Profile(nameof(StationaryPercentDischargeAsProfileParameterForChartingOnly), Lang.Parameters_Stationary_PercentDischarge, Groups.Summary, Measurements.FractionPercent, GetPercentDischargeProfileData, isChartingOnly: true);
            // Uses GetBoatSpeed, which returns the station mean speed from the station results.
            StationaryNormalVelocityTimeSeries = TimeSeries(nameof(StationaryNormalVelocityTimeSeries), Lang.Parameters_Stationary_MeanNormalVelocity, Groups.Summary, Measurements.WaterSpeed, GetBoatSpeed);
            // Labeled as true velocity, with two elements computed from the normal velocity and
            // the mean flow angle.
            NormalVelocity = TimeSeries(nameof(NormalVelocity), Lang.Parameters_Stationary_TrueVelocity, Groups.Summary, Measurements.WaterSpeed, GetDoubleStationTrueVelocity, xy);
            StationaryBoatSpeed = TimeSeries(nameof(StationaryBoatSpeed), Lang.Parameters_Summary_BoatSpeed, Groups.Summary, Measurements.WaterSpeed, GetDoubleBoatStationSpeed);
            StationaryBoatWaterSpeedRatio = TimeSeries(nameof(StationaryBoatWaterSpeedRatio), Lang.Parameters_Summary_BoatWaterSpeedRatio, Groups.Summary, null, GetDoubleWaterStationWaterTrackWaterSpeedRatio);
            StationaryArea = TimeSeries(nameof(StationaryArea), Lang.Parameters_Summary_Area, Groups.Summary, Measurements.Area, GetStationArea);
            // The averaging interval is returned as stored, without a display-unit conversion.
            StationaryAveragingTime = TimeSeries(nameof(StationaryAveragingTime), Lang.Common_Stationary_AveragingTime, Groups.Summary, Measurements.TimeSpan, GetStationAveragingTime);
            StationaryVelocityCorrectionFactor = Text(nameof(StationaryVelocityCorrectionFactor), Lang.Common_Stationary_VelocityCorrectionFactor, Groups.Summary, MovingBoatTextParameterType.VelocityCorrectionFactor, GetStringSampleVelocityCorrection);
            StationaryVelocityMethod = Text(nameof(StationaryVelocityMethod), Lang.Parameters_Stationary_VelocityMethod, Groups.Summary, MovingBoatTextParameterType.VelocityMethod, GetStringSampleVelocityMethod);
            StationaryFlowAngleCorrection = Text(nameof(StationaryFlowAngleCorrection), Lang.Parameters_Stationary_FlowAngleCorrection, Groups.Summary, MovingBoatTextParameterType.FlowAngleCorrection, GetStringSampleFlowAngleCorrection);
            StationaryStationSamples = Text(nameof(StationaryStationSamples), Lang.Parameters_Stationary_StationSamples, Groups.Summary, MovingBoatTextParameterType.StationSamples, GetStationSamples);
            // For a stationary summary these parameters are appended after all general ones, in
            // this array's order. Otherwise they stay out of the collection but are still
            // reachable through their properties.
            if (isStationary)
            {
                foreach (var stationaryParameter in new[] { StationaryStationType, StationaryStationDischarge, StationaryNormalVelocityProfile, StationaryMeanFlowAngle,
                    StationaryTrueVelocityForChartingOnly, StationaryPercentMeasured, StationaryPercentDischarge, StationaryPercentDischargeAsProfileParameterForChartingOnly,
                    StationaryNormalVelocityTimeSeries, NormalVelocity, StationaryBoatSpeed, StationaryBoatWaterSpeedRatio, StationaryArea, StationaryAveragingTime,
                    StationaryVelocityCorrectionFactor, StationaryVelocityMethod, StationaryFlowAngleCorrection, StationaryStationSamples })
                    Items.Add(stationaryParameter);
            }
        }

        /// <summary>
        /// Number of elements of the raw GPS record parameters; records past this count are not shown.
        /// </summary>
        private const int MaxGpsRecordsPerSample = 10;

        /// <summary>
        /// Returns null when the sample has no river data, no raw sample or no record list, or when
        /// element is past the end of the list. Callers turn that null into NaN.
        /// </summary>
        private static GpsCombinedDataRecord GetGpsRecord(MovingBoatSampleModel sample, int element)
        {
            var records = sample.RiverData?.RawDataSample?.GpsRecords;
            return records != null && element < records.Count ? records[element] : null;
        }

        #endregion

        #region Settings

        /// <summary>
        /// Created in the constructor before any parameter, because each parameter is given one of
        /// its groups.
        /// </summary>
        public MovingBoatParameterGroups Groups { get; }

        /// <summary>
        /// True only when the coordinate is at least 0.001 away from zero, so 0.0005 counts as
        /// invalid. A null coordinate makes both lifted comparisons false and also counts as
        /// invalid.
        /// </summary>
        private static bool IsValidLatLon(double? coordinate)
        {
            return (coordinate <= -0.001) || (coordinate >= 0.001);
        }

		#endregion

		#region General Sample Tab Parameters

	    public MovingBoatParameter SampleNumber { get; }
        public MovingBoatParameter SampleTime { get; }
        public MovingBoatParameter TotalDuration { get; }
        public MovingBoatParameter SampleType { get; }
        public MovingBoatParameter UseBottomTrack { get; }
        public MovingBoatParameter DisabledBeams { get; }
        public MovingBoatParameter MinimumPitch { get; }
        public MovingBoatParameter MaximumPitch { get; }
        public MovingBoatParameter MinimumRoll { get; }
        public MovingBoatParameter MaximumRoll { get; }
        public MovingBoatParameter Voltage { get; }
        public MovingBoatParameter Temperature { get; }
        public MovingBoatParameter Snr { get; }
        public MovingBoatParameter Roll { get; }
        public MovingBoatParameter Pitch { get; }
        public MovingBoatParameter CellSize { get; }
        public MovingBoatParameter CellStart { get; }
        public MovingBoatParameter Step { get; }
        public MovingBoatParameter Heading { get; }
        public MovingBoatParameter MagneticError { get; }
        public MovingBoatParameter NumberOfSatellites { get; }
        public MovingBoatParameter FixQuality { get; }
        public MovingBoatParameter Hdop { get; }
        public MovingBoatParameter Altitude { get; }
        public MovingBoatParameter Latitude { get; }
        public MovingBoatParameter Longitude { get; }
        public MovingBoatParameter LatitudeText { get; }
        public MovingBoatParameter LongitudeText { get; }
        public MovingBoatParameter GpsUtc { get; }
        public MovingBoatParameter GpsAge { get; }
        public MovingBoatParameter GpsGeoid { get; }
        public MovingBoatParameter Utm { get; }
        public MovingBoatParameter GcBc { get; }
        public MovingBoatParameter DbtDgps { get; }
        public MovingBoatParameter HdtHeading { get; }
        public MovingBoatParameter GgaTimeStamp { get; }
        public MovingBoatParameter GgaLatitude { get; }
        public MovingBoatParameter GgaLongitude { get; }
        public MovingBoatParameter GgaQuality { get; }
        public MovingBoatParameter GgaAltitude { get; }
        public MovingBoatParameter GgaUtc { get; }
        public MovingBoatParameter VtgTimeStamp { get; }
        public MovingBoatParameter VtgTmgTrue { get; }
        public MovingBoatParameter VtgTmgMag { get; }
        public MovingBoatParameter VtgSogMps { get; }
        public MovingBoatParameter VtgMode { get; }
        public MovingBoatParameter RawGpsStrings { get; }

        #endregion

        #region Discharge Tab Parameters

        public MovingBoatParameter TotalDischarge { get; }
        public MovingBoatParameter TopDischarge { get; }
        public MovingBoatParameter BottomDischarge { get; }
        public MovingBoatParameter MiddleDischarge { get; }
        public MovingBoatParameter LeftDischarge { get; }
        public MovingBoatParameter RightDischarge { get; }
        public MovingBoatParameter DischargePerCell { get; }
        public MovingBoatParameter Cells { get; }
        public MovingBoatParameter MovingBedProbability { get; }
        public MovingBoatParameter Depth { get; }
        public MovingBoatParameter BoatDirection { get; }
        public MovingBoatParameter MeanDirection { get; }
        public MovingBoatParameter BoatSpeed { get; }
        public MovingBoatParameter BoatWaterSpeedRatio { get; }
        public MovingBoatParameter MeanSpeed { get; }
        public MovingBoatParameter BoatVelocity { get; }
        public MovingBoatParameter MeanVelocity { get; }
        public MovingBoatParameter TrackXy { get; }
        public MovingBoatParameter TrackDistance { get; }
        public MovingBoatParameter Dmg { get; }

        #endregion

        #region Boat Distance Tab Parameters

        public MovingBoatParameter AllBeamsBeamRange { get; }
        public MovingBoatParameter VerticalBeamRange { get; }
        public MovingBoatParameter BottomTrackRange { get; }
        public MovingBoatParameter BottomTrackBeamRange { get; }
        public MovingBoatParameter BottomTrackContrast { get; }
        public MovingBoatParameter BottomTrackBeamContrast { get; }
        public MovingBoatParameter BottomTrackStrength { get; }
        public MovingBoatParameter BottomTrackBeamStrength { get; }
        public MovingBoatParameter BottomVelocity { get; }
        public MovingBoatParameter BottomTrackFrequency { get; }

        public MovingBoatParameter TrackReferenceText { get; }
        public MovingBoatParameter DepthReferenceText { get; }
        public MovingBoatParameter BottomTrackPingTypeText { get; }

        #endregion

        #region Water Track Tab Parameters

        public MovingBoatParameter SpeedInLastCell { get; }
        public MovingBoatParameter Speed { get; }
        public MovingBoatParameter Direction { get; }
        public MovingBoatParameter ProfileVelocity { get; }
        public MovingBoatParameter VelocityStandardDeviation { get; }
        public MovingBoatParameter VelocityExpectedStandardDeviation { get; }
        public MovingBoatParameter Correlation { get; }
        public MovingBoatParameter WaterTrackFrequency { get; }
        public MovingBoatParameter WaterProfilingTypeNumber { get; }
        public MovingBoatParameter WaterProfilingTypeText { get; }

        #endregion

        #region Stationary Tab Parameters

        public MovingBoatParameter StationaryStationType { get; }
        public MovingBoatParameter StationaryStationDischarge { get; }
        public MovingBoatParameter StationaryNormalVelocityProfile { get; }
        public MovingBoatParameter StationaryMeanFlowAngle { get; }
        public MovingBoatParameter StationaryTrueVelocityForChartingOnly { get; }
        public MovingBoatParameter StationaryPercentMeasured { get; }
        public MovingBoatParameter StationaryPercentDischarge { get; }
        public MovingBoatParameter StationaryPercentDischargeAsProfileParameterForChartingOnly { get; }
        public MovingBoatParameter StationaryNormalVelocityTimeSeries { get; }
        public MovingBoatParameter NormalVelocity { get; }
        public MovingBoatParameter StationaryBoatSpeed { get; }
        public MovingBoatParameter StationaryBoatWaterSpeedRatio { get; }
        public MovingBoatParameter StationaryArea { get; }
        public MovingBoatParameter StationaryAveragingTime { get; }
        public MovingBoatParameter StationaryVelocityCorrectionFactor { get; }
        public MovingBoatParameter StationaryVelocityMethod { get; }
        public MovingBoatParameter StationaryFlowAngleCorrection { get; }
        public MovingBoatParameter StationaryStationSamples { get; }

        #endregion

        #region Reuseable Methods

		/// <summary>
		/// Limits the water depth to the bottom of the last good cell: cell start plus (last good
		/// index + 1) times cell size. For example, water depth 5.0 m, start 0.5 m, last good index
		/// 7 and size 0.25 m give min(5.0, 2.5) = 2.5 m. BuildProfileParameter passes this as the
		/// profile's depth.
		/// </summary>
		internal static double GetDepth(MovingBoatSampleModel sampleModel)
        {
            if (sampleModel.RiverData == null)
            {
                return double.NaN;
            }

            return Measurements.Depth.ConvertToDisplayUnit(Math.Min(sampleModel.RiverData.RiverMoving.PResult.WaterDepthInM, sampleModel.RiverData.RiverMoving.PResult.CellStartInM + ((sampleModel.RiverData.RiverMoving.PResult.Extrapolation.LastGoodCellIndex + 1) * sampleModel.RiverData.RiverMoving.PResult.CellSizeInM)));
        }

        /// <summary>
        /// Averages the bottom-track contrast over the beams and returns NaN when there is no river
        /// data. The result is not converted, so callers apply the Snr conversion themselves.
        /// </summary>
        internal static double GetSampleSnr(MovingBoatSampleModel sampleModel)
        {
            var measurementSystemData = sampleModel.RiverData;

            if (measurementSystemData == null)
            {
                return double.NaN;
            }

            // An identity mapping, so the average is of the raw contrast values.
            Func<double, double> getSnrValue = (double v) => v;
            return measurementSystemData.RawDataSample.Bt.Contrast.Select(v => getSnrValue(v)).Average();
        }

        /// <summary>
        /// Returns the horizontal speed of the cell at the last good cell index, in m/s without
        /// unit conversion. It is NaN when there are no processed results, and 0 when that index is
        /// 0, not below the cell count, or masked.
        /// </summary>
        internal static double GetSampleModelWaterSpeedAtCellOne(MovingBoatSampleModel sampleModel)
        {
            var speed = 0.0;

            var procResults = sampleModel.RiverData?.RiverMoving.PResult;

            if (procResults == null)
            {
                return double.NaN;
            }

            var ens = procResults.Extrapolation.LastGoodCellIndex;
            var cells = procResults.NumberOfCells;

            // Index 0 and masked cells are excluded here, and so is any index at or past the cell
            // count, which keeps the velocity array reads within range.
            if (ens > 0 && ens < cells && procResults.VelocityMask[ens] == 0)
            {
                double vx = procResults.VelocityInMs[0][ens];
                double vy = procResults.VelocityInMs[1][ens];

                // Only the first two velocity rows are used; for example 0.3 and 0.4 m/s give 0.5
                // m/s.
                speed = Math.Sqrt((vx * vx) + (vy * vy));
            }

            return speed;
        }

        /// <summary>
        /// Returns null when the sample has no river data. Invariant text is the enum member name;
        /// otherwise the translated name.
        /// </summary>
        internal static string ProfileTypeToString(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var profileType = sample.RiverData?.RawDataSample.Adp.ProfileType;

            if (profileType == null)
            {
                return null;
            }

            if (returnInvariantText)
            {
                return profileType.Value.ToString();
            }

            return profileType.Value.Translate();
        }

        /// <summary>
        /// Same pattern as ProfileTypeToString, for the bottom-track ping type.
        /// </summary>
        internal static string TrackReferenceTypeToString(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var pingType = sample.RiverData?.RawDataSample.Bt.PingType;

            if (pingType == null)
            {
                return null;
            }

            if (returnInvariantText)
            {
                return pingType.Value.ToString();
            }

            return pingType.Value.Translate();
        }

		private enum ProfileType
		{
			Unknown = 0,
			Ic = 1,
			Hd = 2
		}

		/// <summary>
		/// Values are whole MHz and are compared against the beam-set frequency after conversion to
		/// MHz and truncation to int.
		/// </summary>
		private enum Frequency
		{
			Frequency3Mhz = 3,
			Frequency1Mhz = 1,
		}

		/// <summary>
		/// Result of GetTrackReference. Invalid is the default when no rule matches.
		/// </summary>
		private enum TrackReferenceType
		{
			Invalid = 0,
			TrackReferenceType3Mhz = 1,
			TrackReferenceType1Mhz = 2,
			TrackReferenceTypeGga = 3,
			TrackReferenceTypeVtg = 4,
			TrackReferenceTypeSystem = 5
		}

		/// <summary>
		/// Result of GetDepthReference. Invalid is the default when no rule matches.
		/// </summary>
		private enum DepthReferenceType
		{
			Invalid = 0,
			DepthReferenceTypeVb = 1,
			DepthReferenceType3Mhz = 2,
			DepthReferenceType1Mhz = 3
		}

		/// <summary>
		/// Decides which source supplied the sample's depth. With vertical beam configured, a
		/// vertical-beam depth status wins and a valid bottom track is the fallback. With bottom
		/// track configured, the order is reversed. Any other configured reference leaves Invalid.
		/// </summary>
		private DepthReferenceType GetDepthReference(MovingBoatSampleModel sample)
		{
			var depthReferenceType = DepthReferenceType.Invalid;
			// Beam-set frequency divided by 1,000,000, so Hz become MHz. A sample with no river
			// data uses beam set 0, and missing session info gives NaN.
			var frequency = DisplayData.Measurement.AdcpSessionInfo?.RiverSystem.BeamSetFrequencies[sample.RiverData?.RawDataSample.Bt.BeamSetId ?? 0] / 1000000 ?? double.NaN;
			var depthReference = DisplayData.Measurement.TransectSetup.SystemConfiguration.DepthReference;

			// Both statuses come from the shared status window, so both text parameters follow the
			// same validity rules as the status display.
			var depthStatus = DisplayData.StatusWindow.GetDepthStatus(sample);
			var bottomStatus = DisplayData.StatusWindow.GetBottomTrackStatus(sample);

			switch (depthReference)
			{
				case DepthReference.VerticalBeam:
					if (depthStatus == DepthStatusType.VerticalBeam)
					{
						depthReferenceType = DepthReferenceType.DepthReferenceTypeVb;
					}
					else
					{
						if (bottomStatus == BottomTrackStatusType.Valid ||
							bottomStatus == BottomTrackStatusType.ValidDepthOnly)
						{
							// The int casts truncate: 1.2 MHz matches 1 MHz, while 2.9 MHz becomes
							// 2, matches neither value and leaves the result Invalid.
							if ((int)frequency == (int)Frequency.Frequency1Mhz)
							{
								depthReferenceType = DepthReferenceType.DepthReferenceType1Mhz;
							}
							else if ((int)frequency == (int)Frequency.Frequency3Mhz)
							{
								depthReferenceType = DepthReferenceType.DepthReferenceType3Mhz;
							}
						}
					}
					break;
				case DepthReference.BottomTrack:
					// Unlike the track reference, a bottom track valid for depth only also counts
					// here.
					if (bottomStatus == BottomTrackStatusType.Valid || bottomStatus == BottomTrackStatusType.ValidDepthOnly)
					{
						if ((int)frequency == (int)Frequency.Frequency1Mhz)
						{
							depthReferenceType = DepthReferenceType.DepthReferenceType1Mhz;
						}
						else if ((int)frequency == (int)Frequency.Frequency3Mhz)
						{
							depthReferenceType = DepthReferenceType.DepthReferenceType3Mhz;
						}
					}
					else if (depthStatus == DepthStatusType.VerticalBeam)
					{
						depthReferenceType = DepthReferenceType.DepthReferenceTypeVb;
					}
					break;
			}

			return depthReferenceType;
		}

        /// <summary>
        /// Decides which source supplied the sample's track. System always wins when configured.
        /// Bottom track needs a fully valid status and a 1 or 3 MHz beam set. GGA needs a valid
        /// status and a position away from zero. VTG needs a valid VTG status plus the VTG check
        /// below.
        /// </summary>
        private TrackReferenceType GetTrackReference(MovingBoatSampleModel sample)
        {
            var trackReferenceType = TrackReferenceType.Invalid;
            // Same MHz conversion as in GetDepthReference, with beam set 0 used when river data is
            // missing.
            var frequency = DisplayData.Measurement.AdcpSessionInfo?.RiverSystem.BeamSetFrequencies[sample.RiverData?.RawDataSample.Bt.BeamSetId ?? 0] / 1000000 ?? double.NaN;
            var trackReference = DisplayData.Measurement.TransectSetup.SystemConfiguration.TrackReference;
            var bottomStatus = DisplayData.StatusWindow.GetBottomTrackStatus(sample);
            var ggaStatus = DisplayData.StatusWindow.GetGpsGgaStatus(sample);
            var vtgStatus = DisplayData.StatusWindow.GetGpsVtgStatus(sample);

            // At least one of the four start or end coordinates must be at least 0.001 from zero.
            // A sample with no river data gives null coordinates, so GGA is then not valid.
            var isGgaValid = ggaStatus > GpsGgaStatusType.Invalid && (IsValidLatLon(sample.RiverData?.RawDataSample.Gps.StartLatitude) || IsValidLatLon(sample.RiverData?.RawDataSample.Gps.StartLongitude) || IsValidLatLon(sample.RiverData?.RawDataSample.Gps.EndLatitude) || IsValidLatLon(sample.RiverData?.RawDataSample.Gps.EndLongitude));

            // VTG counts as valid when its own status is autonomous or differential, or when the
            // GGA status is at least uncorrected.
            var isVtgValid = (vtgStatus == GpsVtgStatusType.Autonomous || vtgStatus == GpsVtgStatusType.Differential || ggaStatus >= GpsGgaStatusType.Uncorrected);

            switch (trackReference)
            {
                case TrackReference.System:
                    trackReferenceType = TrackReferenceType.TrackReferenceTypeSystem;
                    break;
                case TrackReference.BottomTrack:
                    // Only a fully valid status is accepted; a status valid for depth only leaves
                    // Invalid.
                    if (bottomStatus == BottomTrackStatusType.Valid)
                    {
                        if ((int)frequency == (int)Frequency.Frequency1Mhz)
                        {
                            trackReferenceType = TrackReferenceType.TrackReferenceType1Mhz;
                        }
                        else if ((int)frequency == (int)Frequency.Frequency3Mhz)
                        {
                            trackReferenceType = TrackReferenceType.TrackReferenceType3Mhz;
                        }
                    }
                    break;
                case TrackReference.Gga:
                    if (ggaStatus > GpsGgaStatusType.Invalid && isGgaValid)
                    {
                        trackReferenceType = TrackReferenceType.TrackReferenceTypeGga;
                    }
                    break;
                case TrackReference.Vtg:
                    if (vtgStatus > GpsVtgStatusType.Invalid && isVtgValid)
                    {
                        trackReferenceType = TrackReferenceType.TrackReferenceTypeVtg;
                    }
                    break;
            }

            return trackReferenceType;
        }

        /// <summary>
        /// Invariant text uses short codes such as "VB" or "3MHZ". The Invalid case returns the
        /// localized invalid text even when invariant text is requested.
        /// </summary>
        internal string DepthReferenceToString(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var depthReference = GetDepthReference(sample);

            var returnValue = "";
            switch (depthReference)
            {
                case DepthReferenceType.DepthReferenceTypeVb:
                    returnValue = returnInvariantText ? "VB"
                        : Lang.Parameters_BottomTrack_DepthReferenceType_Vb;
                    break;
                case DepthReferenceType.DepthReferenceType3Mhz:
                    returnValue = returnInvariantText ? "3MHZ" : Lang.Parameters_BottomTrack_DepthReferenceType_3Mhz;
                    break;
                case DepthReferenceType.DepthReferenceType1Mhz:
                    returnValue = returnInvariantText ? "1MHZ" : Lang.Parameters_BottomTrack_DepthReferenceType_1Mhz;
                    break;
                default:
                    returnValue = Lang.Parameters_BottomTrack_DepthReferenceType_Invalid;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Invariant codes are "3MHZ BT", "1MHZ BT", "GGA", "VTG" and "System". As with depth,
        /// Invalid always gives the localized text.
        /// </summary>
        internal string TrackReferenceToString(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var trackReference = GetTrackReference(sample);

            var returnValue = "";
            switch (trackReference)
            {
                case TrackReferenceType.TrackReferenceType3Mhz:
                    returnValue = returnInvariantText ? "3MHZ BT" 
                        : Lang.Parameters_BottomTrack_TrackReferenceType_3Mhz;
                    break;
                case TrackReferenceType.TrackReferenceType1Mhz:
                    returnValue = returnInvariantText ? "1MHZ BT" : Lang.Parameters_BottomTrack_TrackReferenceType_1Mhz;
                    break;
                case TrackReferenceType.TrackReferenceTypeGga:
                    returnValue = returnInvariantText ? "GGA" : Lang.Parameters_BottomTrack_TrackReferenceType_Gga;
                    break;
                case TrackReferenceType.TrackReferenceTypeVtg:
                    returnValue = returnInvariantText ? "VTG" : Lang.Parameters_BottomTrack_TrackReferenceType_Vtg;
                    break;
                case TrackReferenceType.TrackReferenceTypeSystem:
                    returnValue = returnInvariantText ? "System" 
                        : Lang.Parameters_BottomTrack_TrackReferenceType_System;
                    break;
                default:
                    returnValue = Lang.Parameters_BottomTrack_TrackReferenceType_Invalid;
                    break;
            }

            return returnValue;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Builds a profile parameter whose data delegate fetches the cells with getCellsFunc,
        /// optionally blanks cells by cell screening, and packs them with the cell geometry and
        /// depths into ProfileParameterData, all in display units. The flags are passed by position
        /// to the MovingBoatParameter constructor, so their order here must not change.
        /// </summary>
        internal MovingBoatParameter BuildProfileParameter(string invariantName, string name, MovingBoatParameterGroup group, Measurement measurement, string[] elementNames, uint[] elementColors, bool cellScreeningAppliesToParameter, bool useParameterInCharts, bool useParameterInMatlabExport, Func<MovingBoatSampleModel, int, double[]> getCellsFunc, bool isDiagnosticParameter)
        {
            return new MovingBoatParameter(
                invariantName,
                name,
                group,
                MovingBoatParameterType.Profile,
                measurement,
                null,
                elementNames,
                elementColors,
                cellScreeningAppliesToParameter,
                true,
                useParameterInCharts,
                useParameterInMatlabExport,
                true,
                isDiagnosticParameter,
                null,
                (parameter, movingBoatMeasurement, sample, element) =>
                {
                    byte[] mask;
                    var cells = getCellsFunc(sample, element);

                    // Snr parameters get no valid-cell bounds. A null bound makes the lifted
                    // comparisons below false, so it never excludes a cell.
                    var firstValidCellIndex = (int?)(measurement == Measurements.Snr ? null : sample.RiverData?.RiverMoving.PResult.Extrapolation.FirstGoodCellIndex);
                    var lastValidCellIndex = (int?)(measurement == Measurements.Snr ? null : sample.RiverData?.RiverMoving.PResult.Extrapolation.LastGoodCellIndex);
                    // Screening needs both the parameter's own flag and the measurement's
                    // EnableCellScreening threshold. The threshold is read on each call, so a
                    // change to it takes effect without rebuilding the parameters.
                    if (parameter.CellScreeningAppliesToProfileParameter && DisplayData.Measurement.TransectSetup.CalculationThresholds.EnableCellScreening)
                    {   
                        mask = sample.RiverData?.RiverMoving.PResult.VelocityMask;

                        // A cell becomes NaN when it is before the first valid index, after the
                        // last valid index, or flagged in the velocity mask. For example, first 1,
                        // last 3 and mask [0,0,1,0,0] turn [a,b,c,d,e] into [NaN,b,NaN,d,NaN].
                        cells = cells.Select((c, ix) => 
                            ix < firstValidCellIndex || ix > lastValidCellIndex || mask[ix] != 0 ? double.NaN : c).ToArray();

                    }

                    // Arguments in order: cell start, cell size, pulse length, the depth limited
                    // to the last good cell from the static GetDepth, full water depth, the cell
                    // values and the two valid-cell indexes. Missing values become NaN before
                    // conversion.
                    return new ProfileParameterData(
		                Measurements.Depth.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.CellStartInM ?? double.NaN),
		                Measurements.Depth.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.CellSizeInM ?? double.NaN),
		                Measurements.Depth.ConvertToDisplayUnit(sample.GetRiverSample()?.Adp.PulseLength ?? double.NaN),
		                MovingBoatParameters.GetDepth(sample),
		                Measurements.Depth.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.WaterDepthInM ?? double.NaN),
		                cells,
		                firstValidCellIndex,
		                lastValidCellIndex);
                },
                null,
                null);
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Invariant text uses invariant number formatting; otherwise the current culture's number
        /// format.
        /// </summary>
        internal string GetStringSampleNumber(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var sampleNumber = sample.SampleNumber;
            return sampleNumber.ToString(returnInvariantText ? System.Globalization.NumberFormatInfo.InvariantInfo : System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
        }

        /// <summary>
        /// Converts the UTC sample time with the measurement offset and formats it as 24-hour
        /// "HH:mm:ss". A null from the conversion gives null text.
        /// </summary>
        internal string GetStringSampleTime(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var displayTime = UnitsUtilities.ConvertUtcTimeToDisplayTime(sample.SampleTime, _dataCollectionUtcTimeOffset);
            return displayTime?.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Seconds from the first sample to this one, plus one. For example, a sample taken 5 s
        /// after the first gives 6 s, and the first sample gives 1 s. With no first sample the
        /// difference is null, which counts as 0 and gives 1 s.
        /// </summary>
        internal double GetDoubleTotalDuration(MovingBoatSampleModel sample, int element)
        {
            var duration = sample.SampleTime - DisplayData.Measurement.Samples.FirstOrDefault()?.SampleTime;
            return Measurements.TimeSpan.ConvertToDisplayUnit((duration?.TotalSeconds ?? 0) + 1);
        }

        internal string GetStringSampleType(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            if (returnInvariantText)
            {
                return sample.SampleType.ToString();
            }

            return sample.SampleType.Translate();
        }

        /// <summary>
        /// Invariant text is "Yes" or "No"; otherwise the localized words.
        /// </summary>
        internal string GetStringUseBottomTrack(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            return sample.UseBottomTrack ? (returnInvariantText ? "Yes" : Lang.Common_Yes) : (returnInvariantText ? "No" : Lang.Common_No);
        }

        /// <summary>
        /// The stored beam index is zero-based and shown one-based, so index 2 shows "3". A
        /// negative index means no disabled beam and gives an empty string.
        /// </summary>
        internal string GetStringDisabledBeams(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            return sample.DisabledBeamIndex >= 0 ? (sample.DisabledBeamIndex + 1).ToString(returnInvariantText ? System.Globalization.NumberFormatInfo.InvariantInfo : System.Globalization.CultureInfo.CurrentCulture.NumberFormat) : "";
        }

        /// <summary>
        /// Like the other single-value raw readers below, this returns NaN when the sample has no
        /// river data and converts the value to the display unit; element is ignored.
        /// </summary>
        internal double GetDoublePitch(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Angle.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Compass.Pitch ?? double.NaN);
        }

        internal double GetDoubleRoll(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Angle.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Compass.Roll ?? double.NaN);
        }

        internal double GetDoubleMagneticError(MovingBoatSampleModel sample, int element)
        {
            return Measurements.FractionPercent.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Compass.MagneticError ?? double.NaN);
        }
        
        internal double GetDoubleVoltage(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Voltage.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Sensors.BatteryVoltage ?? double.NaN);
        }
        
        internal double GetDoubleTemperature(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Temperature.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Sensors.Temperature ?? double.NaN);
        }
        
        internal double GetDoubleCellSize(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Depth.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.CellSizeInM ?? double.NaN);
        }
        
        internal double GetDoubleCellStart(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Depth.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.CellStartInM ?? double.NaN);
        }
        
        /// <summary>
        /// The sample type is mapped to its step type and the enum's integer value is returned,
        /// with no unit conversion.
        /// </summary>
        internal double GetDoubleStep(MovingBoatSampleModel sample, int element)
        {
            return (int)sample.SampleType.ToMovingBoatStepType();
        }

        internal double GetDoubleHeading(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Angle.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Compass.Heading ?? double.NaN);
        }

        /// <summary>
        /// The GGA block can be missing on its own, which also gives NaN. The local delegate
        /// forwards both arguments; element is not used.
        /// </summary>
        internal double GetDoubleNumberOfSatellites(MovingBoatSampleModel sample, int element)
        {
            Func<MovingBoatSampleModel, int, double> getGpsNumberOfSatellites = (MovingBoatSampleModel sampleModel, int ix) => sampleModel.RiverData?.RawDataSample.Gga?.SatelliteCount ?? double.NaN;
            return getGpsNumberOfSatellites(sample, element);
        }

        internal double GetDoubleFixQuality(MovingBoatSampleModel sample, int element)
        {
            Func<MovingBoatSampleModel, int, double> getGpsFixQuality = (MovingBoatSampleModel sampleModel, int ix) => sampleModel.RiverData?.RawDataSample.Gga?.FixQuality ?? double.NaN;
            return getGpsFixQuality(sample, element);
        }

        internal double GetDoubleHdop(MovingBoatSampleModel sample, int element)
        {
            Func<MovingBoatSampleModel, int, double> getGpsHdop = (MovingBoatSampleModel sampleModel, int ix) => sampleModel.RiverData?.RawDataSample.Gga?.Hdop ?? double.NaN;
            return getGpsHdop(sample, element);
        }

        internal double GetDoubleAltitude(MovingBoatSampleModel sample, int element)
        {
            Func<MovingBoatSampleModel, int, double> getGpsAltitude = (MovingBoatSampleModel sampleModel, int ix) => Measurements.Distance.ConvertToDisplayUnit(sampleModel.RiverData?.RawDataSample.Gga?.Altitude ?? double.NaN);
            return getGpsAltitude(sample, element);
        }

        /// <summary>
        /// Latitude and longitude use the end position of the sample, not the start.
        /// </summary>
        internal double GetDoubleLatitude(MovingBoatSampleModel sample, int element)
        {
            Func<MovingBoatSampleModel, int, double> getGpsEndLatitude = (MovingBoatSampleModel sampleModel, int ix) => Measurements.GpsPosition.ConvertToDisplayUnit(sampleModel.RiverData?.RawDataSample.Gps.EndLatitude ?? double.NaN);
            return getGpsEndLatitude(sample, element);
        }

        internal double GetDoubleLongitude(MovingBoatSampleModel sample, int element)
        {
            Func<MovingBoatSampleModel, int, double> getGpsEndLongitude = (MovingBoatSampleModel sampleModel, int ix) => Measurements.GpsPosition.ConvertToDisplayUnit(sampleModel.RiverData?.RawDataSample.Gps.EndLongitude ?? double.NaN);
            return getGpsEndLongitude(sample, element);
        }

        /// <summary>
        /// Returns an empty string when there is no latitude. Invariant text is the round-trip "R"
        /// formatting of the decimal value; otherwise the format follows the GPS position display
        /// unit.
        /// </summary>
        internal string GetStringLatitudeText(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var returnValue = "";
            var latitude = sample.RiverData?.RawDataSample.Gps.EndLatitude ?? double.NaN;

            if (double.IsNaN(latitude))
            {
                return returnValue;
            }

            if (returnInvariantText)
            {
                return latitude.ToString("R", System.Globalization.NumberFormatInfo.InvariantInfo);
            }

	        // Used when the display unit is neither of the two checked below, so the converter
	        // then formats with the enum's default member.
	        var format = default(LatitudeLongitudeFormat);
	        if (Measurements.GpsPosition.DisplayUnit ==
	            MeasurementTypeImplementations.GpsPositionMeasurementType.DegreesDecimalMinutes)
	        {
		        format = LatitudeLongitudeFormat.DegreesDecimalMinutesDirection;
	        }
	        else if (Measurements.GpsPosition.DisplayUnit ==
	                 MeasurementTypeImplementations.GpsPositionMeasurementType.DegreesMinutesDecimalSeconds)
	        {
		        format = LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection;
	        }

	        // Passes the latitude axis so the converter writes the matching direction marker.
	        returnValue = LatitudeLongitudeConverter.NumberToString(latitude, GeographicCoordinateAxis.Latitude, false,
		        format);

            return returnValue;
        }

        /// <summary>
        /// Mirrors GetStringLatitudeText for the end longitude, including the empty-string and
        /// round-trip cases.
        /// </summary>
        internal string GetStringLongitudeText(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var returnValue = "";
            var longitude = sample.RiverData?.RawDataSample.Gps.EndLongitude ?? double.NaN;

            if (double.IsNaN(longitude))
            {
                return returnValue;
            }

            if (returnInvariantText)
            {
                return longitude.ToString("R", System.Globalization.NumberFormatInfo.InvariantInfo);
            }

	        var format = default(LatitudeLongitudeFormat);
	        if (Measurements.GpsPosition.DisplayUnit ==
	            MeasurementTypeImplementations.GpsPositionMeasurementType.DegreesDecimalMinutes)
	        {
		        format = LatitudeLongitudeFormat.DegreesDecimalMinutesDirection;
	        }
	        else if (Measurements.GpsPosition.DisplayUnit ==
	                 MeasurementTypeImplementations.GpsPositionMeasurementType.DegreesMinutesDecimalSeconds)
	        {
		        format = LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection;
	        }

	        returnValue = LatitudeLongitudeConverter.NumberToString(longitude, GeographicCoordinateAxis.Longitude, false,
		        format);

            return returnValue;
        }

        /// <summary>
        /// The end UTC value of the spatial track is returned as a raw number, with no conversion.
        /// </summary>
        internal double GetDoubleGpsUtc(MovingBoatSampleModel sample, int element)
        {
            return sample.RiverData?.RiverMoving.PResult.SpatialTrack.UtcEnd ?? double.NaN;
        }

        /// <summary>
        /// Differential data age in seconds; NaN when the GGA block or the river data is missing.
        /// </summary>
        internal double GetDoubleGpsAge(MovingBoatSampleModel sample, int element)
        {
            return sample.RiverData?.RawDataSample.Gga?.DifferentialDataAge.TotalSeconds ?? double.NaN;
        }

        internal double GetDoubleGpsGeoid(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Distance.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Gga?.HeightOfGeoid ?? double.NaN);
        }

        /// <summary>
        /// Element 0 gives the end UTM X and any other element the end UTM Y, both converted as
        /// distances.
        /// </summary>
        internal double GetDoubleUtm(MovingBoatSampleModel sample, int element)
        {
            double utm;

            switch (element)
            {
                case 0:
                    utm = sample.RiverData?.RiverMoving.PResult.SpatialTrack.UtmEndX ?? double.NaN;
                    break;

                default:
                    utm = sample.RiverData?.RiverMoving.PResult.SpatialTrack.UtmEndY ?? double.NaN;
                    break;
            }

	        return Measurements.Distance.ConvertToDisplayUnit(utm);
        }

        /// <summary>
        /// Bearing of the GGA end location minus bearing of the bottom-track end location. Each
        /// bearing is 90 minus the scaled Atan2 of (y, x). The difference is wrapped into about
        /// ±180, so 350 becomes −10 and −200 becomes 160. Without processed results it returns 0,
        /// not NaN.
        /// </summary>
        internal double GetDoubleGcBc(MovingBoatSampleModel sample, int element)
        {
            var qualityResults = sample.RiverData?.RiverMoving.PResult;
            if (qualityResults == null)
            {
                return 0;
            }

            var trackBtDir = 90 - (57.29564553093965 * Math.Atan2(qualityResults.SpatialTrack.EndLocationBtInM[1], qualityResults.SpatialTrack.EndLocationBtInM[0]));
            var dataGpsDir = (90 - 57.29564553093965 * Math.Atan2(qualityResults.SpatialTrack.EndLocationGgaInM[1], qualityResults.SpatialTrack.EndLocationGgaInM[0]));
            var diff = dataGpsDir - trackBtDir;

            if (diff < -180)
            {
                diff += 360;
            }
            else if (diff > 180)
            {
                diff -= 360;
            }
            return Measurements.Angle.ConvertToDisplayUnit(diff);
        }

        /// <summary>
        /// Ratio of the bottom-track end distance to the GGA end distance, both taken from the
        /// origin. For example, (3,4) and (6,8) give 5 / 10 = 0.5. It returns 0 when the GGA
        /// distance is zero or when there are no processed results.
        /// </summary>
        internal double GetDoubleDbtDgps(MovingBoatSampleModel sample, int element)
        {
            var qualityResults = sample.RiverData?.RiverMoving.PResult;
            if (qualityResults == null)
            {
                return 0;
            }

            var trackBtMag = Math.Sqrt((qualityResults.SpatialTrack.EndLocationBtInM[0] * qualityResults.SpatialTrack.EndLocationBtInM[0]) + (qualityResults.SpatialTrack.EndLocationBtInM[1] * qualityResults.SpatialTrack.EndLocationBtInM[1]));
            var dataGpsMag = Math.Sqrt((qualityResults.SpatialTrack.EndLocationGgaInM[0] * qualityResults.SpatialTrack.EndLocationGgaInM[0]) + (qualityResults.SpatialTrack.EndLocationGgaInM[1] * qualityResults.SpatialTrack.EndLocationGgaInM[1]));

            var var = 0.0;
            if (Math.Abs(dataGpsMag) > 0)
            {
                var = trackBtMag / dataGpsMag;
            }

            return var;
        }

        /// <summary>
        /// Adding 360 before the modulo maps negative headings into range: −10 becomes 350 and 370
        /// becomes 10. NaN skips the step and passes through the conversion.
        /// </summary>
        internal double GetDoubleGpsHdt(MovingBoatSampleModel sample, int element)
        {
            double x = sample.RiverData?.RawDataSample.Gps?.HdtHeading ?? double.NaN;

            if (!double.IsNaN(x))
            {
                x = (x + 360) % 360;
            }

	        return Measurements.Angle.ConvertToDisplayUnit(x);
        }

        /// <summary>
        /// This and the other GetString… index methods only format the record index with invariant
        /// digits; they serve as element names for the raw GPS parameters.
        /// </summary>
        internal string GetStringGgaTimeStamp(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Device time of the GGA record in seconds, or NaN when that record does not exist.
        /// </summary>
        internal double GetDoubleGga(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.GgaDeviceTime.TotalSeconds ?? double.NaN;
        }

        internal string GetStringGgaLatitude(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Raw GPS record values are returned without display-unit conversion, unlike the processed
        /// GPS group.
        /// </summary>
        internal double GetDoubleGgaLatitude(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.GgaLatitude ?? double.NaN;
        }

        internal string GetStringGgaLongitude(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleGgaLongitude(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.GgaLongitude ?? double.NaN;
        }

        internal string GetStringGgaQuality(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleGgaQuality(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.GgaFixQuality ?? double.NaN;
        }

        internal string GetStringGgaAltitude(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleGgaAltitude(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.GgaAltitude ?? double.NaN;
        }

        internal string GetStringGgaUtc(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Satellite UTC time of the GGA record, in seconds.
        /// </summary>
        internal double GetDoubleGgaUtc(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.GgaSatelliteTime.TotalSeconds ?? double.NaN;
        }

        internal string GetStringVtgTimeStamp(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleVtgTimeStamp(MovingBoatSampleModel sample, int element)
        {
            // Device time of the VTG part of the record, in seconds.
            return GetGpsRecord(sample, element)?.VtgDeviceTime.TotalSeconds ?? double.NaN;
        }

        internal string GetStringVtgTmgTrue(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleVtmTmgTrue(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.VtgTmgTrue ?? double.NaN;
        }

        internal string GetStringVtgTmgMag(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleVtmTmgMag(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.VtgTmgMag ?? double.NaN;
        }

        internal string GetStringVtgSpeed(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleVtmSpeed(MovingBoatSampleModel sample, int element)
        {
            return GetGpsRecord(sample, element)?.VtgSpeed ?? double.NaN;
        }

        internal string GetStringVtgMode(int ix)
        {
            return ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        internal double GetDoubleVtmMode(MovingBoatSampleModel sample, int element)
        {
            // The VTG mode is returned as its numeric value; a missing record gives NaN.
            return GetGpsRecord(sample, element)?.VtgFaaMode ?? double.NaN;
        }

        /// <summary>
        /// Returns null when there is no raw river sample; otherwise all raw GPS sentences joined
        /// with CRLF.
        /// </summary>
        internal string GetStringRawGpsString(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var rawSample = sample.GetRiverSample();
            if (rawSample == null)
            {
                return null;
            }

            return string.Join("\r\n", rawSample.RawGpsData);
        }

        /// <summary>
        /// Reads the total of the accumulated discharge in the processed results and converts it to
        /// the discharge display unit.
        /// </summary>
        internal double GetDoubleTotalDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.AccumulatedDischarge.TotalInCms ?? double.NaN);
        }

        internal double GetDoubleTopDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.AccumulatedDischarge.TopInCms ?? double.NaN);
        }

        internal double GetDoubleBottomDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.AccumulatedDischarge.BotInCms ?? double.NaN);
        }

        internal double GetDoubleMiddleDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.AccumulatedDischarge.MidInCms ?? double.NaN);
        }

        internal double GetDoubleLeftDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.AccumulatedDischarge.LeftInCms ?? double.NaN);
        }

        internal double GetDoubleRightDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.AccumulatedDischarge.RightInCms ?? double.NaN);
        }

        /// <summary>
        /// The number of valid cells from the extrapolation results, as a plain count.
        /// </summary>
        internal double GetDoubleCells(MovingBoatSampleModel sample, int element)
        {
            return sample.RiverData?.RiverMoving.PResult.Extrapolation.ValidCellCount ?? double.NaN;
        }

        /// <summary>
        /// Divides the cell speed from GetSampleModelWaterSpeedAtCellOne by the mean contrast from
        /// GetSampleSnr. For example, 0.5 and 25 give 0.02. It returns NaN when the contrast is
        /// within 0.00001 of zero or is NaN, because the comparison is then false.
        /// </summary>
        internal double GetMovingBedTestProbability(MovingBoatSampleModel sample, int element)
        {
            double dCounts = GetSampleSnr(sample);

            return Math.Abs(dCounts) > 0.00001 ? GetSampleModelWaterSpeedAtCellOne(sample) / dCounts : double.NaN;
        }

        /// <summary>
        /// Full water depth, without the last-good-cell limit applied by the static overload.
        /// </summary>
        internal double GetDepth(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Depth.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.WaterDepthInM ?? double.NaN);
        }

        /// <summary>
        /// Bearing of the displacement from start to end: 90 minus the Atan2 angle in degrees,
        /// using the well-known 180/π factor. Atan2 lies in (−180, 180], so the raw value lies in
        /// [−90, 270), and values in [−90, 0) get 360 added. For example, x = −1 and y = 0.1 give
        /// −84.3, which becomes 275.7.
        /// </summary>
        internal double GetBoatDirection(MovingBoatSampleModel sample, int element)
        {
            var qualityResults = sample.RiverData?.RiverMoving.PResult;
            if (qualityResults == null)
            {
                return double.NaN;
            }

            var x = qualityResults.SpatialTrack.EndLocationInM[0] - qualityResults.SpatialTrack.StartLocationInM[0];
            var y = qualityResults.SpatialTrack.EndLocationInM[1] - qualityResults.SpatialTrack.StartLocationInM[1];

            var calculatedBoatDirection = 90 - (57.29577951308232 * Math.Atan2(y, x));
            if (calculatedBoatDirection < -180)
            {
                calculatedBoatDirection += 360;
            }

            if (calculatedBoatDirection >= -90 && calculatedBoatDirection < 0)
            {
                calculatedBoatDirection += 360;
            }

	        return Measurements.Angle.ConvertToDisplayUnit(calculatedBoatDirection);
        }

        /// <summary>
        /// Same bearing rule as GetBoatDirection, applied to the mean water velocity vector.
        /// </summary>
        internal double GetMeanDirection(MovingBoatSampleModel sample, int element)
        {
            var qualityResults = sample.RiverData?.RiverMoving.PResult;
            if (qualityResults == null)
            {
                return double.NaN;
            }

            var var = 90 - (57.29577951308232 * Math.Atan2(qualityResults.Extrapolation.MeanVelocityInMs[1], qualityResults.Extrapolation.MeanVelocityInMs[0]));

            if (var < -180)
            {
                var += 360;
            }

            if (var >= -90 && var < 0)
            {
                var += 360;
            }

	        return Measurements.Angle.ConvertToDisplayUnit(var);
        }

        /// <summary>
        /// Horizontal magnitude of the spatial-track velocity; for example 3 and 4 m/s give 5 m/s
        /// before conversion.
        /// </summary>
        internal double GetDoubleBoatSpeed(MovingBoatSampleModel sample, int element)
        {
            var qualityResults = sample.RiverData?.RiverMoving.PResult;
            if (qualityResults == null)
            {
                return double.NaN;
            }

            var x = qualityResults.SpatialTrack.VelocityInMs[0];
            var y = qualityResults.SpatialTrack.VelocityInMs[1];

	        return Measurements.WaterSpeed.ConvertToDisplayUnit(Math.Sqrt((x * x) + (y * y)));
        }

        /// <summary>
        /// No unit conversion; the ratio is dimensionless.
        /// </summary>
        internal double GetBoatWaterSpeedRatio(MovingBoatSampleModel sample, int element)
        {
	        return sample.RiverData?.RiverMoving.PResult.Quality.BoatWaterSpeedRatio ?? double.NaN;
        }

        internal double GetMeanSpeed(MovingBoatSampleModel sample, int element)
        {
            return Measurements.WaterSpeed.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.Extrapolation.MeanSpeedInMs ?? double.NaN);
        }

        /// <summary>
        /// Distance travelled up to the end of the sample, from the spatial track.
        /// </summary>
        internal double GetDoubleTrackDistance(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Distance.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.SpatialTrack.EndDistanceTravelledInM ?? double.NaN);
        }

        internal double GetDmg(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Distance.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.SpatialTrack.DmgInM ?? double.NaN);
        }

        /// <summary>
        /// Element selects the velocity component, so it must be a valid index of that array (0 or
        /// 1 for the xy element names).
        /// </summary>
        internal double GetDoubleBoatVelocity(MovingBoatSampleModel sample, int element)
        {
            return Measurements.WaterSpeed.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.SpatialTrack.VelocityInMs[element] ?? double.NaN);
        }

        internal double GetDoubleMeanVelocity(MovingBoatSampleModel sample, int element)
        {
            return Measurements.WaterSpeed.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.Extrapolation.MeanVelocityInMs[element] ?? double.NaN);
        }
        
        /// <summary>
        /// Element selects the coordinate of the end location.
        /// </summary>
        internal double GetDoubleTrackXy(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Distance.ConvertToDisplayUnit(sample.RiverData?.RiverMoving.PResult.SpatialTrack.EndLocationInM[element] ?? double.NaN);
        }

        /// <summary>
        /// Per-cell discharge converted to the display unit; null when there are no processed
        /// results.
        /// </summary>
        internal double[] GetTotalQParameterData(MovingBoatSampleModel s, int elementIndex)
        {
	        var cells = s.RiverData?.RiverMoving.PResult;
	        if (cells == null)
	        {
		        return null;
	        }

	        return cells.DischargeInCumecs.Select(dx => Measurements.Discharge.ConvertToDisplayUnit(dx)).ToArray();
        }

        /// <summary>
        /// Vertical-beam depth plus sensor depth; for example 3.2 m and 0.1 m give 3.3 m. A depth
        /// within 1e-7 of zero, or missing river data (which counts as 0), gives NaN.
        /// </summary>
        internal double GetBoatBeamVertTrackRange(MovingBoatSampleModel sample, int element)
        {
            double value;

            if (Math.Abs(sample.RiverData?.RiverMoving.PResult.VbDepthInM ?? 0.0) < 1e-7)
                value = double.NaN;
            else
	            value = Measurements.Depth.ConvertToDisplayUnit(
		            sample.RiverData?.RiverMoving.PResult.VbDepthInM + 
		            sample.RiverData?.RiverMoving.PResult.SensorDepthInM ?? double.NaN);

            return value;
        }

        /// <summary>
        /// Same rule as GetBoatBeamVertTrackRange, using the bottom-track depth.
        /// </summary>
        internal double GetBoatBeamBTTrackRange(MovingBoatSampleModel sample, int element)
        {
            double value;

            if (Math.Abs(sample.RiverData?.RiverMoving.PResult.BtDepthInM ?? 0.0) < 1e-7)
                value = double.NaN;
            else
	            value = Measurements.Depth.ConvertToDisplayUnit(
		            sample.RiverData?.RiverMoving.PResult.BtDepthInM + 
		            sample.RiverData?.RiverMoving.PResult.SensorDepthInM ?? double.NaN);

            return value;
        }

        /// <summary>
        /// Elements below BottomTrackBeamRange's element count (4) come from that parameter. Higher
        /// ones are shifted down and read from VerticalBeamRange, so element 4 becomes its element
        /// 0. Both parameters already exist when this runs.
        /// </summary>
        internal double GetDoubleAllBeamsBeamRange(MovingBoatSampleModel sample, int element)
        {
            return element < BottomTrackBeamRange.ElementCount
                ? BottomTrackBeamRange.GetTimeSeriesData(sample, element)
                : VerticalBeamRange.GetTimeSeriesData(sample, element - BottomTrackBeamRange.ElementCount);
        }

        /// <summary>
        /// Per-beam range plus sensor depth; for example 4.0 m and 0.2 m give 4.2 m. A missing or
        /// NaN range gives NaN, a range of zero or below gives 0, and a missing sensor depth counts
        /// as 0.
        /// </summary>
        internal double GetBottomTrackRange(MovingBoatSampleModel sample, int element)
        {
            var value = 0.0;

            var rng = sample.RiverData?.RawDataSample.Bt.Range[element];
            if (rng == null || double.IsNaN(rng.Value))
            {
                value = double.NaN;
            }
            else if (rng.Value > 0)
            {
	            value = Measurements.Depth.ConvertToDisplayUnit(
		            rng.Value + (sample.RiverData?.RiverMoving.PResult.SensorDepthInM ?? 0));
            }

            return value;
        }

        /// <summary>
        /// Mean of the beam contrasts from GetSampleSnr, converted with the Snr measurement type.
        /// </summary>
        internal double GetBottomTrackBTContrast(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Snr.ConvertToDisplayUnit(GetSampleSnr(sample));
        }

        internal double GetBottomTrackContrast(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Snr.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Bt.Contrast[element] ?? double.NaN);
        }

        /// <summary>
        /// Mean bottom-track strength over the beams; NaN when the sample has no river data.
        /// </summary>
        internal double GetBottomTrackBtStrength(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Snr.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Bt.Strength.Average() ?? double.NaN);
        }

        internal double GetBottomTrackStrength(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Snr.ConvertToDisplayUnit(sample.RiverData?.RawDataSample.Bt.Strength[element] ?? double.NaN);
        }

        /// <summary>
        /// Converts the cell speed from GetSampleModelWaterSpeedAtCellOne to the water speed
        /// display unit; 0 stays 0 when that cell is not used.
        /// </summary>
        internal double GetBottomVelocity(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.WaterSpeed.ConvertToDisplayUnit(GetSampleModelWaterSpeedAtCellOne(sample));
        }

        /// <summary>
        /// When the measurement has a stationary session, the station's compass setting decides the
        /// coordinate system: Enu when the compass is enabled, Xyz otherwise. Station numbers are
        /// one-based, so station n reads entry n − 1, and only numbers up to the station count are
        /// used. The bottom velocity array is indexed by [coordinate system, component].
        /// </summary>
        internal double GetDoubleBottomVelocityComponent(MovingBoatSampleModel sample, int element, ref CoordinateSystem coordinateSystem)
        {
            var stationarySession = DisplayData.Measurement.StationarySession;
            if (stationarySession != null)
            {
                var stationNumber = sample.StationaryStation.Station.StationNumber;
                var stationCount = stationarySession.Stations.Count;
                if (stationCount > 0 && stationNumber <= stationCount)
                {
                    coordinateSystem = stationarySession.Stations[stationNumber - 1].Station.EnableCompass ? CoordinateSystem.Enu : CoordinateSystem.Xyz;
                }
            }

            var bottomVelocity = sample.RiverData?.RiverMoving.BottomVelocity;
            return Measurements.WaterSpeed.ConvertToDisplayUnit(bottomVelocity?[(int)coordinateSystem.ToCalculationsType(), element] ?? double.NaN);
        }

        /// <summary>
        /// A sample with no river data uses beam set 0. The frequency is converted from the stored
        /// value to the frequency display unit.
        /// </summary>
        internal double GetDoubleBottomTrackFrequency(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Frequency.ConvertToDisplayUnit(DisplayData.Measurement.AdcpSessionInfo?.RiverSystem.BeamSetFrequencies[sample.RiverData?.RawDataSample.Bt.BeamSetId ?? 0] ?? double.NaN);
        }

        /// <summary>
        /// Unlike the bottom-track frequency, a missing water-track beam set gives NaN rather than
        /// falling back to beam set 0.
        /// </summary>
        internal double GetDoubleWaterTrackFrequency(MovingBoatSampleModel sample, int element)
        {
            var beamSetId = sample.RiverData?.RawDataSample.Adp.BeamSetId ?? -1;
            if (beamSetId < 0)
            {
                return double.NaN;
            }

            return Measurements.Frequency.ConvertToDisplayUnit(DisplayData.Measurement.AdcpSessionInfo?.RiverSystem.BeamSetFrequencies[beamSetId] ?? double.NaN);
        }

        /// <summary>
        /// Per-cell horizontal speed from the first two velocity rows. Returns an empty array, not
        /// null, when there are no processed results.
        /// </summary>
        internal double[] GetSpeedParameterData(MovingBoatSampleModel s, int elementIndex)
        {
            if (s.RiverData?.RiverMoving.PResult != null)
            {
	            return s.RiverData.RiverMoving.PResult.VelocityInMs[0].Select((vms, ix) => 
		            Measurements.WaterSpeed.ConvertToDisplayUnit(Math.Sqrt((vms * vms) + (s.RiverData.RiverMoving.PResult.VelocityInMs[1][ix] * s.RiverData.RiverMoving.PResult.VelocityInMs[1][ix])))).ToArray();
            }

            return new double[0];
        }
        
        /// <summary>
        /// Per-cell flow bearing, with the same 90-minus-Atan2 rule and wrap as GetBoatDirection.
        /// Returns null when there are no processed results.
        /// </summary>
        internal double[] GetDirectionParameterData(MovingBoatSampleModel s, int elementIndex)
        {
            if (s.RiverData?.RiverMoving.PResult != null)
            {
				return s.RiverData.RiverMoving.PResult.VelocityInMs[0].Select((vx, ix) => 
					{
						double value = 90 - (57.29577951308232 * Math.Atan2(s.RiverData.RiverMoving.PResult.VelocityInMs[1][ix], vx));

						if (value < -180)
						{
							value += 360;
						}

						if ((value >= -90) && (value < 0))
						{
							value += 360;
						}

						return Measurements.Angle.ConvertToDisplayUnit(value);
					}).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Element picks the velocity row, matching the four component names, and each cell value
        /// is converted as water speed.
        /// </summary>
        internal double[] GetProfileVelocityParameterData(MovingBoatSampleModel sample, int element)
        {
            if (sample.RiverData?.RiverMoving.PResult != null)
            {
				return sample.RiverData.RiverMoving.PResult.VelocityInMs[element].Select(vx => 
						Measurements.WaterSpeed.ConvertToDisplayUnit(vx)).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Returns the integer value of the profiling type enum, so the chart shows a number.
        /// </summary>
        internal double GetDoubleProfileType(MovingBoatSampleModel sample, int element)
        {
            var profileType = sample.RiverData?.RawDataSample.Adp.ProfileType;
            // With no river data this returns NaN, while ProfileTypeToString returns null.
            return profileType == null ? double.NaN : (int)profileType.Value;
        }
        #endregion

        #region Stationary Methods

        /// <summary>
        /// A missing station counts as not used, the same as UseStation being false.
        /// </summary>
        internal string GetStringStationType(MovingBoatSampleModel sample, bool returnInvariantText)
        {
	        if (sample.StationaryStation?.UseStation != true)
	        {
		        return returnInvariantText ? "No" : Lang.Common_No;
	        }

	        return returnInvariantText ? "Yes" : Lang.Common_Yes;
        }

        /// <summary>
        /// Returns null when the sample has no station.
        /// </summary>
        internal string GetStringStationNumber(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var stationNumber = sample.StationaryStation?.Station.StationNumber;
            return stationNumber?.ToString(returnInvariantText ? System.Globalization.NumberFormatInfo.InvariantInfo : System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
        }
        
         /// <summary>
         /// The correction factor is formatted as a number, with invariant or current-culture
         /// formatting depending on the flag.
         /// </summary>
         internal string GetStringSampleVelocityCorrection(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var correction = sample.StationaryStation.Station.VelocityCorrectionFactor;
            return correction.ToString(returnInvariantText ? System.Globalization.NumberFormatInfo.InvariantInfo : System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
        }
        
         internal string GetStringSampleFlowAngleCorrection(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var correction = sample.StationaryStation.Station.FlowAngleCorrection;
            return correction.ToString(returnInvariantText ? System.Globalization.NumberFormatInfo.InvariantInfo : System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
        }

        /// <summary>
        /// Always returns the translated method name; the invariant flag is not used.
        /// </summary>
        internal string GetStringSampleVelocityMethod(MovingBoatSampleModel sample, bool returnInvariantText)
        {
	        return sample.StationaryStation.Station.VelocityMethod.Translate();
        }

        /// <summary>
        /// Returns null when there is no station; otherwise the enum name or its translation.
        /// </summary>
        internal string GetStringSampleStationType(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            return returnInvariantText ? sample.StationaryStation?.Station.StationType.ToString() : sample.StationaryStation?.Station.StationType.Translate();
        }

        internal double GetStationLocation(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Distance.ConvertToDisplayUnit(sample.StationaryStation?.Station.Location ?? double.NaN);
        }
        /// <summary>
        /// Station depth from the station measurement results, or NaN when the sample has no
        /// station.
        /// </summary>
        internal double GetStationDepth(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Depth.ConvertToDisplayUnit(sample.StationaryStation?.CalculationsResultsData.StationMeasurementResults.StationDepth ?? double.NaN);
        }
        
        internal bool StatinaryStationUsed(MovingBoatSampleModel s) => s.StationaryStation.UseStation;

        internal double GetDoubleSampleStationDischarge(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.Discharge.ConvertToDisplayUnit(sample.StationaryStation.CalculationsResultsData.StationMeasurementResults.StationDischarge);
        }

        /// <summary>
        /// Every sample gets the same value: the total discharge stored with the last sample whose
        /// station is used. For example, with used stations 1 to 12 every row shows station 12's
        /// total. NaN when no station is used.
        /// </summary>
        internal double GetDoubleStationTotalDischarge(MovingBoatSampleModel sample, int element)
        {
            return Measurements.Discharge.ConvertToDisplayUnit(DisplayData.Measurement.Samples.Where(s => s.StationaryStation.UseStation).LastOrDefault()?.StationaryStation.CalculationsResultsData.StationMeasurementResults.TotalDischarge ?? double.NaN);
        }

        /// <summary>
        /// Reads the station mean speed from the station results; used by
        /// StationaryNormalVelocityTimeSeries.
        /// </summary>
        internal double GetBoatSpeed(MovingBoatSampleModel sample, int element)
        {
	        return Measurements.WaterSpeed.ConvertToDisplayUnit(sample.StationaryStation.CalculationsResultsData.StationMeasurementResults.StationMeanSpeed);
        }

        /// <summary>
        /// Per-cell normal velocity converted as water speed; an empty array when there are no
        /// processed results.
        /// </summary>
        internal double[] GetNormalVelocityProfileData(MovingBoatSampleModel s, int elementIndex) => s.RiverData?.RiverMoving.PResult?.NormalVelocity.Select(nv => Measurements.WaterSpeed.ConvertToDisplayUnit(nv)).ToArray() ?? new double[0];

        /// <summary>
        /// Station depth minus the surface level from the river processor, times the station width.
        /// For example, 2.0 m depth, 0.2 m surface and 5 m width give 9 m² before conversion.
        /// </summary>
        internal double GetStationArea(MovingBoatSampleModel sample, int element)
        {
	        var surface = TalteVan.Framework.Calculations.RiverProcessor.GetSurfaceInM(
		        StationarySingleStationCalculationsHelper.LegacyStationSetupFromStation(sample.StationaryStation.Station));
            var depth = sample.StationaryStation.CalculationsResultsData.StationMeasurementResults.StationDepth -
                        surface;
            var width = sample.StationaryStation.CalculationsResultsData.StationMeasurementResults.StationWidth;
            return Measurements.Area.ConvertToDisplayUnit(depth * width);
        }
        
        internal double GetStationAveragingTime(MovingBoatSampleModel sample, int element)
        {
            return sample.StationaryStation.Station.StationAveragingInterval;
        }

        /// <summary>
        /// Bank and island stations report 0 samples; other station types report the number of
        /// samples held in the station's calculation helper data.
        /// </summary>
        internal string GetStationSamples(MovingBoatSampleModel sample, bool returnInvariantText)
        {
            var stationSamples = sample.StationaryStation.Station.StationType.IsBankOrIsland() ? 0 : sample.StationaryStation.CalculationsHelperData.Samples.Count;
            return stationSamples.ToString(returnInvariantText ? System.Globalization.NumberFormatInfo.InvariantInfo : System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
        }
        
        /// <summary>
        /// Mean flow angle from the station's river results, or NaN when those results are missing.
        /// </summary>
        internal double GetDoubleMeanFlowAngle(MovingBoatSampleModel sample, int element)
	    {
		    return Measurements.Angle.ConvertToDisplayUnit(sample.StationaryStation.CalculationsResultsData.StationRiverMoving?.PResult.AccumulatedDischarge.MeanFlowAngleInDeg ?? double.NaN);
	    }

        /// <summary>
        /// Element 1 is the normal velocity itself. Element 0 is the normal velocity times the
        /// tangent of the mean flow angle, with the sign flipped unless the normal velocity is
        /// negative. For example, 0.5 and 10° give −0.088. The angle is converted back from the
        /// display unit to degrees before the degree-to-radian step.
        /// </summary>
        internal double GetDoubleStationTrueVelocity(MovingBoatSampleModel sample, int element)
        {
            var normalVelocity = StationaryNormalVelocityTimeSeries.GetTimeSeriesData(sample, element);

            if (element == 0)
            {
                var flowAngle = Measurements.Angle.ConvertFromDisplayUnit(StationaryMeanFlowAngle.GetTimeSeriesData(sample, element));
                return normalVelocity * Math.Tan(flowAngle * Math.PI / 180) * (normalVelocity < 0 ? 1 : -1);
            }

            if (element == 1)
            {
                return normalVelocity;
            }

            return double.NaN;
        }

        internal double GetDoubleTrueVelocityForCharting(MovingBoatSampleModel sample, int elementIndex)
        {
            // Both rotated components are read and converted before the element is chosen.
            var xc = sample.RiverData?.RiverMoving.PResult?.Discharge.RotatedMeanVelocityInMs[1];

            var vx = Measurements.WaterSpeed.ConvertToDisplayUnit(xc.Value);
            var yc = sample.RiverData?.RiverMoving.PResult?.Discharge.RotatedMeanVelocityInMs[0];
            var vy = Measurements.WaterSpeed.ConvertToDisplayUnit(yc.Value);
            
            // Element 0 is the first rotated component and element 1 the second; any other
            // element gives NaN.
            return elementIndex == 0 ? vy : elementIndex == 1 ? vx : double.NaN;
        }

        /// <summary>
        /// Same check as StatinaryStationUsed: whether the sample's station is used.
        /// </summary>
        internal bool PercentMeasured(MovingBoatSampleModel s) => s.StationaryStation.UseStation;

        internal bool PercentDischarge(MovingBoatSampleModel s) => s.StationaryStation.UseStation;

        /// <summary>
        /// Station area divided by the total area stored with the last used station. For example,
        /// 12 and 48 give 0.25 before the fraction/percent conversion.
        /// </summary>
        internal double GetDoubleStationPercentMeasured(MovingBoatSampleModel sample, int element)
        {
            var area = sample.StationaryStation.CalculationsResultsData.StationRiverMoving?.PResult.AccumulatedDischarge.AreaInM3;
            var totalArea = DisplayData.Measurement.Samples.Where(s => s.StationaryStation.UseStation).LastOrDefault()?.StationaryStation.CalculationsResultsData.StationMeasurementResults.TotalArea ?? double.NaN;

            return Measurements.FractionPercent.ConvertToDisplayUnit(area.Value / totalArea);
        }

        /// <summary>
        /// Divides the station discharge by the rated discharge when that is a positive number,
        /// otherwise by the total discharge of the last used station. For example, station 3 with
        /// rated discharge 0 and total 30 gives 0.1.
        /// </summary>
        internal double GetDoubleStationPercentDischarge(MovingBoatSampleModel sample, int element)
        {
            var ratedDischarge = DisplayData.Measurement.StationarySession?.StationarySetup.QualityConfiguration.RatedDischarge ?? double.NaN;
            var totalDischarge = DisplayData.Measurement.Samples.Where(s => s.StationaryStation.UseStation).LastOrDefault()?.StationaryStation.CalculationsResultsData.StationMeasurementResults.TotalDischarge ?? double.NaN;

            return Measurements.FractionPercent.ConvertToDisplayUnit(sample.StationaryStation.CalculationsResultsData.StationMeasurementResults.StationDischarge / (!double.IsNaN(ratedDischarge) && ratedDischarge > 0 ? ratedDischarge : totalDischarge));
        }

        /// <summary>
        /// Wraps the station's percent discharge in a one-cell array so it can be used as a
        /// profile.
        /// </summary>
        internal double[] GetPercentDischargeProfileData(MovingBoatSampleModel sampleModel, int elementIndex)
        {
            return new[] { StationaryPercentDischarge.GetTimeSeriesData(sampleModel, elementIndex) };
        }

        /// <summary>
        /// Horizontal magnitude of the station's spatial-track velocity; NaN when the station has
        /// no processed results.
        /// </summary>
        internal double GetDoubleBoatStationSpeed(MovingBoatSampleModel sample, int element)
        {
            var cells = sample.StationaryStation.CalculationsResultsData.StationRiverMoving.PResult;
            if (cells == null)
            {
                return double.NaN;
            }

			double x = cells.SpatialTrack.VelocityInMs[0];
			double y = cells.SpatialTrack.VelocityInMs[1];

			return Measurements.WaterSpeed.ConvertToDisplayUnit(Math.Sqrt((x * x) + (y * y)));
        }

	    /// <summary>
	    /// Boat speed divided by the water speed of the first cell. Both are converted with the
	    /// same water speed unit, so for a scaling conversion the ratio is unit-free. For example,
	    /// 0.3 and (0.6, 0.8) give 0.3 / 1.0 = 0.3.
	    /// </summary>
	    internal double GetDoubleWaterStationWaterTrackWaterSpeedRatio(MovingBoatSampleModel sample, int element)
	    {
		    var cells = sample.StationaryStation.CalculationsResultsData.StationRiverMoving.PResult;
		    if (cells == null)
		    {
			    return double.NaN;
		    }

		    double x1 = cells.SpatialTrack.VelocityInMs[0];
		    double y1 = cells.SpatialTrack.VelocityInMs[1];
		    double boatSpeed = Measurements.WaterSpeed.ConvertToDisplayUnit(Math.Sqrt((x1 * x1) + (y1 * y1)));

		    double x2 = cells.VelocityInMs[0][0];
		    double y2 = cells.VelocityInMs[1][0];
		    double waterSpeed = Measurements.WaterSpeed.ConvertToDisplayUnit(Math.Sqrt((x2 * x2) + (y2 * y2)));

		    return boatSpeed / waterSpeed;
	    }

        #endregion
    }
}
