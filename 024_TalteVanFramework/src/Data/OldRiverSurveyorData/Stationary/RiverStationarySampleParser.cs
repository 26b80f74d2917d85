/*
 * Builds a list of RiverStationarySample records from processed sample tables. A new record is
 * added for each row of a table whose Sin equals RiverSampleSin. ParseTabledProcessedItem walks
 * each row's fields in order. The table's Sin chooses a sub-structure of the current record, and
 * the field's position chooses the member; each value is narrowed with a PeldetroVariant
 * conversion. A row's bursts are child tables that the same method parses recursively, after
 * sizing the arrays they will fill. The record index and three array write positions are shared
 * across these calls, so a header row must come first with its sub-tables as its bursts.
 */
using CALDAREX.Ydf;
using CALDAREX.Peldetro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.Stationary
{
    /// <summary>
    /// Holds the parse state that recursive calls share: the growing record list, the index of the
    /// record being filled, and one write position each for that record's survey, edge-statistics
    /// and nav arrays. Callers feed top-level tables through ParseTabledProcessedItem and read the
    /// result with GetSamples. Nothing here resets the counters or the list, so calling the parse
    /// method again on the same instance appends after the records already built.
    /// </summary>
    public class RiverStationarySampleParser
    {
        #region Local Variables

        /// <summary>
        /// Index into _samples of the record that every non-header table writes into. It moves
        /// forward only when the last burst of a header row has been parsed, so all child tables of
        /// one row land in the same record. For example, two header rows with three bursts each
        /// take it from 0 to 1 after the first row's third burst, then to 2 after the second row's
        /// third burst.
        /// </summary>
        private int _sampleCount;                           //total number of successful samples
        /// <summary>
        /// Records in the order their header rows were read. The header-row step creates each entry
        /// blank. The header table and the nested burst tables then fill it field by field.
        /// GetSamples hands out this same list object.
        /// </summary>
        private readonly List<RiverStationarySample> _samples = new List<RiverStationarySample>();
        /// <summary>
        /// Next slot in the current record's survey array. The survey burst step allocates that
        /// array and resets this counter to zero. Each survey row then adds one after all of its
        /// fields are stored, so row k of the burst writes into survey[k].
        /// </summary>
        private int _surveySampleCount;
        /// <summary>
        /// Next slot in the current record's edgeStatistics array. It follows the same cycle as the
        /// survey counter: it is reset to zero when an edge-statistics burst allocates the array,
        /// and it advances by one after each edge-statistics row.
        /// </summary>
        private int _edgeStatisticsSampleCount;
        /// <summary>
        /// Next slot in the current record's gpsNav array. It is reset to zero when a nav burst
        /// allocates the array and advances after each nav row. The constructor does not assign it,
        /// so it starts at the int default of zero.
        /// </summary>
        private int _gpsNavSampleCount;
        /// <summary>
        /// Reference time for the system timestamps. TimeStampToTimeMs stores each such timestamp
        /// as its millisecond distance from this value, not as an absolute time.
        /// </summary>
        private DateTime _startTime;

        #endregion //Local Variables

        #region Construction

        /// <summary>
        /// Records the reference time and zeroes the counters; the list starts empty from its field
        /// initializer. The start time is later subtracted from raw timestamp values as plain
        /// DateTime values, and DateTime subtraction ignores Kind. The two must therefore be in the
        /// same time base for the millisecond offsets to mean anything.
        /// </summary>
        public RiverStationarySampleParser(DateTime startTime)
        {
            _sampleCount = 0;
            _surveySampleCount = 0;
            _edgeStatisticsSampleCount = 0;
            _startTime = startTime;
        }

        #endregion //Construction

        #region Public Methods
        /// <summary>
        /// Returns the live list, not a copy. A caller holding it sees records added by later parse
        /// calls. Any removal through it also shifts the entries this parser later reaches with
        /// _sampleCount.
        /// </summary>
        public List<RiverStationarySample> GetSamples()
        {
            return _samples;
        }
        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Parses every row of the given table into the current record and recurses into each row's
        /// bursts. The table's Sin picks the target sub-structure, and headerIx, the field's
        /// position, picks the member, so each enum below must list its members in the exact field
        /// order of its structure. The method requires that a header row has already added the
        /// record at _sampleCount; otherwise the list indexer throws ArgumentOutOfRangeException.
        /// Tables with an unlisted Sin, or positions outside an enum, are still read but change
        /// nothing.
        /// </summary>
        public void ParseTabledProcessedItem(YdfSampleTableBase table)
        {
            // sampleIndex is the row within this table. It also serves as the second index of the
            // profile-cell arrays. Those arrays were sized to this same table's SampleCount when
            // the burst step received it as a burst.
            for (var sampleIndex = 0; sampleIndex < table.SampleCount; sampleIndex++)
            {
                var ydfSample = table[sampleIndex];
                // The structure belongs to the table, so all rows of one table share a single Sin
                // and a single field layout.
                var structure = table.Structure;
                // Position of the current field within the structure, restarting at zero for every
                // row. It is cast to the enum for the table's Sin to select a member. It advances
                // once per field at the end of the field loop, and once more where a two-element
                // percentage field also carries the spare value.
                var headerIx = 0;

                // Only a header-row table creates a record; every other Sin writes into the record
                // already at _sampleCount. The record is appended before the row's own fields are
                // read, so header members such as the sample number can be written through the
                // same indexer as everything else.
                if (structure.Sin == (int)RiverSin.RiverSampleSin)
                {
                    _samples.Add(new RiverStationarySample());
                }

                // Fields are visited in structure order, and this order is the only thing that
                // ties a field to a member. A field inserted into or removed from the structure
                // shifts every later field onto a different member.
                foreach (var field in structure.Fields)
                {
                    // A count of exactly one takes the scalar path. Any other count, including
                    // zero, goes to the array path, which reads one value per element index.
                    var elementCount = field.ElementCount;
                    if (elementCount == 1)
                    {
                        // Reads this row's value for the field in its declared unit; a null name
                        // is passed as an empty string. Each case narrows the resulting
                        // PeldetroVariant to the member's type, for example ToUshort for process
                        // and step.
                        var value = ydfSample.ReadField(field.Name ?? "", field.UnitName);
                        // The outer switch maps the table's Sin to a sub-structure of the current
                        // record, and the inner switch maps headerIx to one of its members.
                        // Array-valued positions such as Status or SerialNumber have no case here,
                        // so a single-element field at one of those positions stores nothing.
                        switch (((RiverSin)structure.Sin))
                        {
                            case RiverSin.RiverSampleSin:
                                switch ((RiverSampleHeader)headerIx)
                                {
                                    case RiverSampleHeader.SampleNumber:
                                        // Header members go into the record appended above for
                                        // this row, because _sampleCount still points at it until
                                        // the row's last burst has been parsed.
                                        _samples[_sampleCount].sampleNumber = value.ToUint();
                                        break;
                                    case RiverSampleHeader.SampleTime:
                                        // The raw time is marked as local and then converted to
                                        // UTC using the time zone of the machine running the
                                        // parser. The stored value therefore depends on that
                                        // machine's zone and on its daylight-saving rules for that
                                        // date. Every other time in this method that gets this
                                        // treatment behaves the same way.
                                        _samples[_sampleCount].sampleTime = DateTime.SpecifyKind(value.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverSampleHeader.ActualSampleTime:
                                        _samples[_sampleCount].actualSampleTime = DateTime.SpecifyKind(value.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverSampleHeader.AdpSampleNumber:
                                        _samples[_sampleCount].adpSampleNumber = value.ToUint();
                                        break;
                                    case RiverSampleHeader.Process:
                                        _samples[_sampleCount].process = value.ToUshort();
                                        break;
                                    case RiverSampleHeader.Step:
                                        _samples[_sampleCount].step = value.ToUshort();
                                        break;
                                }
                                break;
                            // Writes go straight to the record's system member, and this method
                            // never allocates it, so that member must be usable as soon as a
                            // record is constructed. The same holds for every other non-array
                            // sub-structure written below.
                            case RiverSin.RiverSystemSin:
                                switch ((RiverSystem)headerIx)
                                {
                                    case RiverSystem.FirmwareVersion:
                                        _samples[_sampleCount].system.firmwareVersion = value.ToByte();
                                        break;
                                    case RiverSystem.FirmwareRevision:
                                        _samples[_sampleCount].system.firmwareRevision = value.ToByte();
                                        break;
                                    case RiverSystem.NxdcrConfigs:
                                        _samples[_sampleCount].system.nXdcrConfigs = value.ToByte();
                                        break;
                                    case RiverSystem.CompassRevision:
                                        _samples[_sampleCount].system.compassRevision = value.ToByte();
                                        break;
                                    case RiverSystem.EnableSmartPulse:
                                        _samples[_sampleCount].system.enableSmartPulse = value.ToByte();
                                        break;
                                    case RiverSystem.EnableStatMethod:
                                        _samples[_sampleCount].system.enableStationaryMethod = value.ToByte();
                                        break;
                                    case RiverSystem.Spare1:
                                        _samples[_sampleCount].system.spare1 = value.ToByte();
                                        break;
                                    case RiverSystem.Spare2:
                                        _samples[_sampleCount].system.spare2 = value.ToByte();
                                        break;
                                }

                                break;
                            // Survey rows write into survey[_surveySampleCount], the slot for the
                            // current row of the survey burst. Only the burst step further down
                            // allocates this array. Survey data parsed without that step has no
                            // array to index and throws.
                            case RiverSin.RiverSurveySin:
                                switch ((RiverSurvey)headerIx)
                                {
                                    case RiverSurvey.AreaInM3:
                                        _samples[_sampleCount].survey[_surveySampleCount].areaInM3 = value.ToFloat();
                                        break;
                                    case RiverSurvey.TopInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].topInCms = value.ToFloat();
                                        break;
                                    case RiverSurvey.MidInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].midInCms = value.ToFloat();
                                        break;
                                    case RiverSurvey.BotInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].botInCms = value.ToFloat();
                                        break;
                                    case RiverSurvey.TotalInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].totalInCms = value.ToFloat();
                                        break;
                                    case RiverSurvey.LeftInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].leftInCms = value.ToFloat();
                                        break;
                                    case RiverSurvey.RightInCms:
                                        _samples[_sampleCount].survey[_surveySampleCount].rightInCms = value.ToFloat();
                                        break;
                                    case RiverSurvey.BoatSpeedInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].boatSpeedInMs = value.ToFloat();
                                        break;
                                    case RiverSurvey.WaterSpeedInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].waterSpeedInMs = value.ToFloat();
                                        break;
                                    case RiverSurvey.MeanFlowAngleInDeg:
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowAngleInDeg = value.ToFloat();
                                        break;
                                    case RiverSurvey.StartTrackDistInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].startTrackDistInM = value.ToFloat();
                                        break;
                                    case RiverSurvey.EndTrackDistInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].endTrackDistInM = value.ToFloat();
                                        break;
                                    case RiverSurvey.TrackDmgInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].trackDMGInM = value.ToFloat();
                                        break;
                                    case RiverSurvey.StartLatitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].startLatitude = value.ToDouble();
                                        break;
                                    case RiverSurvey.StartLongitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].startLongitude = value.ToDouble();
                                        break;
                                    case RiverSurvey.EndLatitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].endLatitude = value.ToDouble();
                                        break;
                                    case RiverSurvey.EndLongitude:
                                        _samples[_sampleCount].survey[_surveySampleCount].endLongitude = value.ToDouble();
                                        break;
                                    case RiverSurvey.StartTrackDmgInM:
                                        _samples[_sampleCount].survey[_surveySampleCount].startTrackDMGInM = value.ToFloat();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            // Only position zero, the water depth, is mapped. Any further summary
                            // fields are read and skipped.
                            case RiverSin.RiverSummarySin:
                                switch ((RiverSummary)headerIx)
                                {
                                    case RiverSummary.WaterDepthInM:
                                        _samples[_sampleCount].summary.waterDepthInM = value.ToFloat();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            // Status values are stored as bytes, with two exceptions: battery
                            // voltage is a float, and the last good cell index is read with
                            // ToSbyte, which keeps negative values.
                            case RiverSin.RiverSystemStatusSin:
                                switch ((RiverSystemStatus)headerIx)
                                {
                                    case RiverSystemStatus.BatteryVoltage:
                                        _samples[_sampleCount].systemStatus.batteryVoltageInV = value.ToFloat();
                                        break;
                                    case RiverSystemStatus.WirelessConState:
                                        _samples[_sampleCount].systemStatus.wirelessConnectState = value.ToByte();
                                        break;
                                    case RiverSystemStatus.BtStatus:
                                        _samples[_sampleCount].systemStatus.btStatus = value.ToByte();
                                        break;
                                    case RiverSystemStatus.DepthStatus:
                                        _samples[_sampleCount].systemStatus.depthStatus = value.ToByte();
                                        break;
                                    case RiverSystemStatus.GpsGgaStatus:
                                        _samples[_sampleCount].systemStatus.gpsGgaStatus = value.ToByte();
                                        break;
                                    case RiverSystemStatus.GpsVtgStatus:
                                        _samples[_sampleCount].systemStatus.gpsVtgStatus = value.ToByte();
                                        break;
                                    case RiverSystemStatus.SystemStatus:
                                        _samples[_sampleCount].systemStatus.systemStatus = value.ToByte();
                                        break;
                                    case RiverSystemStatus.GoodCells:
                                        _samples[_sampleCount].systemStatus.goodCells = value.ToByte();
                                        break;
                                    case RiverSystemStatus.LastGoodCellIndex:
                                        _samples[_sampleCount].systemStatus.lastGoodCellIndex = value.ToSbyte();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Edge-statistics rows go into
                            // edgeStatistics[_edgeStatisticsSampleCount]; the edge-statistics
                            // burst step sizes this array and resets the index. The sample number
                            // and the nine navigation offsets are ints, while the last four
                            // members are bytes.
                            case RiverSin.RiverEdgeStatisticsSin:
                                switch ((RiverEdgeStatistics)headerIx)
                                {
                                    case RiverEdgeStatistics.SampleNumber:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].sampleNumber = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavEastInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navEastInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavNorthInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navNorthInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavUpInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navUpInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMaxEastInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMaxEastInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMaxNorthInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMaxNorthInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMaxUpInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMaxUpInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMinEastInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMinEastInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMinNorthInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMinNorthInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.NavMinUpInMm:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].navMinUpInMM = value.ToInt();
                                        break;
                                    case RiverEdgeStatistics.BtPg:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].btPg = value.ToByte();
                                        break;
                                    case RiverEdgeStatistics.VbPg:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].vbPg = value.ToByte();
                                        break;
                                    case RiverEdgeStatistics.TwoCellPg:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].twoCellPg = value.ToByte();
                                        break;
                                    case RiverEdgeStatistics.Spare:
                                        _samples[_sampleCount].edgeStatistics[_edgeStatisticsSampleCount].spare = value.ToByte();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Each screen member is a ushort, and positions 0 to 3 map one to one
                            // onto the four members. Any later position matches no case.
                            case RiverSin.RiverScreenSin:
                                switch ((RiverScreen)headerIx)
                                {
                                    case RiverScreen.VertBeam:
                                        _samples[_sampleCount].screen.vertBeam = value.ToUshort();
                                        break;
                                    case RiverScreen.BtDepth:
                                        _samples[_sampleCount].screen.bottomTrackDepth = value.ToUshort();
                                        break;
                                    case RiverScreen.BtVel:
                                        _samples[_sampleCount].screen.bottomTrackVelocity = value.ToUshort();
                                        break;
                                    case RiverScreen.Hpr:
                                        _samples[_sampleCount].screen.hpr = value.ToUshort();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // User-setup positions 12, 16, 30, 36, 45, 46, 49 and 52 have no case
                            // here. They still take their place in the order, which keeps every
                            // later member aligned. The compass-calibration and system-test times
                            // get the same local-to-UTC shift as the sample time.
                            case RiverSin.RiverUserSetupSin:
                                switch ((RiverUserSetup)headerIx)
                                {
                                    case RiverUserSetup.AvgInterval:
                                        _samples[_sampleCount].userSetup.avgInterval = value.ToUshort();
                                        break;
                                    case RiverUserSetup.SamplesPerBurst:
                                        _samples[_sampleCount].userSetup.samplesPerBurst = value.ToUshort();
                                        break;
                                    case RiverUserSetup.CoordinateSystem:
                                        _samples[_sampleCount].userSetup.coordinateSystem = value.ToByte();
                                        break;
                                    case RiverUserSetup.VelocityReference:
                                        _samples[_sampleCount].userSetup.velocityReference = value.ToByte();
                                        break;
                                    case RiverUserSetup.TrackReference:
                                        _samples[_sampleCount].userSetup.trackReference = value.ToByte();
                                        break;
                                    case RiverUserSetup.DepthReference:
                                        _samples[_sampleCount].userSetup.depthReference = value.ToByte();
                                        break;
                                    case RiverUserSetup.TransectAzimuthInDeg:
                                        _samples[_sampleCount].userSetup.transectAzimuthInDeg = value.ToFloat();
                                        break;
                                    case RiverUserSetup.UserSalinityInPpt:
                                        _samples[_sampleCount].userSetup.userSalinityInPpt = value.ToFloat();
                                        break;
                                    case RiverUserSetup.MagneticDeclinationInDeg:
                                        _samples[_sampleCount].userSetup.magneticDeclinationInDeg = value.ToFloat();
                                        break;
                                    case RiverUserSetup.DistanceToBank1:
                                        _samples[_sampleCount].userSetup.distanceToBank1 = value.ToFloat();
                                        break;
                                    case RiverUserSetup.EstimatedQ1:
                                        _samples[_sampleCount].userSetup.estimatedQ1 = value.ToFloat();
                                        break;
                                    case RiverUserSetup.Method1:
                                        _samples[_sampleCount].userSetup.method1 = value.ToUshort();
                                        break;
                                    case RiverUserSetup.DistanceToBank2:
                                        _samples[_sampleCount].userSetup.distanceToBank2 = value.ToFloat();
                                        break;
                                    case RiverUserSetup.EstimatedQ2:
                                        _samples[_sampleCount].userSetup.estimatedQ2 = value.ToFloat();
                                        break;
                                    case RiverUserSetup.Method2:
                                        _samples[_sampleCount].userSetup.method2 = value.ToUshort();
                                        break;
                                    case RiverUserSetup.StartEdge:
                                        _samples[_sampleCount].userSetup.startEdge = value.ToUshort();
                                        break;
                                    case RiverUserSetup.ScreeningDistanceInMm:
                                        _samples[_sampleCount].userSetup.screeningDistanceInMm = value.ToUshort();
                                        break;
                                    case RiverUserSetup.RatedDischargeInCms:
                                        _samples[_sampleCount].userSetup.ratedDischargeInCms = value.ToDouble();
                                        break;
                                    case RiverUserSetup.StationaryDischargeMethod:
                                        _samples[_sampleCount].userSetup.stationaryDischargeMethod = value.ToInt();
                                        break;
                                    case RiverUserSetup.TranducerDepthInM:
                                        _samples[_sampleCount].userSetup.transducerDepthInM = value.ToFloat();
                                        break;
                                    case RiverUserSetup.ScreeningDistanceInM:
                                        _samples[_sampleCount].userSetup.screeningDistanceInM = value.ToFloat();
                                        break;
                                    case RiverUserSetup.DisableAutoVelocity:
                                        _samples[_sampleCount].userSetup.disableAutoVelocity = value.ToByte();
                                        break;
                                    case RiverUserSetup.MeasurementQuality:
                                        _samples[_sampleCount].userSetup.measurementQuality = value.ToByte();
                                        break;
                                    case RiverUserSetup.UserTemperatureInC:
                                        _samples[_sampleCount].userSetup.userTemperatureInC = value.ToFloat();
                                        break;
                                    case RiverUserSetup.FixedSoundSpeed:
                                        _samples[_sampleCount].userSetup.fixedSoundSpeed = value.ToFloat();
                                        break;
                                    case RiverUserSetup.UseMeasuredTemperature:
                                        _samples[_sampleCount].userSetup.useMeasuredTemperature = value.ToByte();
                                        break;
                                    case RiverUserSetup.UseFixedSoundSpeed:
                                        _samples[_sampleCount].userSetup.useFixedSoundSpeed = value.ToByte();
                                        break;
                                    case RiverUserSetup.WaterTemperature:
                                        _samples[_sampleCount].userSetup.waterTemperatureInC = value.ToFloat();
                                        break;
                                    case RiverUserSetup.CompassCalH:
                                        _samples[_sampleCount].userSetup.compassCal_H = value.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalV:
                                        _samples[_sampleCount].userSetup.compassCal_V = value.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalQ:
                                        _samples[_sampleCount].userSetup.compassCal_Q = value.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalType:
                                        _samples[_sampleCount].userSetup.compassCal_Type = value.ToByte();
                                        break;
                                    case RiverUserSetup.CompassCalDuration:
                                        _samples[_sampleCount].userSetup.compassCal_Duration = value.ToInt();
                                        break;
                                    case RiverUserSetup.CompassCalM:
                                        _samples[_sampleCount].userSetup.compassCal_M = value.ToFloat();
                                        break;
                                    case RiverUserSetup.CompassCalTime:
                                        _samples[_sampleCount].userSetup.compassCal_Time = DateTime.SpecifyKind(value.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverUserSetup.SystemTestBattery:
                                        _samples[_sampleCount].userSetup.systemTest_Battery = value.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestDigital:
                                        _samples[_sampleCount].userSetup.systemTest_Digital = value.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestCompass:
                                        _samples[_sampleCount].userSetup.systemTest_Compass = value.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestTemperatureSensor:
                                        _samples[_sampleCount].userSetup.systemTest_TemperatureSensor = value.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestBtLink:
                                        _samples[_sampleCount].userSetup.systemTest_BtLink = value.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestBtRssi:
                                        _samples[_sampleCount].userSetup.systemTest_BtRSSI = value.ToShort();
                                        break;
                                    case RiverUserSetup.SystemTestTime:
                                        _samples[_sampleCount].userSetup.systemTest_Time = DateTime.SpecifyKind(value.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverUserSetup.SetTimeStatus:
                                        _samples[_sampleCount].userSetup.setTime_Status = value.ToByte();
                                        break;
                                    case RiverUserSetup.SetTimePreviousTime:
                                        // The previous and new set-time values are stored as read,
                                        // without the local-to-UTC step applied to the other
                                        // user-setup times.
                                        _samples[_sampleCount].userSetup.setTime_PreviousTime = value.ToDateTime();
                                        break;
                                    case RiverUserSetup.SetTimeNewTime:
                                        _samples[_sampleCount].userSetup.setTime_NewTime = value.ToDateTime();
                                        break;
                                }

                                break;
                            // This is the layout where every extrapolation setting is its own
                            // scalar field, so PercentageTop and SpareTop each have a position.
                            // When a structure instead packs percentage and spare into one
                            // two-element field, the array path splits that field and skips the
                            // spare's position.
                            case RiverSin.RiverExtrapolationSin:
                                switch ((RiverExtrapolationSetup)headerIx)
                                {
                                    case RiverExtrapolationSetup.FitTypeTop:
                                        _samples[_sampleCount].extrapolationSetup.fitTypeTop = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.EntireProfileTop:
                                        _samples[_sampleCount].extrapolationSetup.entireProfileTop = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.PercentageTop:
                                        _samples[_sampleCount].extrapolationSetup.percentageTop = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.SpareTop:
                                        _samples[_sampleCount].extrapolationSetup.spareTop = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.ExponentTop:
                                        _samples[_sampleCount].extrapolationSetup.exponentTop = value.ToFloat();
                                        break;
                                    case RiverExtrapolationSetup.CellsTop:
                                        _samples[_sampleCount].extrapolationSetup.cellsTop = value.ToInt();
                                        break;
                                    case RiverExtrapolationSetup.FitTypeBottom:
                                        _samples[_sampleCount].extrapolationSetup.fitTypeBottom = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.EntireProfileBottom:
                                        _samples[_sampleCount].extrapolationSetup.entireProfileBottom = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.PercentageBottom:
                                        _samples[_sampleCount].extrapolationSetup.percentageBottom = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.SpareBottom:
                                        _samples[_sampleCount].extrapolationSetup.spareBottom = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.ExponentBottom:
                                        _samples[_sampleCount].extrapolationSetup.exponentBottom = value.ToFloat();
                                        break;
                                    case RiverExtrapolationSetup.CellsBottom:
                                        _samples[_sampleCount].extrapolationSetup.cellsBottom = value.ToInt();
                                        break;
                                    case RiverExtrapolationSetup.DiscardType:
                                        _samples[_sampleCount].extrapolationSetup.discardType = value.ToByte();
                                        break;
                                    case RiverExtrapolationSetup.DiscardCells:
                                        _samples[_sampleCount].extrapolationSetup.discardCells = value.ToInt();
                                        break;
                                    case RiverExtrapolationSetup.DiscardPercent:
                                        _samples[_sampleCount].extrapolationSetup.discardPercent = value.ToFloat();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Scalar profile settings go into adpProfile. The profile-cells burst
                            // step allocates that member's velocity, std, correlation and
                            // amplitude arrays; they are not set here.
                            case RiverSin.RiverProfileSin:
                                switch ((RiverAdpProfile)headerIx)
                                {
                                    case RiverAdpProfile.Beams:
                                        _samples[_sampleCount].adpProfile.beams = value.ToByte();
                                        break;
                                    case RiverAdpProfile.TransducerType:
                                        _samples[_sampleCount].adpProfile.transducerType = value.ToByte();
                                        break;
                                    case RiverAdpProfile.CoordSystem:
                                        _samples[_sampleCount].adpProfile.coordSystem = value.ToByte();
                                        break;
                                    case RiverAdpProfile.Cells:
                                        _samples[_sampleCount].adpProfile.cells = value.ToByte();
                                        break;
                                    case RiverAdpProfile.TransducerDepthInMm:
                                        _samples[_sampleCount].adpProfile.transducerDepthInMm = value.ToUshort();
                                        break;
                                    case RiverAdpProfile.Pings:
                                        _samples[_sampleCount].adpProfile.pings = value.ToUshort();
                                        break;
                                    case RiverAdpProfile.TransmitLengthInMm:
                                        _samples[_sampleCount].adpProfile.transmitLengthInMm = value.ToUshort();
                                        break;
                                    case RiverAdpProfile.BlankDistanceInMm:
                                        _samples[_sampleCount].adpProfile.blankDistanceInMm = value.ToUshort();
                                        break;
                                    case RiverAdpProfile.CellSizeInMm:
                                        _samples[_sampleCount].adpProfile.cellSizeInMm = value.ToUshort();
                                        break;
                                    case RiverAdpProfile.VelUnits:
                                        _samples[_sampleCount].adpProfile.velUnits = value.ToByte();
                                        break;
                                    case RiverAdpProfile.AmpUnits:
                                        _samples[_sampleCount].adpProfile.ampUnits = value.ToByte();
                                        break;
                                    case RiverAdpProfile.CellStartInMm:
                                        _samples[_sampleCount].adpProfile.cellStartInMm = value.ToUint();
                                        break;
                                    case RiverAdpProfile.AmbiguityVelocityInMs:
                                        _samples[_sampleCount].adpProfile.ambiguityVelocityInMs = value.ToFloat();
                                        break;
                                    case RiverAdpProfile.VelocityProfileType:
                                        _samples[_sampleCount].adpProfile.velocityProfileType = value.ToByte();
                                        break;
                                    case RiverAdpProfile.AmbiguityResolutionType:
                                        _samples[_sampleCount].adpProfile.ambiguityResolutionType = value.ToByte();
                                        break;
                                    case RiverAdpProfile.AmbiguityResolutionBeamSetId:
                                        _samples[_sampleCount].adpProfile.ambiguityResolutionBeamSetId = value.ToByte();
                                        break;
                                    case RiverAdpProfile.Spare:
                                        _samples[_sampleCount].adpProfile.spare = value.ToByte();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Scalar bottom-track settings. The adpBtrack arrays, such as
                            // beamRange and vel, come from multi-element fields in the array path,
                            // which sizes them to each field's element count.
                            case RiverSin.RiverBottomTrackSin:
                                switch ((RiverAdpBtrack)headerIx)
                                {
                                    case RiverAdpBtrack.Beams:
                                        _samples[_sampleCount].adpBtrack.beams = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.TransducerType:
                                        _samples[_sampleCount].adpBtrack.transducerType = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.Pings:
                                        _samples[_sampleCount].adpBtrack.pings = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.GoodPings:
                                        _samples[_sampleCount].adpBtrack.goodPings = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.CoordSystem:
                                        _samples[_sampleCount].adpBtrack.coordSystem = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.RangeUnits:
                                        _samples[_sampleCount].adpBtrack.rangeUnits = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.VelUnits:
                                        _samples[_sampleCount].adpBtrack.velUnits = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.AmpUnits:
                                        _samples[_sampleCount].adpBtrack.ampUnits = value.ToByte();
                                        break;
                                    case RiverAdpBtrack.Range:
                                        _samples[_sampleCount].adpBtrack.range = value.ToUint();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // GPS fields use three kinds of conversion: raw doubles and ints;
                            // system timestamps made relative to _startTime; and hhmmss-style UTC
                            // times turned into milliseconds of the day. Both helpers return a
                            // PeldetroVariant, which is then cast to uint for storage.
                            case RiverSin.RiverGpsSin:
                                switch ((RiverGps)headerIx)
                                {
                                    case RiverGps.GgaValid:
                                        _samples[_sampleCount].gps.ggaValid = value.ToByte();
                                        break;
                                    case RiverGps.GgaSystemTimeStamp:
                                        // Stored as the millisecond distance between this
                                        // timestamp and _startTime, with the sign discarded. A
                                        // timestamp 2.5 s before the start and one 2.5 s after it
                                        // both give 2500.
                                        _samples[_sampleCount].gps.ggaSystemTimeStamp = (uint)TimeStampToTimeMs(value);
                                        break;
                                    case RiverGps.GgaUtcTimeOfDay:
                                        // Turns an hhmmss.ss time of day into milliseconds since
                                        // midnight; UtcTimeHhmmsStoTimeMs traces an example.
                                        _samples[_sampleCount].gps.ggaUtcTimeOfDay = (uint)UtcTimeHhmmsStoTimeMs(value);
                                        break;
                                    case RiverGps.GgaLatitude:
                                        _samples[_sampleCount].gps.ggaLatitude = value.ToDouble();
                                        break;
                                    case RiverGps.GgaNs:
                                        _samples[_sampleCount].gps.ggaNs = value.ToInt();
                                        break;
                                    case RiverGps.GgaLongtitude:
                                        _samples[_sampleCount].gps.ggaLongtitude = value.ToDouble();
                                        break;
                                    case RiverGps.GgaEw:
                                        _samples[_sampleCount].gps.ggaEw = value.ToInt();
                                        break;
                                    case RiverGps.GgaFixQuality:
                                        _samples[_sampleCount].gps.ggaFixQuality = value.ToInt();
                                        break;
                                    case RiverGps.GgaSateliteCount:
                                        _samples[_sampleCount].gps.ggaSateliteCount = value.ToInt();
                                        break;
                                    case RiverGps.GgaHorizDilution:
                                        _samples[_sampleCount].gps.ggaHorizDilution = value.ToFloat();
                                        break;
                                    case RiverGps.GgaAltitude:
                                        _samples[_sampleCount].gps.ggaAltitude = value.ToFloat();
                                        break;
                                    case RiverGps.GgaAltUnit:
                                        _samples[_sampleCount].gps.ggaAltUnit = value.ToInt();
                                        break;
                                    case RiverGps.GgaHeightOfGeoid:
                                        _samples[_sampleCount].gps.ggaHeightOfGeoid = value.ToFloat();
                                        break;
                                    case RiverGps.GgaHeightUnit:
                                        _samples[_sampleCount].gps.ggaHeightUnit = value.ToInt();
                                        break;
                                    case RiverGps.GgaDiffAge:
                                        _samples[_sampleCount].gps.ggaDiffAge = value.ToFloat();
                                        break;
                                    case RiverGps.GgaDiffStationId:
                                        _samples[_sampleCount].gps.ggaDiffStationID = value.ToInt();
                                        break;
                                    case RiverGps.VtgValid:
                                        _samples[_sampleCount].gps.vtgValid = value.ToByte();
                                        break;
                                    case RiverGps.VtgSystemTimeStamp:
                                        _samples[_sampleCount].gps.vtgSystemTimeStamp = (uint)TimeStampToTimeMs(value);
                                        break;
                                    case RiverGps.VtgTrackMadeGoodA:
                                        _samples[_sampleCount].gps.vtgTrackMadeGoodA = value.ToFloat();
                                        break;
                                    case RiverGps.VtgTmgRefA:
                                        _samples[_sampleCount].gps.vtgTmgRefA = value.ToInt();
                                        break;
                                    case RiverGps.VtgTrackMadeGoodB:
                                        _samples[_sampleCount].gps.vtgTrackMadeGoodB = value.ToFloat();
                                        break;
                                    case RiverGps.VtgTmgRefB:
                                        _samples[_sampleCount].gps.vtgTmgRefB = value.ToInt();
                                        break;
                                    case RiverGps.VtgSpeedOverGroundA:
                                        _samples[_sampleCount].gps.vtgSpeedOverGroundA = value.ToFloat();
                                        break;
                                    case RiverGps.VtgSogUnitsA:
                                        _samples[_sampleCount].gps.vtgSogUnitsA = value.ToInt();
                                        break;
                                    case RiverGps.VtgSpeedOverGroundB:
                                        _samples[_sampleCount].gps.vtgSpeedOverGroundB = value.ToFloat();
                                        break;
                                    case RiverGps.VtgSogUnitsB:
                                        _samples[_sampleCount].gps.vtgSogUnitsB = value.ToInt();
                                        break;
                                    case RiverGps.VtgActiveModeInd:
                                        _samples[_sampleCount].gps.vtgActiveModeInd = value.ToInt();
                                        break;
                                    case RiverGps.SystemTimeStampStart:
                                        _samples[_sampleCount].gps.systemTimeStampStart = (uint)TimeStampToTimeMs(value);
                                        break;
                                    case RiverGps.UtcStart:
                                        _samples[_sampleCount].gps.utcStart = (uint)UtcTimeHhmmsStoTimeMs(value);
                                        break;
                                    case RiverGps.LatitudeStart:
                                        _samples[_sampleCount].gps.latitudeStart = value.ToDouble();
                                        break;
                                    case RiverGps.LongitudeStart:
                                        _samples[_sampleCount].gps.longitudeStart = value.ToDouble();
                                        break;
                                    case RiverGps.SystemTimeStampEnd:
                                        _samples[_sampleCount].gps.systemTimeStampEnd = (uint)TimeStampToTimeMs(value);
                                        break;
                                    case RiverGps.UtcEnd:
                                        _samples[_sampleCount].gps.utcEnd = (uint)UtcTimeHhmmsStoTimeMs(value);
                                        break;
                                    case RiverGps.LatitudeEnd:
                                        _samples[_sampleCount].gps.latitudeEnd = value.ToDouble();
                                        break;
                                    case RiverGps.LongitudeEnd:
                                        _samples[_sampleCount].gps.longitudeEnd = value.ToDouble();
                                        break;
                                    case RiverGps.GsvSatellitesInView:
                                        _samples[_sampleCount].gps.gsvSatellitesInView = value.ToInt();
                                        break;
                                    case RiverGps.RmcMagneticVarianceDegrees:
                                        _samples[_sampleCount].gps.rmcMagneticVarianceDegrees = value.ToFloat();
                                        break;
                                    // The start time, the end time and their difference are also
                                    // kept in their raw double form, read unchanged, next to the
                                    // millisecond conversions above.
                                    case RiverGps.UtcStartInDouble:
                                        _samples[_sampleCount].gps.utcStartInDouble = value.ToDouble();
                                        break;
                                    case RiverGps.UtcEndInDouble:
                                        _samples[_sampleCount].gps.utcEndInDouble = value.ToDouble();
                                        break;
                                    case RiverGps.UtcDiffTime:
                                        _samples[_sampleCount].gps.utcDiffTime = value.ToDouble();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Nav rows go into gpsNav[_gpsNavSampleCount]. The nav burst step
                            // sizes this array to the burst's row count and restarts the index at
                            // zero, so row k of that burst fills slot k.
                            case RiverSin.RiverGpsNavSin:
                                switch ((RiverGpsNav)headerIx)
                                {
                                    case RiverGpsNav.VtgTimeStamp:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgTimeStamp = (uint)TimeStampToTimeMs(value);
                                        break;
                                    case RiverGpsNav.VtgTmgTrue:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgTmgTrue = value.ToFloat();
                                        break;
                                    case RiverGpsNav.VtgTmgMag:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgTmgMag = value.ToFloat();
                                        break;
                                    case RiverGpsNav.VtgSogMps:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgSogMPS = value.ToFloat();
                                        break;
                                    case RiverGpsNav.VtgMode:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].vtgMode = value.ToInt();
                                        break;
                                    case RiverGpsNav.GgaTimeStamp:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaTimeStamp = (uint)TimeStampToTimeMs(value);
                                        break;
                                    case RiverGpsNav.GgaLatitude:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaLatitude = value.ToDouble();
                                        break;
                                    case RiverGpsNav.GgaLongitude:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaLongitude = value.ToDouble();
                                        break;
                                    case RiverGpsNav.GgaQuality:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaQuality = value.ToInt();
                                        break;
                                    case RiverGpsNav.GgaAltitude:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaAltitude = value.ToFloat();
                                        break;
                                    case RiverGpsNav.GgaUtcTime:
                                        _samples[_sampleCount].gpsNav[_gpsNavSampleCount].ggaUtcTime = (uint)UtcTimeHhmmsStoTimeMs(value);
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Sensor readings go into adpSensors. Angles, salinity and
                            // temperatures are floats; sound speed is an int; pressure is a uint;
                            // sample counts are ushorts; orientation is a byte.
                            case RiverSin.RiverSensorsSin:
                                switch ((RiverAdpSensors)headerIx)
                                {
                                    case RiverAdpSensors.TemperatureInDeg:
                                        _samples[_sampleCount].adpSensors.temperatureInDegC = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.SalinityInPpt:
                                        _samples[_sampleCount].adpSensors.salinityInPpt = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.HeadingInDeg:
                                        _samples[_sampleCount].adpSensors.headingInDeg = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.PitchInDeg:
                                        _samples[_sampleCount].adpSensors.pitchInDeg = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.RollInDeg:
                                        _samples[_sampleCount].adpSensors.rollInDeg = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.BeamNoiseLevelInCounts:
                                        // A single noise value still becomes an array, of length
                                        // one. Readers of beamNoiseLevelInCounts can then handle
                                        // both the scalar and the multi-element layout the same
                                        // way.
                                        _samples[_sampleCount].adpSensors.beamNoiseLevelInCounts = new[] { value.ToShort() };
                                        break;
                                    case RiverAdpSensors.SoundSpeedInMms:
                                        _samples[_sampleCount].adpSensors.soundSpeedInMms = value.ToInt();
                                        break;
                                    case RiverAdpSensors.PressureInMm:
                                        _samples[_sampleCount].adpSensors.pressureInMm = value.ToUint();
                                        break;
                                    case RiverAdpSensors.TempSamples:
                                        _samples[_sampleCount].adpSensors.tempSamples = value.ToUshort();
                                        break;
                                    case RiverAdpSensors.PressSamples:
                                        _samples[_sampleCount].adpSensors.pressSamples = value.ToUshort();
                                        break;
                                    case RiverAdpSensors.CompassSamples:
                                        _samples[_sampleCount].adpSensors.compassSamples = value.ToUshort();
                                        break;
                                    case RiverAdpSensors.StdPressInMm:
                                        _samples[_sampleCount].adpSensors.stdPressInMm = value.ToUshort();
                                        break;
                                    case RiverAdpSensors.StdHeadingInDeg:
                                        _samples[_sampleCount].adpSensors.stdHeadingInDeg = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.StdPitchInDeg:
                                        _samples[_sampleCount].adpSensors.stdPitchInDeg = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.StdRollInDeg:
                                        _samples[_sampleCount].adpSensors.stdRollInDeg = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.StdTempInC:
                                        _samples[_sampleCount].adpSensors.stdTempInC = value.ToFloat();
                                        break;
                                    case RiverAdpSensors.SensorOrientation:
                                        _samples[_sampleCount].adpSensors.sensorOrientation = value.ToByte();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Depth-sounder values keep the widths the record declares: range as
                            // uint, rangeStd as ushort, contrast and strength as signed shorts,
                            // and the rest as bytes.
                            case RiverSin.RiverDepthSounderSin:
                                switch ((RiverDepthSounder)headerIx)
                                {
                                    case RiverDepthSounder.TransducerType:
                                        _samples[_sampleCount].depthSounder.transducerType = value.ToByte();
                                        break;
                                    case RiverDepthSounder.Pings:
                                        _samples[_sampleCount].depthSounder.pings = value.ToByte();
                                        break;
                                    case RiverDepthSounder.GoodPings:
                                        _samples[_sampleCount].depthSounder.goodPings = value.ToByte();
                                        break;
                                    case RiverDepthSounder.RangeUnits:
                                        _samples[_sampleCount].depthSounder.rangeUnits = value.ToByte();
                                        break;
                                    case RiverDepthSounder.Range:
                                        _samples[_sampleCount].depthSounder.range = value.ToUint();
                                        break;
                                    case RiverDepthSounder.RangeStd:
                                        _samples[_sampleCount].depthSounder.rangeStd = value.ToUshort();
                                        break;
                                    case RiverDepthSounder.Contrast:
                                        _samples[_sampleCount].depthSounder.contrast = value.ToShort();
                                        break;
                                    case RiverDepthSounder.Strength:
                                        _samples[_sampleCount].depthSounder.strength = value.ToShort();
                                        break;
                                    case RiverDepthSounder.AmpUnits:
                                        _samples[_sampleCount].depthSounder.ampUnits = value.ToByte();
                                        break;
                                    case RiverDepthSounder.Spare1:
                                        _samples[_sampleCount].depthSounder.spare1 = value.ToByte();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Station setup runs through position 41. ExtraSpare3 at 39 has no
                            // scalar case and is ignored in the array path, but it still holds its
                            // place, so DiscardCells and DiscardPercent stay at 40 and 41. The
                            // gauge observation time gets the same local-to-UTC shift as the
                            // sample time.
                            case RiverSin.RiverStationSin:
                                switch ((RiverStationSetup)headerIx)
                                {
                                    case RiverStationSetup.Active:
                                        _samples[_sampleCount].stationSetup.active = value.ToInt();
                                        break;
                                    case RiverStationSetup.IsEdge:
                                        _samples[_sampleCount].stationSetup.isEdge = value.ToInt();
                                        break;
                                    case RiverStationSetup.MidLocationInTnthMm:
                                        _samples[_sampleCount].stationSetup.midLocationInTnthMm = value.ToInt();
                                        break;
                                    case RiverStationSetup.SensorDepthInTnthMm:
                                        _samples[_sampleCount].stationSetup.sensorDepthInTnthMm = value.ToUint();
                                        break;
                                    case RiverStationSetup.SurfaceType:
                                        _samples[_sampleCount].stationSetup.surfaceType = value.ToUint();
                                        break;
                                    case RiverStationSetup.IceDepthInTnthMm:
                                        _samples[_sampleCount].stationSetup.iceDepthInTnthMm = value.ToUint();
                                        break;
                                    case RiverStationSetup.SlushDepthInTnthMm:
                                        _samples[_sampleCount].stationSetup.slushDepthInTnthMm = value.ToUint();
                                        break;
                                    case RiverStationSetup.IceThicknessInTnthMm:
                                        _samples[_sampleCount].stationSetup.iceThicknessInTnthMm = value.ToUint();
                                        break;
                                    case RiverStationSetup.UserWaterDepthInThthMm:
                                        _samples[_sampleCount].stationSetup.userWaterDepthInThthMm = value.ToUint();
                                        break;
                                    case RiverStationSetup.VelocityCorrectionFactor:
                                        _samples[_sampleCount].stationSetup.velocityCorrectionFactor = value.ToFloat();
                                        break;
                                    case RiverStationSetup.StationAvgTime:
                                        _samples[_sampleCount].stationSetup.stationAvgTime = value.ToInt();
                                        break;
                                    case RiverStationSetup.StartLocationInTnthMm:
                                        _samples[_sampleCount].stationSetup.startLocationInTnthMm = value.ToInt();
                                        break;
                                    case RiverStationSetup.EndLocationInTnthMm:
                                        _samples[_sampleCount].stationSetup.endLocationInTnthMm = value.ToInt();
                                        break;
                                    case RiverStationSetup.GaugeHeightInTnthMm:
                                        _samples[_sampleCount].stationSetup.gaugeHeightInTnthMm = value.ToInt();
                                        break;
                                    case RiverStationSetup.AuxGaugeHeightInTnthMm:
                                        _samples[_sampleCount].stationSetup.auxGaugeHeightInTnthMm = value.ToInt();
                                        break;
                                    case RiverStationSetup.GaugeHeightObservationTime:
                                        _samples[_sampleCount].stationSetup.gaugeHeightObservationTime = DateTime.SpecifyKind(value.ToDateTime(), DateTimeKind.Local).ToUniversalTime();
                                        break;
                                    case RiverStationSetup.EnableCompass:
                                        _samples[_sampleCount].stationSetup.enableCompass = value.ToInt();
                                        break;
                                    case RiverStationSetup.IsIslandEdge:
                                        _samples[_sampleCount].stationSetup.isIslandEdge = value.ToInt();
                                        break;
                                    case RiverStationSetup.ScreeningDistanceInTnthMmm:
                                        _samples[_sampleCount].stationSetup.screeningDistanceInTnthMm = value.ToUshort();
                                        break;
                                    case RiverStationSetup.StationSampleCount:
                                        _samples[_sampleCount].stationSetup.stationSampleCount = value.ToUshort();
                                        break;
                                    case RiverStationSetup.StationId:
                                        _samples[_sampleCount].stationSetup.stationId = value.ToUshort();
                                        break;
                                    case RiverStationSetup.StationNumber:
                                        _samples[_sampleCount].stationSetup.stationNumber = value.ToUshort();
                                        break;
                                    case RiverStationSetup.IsStationMeasurement:
                                        _samples[_sampleCount].stationSetup.isStationMeasurement = value.ToInt();
                                        break;
                                    case RiverStationSetup.StationInvalidSamples:
                                        _samples[_sampleCount].stationSetup.stationInvalidSamples = value.ToUshort();
                                        break;
                                    case RiverStationSetup.UseGps:
                                        _samples[_sampleCount].stationSetup.useGps = value.ToByte();
                                        break;
                                    case RiverStationSetup.Spare:
                                        _samples[_sampleCount].stationSetup.spare = value.ToByte();
                                        break;
                                    case RiverStationSetup.FitTypeTop:
                                        _samples[_sampleCount].stationSetup.fitTypeTop = value.ToByte();
                                        break;
                                    case RiverStationSetup.EntireProfileTop:
                                        _samples[_sampleCount].stationSetup.entireProfileTop = value.ToByte();
                                        break;
                                    case RiverStationSetup.PercentageTop:
                                        _samples[_sampleCount].stationSetup.percentageTop = value.ToByte();
                                        break;
                                    case RiverStationSetup.ExtraSpareTop:
                                        _samples[_sampleCount].stationSetup.extraSpareTop = value.ToByte();
                                        break;
                                    case RiverStationSetup.ExponentTop:
                                        _samples[_sampleCount].stationSetup.exponentTop = value.ToFloat();
                                        break;
                                    case RiverStationSetup.CellsTop:
                                        _samples[_sampleCount].stationSetup.cellsTop = value.ToInt();
                                        break;
                                    case RiverStationSetup.FitTypeBot:
                                        _samples[_sampleCount].stationSetup.fitTypeBot = value.ToByte();
                                        break;
                                    case RiverStationSetup.EntireProfileBot:
                                        _samples[_sampleCount].stationSetup.entireProfileBot = value.ToByte();
                                        break;
                                    case RiverStationSetup.PercentageBot:
                                        _samples[_sampleCount].stationSetup.percentageBot = value.ToByte();
                                        break;
                                    case RiverStationSetup.ExtraSpareBot:
                                        _samples[_sampleCount].stationSetup.extraSpareBot = value.ToByte();
                                        break;
                                    case RiverStationSetup.ExponentBot:
                                        _samples[_sampleCount].stationSetup.exponentBot = value.ToFloat();
                                        break;
                                    case RiverStationSetup.CellsBot:
                                        _samples[_sampleCount].stationSetup.cellsBot = value.ToInt();
                                        break;
                                    case RiverStationSetup.DiscardType:
                                        _samples[_sampleCount].stationSetup.discardType = value.ToByte();
                                        break;
                                    case RiverStationSetup.DiscardCells:
                                        _samples[_sampleCount].stationSetup.discardCells = value.ToInt();
                                        break;
                                    case RiverStationSetup.DiscardPercent:
                                        _samples[_sampleCount].stationSetup.discardPercent = value.ToFloat();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // The two discharge values are read as doubles; speed, depth, width
                            // and the rated percentage are floats.
                            case RiverSin.RiverStationResultsSin:
                                switch ((RiverStationMeasurement)headerIx)
                                {
                                    case RiverStationMeasurement.StationMeanSpeed:
                                        _samples[_sampleCount].stationMeasurement.stationMeanSpeed = value.ToFloat();
                                        break;
                                    case RiverStationMeasurement.StationDepth:
                                        _samples[_sampleCount].stationMeasurement.stationDepth = value.ToFloat();
                                        break;
                                    case RiverStationMeasurement.StationWidth:
                                        _samples[_sampleCount].stationMeasurement.stationWidth = value.ToFloat();
                                        break;
                                    case RiverStationMeasurement.StationDischarge:
                                        _samples[_sampleCount].stationMeasurement.stationDischarge = value.ToDouble();
                                        break;
                                    case RiverStationMeasurement.TotalDischarge:
                                        _samples[_sampleCount].stationMeasurement.totalDischarge = value.ToDouble();
                                        break;
                                    case RiverStationMeasurement.PercentRatedDischarge:
                                        _samples[_sampleCount].stationMeasurement.percentRatedDischarge = value.ToFloat();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Scalar moving results. VelocityMask, NormalVelocityInMs, Discharge,
                            // VelocityInMs and RotatedMeanVelocityInMs are arrays and are filled
                            // only in the array path.
                            case RiverSin.RiverMovingResultSin:
                                switch ((RiverMovingResults)headerIx)
                                {
                                    case RiverMovingResults.CellStartInM:
                                        _samples[_sampleCount].movingResults.cellStartInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.CellSizeInM:
                                        _samples[_sampleCount].movingResults.cellSizeInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.SensorDepthInM:
                                        _samples[_sampleCount].movingResults.sensorDepthInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.WaterDepthInM:
                                        _samples[_sampleCount].movingResults.waterDepthInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.BtDepthInM:
                                        _samples[_sampleCount].movingResults.btDepthInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.VbDepthInM:
                                        _samples[_sampleCount].movingResults.vbDepthInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.LastGoodCellIndex:
                                        _samples[_sampleCount].movingResults.lastGoodCellIndex = value.ToInt();
                                        break;
                                    case RiverMovingResults.ValidCellCount:
                                        _samples[_sampleCount].movingResults.validCellCount = value.ToInt();
                                        break;
                                    case RiverMovingResults.DmgVerticalInM:
                                        _samples[_sampleCount].movingResults.dmgVerticalInM = value.ToFloat();
                                        break;
                                    case RiverMovingResults.UtmStartX:
                                        _samples[_sampleCount].movingResults.utmStartX = value.ToDouble();
                                        break;
                                    case RiverMovingResults.UtmStartY:
                                        _samples[_sampleCount].movingResults.utmStartY = value.ToDouble();
                                        break;
                                    case RiverMovingResults.UtmEndX:
                                        _samples[_sampleCount].movingResults.utmEndX = value.ToDouble();
                                        break;
                                    case RiverMovingResults.UtmEndY:
                                        _samples[_sampleCount].movingResults.utmEndY = value.ToDouble();
                                        break;
                                    case RiverMovingResults.FirstGoodCellIndex:
                                        _samples[_sampleCount].movingResults.firstGoodCellIndex = value.ToInt();
                                        break;
                                    case RiverMovingResults.TotalInCms:
                                        _samples[_sampleCount].movingResults.totalInCms = value.ToDouble();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Every compass member except magneticError is read with ToShort,
                            // including the temperature and the pitch and roll limits.
                            case RiverSin.RiverCompassSin:
                                switch ((RiverCompass)headerIx)
                                {
                                    case RiverCompass.MagneticError:
                                        _samples[_sampleCount].compassData.magneticError = value.ToFloat();
                                        break;
                                    case RiverCompass.TemperatureInC:
                                        _samples[_sampleCount].compassData.temperatureInC = value.ToShort();
                                        break;
                                    case RiverCompass.AcceleratorX:
                                        _samples[_sampleCount].compassData.acceleratorX = value.ToShort();
                                        break;
                                    case RiverCompass.AcceleratorY:
                                        _samples[_sampleCount].compassData.acceleratorY = value.ToShort();
                                        break;
                                    case RiverCompass.AcceleratorZ:
                                        _samples[_sampleCount].compassData.acceleratorZ = value.ToShort();
                                        break;
                                    case RiverCompass.MagneticsX:
                                        _samples[_sampleCount].compassData.magneticsX = value.ToShort();
                                        break;
                                    case RiverCompass.MagneticsY:
                                        _samples[_sampleCount].compassData.magneticsY = value.ToShort();
                                        break;
                                    case RiverCompass.MagneticsZ:
                                        _samples[_sampleCount].compassData.magneticsZ = value.ToShort();
                                        break;
                                    case RiverCompass.MagneticFlux:
                                        _samples[_sampleCount].compassData.magneticFlux = value.ToShort();
                                        break;
                                    case RiverCompass.PitchMinInDeg:
                                        _samples[_sampleCount].compassData.pitchMinInDeg = value.ToShort();
                                        break;
                                    case RiverCompass.PitchMaxIndeg:
                                        _samples[_sampleCount].compassData.pitchMaxIndeg = value.ToShort();
                                        break;
                                    case RiverCompass.RollMinInDeg:
                                        _samples[_sampleCount].compassData.rollMinInDeg = value.ToShort();
                                        break;
                                    case RiverCompass.RollMaxInDeg:
                                        _samples[_sampleCount].compassData.rollMaxInDeg = value.ToShort();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Supply statistics: the four voltages are floats, the signal level is
                            // a signed short, and the state is a ushort.
                            case RiverSin.RiverPcmStatsSin:
                                switch ((RiverPcmStats)headerIx)
                                {
                                    case RiverPcmStats.PcmAvgVoltageInV:
                                        _samples[_sampleCount].pcmStatus.pcmAvgVoltageInV = value.ToFloat();
                                        break;
                                    case RiverPcmStats.PcmMinVoltageInV:
                                        _samples[_sampleCount].pcmStatus.pcmMinVoltageInV = value.ToFloat();
                                        break;
                                    case RiverPcmStats.BaseAvgVoltageInV:
                                        _samples[_sampleCount].pcmStatus.baseAvgVoltageInV = value.ToFloat();
                                        break;
                                    case RiverPcmStats.BaseMinVoltageInV:
                                        _samples[_sampleCount].pcmStatus.baseMinVoltageInV = value.ToFloat();
                                        break;
                                    case RiverPcmStats.BaseRssiInDbm:
                                        _samples[_sampleCount].pcmStatus.baseRSSIInDbm = value.ToShort();
                                        break;
                                    case RiverPcmStats.BaseState:
                                        _samples[_sampleCount].pcmStatus.baseState = value.ToUshort();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                        }
                    }
                    else
                    {
                        // Reads each element separately by index, 0 to elementCount-1, into a new
                        // array. A zero count gives an empty array. A negative count makes
                        // Enumerable.Range throw ArgumentOutOfRangeException.
                        var array = Enumerable.Range(0, elementCount).Select(ix =>
                            ydfSample.ReadField(field.Name ?? "", field.UnitName, ix)).ToArray();

                        // The array dispatch mirrors the scalar one. Most cases allocate a new
                        // member array of exactly elementCount entries and copy it element by
                        // element, so the stored length follows the data, not a fixed size.
                        switch (((RiverSin)structure.Sin))
                        {
                            case RiverSin.RiverSampleSin:
                                switch ((RiverSampleHeader)headerIx)
                                {
                                    // Status is replaced for every header row that carries it. A
                                    // field with eight elements yields an eight-entry sbyte array,
                                    // each value narrowed with ToSbyte.
                                    case RiverSampleHeader.Status:
                                        _samples[_sampleCount].status = new sbyte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].status[i] = array[i].ToSbyte();
                                        }
                                        break;
                                }
                                break;
                            case RiverSin.RiverSystemSin:
                                switch ((RiverSystem)headerIx)
                                {
                                    // The serial number, frequency, matrix and reference arrays
                                    // are each rebuilt at the field's own length. The two matrices
                                    // are kept as flat int arrays in element order.
                                    case RiverSystem.SerialNumber:
                                        _samples[_sampleCount].system.serialNumber = new byte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].system.serialNumber[i] = array[i].ToByte();
                                        }
                                        break;
                                    case RiverSystem.Frequency:
                                        _samples[_sampleCount].system.frequency = new ushort[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].system.frequency[i] = array[i].ToUshort();
                                        }
                                        break;
                                    case RiverSystem.InstrumentMatrix:
                                        _samples[_sampleCount].system.instrumentMatrix = new int[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].system.instrumentMatrix[i] = array[i].ToInt();
                                        }
                                        break;
                                    case RiverSystem.EarthMatrix:
                                        _samples[_sampleCount].system.earthMatrix = new int[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].system.earthMatrix[i] = array[i].ToInt();
                                        }
                                        break;
                                    case RiverSystem.RssiRef:
                                        _samples[_sampleCount].system.rssiRef = new ushort[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].system.rssiRef[i] = array[i].ToUshort();
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            case RiverSin.RiverSurveySin:
                                switch ((RiverSurvey)headerIx)
                                {
                                    // Only elements 0 and 1 are copied, though the array is sized
                                    // to elementCount. A three-element field leaves the third slot
                                    // at 0. A field with fewer than two elements throws
                                    // IndexOutOfRangeException. The same holds for every
                                    // two-component survey field below.
                                    case RiverSurvey.RotatedMeanVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMeanVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMeanVelocityInMs[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMeanVelocityInMs[1] = array[1].ToFloat();
                                        break;
                                    case RiverSurvey.RotatedTopVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedTopVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedTopVelocityInMs[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedTopVelocityInMs[1] = array[1].ToFloat();
                                        break;
                                    case RiverSurvey.RotatedMidVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMidVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMidVelocityInMs[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedMidVelocityInMs[1] = array[1].ToFloat();
                                        break;
                                    case RiverSurvey.RotatedBotVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedBotVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedBotVelocityInMs[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].rotatedBotVelocityInMs[1] = array[1].ToFloat();
                                        break;
                                    case RiverSurvey.MeanFlowVelocityInMs:
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowVelocityInMs = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowVelocityInMs[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].meanFlowVelocityInMs[1] = array[1].ToFloat();
                                        break;
                                    case RiverSurvey.StartPosition:
                                        _samples[_sampleCount].survey[_surveySampleCount].startPosition = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].startPosition[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].startPosition[1] = array[1].ToFloat();
                                        break;
                                    case RiverSurvey.EndPosition:
                                        _samples[_sampleCount].survey[_surveySampleCount].endPosition = new float[elementCount];
                                        _samples[_sampleCount].survey[_surveySampleCount].endPosition[0] = array[0].ToFloat();
                                        _samples[_sampleCount].survey[_surveySampleCount].endPosition[1] = array[1].ToFloat();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // The velocity mask becomes a byte array with one entry per element of
                            // the field.
                            case RiverSin.RiverProfileScreenSin:
                                switch ((RiverProfileScreen)headerIx)
                                {
                                    case RiverProfileScreen.VelocityMask:
                                        _samples[_sampleCount].profileScreen.velocityMask = new byte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].profileScreen.velocityMask[i] = array[i].ToByte();
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // These multi-element user-setup fields are read into array but not
                            // stored. Each one still counts toward headerIx, so every later field
                            // keeps its position.
                            case RiverSin.RiverUserSetupSin:
                                switch ((RiverUserSetup)headerIx)
                                {
                                    case RiverUserSetup.EdgeSpare1:
                                        break;
                                    case RiverUserSetup.EdgeSpare2:
                                        break;
                                    case RiverUserSetup.ExtraBytes:
                                        break;
                                    case RiverUserSetup.CompassCalSpare2:
                                        break;
                                    case RiverUserSetup.SystemTestNoiseLevel:
                                        break;
                                    case RiverUserSetup.SystemTestSpare:
                                        break;
                                    case RiverUserSetup.SystemTestTime:
                                        break;
                                    case RiverUserSetup.SetTimeStatus:
                                        break;
                                    case RiverUserSetup.SetTimeSpare:
                                        break;
                                    case RiverUserSetup.Spare:
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // This branch covers the packed extrapolation layout. Spare at
                            // position 13 is read and dropped. Each percentage field carries two
                            // elements: the first is the percentage and the second is the matching
                            // spare value.
                            case RiverSin.RiverExtrapolationSin:
                                switch ((RiverExtrapolationSetup)headerIx)
                                {
                                    case RiverExtrapolationSetup.Spare:
                                        break;
                                    case RiverExtrapolationSetup.PercentageTop:
                                        _samples[_sampleCount].extrapolationSetup.percentageTop = array[0].ToByte();
                                        // The extra increment makes this two-element field cover
                                        // two positions. The field sits at position 2, so headerIx
                                        // becomes 3 here and 4 after the loop's own increment; the
                                        // next field then maps to ExponentTop, not SpareTop. The
                                        // bottom pair moves from 8 to 10 in the same way.
                                        headerIx++; //increment one more count
                                        _samples[_sampleCount].extrapolationSetup.spareTop = array[1].ToByte();
                                        break;
                                    case RiverExtrapolationSetup.PercentageBottom:
                                        _samples[_sampleCount].extrapolationSetup.percentageBottom = array[0].ToByte();
                                        headerIx++; //increment one more count
                                        _samples[_sampleCount].extrapolationSetup.spareBottom = array[1].ToByte();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Profile-cell rows fill one column of the jagged arrays allocated by
                            // the profile-cells burst step, with no allocation here. The row being
                            // parsed is the column, and each element of the field is a separate
                            // inner array.
                            case RiverSin.RiverProfileCellsSin:
                                switch ((RiverAdpProfileCells)headerIx)
                                {
                                    case RiverAdpProfileCells.Vel:

                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            // Element i picks one of the four inner arrays and the
                                            // row picks the slot. In a burst of 30 rows, element 2
                                            // of row 7 goes to vel[2][7]. The inner arrays hold
                                            // burst.SampleCount entries, which matches this
                                            // table's rows. An element count above four exceeds
                                            // the outer array and throws.
                                            _samples[_sampleCount].adpProfile.vel[i][sampleIndex] = array[i].ToShort();
                                        }

                                        break;
                                    case RiverAdpProfileCells.VelStd:
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.velStd[i][sampleIndex] = array[i].ToByte();
                                        }

                                        break;
                                    case RiverAdpProfileCells.VelCorrelation:
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.velCorrelation[i][sampleIndex] = array[i].ToByte();
                                        }

                                        break;
                                    case RiverAdpProfileCells.Amp:
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpProfile.amp[i][sampleIndex] = array[i].ToShort();
                                        }

                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // Each bottom-track array is replaced for every row that carries it
                            // and sized to that field's element count. Values are narrowed per
                            // member: uint ranges, byte std and recovery flags, and short
                            // velocity, contrast and strength.
                            case RiverSin.RiverBottomTrackSin:
                                switch ((RiverAdpBtrack)headerIx)
                                {
                                    case RiverAdpBtrack.BeamRange:
                                        _samples[_sampleCount].adpBtrack.beamRange = new uint[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.beamRange[i] = array[i].ToUint();
                                        }

                                        break;
                                    case RiverAdpBtrack.RangeStd:
                                        _samples[_sampleCount].adpBtrack.rangeStd = new byte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.rangeStd[i] = array[i].ToByte();
                                        }

                                        break;
                                    case RiverAdpBtrack.Vel:
                                        _samples[_sampleCount].adpBtrack.vel = new short[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.vel[i] = array[i].ToShort();
                                        }

                                        break;
                                    case RiverAdpBtrack.VelStd:
                                        _samples[_sampleCount].adpBtrack.velStd = new byte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.velStd[i] = array[i].ToByte();
                                        }

                                        break;
                                    case RiverAdpBtrack.Contrast:
                                        _samples[_sampleCount].adpBtrack.contrast = new short[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.contrast[i] = array[i].ToShort();
                                        }

                                        break;
                                    case RiverAdpBtrack.Strength:
                                        _samples[_sampleCount].adpBtrack.strength = new short[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.strength[i] = array[i].ToShort();
                                        }

                                        break;
                                    case RiverAdpBtrack.Recovered:
                                        _samples[_sampleCount].adpBtrack.recovered = new byte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpBtrack.recovered[i] = array[i].ToByte();
                                        }

                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // The multi-element layout of the noise level, stored as one short per
                            // element. Spare1 is read and dropped.
                            case RiverSin.RiverSensorsSin:
                                switch ((RiverAdpSensors)headerIx)
                                {
                                    case RiverAdpSensors.BeamNoiseLevelInCounts:
                                        _samples[_sampleCount].adpSensors.beamNoiseLevelInCounts = new short[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].adpSensors.beamNoiseLevelInCounts[i] = array[i].ToShort();
                                        }

                                        break;
                                    case RiverAdpSensors.Spare1:
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            // ExtraSpare3 is read and dropped; the subsequent headerIx increment
                            // keeps the discard settings after it aligned.
                            case RiverSin.RiverStationSin:
                                switch ((RiverStationSetup)headerIx)
                                {
                                    case RiverStationSetup.ExtraSpare3:
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            case RiverSin.RiverMovingProfileCellsSin:
                                break;
                            // Moving-result arrays are each rebuilt at the field's element count.
                            // The normal and full velocities are kept as doubles, and discharge
                            // and the rotated mean as floats.
                            case RiverSin.RiverMovingResultSin:
                                switch ((RiverMovingResults)headerIx)
                                {
                                    case RiverMovingResults.VelocityMask:
                                        _samples[_sampleCount].movingResults.velocityMask = new byte[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].movingResults.velocityMask[i] = array[i].ToByte();
                                        }
                                        break;
                                    case RiverMovingResults.NormalVelocityInMs:
                                        _samples[_sampleCount].movingResults.normalVelocityInMs = new double[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].movingResults.normalVelocityInMs[i] = array[i].ToDouble();
                                        }
                                        break;
                                    case RiverMovingResults.Discharge:
                                        _samples[_sampleCount].movingResults.discharge = new float[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].movingResults.discharge[i] = array[i].ToFloat();
                                        }
                                        break;
                                    case RiverMovingResults.VelocityInMs:
                                        _samples[_sampleCount].movingResults.velocityInMs = new double[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].movingResults.velocityInMs[i] = array[i].ToDouble();
                                        }
                                        break;
                                    case RiverMovingResults.RotatedMeanVelocityInMs:
                                        _samples[_sampleCount].movingResults.rotatedMeanVelocityInMs = new float[elementCount];
                                        for (int i = 0; i < elementCount; i++)
                                        {
                                            _samples[_sampleCount].movingResults.rotatedMeanVelocityInMs[i] = array[i].ToFloat();
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                break;
                        }
                    }

                    // Advances to the next position on every path, including unmatched and ignored
                    // fields. This keeps every later field aligned with its enum member.
                    headerIx++;
                }

                // Once a row's fields are stored, the write position of the array-backed
                // sub-structures advances, so the next row of the same burst fills the next slot.
                // Other Sins write single members and need no counter.
                if (structure.Sin == (int)RiverSin.RiverSurveySin)
                {
                    _surveySampleCount++;
                }
                else if (structure.Sin == (int)RiverSin.RiverEdgeStatisticsSin)
                {
                    _edgeStatisticsSampleCount++;
                }
                else if (structure.Sin == (int)RiverSin.RiverGpsNavSin)
                {
                    _gpsNavSampleCount++;
                }

                // A row's bursts are child tables that fill the same record. Each burst first has
                // its target arrays sized to burst.SampleCount and is then parsed recursively by
                // this same method.
                if (ydfSample.Bursts != null)
                {
                    foreach (var burst in ydfSample.Bursts)
                    {
                        //reset nav and survey sub struct upon first sample of that type
                        if (burst.Sin == (int) RiverSin.RiverMovingProfileCellsSin)
                        {
                            // Allocates arrays only for the field positions the burst actually
                            // has. The loop runs over the burst's field count, so a burst with two
                            // fields gets vel and velStd, while velCorrelation and amp are left
                            // untouched.
                            for (var i = 0; i < burst.Structure.Fields.Length; i++)
                            {
                                switch ((RiverMovingResultsProfile) i)
                                {
                                    case RiverMovingResultsProfile.Vel:
                                        var velocityArrayLength = burst.SampleCount;
                                        // The outer length is fixed at four, whatever the element
                                        // count of the field; the inner length follows the burst's
                                        // rows. A burst of 12 rows yields four double arrays of 12
                                        // entries each.
                                        _samples[_sampleCount].movingResults.vel = new double[4][];
                                        for (var j = 0; j < _samples[_sampleCount].movingResults.vel.Length; j++)
                                        {
                                            _samples[_sampleCount].movingResults.vel[j] = new double[velocityArrayLength];
                                        }
                                        break;
                                    case RiverMovingResultsProfile.VelStd:
                                        var standardDeviationArrayLength = burst.SampleCount;
                                        _samples[_sampleCount].movingResults.velStd = new byte[4][];
                                        for (var j = 0; j < _samples[_sampleCount].movingResults.velStd.Length; j++)
                                        {
                                            _samples[_sampleCount].movingResults.velStd[j] = new byte[standardDeviationArrayLength];
                                        }
                                        break;
                                    case RiverMovingResultsProfile.VelCorrelation:
                                        var correlationLength = burst.SampleCount;
                                        _samples[_sampleCount].movingResults.velCorrelation = new byte[4][];
                                        for (var j = 0; j < _samples[_sampleCount].movingResults.velCorrelation.Length; j++)
                                        {
                                            _samples[_sampleCount].movingResults.velCorrelation[j] = new byte[correlationLength];
                                        }
                                        break;
                                    case RiverMovingResultsProfile.Amp:
                                        var ampLength = burst.SampleCount;
                                        _samples[_sampleCount].movingResults.amp = new ushort[4][];
                                        for (var j = 0; j < _samples[_sampleCount].movingResults.amp.Length; j++)
                                        {
                                            _samples[_sampleCount].movingResults.amp[j] = new ushort[ampLength];
                                        }
                                        break;
                                }
                            }
                        }
                        else if (burst.Sin == (int) RiverSin.RiverProfileCellsSin)
                        {
                            // Sizes the adpProfile cell arrays in the same way. The recursive call
                            // then writes them as [element][row] in the array path, and because
                            // the inner length equals the burst's row count, every row index fits.
                            for (var i = 0; i < burst.Structure.Fields.Length; i++)
                            {
                                switch ((RiverAdpProfileCells) i)
                                {
                                    case RiverAdpProfileCells.Vel:
                                        var velocityArrayLength = burst.SampleCount;
                                        _samples[_sampleCount].adpProfile.vel = new short[4][];
                                        for (var j = 0; j < _samples[_sampleCount].adpProfile.vel.Length; j++)
                                        {
                                            _samples[_sampleCount].adpProfile.vel[j] = new short[velocityArrayLength];
                                        }

                                        break;
                                    case RiverAdpProfileCells.VelStd:
                                        var standardDeviationArrayLength = burst.SampleCount;
                                        _samples[_sampleCount].adpProfile.velStd = new byte[4][];
                                        for (var j = 0; j < _samples[_sampleCount].adpProfile.velStd.Length; j++)
                                        {
                                            _samples[_sampleCount].adpProfile.velStd[j] = new byte[standardDeviationArrayLength];
                                        }

                                        break;
                                    case RiverAdpProfileCells.VelCorrelation:
                                        var correlationLength = burst.SampleCount;
                                        _samples[_sampleCount].adpProfile.velCorrelation = new byte[4][];
                                        for (var j = 0; j < _samples[_sampleCount].adpProfile.velCorrelation.Length; j++)
                                        {
                                            _samples[_sampleCount].adpProfile.velCorrelation[j] = new byte[correlationLength];
                                        }

                                        break;
                                    case RiverAdpProfileCells.Amp:
                                        var ampLength = burst.SampleCount;
                                        _samples[_sampleCount].adpProfile.amp = new short[4][];
                                        for (var j = 0; j < _samples[_sampleCount].adpProfile.amp.Length; j++)
                                        {
                                            _samples[_sampleCount].adpProfile.amp[j] = new short[ampLength];
                                        }

                                        break;
                                }
                            }
                        }

                        // Survey, edge-statistics and nav bursts each replace the matching array
                        // with one slot per burst row and restart its write position at zero, so
                        // each row's scalar writes go to their own slot. A second burst of the
                        // same Sin within one row discards what the first one filled.
                        if (burst.Sin == (int)RiverSin.RiverSurveySin)
                        {
                            _samples[_sampleCount].survey = new RiverStationarySample.Survey[burst.SampleCount];
                            _surveySampleCount = 0;
                        }
                        else if (burst.Sin == (int)RiverSin.RiverEdgeStatisticsSin)
                        {
                            _samples[_sampleCount].edgeStatistics = new RiverStationarySample.EdgeStatistics[burst.SampleCount];
                            _edgeStatisticsSampleCount = 0;
                        }
                        else if (burst.Sin == (int)RiverSin.RiverGpsNavSin)
                        {
                            _samples[_sampleCount].gpsNav = new RiverStationarySample.GpsNav[burst.SampleCount];
                            _gpsNavSampleCount = 0;
                        }

                        // Parses the burst as a table in its own right. Unless its Sin is
                        // RiverSampleSin, no record is added, and every write goes to
                        // _samples[_sampleCount]. Bursts nested inside it are handled by this same
                        // loop at the next level down.
                        ParseTabledProcessedItem(burst);

                        //increment count only on last burst item
                        if (ReferenceEquals(burst, ydfSample.Bursts[ydfSample.Bursts.Length - 1]))
                        {
                            // Advancing only after the last burst, not after the header fields,
                            // keeps every burst of the row writing into the same record. The check
                            // compares object identity with the final element of the row's burst
                            // array.
                            _sampleCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the absolute distance in milliseconds between the timestamp and _startTime. The
        /// subtraction order is chosen so the span is never negative. For a start of 12:00:00 and a
        /// timestamp of 12:00:01.2506, TotalMilliseconds is 1250.6 and the cast to uint truncates
        /// it to 1250. A timestamp the same distance before the start gives the same result.
        /// </summary>
        private PeldetroVariant TimeStampToTimeMs(PeldetroVariant vtime)
        {
            // Comparing first keeps a negative millisecond count from reaching the uint cast.
            if (_startTime > vtime.ToDateTime())
            {
                return (PeldetroVariant)(uint)(_startTime - vtime.ToDateTime()).TotalMilliseconds;
            }
            else
            {
                return (PeldetroVariant)(uint)(vtime.ToDateTime() - _startTime).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Converts an hhmmss.ss clock value into milliseconds since midnight. The integer part is
        /// split into decimal digit pairs and the fractional part is kept as sub-second time. The
        /// result is a PeldetroVariant holding a double, which callers cast to uint.
        /// </summary>
        private PeldetroVariant UtcTimeHhmmsStoTimeMs(PeldetroVariant vtime)
        {
            var hhmmss = vtime.ToUint();
            // The fraction is the double value minus the integer part from ToUint, so sub-second
            // digits survive. When ToUint yields 123456 for 123456.78, the fraction is about 0.78,
            // subject to binary floating-point rounding.
            var fraction = vtime.ToDouble() - hhmmss;
            // Takes two decimal digits at a time from the right. 123456 gives seconds 56; then
            // 1234 gives minutes 34; then 12 is left for hours. Nothing limits seconds or minutes
            // to 59.
            var seconds = hhmmss % 100;
            hhmmss = hhmmss / 100;
            var minutes = hhmmss % 100;
            hhmmss = hhmmss / 100;
            var hours = hhmmss;
            // Sums the parts as seconds of the day and scales to milliseconds. 12*3600 + 34*60 +
            // 56 = 45296 s; adding 0.78 gives 45296.78 s, returned as 45296780 ms.
            return (PeldetroVariant)((fraction + (seconds + minutes * 60 + hours * 3600)) * 1000d);
        }

        /// <summary>
        /// Sin values that identify each table's structure; ParseTabledProcessedItem compares them
        /// with structure.Sin to choose the sub-structure to fill. Only the numeric values matter,
        /// so declaration order does not. Each value must match the data exactly, and tables with a
        /// Sin not listed here parse to nothing.
        /// </summary>
        enum RiverSin
        {
            RiverSampleSin = 130,
            RiverSystemSin = 131,
            RiverSurveySin = 133,
            RiverSummarySin = 132,
            RiverSystemStatusSin = 143,
            RiverEdgeStatisticsSin = 144,
            RiverScreenSin = 147,
            RiverProfileScreenSin = 150,
            RiverUserSetupSin = 134,
            RiverExtrapolationSin = 149,
            RiverProfileSin = 135,
            RiverProfileCellsSin = 146,
            RiverBottomTrackSin = 136,
            RiverGpsSin = 141,
            RiverGpsNavSin = 148,
            RiverSensorsSin = 137,
            RiverDepthSounderSin = 139,
            RiverStationSin = 138,
            RiverStationResultsSin = 142,
            RiverMovingResultSin = 161,
            RiverMovingProfileCellsSin = 160,
            RiverCompassSin = 162,
            RiverPcmStatsSin = 163
        }

        /// <summary>
        /// Field positions of the header table. The first six are scalars, and Status at position 6
        /// is the only multi-element member, read in the array path.
        /// </summary>
        enum RiverSampleHeader
        {
            SampleNumber = 0,
            SampleTime = 1,
            ActualSampleTime = 2,
            AdpSampleNumber = 3,
            Process = 4,
            Step = 5,
            Status = 6
        }

        /// <summary>
        /// System positions. SerialNumber, Frequency, InstrumentMatrix, EarthMatrix and RssiRef are
        /// handled as arrays; the other eight are stored as bytes. Reordering or removing a member
        /// would move every later field onto the wrong member.
        /// </summary>
        enum RiverSystem
        {
            SerialNumber = 0,
            FirmwareVersion = 1,
            FirmwareRevision = 2,
            NxdcrConfigs = 3,
            CompassRevision = 4,
            Frequency = 5,
            InstrumentMatrix = 6,
            EarthMatrix = 7,
            RssiRef = 8,
            EnableSmartPulse = 9,
            EnableStatMethod = 10,
            Spare1 = 11,
            Spare2 = 12
        }

        /// <summary>
        /// Survey positions run from 0 to 24. Positions 7 to 10, 13, 18 and 19 are two-component
        /// float arrays handled in the array path. The rest are scalars, with the four coordinates
        /// at 20 to 23 read as doubles.
        /// </summary>
        enum RiverSurvey
        {
            AreaInM3 = 0,
            TopInCms = 1,
            MidInCms = 2,
            BotInCms = 3,
            TotalInCms = 4,
            LeftInCms = 5,
            RightInCms = 6,
            RotatedMeanVelocityInMs = 7,
            RotatedTopVelocityInMs = 8,
            RotatedMidVelocityInMs = 9,
            RotatedBotVelocityInMs = 10,
            BoatSpeedInMs = 11,
            WaterSpeedInMs = 12,
            MeanFlowVelocityInMs = 13,
            MeanFlowAngleInDeg = 14,
            StartTrackDistInM = 15,
            EndTrackDistInM = 16,
            TrackDmgInM = 17,
            StartPosition = 18,
            EndPosition = 19,
            StartLatitude = 20,
            StartLongitude = 21,
            EndLatitude = 22,
            EndLongitude = 23,
            StartTrackDmgInM = 24
        }

        /// <summary>
        /// Only one summary position is defined, so any further summary fields are read and
        /// ignored.
        /// </summary>
        enum RiverSummary
        {
            WaterDepthInM = 0
        }

        /// <summary>
        /// System-status positions 0 to 8, all scalars; the parser has no array case for this Sin.
        /// </summary>
        enum RiverSystemStatus
        {
            BatteryVoltage = 0,
            WirelessConState = 1,
            BtStatus = 2,
            DepthStatus = 3,
            GpsGgaStatus = 4,
            GpsVtgStatus = 5,
            SystemStatus = 6,
            GoodCells = 7,
            LastGoodCellIndex = 8
        }

        /// <summary>
        /// Edge-statistics positions 0 to 13, all scalars. The nine navigation positions are stored
        /// as ints and the last four as bytes, including Spare.
        /// </summary>
        enum RiverEdgeStatistics
        {
            SampleNumber = 0,
            NavEastInMm = 1,
            NavNorthInMm = 2,
            NavUpInMm = 3,
            NavMaxEastInMm = 4,
            NavMaxNorthInMm = 5,
            NavMaxUpInMm = 6,
            NavMinEastInMm = 7,
            NavMinNorthInMm = 8,
            NavMinUpInMm = 9,
            BtPg = 10,
            VbPg = 11,
            TwoCellPg = 12,
            Spare = 13
        }

        /// <summary>
        /// Screen positions 0 to 3, each stored as a ushort.
        /// </summary>
        enum RiverScreen
        {
            VertBeam = 0,
            BtDepth = 1,
            BtVel = 2,
            Hpr = 3
        }

        /// <summary>
        /// A single position, the velocity mask, read as a byte array sized to the field's element
        /// count.
        /// </summary>
        enum RiverProfileScreen
        {
            VelocityMask = 0
        }

        /// <summary>
        /// User-setup positions 0 to 52. Positions 12, 16, 30, 36, 45, 46, 49 and 52 are never
        /// stored but still occupy their place in the order. SystemTestTime and SetTimeStatus are
        /// stored only when they arrive as single-element fields.
        /// </summary>
        enum RiverUserSetup
        {
            AvgInterval = 0,
            SamplesPerBurst = 1,
            CoordinateSystem = 2,
            VelocityReference = 3,
            TrackReference = 4,
            DepthReference = 5,
            TransectAzimuthInDeg = 6,
            UserSalinityInPpt = 7,
            MagneticDeclinationInDeg = 8,
            DistanceToBank1 = 9,
            EstimatedQ1 = 10,
            Method1 = 11,
            EdgeSpare1 = 12,
            DistanceToBank2 = 13,
            EstimatedQ2 = 14,
            Method2 = 15,
            EdgeSpare2 = 16,
            StartEdge = 17,
            ScreeningDistanceInMm = 18,
            RatedDischargeInCms = 19,
            StationaryDischargeMethod = 20,
            TranducerDepthInM = 21,
            ScreeningDistanceInM = 22,
            DisableAutoVelocity = 23,
            MeasurementQuality = 24,
            UserTemperatureInC = 25,
            FixedSoundSpeed = 26,
            UseMeasuredTemperature = 27,
            UseFixedSoundSpeed = 28,
            WaterTemperature = 29,
            ExtraBytes = 30,
            CompassCalH = 31,
            CompassCalV = 32,
            CompassCalQ = 33,
            CompassCalType = 34,
            CompassCalDuration = 35,
            CompassCalSpare2 = 36,
            CompassCalM = 37,
            CompassCalTime = 38,
            SystemTestBattery = 39,
            SystemTestDigital = 40,
            SystemTestCompass = 41,
            SystemTestTemperatureSensor = 42,
            SystemTestBtLink = 43,
            SystemTestBtRssi = 44,
            SystemTestNoiseLevel = 45,
            SystemTestSpare = 46,
            SystemTestTime = 47,
            SetTimeStatus = 48,
            SetTimeSpare = 49,
            SetTimePreviousTime = 50,
            SetTimeNewTime = 51,
            Spare = 52
        }
        
        /// <summary>
        /// Two layouts are supported. In one, every member is its own field. In the other,
        /// PercentageTop and PercentageBottom are two-element fields that also carry the spare, and
        /// the parser skips SpareTop and SpareBottom. Spare at 13 is ignored, and DiscardCells and
        /// DiscardPercent stay at 14 and 15.
        /// </summary>
        enum RiverExtrapolationSetup
        {
            FitTypeTop = 0,
            EntireProfileTop = 1,
            PercentageTop = 2,
            SpareTop = 3,
            ExponentTop = 4,
            CellsTop = 5,
            FitTypeBottom = 6,
            EntireProfileBottom = 7,
            PercentageBottom = 8,
            SpareBottom = 9,
            ExponentBottom = 10,
            CellsBottom = 11,
            DiscardType = 12,
            Spare = 13,
            DiscardCells = 14,
            DiscardPercent = 15
        }

        /// <summary>
        /// Profile positions 0 to 16, all scalars, each with a case in the scalar path.
        /// </summary>
        enum RiverAdpProfile
        {
            Beams = 0,
            TransducerType = 1,
            CoordSystem = 2,
            Cells = 3,
            TransducerDepthInMm = 4,
            Pings = 5,
            TransmitLengthInMm = 6,
            BlankDistanceInMm = 7,
            CellSizeInMm = 8,
            VelUnits = 9,
            AmpUnits = 10,
            CellStartInMm = 11,
            AmbiguityVelocityInMs = 12,
            VelocityProfileType = 13,
            AmbiguityResolutionType = 14,
            AmbiguityResolutionBeamSetId = 15,
            Spare = 16
        }

        /// <summary>
        /// Positions of the four per-cell fields, used in two places. The burst step casts each
        /// field index to this enum to choose which adpProfile array to allocate. The recursive
        /// parse casts headerIx to it to choose which array a row's elements go into. Both uses
        /// rely on the same order.
        /// </summary>
        enum RiverAdpProfileCells
        {
            Vel = 0,
            VelStd = 1,
            VelCorrelation = 2,
            Amp = 3
        }

        /// <summary>
        /// Bottom-track positions. Positions 0 to 7 and Range at 15 are scalars, and positions 8 to
        /// 14 are arrays sized to each field's element count.
        /// </summary>
        enum RiverAdpBtrack
        {
            Beams = 0,
            TransducerType = 1,
            Pings = 2,
            GoodPings = 3,
            CoordSystem = 4,
            RangeUnits = 5,
            VelUnits = 6,
            AmpUnits = 7,
            BeamRange = 8,
            RangeStd = 9,
            Vel = 10,
            VelStd = 11,
            Contrast = 12,
            Strength = 13,
            Recovered = 14,
            Range = 15
        }

        /// <summary>
        /// GPS positions 0 to 39, all scalars. The system timestamps at 1, 17, 27 and 31 are made
        /// relative to the start time. The UTC times at 2, 28 and 32 are converted from hhmmss.ss
        /// to milliseconds.
        /// </summary>
        enum RiverGps
        {
            GgaValid = 0,
            GgaSystemTimeStamp = 1,
            GgaUtcTimeOfDay = 2,
            GgaLatitude = 3,
            GgaNs = 4,
            GgaLongtitude = 5,
            GgaEw = 6,
            GgaFixQuality = 7,
            GgaSateliteCount = 8,
            GgaHorizDilution = 9,
            GgaAltitude = 10,
            GgaAltUnit = 11,
            GgaHeightOfGeoid = 12,
            GgaHeightUnit = 13,
            GgaDiffAge = 14,
            GgaDiffStationId = 15,
            VtgValid = 16,
            VtgSystemTimeStamp = 17,
            VtgTrackMadeGoodA = 18,
            VtgTmgRefA = 19,
            VtgTrackMadeGoodB = 20,
            VtgTmgRefB = 21,
            VtgSpeedOverGroundA = 22,
            VtgSogUnitsA = 23,
            VtgSpeedOverGroundB = 24,
            VtgSogUnitsB = 25,
            VtgActiveModeInd = 26,
            SystemTimeStampStart = 27,
            UtcStart = 28,
            LatitudeStart = 29,
            LongitudeStart = 30,
            SystemTimeStampEnd = 31,
            UtcEnd = 32,
            LatitudeEnd = 33,
            LongitudeEnd = 34,
            GsvSatellitesInView = 35,
            RmcMagneticVarianceDegrees = 36,
            UtcStartInDouble = 37,
            UtcEndInDouble = 38,
            UtcDiffTime = 39
        }

        /// <summary>
        /// Nav positions 0 to 10. The two timestamps are made relative to the start time, and
        /// GgaUtcTime is converted from hhmmss.ss to milliseconds.
        /// </summary>
        enum RiverGpsNav
        {
            VtgTimeStamp = 0,
            VtgTmgTrue = 1,
            VtgTmgMag = 2,
            VtgSogMps = 3,
            VtgMode = 4,
            GgaTimeStamp = 5,
            GgaLatitude = 6,
            GgaLongitude = 7,
            GgaQuality = 8,
            GgaAltitude = 9,
            GgaUtcTime = 10
        }

        /// <summary>
        /// Sensor positions 0 to 17. BeamNoiseLevelInCounts at 5 is accepted as a single value or
        /// as an array; Spare1 at 17 is never stored.
        /// </summary>
        enum RiverAdpSensors
        {
            TemperatureInDeg = 0,
            SalinityInPpt = 1,
            HeadingInDeg = 2,
            PitchInDeg = 3,
            RollInDeg = 4,
            BeamNoiseLevelInCounts = 5,
            SoundSpeedInMms = 6,
            PressureInMm = 7,
            TempSamples = 8,
            PressSamples = 9,
            CompassSamples = 10,
            StdPressInMm = 11,
            StdHeadingInDeg = 12,
            StdPitchInDeg = 13,
            StdRollInDeg = 14,
            StdTempInC = 15,
            SensorOrientation = 16,
            Spare1 = 17
        }

        /// <summary>
        /// Depth-sounder positions 0 to 9, all scalars, including Spare1, which is kept as a byte.
        /// </summary>
        enum RiverDepthSounder
        {
            TransducerType = 0,
            Pings = 1,
            GoodPings = 2,
            RangeUnits = 3,
            Range = 4,
            RangeStd = 5,
            Contrast = 6,
            Strength = 7,
            AmpUnits = 8,
            Spare1 = 9
        }

        /// <summary>
        /// Station-setup positions 0 to 41. Positions 26 to 41 repeat the extrapolation settings
        /// inside the station record, where ExtraSpare3 at 39 is the only position that is never
        /// stored.
        /// </summary>
        enum RiverStationSetup
        {
            Active = 0,
            IsEdge = 1,
            MidLocationInTnthMm = 2,
            SensorDepthInTnthMm = 3,
            SurfaceType = 4,
            IceDepthInTnthMm = 5,
            SlushDepthInTnthMm = 6,
            IceThicknessInTnthMm = 7,
            UserWaterDepthInThthMm = 8,
            VelocityCorrectionFactor = 9,
            StationAvgTime = 10,
            StartLocationInTnthMm = 11,
            EndLocationInTnthMm = 12,
            GaugeHeightInTnthMm = 13,
            AuxGaugeHeightInTnthMm = 14,
            GaugeHeightObservationTime = 15,
            EnableCompass = 16,
            IsIslandEdge = 17,
            ScreeningDistanceInTnthMmm = 18,
            StationSampleCount = 19,
            StationId = 20,
            StationNumber = 21,
            IsStationMeasurement = 22,
            StationInvalidSamples = 23,
            UseGps = 24,
            Spare = 25,
            FitTypeTop = 26,
            EntireProfileTop = 27,
            PercentageTop = 28,
            ExtraSpareTop = 29,
            ExponentTop = 30,
            CellsTop = 31,
            FitTypeBot = 32,
            EntireProfileBot = 33,
            PercentageBot = 34,
            ExtraSpareBot = 35,
            ExponentBot = 36,
            CellsBot = 37,
            DiscardType = 38,
            ExtraSpare3 = 39,
            DiscardCells = 40,
            DiscardPercent = 41
        }

        /// <summary>
        /// Station-result positions 0 to 5, all scalars.
        /// </summary>
        enum RiverStationMeasurement
        {
            StationMeanSpeed = 0,
            StationDepth = 1,
            StationWidth = 2,
            StationDischarge = 3,
            TotalDischarge = 4,
            PercentRatedDischarge = 5
        }

        /// <summary>
        /// Moving-result positions 0 to 19. VelocityMask, NormalVelocityInMs, Discharge,
        /// VelocityInMs and RotatedMeanVelocityInMs at 6, 7, 8, 17 and 19 are arrays; the rest are
        /// scalars.
        /// </summary>
        enum RiverMovingResults
        {
            CellStartInM = 0,
            CellSizeInM = 1,
            SensorDepthInM = 2,
            WaterDepthInM = 3,
            BtDepthInM = 4,
            VbDepthInM = 5,
            VelocityMask = 6,
            NormalVelocityInMs = 7,
            Discharge = 8,
            LastGoodCellIndex = 9,
            ValidCellCount = 10,
            DmgVerticalInM = 11,
            UtmStartX = 12,
            UtmStartY = 13,
            UtmEndX = 14,
            UtmEndY = 15,
            FirstGoodCellIndex = 16,
            VelocityInMs = 17,
            TotalInCms = 18,
            RotatedMeanVelocityInMs = 19
        }

        /// <summary>
        /// Used only by the burst step to size the movingResults arrays. The order decides which of
        /// vel, velStd, velCorrelation and amp a burst with fewer than four fields receives.
        /// </summary>
        enum RiverMovingResultsProfile
        {
            Vel = 0,
            VelStd = 1,
            VelCorrelation = 2,
            Amp = 3
        }
        /// <summary>
        /// Compass positions 0 to 12. All are stored as shorts except MagneticError, which is a
        /// float.
        /// </summary>
        enum RiverCompass
        {
            MagneticError = 0,
            TemperatureInC = 1,
            AcceleratorX = 2,
            AcceleratorY = 3,
            AcceleratorZ = 4,
            MagneticsX = 5,
            MagneticsY = 6,
            MagneticsZ = 7,
            MagneticFlux = 8,
            PitchMinInDeg = 9,
            PitchMaxIndeg = 10,
            RollMinInDeg = 11,
            RollMaxInDeg = 12
        }

        /// <summary>
        /// Supply-statistics positions 0 to 5, all scalars.
        /// </summary>
        enum RiverPcmStats
        {
            PcmAvgVoltageInV = 0,
            PcmMinVoltageInV = 1,
            BaseAvgVoltageInV = 2,
            BaseMinVoltageInV = 3,
            BaseRssiInDbm = 4,
            BaseState = 5
        }
        #endregion //Private Methods
    }
}
