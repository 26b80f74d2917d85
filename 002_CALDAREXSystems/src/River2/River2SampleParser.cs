/*
 * Turns records from CALDAREX.Ydf data into River2 samples, either one record at a time as a
 * River2Sample object or many records at once as column arrays in a River2SampleData. The
 * constructor looks up every field path and unit string once and stores the resulting
 * YdfDataAccess handles, along with the positions of the Profile and GpsRecord bursts. After that,
 * ParseSample and ParseSampleData only read through those stored handles. ParseSample fills the
 * scalar and array groups field by field and then hands off to ParseProfile and ParseGpsRecord,
 * which turn the record's bursts into arrays. The accessors and burst indices are assigned only in
 * the constructor, so a parser must be built from the same sample structure as the samples and
 * tables it later reads.
 */
using System;
using YdfSampleStructure = CALDAREX.Ydf.YdfSampleStructure;
using YdfDataAccess = CALDAREX.Ydf.YdfDataAccess;
using YdfSample = CALDAREX.Ydf.YdfSample;
using YdfTable = CALDAREX.Ydf.YdfTable;
using YdfBurstData = CALDAREX.Ydf.YdfBurstData;
using System.Runtime.CompilerServices;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.River2
{
    /// <summary>
    /// Passes the sample structure to BaseSampleParser and overrides ParseSample from it.
    /// ParseSampleData, ParseProfile and ParseGpsRecord are declared here without override.
    /// ParseSample returns one object per record, while ParseSampleData returns whole columns for a
    /// range of records.
    /// </summary>
    public class River2SampleParser : BaseSampleParser<River2Sample>
    {
        /// <summary>
        /// Each accessor below is filled by exactly one lookup in the constructor and is read in
        /// ParseSample (or a burst parser) and again in ParseSampleData. Adding a field therefore
        /// takes a declaration here, a lookup in the constructor and a read in both paths. Both
        /// reads must use the same element type, because the per-record path unboxes with a cast
        /// and the columnar path uses a generic type argument.
        /// </summary>
        YdfDataAccess sampleNumber_accessor;
        YdfDataAccess sampleTime_accessor;
        YdfDataAccess actualSampleTime_accessor;
        YdfDataAccess adp_pingCount_accessor;
        YdfDataAccess adp_pingMethod_accessor;
        YdfDataAccess adp_beamSetId_accessor;
        YdfDataAccess adp_blankingDistance_mm_accessor;
        YdfDataAccess adp_pulseLength_mm_accessor;
        YdfDataAccess adp_pulseLag_mm_accessor;
        YdfDataAccess adp_cellSize_mm_accessor;
        YdfDataAccess adp_cellStart_mm_accessor;
        YdfDataAccess adp_ambiguityVelocity_mmps_accessor;
        YdfDataAccess adp_ambiguityResType_accessor;
        YdfDataAccess adp_ambiguityResBSetId_accessor;
        /// <summary>
        /// The BT block mixes scalar fields (ping counts, beam-set ID) with per-record array fields
        /// (range, velocity, contrast, strength, recovered). ParseSample reads the array fields
        /// with ReadFieldArray, and ParseSampleData reads them with ReadField2D.
        /// </summary>
        YdfDataAccess bt_pingCount_accessor;
        YdfDataAccess bt_goodPingCount_accessor;
        YdfDataAccess bt_beamSetId_accessor;
        YdfDataAccess bt_range_mm_accessor;
        YdfDataAccess bt_rangeStd_mm_accessor;
        YdfDataAccess bt_vel_mmps_accessor;
        YdfDataAccess bt_velStd_mmps_accessor;
        YdfDataAccess bt_contrast_accessor;
        YdfDataAccess bt_strength_dB_accessor;
        YdfDataAccess bt_recovered_pct_accessor;
        /// <summary>
        /// Within the GPS group, only the start and end positions are arrays, of double. Every
        /// other GPS field is a single value per record.
        /// </summary>
        YdfDataAccess gps_timeStart_ms_accessor;
        YdfDataAccess gps_timeEnd_ms_accessor;
        YdfDataAccess gps_utcStart_s_accessor;
        YdfDataAccess gps_utcEnd_s_accessor;
        YdfDataAccess gps_posStart_deg_accessor;
        YdfDataAccess gps_posEnd_deg_accessor;
        YdfDataAccess gps_gsvSatInView_accessor;
        YdfDataAccess gps_rmcMagVarDeg_deg_accessor;
        YdfDataAccess gps_hdtHeading_deg_accessor;
        YdfDataAccess gga_time_ms_accessor;
        YdfDataAccess gga_utcTime_s_accessor;
        YdfDataAccess gga_latLong_deg_accessor;
        YdfDataAccess gga_fixQuality_accessor;
        YdfDataAccess gga_satCount_accessor;
        YdfDataAccess gga_HDOP_accessor;
        YdfDataAccess gga_altitude_m_accessor;
        YdfDataAccess gga_heightOfGeoid_m_accessor;
        YdfDataAccess gga_diffAge_s_accessor;
        YdfDataAccess gga_diffStationID_accessor;
        YdfDataAccess vtg_time_ms_accessor;
        YdfDataAccess vtg_tmgT_deg_accessor;
        YdfDataAccess vtg_tmgM_deg_accessor;
        YdfDataAccess vtg_speed_mps_accessor;
        YdfDataAccess vtg_faaMode_accessor;
        YdfDataAccess sensors_temperature_C_accessor;
        YdfDataAccess sensors_salinity_ppt_accessor;
        YdfDataAccess sensors_battery_v_accessor;
        YdfDataAccess sensors_soundSpeed_mmps_accessor;
        /// <summary>
        /// The VB group has the same field names as BT, but every VB field, range included, is read
        /// as a scalar in both parse methods. Copying a BT read into VB therefore needs the scalar
        /// read form instead of the array form.
        /// </summary>
        YdfDataAccess vb_pingCount_accessor;
        YdfDataAccess vb_goodPingCount_accessor;
        YdfDataAccess vb_beamSetId_accessor;
        YdfDataAccess vb_range_mm_accessor;
        YdfDataAccess vb_rangeStd_mm_accessor;
        YdfDataAccess vb_contrast_accessor;
        YdfDataAccess vb_strength_dB_accessor;
        YdfDataAccess compass_heading_deg_accessor;
        YdfDataAccess compass_pitch_deg_accessor;
        YdfDataAccess compass_roll_deg_accessor;
        YdfDataAccess compass_stdHeading_deg_accessor;
        YdfDataAccess compass_stdPitch_deg_accessor;
        YdfDataAccess compass_stdRoll_deg_accessor;
        YdfDataAccess compass_magError_pct_accessor;
        YdfDataAccess compass_temperature_C_accessor;
        YdfDataAccess compass_accX_accessor;
        YdfDataAccess compass_accY_accessor;
        YdfDataAccess compass_accZ_accessor;
        YdfDataAccess compass_magX_accessor;
        YdfDataAccess compass_magY_accessor;
        YdfDataAccess compass_magZ_accessor;
        YdfDataAccess compass_magFlux_accessor;
        /// <summary>
        /// These four accessors belong to the Profile burst. They are read from each burst item in
        /// ParseProfile, and through ReadBurstField2D in ParseSampleData, never directly from the
        /// top-level record.
        /// </summary>
        YdfDataAccess profile_vel_mmps_accessor;
        YdfDataAccess profile_velStd_mmps_accessor;
        YdfDataAccess profile_corScore_pct_accessor;
        YdfDataAccess profile_amp_dB_accessor;
        /// <summary>
        /// These accessors belong to the GpsRecord burst. The per-record path reads them from burst
        /// items in ParseGpsRecord, and the columnar path reads them through ReadBurstField and
        /// ReadBurstField2D.
        /// </summary>
        YdfDataAccess gpsRecord_ggaTime_ms_accessor;
        YdfDataAccess gpsRecord_ggaUtcTime_ms_accessor;
        YdfDataAccess gpsRecord_ggaLatLong_deg_accessor;
        YdfDataAccess gpsRecord_ggaFixQuality_accessor;
        YdfDataAccess gpsRecord_ggaAltitude_m_accessor;
        YdfDataAccess gpsRecord_vtgTime_ms_accessor;
        YdfDataAccess gpsRecord_vtgTmgT_deg_accessor;
        YdfDataAccess gpsRecord_vtgTmgM_deg_accessor;
        YdfDataAccess gpsRecord_vtgSpeed_mps_accessor;
        YdfDataAccess gpsRecord_vtgFaaMode_accessor;

        /// <summary>
        /// Positions of the Profile and GpsRecord structures in the sample structure's burst list,
        /// found by name in the constructor. The burst parsers treat a negative value as "no such
        /// burst" and return an empty array. ParseSampleData does not read these two fields.
        /// </summary>
        int Profile_burstIndex;
        int GpsRecord_burstIndex;

        /// <summary>
        /// Does every name lookup up front, so parsing a record does no string searches. Each call
        /// passes the field's path, a unit string ("" where the field has no unit) and 0 as the
        /// third argument. The stored handle is what every later read uses.
        /// </summary>
        public River2SampleParser(YdfSampleStructure sampleStructure)
            : base(sampleStructure)
        {
            // The first three paths have no group prefix and land directly on River2Sample, unlike
            // the dotted paths that follow.
            sampleNumber_accessor = sampleStructure.GetFieldAccessOrNullAccess("SampleNumber", "", 0);
            sampleTime_accessor = sampleStructure.GetFieldAccessOrNullAccess("SampleTime", "", 0);
            actualSampleTime_accessor = sampleStructure.GetFieldAccessOrNullAccess("ActualSampleTime", "", 0);
            // Dotted paths take the form Group.Field. The group prefix lines up with the
            // sub-object the value is written to in ParseSample: ADP goes to sample.adp, BT to
            // sample.bt, and so on. It also lines up with the prefix of the River2SampleData
            // member in ParseSampleData.
            adp_pingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.PingCount", "", 0);
            adp_pingMethod_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.PingMethod", "", 0);
            adp_beamSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.BeamSetId", "", 0);
            // The unit string passed here is repeated as the suffix of the accessor name and of
            // the sample members: "mm" gives _mm, "mm/s" gives _mmps, "deg" gives _deg. Changing a
            // unit here leaves those names as they are.
            adp_blankingDistance_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.BlankingDistance", "mm", 0);
            adp_pulseLength_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.PulseLength", "mm", 0);
            adp_pulseLag_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.PulseLag", "mm", 0);
            adp_cellSize_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.CellSize", "mm", 0);
            adp_cellStart_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.CellStart", "mm", 0);
            // "mm/s" is spelled _mmps in every member name. AmbiguityVelocity is read as float in
            // both parse methods, while the other ADP distances are integer types.
            adp_ambiguityVelocity_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.AmbiguityVelocity", "mm/s", 0);
            adp_ambiguityResType_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.AmbiguityResType", "", 0);
            adp_ambiguityResBSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess("ADP.AmbiguityResBSetId", "", 0);
            // BT.PingCount is read as byte, while ADP.PingCount above is read as ushort. Each
            // field's cast follows its own stored type, not its name.
            bt_pingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.PingCount", "", 0);
            bt_goodPingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.GoodPingCount", "", 0);
            bt_beamSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.BeamSetId", "", 0);
            bt_range_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.Range", "mm", 0);
            bt_rangeStd_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.RangeStd", "mm", 0);
            bt_vel_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.Vel", "mm/s", 0);
            bt_velStd_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.VelStd", "mm/s", 0);
            bt_contrast_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.Contrast", "", 0);
            bt_strength_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.Strength", "dB", 0);
            bt_recovered_pct_accessor = sampleStructure.GetFieldAccessOrNullAccess("BT.Recovered", "%", 0);
            gps_timeStart_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.TimeStart", "ms", 0);
            gps_timeEnd_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.TimeEnd", "ms", 0);
            gps_utcStart_s_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.UtcStart", "s", 0);
            gps_utcEnd_s_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.UtcEnd", "s", 0);
            gps_posStart_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.PosStart", "deg", 0);
            gps_posEnd_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.PosEnd", "deg", 0);
            gps_gsvSatInView_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.GsvSatInView", "", 0);
            gps_rmcMagVarDeg_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.RmcMagVarDeg", "deg", 0);
            gps_hdtHeading_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GPS.HdtHeading", "deg", 0);
            // The GGA and VTG groups each hold one value per record. GpsRecord repeats similar
            // fields once per burst item.
            gga_time_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.Time", "ms", 0);
            gga_utcTime_s_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.UtcTime", "s", 0);
            gga_latLong_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.LatLong", "deg", 0);
            gga_fixQuality_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.FixQuality", "", 0);
            gga_satCount_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.SatCount", "", 0);
            gga_HDOP_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.HDOP", "", 0);
            gga_altitude_m_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.Altitude", "m", 0);
            gga_heightOfGeoid_m_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.HeightOfGeoid", "m", 0);
            gga_diffAge_s_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.DiffAge", "s", 0);
            gga_diffStationID_accessor = sampleStructure.GetFieldAccessOrNullAccess("GGA.DiffStationID", "", 0);
            vtg_time_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("VTG.Time", "ms", 0);
            vtg_tmgT_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("VTG.TmgT", "deg", 0);
            vtg_tmgM_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("VTG.TmgM", "deg", 0);
            vtg_speed_mps_accessor = sampleStructure.GetFieldAccessOrNullAccess("VTG.Speed", "m/s", 0);
            vtg_faaMode_accessor = sampleStructure.GetFieldAccessOrNullAccess("VTG.FaaMode", "", 0);
            // SoundSpeed is in mm/s and read as int. The other three sensor values are read as
            // float.
            sensors_temperature_C_accessor = sampleStructure.GetFieldAccessOrNullAccess("Sensors.Temperature", "C", 0);
            sensors_salinity_ppt_accessor = sampleStructure.GetFieldAccessOrNullAccess("Sensors.Salinity", "ppt", 0);
            sensors_battery_v_accessor = sampleStructure.GetFieldAccessOrNullAccess("Sensors.Battery", "v", 0);
            sensors_soundSpeed_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess("Sensors.SoundSpeed", "mm/s", 0);
            vb_pingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.PingCount", "", 0);
            vb_goodPingCount_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.GoodPingCount", "", 0);
            vb_beamSetId_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.BeamSetId", "", 0);
            vb_range_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.Range", "mm", 0);
            vb_rangeStd_mm_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.RangeStd", "mm", 0);
            vb_contrast_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.Contrast", "", 0);
            vb_strength_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess("VB.Strength", "dB", 0);
            // Compass orientation values and their standard deviations are read as float.
            // Temperature, the acceleration and magnetic axes and MagFlux are read as short in
            // both parse methods.
            compass_heading_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.Heading", "deg", 0);
            compass_pitch_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.Pitch", "deg", 0);
            compass_roll_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.Roll", "deg", 0);
            compass_stdHeading_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.StdHeading", "deg", 0);
            compass_stdPitch_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.StdPitch", "deg", 0);
            compass_stdRoll_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.StdRoll", "deg", 0);
            compass_magError_pct_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.MagError", "%", 0);
            compass_temperature_C_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.Temperature", "C", 0);
            compass_accX_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.AccX", "", 0);
            compass_accY_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.AccY", "", 0);
            compass_accZ_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.AccZ", "", 0);
            compass_magX_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.MagX", "", 0);
            compass_magY_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.MagY", "", 0);
            compass_magZ_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.MagZ", "", 0);
            compass_magFlux_accessor = sampleStructure.GetFieldAccessOrNullAccess("Compass.MagFlux", "", 0);
            // The Profile and GpsRecord fields are looked up on the same sampleStructure as the
            // top-level fields. They are only used against burst items (per record) or burst
            // columns (in ParseSampleData).
            profile_vel_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess("Profile.Vel", "mm/s", 0);
            profile_velStd_mmps_accessor = sampleStructure.GetFieldAccessOrNullAccess("Profile.VelStd", "mm/s", 0);
            profile_corScore_pct_accessor = sampleStructure.GetFieldAccessOrNullAccess("Profile.CorScore", "%", 0);
            profile_amp_dB_accessor = sampleStructure.GetFieldAccessOrNullAccess("Profile.Amp", "dB", 0);
            // GpsRecord.GgaUtcTime is given "ms", whereas GGA.UtcTime above is given "s". The
            // member suffixes follow these strings (ggaUtcTime_ms versus utcTime_s).
            gpsRecord_ggaTime_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.GgaTime", "ms", 0);
            gpsRecord_ggaUtcTime_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.GgaUtcTime", "ms", 0);
            gpsRecord_ggaLatLong_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.GgaLatLong", "deg", 0);
            gpsRecord_ggaFixQuality_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.GgaFixQuality", "", 0);
            gpsRecord_ggaAltitude_m_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.GgaAltitude", "m", 0);
            gpsRecord_vtgTime_ms_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.VtgTime", "ms", 0);
            gpsRecord_vtgTmgT_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.VtgTmgT", "deg", 0);
            gpsRecord_vtgTmgM_deg_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.VtgTmgM", "deg", 0);
            gpsRecord_vtgSpeed_mps_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.VtgSpeed", "m/s", 0);
            gpsRecord_vtgFaaMode_accessor = sampleStructure.GetFieldAccessOrNullAccess("GpsRecord.VtgFaaMode", "", 0);

            // These names must match the burst structure names exactly. For example, if the
            // structure has no "GpsRecord" burst, the index is negative, and every parsed sample
            // gets a zero-length gpsRecord array instead of an exception from Bursts[-1].
            Profile_burstIndex = sampleStructure.BurstStructures.IndexOfName("Profile");
            GpsRecord_burstIndex = sampleStructure.BurstStructures.IndexOfName("GpsRecord");
        }


        /// <summary>
        /// Builds a new River2Sample on every call and fills it group by group from the accessors
        /// resolved in the constructor. Writes go straight into sample.adp, sample.bt and the other
        /// groups right after construction, so those groups must already be usable, which means
        /// non-null if they are reference types. The two burst arrays are filled last.
        /// </summary>
        public override River2Sample ParseSample(YdfSample ydfSample)
        {
            River2Sample sample = new River2Sample();
            // Scalar fields come back from ReadField as object and are cast to the member type.
            // Array fields use ReadFieldArray<T> with the element type given directly.
            sample.sampleNumber = (uint)ydfSample.ReadField(sampleNumber_accessor);
            sample.sampleTime = (System.DateTime)ydfSample.ReadField(sampleTime_accessor);
            sample.actualSampleTime = (System.DateTime)ydfSample.ReadField(actualSampleTime_accessor);
            sample.adp.pingCount = (ushort)ydfSample.ReadField(adp_pingCount_accessor);
            sample.adp.pingMethod = (byte)ydfSample.ReadField(adp_pingMethod_accessor);
            sample.adp.beamSetId = (byte)ydfSample.ReadField(adp_beamSetId_accessor);
            sample.adp.blankingDistance_mm = (ushort)ydfSample.ReadField(adp_blankingDistance_mm_accessor);
            sample.adp.pulseLength_mm = (ushort)ydfSample.ReadField(adp_pulseLength_mm_accessor);
            sample.adp.pulseLag_mm = (ushort)ydfSample.ReadField(adp_pulseLag_mm_accessor);
            sample.adp.cellSize_mm = (ushort)ydfSample.ReadField(adp_cellSize_mm_accessor);
            sample.adp.cellStart_mm = (uint)ydfSample.ReadField(adp_cellStart_mm_accessor);
            // The (float) cast is an unboxing cast. Unboxing only succeeds when the
            // boxed value is exactly that type. If a field's stored type in the file differs from
            // the cast (for example double instead of float), this line throws
            // InvalidCastException instead of converting. Every cast in ParseSample and the burst
            // parsers has the same rule.
            sample.adp.ambiguityVelocity_mmps = (float)ydfSample.ReadField(adp_ambiguityVelocity_mmps_accessor);
            sample.adp.ambiguityResType = (byte)ydfSample.ReadField(adp_ambiguityResType_accessor);
            sample.adp.ambiguityResBSetId = (byte)ydfSample.ReadField(adp_ambiguityResBSetId_accessor);
            // The BT counts and beam-set ID are bytes. The next seven BT fields are whole arrays
            // per record, each with its own element type, and those types must match
            // ReadField2D<T> in ParseSampleData.
            sample.bt.pingCount = (byte)ydfSample.ReadField(bt_pingCount_accessor);
            sample.bt.goodPingCount = (byte)ydfSample.ReadField(bt_goodPingCount_accessor);
            sample.bt.beamSetId = (byte)ydfSample.ReadField(bt_beamSetId_accessor);
            sample.bt.range_mm = ydfSample.ReadFieldArray<uint>(bt_range_mm_accessor);
            sample.bt.rangeStd_mm = ydfSample.ReadFieldArray<ushort>(bt_rangeStd_mm_accessor);
            sample.bt.vel_mmps = ydfSample.ReadFieldArray<float>(bt_vel_mmps_accessor);
            sample.bt.velStd_mmps = ydfSample.ReadFieldArray<ushort>(bt_velStd_mmps_accessor);
            sample.bt.contrast = ydfSample.ReadFieldArray<short>(bt_contrast_accessor);
            sample.bt.strength_dB = ydfSample.ReadFieldArray<short>(bt_strength_dB_accessor);
            sample.bt.recovered_pct = ydfSample.ReadFieldArray<byte>(bt_recovered_pct_accessor);
            sample.gps.timeStart_ms = (uint)ydfSample.ReadField(gps_timeStart_ms_accessor);
            sample.gps.timeEnd_ms = (uint)ydfSample.ReadField(gps_timeEnd_ms_accessor);
            sample.gps.utcStart_s = (uint)ydfSample.ReadField(gps_utcStart_s_accessor);
            sample.gps.utcEnd_s = (uint)ydfSample.ReadField(gps_utcEnd_s_accessor);
            // Start and end positions are double arrays whose length comes from the record.
            // Nothing here checks that they hold a particular number of values.
            sample.gps.posStart_deg = ydfSample.ReadFieldArray<double>(gps_posStart_deg_accessor);
            sample.gps.posEnd_deg = ydfSample.ReadFieldArray<double>(gps_posEnd_deg_accessor);
            sample.gps.gsvSatInView = (byte)ydfSample.ReadField(gps_gsvSatInView_accessor);
            sample.gps.rmcMagVarDeg_deg = (float)ydfSample.ReadField(gps_rmcMagVarDeg_deg_accessor);
            sample.gps.hdtHeading_deg = (float)ydfSample.ReadField(gps_hdtHeading_deg_accessor);
            // The GGA time fields are uint: time_ms in ms and utcTime_s in seconds. The
            // latitude/longitude value is a double array like the GPS positions.
            sample.gga.time_ms = (uint)ydfSample.ReadField(gga_time_ms_accessor);
            sample.gga.utcTime_s = (uint)ydfSample.ReadField(gga_utcTime_s_accessor);
            sample.gga.latLong_deg = ydfSample.ReadFieldArray<double>(gga_latLong_deg_accessor);
            sample.gga.fixQuality = (byte)ydfSample.ReadField(gga_fixQuality_accessor);
            sample.gga.satCount = (byte)ydfSample.ReadField(gga_satCount_accessor);
            sample.gga.HDOP = (float)ydfSample.ReadField(gga_HDOP_accessor);
            sample.gga.altitude_m = (float)ydfSample.ReadField(gga_altitude_m_accessor);
            sample.gga.heightOfGeoid_m = (float)ydfSample.ReadField(gga_heightOfGeoid_m_accessor);
            sample.gga.diffAge_s = (ushort)ydfSample.ReadField(gga_diffAge_s_accessor);
            // DiffStationID is read as int, unlike the other GGA scalars, which are byte, ushort,
            // uint or float.
            sample.gga.diffStationID = (int)ydfSample.ReadField(gga_diffStationID_accessor);
            sample.vtg.time_ms = (uint)ydfSample.ReadField(vtg_time_ms_accessor);
            sample.vtg.tmgT_deg = (float)ydfSample.ReadField(vtg_tmgT_deg_accessor);
            sample.vtg.tmgM_deg = (float)ydfSample.ReadField(vtg_tmgM_deg_accessor);
            sample.vtg.speed_mps = (float)ydfSample.ReadField(vtg_speed_mps_accessor);
            // FaaMode is the only signed byte read here. The same sbyte type is used for VTG and
            // GpsRecord FaaMode in all three places that read it.
            sample.vtg.faaMode = (sbyte)ydfSample.ReadField(vtg_faaMode_accessor);
            sample.sensors.temperature_C = (float)ydfSample.ReadField(sensors_temperature_C_accessor);
            sample.sensors.salinity_ppt = (float)ydfSample.ReadField(sensors_salinity_ppt_accessor);
            sample.sensors.battery_v = (float)ydfSample.ReadField(sensors_battery_v_accessor);
            sample.sensors.soundSpeed_mmps = (int)ydfSample.ReadField(sensors_soundSpeed_mmps_accessor);
            sample.vb.pingCount = (byte)ydfSample.ReadField(vb_pingCount_accessor);
            sample.vb.goodPingCount = (byte)ydfSample.ReadField(vb_goodPingCount_accessor);
            sample.vb.beamSetId = (byte)ydfSample.ReadField(vb_beamSetId_accessor);
            // VB.Range is a single uint per record, while BT.Range is a uint array. Changing
            // either one means changing the read form as well as the type.
            sample.vb.range_mm = (uint)ydfSample.ReadField(vb_range_mm_accessor);
            sample.vb.rangeStd_mm = (ushort)ydfSample.ReadField(vb_rangeStd_mm_accessor);
            sample.vb.contrast = (short)ydfSample.ReadField(vb_contrast_accessor);
            sample.vb.strength_dB = (short)ydfSample.ReadField(vb_strength_dB_accessor);
            sample.compass.heading_deg = (float)ydfSample.ReadField(compass_heading_deg_accessor);
            sample.compass.pitch_deg = (float)ydfSample.ReadField(compass_pitch_deg_accessor);
            sample.compass.roll_deg = (float)ydfSample.ReadField(compass_roll_deg_accessor);
            sample.compass.stdHeading_deg = (float)ydfSample.ReadField(compass_stdHeading_deg_accessor);
            sample.compass.stdPitch_deg = (float)ydfSample.ReadField(compass_stdPitch_deg_accessor);
            sample.compass.stdRoll_deg = (float)ydfSample.ReadField(compass_stdRoll_deg_accessor);
            sample.compass.magError_pct = (float)ydfSample.ReadField(compass_magError_pct_accessor);
            // Compass temperature is read as short, while the sensors temperature above is float.
            // The two are separate fields with separate types.
            sample.compass.temperature_C = (short)ydfSample.ReadField(compass_temperature_C_accessor);
            sample.compass.accX = (short)ydfSample.ReadField(compass_accX_accessor);
            sample.compass.accY = (short)ydfSample.ReadField(compass_accY_accessor);
            sample.compass.accZ = (short)ydfSample.ReadField(compass_accZ_accessor);
            sample.compass.magX = (short)ydfSample.ReadField(compass_magX_accessor);
            sample.compass.magY = (short)ydfSample.ReadField(compass_magY_accessor);
            sample.compass.magZ = (short)ydfSample.ReadField(compass_magZ_accessor);
            sample.compass.magFlux = (short)ydfSample.ReadField(compass_magFlux_accessor);
            // Both burst parsers return either a new array or a zero-length array, never null.
            // Callers can loop over sample.profile and sample.gpsRecord without a null check.
            sample.profile = ParseProfile(ydfSample);
            sample.gpsRecord = ParseGpsRecord(ydfSample);

            return sample;
        }

        /// <summary>
        /// Reads whole columns instead of one record. startSample and sampleCount are passed
        /// unchanged to every read, so all members of the result cover the same range of records.
        /// The defaults are 0 and -1, and how -1 is handled is up to YdfTable.
        /// </summary>
        public River2SampleData ParseSampleData(YdfTable ydfTable, int startSample = 0, int sampleCount = -1)
        {
            River2SampleData sampleData = new River2SampleData();
            // Fields that ParseSample reads as scalars use ReadField<T> here with 0 as the second
            // argument. Fields that ParseSample reads with ReadFieldArray use ReadField2D<T>
            // without that argument. The element types match the per-record path one for one.
            sampleData.sampleNumber = ydfTable.ReadField<uint>(sampleNumber_accessor, 0, startSample, sampleCount);
            sampleData.sampleTime = ydfTable.ReadField<System.DateTime>(sampleTime_accessor, 0, startSample, sampleCount);
            sampleData.actualSampleTime = ydfTable.ReadField<System.DateTime>(actualSampleTime_accessor, 0, startSample, sampleCount);
            sampleData.adp_PingCount = ydfTable.ReadField<ushort>(adp_pingCount_accessor, 0, startSample, sampleCount);
            sampleData.adp_PingMethod = ydfTable.ReadField<byte>(adp_pingMethod_accessor, 0, startSample, sampleCount);
            sampleData.adp_BeamSetId = ydfTable.ReadField<byte>(adp_beamSetId_accessor, 0, startSample, sampleCount);
            sampleData.adp_BlankingDistance_mm = ydfTable.ReadField<ushort>(adp_blankingDistance_mm_accessor, 0, startSample, sampleCount);
            sampleData.adp_PulseLength_mm = ydfTable.ReadField<ushort>(adp_pulseLength_mm_accessor, 0, startSample, sampleCount);
            sampleData.adp_PulseLag_mm = ydfTable.ReadField<ushort>(adp_pulseLag_mm_accessor, 0, startSample, sampleCount);
            sampleData.adp_CellSize_mm = ydfTable.ReadField<ushort>(adp_cellSize_mm_accessor, 0, startSample, sampleCount);
            sampleData.adp_CellStart_mm = ydfTable.ReadField<uint>(adp_cellStart_mm_accessor, 0, startSample, sampleCount);
            sampleData.adp_AmbiguityVelocity_mmps = ydfTable.ReadField<float>(adp_ambiguityVelocity_mmps_accessor, 0, startSample, sampleCount);
            sampleData.adp_AmbiguityResType = ydfTable.ReadField<byte>(adp_ambiguityResType_accessor, 0, startSample, sampleCount);
            sampleData.adp_AmbiguityResBSetId = ydfTable.ReadField<byte>(adp_ambiguityResBSetId_accessor, 0, startSample, sampleCount);
            sampleData.bt_PingCount = ydfTable.ReadField<byte>(bt_pingCount_accessor, 0, startSample, sampleCount);
            sampleData.bt_GoodPingCount = ydfTable.ReadField<byte>(bt_goodPingCount_accessor, 0, startSample, sampleCount);
            sampleData.bt_BeamSetId = ydfTable.ReadField<byte>(bt_beamSetId_accessor, 0, startSample, sampleCount);
            // The seven BT array fields switch to ReadField2D, the same set that ParseSample reads
            // with ReadFieldArray. The BT scalars just above still use ReadField.
            sampleData.bt_Range_mm = ydfTable.ReadField2D<uint>(bt_range_mm_accessor, startSample, sampleCount);
            sampleData.bt_RangeStd_mm = ydfTable.ReadField2D<ushort>(bt_rangeStd_mm_accessor, startSample, sampleCount);
            sampleData.bt_Vel_mmps = ydfTable.ReadField2D<float>(bt_vel_mmps_accessor, startSample, sampleCount);
            sampleData.bt_VelStd_mmps = ydfTable.ReadField2D<ushort>(bt_velStd_mmps_accessor, startSample, sampleCount);
            sampleData.bt_Contrast = ydfTable.ReadField2D<short>(bt_contrast_accessor, startSample, sampleCount);
            sampleData.bt_Strength_dB = ydfTable.ReadField2D<short>(bt_strength_dB_accessor, startSample, sampleCount);
            sampleData.bt_Recovered_pct = ydfTable.ReadField2D<byte>(bt_recovered_pct_accessor, startSample, sampleCount);
            sampleData.gps_TimeStart_ms = ydfTable.ReadField<uint>(gps_timeStart_ms_accessor, 0, startSample, sampleCount);
            sampleData.gps_TimeEnd_ms = ydfTable.ReadField<uint>(gps_timeEnd_ms_accessor, 0, startSample, sampleCount);
            sampleData.gps_UtcStart_s = ydfTable.ReadField<uint>(gps_utcStart_s_accessor, 0, startSample, sampleCount);
            sampleData.gps_UtcEnd_s = ydfTable.ReadField<uint>(gps_utcEnd_s_accessor, 0, startSample, sampleCount);
            // Both GPS positions and, further down, the GGA latitude/longitude come back as double
            // 2D data, matching their double arrays per record.
            sampleData.gps_PosStart_deg = ydfTable.ReadField2D<double>(gps_posStart_deg_accessor, startSample, sampleCount);
            sampleData.gps_PosEnd_deg = ydfTable.ReadField2D<double>(gps_posEnd_deg_accessor, startSample, sampleCount);
            sampleData.gps_GsvSatInView = ydfTable.ReadField<byte>(gps_gsvSatInView_accessor, 0, startSample, sampleCount);
            sampleData.gps_RmcMagVarDeg_deg = ydfTable.ReadField<float>(gps_rmcMagVarDeg_deg_accessor, 0, startSample, sampleCount);
            sampleData.gps_HdtHeading_deg = ydfTable.ReadField<float>(gps_hdtHeading_deg_accessor, 0, startSample, sampleCount);
            sampleData.gga_Time_ms = ydfTable.ReadField<uint>(gga_time_ms_accessor, 0, startSample, sampleCount);
            sampleData.gga_UtcTime_s = ydfTable.ReadField<uint>(gga_utcTime_s_accessor, 0, startSample, sampleCount);
            sampleData.gga_LatLong_deg = ydfTable.ReadField2D<double>(gga_latLong_deg_accessor, startSample, sampleCount);
            sampleData.gga_FixQuality = ydfTable.ReadField<byte>(gga_fixQuality_accessor, 0, startSample, sampleCount);
            sampleData.gga_SatCount = ydfTable.ReadField<byte>(gga_satCount_accessor, 0, startSample, sampleCount);
            sampleData.gga_HDOP = ydfTable.ReadField<float>(gga_HDOP_accessor, 0, startSample, sampleCount);
            sampleData.gga_Altitude_m = ydfTable.ReadField<float>(gga_altitude_m_accessor, 0, startSample, sampleCount);
            sampleData.gga_HeightOfGeoid_m = ydfTable.ReadField<float>(gga_heightOfGeoid_m_accessor, 0, startSample, sampleCount);
            sampleData.gga_DiffAge_s = ydfTable.ReadField<ushort>(gga_diffAge_s_accessor, 0, startSample, sampleCount);
            sampleData.gga_DiffStationID = ydfTable.ReadField<int>(gga_diffStationID_accessor, 0, startSample, sampleCount);
            sampleData.vtg_Time_ms = ydfTable.ReadField<uint>(vtg_time_ms_accessor, 0, startSample, sampleCount);
            sampleData.vtg_TmgT_deg = ydfTable.ReadField<float>(vtg_tmgT_deg_accessor, 0, startSample, sampleCount);
            sampleData.vtg_TmgM_deg = ydfTable.ReadField<float>(vtg_tmgM_deg_accessor, 0, startSample, sampleCount);
            sampleData.vtg_Speed_mps = ydfTable.ReadField<float>(vtg_speed_mps_accessor, 0, startSample, sampleCount);
            sampleData.vtg_FaaMode = ydfTable.ReadField<sbyte>(vtg_faaMode_accessor, 0, startSample, sampleCount);
            sampleData.sensors_Temperature_C = ydfTable.ReadField<float>(sensors_temperature_C_accessor, 0, startSample, sampleCount);
            sampleData.sensors_Salinity_ppt = ydfTable.ReadField<float>(sensors_salinity_ppt_accessor, 0, startSample, sampleCount);
            sampleData.sensors_Battery_v = ydfTable.ReadField<float>(sensors_battery_v_accessor, 0, startSample, sampleCount);
            sampleData.sensors_SoundSpeed_mmps = ydfTable.ReadField<int>(sensors_soundSpeed_mmps_accessor, 0, startSample, sampleCount);
            sampleData.vb_PingCount = ydfTable.ReadField<byte>(vb_pingCount_accessor, 0, startSample, sampleCount);
            sampleData.vb_GoodPingCount = ydfTable.ReadField<byte>(vb_goodPingCount_accessor, 0, startSample, sampleCount);
            sampleData.vb_BeamSetId = ydfTable.ReadField<byte>(vb_beamSetId_accessor, 0, startSample, sampleCount);
            // VB.Range uses ReadField<uint> rather than ReadField2D, because each record holds a
            // single value for it.
            sampleData.vb_Range_mm = ydfTable.ReadField<uint>(vb_range_mm_accessor, 0, startSample, sampleCount);
            sampleData.vb_RangeStd_mm = ydfTable.ReadField<ushort>(vb_rangeStd_mm_accessor, 0, startSample, sampleCount);
            sampleData.vb_Contrast = ydfTable.ReadField<short>(vb_contrast_accessor, 0, startSample, sampleCount);
            sampleData.vb_Strength_dB = ydfTable.ReadField<short>(vb_strength_dB_accessor, 0, startSample, sampleCount);
            sampleData.compass_Heading_deg = ydfTable.ReadField<float>(compass_heading_deg_accessor, 0, startSample, sampleCount);
            sampleData.compass_Pitch_deg = ydfTable.ReadField<float>(compass_pitch_deg_accessor, 0, startSample, sampleCount);
            sampleData.compass_Roll_deg = ydfTable.ReadField<float>(compass_roll_deg_accessor, 0, startSample, sampleCount);
            sampleData.compass_StdHeading_deg = ydfTable.ReadField<float>(compass_stdHeading_deg_accessor, 0, startSample, sampleCount);
            sampleData.compass_StdPitch_deg = ydfTable.ReadField<float>(compass_stdPitch_deg_accessor, 0, startSample, sampleCount);
            sampleData.compass_StdRoll_deg = ydfTable.ReadField<float>(compass_stdRoll_deg_accessor, 0, startSample, sampleCount);
            sampleData.compass_MagError_pct = ydfTable.ReadField<float>(compass_magError_pct_accessor, 0, startSample, sampleCount);
            sampleData.compass_Temperature_C = ydfTable.ReadField<short>(compass_temperature_C_accessor, 0, startSample, sampleCount);
            sampleData.compass_AccX = ydfTable.ReadField<short>(compass_accX_accessor, 0, startSample, sampleCount);
            sampleData.compass_AccY = ydfTable.ReadField<short>(compass_accY_accessor, 0, startSample, sampleCount);
            sampleData.compass_AccZ = ydfTable.ReadField<short>(compass_accZ_accessor, 0, startSample, sampleCount);
            sampleData.compass_MagX = ydfTable.ReadField<short>(compass_magX_accessor, 0, startSample, sampleCount);
            sampleData.compass_MagY = ydfTable.ReadField<short>(compass_magY_accessor, 0, startSample, sampleCount);
            sampleData.compass_MagZ = ydfTable.ReadField<short>(compass_magZ_accessor, 0, startSample, sampleCount);
            sampleData.compass_MagFlux = ydfTable.ReadField<short>(compass_magFlux_accessor, 0, startSample, sampleCount);
            // Profile columns come from ReadBurstField2D using the accessors directly. The
            // Profile_burstIndex check from ParseProfile is not repeated here. The element types
            // (short, byte, byte, float) are the same ones ParseProfile reads per burst item.
            sampleData.profile_Vel_mmps = ydfTable.ReadBurstField2D<short>(profile_vel_mmps_accessor, startSample, sampleCount);
            sampleData.profile_VelStd_mmps = ydfTable.ReadBurstField2D<byte>(profile_velStd_mmps_accessor, startSample, sampleCount);
            sampleData.profile_CorScore_pct = ydfTable.ReadBurstField2D<byte>(profile_corScore_pct_accessor, startSample, sampleCount);
            sampleData.profile_Amp_dB = ydfTable.ReadBurstField2D<float>(profile_amp_dB_accessor, startSample, sampleCount);
            // GpsRecord scalars use ReadBurstField<T> with the same 0 argument as ReadField. Only
            // GgaLatLong uses the 2D form, mirroring which fields ParseGpsRecord casts and which
            // it reads as arrays.
            sampleData.gpsRecord_GgaTime_ms = ydfTable.ReadBurstField<uint>(gpsRecord_ggaTime_ms_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_GgaUtcTime_ms = ydfTable.ReadBurstField<uint>(gpsRecord_ggaUtcTime_ms_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_GgaLatLong_deg = ydfTable.ReadBurstField2D<double>(gpsRecord_ggaLatLong_deg_accessor, startSample, sampleCount);
            sampleData.gpsRecord_GgaFixQuality = ydfTable.ReadBurstField<byte>(gpsRecord_ggaFixQuality_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_GgaAltitude_m = ydfTable.ReadBurstField<float>(gpsRecord_ggaAltitude_m_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_VtgTime_ms = ydfTable.ReadBurstField<uint>(gpsRecord_vtgTime_ms_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_VtgTmgT_deg = ydfTable.ReadBurstField<float>(gpsRecord_vtgTmgT_deg_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_VtgTmgM_deg = ydfTable.ReadBurstField<float>(gpsRecord_vtgTmgM_deg_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_VtgSpeed_mps = ydfTable.ReadBurstField<float>(gpsRecord_vtgSpeed_mps_accessor, 0, startSample, sampleCount);
            sampleData.gpsRecord_VtgFaaMode = ydfTable.ReadBurstField<sbyte>(gpsRecord_vtgFaaMode_accessor, 0, startSample, sampleCount);

            return sampleData;
        }


        /// <summary>
        /// Turns the Profile burst of one record into an array with one element per burst item,
        /// kept in burst order. For example, a burst with SampleCount 3 gives an array of length 3,
        /// where array[i] holds burstData[i]'s four arrays. Each element's arrays are read with the
        /// Profile accessors resolved in the constructor.
        /// </summary>
        River2Sample.Profile[] ParseProfile(YdfSample ydfSample)
        {
            // A negative index means the structure has no Profile burst. A zero-length array is
            // returned so that sample.profile is never null.
            if (Profile_burstIndex < 0)
                return new River2Sample.Profile[0];
            YdfBurstData burstData = ydfSample.Bursts[Profile_burstIndex];
            // The array length comes from burstData.SampleCount, and the loop indexes burstData
            // with the same i. Every index used therefore stays within that count.
            River2Sample.Profile[] array = new River2Sample.Profile[burstData.SampleCount];
            for (int i = 0; i < array.Length; i++)
            {
                River2Sample.Profile burstItem;
                // Each burst item gets its own new Profile. It is stored in array[i] only after
                // all four reads finish, so an exception from any read ends the whole call with no
                // partial array returned.
                burstItem = new River2Sample.Profile();
                var itemSample = burstData[i];
                // The element types are written as System.Int16, Byte and Single here. These are
                // the same types as short, byte and float in ReadBurstField2D in ParseSampleData.
                burstItem.vel_mmps = itemSample.ReadFieldArray<System.Int16>(profile_vel_mmps_accessor);
                burstItem.velStd_mmps = itemSample.ReadFieldArray<System.Byte>(profile_velStd_mmps_accessor);
                burstItem.corScore_pct = itemSample.ReadFieldArray<System.Byte>(profile_corScore_pct_accessor);
                burstItem.amp_dB = itemSample.ReadFieldArray<System.Single>(profile_amp_dB_accessor);
                array[i] = burstItem;
            }
            return array;
        }
        /// <summary>
        /// Same pattern as ParseProfile, applied to the GpsRecord burst: one GpsRecord per burst
        /// item, in burst order. Most members are scalars, unboxed by casts that must match each
        /// field's stored type; only GgaLatLong is an array.
        /// </summary>
        River2Sample.GpsRecord[] ParseGpsRecord(YdfSample ydfSample)
        {
            // With no GpsRecord burst in the structure, an empty array is returned, so
            // sample.gpsRecord is never null.
            if (GpsRecord_burstIndex < 0)
                return new River2Sample.GpsRecord[0];
            YdfBurstData burstData = ydfSample.Bursts[GpsRecord_burstIndex];
            // The array is sized by burstData.SampleCount and filled by index. A burst with zero
            // items gives a zero-length array and the loop does not run.
            River2Sample.GpsRecord[] array = new River2Sample.GpsRecord[burstData.SampleCount];
            for (int i = 0; i < array.Length; i++)
            {
                River2Sample.GpsRecord burstItem;
                burstItem = new River2Sample.GpsRecord();
                var itemSample = burstData[i];
                // Both GGA times are unboxed as uint. ggaUtcTime_ms carries the "ms" unit given in
                // the constructor, unlike GGA.UtcTime at the top level, which is in seconds.
                burstItem.ggaTime_ms = (uint)itemSample.ReadField(gpsRecord_ggaTime_ms_accessor);
                burstItem.ggaUtcTime_ms = (uint)itemSample.ReadField(gpsRecord_ggaUtcTime_ms_accessor);
                // Latitude/longitude is the only array read per item. Its length comes from the
                // item, and the double element type matches ReadBurstField2D<double> in
                // ParseSampleData.
                burstItem.ggaLatLong_deg = itemSample.ReadFieldArray<System.Double>(gpsRecord_ggaLatLong_deg_accessor);
                burstItem.ggaFixQuality = (byte)itemSample.ReadField(gpsRecord_ggaFixQuality_accessor);
                burstItem.ggaAltitude_m = (float)itemSample.ReadField(gpsRecord_ggaAltitude_m_accessor);
                burstItem.vtgTime_ms = (uint)itemSample.ReadField(gpsRecord_vtgTime_ms_accessor);
                burstItem.vtgTmgT_deg = (float)itemSample.ReadField(gpsRecord_vtgTmgT_deg_accessor);
                burstItem.vtgTmgM_deg = (float)itemSample.ReadField(gpsRecord_vtgTmgM_deg_accessor);
                burstItem.vtgSpeed_mps = (float)itemSample.ReadField(gpsRecord_vtgSpeed_mps_accessor);
                // Read as sbyte to match the VTG.FaaMode cast in ParseSample and
                // ReadBurstField<sbyte> in ParseSampleData. After this, the finished item is
                // stored at array[i].
                burstItem.vtgFaaMode = (sbyte)itemSample.ReadField(gpsRecord_vtgFaaMode_accessor);
                array[i] = burstItem;
            }
            return array;
        }
    }
}
