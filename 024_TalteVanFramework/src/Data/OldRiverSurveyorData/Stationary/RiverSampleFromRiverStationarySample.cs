/*
 * Converts one stationary sample from the older river surveyor record layout into a RiverSample,
 * building every sub-record inline in a single constructor call. The sub-records cover profile
 * setup, bottom track, the GPS summary and its GGA and VTG sentences, sensors, depth sounder,
 * compass, system status, per-beam profile cells and navigation records. Raw readings pass through
 * the Units library's ConvertToBaseUnit, so each physical value reaches RiverSample in base units.
 * Several arguments are filled with fixed values: zeros in AdpData, NaN in the GPS summary and
 * navigation records, BtPingType.Other and a trailing null. The conversion keeps no state, so
 * samples can be converted one at a time in any order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.Stationary
{
    /// <summary>
    /// Holds only a static factory method and no instance state, so there is no need to create an
    /// instance.
    /// </summary>
    public class RiverSampleFromRiverStationarySample
    {
        /// <summary>
        /// Reads the input directly and never modifies it. The sample and every nested member it
        /// touches (adpProfile, adpBtrack, gps, gpsNav, adpSensors, pcmStatus, systemStatus,
        /// depthSounder, compassData) must be non-null, or the property access throws
        /// NullReferenceException. Each output collection is built with Enumerable.Range over the
        /// matching source array's Length, so an empty source array gives an empty collection
        /// rather than an error.
        /// </summary>
        public static RiverSample GenerateRiverSample(RiverStationarySample riverStationarySample)
        {
            // DateTime.SpecifyKind only relabels both timestamps as UTC and does not shift the
            // clock value. Bottom-track velocities equal to 32767 become NaN instead of being
            // converted. The supply voltage uses pcmAvgVoltageInV when it is above zero and
            // otherwise falls back to batteryVoltageInV. For example, 0 V from the PCM with a 12.1
            // V battery gives 12.1 V. The same test on pcmAvgVoltageInV sets SystemStatusData's
            // third argument to 1 when the PCM voltage is positive and 0 otherwise.
            return new RiverSample((int)riverStationarySample.sampleNumber,
                DateTime.SpecifyKind(riverStationarySample.sampleTime, DateTimeKind.Utc),
                DateTime.SpecifyKind(riverStationarySample.actualSampleTime, DateTimeKind.Utc),
                new AdpData((int)riverStationarySample.adpProfile.pings, (int)riverStationarySample.adpProfile.transducerType,
                        0, 0, 0,
                       LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.blankDistanceInMm),
                        LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.transmitLengthInMm),
                        0, 0,
                        LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.cellSizeInMm),
                        LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.cellStartInMm),
                        riverStationarySample.adpProfile.ambiguityVelocityInMs, ProfileTypeExtensions.FromRiverSurveyorProfileType(riverStationarySample.adpProfile.velocityProfileType)),
                new BtData((int)riverStationarySample.adpBtrack.pings, (int)riverStationarySample.adpBtrack.goodPings,
                        (int)riverStationarySample.adpBtrack.transducerType,
                        new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpBtrack.beamRange.Length)
                                .Select(beam => LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.adpBtrack.beamRange[beam])).ToArray()),
                        new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpBtrack.vel.Length)
                                .Select(beam => riverStationarySample.adpBtrack.vel[beam] == 32767 ? double.NaN : SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit(riverStationarySample.adpBtrack.vel[beam])).ToArray()),
                        new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpBtrack.velStd.Length)
                                .Select(beam => SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit(riverStationarySample.adpBtrack.velStd[beam])).ToArray()),
                        new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpBtrack.contrast.Length)
                                .Select(beam => {
                                    // Subtracts 100 from the raw bottom-track contrast and divides
                                    // by 10. For example, a raw 350 becomes 25 dB. Dividing by 10d
                                    // forces floating-point division, so fractional decibels such
                                    // as 25.5 from a raw 355 are kept.
                                    var value = (riverStationarySample.adpBtrack.contrast[beam] - 100d) / 10d;
                                    // Any result above 110 is replaced by 0. A raw 1250 gives 115
                                    // and is stored as 0, while a raw 1200 gives exactly 110 and
                                    // is kept.
                                    if (value > 110)
                                        value = 0;
                                    // The clamped decibel value goes through the decibel unit, so
                                    // it is stored in the SNR base unit like the other SNR fields.
                                    return SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(value);
                                }).ToArray()),
                        new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpBtrack.strength.Length)
                                .Select(beam => {
                                    // Signal strength uses the same offset-and-scale rule as
                                    // contrast. For example, a raw 600 becomes 50 dB and a raw 100
                                    // becomes 0 dB.
                                    var value = (riverStationarySample.adpBtrack.strength[beam] - 100d) / 10d;
                                    // Strength uses the same clamp as contrast, so results above
                                    // 110 (raw values above 1200) are stored as 0.
                                    if (value > 110)
                                        value = 0;
                                    return SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(value);
                                }).ToArray()),
                        new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpBtrack.recovered.Length).Select(beam => FractionMeasurementType.PercentUnit.ConvertToBaseUnit(riverStationarySample.adpBtrack.recovered[beam])).ToArray()),
                        BtPingType.Other),
                new GpsSampleSummary(TimeSpan.FromMilliseconds(riverStationarySample.gps.systemTimeStampStart), TimeSpan.FromMilliseconds(riverStationarySample.gps.utcStart), TimeSpan.FromMilliseconds(riverStationarySample.gps.systemTimeStampEnd), TimeSpan.FromMilliseconds(riverStationarySample.gps.utcEnd), riverStationarySample.gps.latitudeStart, riverStationarySample.gps.longitudeStart, riverStationarySample.gps.latitudeEnd, riverStationarySample.gps.longitudeEnd, riverStationarySample.gps.gsvSatellitesInView, AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.gps.rmcMagneticVarianceDegrees), double.NaN),
                new GgaData(TimeSpan.FromMilliseconds(riverStationarySample.gps.ggaSystemTimeStamp), TimeSpan.FromMilliseconds(riverStationarySample.gps.ggaUtcTimeOfDay), riverStationarySample.gps.ggaLatitude, riverStationarySample.gps.ggaLongtitude, riverStationarySample.gps.ggaFixQuality, riverStationarySample.gps.ggaSateliteCount, riverStationarySample.gps.ggaHorizDilution, riverStationarySample.gps.ggaAltitude, riverStationarySample.gps.ggaHeightOfGeoid, TimeSpan.FromSeconds(riverStationarySample.gps.ggaDiffAge), riverStationarySample.gps.ggaDiffStationID),
                new VtgData(TimeSpan.FromMilliseconds(riverStationarySample.gps.vtgSystemTimeStamp), AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.gps.vtgTrackMadeGoodA), AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.gps.vtgTrackMadeGoodB), SpeedMeasurementType.KilometersPerHourUnit.ConvertToBaseUnit(riverStationarySample.gps.vtgSpeedOverGroundB), riverStationarySample.gps.vtgActiveModeInd),
                new SensorData(TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.temperatureInDegC),
                        SalinityMeasurementType.PracticalSalinityScaleUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.salinityInPpt),
                        VoltageMeasurementType.VoltUnit.ConvertToBaseUnit((riverStationarySample.pcmStatus.pcmAvgVoltageInV > 0 ? riverStationarySample.pcmStatus.pcmAvgVoltageInV : riverStationarySample.systemStatus.batteryVoltageInV)),
                        SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.soundSpeedInMms)),
                new VbData((int)riverStationarySample.depthSounder.pings, (int)riverStationarySample.depthSounder.goodPings,
                        (int)riverStationarySample.depthSounder.transducerType, LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.depthSounder.range),
                        LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(riverStationarySample.depthSounder.rangeStd), SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(riverStationarySample.depthSounder.contrast),
                        SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(riverStationarySample.depthSounder.strength)),
                new CompassData(AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.headingInDeg),
                        AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.pitchInDeg),
                        AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.rollInDeg),
                        AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.stdHeadingInDeg),
                        AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.stdPitchInDeg),
                        AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.adpSensors.stdRollInDeg),
                        FractionMeasurementType.PercentUnit.ConvertToBaseUnit(riverStationarySample.compassData.magneticError),
                        TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit(riverStationarySample.compassData.temperatureInC),
                        new XyzData(CountsMeasurementType.CountsUnit.ConvertToBaseUnit(riverStationarySample.compassData.acceleratorX), CountsMeasurementType.CountsUnit.ConvertToBaseUnit(riverStationarySample.compassData.acceleratorY), CountsMeasurementType.CountsUnit.ConvertToBaseUnit(riverStationarySample.compassData.acceleratorZ)),
                        new XyzData(CountsMeasurementType.CountsUnit.ConvertToBaseUnit(riverStationarySample.compassData.magneticsX), CountsMeasurementType.CountsUnit.ConvertToBaseUnit(riverStationarySample.compassData.magneticsY), CountsMeasurementType.CountsUnit.ConvertToBaseUnit(riverStationarySample.compassData.magneticsZ)),
                        AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.compassData.magneticFlux)),
                 new SystemStatusData((int)riverStationarySample.systemStatus.wirelessConnectState,
                 (int)riverStationarySample.systemStatus.systemStatus, riverStationarySample.pcmStatus.pcmAvgVoltageInV > 0 ? 1 : 0), new ReadOnlyCollection<TalteVan.Framework.Calculations.AdpProfileResolution.Adp.AdpProfileBeam>(Enumerable.Range(0, riverStationarySample.adpProfile.vel.Length).Select(beam =>
                 {
                     // The outer length of adpProfile.vel sets the beam count, and each beam's
                     // inner array length sets its cell count. A cell equal to 32767 becomes NaN,
                     // and every other cell is converted from millimetres per second.
                     var vel = new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpProfile.vel[beam].Length).Select(cell => riverStationarySample.adpProfile.vel[beam][cell] == 32767 ? double.NaN : SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.vel[beam][cell])).ToArray());
                     // Unlike velocity, the standard deviation has no 32767 check, so that raw
                     // value is converted as an ordinary number. velStd is indexed with the same
                     // beam as vel, so it must have at least as many beams or an
                     // IndexOutOfRangeException is thrown.
                     var velStd = new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpProfile.velStd[beam].Length).Select(cell => SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.velStd[beam][cell])).ToArray());
                     // This collection takes its length from velStd's cell count for the beam and
                     // is filled entirely with NaN. It therefore always matches the
                     // standard-deviation collection in length.
                     var velDet = new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpProfile.velStd[beam].Length).Select(cell => double.NaN).ToArray());
                     // Correlation is read as a percentage and converted through the percent unit,
                     // so it is stored as a fraction base unit. velCorrelation must also cover
                     // every beam index that vel has.
                     var velCor = new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpProfile.velCorrelation[beam].Length).Select(cell => FractionMeasurementType.PercentUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.velCorrelation[beam][cell])).ToArray());

                     // Amplitude is compared with 32767 before scaling, so that raw value becomes
                     // NaN. Any other value is multiplied by 0.1 before the decibel conversion;
                     // for example, a raw 456 becomes 45.6 dB. amp must have at least as many
                     // beams as vel, and each beam's amp length sets its own cell count, which may
                     // differ from the velocity arrays.
                     return new TalteVan.Framework.Calculations.AdpProfileResolution.Adp.AdpProfileBeam(
                         new ReadOnlyCollection<double>(Enumerable.Range(0, riverStationarySample.adpProfile.amp[beam].Length).Select(cell => riverStationarySample.adpProfile.amp[beam][cell] == 32767 ? double.NaN : SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(riverStationarySample.adpProfile.amp[beam][cell] * .1)).ToArray()),
                         vel, velStd, velDet, velCor);
                 }).ToList()),
                 new ReadOnlyCollection<GpsCombinedDataRecord>(Enumerable.Range(0, riverStationarySample.gpsNav.Length)
                        .Select(ix => new GpsCombinedDataRecord(TimeSpan.FromMilliseconds(riverStationarySample.gpsNav[ix].ggaTimeStamp), TimeSpan.FromMilliseconds(riverStationarySample.gpsNav[ix].ggaUtcTime),
                            riverStationarySample.gpsNav[ix].ggaLatitude, riverStationarySample.gpsNav[ix].ggaLongitude, riverStationarySample.gpsNav[ix].ggaQuality,
                            LengthMeasurementType.MeterUnit.ConvertToBaseUnit(riverStationarySample.gpsNav[ix].ggaAltitude),
                            TimeSpan.FromMilliseconds(riverStationarySample.gpsNav[ix].vtgTimeStamp), AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.gpsNav[ix].vtgTmgTrue), AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(riverStationarySample.gpsNav[ix].vtgTmgMag),
                            SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(riverStationarySample.gpsNav[ix].vtgSogMPS), riverStationarySample.gpsNav[ix].vtgMode, double.NaN)).ToArray()), null);
        }
    }
}
