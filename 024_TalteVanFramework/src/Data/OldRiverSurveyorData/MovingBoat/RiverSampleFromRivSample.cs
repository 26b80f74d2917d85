/*
 * Converts one RivSample from the older river surveyor format into a RiverSample in a single
 * nested constructor expression. Each block of the source becomes one value object: profile
 * settings, bottom track, GPS summary and sentences, sensors, vertical beam, compass, status,
 * per-beam profile cells and per-record GPS navigation. Raw integers are scaled to base units
 * through the measurement-type unit converters, and fixed no-data values (32767, 65535 and a
 * heading near 655.35) become NaN. The method keeps no state, does no validation, and throws when
 * a needed array in the source is null.
 */
using System;
using System.Linq;
using TalteVan.Framework.Data.RawSample.River;
using System.Collections.ObjectModel;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat
{
    public class RiverSampleFromRivSample
    {

        /// <summary>
        /// Builds and returns a new RiverSample. Because everything is one expression, each
        /// argument's position must match the order of the RiverSample constructor and of every
        /// nested constructor exactly.
        /// </summary>
        public static RiverSample GenerateRiverSample(RivSample rivSample) {
            // The two sample times keep their ticks and are only tagged as UTC. AdpData receives
            // fixed zeros in five argument slots, and its millimetre lengths pass through float
            // before conversion. Each BtData collection takes its length from its own source
            // array, and a beam velocity of 32767 becomes NaN. Further down, the GPS summary uses
            // the double UTC times unless they are exactly 0. The battery voltage comes from
            // pcmAvgVoltageInV when it is above 0, otherwise from systemStatus.batteryVoltageInV.
            RiverSample riverSample = new RiverSample((int)rivSample.sampleNumber, DateTime.SpecifyKind(rivSample.sampleTime, DateTimeKind.Utc),
              DateTime.SpecifyKind(rivSample.actualSampleTime, DateTimeKind.Utc),

              new AdpData(
                (int)rivSample.adpProfile.pings,
                (int)rivSample.adpProfile.transducerType,
                0,
                0,
                0,
                LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.adpProfile.blankDistanceInMm),
                LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.adpProfile.transmitLengthInMm),
                0.0,
                0.0,
                LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.adpProfile.cellSizeInMm),
                LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.adpProfile.cellStartInMm),
                rivSample.adpProfile.ambiguityVelocityInMs,
                ProfileTypeExtensions.FromRiverSurveyorProfileType(rivSample.adpProfile.velocityProfileType)
              ),
               new BtData(
                 (int)rivSample.adpBtrack.pings,
                 (int)rivSample.adpBtrack.goodPings,
                 (int)rivSample.adpBtrack.transducerType,
                 new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpBtrack.beamRange.Length).Select(beam => LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.adpBtrack.beamRange[beam])).ToArray()),
                 new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpBtrack.vel.Length).Select(beam => rivSample.adpBtrack.vel[beam] == 32767 ? double.NaN : SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit((float)rivSample.adpBtrack.vel[beam])).ToArray()),
                 new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpBtrack.velStd.Length).Select(beam => SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit((float)rivSample.adpBtrack.velStd[beam])).ToArray()),
                 new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpBtrack.contrast.Length).Select(beam => { var value = ((double)rivSample.adpBtrack.contrast[beam] - 100) / 10.0;
                                                                                                                           // The code subtracts 100 and divides by 10, so raw
                                                                                                                           // 350 gives (350 − 100) / 10 = 25 dB. Any result
                                                                                                                           // above 110, such as 120 from raw 1300, is replaced
                                                                                                                           // with 0 before conversion.
                                                                                                                           if(value > 110.0) { value = 0; }
                                                                                                                           // Only the upper bound is tested, so small raw
                                                                                                                           // values stay negative: raw 0 gives −10 dB.
                                                                                                                           return SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(value); }).ToArray()),
                 new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpBtrack.strength.Length).Select(beam => { var value = ((double)rivSample.adpBtrack.strength[beam] - 100) / 10.0;
                                                                                                                           // Strength uses the same offset, scale and cap as
                                                                                                                           // contrast. Raw 1200 gives exactly 110 and is kept,
                                                                                                                           // because the test is strictly greater than 110.
                                                                                                                           if(value > 110.0) { value = 0; }
                                                                                                                           // Each converted strength becomes one entry of its
                                                                                                                           // collection. The recovered bytes that follow are
                                                                                                                           // converted from percent, and BtPingType.Other is
                                                                                                                           // passed as the ping type for every sample.
                                                                                                                           return SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(value); }).ToArray()),
                 new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpBtrack.recovered.Length).Select(beam => FractionMeasurementType.PercentUnit.ConvertToBaseUnit((float)rivSample.adpBtrack.recovered[beam])).ToArray()),
                 BtPingType.Other
               ),
               new GpsSampleSummary(TimeSpan.FromMilliseconds(rivSample.gps.systemTimeStampStart),
                                    TimeSpan.FromMilliseconds(rivSample.gps.utcStartInDouble == 0 ? rivSample.gps.utcStart : rivSample.gps.utcStartInDouble),
                                    TimeSpan.FromMilliseconds(rivSample.gps.systemTimeStampEnd),
                                    TimeSpan.FromMilliseconds(rivSample.gps.utcEndInDouble == 0 ? rivSample.gps.utcEnd : rivSample.gps.utcEndInDouble),
                                    rivSample.gps.latitudeStart,
                                    rivSample.gps.longitudeStart,
                                    rivSample.gps.latitudeEnd,
                                    rivSample.gps.longitudeEnd,
                                    rivSample.gps.gsvSatellitesInView,
                                    AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.gps.rmcMagneticVarianceDegrees),
                                    rivSample.adpSensors.hdtHeading == 65535 ? double.NaN : AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.hdtHeading / 100.0)),
                  new GgaData(TimeSpan.FromMilliseconds(rivSample.gps.ggaSystemTimeStamp),
                             TimeSpan.FromMilliseconds(rivSample.gps.ggaUtcTimeOfDay),
                             rivSample.gps.ggaLatitude,
                             rivSample.gps.ggaLongtitude,
                             rivSample.gps.ggaFixQuality,
                             rivSample.gps.ggaSateliteCount,
                             rivSample.gps.ggaHorizDilution,
                             rivSample.gps.ggaAltitude,
                             rivSample.gps.ggaHeightOfGeoid,
                             TimeSpan.FromSeconds(rivSample.gps.ggaDiffAge),
                             rivSample.gps.ggaDiffStationID),


                  new VtgData(TimeSpan.FromMilliseconds(rivSample.gps.vtgSystemTimeStamp),
                              AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.gps.vtgTrackMadeGoodA),
                              AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.gps.vtgTrackMadeGoodB),
                              SpeedMeasurementType.KilometersPerHourUnit.ConvertToBaseUnit(rivSample.gps.vtgSpeedOverGroundB),
                              rivSample.gps.vtgActiveModeInd),
                  new SensorData(TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit(rivSample.adpSensors.temperatureInDegC),
                                 SalinityMeasurementType.PracticalSalinityScaleUnit.ConvertToBaseUnit(rivSample.adpSensors.salinityInPpt),
                                 // Battery Voltage
                                 VoltageMeasurementType.VoltUnit.ConvertToBaseUnit(rivSample.pcmStatus.pcmAvgVoltageInV > 0 ?
                                                                                   rivSample.pcmStatus.pcmAvgVoltageInV :
                                                                                   rivSample.systemStatus.batteryVoltageInV),
                                 SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit(rivSample.adpSensors.soundSpeedInMms)),

                  new VbData((int)rivSample.depthSounder.pings,
                             (int)rivSample.depthSounder.goodPings,
                             (int)rivSample.depthSounder.transducerType,
                             LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.depthSounder.range),
                             LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit((float)rivSample.depthSounder.rangeStd),
                             SnrMeasurementType.DecibelUnit.ConvertToBaseUnit((float)rivSample.depthSounder.contrast),
                             SnrMeasurementType.DecibelUnit.ConvertToBaseUnit((float)rivSample.depthSounder.strength)),
                  new CompassData(
                                      AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(Math.Abs(rivSample.adpSensors.headingInDeg - 655.35) < .01 ? double.NaN : rivSample.adpSensors.headingInDeg),
                                      AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.pitchInDeg),
                                      AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.rollInDeg),
                                      AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.stdHeadingInDeg),
                                      AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.stdPitchInDeg),
                                      AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.stdRollInDeg),
                                      FractionMeasurementType.PercentUnit.ConvertToBaseUnit(rivSample.compassData.magneticError),
                                      TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit(rivSample.compassData.temperatureInC),
                                      new XyzData(CountsMeasurementType.CountsUnit.ConvertToBaseUnit(rivSample.compassData.acceleratorX),
                                                    CountsMeasurementType.CountsUnit.ConvertToBaseUnit(rivSample.compassData.acceleratorY),
                                                    CountsMeasurementType.CountsUnit.ConvertToBaseUnit(rivSample.compassData.acceleratorZ)),
                                      new XyzData(CountsMeasurementType.CountsUnit.ConvertToBaseUnit(rivSample.compassData.magneticsX),
                                                    CountsMeasurementType.CountsUnit.ConvertToBaseUnit(rivSample.compassData.magneticsY),
                                                    CountsMeasurementType.CountsUnit.ConvertToBaseUnit(rivSample.compassData.magneticsZ)),
                                       AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.compassData.magneticFlux)),

                   new SystemStatusData((int)rivSample.systemStatus.wirelessConnectState,
                                        (int)rivSample.systemStatus.systemStatus,
                                        rivSample.pcmStatus.pcmAvgVoltageInV > 0 ? 1 : 0),

                   new ReadOnlyCollection<Framework.Calculations.AdpProfileResolution.Adp.AdpProfileBeam>(Enumerable.Range(0, rivSample.adpProfile.vel.Length).Select(beam => {
                   // The outer Select runs once per beam, with the count taken from vel.Length.
                   // velStd, velCorrelation and amp are indexed with the same beam, so each must
                   // have at least as many beams as vel. Within a beam, a cell value of 32767
                   // becomes NaN and any other value converts from millimetres per second.
                   var vel = new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpProfile.vel[beam].Length)
                                                  .Select(cell => rivSample.adpProfile.vel[beam][cell] == 32767 ? double.NaN : SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit((float)rivSample.adpProfile.vel[beam][cell])).ToArray());
                   // velStd takes its cell count from its own inner array and has no no-data test.
                   // Each byte converts directly from millimetres per second.
                   var velStd = new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpProfile.velStd[beam].Length)
                                                  .Select(cell => SpeedMeasurementType.MillimetersPerSecondUnit.ConvertToBaseUnit((float)rivSample.adpProfile.velStd[beam][cell])).ToArray());
                   // Every entry is NaN, one per velStd cell, so this collection has the same
                   // length as velStd.
                   var velStdResampled = new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpProfile.velStd[beam].Length)
                                                  .Select(cell => double.NaN).ToArray());
                   // Correlation bytes convert as percentages, with the cell count taken from the
                   // beam's own velCorrelation array.
                   var velCorr = new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpProfile.velCorrelation[beam].Length)
                                                  .Select(cell => FractionMeasurementType.PercentUnit.ConvertToBaseUnit((float)rivSample.adpProfile.velCorrelation[beam][cell])).ToArray());
              // Amplitude comes first and is read as tenths of a decibel: 250 becomes 25 dB and
              // 32767 becomes NaN. The arguments then follow in the order vel, velStd,
              // velStdResampled, velCorr, which must match the AdpProfileBeam constructor. After
              // the beams, each gpsNav element becomes a GpsCombinedDataRecord that carries the
              // same sample-level hdtHeading.
              return new Framework.Calculations.AdpProfileResolution.Adp.AdpProfileBeam(
                                          new ReadOnlyCollection<double>(Enumerable.Range(0, rivSample.adpProfile.amp[beam].Length)
                                                  .Select(cell => rivSample.adpProfile.amp[beam][cell] == 32767 ? double.NaN :
                                                                 SnrMeasurementType.DecibelUnit.ConvertToBaseUnit(rivSample.adpProfile.amp[beam][cell] * 0.1)).ToArray()),
                                           vel, velStd, velStdResampled, velCorr);
               }).ToList()),

                    new ReadOnlyCollection<Framework.Data.RawSample.River.GpsCombinedDataRecord>(Enumerable.Range(0, rivSample.gpsNav.Length)
                                                                                                        .Select(ix => new GpsCombinedDataRecord(TimeSpan.FromMilliseconds(rivSample.gpsNav[ix].ggaTimeStamp),
                                                                                                                                                TimeSpan.FromMilliseconds(rivSample.gpsNav[ix].ggaUtcTime),
                                                                                                                                                rivSample.gpsNav[ix].ggaLatitude,
                                                                                                                                                rivSample.gpsNav[ix].ggaLongitude,
                                                                                                                                                rivSample.gpsNav[ix].ggaQuality,
                                                                                                                                                LengthMeasurementType.MeterUnit.ConvertToBaseUnit(rivSample.gpsNav[ix].ggaAltitude),
                                                                                                                                                TimeSpan.FromMilliseconds(rivSample.gpsNav[ix].vtgTimeStamp),
                                                                                                                                                AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.gpsNav[ix].vtgTmgTrue),
                                                                                                                                                AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.gpsNav[ix].vtgTmgMag),
                                                                                                                                                SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(rivSample.gpsNav[ix].vtgSogMPS),
                                                                                                                                                rivSample.gpsNav[ix].vtgMode,
                                                                                                                                                rivSample.adpSensors.hdtHeading == 65535 ? double.NaN : AngleMeasurementType.DegreeUnit.ConvertToBaseUnit(rivSample.adpSensors.hdtHeading / 100.0)
                                                                                                                                                )).ToArray()),
                    null
               );
            // The constructor above also received the compass, vertical-beam and heading values. A
            // compass heading within 0.01 of 655.35 becomes NaN. hdtHeading of 65535 becomes NaN,
            // and any other value is divided by 100, so 4512 gives 45.12°. Vertical-beam contrast
            // and strength are passed directly as decibels, and the final constructor argument is
            // null.
            return riverSample;


        }
    }
}
