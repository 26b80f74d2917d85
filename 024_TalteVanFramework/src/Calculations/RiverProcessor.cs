/*
 * Turns raw river samples into boat track, water-velocity profiles and discharge. ProcessRiverData
 * handles a moving boat and ProcessStationaryRiverData handles fixed stations. A moving sample
 * passes in order through sound-speed scaling, carry-over from the last sample, bottom-track and
 * GPS velocity, depths, and per-cell velocities in beam, XYZ and ENU frames. It then goes through
 * choice and subtraction of a velocity reference, navigation, profile extrapolation, edge
 * discharge and running totals. Station samples are averaged into their station-table entry, and
 * mid-section or mean-section discharge is then chained from the previous station. Samples share
 * state through the ref sample object and instance fields, so calls must come in sample order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using CALDAREX.Processing;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Globals;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Keeps state between calls: the heading/pitch/roll cache, depth-validity flags, a station
    /// rejection counter and raw GPS snapshots. ProcessRiverData and ProcessStationaryRiverData
    /// process one sample each, while the two Recompute methods rerun station discharge over a
    /// whole station table after it has been filled.
    /// </summary>
    public class RiverProcessor
    {
        /// <summary>
        /// Snapshots of the raw GPS positions, taken by ProcessGpsGga just before it shifts them by
        /// the antenna offset. ProcessRiverData presets all six to -1 and, after DoDischarge,
        /// copies every one that is no longer -1 back into ThisRiverGps or LastRiverGps. The
        /// offset-corrected positions are therefore used only while one sample is being processed,
        /// and the stored GPS records keep the raw fixes.
        /// </summary>
        private double _dThisGpsLatitudeStart;
        private double _dThisGpsLongitudeStart;
        private double _dThisGpsLatitudeEnd;
        private double _dThisGpsLongitudeEnd;
        private double _dLastGpsLatitudeEnd;
        private double _dLastGpsLongitudeEnd;
        /// <summary>
        /// Return codes of ScreenVelAndCalc3BeamSolution. Callers only test for a value greater
        /// than zero, so the four-beam and the rebuilt three-beam solutions are treated alike.
        /// </summary>
        private enum BeamSolutions
        {
            NoSolution = 0,
            ThreeBeamSolution = 1,
            FourBeamSolution = 2
        }

        private enum EdgeTypes
        {
            EdgeLeftBank = 0
        }

        /// <summary>
        /// Classification made in GetRecommendedVelocityReference. The sample is invalid with no
        /// good bottom pings, valid when at most one beam velocity is NaN, and depth-only when two
        /// or more beams are NaN.
        /// </summary>
        private enum BottomTrackStatusType
        {
            BottomTrackInvalid = 1,
            BottomTrackValid = 2,
            BottomTrackVelocityBadDepthValid = 3
        }

        /// <summary>
        /// Matched against userSetup.Method1 or Method2 in ComputeEdgeDischarge. Any other method
        /// value makes the edge take the user's estimated discharge and adds no area.
        /// </summary>
        private enum EdgeComputation
        {
            EdgeComputationVertical = 1,
            EdgeComputationSloped = 2
        }

        /// <summary>
        /// Heading, pitch and roll in radians, shared by the bottom-track and profile transforms.
        /// ProcessBottomTrackVelocity and ProcessVelocityProfile both refill it from the same
        /// sample before building their tilt or earth matrices.
        /// </summary>
        private struct Hpr
        {
            public double Heading;
            public double Pitch;
            public double Roll;
        }

        /// <summary>
        /// Holder for the easting, northing, zone and designator passed to and from UtmConverter.
        /// ComputeNavigation zeroes the numeric fields before a conversion that may be skipped, so
        /// a skipped conversion stores 0 as the UTM position.
        /// </summary>
        private struct UtmCoordinates
        {
            public double UtmNorthing;
            public double UtmEasting;
            public string UtmDesignator;
            public int ZoneNumber;
        }

        private const double UnInitializedUtc = -1;
        private const double Deg2Rad = 0.0174532925199433;
        private const double Rad2Deg = 57.29577951308231;
        /// <summary>
        /// Knots to metres per second. ProcessRawVtgData divides by it and ProcessGpsVtg multiplies
        /// by it again, so the factor cancels for the VTG speed.
        /// </summary>
        private const float KnotsToMs = 0.514444f;
        /// <summary>
        /// BadBtVelCount must stay below this value for the last good bottom velocity to be held.
        /// From a good sample, nine following bad samples are held and the tenth is zeroed with
        /// ValidBt cleared.
        /// </summary>
        private const int BadBtVelThreshold = 10;
        private const double InvalidBt = double.NaN;
        private const double InvalidWt = double.NaN;
        private const int VelocityFactor = 1;
        private const int InvalidRange = 0;
        /// <summary>
        /// GetGpsToMetersScaling uses the equatorial radius in metres plus this delta times the
        /// absolute latitude in degrees. At 45 degrees that gives 6378137 - 237.611 * 45 =
        /// 6367444.5 m.
        /// </summary>
        private const double EarthRadiusEqu = 6378137.0;
        private const double EarthRadiusDelta = -237.611;
        /// <summary>
        /// Added before truncating a cell quotient to int in GetNumberOfValidCells, so a value such
        /// as 9.9999999 from rounding error still counts as 10 cells.
        /// </summary>
        private const float FltEpsilon = 1.192092896E-07f;
        /// <summary>
        /// Number of station samples rejected by AccumulateStationResults. It is reset on the first
        /// sample of a station and copied into that station's setup after every rejection.
        /// </summary>
        private int _stationInvalidSamples;
        /// <summary>
        /// Depth-source flags from the latest GetBottomRange call. AccumulateStationResults reads
        /// them to decide whether a station sample may enter the average, so GetBottomRange must
        /// run first for the same sample.
        /// </summary>
        private bool _validBt;
        private bool _validVb;
        private bool _validUserDepth;
        private Hpr _hpr;

        /// <summary>
        /// Runs one moving-boat sample through the whole chain, and the order of calls matters
        /// because each step reads what an earlier one wrote. prState.Step adds extra work: step 0
        /// clears validity, and steps 2 and 4 fold the sample into the start- or end-edge average
        /// and zero its own discharge. Every step above 2 recomputes both edges, and step 1 clears
        /// navigation and discharge after they are computed.
        /// </summary>
        private void DoDischarge(ref ProcessRiverState prState, ref ProcessRiverSample prSample, RiverUserSetup userSetup, RiverProfileScreen riverProfileScreen, RiverExtrapolationSetup extrapolationSetup, RiverSystem riverSystem, bool useBottomTrack, int disableBeamIndex)
        {
            // On the first step neither record has valid bottom or water tracking. LastMoving's
            // time is aligned with this sample, so if InitializeThisSample takes its carry-over
            // branch the computed duration is zero instead of spanning an old gap.
            if (prState.Step == 0)
            {
                prSample.ThisMoving.ValidBt = false;
                prSample.ThisMoving.ValidWt = false;

                prSample.LastMoving.ValidBt = false;
                prSample.LastMoving.ValidWt = false;

                prSample.LastMoving.SampleTime = prSample.ThisRiverAll.SampleTime;
            }

            // Must run first. It sets the sound-speed factor that every later range and velocity
            // is multiplied by, carries the track start over from LastMoving and clones the
            // screen's velocity mask into this result.
            InitializeThisSample(ref prSample, userSetup, riverProfileScreen);

            // Going from step 2 to step 3 restarts the distance and GPS navigation sums. The
            // ground covered while averaging the start edge is therefore not counted in the later
            // steps.
            if (prState.PreviousStep == 2 && prState.Step == 3)
            {
                prSample.ThisMoving.PResult.SpatialTrack.ResetNavigation();
                prSample.ThisMoving.PResult.SpatialTrack.ResetGpsNavigation();
            }

            // Fills only the row of BottomVelocity for the setup's frame, and
            // SelectVelocityReference and ComputeNavigation read that same row later. A
            // disableBeamIndex of -1 keeps all four beams in use.
            ProcessBottomTrackVelocity(ref prSample, userSetup, userSetup.CoordinateSystem,
                                       riverSystem, useBottomTrack, disableBeamIndex);

            // GGA and VTG velocities are produced only in the ENU frame. In Beam or XYZ the GPS
            // velocity arrays are not written by this call and keep their earlier contents.
            if (userSetup.CoordinateSystem == CoordinateSystem.Enu)
            {
                ProcessGpsGga(ref prSample, userSetup);
                ProcessGpsVtg(ref prSample, userSetup);
            }

            // Sets sensor depth, cell start, cell size and blanking, and masks cells inside the
            // screening distance. This geometry must exist before GetBottomRange and
            // ProcessVelocityProfile run. Null selects the user setup instead of a station setup.
            UpdateSensorAndCellDepths(ref prSample, userSetup, null);
            // Produces WaterDepthInM, which ProcessVelocityProfile uses to cut cells below the
            // bottom. It also produces BtMinBeamDepthInM, which bounds the good cells in
            // DoProfileCalculations.
            GetBottomRange(ref prSample, userSetup, null, disableBeamIndex);
            // Writes per-cell velocities for all three frames whatever frame the setup uses; the
            // frame argument is reassigned inside the method.
            ProcessVelocityProfile(ref prSample, userSetup, userSetup.CoordinateSystem,
                                   riverSystem, disableBeamIndex);

            var referenceChoice = userSetup.VelocityReference;

            // With composite tracks the reference is chosen again for each sample from the sources
            // usable right now. The byte result is cast back to TrackReference, so its values must
            // match that enum.
            if (userSetup.UseCompositeTracks)
            {
                referenceChoice = (TrackReference)GetRecommendedVelocityReference(
                    ref prSample, userSetup, userSetup.CoordinateSystem);
            }

            // Stores the chosen reference's velocity and elapsed time in the spatial track; the
            // profile subtraction and ComputeNavigation both read them.
            SelectVelocityReference(ref prSample, referenceChoice, userSetup.CoordinateSystem);

            // Makes every profile component relative to the reference velocity and masks NaN
            // cells, so the discharge below uses water velocity relative to the chosen reference.
            VelocityProfileToReferenceSystem(prSample.ThisMoving, userSetup.CoordinateSystem, userSetup);

            // Moves the track end from the track start by the reference displacement and updates
            // the distances and positions.
            ComputeNavigation(ref prSample, userSetup);
            // Extrapolates top and bottom layers and computes this sample's discharge. In steps 2
            // and 4 the method zeroes the discharge but keeps the velocities, because those steps
            // only feed the edge averages.
            DoProfileCalculations(ref prState, prSample.ThisMoving, userSetup, extrapolationSetup);

            // Calculate start edge
            if (prState.Step == 2 || prState.Step == 4)
            {
                // Step 2 feeds the start-edge average and step 4 feeds the end-edge average. The
                // average is then run through DoProfileCalculations so its mean velocity and depth
                // are ready for ComputeEdgeDischarge.
                RiverMovingDischarge averageMoving = prState.Step == 2
                                                         ? prSample.AverageMovingStart
                                                         : prSample.AverageMovingEnd;

                AccumulateAverageSample(prSample.ThisMoving, ref averageMoving, prSample.Accumulator);

                DoProfileCalculations(ref prState, averageMoving, userSetup, extrapolationSetup);
            }

            var result = prSample.ThisMoving.PResult;

            // Boat speed, water speed and their ratio are computed only outside the averaging
            // steps. ComputeTransectDischarge also returns early when prState.Process is 0.
            if (prState.Step != 2 && prState.Step != 4)
            {
                ComputeTransectDischarge(ref prState, prSample.ThisMoving.PResult);
            }

            // ComputeEdgeDischarge adds the edge areas to this field, and
            // UpdateAccumulatedDischarge keeps that value as the base of the total area. Without
            // this reset an area from an earlier call on the same result would be counted again.
            result.AccumulatedDischarge.AreaInM3 = 0;

            // Calculate edges
            if (prState.Step > 2)
            {
                // After step 2 both edges are recomputed on every sample from the stored start and
                // end averages, so edge discharge follows any change in those averages. Edge type
                // 2 selects the start average and 4 the end average.
                ComputeEdgeDischarge(2, ref prSample, userSetup); // Start
                ComputeEdgeDischarge(4, ref prSample, userSetup); // End
            }

            // Must follow the edge step, because it copies the edge discharges and the edge area
            // into the running totals.
            UpdateAccumulatedDischarge(ref prSample);

            // Reset samples completion for summary screen display
            if (prState.Step == 1)
            {
                prSample.ThisMoving.PResult.ResetNavigationAndDischarge();
                // LastMoving can be null on the first sample, hence the conditional access.
                prSample.LastMoving?.PResult.ResetNavigationAndDischarge();
            }
        }

        /// <summary>
        /// Processes one sample at a fixed station using the moving path's building blocks with the
        /// station's frame and setup. The sample is then folded into AverageMovingStation, and the
        /// averaged depths and arrays are copied onto the station-table entry. Extrapolation,
        /// normal velocity and section discharge therefore work on the running average rather than
        /// on the single sample. There are no step, GPS or edge stages here.
        /// </summary>
        private void DoStationaryDischarge(ref ProcessRiverSample prSample, RiverUserSetup userSetup, RiverProfileScreen riverProfileScreen, RiverExtrapolationSetup extrapolationSetup, RiverSystem riverSystem, List<StationTable> stationTable, int currentStationIndex, bool firstStationSample)
        {
            InitializeThisSample(ref prSample, userSetup, riverProfileScreen);

            // A station with its compass enabled is processed in ENU, otherwise in XYZ. The choice
            // is written back into userSetup, so later readers of userSetup.CoordinateSystem, such
            // as ComputeNavigation and the error-velocity screen, see the station's frame.
            var coordinateSystem = stationTable[currentStationIndex].StationSetup.EnableCompass
                            ? CoordinateSystem.Enu
                            : CoordinateSystem.Xyz;

            userSetup.CoordinateSystem = coordinateSystem;

            if (prSample.ThisRiverAll != null)
            {
                // For stations bottom tracking is forced on and no beam is disabled (-1).
                ProcessBottomTrackVelocity(ref prSample, userSetup, coordinateSystem,
                                    riverSystem, true, -1);
            }

            // The station setup supplies the sensor depth and the screening distance. In
            // GetBottomRange a positive station user water depth replaces the measured depth.
            UpdateSensorAndCellDepths(ref prSample, userSetup, stationTable[currentStationIndex].StationSetup);
            GetBottomRange(ref prSample, userSetup, stationTable[currentStationIndex].StationSetup, -1);
            ProcessVelocityProfile(ref prSample, userSetup, coordinateSystem, riverSystem, -1);
            // Cuts the cells below the water depth in the station's frame only. Unlike the moving
            // path this runs even with cell screening off, and when the water depth does not
            // exceed the first cell start every cell becomes NaN.
            ScreenVelocityProfile(ref prSample, coordinateSystem);

            var referenceChoice = userSetup.VelocityReference;

            // Stations use the requested reference as it is; no composite choice is made.
            SelectVelocityReference(ref prSample, referenceChoice, coordinateSystem);

            VelocityProfileToReferenceSystem(prSample.ThisMoving, coordinateSystem, userSetup);

            ComputeNavigation(ref prSample, userSetup);
            RiverMovingDischarge thisMoving = prSample.ThisMoving;
            // Sets this sample's good-cell range before averaging. With cell screening it also
            // masks every cell past the last good one, and those cells then stay out of the
            // velocity average.
            GetNumberOfValidCells(ref thisMoving, extrapolationSetup, userSetup);

            var beamCount = prSample.ThisMoving.PResult.Amplitude.Length;
            // Copies per-cell SNR, velocity standard deviation and correlation into the result so
            // DoProfileAveraging can average them. Beams are taken in order and the copy stops at
            // the first beam with no cells. Each beam uses beam 0's cell count, capped to the
            // destination array length.
            for (var beam = 0; beam < beamCount; beam++)
            {
                if (prSample.ThisRiverAll.ProfileBeams[beam].CellCount == 0)
                {
                    break;
                }
                var cellCount = Math.Min(prSample.ThisMoving.PResult.Amplitude[beam].Length,
                    prSample.ThisRiverAll.ProfileBeams[0].CellCount);
                for (var cell = 0; cell < cellCount; cell++)
                {
                    prSample.ThisMoving.PResult.Amplitude[beam][cell] = prSample.ThisRiverAll.ProfileBeams[beam].CellSnr[cell];
                    prSample.ThisMoving.PResult.VelocityStandardDeviation[beam][cell] =
                        prSample.ThisRiverAll.ProfileBeams[beam].CellVelocityStdDev[cell];
                    prSample.ThisMoving.PResult.VelocityCorrelation[beam][cell] =
                        prSample.ThisRiverAll.ProfileBeams[beam].CellCorrelationScore[cell];
                }
            }

            // A new station restarts its rejection count at zero; later samples of the same
            // station keep adding to it.
            if (firstStationSample)
            {
                _stationInvalidSamples = 0;
            }

            // The station entry now refers to this sample's record. The assignments below replace
            // that record's depths and arrays with the running average, so ThisMoving also carries
            // the averaged values afterwards.
            stationTable[currentStationIndex].StationRiverMoving = prSample.ThisMoving;

            if (prSample.Accumulator != null && prSample.AverageMovingStation != null)
            {
                RiverMovingDischarge averageMovingStation = prSample.AverageMovingStation;
                // A rejected sample leaves the average unchanged. The station entry then takes the
                // average's cell layout and sensor geometry, so the averaged arrays it receives
                // below are read with matching cell sizes.
                if (!AccumulateAverageStationSample(stationTable[currentStationIndex].StationRiverMoving,
                                               ref averageMovingStation, prSample.Accumulator))
                {
                    _stationInvalidSamples++;
                    stationTable[currentStationIndex].StationSetup.StationInvalidSamples =
                        (ushort)_stationInvalidSamples;

                    stationTable[currentStationIndex].StationRiverMoving.NumberOfBeams =
                        prSample.AverageMovingStation.NumberOfBeams;

                    stationTable[currentStationIndex].StationRiverMoving.NumberOfCells =
                        prSample.AverageMovingStation.NumberOfCells;

                    stationTable[currentStationIndex].StationRiverMoving.PResult.CellStartInM =
                        prSample.AverageMovingStation.PResult.CellStartInM;

                    stationTable[currentStationIndex].StationRiverMoving.PResult.CellSizeInM =
                        prSample.AverageMovingStation.PResult.CellSizeInM;

                    stationTable[currentStationIndex].StationRiverMoving.PResult.SensorDepthInM =
                        prSample.AverageMovingStation.PResult.SensorDepthInM;

                    stationTable[currentStationIndex].StationRiverMoving.PResult.BlankingPlusPulseLengthInM =
                        prSample.AverageMovingStation.PResult.BlankingPlusPulseLengthInM;
                }

                // Whether or not the sample was accepted, the station entry takes the averaged
                // depths. It then shares the average's velocity, amplitude, deviation, correlation
                // and mask arrays, since arrays are assigned by reference.
                stationTable[currentStationIndex].StationRiverMoving.PResult.WaterDepthInM =
                    prSample.AverageMovingStation.PResult.WaterDepthInM;

                stationTable[currentStationIndex].StationRiverMoving.PResult.VbDepthInM =
                    prSample.AverageMovingStation.PResult.VbDepthInM;

                stationTable[currentStationIndex].StationRiverMoving.PResult.BtDepthInM =
                    prSample.AverageMovingStation.PResult.BtDepthInM;

                stationTable[currentStationIndex].StationRiverMoving.PResult.BtMinBeamDepthInM =
                    prSample.AverageMovingStation.PResult.BtMinBeamDepthInM;

                stationTable[currentStationIndex].StationSetup.StationInvalidSamples =
                    (ushort)_stationInvalidSamples;

                stationTable[currentStationIndex].StationRiverMoving.PResult.VelocityInMs =
                    prSample.AverageMovingStation.PResult.VelocityInMs;

                stationTable[currentStationIndex].StationRiverMoving.PResult.Amplitude =
                    prSample.AverageMovingStation.PResult.Amplitude;

                stationTable[currentStationIndex].StationRiverMoving.PResult.VelocityStandardDeviation =
                    prSample.AverageMovingStation.PResult.VelocityStandardDeviation;

                stationTable[currentStationIndex].StationRiverMoving.PResult.VelocityCorrelation =
                    prSample.AverageMovingStation.PResult.VelocityCorrelation;

                stationTable[currentStationIndex].StationRiverMoving.PResult.VelocityMask =
                    prSample.AverageMovingStation.PResult.VelocityMask;
            }

            // Extrapolation runs on the averaged station record, with the water depth reduced by
            // any ice or slush boundary.
            DoStationaryProfileCalculations(stationTable[currentStationIndex].StationRiverMoving,
                extrapolationSetup, userSetup, stationTable[currentStationIndex].StationSetup);

            // Fills NormalVelocity for the unmasked good cells of the station's averaged profile,
            // rotated by the transect azimuth or scaled by the flow-angle correction.
            GetNormalVelocityProfile(userSetup, stationTable, currentStationIndex);
            // Cleared so the section method below writes this station's area into a clean field.
            prSample.ThisMoving.PResult.AccumulatedDischarge.AreaInM3 = 0;

            // A method value of 0 selects mid-section discharge; any other value selects
            // mean-section discharge.
            if ((int)userSetup.StationaryDischargeMethod == 0)
            {
                DoMidSection(userSetup, stationTable, currentStationIndex);
            }
            else
            {
                DoMeanSection(userSetup, stationTable, currentStationIndex);
            }
        }

        private void DoMidSection(RiverUserSetup userSetup, List<StationTable> stationTable, int currentStationIndex)
        {
            ComputeStationMidSectionDischarge(userSetup, stationTable, currentStationIndex);
        }

        private void DoMeanSection(RiverUserSetup userSetup, List<StationTable> stationTable, int currentStationIndex)
        {
            ComputeStationMeanSectionDischarge(userSetup, stationTable, currentStationIndex);
        }

        /// <summary>
        /// Prepares ThisMoving for a new sample. It sets the sound-speed factor, clears this
        /// sample's discharge, stamps its time, and carries the spatial track over from LastMoving
        /// so this sample starts where the last one ended. It also computes the duration and clones
        /// the screen's velocity mask. Every later step depends on these values.
        /// </summary>
        private void InitializeThisSample(ref ProcessRiverSample prSample, RiverUserSetup userSetup, RiverProfileScreen riverProfileScreen)
        {
            UpdateSpeedOfSoundCorrection(prSample, userSetup);

            prSample.ThisMoving.PResult.Discharge.Reset();
            prSample.ThisMoving.SampleTime = prSample.ThisRiverAll.SampleTime;
            var thisResult = prSample.ThisMoving.PResult.SpatialTrack;

            // A missing last sample, or one with zero duration, starts a new track. The spatial
            // result is reset and the duration falls back to the averaging interval in
            // milliseconds, so an AvgInterval of 1000 gives 1 s.
            if (prSample.LastMoving == null ||
                prSample.LastMoving.Duration == TimeSpan.Zero)
            {
                thisResult.Reset();
                prSample.ThisMoving.Duration = TimeSpan.FromMilliseconds(userSetup.AvgInterval);
            }
            else
            {
                // The whole track state is copied from the last sample, and then the start fields
                // are set to the last sample's end fields. If the last sample ended at (12, -3) m
                // with 40 m travelled, this one starts at (12, -3) with 40 m.
                var lastResult = prSample.LastMoving.PResult.SpatialTrack;

                thisResult.StartLocationInM[0] = lastResult.StartLocationInM[0];
                thisResult.StartLocationInM[1] = lastResult.StartLocationInM[1];
                thisResult.EndLocationInM[0] = lastResult.EndLocationInM[0];
                thisResult.EndLocationInM[1] = lastResult.EndLocationInM[1];
                thisResult.StartDistanceTravelledInM = lastResult.StartDistanceTravelledInM;
                thisResult.EndDistanceTravelledInM = lastResult.EndDistanceTravelledInM;
                thisResult.DmgInM = lastResult.DmgInM;
                thisResult.DmgVerticalInM = lastResult.DmgVerticalInM;
                thisResult.StartDmgInM = lastResult.StartDmgInM;

                thisResult.UtcStart = lastResult.UtcStart;
                thisResult.LatitudeStart = lastResult.LatitudeStart;
                thisResult.LongitudeStart = lastResult.LongitudeStart;

                thisResult.UtcEnd = lastResult.UtcEnd;
                thisResult.LatitudeEnd = lastResult.LatitudeEnd;
                thisResult.LongitudeEnd = lastResult.LongitudeEnd;
                thisResult.ElapsedTimeInSec = lastResult.ElapsedTimeInSec;

                thisResult.UtmStartX = lastResult.UtmStartX;
                thisResult.UtmStartY = lastResult.UtmStartY;
                thisResult.UtmEndX = lastResult.UtmEndX;
                thisResult.UtmEndY = lastResult.UtmEndY;
                thisResult.UtmDesignator = lastResult.UtmDesignator;
                thisResult.UtmZoneNumber = lastResult.UtmZoneNumber;
                thisResult.VelReference = lastResult.VelReference;
                thisResult.VelocityInMs[0] = lastResult.VelocityInMs[0];
                thisResult.VelocityInMs[1] = lastResult.VelocityInMs[1];
                thisResult.VelocityInMs[2] = lastResult.VelocityInMs[2];
                thisResult.VelocityInMs[3] = lastResult.VelocityInMs[3];
                thisResult.StartDistanceTravelledInM = lastResult.EndDistanceTravelledInM;
                thisResult.StartLocationInM[0] = lastResult.EndLocationInM[0];
                thisResult.StartLocationInM[1] = lastResult.EndLocationInM[1];
                thisResult.StartLocationBtInM[0] = lastResult.EndLocationBtInM[0];
                thisResult.StartLocationBtInM[1] = lastResult.EndLocationBtInM[1];
                thisResult.StartLocationGgaInM[0] = lastResult.EndLocationGgaInM[0];
                thisResult.StartLocationGgaInM[1] = lastResult.EndLocationGgaInM[1];
                thisResult.LatitudeStart = lastResult.LatitudeEnd;
                thisResult.LongitudeStart = lastResult.LongitudeEnd;
                thisResult.UtmStartX = lastResult.UtmEndX;
                thisResult.UtmStartY = lastResult.UtmEndY;
                thisResult.StartDmgInM = lastResult.DmgInM;
                thisResult.DmgVerticalInM = lastResult.DmgVerticalInM;
                // Duration is the gap between the two sample times. It drives the bottom-track
                // displacement in ComputeNavigation and, for the bottom-track and system
                // references, the elapsed time.
                prSample.ThisMoving.Duration = prSample.ThisMoving.SampleTime -
                                              prSample.LastMoving.SampleTime;
            }

            // Elapsed time starts as the sample duration; SelectVelocityReference replaces it for
            // the GGA and VTG references.
            thisResult.ElapsedTimeInSec = prSample.ThisMoving.Duration.TotalSeconds;
            // The screen's mask is cloned, so cells masked while processing this sample do not
            // change the mask used for later samples.
            prSample.ThisMoving.PResult.VelocityMask = (byte[])riverProfileScreen.VelocityMask.Clone();
        }

        /// <summary>
        /// Converts this sample's four bottom-track beam velocities into the requested frame's row
        /// of ThisMoving.BottomVelocity, scaled by the sound-speed factor. The beam frame copies
        /// the beams. XYZ and ENU first screen for NaN beams and rebuild one missing beam, then
        /// transform with the instrument matrix, adding tilt or heading when an accelerometer or
        /// compass exists. Samples without a usable solution hold the last velocity for a limited
        /// run, then zero it.
        /// </summary>
        private void ProcessBottomTrackVelocity(ref ProcessRiverSample prSample, RiverUserSetup userSetup, CoordinateSystem coordinateSystem,
                                                RiverSystem riverSystem, bool useBottomTrack, int disableBeamIndex)
        {
            var btData = prSample.ThisRiverAll.Bt;
            RiverMovingDischarge thisMoving = prSample.ThisMoving;
            var thisResult = thisMoving.PResult;
            double[,] thisVelocity = thisMoving.BottomVelocity;

            ProcessingResult lastResult = null;
            // Zeros stand in when there is no last sample. They are never read then, because every
            // branch that copies lastVelocity also requires LastMoving.
            var lastVelocity = new double[4, 4];

            if (prSample.LastMoving != null)
            {
                lastResult = prSample.LastMoving.PResult;
                lastVelocity = prSample.LastMoving.BottomVelocity;
            }

            // Heading, pitch and roll go into the shared cache in radians; ProcessVelocityProfile
            // later refills the same cache for its transforms.
            _hpr.Heading = GetCorrectedHeadingInRadians(prSample.ThisRiverAll, userSetup);
            _hpr.Pitch = prSample.ThisRiverAll.Compass.Pitch * Deg2Rad;
            _hpr.Roll = prSample.ThisRiverAll.Compass.Roll * Deg2Rad;

            if (btData.GoodPingCount > 0)
            {
                // Any good ping marks bottom track valid at first; the bad-solution branches below
                // may set it false again.
                prSample.ThisMoving.ValidBt = true;

                double[] wVel;
                if (useBottomTrack)
                {
                    // ToArray gives a separate array, so marking a disabled beam NaN or rebuilding
                    // a beam in place leaves the raw sample untouched.
                    wVel = btData.Velocity.ToArray();
                }
                else
                {
                    // With bottom track turned off, screening in XYZ or ENU finds four bad beams,
                    // and the sample takes the hold-or-zero path like one with no pings. In the
                    // beam frame these NaNs are stored as they are.
                    wVel = new double[4];
                    for (var i = 0; i < 4; i++)
                    {
                        wVel[i] = double.NaN;
                    }
                }

                if (disableBeamIndex >= 0)
                {
                    // Marking the disabled beam NaN lets screening rebuild it from the other
                    // three, so that beam can be left out without losing the sample.
                    wVel[disableBeamIndex] = double.NaN;
                }

                switch (coordinateSystem)
                {
                    case CoordinateSystem.Beam:

                        // The beam frame needs no screening. The four velocities are only scaled,
                        // NaNs included, and BadBtVelCount keeps its current value.
                        for (var j = 0; j < 4; j++)
                        {
                            thisVelocity[(int)coordinateSystem, j] = wVel[j] * prSample.SoundSpeedCorrection;
                        }
                        break;

                    case CoordinateSystem.Xyz:

                        // A return above zero means four good beams, or one beam rebuilt in place
                        // inside wVel. Two or more NaN beams return zero.
                        if (ScreenVelAndCalc3BeamSolution(true, wVel, riverSystem.InstrumentMatrix,
                                btData.BeamSetId) > 0)
                        {
                            // A usable solution ends any run of bad samples.
                            thisResult.BadBtVelCount = 0;

                            // CoordinateSystems.TransformVelocity works on floats, so the
                            // velocities are narrowed to float before conversion.
                            var tempVel = new float[wVel.Length];

                            for (var j = 0; j < tempVel.Length; j++)
                            {
                                tempVel[j] = (float)wVel[j];
                            }

                            var cMatrix = riverSystem.Beam2XyzMatrix[btData.BeamSetId];
                            var btXYZVel = CoordinateSystems.TransformVelocity(tempVel, cMatrix);

                            // Without an accelerometer or compass the XYZ velocity stays in the
                            // instrument frame; otherwise pitch and roll level it.
                            if (!riverSystem.HasAccelerometer && !riverSystem.HasCompass)
                            {
                                thisVelocity[(int)coordinateSystem, 0] = btXYZVel[0] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 1] = btXYZVel[1] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 2] = btXYZVel[2] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 3] = btXYZVel[3] * prSample.SoundSpeedCorrection;
                            }
                            else
                            {
                                var cTiltMatrix = CoordinateSystems.SetupXyzToXyzTiltMatrixFromPr((float)_hpr.Pitch, (float)_hpr.Roll);
                                var btEarthRov = CoordinateSystems.TransformVelocity(btXYZVel, cTiltMatrix);

                                thisVelocity[(int)coordinateSystem, 0] = btEarthRov[0] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 1] = btEarthRov[1] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 2] = btEarthRov[2] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 3] = btEarthRov[3] * prSample.SoundSpeedCorrection;
                            }
                        }
                        else
                        {
                            // The bad count continues from the last sample's count. A last count
                            // of 9 makes this one 10, which is not below BadBtVelThreshold, so the
                            // velocity is zeroed and ValidBt cleared. Without a last sample the
                            // count adds 1 to whatever this result already held.
                            thisResult.BadBtVelCount = lastResult != null
                                                           ? lastResult.BadBtVelCount + 1
                                                           : thisResult.BadBtVelCount + 1;

                            // Below the threshold the last velocity and validity are held, so a
                            // short dropout keeps the track moving at the last known speed.
                            if (prSample.LastMoving != null &&
                                thisResult.BadBtVelCount < BadBtVelThreshold)
                            {
                                prSample.ThisMoving.ValidBt = prSample.LastMoving.ValidBt;

                                for (var j = 0; j < 4; j++)
                                {
                                    thisVelocity[(int)coordinateSystem, j] = lastVelocity[(int)coordinateSystem, j];
                                }
                            }
                            else
                            {
                                prSample.ThisMoving.ValidBt = false;

                                for (var j = 0; j < 4; j++)
                                {
                                    thisVelocity[(int)coordinateSystem, j] = 0.0;
                                }
                            }
                        }
                        break;

                    case CoordinateSystem.Enu:

                        // Same handling as XYZ, except that heading is included to reach east,
                        // north and up.
                        if (ScreenVelAndCalc3BeamSolution(true, wVel, riverSystem.InstrumentMatrix,
                                btData.BeamSetId) > 0)
                        {

                            var tempVel = new float[wVel.Length];
                            thisResult.BadBtVelCount = 0;

                            for (var j = 0; j < tempVel.Length; j++)
                            {
                                tempVel[j] = (float)wVel[j];
                            }

                            var cMatrix = riverSystem.Beam2XyzMatrix[btData.BeamSetId];
                            var btXYZVel = CoordinateSystems.TransformVelocity(tempVel, cMatrix);


                            if (!riverSystem.HasAccelerometer && !riverSystem.HasCompass)
                            {
                                thisVelocity[(int)coordinateSystem, 0] = btXYZVel[0] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 1] = btXYZVel[1] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 2] = btXYZVel[2] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 3] = btXYZVel[3] * prSample.SoundSpeedCorrection;
                            }
                            else
                            {
                                // Heading, pitch and roll are narrowed to float to build the
                                // XYZ-to-ENU matrix.
                                var evMatrix = CoordinateSystems.SetupXyzToEnuMatrixFromHpr((float)_hpr.Heading, (float)_hpr.Pitch, (float)_hpr.Roll);
                                var btEarthRov = CoordinateSystems.TransformVelocity(btXYZVel, evMatrix);

                                thisVelocity[(int)coordinateSystem, 0] = btEarthRov[0] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 1] = btEarthRov[1] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 2] = btEarthRov[2] * prSample.SoundSpeedCorrection;
                                thisVelocity[(int)coordinateSystem, 3] = btEarthRov[3] * prSample.SoundSpeedCorrection;
                            }
                        }
                        else
                        {
                            // Same hold-or-zero rule as in the XYZ case, applied to the ENU row.
                            thisResult.BadBtVelCount = lastResult != null
                                                           ? lastResult.BadBtVelCount + 1
                                                           : thisResult.BadBtVelCount + 1;

                            if (prSample.LastMoving != null &&
                                thisResult.BadBtVelCount < BadBtVelThreshold)
                            {

                                prSample.ThisMoving.ValidBt = prSample.LastMoving.ValidBt;

                                for (var j = 0; j < 4; j++)
                                {
                                    thisVelocity[(int)coordinateSystem, j] = lastVelocity[(int)coordinateSystem, j];
                                }
                            }
                            else
                            {
                                prSample.ThisMoving.ValidBt = false;

                                for (var j = 0; j < 4; j++)
                                {
                                    thisVelocity[(int)coordinateSystem, j] = 0.0;
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                // No good pings: the same hold-or-zero rule applies to whichever frame was
                // requested, including the beam frame.
                thisResult.BadBtVelCount = lastResult != null
                                               ? lastResult.BadBtVelCount + 1
                                               : thisResult.BadBtVelCount + 1;

                if (prSample.LastMoving != null &&
                    thisResult.BadBtVelCount < BadBtVelThreshold)
                {
                    prSample.ThisMoving.ValidBt = prSample.LastMoving.ValidBt;

                    for (var j = 0; j < 4; j++)
                    {
                        thisVelocity[(int)coordinateSystem, j] = lastVelocity[(int)coordinateSystem, j];
                    }
                }
                else
                {
                    prSample.ThisMoving.ValidBt = false;

                    for (var j = 0; j < 4; j++)
                    {
                        thisVelocity[(int)coordinateSystem, j] = 0.0;
                    }
                }
            }
        }

        /// <summary>
        /// Counts NaN beams in vel. When exactly one is missing and allow3Beam is set, it rebuilds
        /// that beam in place so the product of the matrix's fourth row and the four velocities is
        /// zero. mat holds 16 values per transducer type and indices 12 to 15 of each block are
        /// used. With that row as 0.5 each and velocities NaN, 1, 2, 3, beam 0 becomes -(0.5 + 1 +
        /// 1.5) / 0.5 = -6. Every shown caller passes true.
        /// </summary>
        private int ScreenVelAndCalc3BeamSolution(bool allow3Beam, double[] vel, double[] mat, int transducerType)
        {
            var nBadBeam = 0;
            var iBadBeam = 0;

            for (var j = 0; j < 4; j++)
            {
                if (double.IsNaN(vel[j]))
                {
                    // Only the last NaN index is kept. That is enough, because the index is used
                    // only when exactly one beam is bad.
                    iBadBeam = j;
                    nBadBeam++;
                }
            }
            if (nBadBeam == 0)
            {
                return (int)BeamSolutions.FourBeamSolution;
            }

            if (allow3Beam && nBadBeam == 1)
            {
                double recoveredData;

                switch (iBadBeam)
                {
                    case 0:
                        recoveredData = vel[1] * mat[13 + 16 * transducerType];
                        recoveredData += vel[2] * mat[14 + 16 * transducerType];
                        recoveredData += vel[3] * mat[15 + 16 * transducerType];
                        recoveredData /= -mat[12 + 16 * transducerType];
                        vel[0] = recoveredData;
                        break;
                    case 1:
                        recoveredData = vel[0] * mat[12 + 16 * transducerType];
                        recoveredData += vel[2] * mat[14 + 16 * transducerType];
                        recoveredData += vel[3] * mat[15 + 16 * transducerType];
                        recoveredData /= -mat[13 + 16 * transducerType];
                        vel[1] = recoveredData;
                        break;
                    case 2:
                        recoveredData = vel[0] * mat[12 + 16 * transducerType];
                        recoveredData += vel[1] * mat[13 + 16 * transducerType];
                        recoveredData += vel[3] * mat[15 + 16 * transducerType];
                        recoveredData /= -mat[14 + 16 * transducerType];
                        vel[2] = recoveredData;
                        break;
                    case 3:
                        recoveredData = vel[0] * mat[12 + 16 * transducerType];
                        recoveredData += vel[1] * mat[13 + 16 * transducerType];
                        recoveredData += vel[2] * mat[14 + 16 * transducerType];
                        recoveredData /= -mat[15 + 16 * transducerType];
                        vel[3] = recoveredData;
                        break;
                }

                return (int)BeamSolutions.ThreeBeamSolution;
            }
            // Two or more NaN beams cannot be rebuilt; the NaNs stay in vel and the caller treats
            // the cell or sample as unusable.
            return (int)BeamSolutions.NoSolution;
        }

        /// <summary>
        /// Builds this sample's GGA positions and velocity. ProcessRawGgaData picks the start and
        /// end fixes, and the duration comes from the sample's GPS satellite times. With a GGA
        /// track reference and a non-zero antenna offset, the positions are moved by the offset
        /// rotated with heading. The velocity is the distance from the last end, or from this
        /// start, to this end over that duration; every unusable case yields zero.
        /// </summary>
        private void ProcessGpsGga(ref ProcessRiverSample prSample, RiverUserSetup userSetup)
        {
            ProcessRawGgaData(ref prSample);

            RiverMovingDischarge thisMoving = prSample.ThisMoving;

            // Duration rules: an end time of zero, or a start not before the end, gives zero. A
            // zero start with a valid end uses the averaging interval. Otherwise the duration is
            // end minus start, so 100 s to 101.5 s gives 1.5 s.
            if (prSample.ThisRiverAll.Gps.EndSatelliteTime == TimeSpan.Zero ||
                prSample.ThisRiverAll.Gps.StartSatelliteTime >= prSample.ThisRiverAll.Gps.EndSatelliteTime)
            {
                thisMoving.GpsGgaDuration = TimeSpan.Zero;
            }
            else if (prSample.ThisRiverAll.Gps.StartSatelliteTime == TimeSpan.Zero)
            {
                thisMoving.GpsGgaDuration = TimeSpan.FromMilliseconds(userSetup.AvgInterval);
            }
            else
            {
                thisMoving.GpsGgaDuration = prSample.ThisRiverAll.Gps.EndSatelliteTime - prSample.ThisRiverAll.Gps.StartSatelliteTime;
            }

            if (thisMoving.GpsGgaDuration > TimeSpan.Zero)
            {
                // Any non-zero X or Y offset triggers the correction, and it is applied only when
                // the track reference is GGA.
                if (Math.Abs(userSetup.GpsOffsetX) > 0.0 || Math.Abs(userSetup.GpsOffsetY) > 0.0)
                {
                    if (userSetup.TrackReference == TrackReference.Gga)
                    {
                        // The offset is rotated by the corrected heading into a north shift f and
                        // an east shift g. At heading 0, f equals GpsOffsetX and g equals
                        // -GpsOffsetY, so a position moves GpsOffsetX metres south and GpsOffsetY
                        // metres east.
                        var thisRcvHeading = GetCorrectedHeadingInRadians(prSample.ThisRiverAll, userSetup);
                        var xGpsOffset = userSetup.GpsOffsetX;
                        var yGpsOffset = userSetup.GpsOffsetY;
                        //s/c = f to get R to apply to lat lon -Xc cos h + Yc sin h
                        var fLatGpsToRxOciHPlusYcSinH = xGpsOffset * Math.Cos(thisRcvHeading) + yGpsOffset * Math.Sin(thisRcvHeading);
                        //s/c = g to get S to apply to lat lon -Xc sin h - Yc cos h
                        var fLonGpsToSxOciHMinusYcCosH = xGpsOffset * Math.Sin(thisRcvHeading) - yGpsOffset * Math.Cos(thisRcvHeading);

                        // The raw positions are saved before they are overwritten;
                        // ProcessRiverData restores them after DoDischarge returns.
                        _dThisGpsLatitudeStart = prSample.ThisRiverGps.StartLatitude;
                        _dThisGpsLongitudeStart = prSample.ThisRiverGps.StartLongitude;
                        _dThisGpsLatitudeEnd = prSample.ThisRiverGps.EndLatitude;
                        _dThisGpsLongitudeEnd = prSample.ThisRiverGps.EndLongitude;

                        UtmCoordinates thisGpsLoc;
                        // Positions are shifted in UTM, where units are metres, and converted back
                        // to latitude and longitude in the same zone and designator.
                        UtmConverter.LatLonToUtm(11, prSample.ThisRiverGps.EndLatitude, prSample.ThisRiverGps.EndLongitude, out thisGpsLoc.UtmEasting, out thisGpsLoc.UtmNorthing, out thisGpsLoc.ZoneNumber, out thisGpsLoc.UtmDesignator);

                        UtmCoordinates thisGpsAntennaLoc;
                        thisGpsAntennaLoc.UtmEasting = thisGpsLoc.UtmEasting - fLonGpsToSxOciHMinusYcCosH;
                        thisGpsAntennaLoc.UtmNorthing = thisGpsLoc.UtmNorthing - fLatGpsToRxOciHPlusYcSinH;
                        thisGpsAntennaLoc.ZoneNumber = thisGpsLoc.ZoneNumber;
                        thisGpsAntennaLoc.UtmDesignator = thisGpsLoc.UtmDesignator;

                        double latitude, longitude;
                        UtmConverter.UtmToLatLon(11, thisGpsAntennaLoc.UtmEasting, thisGpsAntennaLoc.UtmNorthing, thisGpsAntennaLoc.ZoneNumber, thisGpsAntennaLoc.UtmDesignator, out latitude, out longitude);
                        prSample.ThisRiverGps.EndLatitude = latitude;
                        prSample.ThisRiverGps.EndLongitude = longitude;

                        // With a last sample, this start was set to the last end by
                        // ProcessRawGgaData. Both the last end and this start are therefore
                        // corrected with the last sample's heading, while this end was corrected
                        // above with this heading.
                        if (prSample.LastRiverAll != null)
                        {
                            //s/c = f to get R to apply to lat lon -Xc cos h + Yc sin h
                            var lastRcvHeading = GetCorrectedHeadingInRadians(prSample.LastRiverAll, userSetup);

                            var lastLatGpsToRxOciHPlusYcSinH = xGpsOffset * Math.Cos(lastRcvHeading) + yGpsOffset * Math.Sin(lastRcvHeading);
                            //s/c = g to get S to apply to lat lon -Xc sin h - Yc cos h
                            var lastLonGpsToSxOciHMinusYcCosH = xGpsOffset * Math.Sin(lastRcvHeading) - yGpsOffset * Math.Cos(lastRcvHeading);

                            _dLastGpsLatitudeEnd = prSample.LastRiverGps.EndLatitude;
                            _dLastGpsLongitudeEnd = prSample.LastRiverGps.EndLongitude;

                            UtmConverter.LatLonToUtm(11, prSample.LastRiverGps.EndLatitude, prSample.LastRiverGps.EndLongitude, out thisGpsLoc.UtmEasting, out thisGpsLoc.UtmNorthing, out thisGpsLoc.ZoneNumber, out thisGpsLoc.UtmDesignator);
                            var lastGpsAntennaLoc = new UtmCoordinates
                            {
                                UtmEasting = thisGpsLoc.UtmEasting - lastLonGpsToSxOciHMinusYcCosH,
                                UtmNorthing = thisGpsLoc.UtmNorthing - lastLatGpsToRxOciHPlusYcSinH,
                                ZoneNumber = thisGpsLoc.ZoneNumber,
                                UtmDesignator = thisGpsLoc.UtmDesignator
                            };
                            double latitude2, longitude2;
                            UtmConverter.UtmToLatLon(11, lastGpsAntennaLoc.UtmEasting, lastGpsAntennaLoc.UtmNorthing,
                                lastGpsAntennaLoc.ZoneNumber, lastGpsAntennaLoc.UtmDesignator, out latitude2, out longitude2);
                            prSample.LastRiverGps.EndLatitude = latitude2;
                            prSample.LastRiverGps.EndLongitude = longitude2;

                            UtmConverter.LatLonToUtm(11, prSample.ThisRiverGps.StartLatitude, prSample.ThisRiverGps.StartLongitude, out thisGpsLoc.UtmEasting, out thisGpsLoc.UtmNorthing, out thisGpsLoc.ZoneNumber, out thisGpsLoc.UtmDesignator);
                            lastGpsAntennaLoc.UtmEasting = thisGpsLoc.UtmEasting - lastLonGpsToSxOciHMinusYcCosH;
                            lastGpsAntennaLoc.UtmNorthing = thisGpsLoc.UtmNorthing - lastLatGpsToRxOciHPlusYcSinH;
                            lastGpsAntennaLoc.ZoneNumber = thisGpsLoc.ZoneNumber;
                            lastGpsAntennaLoc.UtmDesignator = thisGpsLoc.UtmDesignator;

                            double latitude3, longitude3;
                            UtmConverter.UtmToLatLon(11, lastGpsAntennaLoc.UtmEasting, lastGpsAntennaLoc.UtmNorthing,
                                lastGpsAntennaLoc.ZoneNumber, lastGpsAntennaLoc.UtmDesignator, out latitude3, out longitude3);
                            prSample.ThisRiverGps.StartLatitude = latitude3;
                            prSample.ThisRiverGps.StartLongitude = longitude3;
                        }
                        else
                        {   // update start but not end since it is the same as the last end
                            // The first sample's start is shifted with this sample's heading, the
                            // same as its end.
                            UtmConverter.LatLonToUtm(11, prSample.ThisRiverGps.StartLatitude, prSample.ThisRiverGps.StartLongitude, out thisGpsLoc.UtmEasting, out thisGpsLoc.UtmNorthing, out thisGpsLoc.ZoneNumber, out thisGpsLoc.UtmDesignator);
                            thisGpsAntennaLoc.UtmEasting = thisGpsLoc.UtmEasting - fLonGpsToSxOciHMinusYcCosH;
                            thisGpsAntennaLoc.UtmNorthing = thisGpsLoc.UtmNorthing - fLatGpsToRxOciHPlusYcSinH;
                            thisGpsAntennaLoc.ZoneNumber = thisGpsLoc.ZoneNumber;
                            thisGpsAntennaLoc.UtmDesignator = thisGpsLoc.UtmDesignator;

                            double latitude4, longitude4;
                            UtmConverter.UtmToLatLon(11, thisGpsAntennaLoc.UtmEasting, thisGpsAntennaLoc.UtmNorthing,
                                thisGpsAntennaLoc.ZoneNumber, thisGpsAntennaLoc.UtmDesignator, out latitude4, out longitude4);
                            prSample.ThisRiverGps.StartLatitude = latitude4;
                            prSample.ThisRiverGps.StartLongitude = longitude4;
                        }
                    }
                }

                // If this is the first record or if the lat/lon has change from the previous.
                if (prSample.LastRiverAll != null)
                {
                    // If this start differs from the last end by 0.0001 degrees or more in either
                    // coordinate, the velocity runs from the last end to this end. Otherwise it
                    // runs from this start to this end.
                    if (!IsSameGpsCoordinates(prSample.ThisRiverGps.StartLatitude, prSample.LastRiverGps.EndLatitude) ||
                        !IsSameGpsCoordinates(prSample.ThisRiverGps.StartLongitude, prSample.LastRiverGps.EndLongitude))
                    {
                        ComputeGpsVel(prSample.LastRiverGps.EndLatitude, prSample.LastRiverGps.EndLongitude,
                                     prSample.ThisRiverGps.EndLatitude, prSample.ThisRiverGps.EndLongitude,
                                     thisMoving.GpsGgaVelocity, thisMoving.GpsGgaDuration.TotalSeconds);
                    }
                    else
                    {
                        // Any coordinate within 0.001 of zero counts as no fix, and the velocity
                        // is then set to zero.
                        if (IsValidLatLon(prSample.ThisRiverGps.StartLatitude) &&
                            IsValidLatLon(prSample.ThisRiverGps.StartLongitude) &&
                            IsValidLatLon(prSample.ThisRiverGps.EndLatitude) &&
                            IsValidLatLon(prSample.ThisRiverGps.EndLongitude))
                        {
                            ComputeGpsVel(prSample.ThisRiverGps.StartLatitude, prSample.ThisRiverGps.StartLongitude,
                                          prSample.ThisRiverGps.EndLatitude, prSample.ThisRiverGps.EndLongitude,
                                          thisMoving.GpsGgaVelocity, thisMoving.GpsGgaDuration.TotalSeconds);
                        }
                        else
                        {
                            thisMoving.GpsGgaVelocity[0] = 0;
                            thisMoving.GpsGgaVelocity[1] = 0;
                        }
                    }
                }
                else
                {
                    // First sample: only this sample's own start and end positions are available.
                    if (IsValidLatLon(prSample.ThisRiverGps.StartLatitude) &&
                        IsValidLatLon(prSample.ThisRiverGps.StartLongitude) &&
                        IsValidLatLon(prSample.ThisRiverGps.EndLatitude) &&
                        IsValidLatLon(prSample.ThisRiverGps.EndLongitude))
                    {
                        ComputeGpsVel(prSample.ThisRiverGps.StartLatitude, prSample.ThisRiverGps.StartLongitude,
                                      prSample.ThisRiverGps.EndLatitude, prSample.ThisRiverGps.EndLongitude,
                                      thisMoving.GpsGgaVelocity, thisMoving.GpsGgaDuration.TotalSeconds);
                    }
                    else
                    {
                        thisMoving.GpsGgaVelocity[0] = 0;
                        thisMoving.GpsGgaVelocity[1] = 0;
                    }
                }
            }
            else
            {
                // No usable GGA duration gives zero velocity, so ComputeNavigation adds no GGA
                // displacement for this sample.
                thisMoving.GpsGgaVelocity[0] = 0;
                thisMoving.GpsGgaVelocity[1] = 0;
            }
        }

        /// <summary>
        /// Chooses this sample's start and end GGA fixes from its raw GPS records. With a last
        /// sample, the start is that sample's end; otherwise it keeps what ProcessRiverData copied
        /// from the summary. Only records with fix-quality codes 1, 2, 4 or 5 are used. The first
        /// one sets the start only while the start time is under 0.0001 s, and each one overwrites
        /// the end, so the end is the last accepted record.
        /// </summary>
        private void ProcessRawGgaData(ref ProcessRiverSample prSample)
        {
            var nRet = prSample.ThisRiverAll.GpsRecords.Count;

            if (prSample.LastRiverAll != null)
            {
                prSample.ThisRiverGps.StartSatelliteTime = prSample.LastRiverGps.EndSatelliteTime;
                prSample.ThisRiverGps.StartLatitude = prSample.LastRiverGps.EndLatitude;
                prSample.ThisRiverGps.StartLongitude = prSample.LastRiverGps.EndLongitude;
            }

            // With no accepted record the end time equals the start time, and the end position
            // keeps the value copied from the summary.
            prSample.ThisRiverGps.EndSatelliteTime = prSample.ThisRiverGps.StartSatelliteTime;

            // find first valid fix quality within gps data
            for (var i = 0; i < nRet; i++)
            {
                switch (prSample.ThisRiverAll.GpsRecords[i].GgaFixQuality)
                {
                    case 1:
                    case 2:
                    case 4:
                    case 5:

                        // A start time below 0.0001 s counts as unset, so the first accepted fix
                        // supplies it.
                        if (prSample.ThisRiverGps.StartSatelliteTime.TotalSeconds < 0.0001)
                        {
                            prSample.ThisRiverGps.StartSatelliteTime = TimeSpan.FromSeconds(
                                prSample.ThisRiverAll.GpsRecords[i].GgaSatelliteTime.TotalMilliseconds / 1000.0);
                            prSample.ThisRiverGps.StartLatitude = prSample.ThisRiverAll.GpsRecords[i].GgaLatitude;
                            prSample.ThisRiverGps.StartLongitude = prSample.ThisRiverAll.GpsRecords[i].GgaLongitude;
                        }

                        prSample.ThisRiverGps.EndSatelliteTime = TimeSpan.FromSeconds(
                            prSample.ThisRiverAll.GpsRecords[i].GgaSatelliteTime.TotalMilliseconds / 1000.0);
                        prSample.ThisRiverGps.EndLatitude = prSample.ThisRiverAll.GpsRecords[i].GgaLatitude;
                        prSample.ThisRiverGps.EndLongitude = prSample.ThisRiverAll.GpsRecords[i].GgaLongitude;

                        // The time of day is kept in whole seconds, truncated, so 45296.789 s
                        // becomes 45296.
                        prSample.ThisRiverGps.GgaUtcTimeOfDay = (int)(prSample.ThisRiverAll.GpsRecords[i].GgaSatelliteTime.TotalMilliseconds / 1000);
                        prSample.ThisRiverGps.GgaLatitude = prSample.ThisRiverAll.GpsRecords[i].GgaLatitude;
                        prSample.ThisRiverGps.GgaLongtitude = prSample.ThisRiverAll.GpsRecords[i].GgaLongitude;
                        prSample.ThisRiverGps.GgaAltitude = prSample.ThisRiverAll.GpsRecords[i].GgaAltitude;
                        prSample.ThisRiverGps.GgaFixQuality = prSample.ThisRiverAll.GpsRecords[i].GgaFixQuality;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Both arguments are compared within 0.0001 degrees. Callers use this check for longitudes
        /// as well as latitudes.
        /// </summary>
        private bool IsSameGpsCoordinates(double latitudeStart, double latitudeEnd)
        {
            return Math.Abs(latitudeStart - latitudeEnd) < 0.0001;
        }

        /// <summary>
        /// Values within 0.001 of zero are treated as a missing fix, so 0.0005 is invalid and
        /// -0.002 is valid.
        /// </summary>
        private bool IsValidLatLon(double coordinate)
        {
            return coordinate <= -0.001 ||
                   coordinate >= 0.001;
        }

        /// <summary>
        /// Converts a latitude/longitude change into east and north velocity using the scaling at
        /// the mean of the two latitudes. The result is negated, matching ComputeNavigation, which
        /// gets the end position as start minus velocity times time. At 45 degrees, a 0.0001-degree
        /// northward move over 1 s is about 11.11 m, giving a north velocity of -11.11 m/s.
        /// Durations under 0.01 s or NaN distances give zero.
        /// </summary>
        private void ComputeGpsVel(double latitudeStart, double longitudeStart, double latitudeEnd,
            double longitudeEnd, double[] gpsGgaVelocity, double elapsedTimeInS)
        {
            var meridianLength = 0.5 * (latitudeStart + latitudeEnd);
            double horizScale;
            double vertScale;

            GetGpsToMetersScaling(meridianLength, out horizScale, out vertScale);

            var distEast = horizScale * (longitudeEnd - longitudeStart);
            var distNorth = vertScale * (latitudeEnd - latitudeStart);

            if (elapsedTimeInS >= 0.01 &&
                !double.IsNaN(distEast) && !double.IsNaN(distNorth))
            {
                gpsGgaVelocity[0] = -1 * distEast / elapsedTimeInS;
                gpsGgaVelocity[1] = -1 * distNorth / elapsedTimeInS;
            }
            else
            {
                gpsGgaVelocity[0] = gpsGgaVelocity[1] = (double)0;
            }
        }

        /// <summary>
        /// Metres per degree at a latitude. The radius shrinks linearly with absolute latitude,
        /// north scaling is radius times Deg2Rad, and east scaling also multiplies by the cosine of
        /// latitude. At 0 degrees both are about 111319 m; at 60 degrees north is about 111071 m
        /// and east about half of that.
        /// </summary>
        private void GetGpsToMetersScaling(double latitudeInDeg, out double horizScale, out double vertScale)
        {
            var radiusAtLatitude = RiverProcessor.EarthRadiusEqu + RiverProcessor.EarthRadiusDelta * Math.Abs(latitudeInDeg);
            vertScale = RiverProcessor.Deg2Rad * radiusAtLatitude;

            horizScale = RiverProcessor.Deg2Rad * radiusAtLatitude *
                         Math.Cos(RiverProcessor.Deg2Rad * latitudeInDeg);
        }

        /// <summary>
        /// Sets this sample's VTG duration and velocity. ProcessRawVtgData first averages the raw
        /// VTG records, and the velocity is then the negated east and north parts of that speed
        /// converted from knots. When an antenna offset is set and the VTG fix has a non-zero
        /// duration, the velocity caused by the offset swinging with the heading change is removed.
        /// </summary>
        private void ProcessGpsVtg(ref ProcessRiverSample prSample, RiverUserSetup userSetup)
        {
            ProcessRawVtgData(ref prSample);

            RiverMovingDischarge thisMoving = prSample.ThisMoving;

            var isValidVtgFix = IsVtgValid(
                prSample.ThisRiverGps.VtgActiveModeInd,
                prSample.ThisRiverGps.GgaFixQuality);

            if (isValidVtgFix)
            {
                // Duration comes from device times when both are set and increasing, otherwise
                // from satellite times on the same rule. If only the end satellite time is usable
                // the averaging interval is used, and otherwise the duration is zero.
                if (prSample.ThisRiverAll.Gps.StartDeviceTime != TimeSpan.Zero &&
                    prSample.ThisRiverAll.Gps.EndDeviceTime != TimeSpan.Zero &&
                    prSample.ThisRiverAll.Gps.StartDeviceTime < prSample.ThisRiverAll.Gps.EndDeviceTime)
                {
                    if (prSample.ThisRiverAll.Gps.EndDeviceTime.TotalMilliseconds >
                        prSample.ThisRiverAll.Gps.StartDeviceTime.TotalMilliseconds)
                    {
                        thisMoving.GpsVtgDuration = prSample.ThisRiverAll.Gps.EndDeviceTime -
                                                    prSample.ThisRiverAll.Gps.StartDeviceTime;
                    }
                    else
                    {
                        thisMoving.GpsVtgDuration = prSample.ThisRiverAll.Gps.StartDeviceTime -
                                                    prSample.ThisRiverAll.Gps.EndDeviceTime;
                    }
                }
                else if (prSample.ThisRiverAll.Gps.StartSatelliteTime != TimeSpan.Zero &&
                        prSample.ThisRiverAll.Gps.EndSatelliteTime != TimeSpan.Zero &&
                        prSample.ThisRiverAll.Gps.StartSatelliteTime < prSample.ThisRiverAll.Gps.EndSatelliteTime)
                {
                    if (prSample.ThisRiverAll.Gps.EndSatelliteTime.TotalMilliseconds >
                        prSample.ThisRiverAll.Gps.StartSatelliteTime.TotalMilliseconds)
                    {
                        thisMoving.GpsVtgDuration = prSample.ThisRiverAll.Gps.EndSatelliteTime -
                                                    prSample.ThisRiverAll.Gps.StartSatelliteTime;
                    }
                    else
                    {
                        thisMoving.GpsVtgDuration = prSample.ThisRiverAll.Gps.StartSatelliteTime -
                                                    prSample.ThisRiverAll.Gps.EndSatelliteTime;
                    }
                }
                else if (prSample.ThisRiverAll.Gps.EndSatelliteTime != TimeSpan.Zero &&
                         prSample.ThisRiverAll.Gps.StartSatelliteTime < prSample.ThisRiverAll.Gps.EndSatelliteTime)
                {
                    thisMoving.GpsVtgDuration = TimeSpan.FromMilliseconds(userSetup.AvgInterval);
                }
                else
                {
                    thisMoving.GpsVtgDuration = TimeSpan.Zero;
                }
            }
            else
            {
                thisMoving.GpsVtgDuration = TimeSpan.Zero;
            }

            // A zero duration disables the offset step below, which divides by the duration. The
            // velocity itself is still computed from speed and track.
            if (thisMoving.GpsVtgDuration == TimeSpan.Zero)
            {
                isValidVtgFix = false;
            }

            // Example: 2 knots on a track of 90 degrees gives east -1.029 m/s and north about 0,
            // negated like the GGA velocities.
            thisMoving.GpsVtgVelocity[0] = -1 * KnotsToMs *
                                         prSample.ThisRiverGps.VtgSpeedOverGroundA * Math.Sin(Deg2Rad *
                                         prSample.ThisRiverGps.VtgTrackMadeGoodA);
            thisMoving.GpsVtgVelocity[1] = -1 * KnotsToMs *
                                         prSample.ThisRiverGps.VtgSpeedOverGroundA * Math.Cos(Deg2Rad *
                                         prSample.ThisRiverGps.VtgTrackMadeGoodA);

            if ((Math.Abs(userSetup.GpsOffsetX) > 0.0 || Math.Abs(userSetup.GpsOffsetY) > 0.0) && isValidVtgFix)
            {
                // The offset is rotated at both this heading and the last heading. The difference
                // over the duration is the antenna's extra velocity from turning, and it is
                // subtracted. With no last sample both headings are equal, so nothing changes.
                var thisRcvHeading = GetCorrectedHeadingInRadians(prSample.ThisRiverAll, userSetup);
                var lastRcvHeading = thisRcvHeading;

                if (prSample.LastRiverAll != null)
                {
                    lastRcvHeading = GetCorrectedHeadingInRadians(
                        prSample.LastRiverAll, userSetup);
                }

                var xGpsOffset = userSetup.GpsOffsetX;
                var yGpsOffset = userSetup.GpsOffsetY;

                var thisLatGpsToRxOciHPlusYcSinH = xGpsOffset *
                                                   Math.Cos(lastRcvHeading) + yGpsOffset * Math.Sin(lastRcvHeading);

                var lastLatGpsToRxOciHPlusYcSinH = xGpsOffset *
                                                   Math.Cos(thisRcvHeading) + yGpsOffset * Math.Sin(thisRcvHeading);

                var thisLonGpsToSxOciHMinusYcCosH = xGpsOffset *
                                                    Math.Sin(lastRcvHeading) - yGpsOffset * Math.Cos(lastRcvHeading);

                var lastLonGpsToSxOciHMinusYcCosH = xGpsOffset *
                                                    Math.Sin(thisRcvHeading) - yGpsOffset * Math.Cos(thisRcvHeading);

                var deltaSec = thisMoving.GpsVtgDuration.TotalSeconds;
                var derivativeLat = (lastLatGpsToRxOciHPlusYcSinH - thisLatGpsToRxOciHPlusYcSinH) / deltaSec * 1;
                var derivativeLon = (lastLonGpsToSxOciHMinusYcCosH - thisLonGpsToSxOciHMinusYcCosH) / deltaSec * 1;

                thisMoving.GpsVtgVelocity[0] = thisMoving.GpsVtgVelocity[0] - derivativeLon;
                thisMoving.GpsVtgVelocity[1] = thisMoving.GpsVtgVelocity[1] - derivativeLat;
            }
        }

        /// <summary>
        /// Reduces this sample's raw VTG records to one speed and track. Usable records are summed
        /// as negated east and north vectors. The track is recovered with atan2 plus 180 degrees,
        /// and the speed is the mean vector length expressed through KnotsToMs. No records clears
        /// the fields with VtgValid 0; records that are all unusable clear them with VtgValid 1.
        /// </summary>
        private void ProcessRawVtgData(ref ProcessRiverSample prSample)
        {
            var nRet = prSample.ThisRiverAll.GpsRecords.Count;
            if (nRet <= 0)
            {
                prSample.ThisRiverGps.VtgValid = 0;
                prSample.ThisRiverGps.VtgTrackMadeGoodA = 0.0;
                prSample.ThisRiverGps.VtgTmgRefA = 0;
                prSample.ThisRiverGps.VtgTrackMadeGoodB = 0.0;
                prSample.ThisRiverGps.VtgTmgRefB = 0;
                prSample.ThisRiverGps.VtgSpeedOverGroundA = 0.0;
                prSample.ThisRiverGps.VtgSogUnitsA = 0;
                prSample.ThisRiverGps.VtgSpeedOverGroundB = 0.0;
                prSample.ThisRiverGps.VtgSogUnitsB = 0;
                prSample.ThisRiverGps.VtgActiveModeInd = 0;
                return;
            }

            RiverGps vtg = new RiverGps();

            var accVelEasting = 0.0;
            var accVelNorthing = 0.0;
            var accRead = 0;

            for (var i = 0; i < nRet; i++)
            {
                // Only records whose mode letter is A, D or E are used; all others are skipped.
                switch ((char)prSample.ThisRiverAll.GpsRecords[i].VtgFaaMode)
                {
                    case 'A':
                    case 'D':
                    case 'E':
                        break;
                    default:
                        continue;
                }

                accRead++;

                vtg.VtgSystemTimeStamp = (uint)prSample.ThisRiverAll.GpsRecords[i].VtgDeviceTime.TotalMilliseconds;

                // Summing vectors makes tracks such as 359 and 1 degrees average to 360, which is
                // north, instead of 180.
                accVelEasting += prSample.ThisRiverAll.GpsRecords[i].VtgSpeed * (-1) * Math.Sin(Deg2Rad * prSample.ThisRiverAll.GpsRecords[i].VtgTmgTrue);
                accVelNorthing += prSample.ThisRiverAll.GpsRecords[i].VtgSpeed * (-1) * Math.Cos(Deg2Rad * prSample.ThisRiverAll.GpsRecords[i].VtgTmgTrue);
                vtg.VtgActiveModeInd = prSample.ThisRiverAll.GpsRecords[i].VtgFaaMode;
            }

            if (accRead <= 0)
            {
                prSample.ThisRiverGps.VtgValid = 1;
                prSample.ThisRiverGps.VtgTrackMadeGoodA = 0.0;
                prSample.ThisRiverGps.VtgTmgRefA = 0;
                prSample.ThisRiverGps.VtgTrackMadeGoodB = 0.0;
                prSample.ThisRiverGps.VtgTmgRefB = 0;
                prSample.ThisRiverGps.VtgSpeedOverGroundA = 0.0;
                prSample.ThisRiverGps.VtgSogUnitsA = 0;
                prSample.ThisRiverGps.VtgSpeedOverGroundB = 0.0;
                prSample.ThisRiverGps.VtgSogUnitsB = 0;
                prSample.ThisRiverGps.VtgActiveModeInd = 0;
            }
            else
            {
                prSample.ThisRiverGps.VtgSystemTimeStamp = vtg.VtgSystemTimeStamp;
                // The sums are negated, so adding 180 degrees restores the direction of travel.
                // Speed 1 at 0 degrees plus speed 1 at 90 degrees gives sums of -1 east and -1
                // north; atan2 gives -135, so the track is 45 degrees.
                prSample.ThisRiverGps.VtgTrackMadeGoodB = 180 + Rad2Deg * Math.Atan2(accVelEasting, accVelNorthing);
                prSample.ThisRiverGps.VtgTrackMadeGoodA = prSample.ThisRiverGps.VtgTrackMadeGoodB;
                // Mean vector length divided by KnotsToMs; in the example, 1.414 / 2 = 0.707
                // becomes 1.375. ProcessGpsVtg multiplies by KnotsToMs again.
                prSample.ThisRiverGps.VtgSpeedOverGroundA = Math.Sqrt(
                                accVelEasting * accVelEasting + accVelNorthing * accVelNorthing) / (accRead * KnotsToMs);

                // Mean vector length times 3.6.
                prSample.ThisRiverGps.VtgSpeedOverGroundB = prSample.ThisRiverGps.VtgSpeedOverGroundA * 3.6 * KnotsToMs;
                // The mode letter of the last usable record is kept.
                prSample.ThisRiverGps.VtgActiveModeInd = vtg.VtgActiveModeInd;
                prSample.ThisRiverGps.VtgValid = 1;
            }
        }

        /// <summary>
        /// Sets this sample's cell geometry and masks the near-field cells. Cell start is measured
        /// from the surface as sensor depth plus the scaled cell start. Cells are then masked one
        /// by one from the first cell until the running range passes the screening distance. With
        /// cell start 0.5 m, size 0.25 m and screening 1.0 m, cells 0, 1 and 2 are masked, since
        /// range 1.0 is not beyond 1.0.
        /// </summary>
        private void UpdateSensorAndCellDepths(ref ProcessRiverSample prSample, RiverUserSetup userSetup, LegacyStationSetup stationSetup)
        {
            var result = prSample.ThisMoving.PResult;
            // A station setup supplies the sensor depth and a screening distance in metres.
            // Otherwise the user setup's distance is in millimetres and is divided by 1000.
            result.SensorDepthInM = stationSetup != null ? stationSetup.SensorDepth : userSetup.SensorDepth;
            var screeningDistanceInMeters = stationSetup != null ? stationSetup.ScreeningDistance : userSetup.ScreeningDistanceInMm / 1000.0;
            result.CellStartInM = result.SensorDepthInM + prSample.ThisRiverAll.Adp.CellStart * prSample.SoundSpeedCorrection;
            result.CellSizeInM = prSample.ThisRiverAll.Adp.CellSize * prSample.SoundSpeedCorrection;
            result.BlankingPlusPulseLengthInM = (prSample.ThisRiverAll.Adp.BlankingDistance + prSample.ThisRiverAll.Adp.PulseLength) * prSample.SoundSpeedCorrection;

            if (screeningDistanceInMeters > result.CellStartInM)
            {
                var tCellRange = result.CellStartInM;
                var cellMask = result.VelocityMask;

                // At most 128 cells are masked, the fixed mask length used throughout this class.
                for (var cell = 0; cell < 128; cell++)
                {
                    if (tCellRange > screeningDistanceInMeters)
                    {
                        break;
                    }

                    tCellRange += result.CellSizeInM;

                    cellMask[cell] = 1;
                }
            }
        }

        /// <summary>
        /// Sets this sample's water depth and shallowest bottom-track beam depth, and records which
        /// depth sources were valid. A positive station user water depth wins outright. Otherwise
        /// the selected reference is tried first, then the other beam type, then the last sample's
        /// depth. Ranges are from the sensor, so sensor depth is added, and 3.2 m with the sensor
        /// at 0.3 m gives 3.5 m.
        /// </summary>
        private void GetBottomRange(ref ProcessRiverSample prSample, RiverUserSetup userSetup, LegacyStationSetup stationSetup, int disableBeamIndex)
        {
            var result = prSample.ThisMoving.PResult;
            result.WaterDepthInM = 0.0;
            result.VbDepthInM = GetVbBottomRange(prSample);
            result.BtDepthInM = GetBtrackBottomRange(prSample, disableBeamIndex);

            // These flags are read later by AccumulateStationResults for the same sample.
            _validVb = result.VbDepthInM > 0.0;
            _validBt = result.BtDepthInM > 0.0;
            _validUserDepth = false;

            var sensorDepth = stationSetup?.SensorDepth ?? userSetup.SensorDepth;
            var userWaterDepth = stationSetup?.UserWaterDepth ?? 0.0;
            // A user depth replaces both depth fields, counts as a valid source, and skips the
            // bottom-range choices below.
            if (userWaterDepth > 0.0)
            {
                result.WaterDepthInM = userWaterDepth;
                result.BtMinBeamDepthInM = userWaterDepth;
                _validUserDepth = true;
                return;
            }

            switch (userSetup.DepthReference)
            {
                case DepthReference.VerticalBeam:
                    if (result.VbDepthInM > 0.0)
                    {
                        result.WaterDepthInM = result.VbDepthInM + sensorDepth;
                    }
                    else if (result.BtDepthInM > 0.0)
                    {
                        result.WaterDepthInM = result.BtDepthInM + sensorDepth;
                    }
                    else if (prSample.LastMoving != null)
                    {
                        // With no range from either source the last sample's depth is held;
                        // without a last sample it stays 0.
                        result.WaterDepthInM = prSample.LastMoving.PResult.WaterDepthInM;
                    }
                    break;
                case DepthReference.BottomTrack:
                    if (result.BtDepthInM > 0.0)
                    {
                        result.WaterDepthInM = result.BtDepthInM + sensorDepth;
                    }
                    else if (result.VbDepthInM > 0.0)
                    {
                        result.WaterDepthInM = result.VbDepthInM + sensorDepth;
                    }
                    else if (prSample.LastMoving != null)
                    {
                        result.WaterDepthInM = prSample.LastMoving.PResult.WaterDepthInM;
                    }
                    break;
                default:
                    // Any depth reference other than the two handled here is rejected.
                    throw new ArgumentOutOfRangeException();
            }

            // The shallowest bottom-track beam range, without sensor depth added. It falls back to
            // the vertical-beam range, then to the last sample's value, and otherwise stays 0.
            result.BtMinBeamDepthInM = GetBtrackMinBeamRange(prSample, disableBeamIndex);

            if (result.BtMinBeamDepthInM > 0.0)
            {
                return;
            }

            if (result.VbDepthInM > 0.0)
            {
                result.BtMinBeamDepthInM = result.VbDepthInM;
            }
            else if (prSample.LastMoving != null)
            {
                result.BtMinBeamDepthInM = prSample.LastMoving.PResult.BtMinBeamDepthInM;
            }
        }

        /// <summary>
        /// Returns the scaled vertical-beam range, or 0 when there are no good pings or the range
        /// is within 1e-7 of zero; callers read 0 as no vertical-beam depth.
        /// </summary>
        private double GetVbBottomRange(ProcessRiverSample prSample)
        {
            var riverAll = prSample.ThisRiverAll;

            if (riverAll.Vb.GoodPingCount == 0 || Math.Abs(riverAll.Vb.Range - 0.0) < 1E-07)
            {
                return 0.0;
            }

            return riverAll.Vb.Range * prSample.SoundSpeedCorrection;
        }

        /// <summary>
        /// Averages the non-zero bottom-track beam ranges and applies the sound-speed factor, with
        /// a disabled beam's range set to 0 so it drops out. Ranges 5.0, 5.2, 0 and 4.8 average to
        /// 15 / 3 = 5.0. No good pings or no non-zero beams give 0.
        /// </summary>
        private double GetBtrackBottomRange(ProcessRiverSample prSample, int disableBeamIndex)
        {
            var riverAll = prSample.ThisRiverAll;
            if (riverAll.Bt.GoodPingCount <= 0)
            {
                return 0.0;
            }

            var accumulatedRange = 0.0;
            var goodBeams = 0;

            var btRange = riverAll.Bt.Range.ToArray();
            if (disableBeamIndex >= 0)
            {
                btRange[disableBeamIndex] = 0d;
            }


            for (var beam = 0; beam < 4; beam++)
            {
                if (!(Math.Abs(btRange[beam] - 0.0) > 1E-07))
                {
                    continue;
                }

                accumulatedRange += btRange[beam];
                goodBeams++;
            }

            if (goodBeams <= 0)
            {
                return 0.0;
            }

            return (accumulatedRange / goodBeams) * prSample.SoundSpeedCorrection;
        }

        /// <summary>
        /// Returns the smallest non-zero bottom-track beam range, scaled, with a disabled beam
        /// excluded. Ranges 5.0, 5.2, 0 and 4.8 give 4.8. A large sentinel starts the search, and
        /// if it is still there afterwards no beam had a range, so 0 is returned.
        /// </summary>
        private double GetBtrackMinBeamRange(ProcessRiverSample prSample, int disableBeamIndex)
        {
            var riverAll = prSample.ThisRiverAll;
            if (riverAll.Bt.GoodPingCount <= 0)
            {
                return 0.0;
            }

            var btRange = riverAll.Bt.Range.ToArray();
            var minimumRange = 4294967295.0;
            if (disableBeamIndex >= 0)
            {
                btRange[disableBeamIndex] = 0d;
            }

            for (var beam = 0; beam < 4; beam++)
            {
                if (!(Math.Abs(btRange[beam] - 0.0) > 1E-08))
                {
                    continue;
                }

                minimumRange = Math.Min(minimumRange, btRange[beam]);
            }

            if (Math.Abs(minimumRange - 4294967295.0) < 1E-08)
            {
                return 0.0;
            }

            return minimumRange * prSample.SoundSpeedCorrection;
        }

        /// <summary>
        /// Returns heading in radians plus the matching correction. The flag named
        /// onboardCompassHeading is true when HDT is selected and present. HDT is wrapped into 0 to
        /// 360, so -10 becomes 350. Otherwise the compass heading gets declination plus the
        /// internal correction. The sum is not wrapped, so 355 degrees plus 10 gives the radian
        /// value of 365 degrees.
        /// </summary>
        private double GetCorrectedHeadingInRadians(RiverSample riverAll, RiverUserSetup userSetup)
        {
            // Depending on the heading and whether we are using composite tracks
            // heading correction using magnetic declination has never been included
            // since hdt should always be true heading. If Hdt is not available we
            // use compass heading with magnetic delcination for correct true heading.
            var onboardCompassHeading = userSetup.HeadingSource == HeadingSource.Hdt && !double.IsNaN(riverAll.Gps.HdtHeading);
            var headingCorrection = onboardCompassHeading
                                 ? Deg2Rad * (userSetup.HdtHeadingCorrection)
                                 : Deg2Rad * (userSetup.MagneticDeclinationInDeg + userSetup.InternalCompassHeadingCorrection);
            var heading = (onboardCompassHeading ? (riverAll.Gps.HdtHeading + 360.0) % 360.0 * Deg2Rad : riverAll.Compass.Heading * Deg2Rad);

            return heading + headingCorrection;
        }

        /// <summary>
        /// Collects one cell's velocity from every profile beam into a new array, so callers can
        /// overwrite entries, such as a disabled beam, without touching the sample.
        /// </summary>
        private static double[] ProfileBeamArrays(ProcessRiverSample prSample, int cell)
        {
            return Enumerable.Range(0, prSample.ThisRiverAll.ProfileBeams.Count)
                .Select(beam => prSample.ThisRiverAll.ProfileBeams[beam].CellVelocity[cell])
                .ToArray();
        }

        /// <summary>
        /// Fills ThisMoving.ProfileVelocity for the beam, XYZ and ENU frames from this sample's
        /// profile, scaled by the sound-speed factor. XYZ and ENU cells go through the same
        /// one-missing-beam rebuild as bottom track, and cells with no solution become NaN. With
        /// cell screening, cells below the water depth are cut. A sample without pings copies the
        /// last valid profile or, failing that, zeros.
        /// </summary>
        private void ProcessVelocityProfile(ref ProcessRiverSample prSample, RiverUserSetup userSetup, CoordinateSystem coordinateSystem,
                                            RiverSystem riverSystem, int disableBeamIndex)
        {
            var adpData = prSample.ThisRiverAll.Adp;
            var transducerType = adpData.BeamSetId;

            RiverMovingDischarge thisMoving = prSample.ThisMoving;

            // Beam 0's cell count is used for every beam.
            var cellRange = prSample.ThisRiverAll.ProfileBeams[0].CellCount;

            _hpr.Heading = GetCorrectedHeadingInRadians(prSample.ThisRiverAll, userSetup);
            _hpr.Pitch = prSample.ThisRiverAll.Compass.Pitch * Deg2Rad;
            _hpr.Roll = prSample.ThisRiverAll.Compass.Roll * Deg2Rad;

            // A ping marks water tracking valid and sets four beams with this sample's cell count.
            if (prSample.ThisRiverAll.Adp.PingCount > 0)
            {
                prSample.ThisMoving.ValidWt = true;

                prSample.ThisMoving.NumberOfCells = cellRange;
                prSample.ThisMoving.NumberOfBeams = 4;

                // The frame argument is reused to index rows: the beam row is filled first, then
                // XYZ, then ENU.
                coordinateSystem = CoordinateSystem.Beam;
                for (var beam = 0; beam < 4; beam++)
                {
                    for (var cell = 0; cell < cellRange; cell++)
                    {
                        // ProfileBeamArrays is rebuilt for every beam and cell; only one entry of
                        // each array is used here.
                        thisMoving.ProfileVelocity[(int)coordinateSystem, beam, cell] =
                            ProfileBeamArrays(prSample, cell)[beam] * prSample.SoundSpeedCorrection;
                    }
                }

                coordinateSystem = CoordinateSystem.Xyz;
                for (var cell = 0; cell < cellRange; cell++)
                {
                    var wVel = ProfileBeamArrays(prSample, cell);
                    // Disabling a beam affects the XYZ and ENU rows only; the beam row above keeps
                    // all four beams.
                    if (disableBeamIndex >= 0)
                    {
                        wVel[disableBeamIndex] = double.NaN;
                    }

                    // Cells with two or more NaN beams become NaN in this frame, and
                    // VelocityProfileToReferenceSystem later masks them.
                    if (ScreenVelAndCalc3BeamSolution(true, wVel, riverSystem.InstrumentMatrix,
                            transducerType) > 0)
                    {

                        var tempVel = new float[wVel.Length];

                        for (var j = 0; j < tempVel.Length; j++)
                        {
                            tempVel[j] = (float)wVel[j];
                        }

                        var cMatrix = riverSystem.Beam2XyzMatrix[transducerType];
                        var wtXYZVel = CoordinateSystems.TransformVelocity(tempVel, cMatrix);

                        // Without an accelerometer or compass the instrument-frame velocity is
                        // stored; otherwise pitch and roll level it.
                        if (!riverSystem.HasAccelerometer &&
                            !riverSystem.HasCompass)
                        {
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 0, cell] =
                                wtXYZVel[0] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 1, cell] =
                                wtXYZVel[1] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 2, cell] =
                                wtXYZVel[2] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 3, cell] =
                                wtXYZVel[3] * prSample.SoundSpeedCorrection;
                        }
                        else
                        {
                            var cTilt = CoordinateSystems.SetupXyzToXyzTiltMatrixFromPr((float)_hpr.Pitch, (float)_hpr.Roll);
                            var wtEarthRov = CoordinateSystems.TransformVelocity(wtXYZVel, cTilt);

                            thisMoving.ProfileVelocity[(int)coordinateSystem, 0, cell] =
                                wtEarthRov[0] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 1, cell] =
                                wtEarthRov[1] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 2, cell] =
                                wtEarthRov[2] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 3, cell] =
                                wtEarthRov[3] * prSample.SoundSpeedCorrection;
                        }
                    }
                    else
                    {
                        for (var j = 0; j < 4; j++)
                        {
                            thisMoving.ProfileVelocity[(int)coordinateSystem, j, cell] = double.NaN;
                        }
                    }
                }

                coordinateSystem = CoordinateSystem.Enu;
                for (var cell = 0; cell < cellRange; cell++)
                {
                    var wVel = ProfileBeamArrays(prSample, cell);
                    if (disableBeamIndex >= 0)
                    {
                        wVel[disableBeamIndex] = double.NaN;
                    }

                    if (ScreenVelAndCalc3BeamSolution(true, wVel, riverSystem.InstrumentMatrix,
                            transducerType) > 0)
                    {

                        var tempVel = new float[wVel.Length];

                        for (var j = 0; j < tempVel.Length; j++)
                        {
                            tempVel[j] = (float)wVel[j];
                        }

                        var cMatrix = riverSystem.Beam2XyzMatrix[transducerType];
                        var wtXYZVel = CoordinateSystems.TransformVelocity(tempVel, cMatrix);

                        if (!riverSystem.HasAccelerometer &&
                            !riverSystem.HasCompass)
                        {
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 0, cell] =
                                wtXYZVel[0] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 1, cell] =
                                wtXYZVel[1] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 2, cell] =
                                wtXYZVel[2] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 3, cell] =
                                wtXYZVel[3] * prSample.SoundSpeedCorrection;
                        }
                        else
                        {
                            // Heading, pitch and roll rotate each cell's XYZ velocity into east,
                            // north and up.
                            var cNav = CoordinateSystems.SetupXyzToEnuMatrixFromHpr((float)_hpr.Heading, (float)_hpr.Pitch, (float)_hpr.Roll);
                            var wtEarthVel = CoordinateSystems.TransformVelocity(wtXYZVel, cNav);

                            thisMoving.ProfileVelocity[(int)coordinateSystem, 0, cell] =
                                wtEarthVel[0] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 1, cell] =
                                wtEarthVel[1] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 2, cell] =
                                wtEarthVel[2] * prSample.SoundSpeedCorrection;
                            thisMoving.ProfileVelocity[(int)coordinateSystem, 3, cell] =
                                wtEarthVel[3] * prSample.SoundSpeedCorrection;
                        }
                    }
                    else
                    {
                        for (var j = 0; j < 4; j++)
                        {
                            thisMoving.ProfileVelocity[(int)coordinateSystem, j, cell] = double.NaN;
                        }
                    }
                }

                if (userSetup.RiverScreen.UseCellScreening)
                {
                    // Cells at and beyond the one containing the bottom become NaN in all three
                    // frames. With water depth 5 m, cell start 1 m and cell size 0.5 m, the cut is
                    // at cell 8. A cut of 0, when the depth does not exceed the first cell start,
                    // is skipped.
                    var lastCell = 0;

                    if (thisMoving.PResult.WaterDepthInM > thisMoving.PResult.CellStartInM &&
                        thisMoving.PResult.CellSizeInM > 0)
                    {
                        lastCell = (int)((thisMoving.PResult.WaterDepthInM -
                                          thisMoving.PResult.CellStartInM) / thisMoving.PResult.CellSizeInM);
                    }

                    if (lastCell > 0)
                    {
                        for (var cell = lastCell; cell < cellRange; cell++)
                        {
                            for (var beam = 0; beam < 4; beam++)
                            {
                                thisMoving.ProfileVelocity[(int)CoordinateSystem.Beam, beam, cell] = double.NaN;
                                thisMoving.ProfileVelocity[(int)CoordinateSystem.Xyz, beam, cell] = double.NaN;
                                thisMoving.ProfileVelocity[(int)CoordinateSystem.Enu, beam, cell] = double.NaN;
                            }
                        }
                    }
                }

                return;
            }

            // Without pings a valid last profile is held. Cells are copied up to this sample's
            // cell count, while NumberOfCells comes from the last sample.
            if (prSample.LastMoving != null && prSample.LastMoving.ValidWt)
            {
                prSample.ThisMoving.ValidWt = true;
                prSample.ThisMoving.NumberOfCells = prSample.LastMoving.NumberOfCells;
                prSample.ThisMoving.NumberOfBeams = prSample.LastMoving.NumberOfBeams;

                for (var beam = 0; beam < 4; beam++)
                {
                    for (var cell = 0; cell < cellRange; cell++)
                    {
                        thisMoving.ProfileVelocity[(int)CoordinateSystem.Beam, beam, cell] =
                            prSample.LastMoving.ProfileVelocity[(int)CoordinateSystem.Beam, beam, cell];
                        thisMoving.ProfileVelocity[(int)CoordinateSystem.Xyz, beam, cell] =
                            prSample.LastMoving.ProfileVelocity[(int)CoordinateSystem.Xyz, beam, cell];
                        thisMoving.ProfileVelocity[(int)CoordinateSystem.Enu, beam, cell] =
                            prSample.LastMoving.ProfileVelocity[(int)CoordinateSystem.Enu, beam, cell];
                    }
                }

                return;
            }

            // Zeros, not NaN, are stored. VelocityProfileToReferenceSystem masks only NaN cells,
            // so these cells count as measured zero velocity.
            for (var beam = 0; beam < 4; beam++)
            {
                for (var cell = 0; cell < cellRange; cell++)
                {
                    thisMoving.ProfileVelocity[(int)CoordinateSystem.Beam, beam, cell] = (double)0;
                    thisMoving.ProfileVelocity[(int)CoordinateSystem.Xyz, beam, cell] = (double)0;
                    thisMoving.ProfileVelocity[(int)CoordinateSystem.Enu, beam, cell] = (double)0;
                }
            }
        }

        /// <summary>
        /// Makes the cells below the water depth NaN in one frame only. The cut cell is the floor
        /// of (water depth - cell start) / cell size, so depth 5, start 1 and size 0.5 cut from
        /// cell 8. Unlike the cut in ProcessVelocityProfile, a cut of 0 is applied, so every cell
        /// is cut when the depth does not exceed the first cell start.
        /// </summary>
        private void ScreenVelocityProfile(ref ProcessRiverSample prSample, CoordinateSystem coordinateSystem)
        {
            var riverAll = prSample.ThisRiverAll;
            RiverMovingDischarge thisMoving = prSample.ThisMoving;
            var cellRange = riverAll.ProfileBeams[0].CellCount;

            var lastCell = 0;
            if (thisMoving.PResult.WaterDepthInM > thisMoving.PResult.CellStartInM &&
                thisMoving.PResult.CellSizeInM > 0)
            {
                lastCell = (int)((thisMoving.PResult.WaterDepthInM -
                                  thisMoving.PResult.CellStartInM) / thisMoving.PResult.CellSizeInM);
            }

            if (lastCell >= 0)
            {

                for (var cell = lastCell; cell < cellRange; cell++)
                {
                    for (var beam = 0; beam < 4; beam++)
                    {
                        thisMoving.ProfileVelocity[(int)coordinateSystem, beam, cell] = double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a velocity reference for this sample from the usable sources. The requested
        /// reference is kept when it works, and System is returned when it is System or when GGA or
        /// VTG is asked for without any GPS record. Otherwise the fallback order is GGA with fix
        /// code 4, then VTG, then valid bottom track, then the requested reference. Example: bottom
        /// track requested in ENU with two NaN beams falls through and picks GGA when the fix code
        /// is 4.
        /// </summary>
        private byte GetRecommendedVelocityReference(ref ProcessRiverSample prSample,
            RiverUserSetup userSetup, CoordinateSystem coordinateSystem)
        {
            // Any GPS record counts as GGA received, whatever its fix quality.
            var gpsGgaRcvd = prSample.ThisRiverAll.GpsRecords.Count > 0;
            var gpsVtgRcvd = IsVtgValid(
                prSample.ThisRiverGps.VtgActiveModeInd,
                prSample.ThisRiverGps.GgaFixQuality);
            BottomTrackStatusType bottomTrackStatus;

            if (prSample.ThisRiverAll.Bt.GoodPingCount == 0)
            {
                bottomTrackStatus = BottomTrackStatusType.BottomTrackInvalid;
            }
            else
            {
                var btBadBeamCount = 0;

                for (var beam = 0; beam < 4; beam++)
                {
                    if (double.IsNaN(prSample.ThisRiverAll.Bt.Velocity[beam]))
                    {
                        btBadBeamCount++;
                    }
                }

                // One NaN beam still counts as valid, since it can be rebuilt; two or more leave
                // only depth.
                bottomTrackStatus = btBadBeamCount > 1 ? BottomTrackStatusType.BottomTrackVelocityBadDepthValid : BottomTrackStatusType.BottomTrackValid;
            }

            var wVelocityReference = userSetup.VelocityReference;

            switch (wVelocityReference)
            {
                case TrackReference.System:
                    return 0;
                case TrackReference.BottomTrack:
                    // In beam or XYZ frames bottom track is accepted even when beams are missing,
                    // because GPS cannot replace it there.
                    if (bottomTrackStatus == BottomTrackStatusType.BottomTrackValid ||
                        coordinateSystem == CoordinateSystem.Beam || coordinateSystem == CoordinateSystem.Xyz)
                    {
                        return (byte)TrackReference.BottomTrack;
                    }
                    break;
                case TrackReference.Gga:
                    if (!gpsGgaRcvd)
                    {
                        return (byte)TrackReference.System;
                    }

                    // GGA is kept only with a fix code of 2 or higher; lower codes fall through to
                    // the fallbacks.
                    if (prSample.ThisRiverGps.GgaFixQuality >= 2)
                    {
                        return (byte)TrackReference.Gga;
                    }
                    break;
                case TrackReference.Vtg:
                    if (!gpsGgaRcvd)
                    {
                        return (byte)TrackReference.System;
                    }

                    if (gpsVtgRcvd)
                    {
                        // A valid VTG with mode indicator 0 can occur when only the fix quality
                        // made it valid, and GGA is then returned instead.
                        return prSample.ThisRiverGps.VtgActiveModeInd == 0 ? (byte)TrackReference.Gga : (byte)TrackReference.Vtg;
                    }
                    break;
            }

            if (prSample.ThisRiverGps.GgaFixQuality == 4)
            {
                return (byte)TrackReference.Gga;
            }

            if (gpsVtgRcvd)
            {
                return (byte)TrackReference.Vtg;
            }

            if (bottomTrackStatus == BottomTrackStatusType.BottomTrackValid)
            {
                return (byte)TrackReference.BottomTrack;
            }

            return (byte)wVelocityReference;
        }

        /// <summary>
        /// VTG counts as valid when the mode letter is A or D, or when the GGA fix quality is 1 or
        /// higher. Any GGA fix therefore makes VTG valid whatever its mode letter.
        /// </summary>
        private bool IsVtgValid(long activeModeIndicator, long fixQuality)
        {
            return ((char)activeModeIndicator == 'A' ||
                    (char)activeModeIndicator == 'D' ||
                    (fixQuality >= 1));
        }

        /// <summary>
        /// Stores the chosen reference in the spatial track: its number, the elapsed time that goes
        /// with it, and its velocity. Bottom track and System fill all four components; GGA and VTG
        /// fill only east and north. The profile subtraction and ComputeNavigation read these
        /// values.
        /// </summary>
        private void SelectVelocityReference(ref ProcessRiverSample prSample, TrackReference velocityReference,
            CoordinateSystem coordinateSystem)
        {
            RiverMovingDischarge thisMoving = prSample.ThisMoving;
            var thisResult = prSample.ThisMoving.PResult.SpatialTrack;
            thisResult.VelReference = (int)velocityReference;

            switch (velocityReference)
            {
                // The System reference has zero velocity, so profiles stay relative to the
                // instrument and the track does not move.
                case TrackReference.System:
                    thisResult.ElapsedTimeInSec = thisMoving.Duration.TotalSeconds;

                    for (var i = 0; i < 4; i++)
                    {
                        thisResult.VelocityInMs[i] =  0.0;
                    }

                    break;
                case TrackReference.BottomTrack:
                    thisResult.ElapsedTimeInSec = thisMoving.Duration.TotalSeconds;

                    for (long i = 0; i < 4; i++)
                    {
                        // NaN bottom-track components become 0, so a missing component does not
                        // make every profile cell NaN after subtraction.
                        if (double.IsNaN(thisMoving.BottomVelocity[(int)coordinateSystem, i]))
                        {
                            thisResult.VelocityInMs[i] = 0.0;
                        }
                        else
                        {
                            thisResult.VelocityInMs[i] = thisMoving.BottomVelocity[(int)coordinateSystem, i];
                        }
                    }
                    break;
                case TrackReference.Gga:
                    // Only east and north are replaced here. The vertical and fourth slots keep
                    // what InitializeThisSample copied from the last sample, and ComputeNavigation
                    // uses the vertical one for vertical distance.
                    thisResult.ElapsedTimeInSec = thisMoving.GpsGgaDuration.TotalSeconds;

                    for (long i = 0; i < 2; i++)
                    {
                        thisResult.VelocityInMs[i] = 1.0 * thisMoving.GpsGgaVelocity[i];
                    }
                    break;
                case TrackReference.Vtg:
                    // Elapsed time is 0 when VTG is not valid, so the VTG displacement in
                    // ComputeNavigation is then zero.
                    thisResult.ElapsedTimeInSec = IsVtgValid(
                        prSample.ThisRiverGps.VtgActiveModeInd, prSample.ThisRiverGps.GgaFixQuality)
                                ? thisMoving.GpsVtgDuration.TotalSeconds
                                : 0.0;

                    for (long i = 0; i < 2; i++)
                    {
                        thisResult.VelocityInMs[i] = 1.0 * thisMoving.GpsVtgVelocity[i];
                    }
                    break;
                default:
                    thisResult.ElapsedTimeInSec = thisMoving.Duration.TotalSeconds;

                    for (long i = 0; i < 4; i++)
                    {
                        thisResult.VelocityInMs[i] = (double)0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Subtracts the reference velocity from every profile component in the given frame and
        /// writes the result into PResult.VelocityInMs. NaN cells are masked. Example: a cell east
        /// velocity of 0.3 m/s with a reference east of -1.2 m/s becomes 1.5 m/s. With cell
        /// screening and an XYZ or ENU setup, cells whose fourth component exceeds MaxErrorVelocity
        /// are cleared and masked.
        /// </summary>
        private void VelocityProfileToReferenceSystem(RiverMovingDischarge thisMoving, CoordinateSystem coordinateSystem, RiverUserSetup userSetup)
        {
            var pResult = thisMoving.PResult;
            // The moving record's beam and cell counts are copied to the result here; the loop
            // then treats each beam index as a velocity component.
            var beamCount = pResult.NumberOfBeams = thisMoving.NumberOfBeams;
            var cellCount = pResult.NumberOfCells = thisMoving.NumberOfCells;

            for (var beam = 0; beam < beamCount; beam++)
            {
                var referenceVelocity = pResult.SpatialTrack.VelocityInMs[beam];

                for (var cell = 0; cell < cellCount; cell++)
                {
                    if (double.IsNaN(thisMoving.ProfileVelocity[(int)coordinateSystem, beam, cell]))
                    {
                        pResult.VelocityInMs[beam][cell] = double.NaN;
                        // Masking here keeps the cell out of valid-cell counts, averaging and
                        // extrapolation.
                        pResult.VelocityMask[cell] = 1;
                    }
                    else
                    {
                        pResult.VelocityInMs[beam][cell] = thisMoving.ProfileVelocity[(int)coordinateSystem, beam, cell] - referenceVelocity;
                    }
                }
            }

            // The screen tests userSetup.CoordinateSystem, which DoStationaryDischarge overwrites
            // with the station's frame.
            if (userSetup.RiverScreen.UseCellScreening && !double.IsNaN(userSetup.RiverScreen.MaxErrorVelocity))
            {
                if (userSetup.CoordinateSystem == CoordinateSystem.Xyz ||
                    userSetup.CoordinateSystem == CoordinateSystem.Enu)
                {
                    for (var cell = 0; cell < cellCount; cell++)
                    {
                        var err = pResult.VelocityInMs[3][cell];
                        if (err != double.NaN && !double.IsNaN(err))
                        {
                            if (Math.Abs(err) > userSetup.RiverScreen.MaxErrorVelocity)
                            {
                                // A cell with a large fourth component loses all four components,
                                // not only that one.
                                for (var beam = 0; beam < 4; beam++)
                                {
                                    pResult.VelocityInMs[beam][cell] = double.NaN;
                                }

                                pResult.VelocityMask[cell] = 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the track for this sample. Displacement is velocity times time, and each end
        /// position is start minus displacement. The reference, bottom-track and GGA tracks each
        /// use their own duration. From start (0, 0), velocity (-1, 0.5) and 2 s, the end is (2,
        /// -1), travelled distance grows by 2.236 m and DMG is 2.236 m. Latitude, longitude and UTM
        /// ends then follow from the user's reference.
        /// </summary>
        private void ComputeNavigation(ref ProcessRiverSample prSample, RiverUserSetup userSetup)
        {
            var thisResult = prSample.ThisMoving.PResult.SpatialTrack;
            var lastLocationUtmEast = thisResult.VelocityInMs[0] * thisResult.ElapsedTimeInSec;
            var lastLocationUtmNorth = thisResult.VelocityInMs[1] * thisResult.ElapsedTimeInSec;

            var localBottomVelocityE = prSample.ThisMoving.BottomVelocity[(int)userSetup.CoordinateSystem, 0];
            var localBottomVelocityN = prSample.ThisMoving.BottomVelocity[(int)userSetup.CoordinateSystem, 1];
            var lastLocationBtInE = localBottomVelocityE *
                                    prSample.ThisMoving.Duration.TotalSeconds;
            var lastLocationBtInN = localBottomVelocityN *
                                    prSample.ThisMoving.Duration.TotalSeconds;

            var lastLocationGgaInE = prSample.ThisMoving.GpsGgaVelocity[0] *
                                     prSample.ThisMoving.GpsGgaDuration.TotalSeconds;
            var lastLocationGgaInN = prSample.ThisMoving.GpsGgaVelocity[1] *
                                     prSample.ThisMoving.GpsGgaDuration.TotalSeconds;

            // Vertical distance accumulates the third reference component over the elapsed time.
            thisResult.DmgVerticalInM += thisResult.VelocityInMs[2] * thisResult.ElapsedTimeInSec;

            thisResult.EndLocationInM[0] = thisResult.StartLocationInM[0] - lastLocationUtmEast;
            thisResult.EndLocationInM[1] = thisResult.StartLocationInM[1] - lastLocationUtmNorth;
            thisResult.EndLocationBtInM[0] = thisResult.StartLocationBtInM[0] - lastLocationBtInE;
            thisResult.EndLocationBtInM[1] = thisResult.StartLocationBtInM[1] - lastLocationBtInN;
            thisResult.EndLocationGgaInM[0] = thisResult.StartLocationGgaInM[0] - lastLocationGgaInE;
            thisResult.EndLocationGgaInM[1] = thisResult.StartLocationGgaInM[1] - lastLocationGgaInN;

            // Travelled distance adds the straight length of this sample's reference displacement
            // to the carried total.
            thisResult.EndDistanceTravelledInM = Math.Sqrt(lastLocationUtmEast * lastLocationUtmEast + lastLocationUtmNorth * lastLocationUtmNorth) +
                                               thisResult.StartDistanceTravelledInM;

            // DMG is the straight distance from the track origin (0, 0) to this end position.
            thisResult.DmgInM = Math.Sqrt(thisResult.EndLocationInM[0] * thisResult.EndLocationInM[0] +
                                        thisResult.EndLocationInM[1] * thisResult.EndLocationInM[1]);

            if (prSample.ThisRiverAll.Gps == null)
            {
                return;
            }

            thisResult.UtcStart = prSample.ThisRiverGps.StartSatelliteTime.TotalSeconds;
            thisResult.UtcEnd = prSample.ThisRiverGps.EndSatelliteTime.TotalSeconds;
            // The position update follows the user's requested reference, not a composite choice
            // made for this sample. A System reference has no case and leaves the positions as
            // carried over.
            var velocityReference = userSetup.VelocityReference;

            switch (velocityReference)
            {
                case TrackReference.BottomTrack:
                case TrackReference.Vtg:
                    // No start fix: if the end fix is also missing the end copies the start.
                    // Otherwise the end comes from GPS and the UTM start is placed back along this
                    // sample's displacement.
                    if (prSample.ThisRiverGps.StartSatelliteTime.TotalSeconds < 0.0001)
                    {
                        if (prSample.ThisRiverGps.EndSatelliteTime.TotalSeconds < 0.0001)
                        {
                            thisResult.LatitudeEnd = thisResult.LatitudeStart;
                            thisResult.LongitudeEnd = thisResult.LongitudeStart;
                            thisResult.UtmEndX = thisResult.UtmStartX;
                            thisResult.UtmEndY = thisResult.UtmStartY;
                        }
                        else
                        {
                            thisResult.LatitudeEnd = prSample.ThisRiverGps.EndLatitude;
                            thisResult.LongitudeEnd = prSample.ThisRiverGps.EndLongitude;

                            UtmCoordinates utmEnd;
                            utmEnd.UtmEasting = 0;
                            utmEnd.UtmNorthing = 0;
                            utmEnd.ZoneNumber = 0;
                            utmEnd.UtmDesignator = "";

                            if (prSample.ThisRiverGps.GgaFixQuality > 0)
                            {
                                UtmConverter.LatLonToUtm(11, thisResult.LatitudeEnd, thisResult.LongitudeEnd, out utmEnd.UtmEasting, out utmEnd.UtmNorthing, out utmEnd.ZoneNumber, out utmEnd.UtmDesignator);
                                thisResult.UtmDesignator = utmEnd.UtmDesignator;
                                thisResult.UtmZoneNumber = (short)utmEnd.ZoneNumber;
                            }

                            thisResult.UtmEndX = utmEnd.UtmEasting;
                            thisResult.UtmEndY = utmEnd.UtmNorthing;
                            thisResult.UtmStartX = thisResult.UtmEndX + lastLocationUtmEast;
                            thisResult.UtmStartY = thisResult.UtmEndY + lastLocationUtmNorth;
                        }
                    }
                    else
                    {
                        // With a start fix but no carried start position, the track is seeded from
                        // the GPS start. The UTM conversion runs only when the fix quality is
                        // above 0.
                        if (Math.Abs(thisResult.LatitudeStart) < 0.0001 &&
                            Math.Abs(thisResult.LongitudeStart) < 0.0001)
                        {
                            thisResult.LatitudeStart = prSample.ThisRiverGps.StartLatitude;
                            thisResult.LongitudeStart = prSample.ThisRiverGps.StartLongitude;

                            UtmCoordinates utmEnd;
                            utmEnd.UtmEasting = 0;
                            utmEnd.UtmNorthing = 0;
                            utmEnd.ZoneNumber = 0;
                            utmEnd.UtmDesignator = "";

                            if (prSample.ThisRiverGps.GgaFixQuality > 0)
                            {
                                UtmConverter.LatLonToUtm(11, thisResult.LatitudeStart, thisResult.LongitudeStart, out utmEnd.UtmEasting, out utmEnd.UtmNorthing, out utmEnd.ZoneNumber, out utmEnd.UtmDesignator);
                                thisResult.UtmDesignator = utmEnd.UtmDesignator;
                                thisResult.UtmZoneNumber = (short)utmEnd.ZoneNumber;
                            }

                            thisResult.UtmStartX = utmEnd.UtmEasting;
                            thisResult.UtmStartY = utmEnd.UtmNorthing;
                        }

                        // A UTM start still near zero means no usable position, so all positions
                        // are cleared. Otherwise the end is dead-reckoned in UTM from the start
                        // and converted back to latitude and longitude.
                        if (Math.Abs(thisResult.UtmStartX) < 0.0001 &&
                            Math.Abs(thisResult.UtmStartY) < 0.0001)
                        {
                            thisResult.LatitudeStart = 0.0;
                            thisResult.LongitudeStart = 0.0;
                            thisResult.LatitudeEnd = 0.0;
                            thisResult.LongitudeEnd = 0.0;
                            thisResult.UtmEndX = 0.0;
                            thisResult.UtmEndY = 0.0;
                        }
                        else
                        {
                            thisResult.UtmEndX = thisResult.UtmStartX - lastLocationUtmEast;
                            thisResult.UtmEndY = thisResult.UtmStartY - lastLocationUtmNorth;

                            UtmCoordinates lastCoords;
                            lastCoords.UtmEasting = thisResult.UtmEndX;
                            lastCoords.UtmNorthing = thisResult.UtmEndY;
                            lastCoords.UtmDesignator = thisResult.UtmDesignator;
                            lastCoords.ZoneNumber = thisResult.UtmZoneNumber;

                            double latitude, longitude;
                            UtmConverter.UtmToLatLon(11, lastCoords.UtmEasting, lastCoords.UtmNorthing,
                                lastCoords.ZoneNumber, lastCoords.UtmDesignator, out latitude, out longitude);
                            thisResult.LatitudeEnd = latitude;
                            thisResult.LongitudeEnd = longitude;
                        }

                    }
                    break;
                case TrackReference.Gga:
                    // With a GGA reference the positions come straight from the GPS start and end.
                    thisResult.LatitudeStart = prSample.ThisRiverGps.StartLatitude;
                    thisResult.LongitudeStart = prSample.ThisRiverGps.StartLongitude;
                    thisResult.LatitudeEnd = prSample.ThisRiverGps.EndLatitude;
                    thisResult.LongitudeEnd = prSample.ThisRiverGps.EndLongitude;

                    UtmCoordinates ggaStart;
                    ggaStart.UtmEasting = 0;
                    ggaStart.UtmNorthing = 0;
                    ggaStart.ZoneNumber = 0;
                    ggaStart.UtmDesignator = "";

                    // Coordinates within 0.0001 of zero are treated as no fix and leave the UTM
                    // value at 0.
                    if (Math.Abs(thisResult.LatitudeStart) > 0.0001 &&
                        Math.Abs(thisResult.LongitudeStart) > 0.0001)
                    {
                        UtmConverter.LatLonToUtm(11, thisResult.LatitudeStart, thisResult.LongitudeStart, out ggaStart.UtmEasting, out ggaStart.UtmNorthing, out ggaStart.ZoneNumber, out ggaStart.UtmDesignator);
                        thisResult.UtmDesignator = ggaStart.UtmDesignator;
                        thisResult.UtmZoneNumber = (short)ggaStart.ZoneNumber;
                    }

                    thisResult.UtmStartX = ggaStart.UtmEasting;
                    thisResult.UtmStartY = ggaStart.UtmNorthing;

                    UtmCoordinates ggaEnd;
                    ggaEnd.UtmEasting = 0.0;
                    ggaEnd.UtmNorthing = 0.0;
                    ggaEnd.UtmDesignator = "";
                    ggaEnd.ZoneNumber = 0;

                    if (Math.Abs(thisResult.LatitudeEnd) > 0.0001 &&
                        Math.Abs(thisResult.LongitudeEnd) > 0.0001)
                    {
                        UtmConverter.LatLonToUtm(11, thisResult.LatitudeEnd, thisResult.LongitudeEnd, out ggaEnd.UtmEasting, out ggaEnd.UtmNorthing, out ggaEnd.ZoneNumber, out ggaEnd.UtmDesignator);
                        thisResult.UtmDesignator = ggaEnd.UtmDesignator;
                        thisResult.UtmZoneNumber = (short)ggaEnd.ZoneNumber;
                    }

                    thisResult.UtmEndX = ggaEnd.UtmEasting;
                    thisResult.UtmEndY = ggaEnd.UtmNorthing;

                    break;
            }
        }

        /// <summary>
        /// Extrapolates one moving record's profile and computes its discharge. Heights are
        /// measured up from the bed. With water 5 m, cell start 0.8 m, size 0.5 m and good cells 0
        /// to 5, the first good cell top is at 4.2 m and the last good cell bottom at 1.2 m. That
        /// gives a 0.8 m top layer, a 3.0 m measured layer and a 1.2 m bottom layer. Each layer's
        /// discharge is the cross product of water and reference velocity, times layer thickness
        /// and elapsed time.
        /// </summary>
        private void DoProfileCalculations(ref ProcessRiverState prState, RiverMovingDischarge dischargeMoving, RiverUserSetup userSetup,
            RiverExtrapolationSetup extrapolationSetup)
        {
            var result = dischargeMoving.PResult;
            var thisSpatialResults = result.SpatialTrack;
            var thisResults = result.Extrapolation;
            var thisDischarge = result.Discharge;

            GetNumberOfValidCells(ref dischargeMoving, extrapolationSetup, userSetup);
            // The mean velocity of the measured layer comes from the unmasked good cells; with no
            // good cell it is zero.
            GetCellRangeMeanVelocity(ref result, thisResults.FirstGoodCellIndex, thisResults.LastGoodCellIndex - thisResults.FirstGoodCellIndex + 1, thisResults.MidVelocityInMs);

            var wSurface = 0.0;
            var thisTopWaterDepth = result.WaterDepthInM - wSurface;
            var thisCellTopDepth = thisTopWaterDepth;
            var thisCellBotDepth = thisTopWaterDepth;

            if (thisResults.ValidCellCount > 0)
            {
                thisCellTopDepth = result.WaterDepthInM - (result.CellStartInM + thisResults.FirstGoodCellIndex * result.CellSizeInM);
                thisCellBotDepth = thisCellTopDepth - (thisResults.LastGoodCellIndex - thisResults.FirstGoodCellIndex + 1) * result.CellSizeInM;
            }

            thisResults.TopVelocityInMs[0] = thisResults.TopVelocityInMs[1] = thisResults.BotVelocityInMs[0] = thisResults.BotVelocityInMs[1] = 0.0;
            thisResults.TopWidthInM = thisTopWaterDepth - thisCellTopDepth;
            thisResults.MidWidthInM = thisCellTopDepth - thisCellBotDepth;
            thisResults.BotWidthInM = thisCellBotDepth;

            // A StartEdge of 0 gives +1 and any other value -1, so discharge keeps the same sign
            // whichever bank the record starts from.
            var sign = (userSetup.StartEdge == 0) ? 1 : -1;

            var velocity = result.VelocityInMs;
            var dischargeCumecs = result.DischargeInCumecs;
            var factor = sign * result.SpatialTrack.ElapsedTimeInSec;

            // Per-cell discharge must be written before the extrapolation below. Its cell-count
            // and fraction ranges read DischargeInCumecs.
            for (var cell = 0; cell <= result.Extrapolation.LastGoodCellIndex; cell++)
            {
                dischargeCumecs[cell] = factor * (velocity[0][cell] * thisSpatialResults.VelocityInMs[1] - velocity[1][cell] * thisSpatialResults.VelocityInMs[0]);
            }

            // The measured-layer discharge must be set before the power fit below, which reads
            // MidInCms as the measured discharge for the full range. Example: water (1, 0),
            // reference (0, -2), 3 m and 1 s give 1 * -2 * 3 = -6.
            thisDischarge.MidInCms = sign * (thisResults.MidVelocityInMs[0] * thisSpatialResults.VelocityInMs[1] -
                                                    thisResults.MidVelocityInMs[1] * thisSpatialResults.VelocityInMs[0]) *
                                                    thisResults.MidWidthInM * result.SpatialTrack.ElapsedTimeInSec;

            // The three-point slope fit sets the top velocity directly, and the top discharge uses
            // the same cross product as the measured layer.
            if (extrapolationSetup.FitTypeTop == ProfileExtrapolation.ExtrapolationType.ThreePointSlope)
            {
                GetThreePointSlopeVelocity(ref dischargeMoving);
                thisDischarge.TopInCms = sign * (thisResults.TopVelocityInMs[0] * thisSpatialResults.VelocityInMs[1] -
                                                        thisResults.TopVelocityInMs[1] * thisSpatialResults.VelocityInMs[0]) *
                                                        thisResults.TopWidthInM * result.SpatialTrack.ElapsedTimeInSec;
            }
            else
            {
                var topExtrapolation = new ProfileExtrapolation.ExtrapolationCoefficients();

                GetExtrapolationCoefficients(ref dischargeMoving,
                    ref extrapolationSetup, ProfileExtrapolation.ProfileSectionType.TopSection,
                    ref topExtrapolation);

                // The power or constant fit returns discharge per unit height between the surface
                // and the first good cell top, so it is multiplied by the top layer thickness.
                thisDischarge.TopInCms = GetExtrapolatedDischargePerDepth(topExtrapolation, thisTopWaterDepth, thisCellTopDepth) * thisResults.TopWidthInM;
            }

            var botExtrapolation = new ProfileExtrapolation.ExtrapolationCoefficients();

            GetExtrapolationCoefficients(ref dischargeMoving,
                ref extrapolationSetup, ProfileExtrapolation.ProfileSectionType.BottomSection,
                ref botExtrapolation);

            // A bottom height below 1e-7 is treated as the bed.
            if (thisCellBotDepth < 0.0000001)
            {
                thisCellBotDepth = 0.0;
            }

            thisDischarge.BotInCms = GetExtrapolatedDischargePerDepth(botExtrapolation, thisCellBotDepth, 0.0) * thisResults.BotWidthInM;

            // With no measured-layer discharge, the top and bottom velocities are cleared so they
            // do not enter the mean.
            for (var component = 0; component < 2; component++)
            {
                if (!(Math.Abs(thisDischarge.MidInCms) > 0.0))
                {
                    thisResults.TopVelocityInMs[component] = 0.0;
                    thisResults.BotVelocityInMs[component] = 0.0;
                }

                if (Math.Abs(thisTopWaterDepth) > 0.0)
                {
                    // Depth-weighted mean of the three layers. Top 0.5, measured 0.6 and bottom
                    // 0.4 m/s over 0.8, 3.0 and 1.2 m in 5 m of water average to (0.4 + 1.8 +
                    // 0.48) / 5 = 0.536 m/s.
                    thisResults.MeanVelocityInMs[component] =
                                    ((thisResults.TopVelocityInMs[component] * thisResults.TopWidthInM +
                                     thisResults.MidVelocityInMs[component] * thisResults.MidWidthInM +
                                     thisResults.BotVelocityInMs[component] * thisResults.BotWidthInM) /
                                     thisTopWaterDepth);
                }
                else
                {
                    thisResults.MeanVelocityInMs[component] = (double)0;
                }
            }

            thisResults.MeanSpeedInMs = Math.Sqrt(
                                   thisResults.MeanVelocityInMs[0] * thisResults.MeanVelocityInMs[0] +
                                   thisResults.MeanVelocityInMs[1] * thisResults.MeanVelocityInMs[1]);

            if (prState.Step == 2 || prState.Step == 4)
            {
                // Averaging steps keep their velocities for the edge averages but contribute no
                // discharge to the total.
                thisDischarge.TopInCms = 0.0;
                thisDischarge.MidInCms = 0.0;
                thisDischarge.BotInCms = 0.0;
            }

            thisDischarge.TotalInCms = thisDischarge.TopInCms + thisDischarge.MidInCms + thisDischarge.BotInCms;
        }

        /// <summary>
        /// Station version of the profile extrapolation. The water column is reduced by the ice or
        /// slush boundary, and the per-cell discharge has no bank sign. The top and bottom
        /// velocities are set by the fit calls, and the depth-weighted mean velocity is formed from
        /// the three layers. No layer discharge is produced here; the section methods compute it
        /// later from these velocities.
        /// </summary>
        private void DoStationaryProfileCalculations(RiverMovingDischarge dischargeMoving, RiverExtrapolationSetup extrapolationSetup, RiverUserSetup userSetup, LegacyStationSetup thisStationSetup)
        {
            var result = dischargeMoving.PResult;
            var thisSpatialResults = result.SpatialTrack;
            var thisResults = result.Extrapolation;

            GetNumberOfValidCells(ref dischargeMoving, extrapolationSetup, userSetup);
            GetCellRangeMeanVelocity(ref result,
                thisResults.FirstGoodCellIndex,
                thisResults.LastGoodCellIndex - thisResults.FirstGoodCellIndex + 1,
                thisResults.MidVelocityInMs);
            // The top layer ends at the underside of ice or slush instead of the water surface.
            var surfaceBoundary = RiverProcessor.GetSurfaceInM(thisStationSetup);

            var thisTopWaterDepth = (result.WaterDepthInM - surfaceBoundary);
            var thisCellTopDepth = thisTopWaterDepth;
            var thisCellBotDepth = thisTopWaterDepth;

            if (thisResults.ValidCellCount > 0)
            {
                thisCellTopDepth = result.WaterDepthInM - (result.CellStartInM + thisResults.FirstGoodCellIndex * result.CellSizeInM);
                thisCellBotDepth = thisCellTopDepth - (thisResults.LastGoodCellIndex - thisResults.FirstGoodCellIndex + 1) * result.CellSizeInM;
            }

            thisResults.TopVelocityInMs[0] = thisResults.TopVelocityInMs[1] = thisResults.BotVelocityInMs[0] = thisResults.BotVelocityInMs[1] = 0.0;
            thisResults.TopWidthInM = thisTopWaterDepth - thisCellTopDepth;
            thisResults.MidWidthInM = thisCellTopDepth - thisCellBotDepth;
            thisResults.BotWidthInM = thisCellBotDepth;

            var velocity = result.VelocityInMs;
            var dischargeCumecs = result.DischargeInCumecs;
            var factor = result.SpatialTrack.ElapsedTimeInSec;

            for (var cell = 0; cell <= result.Extrapolation.LastGoodCellIndex; cell++)
            {
                dischargeCumecs[cell] = factor * (velocity[0][cell] * thisSpatialResults.VelocityInMs[1] - velocity[1][cell] * thisSpatialResults.VelocityInMs[0]);
            }

            if (extrapolationSetup.FitTypeTop == ProfileExtrapolation.ExtrapolationType.ThreePointSlope)
            {
                GetThreePointSlopeVelocity(ref dischargeMoving);
            }
            else
            {
                var topExtrapolation = new ProfileExtrapolation.ExtrapolationCoefficients();
                // The stationary fit also scales TopVelocityInMs in place, and the mean velocity
                // below uses it.
                GetExtrapolationCoefficientsStationary(ref dischargeMoving, ref extrapolationSetup,
                    ProfileExtrapolation.ProfileSectionType.TopSection, ref topExtrapolation,
                    thisStationSetup);
            }

            var botExtrapolation = new ProfileExtrapolation.ExtrapolationCoefficients();
            GetExtrapolationCoefficientsStationary(ref dischargeMoving,
                ref extrapolationSetup, ProfileExtrapolation.ProfileSectionType.BottomSection,
                ref botExtrapolation, thisStationSetup);

            for (var component = 0; component < 2; component++)
            {
                if (Math.Abs(thisTopWaterDepth) > 0.0)
                {
                    thisResults.MeanVelocityInMs[component] =
                                    ((thisResults.TopVelocityInMs[component] * thisResults.TopWidthInM +
                                     thisResults.MidVelocityInMs[component] * thisResults.MidWidthInM +
                                     thisResults.BotVelocityInMs[component] * thisResults.BotWidthInM) /
                                     thisTopWaterDepth);
                }
                else
                {
                    thisResults.MeanVelocityInMs[component] = (double)0;
                }
            }
        }

        /// <summary>
        /// Finds the first and last unmasked cells that lie above the shallowest bottom-track beam
        /// depth after discarding near-bed cells. With 6 m depth, 0.5 m blanking, 0.5 m cells and
        /// one discarded cell: (6 - 0.5) / 0.5 = 11, less 1, gives 10. A 6 % discard gives 5.64 -
        /// 0.5 = 5.14, so 10. The count is clamped to the record's cell count, and indices stay -1
        /// when no cell qualifies.
        /// </summary>
        private void GetNumberOfValidCells(ref RiverMovingDischarge dischargeMoving, RiverExtrapolationSetup extrapolationSetup, RiverUserSetup userSetup)
        {
            var result = dischargeMoving.PResult;
            var thisExtrapolation = extrapolationSetup;

            var thisValidCells = 0;

            result.Extrapolation.FirstGoodCellIndex = -1;
            result.Extrapolation.LastGoodCellIndex = -1;

            // Without a bottom-track depth or cell size, no cell counts as valid.
            if (result.BtMinBeamDepthInM > 0 && result.CellSizeInM > 0)
            {
                var thisCellCount = result.NumberOfCells;
                var minBtDepth = result.BtMinBeamDepthInM;
                int calcCellCount;

                if ((int)thisExtrapolation.DiscardType == (int)ProfileExtrapolation.DiscardCellType.DiscardCells)
                {
                    calcCellCount = (int)(FltEpsilon + (minBtDepth - result.BlankingPlusPulseLengthInM) / result.CellSizeInM);
                    if (thisExtrapolation.DiscardCells <= calcCellCount)
                    {
                        calcCellCount -= thisExtrapolation.DiscardCells;
                    }
                    else
                    {
                        calcCellCount = 0;
                    }
                }
                else if ((int)thisExtrapolation.DiscardType == (int)ProfileExtrapolation.DiscardCellType.DiscardPercent)
                {
                    calcCellCount = (int)(FltEpsilon + (minBtDepth * (1.0 - (thisExtrapolation.DiscardPercent / 100.0)) - result.BlankingPlusPulseLengthInM) / result.CellSizeInM);
                }
                else
                {
                    // Any other discard type allows no cells.
                    calcCellCount = 0;
                }

                if (calcCellCount < 0)
                {
                    calcCellCount = 0;
                }
                else if (calcCellCount > thisCellCount)
                {
                    calcCellCount = thisCellCount;
                }

                var cellMask = result.VelocityMask;
                for (var cell = 0; cell < calcCellCount; cell++)
                {
                    if (cellMask[cell] == 0)
                    {
                        if (result.Extrapolation.FirstGoodCellIndex < 0)
                        {
                            result.Extrapolation.FirstGoodCellIndex = cell;
                        }

                        result.Extrapolation.LastGoodCellIndex = cell;
                        thisValidCells++;
                    }
                }
            }

            result.Extrapolation.ValidCellCount = thisValidCells;

            if (userSetup.RiverScreen.UseCellScreening)
            {
                // With cell screening, every cell past the last good one is masked up to 128. With
                // no good cell that masks all cells from 0.
                for (var i = result.Extrapolation.LastGoodCellIndex + 1; i < 128; i++)
                {
                    result.VelocityMask[i] = 1;
                }
            }
        }

        /// <summary>
        /// Averages east and north over the unmasked cells from cellStart for cellCount cells, and
        /// writes the result into meanVelocity. Cells 3, 4 and 6 unmasked with east 0.2, 0.3 and
        /// 0.4 give 0.3. A negative start, meaning no good cell, or no unmasked cell leaves zeros.
        /// </summary>
        private void GetCellRangeMeanVelocity(ref ProcessingResult result, int cellStart, int cellCount, double[] meanVelocity)
        {
            meanVelocity[0] = 0.0;
            meanVelocity[1] = 0.0;

            var accVelocity = new double[2];

            if (cellStart < 0)
            {
                return;
            }

            var validCellCount = 0;
            for (var cell = cellStart; cell < cellStart + cellCount; cell++)
            {
                if (result.VelocityMask[cell] == 0)
                {
                    for (var component = 0; component < 2; component++)
                    {
                        accVelocity[component] += result.VelocityInMs[component][cell];
                    }

                    validCellCount++;
                }
            }

            if (validCellCount > 0)
            {
                for (var component = 0; component < 2; component++)
                {
                    meanVelocity[component] = accVelocity[component] / validCellCount;
                }
            }
        }

        /// <summary>
        /// Computes each unmasked good cell's velocity normal to the section for the current
        /// station. In magnitude mode this is speed times the cosine of the flow-angle correction.
        /// Otherwise it is the rotated cross component: without a compass the rotation is 3π/2, so
        /// east 0.4 and north 0.1 give 0.4. With a compass and azimuth 90 the rotation is 0, so the
        /// result is north, 0.1.
        /// </summary>
        private void GetNormalVelocityProfile(RiverUserSetup userSetup, List<StationTable> stationTable, int currentStationIndex)
        {
            var cellVelocity = new double[2];
            var rotatedVelocity = new double[2];
            var results = stationTable[currentStationIndex].StationRiverMoving.PResult.Extrapolation;
            var thisStationSetup = stationTable[currentStationIndex].StationSetup;
            var firstGoodCell = results.FirstGoodCellIndex;
            var cellCount = results.LastGoodCellIndex - results.FirstGoodCellIndex + 1;

            // No good cell leaves the normal velocities unchanged.
            if (firstGoodCell < 0)
            {
                return;
            }

            var velRotation = GetVelocityRotation(thisStationSetup.EnableCompass, userSetup.TransectAzimuth);

            for (var cell = firstGoodCell; cell < firstGoodCell + cellCount; cell++)
            {
                if (stationTable[currentStationIndex].StationRiverMoving.PResult.VelocityMask[cell] == 0)
                {
                    for (var component = 0; component < 2; component++)
                    {
                        cellVelocity[component] =
                            stationTable[currentStationIndex].StationRiverMoving.PResult.VelocityInMs[component][cell];
                    }

                    if (thisStationSetup.IsMagnitudeVelocityMethodEnabled)
                    {
                        rotatedVelocity[0] = Math.Sqrt(cellVelocity[0] * cellVelocity[0] + cellVelocity[1] * cellVelocity[1]);
                        rotatedVelocity[1] = Math.Sqrt(cellVelocity[0] * cellVelocity[0] + cellVelocity[1] * cellVelocity[1]) * Math.Cos(thisStationSetup.FlowAngleCorrection * RiverProcessor.Deg2Rad);
                    }
                    else
                    {
                        rotatedVelocity[0] = (float)(cellVelocity[0] * Math.Cos(velRotation) + cellVelocity[1] * Math.Sin(velRotation));
                        rotatedVelocity[1] = (float)(-cellVelocity[0] * Math.Sin(velRotation) + cellVelocity[1] * Math.Cos(velRotation));
                    }
                    stationTable[currentStationIndex].StationRiverMoving.PResult.NormalVelocity[cell] = rotatedVelocity[1];
                }
            }
        }

        private void ComputeStationMidSectionDischarge(RiverUserSetup userSetup, List<StationTable> stationTable, int currentStationIndex)
        {
            var thisStationSetup = stationTable[currentStationIndex].StationSetup;
            var lastStationSetup = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1].StationSetup;
            var nextStationSetup = currentStationIndex == stationTable.Count - 1 ? null : stationTable[currentStationIndex + 1].StationSetup;
            var thisStationMeasurementResults = stationTable[currentStationIndex].StationMeasurementResults;
            var lastStationMeasurementResults = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1].StationMeasurementResults;
            var thisMoving = stationTable[currentStationIndex].StationRiverMoving;

            // Updates this station's start and end location in its setup, which the width
            // calculation reads for island edges.
            GetStationLocationMidSection(lastStationSetup, thisStationSetup, nextStationSetup);

            var width = GetStationWidthMidSection(lastStationSetup, thisStationSetup, nextStationSetup);
            thisStationMeasurementResults.StationWidth = (float)width;

            var surfaceBoundary = RiverProcessor.GetSurfaceInM(thisStationSetup);
            var wDepth = thisMoving.PResult.WaterDepthInM - surfaceBoundary;
            thisStationMeasurementResults.StationDepth = thisMoving.PResult.WaterDepthInM;
            var velRotation = GetVelocityRotation(thisStationSetup.EnableCompass, userSetup.TransectAzimuth);
            var thisMidResults = thisMoving.PResult.Extrapolation;
            var normalFlow = thisMoving.PResult.AccumulatedDischarge;
            // Rotated velocities are written into AccumulatedDischarge and copied into Discharge
            // below; index 1 holds the normal component used for discharge.
            GetRotatedVelocities(thisMidResults, thisStationSetup, velRotation, normalFlow);
            var wVelocityPara = normalFlow.RotatedMeanVelocityInMs[1];
            var topRotatedVelocityInMs = normalFlow.RotatedTopVelocityInMs[1];
            var wVelocityPT = normalFlow.RotatedMidVelocityInMs[1];
            var botRotatedVelocityInMs = normalFlow.RotatedBotVelocityInMs[1];

            thisMoving.PResult.AccumulatedDischarge.AreaInM3 = (float)(width * wDepth);
            thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0] = normalFlow.RotatedMeanVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] = normalFlow.RotatedMeanVelocityInMs[1];
            thisMoving.PResult.Discharge.RotatedMidVelocityInMs[0] = normalFlow.RotatedMidVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedMidVelocityInMs[1] = normalFlow.RotatedMidVelocityInMs[1];
            thisMoving.PResult.Discharge.RotatedTopVelocityInMs[0] = normalFlow.RotatedTopVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedTopVelocityInMs[1] = normalFlow.RotatedTopVelocityInMs[1];
            thisMoving.PResult.Discharge.RotatedBotVelocityInMs[0] = normalFlow.RotatedBotVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedBotVelocityInMs[1] = normalFlow.RotatedBotVelocityInMs[1];

            var correctionFactor = thisStationSetup.VelocityCorrectionFactor;
            thisStationMeasurementResults.StationDischarge =
                        correctionFactor * width * topRotatedVelocityInMs * thisMidResults.TopWidthInM +
                        correctionFactor * width * wVelocityPT * thisMidResults.MidWidthInM +
                        correctionFactor * width * botRotatedVelocityInMs * thisMidResults.BotWidthInM;

            thisMoving.PResult.Discharge.TotalInCms = thisStationMeasurementResults.StationDischarge;

            // A discharge under 1e-8 reports zero mean speed.
            if (Math.Abs(thisStationMeasurementResults.StationDischarge) < 1.0E-08)
            {
                thisStationMeasurementResults.StationMeanSpeed = 0.0;
            }
            else
            {
                thisStationMeasurementResults.StationMeanSpeed = wVelocityPara * correctionFactor;
            }

            // The first station seeds the discharge and area totals with its own, as
            // RecomputeMidSectionDischarge does.
            if (lastStationMeasurementResults != null)
            {
                // Totals chain from the previous station's stored totals, so stations must be
                // processed in index order for TotalDischarge to be a running sum.
                thisStationMeasurementResults.TotalDischarge = lastStationMeasurementResults.TotalDischarge + thisStationMeasurementResults.StationDischarge;
                thisStationMeasurementResults.TotalArea = lastStationMeasurementResults.TotalArea + (float)(width * wDepth);
            }
            else
            {
                thisStationMeasurementResults.TotalDischarge = thisStationMeasurementResults.StationDischarge;
                thisStationMeasurementResults.TotalArea = (float)(width * wDepth);
            }

            thisMoving.PResult.AccumulatedDischarge.TotalInCms = thisStationMeasurementResults.TotalDischarge;
            // The flow angle is measured from the normal direction: rotated (0, 1) gives 0
            // degrees, (1, 0) gives 90, and (0, -1) gives 90 - 90 = 0 through the negative branch.
            // In magnitude mode the configured correction angle is used instead.
            if (thisStationSetup.IsMagnitudeVelocityMethodEnabled)
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg = thisStationSetup.FlowAngleCorrection;
            }
            else if (Math.Abs(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0]) < 1.0E-08 &&
              Math.Abs(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1]) < 1.0E-08)
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg = (float)0;
            }
            else if (thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] < 0.0)
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg =
                    (float)(90.0 + RiverProcessor.Rad2Deg * Math.Atan2(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1],
                                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0]));
            }
            else
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg =
                    (float)(90.0 - RiverProcessor.Rad2Deg * Math.Atan2(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1],
                                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0]));
            }
        }

        /// <summary>
        /// Recomputes mid-section discharge for every station in index order, for example after
        /// station positions or setups change. Each station gets its width, area, rotated
        /// velocities and layer discharges. Stations with a user depth at an edge or island edge
        /// instead take their discharge from a neighbour's normal velocity times their own area.
        /// Totals are chained from the station before, which was just recomputed.
        /// </summary>
        public void RecomputeMidSectionDischarge(List<StationTable> stationTable, RiverUserSetup userSetup)
        {
            for (var currentStationIndex = 0; currentStationIndex < stationTable.Count; currentStationIndex++)
            {
                var currentStation = stationTable[currentStationIndex];
                var lastStation = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1];
                var nextStation = currentStationIndex == stationTable.Count - 1 ? null : stationTable[currentStationIndex + 1];
                var thisStationSetup = currentStation.StationSetup;
                var lastStationSetup = lastStation?.StationSetup;
                var nextStationSetup = nextStation?.StationSetup;

                var thisStationMeasurementResults = currentStation.StationMeasurementResults;
                var lastStationMeasurementResults = lastStation?.StationMeasurementResults;
                var nextStationMeasurementResults = nextStation?.StationMeasurementResults;

                var thisMoving = currentStation.StationRiverMoving;
                var lastMoving = lastStation?.StationRiverMoving;
                var nextMoving = nextStation?.StationRiverMoving;

                GetStationLocationMidSection(lastStationSetup, thisStationSetup, nextStationSetup);
                var width = GetStationWidthMidSection(lastStationSetup, thisStationSetup, nextStationSetup);
                thisStationMeasurementResults.StationWidth = width;
                var surfaceBoundary = RiverProcessor.GetSurfaceInM(thisStationSetup);
                var wDepth = thisMoving.PResult.WaterDepthInM - surfaceBoundary;
                thisStationMeasurementResults.StationDepth = thisMoving.PResult.WaterDepthInM;

                // Area uses the depth below any surface boundary times the section width.
                thisMoving.PResult.Discharge.AreaInM3 = wDepth * width;
                thisMoving.PResult.AccumulatedDischarge.AreaInM3 = wDepth * width;

                var velRotation = GetVelocityRotation(thisStationSetup.EnableCompass, userSetup.TransectAzimuth);
                var thisResults = thisMoving.PResult.Extrapolation;

                var normalFlow = thisMoving.PResult.AccumulatedDischarge;
                GetRotatedVelocities(thisResults, thisStationSetup, velRotation, normalFlow);
                var wVelocityPara = normalFlow.RotatedMeanVelocityInMs[1];
                var topRotatedVelocityInMs = normalFlow.RotatedTopVelocityInMs[1];
                var wVelocityPT = normalFlow.RotatedMidVelocityInMs[1];
                var botRotatedVelocityInMs = normalFlow.RotatedBotVelocityInMs[1];

                thisMoving.PResult.Discharge.TopInCms =
                                       thisStationSetup.VelocityCorrectionFactor * topRotatedVelocityInMs * thisResults.TopWidthInM * width;
                thisMoving.PResult.Discharge.MidInCms =
                                       thisStationSetup.VelocityCorrectionFactor * wVelocityPT * thisResults.MidWidthInM * width;
                thisMoving.PResult.Discharge.BotInCms =
                                       thisStationSetup.VelocityCorrectionFactor * botRotatedVelocityInMs * thisResults.BotWidthInM * width;
                thisMoving.PResult.Discharge.TotalInCms =
                           thisMoving.PResult.Discharge.TopInCms + thisMoving.PResult.Discharge.MidInCms + thisMoving.PResult.Discharge.BotInCms;

                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0] = normalFlow.RotatedMeanVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] = normalFlow.RotatedMeanVelocityInMs[1];
                thisMoving.PResult.Discharge.RotatedMidVelocityInMs[0] = normalFlow.RotatedMidVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedMidVelocityInMs[1] = normalFlow.RotatedMidVelocityInMs[1];
                thisMoving.PResult.Discharge.RotatedTopVelocityInMs[0] = normalFlow.RotatedTopVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedTopVelocityInMs[1] = normalFlow.RotatedTopVelocityInMs[1];
                thisMoving.PResult.Discharge.RotatedBotVelocityInMs[0] = normalFlow.RotatedBotVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedBotVelocityInMs[1] = normalFlow.RotatedBotVelocityInMs[1];

                if (Math.Abs(thisMoving.PResult.Discharge.TotalInCms) < 1.0E-07)
                {
                    thisStationMeasurementResults.StationMeanSpeed = 0.0;
                }
                else
                {
                    thisStationMeasurementResults.StationMeanSpeed =
                        wVelocityPara * thisStationSetup.VelocityCorrectionFactor;
                }

                // Stations with a user water depth at an edge or island edge borrow a neighbour's
                // mean normal velocity, and all discharge is placed in the measured layer. A
                // following station's values are the ones from before this pass, because that
                // station is recomputed later in the loop.
                if (thisStationSetup.UserWaterDepth > 0.0)
                {
                    if (thisStationSetup.IsEdge)
                    {
                        // The first station uses the next station's values and the last station
                        // uses the previous one's; an edge between two stations keeps its own
                        // computed discharge.
                        if (lastStationSetup == null && nextStationSetup != null)
                        {
                            thisStationMeasurementResults.StationMeanSpeed =
                                nextStationMeasurementResults.StationMeanSpeed *
                                thisStationSetup.VelocityCorrectionFactor;

                            thisMoving.PResult.Discharge.TotalInCms = thisMoving.PResult.Discharge.MidInCms =
                                thisStationSetup.VelocityCorrectionFactor * nextMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] *
                                thisMoving.PResult.Discharge.AreaInM3;
                        }
                        else if (nextStationSetup == null && lastStationSetup != null)
                        {
                            thisStationMeasurementResults.StationMeanSpeed =
                                lastStationMeasurementResults.StationMeanSpeed *
                                thisStationSetup.VelocityCorrectionFactor;
                            thisMoving.PResult.Discharge.TotalInCms = thisMoving.PResult.Discharge.MidInCms =
                                thisStationSetup.VelocityCorrectionFactor * lastMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] *
                                thisMoving.PResult.Discharge.AreaInM3;
                        }
                    }
                    else if (thisStationSetup.IsIslandEdge && lastStationSetup != null)
                    {
                        // An island edge after another island edge uses the next station's values,
                        // if any; after an ordinary station it uses the previous one's.
                        if (lastStationSetup.IsIslandEdge)
                        {
                            if (nextStationSetup != null)
                            {
                                thisStationMeasurementResults.StationMeanSpeed =
                                    nextStationMeasurementResults.StationMeanSpeed *
                                    thisStationSetup.VelocityCorrectionFactor;
                                thisMoving.PResult.Discharge.TotalInCms = thisMoving.PResult.Discharge.MidInCms =
                                    thisStationSetup.VelocityCorrectionFactor * nextMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] *
                                    thisMoving.PResult.Discharge.AreaInM3;
                            }
                        }
                        else
                        {
                            thisStationMeasurementResults.StationMeanSpeed =
                                lastStationMeasurementResults.StationMeanSpeed * thisStationSetup.VelocityCorrectionFactor;
                            thisMoving.PResult.Discharge.TotalInCms = thisMoving.PResult.Discharge.MidInCms =
                                thisStationSetup.VelocityCorrectionFactor * lastMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] *
                                thisMoving.PResult.Discharge.AreaInM3;
                        }
                    }
                }

                // The first station seeds both totals with its own discharge and area.
                thisStationMeasurementResults.StationDischarge = thisMoving.PResult.Discharge.TotalInCms;
                thisStationMeasurementResults.TotalDischarge = lastStation == null
                    ? thisStationMeasurementResults.StationDischarge
                    : lastStationMeasurementResults.TotalDischarge + thisStationMeasurementResults.StationDischarge;
                // Like the discharge, the area total starts with the first station's own area.
                thisStationMeasurementResults.TotalArea = lastStation == null
                    ? (float)(wDepth * width)
                    : lastStationMeasurementResults.TotalArea + (float)(wDepth * width);
            }
        }

        /// <summary>
        /// Computes one station's mean-section discharge for the panel between this station and the
        /// previous one and adds it to the running totals. Width is the distance between the two,
        /// depth the mean of their depths, and velocity the mean of their normal velocities. Width
        /// 3, depths 2 and 1, velocities 0.4 and 0.6 and factor 1 give 3 × 1.5 × 0.5 = 2.25. The
        /// first station has no panel, so its discharge and totals are zero.
        /// </summary>
        private void ComputeStationMeanSectionDischarge(RiverUserSetup userSetup, List<StationTable> stationTable, int currentStationIndex)
        {
            var thisStationSetup = stationTable[currentStationIndex].StationSetup;
            var lastStationSetup = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1].StationSetup;
            var nextStationSetup = currentStationIndex == stationTable.Count - 1 ? null : stationTable[currentStationIndex + 1].StationSetup;
            var thisStationMeasurementResults = stationTable[currentStationIndex].StationMeasurementResults;
            var lastStationMeasurementResults = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1].StationMeasurementResults;

            var thisMoving = stationTable[currentStationIndex].StationRiverMoving;
            var lastMoving = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1].StationRiverMoving;
            GetStationLocationMidSection(lastStationSetup, thisStationSetup, nextStationSetup);

            // Width is the distance to the previous station; it is 0 for the first station and for
            // an island edge that follows an island edge.
            var width = GetStationWidthMeanSection(lastStationSetup, thisStationSetup);
            thisStationMeasurementResults.StationWidth = (float)width;

            // The discharge depth is reduced by the surface boundary, while the reported station
            // depth is not.
            var wDepth = GetStationDepthInMeanSection(thisMoving, lastMoving, thisStationSetup, lastStationSetup, RiverProcessor.GetSurfaceInM(thisStationSetup));
            thisStationMeasurementResults.StationDepth = GetStationDepthInMeanSection(thisMoving, lastMoving, thisStationSetup, lastStationSetup, 0);

            // The first station reports its user water depth when one is set.
            if (lastStationSetup == null && thisStationSetup.UserWaterDepth > 0.0)
            {
                thisStationMeasurementResults.StationDepth = thisStationSetup.UserWaterDepth;
            }

            var velRotation = GetVelocityRotation(thisStationSetup.EnableCompass, userSetup.TransectAzimuth);
            var thisResults = thisMoving.PResult.Extrapolation;

            var normalFlow = thisMoving.PResult.AccumulatedDischarge;
            // The rotated velocities are stored in the Discharge fields so
            // GetStationNormalVelocityInMeanSection can read this station's and the previous
            // station's normal velocity.
            GetRotatedVelocities(thisResults, thisStationSetup, velRotation, normalFlow);
            thisMoving.PResult.AccumulatedDischarge.AreaInM3 = (float)(width * wDepth);
            thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0] = normalFlow.RotatedMeanVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] = normalFlow.RotatedMeanVelocityInMs[1];
            thisMoving.PResult.Discharge.RotatedMidVelocityInMs[0] = normalFlow.RotatedMidVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedMidVelocityInMs[1] = normalFlow.RotatedMidVelocityInMs[1];
            thisMoving.PResult.Discharge.RotatedTopVelocityInMs[0] = normalFlow.RotatedTopVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedTopVelocityInMs[1] = normalFlow.RotatedTopVelocityInMs[1];
            thisMoving.PResult.Discharge.RotatedBotVelocityInMs[0] = normalFlow.RotatedBotVelocityInMs[0];
            thisMoving.PResult.Discharge.RotatedBotVelocityInMs[1] = normalFlow.RotatedBotVelocityInMs[1];

            var wVelocityPara = GetStationNormalVelocityInMeanSection(thisMoving, lastMoving, thisStationSetup, lastStationSetup);
            var correctionFactor = thisStationSetup.VelocityCorrectionFactor;
            // Edge and island-edge stations get a zero correction factor, so their panel discharge
            // is zero unless the bank rule below applies.
            if (thisStationSetup.IsEdge || thisStationSetup.IsIslandEdge)
            {
                correctionFactor = 0;
            }
            thisStationMeasurementResults.StationDischarge = correctionFactor * width * wDepth * wVelocityPara;
            // Panels touching a bank or an island boundary are recomputed without the correction
            // factor. The velocity for those panels already includes it from
            // GetStationNormalVelocityInMeanSection.
            if (lastStationSetup != null &&
                 RecalculateDischargeAndMeanSpeedForBankInMeanSection(thisStationSetup, lastStationSetup))
            {
                thisStationMeasurementResults.StationDischarge = width * wDepth * wVelocityPara;
            }
            thisMoving.PResult.Discharge.TotalInCms = thisStationMeasurementResults.StationDischarge;
            if (Math.Abs(thisStationMeasurementResults.StationDischarge) < 1.0E-07)
            {
                thisStationMeasurementResults.StationMeanSpeed = (float)0;
            }
            else
            {
                thisStationMeasurementResults.StationMeanSpeed = (float)(wVelocityPara * correctionFactor);
                if (lastStationSetup != null &&
                    RecalculateDischargeAndMeanSpeedForBankInMeanSection(thisStationSetup, lastStationSetup))
                {
                    thisStationMeasurementResults.StationMeanSpeed = (float)wVelocityPara;
                }
            }

            // The first station starts both totals at zero, because it closes no panel.
            if (lastStationMeasurementResults != null)
            {
                thisStationMeasurementResults.TotalDischarge = lastStationMeasurementResults.TotalDischarge + thisStationMeasurementResults.StationDischarge;
                thisStationMeasurementResults.TotalArea = lastStationMeasurementResults.TotalArea + (float)(width * wDepth);
            }
            else
            {
                thisStationMeasurementResults.TotalDischarge = (double)0;
                thisStationMeasurementResults.TotalArea = (float)0;
            }

            thisMoving.PResult.AccumulatedDischarge.TotalInCms = thisStationMeasurementResults.TotalDischarge;
            if (thisStationSetup.IsMagnitudeVelocityMethodEnabled)
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg = thisStationSetup.FlowAngleCorrection;
            }
            else if (Math.Abs(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0]) < 1.0E-08 &&
              Math.Abs(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1]) < 1.0E-08)
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg = (float)0;
            }
            else if (thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] < 0.0)
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg =
                    (float)(90.0 + RiverProcessor.Rad2Deg * Math.Atan2(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1],
                                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0]));
            }
            else
            {
                thisMoving.PResult.AccumulatedDischarge.MeanFlowAngleInDeg =
                    (float)(90.0 - RiverProcessor.Rad2Deg * Math.Atan2(thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1],
                                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0]));
            }
        }

        /// <summary>
        /// Recomputes mean-section discharge for every station in index order, using the same panel
        /// rules as the single-station method. The panel discharge is stored as the measured-layer
        /// discharge with zero top and bottom. The first station's discharge total starts from its
        /// own value, and its area total keeps the value already stored.
        /// </summary>
        public void RecomputeMeanSectionDischarge(List<StationTable> stationTable, RiverUserSetup userSetup)
        {
            for (var currentStationIndex = 0; currentStationIndex < stationTable.Count; currentStationIndex++)
            {
                var currentStation = stationTable[currentStationIndex];
                var lastStation = currentStationIndex == 0 ? null : stationTable[currentStationIndex - 1];
                var nextStation = currentStationIndex == stationTable.Count - 1 ? null : stationTable[currentStationIndex + 1];
                var thisStationSetup = currentStation.StationSetup;
                LegacyStationSetup lastStationSetup = null;
                LegacyStationSetup nextStationSetup = null;
                if (lastStation != null)
                {
                    lastStationSetup = lastStation.StationSetup;
                }
                if (nextStation != null)
                {
                    nextStationSetup = nextStation.StationSetup;
                }
                var thisStationMeasurementResults = currentStation.StationMeasurementResults;
                StationMeasurementResults lastStationMeasurementResults = null;
                if (lastStation != null)
                {
                    lastStationMeasurementResults = lastStation.StationMeasurementResults;
                }

                var thisMoving = currentStation.StationRiverMoving;
                RiverMovingDischarge lastMoving = null;
                if (lastStation != null)
                {
                    lastMoving = lastStation.StationRiverMoving;
                }

                GetStationLocationMidSection(lastStationSetup, thisStationSetup, nextStationSetup);
                var width = GetStationWidthMeanSection(lastStationSetup, thisStationSetup);
                thisStationMeasurementResults.StationWidth = width;
                var wDepth = GetStationDepthInMeanSection(thisMoving, lastMoving, thisStationSetup, lastStationSetup, RiverProcessor.GetSurfaceInM(thisStationSetup));
                thisStationMeasurementResults.StationDepth = GetStationDepthInMeanSection(thisMoving, lastMoving, thisStationSetup, lastStationSetup, 0);
                if (lastStationSetup == null && thisStationSetup.UserWaterDepth > 0.0)
                {
                    thisStationMeasurementResults.StationDepth = thisStationSetup.UserWaterDepth;
                }

                thisMoving.PResult.Discharge.AreaInM3 = wDepth * width;
                thisMoving.PResult.AccumulatedDischarge.AreaInM3 = wDepth * width;

                var velRotation = GetVelocityRotation(thisStationSetup.EnableCompass, userSetup.TransectAzimuth);
                var thisResults = thisMoving.PResult.Extrapolation;

                var normalFlow = thisMoving.PResult.AccumulatedDischarge;
                GetRotatedVelocities(thisResults, thisStationSetup, velRotation, normalFlow);
                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[0] = normalFlow.RotatedMeanVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1] = normalFlow.RotatedMeanVelocityInMs[1];
                thisMoving.PResult.Discharge.RotatedMidVelocityInMs[0] = normalFlow.RotatedMidVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedMidVelocityInMs[1] = normalFlow.RotatedMidVelocityInMs[1];
                thisMoving.PResult.Discharge.RotatedTopVelocityInMs[0] = normalFlow.RotatedTopVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedTopVelocityInMs[1] = normalFlow.RotatedTopVelocityInMs[1];
                thisMoving.PResult.Discharge.RotatedBotVelocityInMs[0] = normalFlow.RotatedBotVelocityInMs[0];
                thisMoving.PResult.Discharge.RotatedBotVelocityInMs[1] = normalFlow.RotatedBotVelocityInMs[1];

                var wVelocityPara = GetStationNormalVelocityInMeanSection(thisMoving, lastMoving, thisStationSetup, lastStationSetup);
                var correctionFactor = thisStationSetup.VelocityCorrectionFactor;
                if (thisStationSetup.IsEdge || thisStationSetup.IsIslandEdge)
                {
                    correctionFactor = 0;
                }

                thisMoving.PResult.Discharge.TopInCms = 0;
                // The whole panel discharge is stored as the measured layer, so TotalInCms equals
                // it.
                thisMoving.PResult.Discharge.MidInCms = correctionFactor * width * wDepth * wVelocityPara;
                thisMoving.PResult.Discharge.BotInCms = 0;
                if (lastStationSetup != null &&
                    RecalculateDischargeAndMeanSpeedForBankInMeanSection(thisStationSetup, lastStationSetup))
                {
                    thisMoving.PResult.Discharge.MidInCms = width * wDepth * wVelocityPara;
                }
                thisMoving.PResult.Discharge.TotalInCms =
                                       thisMoving.PResult.Discharge.TopInCms + thisMoving.PResult.Discharge.MidInCms + thisMoving.PResult.Discharge.BotInCms;
                if (Math.Abs(thisMoving.PResult.Discharge.TotalInCms) < 1.0E-07)
                {
                    thisStationMeasurementResults.StationMeanSpeed = (float)0;
                }
                else
                {
                    // Mean speed here uses the station's own correction factor even for edges,
                    // whose factor was zeroed for the discharge.
                    thisStationMeasurementResults.StationMeanSpeed =
                        wVelocityPara * thisStationSetup.VelocityCorrectionFactor;
                    if (lastStationSetup != null &&
                        RecalculateDischargeAndMeanSpeedForBankInMeanSection(thisStationSetup, lastStationSetup))
                    {
                        thisStationMeasurementResults.StationMeanSpeed = wVelocityPara;
                    }
                }

                thisStationMeasurementResults.StationDischarge = thisMoving.PResult.Discharge.TotalInCms;
                thisStationMeasurementResults.TotalDischarge = lastStation == null
                    ? thisStationMeasurementResults.StationDischarge
                    : lastStationMeasurementResults.TotalDischarge + thisStationMeasurementResults.StationDischarge;
                thisStationMeasurementResults.TotalArea = lastStation == null
                    ? thisStationMeasurementResults.TotalArea
                    : lastStationMeasurementResults.TotalArea + (float)(wDepth * width);
            }
        }

        /// <summary>
        /// Rotates the top, measured, bottom and mean layer velocities into along and normal
        /// components, with index 1 holding the normal one. In magnitude mode both slots take the
        /// speed, and slot 1 is scaled by the cosine of the flow-angle correction. Otherwise a
        /// plane rotation by velRotation is applied and the results are narrowed to float
        /// precision.
        /// </summary>
        private void GetRotatedVelocities(ProfileExtrapolation.Results results, LegacyStationSetup stationSetup, float velRotation, DischargeResults normalFlow)
        {
            if (stationSetup.IsMagnitudeVelocityMethodEnabled)
            {
                normalFlow.RotatedTopVelocityInMs[0] = Math.Sqrt(results.TopVelocityInMs[0] * results.TopVelocityInMs[0] + results.TopVelocityInMs[1] * results.TopVelocityInMs[1]);
                normalFlow.RotatedTopVelocityInMs[1] = Math.Sqrt(results.TopVelocityInMs[0] * results.TopVelocityInMs[0] + results.TopVelocityInMs[1] * results.TopVelocityInMs[1]) * Math.Cos(stationSetup.FlowAngleCorrection * RiverProcessor.Deg2Rad);

                normalFlow.RotatedMidVelocityInMs[0] = Math.Sqrt(results.MidVelocityInMs[0] * results.MidVelocityInMs[0] + results.MidVelocityInMs[1] * results.MidVelocityInMs[1]);
                normalFlow.RotatedMidVelocityInMs[1] = Math.Sqrt(results.MidVelocityInMs[0] * results.MidVelocityInMs[0] + results.MidVelocityInMs[1] * results.MidVelocityInMs[1]) * Math.Cos(stationSetup.FlowAngleCorrection * RiverProcessor.Deg2Rad);

                normalFlow.RotatedBotVelocityInMs[0] = Math.Sqrt(results.BotVelocityInMs[0] * results.BotVelocityInMs[0] + results.BotVelocityInMs[1] * results.BotVelocityInMs[1]);
                normalFlow.RotatedBotVelocityInMs[1] = Math.Sqrt(results.BotVelocityInMs[0] * results.BotVelocityInMs[0] + results.BotVelocityInMs[1] * results.BotVelocityInMs[1]) * Math.Cos(stationSetup.FlowAngleCorrection * RiverProcessor.Deg2Rad);

                normalFlow.RotatedMeanVelocityInMs[0] = Math.Sqrt(results.MeanVelocityInMs[0] * results.MeanVelocityInMs[0] + results.MeanVelocityInMs[1] * results.MeanVelocityInMs[1]);
                normalFlow.RotatedMeanVelocityInMs[1] = Math.Sqrt(results.MeanVelocityInMs[0] * results.MeanVelocityInMs[0] + results.MeanVelocityInMs[1] * results.MeanVelocityInMs[1]) * Math.Cos(stationSetup.FlowAngleCorrection * RiverProcessor.Deg2Rad);
            }
            else
            {
                normalFlow.RotatedTopVelocityInMs[0] = (float)(results.TopVelocityInMs[0] * Math.Cos(velRotation) + results.TopVelocityInMs[1] * Math.Sin(velRotation));
                normalFlow.RotatedTopVelocityInMs[1] = (float)(-results.TopVelocityInMs[0] * Math.Sin(velRotation) + results.TopVelocityInMs[1] * Math.Cos(velRotation));

                normalFlow.RotatedMidVelocityInMs[0] = (float)(results.MidVelocityInMs[0] * Math.Cos(velRotation) + results.MidVelocityInMs[1] * Math.Sin(velRotation));
                normalFlow.RotatedMidVelocityInMs[1] = (float)(-results.MidVelocityInMs[0] * Math.Sin(velRotation) + results.MidVelocityInMs[1] * Math.Cos(velRotation));

                normalFlow.RotatedBotVelocityInMs[0] = (float)(results.BotVelocityInMs[0] * Math.Cos(velRotation) + results.BotVelocityInMs[1] * Math.Sin(velRotation));
                normalFlow.RotatedBotVelocityInMs[1] = (float)(-results.BotVelocityInMs[0] * Math.Sin(velRotation) + results.BotVelocityInMs[1] * Math.Cos(velRotation));

                normalFlow.RotatedMeanVelocityInMs[0] = (float)(results.MeanVelocityInMs[0] * Math.Cos(velRotation) + results.MeanVelocityInMs[1] * Math.Sin(velRotation));
                normalFlow.RotatedMeanVelocityInMs[1] = (float)(-results.MeanVelocityInMs[0] * Math.Sin(velRotation) + results.MeanVelocityInMs[1] * Math.Cos(velRotation));
            }
        }

        /// <summary>
        /// Returns the rotation that turns east and north into section components. Without a
        /// compass it is 3π/2; with one it is (90 - azimuth) degrees in radians, so azimuth 30
        /// gives 60 degrees, about 1.047 rad.
        /// </summary>
        private float GetVelocityRotation(bool enableCompass, double transectAzimuth)
        {
            float velRotation;
            if (!enableCompass)
            {
                velRotation = (float)(3.0 * Math.PI / 2.0);
            }
            else
            {
                velRotation = (float)(Deg2Rad * (90.0 - transectAzimuth));
            }

            return velRotation;
        }

        /// <summary>
        /// Returns the depth of the surface boundary in metres. Open water gives 0 and ice gives
        /// the ice depth when positive. Ice with slush gives the larger of ice and slush depth, so
        /// 0.3 and 0.5 give 0.5. Any other surface type is rejected.
        /// </summary>
        public static double GetSurfaceInM(LegacyStationSetup thisStationSetup)
        {
            var surfaceBoundary = 0.0;
            switch (thisStationSetup.SurfaceType)
            {
                case LegacyStationSetup.SurfaceConditionType.OpenWater:
                    break;
                case LegacyStationSetup.SurfaceConditionType.Ice:
                    if (thisStationSetup.IceDepth > 0.0)
                    {
                        surfaceBoundary = thisStationSetup.IceDepth;
                    }
                    break;
                case LegacyStationSetup.SurfaceConditionType.IceAndSlush:
                    if (thisStationSetup.IceDepth > 0.0 || thisStationSetup.SlushDepth > 0.0)
                    {
                        surfaceBoundary = Math.Max(thisStationSetup.IceDepth, thisStationSetup.SlushDepth);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return surfaceBoundary;
        }

        /// <summary>
        /// True when the panel between the two stations touches a bank: either station is an edge,
        /// or exactly one of them is an island edge. Such panels are computed without the
        /// correction factor.
        /// </summary>
        private bool RecalculateDischargeAndMeanSpeedForBankInMeanSection(LegacyStationSetup thisStationSetup, LegacyStationSetup lastStationSetup)
        {
            var edgeImpacted = false;
            if (thisStationSetup.IsEdge || lastStationSetup.IsEdge)
            {
                edgeImpacted = true;
            }
            else if (thisStationSetup.IsIslandEdge && !lastStationSetup.IsIslandEdge)
            {
                edgeImpacted = true;
            }
            else if (!thisStationSetup.IsIslandEdge && lastStationSetup.IsIslandEdge)
            {
                edgeImpacted = true;
            }

            return edgeImpacted;
        }

        /// <summary>
        /// Sets the station's start and end location along the section from its neighbours' mid
        /// locations; it changes the setup in place. The first station starts at its mid location
        /// and ends halfway to the next. Later stations end halfway to the next one, so last 2,
        /// this 4 and next 8 give an end of 6. A final edge ends at its mid location. Island edges
        /// extend halfway back toward, or forward to, their neighbours.
        /// </summary>
        private void GetStationLocationMidSection(LegacyStationSetup lastStationSetup, LegacyStationSetup thisStationSetup, LegacyStationSetup nextStationSetup)
        {
            if (thisStationSetup.IsIslandEdge)
            {
                if (lastStationSetup == null)
                {
                    return;
                }

                if (lastStationSetup.IsIslandEdge)
                {
                    if (nextStationSetup != null)
                    {
                        if (nextStationSetup.MidLocation > thisStationSetup.MidLocation)
                        {
                            thisStationSetup.StartLocation = thisStationSetup.MidLocation;
                            thisStationSetup.EndLocation = thisStationSetup.MidLocation +
                                                           (nextStationSetup.MidLocation - thisStationSetup.MidLocation) / 2.0;
                        }
                        else
                        {
                            thisStationSetup.StartLocation = thisStationSetup.MidLocation;
                            thisStationSetup.EndLocation = thisStationSetup.MidLocation -
                                                           (thisStationSetup.MidLocation - nextStationSetup.MidLocation) / 2.0;
                        }
                    }
                    else
                    {
                        thisStationSetup.StartLocation = thisStationSetup.MidLocation;
                        thisStationSetup.EndLocation = thisStationSetup.MidLocation;
                    }
                }
                else
                {
                    thisStationSetup.StartLocation = (thisStationSetup.MidLocation -
                                                      lastStationSetup.MidLocation) / 2.0 +
                                                     lastStationSetup.MidLocation;

                    thisStationSetup.EndLocation = thisStationSetup.MidLocation;
                }
            }
            else if (lastStationSetup == null)
            {
                if (nextStationSetup != null)
                {
                    if (nextStationSetup.MidLocation > thisStationSetup.MidLocation)
                    {
                        thisStationSetup.StartLocation = thisStationSetup.MidLocation;
                        thisStationSetup.EndLocation = thisStationSetup.MidLocation +
                                                       (nextStationSetup.MidLocation - thisStationSetup.MidLocation) / 2.0;
                    }
                    else
                    {
                        thisStationSetup.StartLocation = thisStationSetup.MidLocation;
                        thisStationSetup.EndLocation = thisStationSetup.MidLocation -
                                                       (thisStationSetup.MidLocation - nextStationSetup.MidLocation) / 2.0;
                    }
                }
                else
                {
                    thisStationSetup.StartLocation = thisStationSetup.MidLocation;
                    thisStationSetup.EndLocation = thisStationSetup.MidLocation;
                }
            }
            else
            {
                if (nextStationSetup != null)
                {
                    thisStationSetup.EndLocation = (nextStationSetup.MidLocation - thisStationSetup.MidLocation) / 2.0 +
                                                   thisStationSetup.MidLocation;
                }
                else if (thisStationSetup.IsEdge)
                {
                    thisStationSetup.EndLocation = thisStationSetup.MidLocation;
                }
                else
                {
                    thisStationSetup.EndLocation = (thisStationSetup.MidLocation - lastStationSetup.MidLocation) / 2.0 +
                                                   thisStationSetup.MidLocation;
                }
            }
        }

        /// <summary>
        /// Returns the mid-section width. An island edge uses its end minus its start. A bank edge
        /// uses half the distance to its neighbour, or half its own mid location when alone. An
        /// interior station uses half the distance between its neighbours, so 2 and 8 give 3. The
        /// last non-edge station uses the full distance to the previous one. A first station that
        /// is not an edge gets 0.
        /// </summary>
        private double GetStationWidthMidSection(LegacyStationSetup lastStationSetup, LegacyStationSetup thisStationSetup,
                                                 LegacyStationSetup nextStationSetup)
        {
            var width = 0.0;
            if (thisStationSetup.IsIslandEdge)
            {
                width = Math.Abs(thisStationSetup.EndLocation - thisStationSetup.StartLocation);
            }
            else if (thisStationSetup.IsEdge)
            {
                if (lastStationSetup == null)
                {
                    if (nextStationSetup != null)
                    {
                        width = Math.Abs((nextStationSetup.MidLocation - thisStationSetup.MidLocation) / 2.0);
                    }
                    else
                    {
                        width = Math.Abs(thisStationSetup.MidLocation / 2.0);
                    }
                }
                else
                {
                    width = Math.Abs((thisStationSetup.MidLocation - lastStationSetup.MidLocation) / 2.0);
                }
            }
            else if (!thisStationSetup.IsEdge && lastStationSetup != null && nextStationSetup != null)
            {
                width = Math.Abs((nextStationSetup.MidLocation - lastStationSetup.MidLocation) / 2.0);
            }
            else if (!thisStationSetup.IsEdge && lastStationSetup != null && nextStationSetup == null)
            {
                width = Math.Abs(thisStationSetup.MidLocation - lastStationSetup.MidLocation);
            }

            return width;
        }

        /// <summary>
        /// Returns the panel width as the distance to the previous station. The first station, and
        /// an island edge that follows an island edge, get 0.
        /// </summary>
        private double GetStationWidthMeanSection(LegacyStationSetup lastStationSetup, LegacyStationSetup thisStationSetup)
        {
            var width = 0.0;
            if (thisStationSetup.IsIslandEdge)
            {
                if (lastStationSetup != null)
                {
                    width = lastStationSetup.IsIslandEdge ? 0.0 : Math.Abs(thisStationSetup.MidLocation - lastStationSetup.MidLocation);
                }
            }
            else
            {
                width = lastStationSetup == null ? 0.0 : Math.Abs(thisStationSetup.MidLocation - lastStationSetup.MidLocation);
            }

            return width;
        }

        /// <summary>
        /// Returns the mean of this and the previous station's water depths, each reduced by
        /// surface. Depths 2.0 and 1.0 with surface 0.2 give 0.5 × (1.8 + 0.8) = 1.3. The first
        /// station, and an island edge after an island edge, give 0.
        /// </summary>
        private double GetStationDepthInMeanSection(RiverMovingDischarge thisMoving, RiverMovingDischarge lastMoving,
                                                    LegacyStationSetup thisStationSetup, LegacyStationSetup lastStationSetup, double surface)
        {
            var stationDepth = 0.0;
            if (lastStationSetup == null)
            {
                return stationDepth;
            }

            if (thisStationSetup.IsIslandEdge)
            {
                if (lastStationSetup.IsIslandEdge)
                {
                    stationDepth = 0;
                }
                else
                {
                    stationDepth = 0.5 * ((thisMoving.PResult.WaterDepthInM - surface) +
                                     (lastMoving.PResult.WaterDepthInM - surface));
                }
            }
            else
            {
                stationDepth = 0.5 *
                                ((thisMoving.PResult.WaterDepthInM - surface) +
                                 (lastMoving.PResult.WaterDepthInM - surface));
            }

            return stationDepth;
        }

        /// <summary>
        /// Returns the panel's normal velocity from this and the previous station's stored normal
        /// mean velocities. Interior panels average the two, so 0.4 and 0.6 give 0.5. A bank edge
        /// uses the previous velocity times its correction factor. A station after an edge or
        /// island edge uses its own velocity times its factor. The first station, and an island
        /// edge after an island edge, give 0.
        /// </summary>
        private double GetStationNormalVelocityInMeanSection(RiverMovingDischarge thisMoving, RiverMovingDischarge lastMoving,
                                                             LegacyStationSetup thisStationSetup, LegacyStationSetup lastStationSetup)
        {
            var stationVelocity = 0.0;
            var wVelocityOld = 0.0;
            var wVelocity = thisMoving.PResult.Discharge.RotatedMeanVelocityInMs[1];
            if (lastStationSetup != null)
            {
                wVelocityOld = lastMoving.PResult.Discharge.RotatedMeanVelocityInMs[1];
            }

            if (thisStationSetup.IsIslandEdge)
            {
                if (lastStationSetup != null)
                {
                    stationVelocity = lastStationSetup.IsIslandEdge ? 0.0 : wVelocityOld * thisStationSetup.VelocityCorrectionFactor;
                }
            }
            else if (lastStationSetup != null)
            {
                if (thisStationSetup.IsEdge)
                {
                    stationVelocity = thisStationSetup.VelocityCorrectionFactor * wVelocityOld;
                }
                else
                {
                    stationVelocity = 0.5 * (wVelocity + wVelocityOld);
                    if (lastStationSetup.IsEdge)
                    {
                        stationVelocity = thisStationSetup.VelocityCorrectionFactor * wVelocity;
                    }
                    else if (lastStationSetup.IsIslandEdge)
                    {
                        stationVelocity = thisStationSetup.VelocityCorrectionFactor * wVelocity;
                    }
                }
            }
            else
            {
                stationVelocity = 0.0;
            }

            return stationVelocity;
        }

        /// <summary>
        /// Sets the top-layer velocity from the first good cells. With no valid cells the velocity
        /// is zero, with one or two it is the measured-layer mean, and with three to five it is the
        /// mean of the first three unmasked cells. With six or more, a line through the first three
        /// unmasked cells, with depth measured down from the surface, is averaged from the surface
        /// to the first good cell top. That average is offset plus slope × depth / 2, so offset
        /// 1.25, slope -0.2 and top depth 1.0 give 1.15.
        /// </summary>
        private void GetThreePointSlopeVelocity(ref RiverMovingDischarge thisMoving)
        {
            var wMean = new double[2];
            var thisResult = thisMoving.PResult;
            if (thisResult == null)
            {
                return;
            }

            var results = thisResult.Extrapolation;
            var validCells = results.ValidCellCount;
            var cellStart = thisResult.CellStartInM;
            var cellSize = thisResult.CellSizeInM;
            var firstGoodCell = results.FirstGoodCellIndex;
            var velocityMean = new double[2];
            var velocity = new double[2];

            if (validCells < 6)
            {
                if (validCells == 0)
                {
                    results.TopVelocityInMs[0] = (double)0;
                    results.TopVelocityInMs[1] = (double)0;
                }
                else if (validCells < 3)
                {
                    results.TopVelocityInMs[0] = results.MidVelocityInMs[0];
                    results.TopVelocityInMs[1] = results.MidVelocityInMs[1];
                }
                else
                {
                    var velocitySum = new double[2];

                    var validSum = 0;
                    for (var cell = firstGoodCell; cell < firstGoodCell + validCells; cell++)
                    {
                        if (thisResult.VelocityMask[cell] == 0)
                        {
                            for (var component = 0; component < 2; component++)
                            {
                                velocitySum[component] += thisResult.VelocityInMs[component][cell];
                            }

                            validSum++;
                        }

                        if (validSum >= 3)
                        {
                            break;
                        }
                    }

                    if (validSum > 0)
                    {
                        for (var component = 0; component < 2; component++)
                        {
                            velocityMean[component] = velocitySum[component] / validSum;
                        }
                    }
                    else
                    {
                        for (var component = 0; component < 2; component++)
                        {
                            velocityMean[component] = (double)0;
                        }
                    }

                    results.TopVelocityInMs[0] = velocityMean[0];
                    results.TopVelocityInMs[1] = velocityMean[1];
                }

                velocity[0] = results.TopVelocityInMs[0];
                velocity[1] = results.TopVelocityInMs[1];
            }
            else
            {
                GetThreePointSlopeAndOffset(ref thisMoving, 0, ref wMean[0], ref velocity[0]);
                GetThreePointSlopeAndOffset(ref thisMoving, 1, ref wMean[1], ref velocity[1]);

                results.TopVelocityInMs[0] = (velocity[0] * 2 + wMean[0] * (cellStart + firstGoodCell * cellSize)) / 2;
                results.TopVelocityInMs[1] = (velocity[1] * 2 + wMean[1] * (cellStart + firstGoodCell * cellSize)) / 2;
            }
        }

        /// <summary>
        /// Fits velocity against depth below the surface by least squares over the first three
        /// unmasked good cells, with the formulas using n = 3. The offset is then moved so the line
        /// passes through the first unmasked cell. Depths 1.25, 1.75 and 2.25 with velocities 1.0,
        /// 0.9 and 0.8 give slope -0.2 and offset 1.25. A zero divisor gives slope and offset 0
        /// before the offset is reset.
        /// </summary>
        private void GetThreePointSlopeAndOffset(ref RiverMovingDischarge thisMoving, int component, ref double slope, ref double offset)
        {
            var thisResult = thisMoving.PResult;
            if (thisResult == null)
            {
                return;
            }

            var results = thisResult.Extrapolation;
            var validCells = results.ValidCellCount;
            var cellStart = thisResult.CellStartInM;
            var cellSize = thisResult.CellSizeInM;
            var firstGoodCell = results.FirstGoodCellIndex;

            double sumDepth = 0;
            double sumVelocity = 0;
            double sumDepth2 = 0;
            double sumDepthVelocity = 0;
            var cellMeasured = 3;
            var validSum = 0;

            for (var cell = firstGoodCell; cell < firstGoodCell + validCells; cell++)
            {
                if (thisResult.VelocityMask[cell] == 0)
                {
                    // Depth is taken at the middle of the cell below the surface.
                    var cellDepth = cellStart + (cell + 0.5) * cellSize;
                    sumDepth += cellDepth;
                    sumVelocity += thisResult.VelocityInMs[component][cell];
                    sumDepth2 += Math.Pow(cellDepth, 2.0);
                    sumDepthVelocity += cellDepth * (double)thisResult.VelocityInMs[component][cell];
                    validSum++;
                }

                if (validSum >= cellMeasured)
                {
                    break;
                }
            }

            var divisor = sumDepth2 - sumDepth * sumDepth / cellMeasured;
            if (Math.Abs(divisor) > 0.0)
            {
                slope = (sumDepthVelocity - sumDepth * sumVelocity / cellMeasured) / divisor;
                offset = (sumVelocity - slope * sumDepth) / cellMeasured;
            }
            else
            {
                slope = (double)0;
                offset = (double)0;
            }

            for (var cell = firstGoodCell; cell < firstGoodCell + validCells; cell++)
            {
                if (thisResult.VelocityMask[cell] == 0)
                {
                    var cellDepth = cellStart + (cell + 0.5) * cellSize;
                    offset = thisResult.VelocityInMs[component][cell] - slope * cellDepth;
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a power-law or constant fit for the top or bottom layer of a moving record. For
        /// the power fit the coefficient reduces to the reference discharge divided by the
        /// difference of the measured layer's heights raised to 1 plus the exponent. The top or
        /// bottom discharge is therefore that discharge times the ratio of power integrals. With
        /// exponent 1/6, water 5 m and measured layer 1.2 to 4.2 m, the top is about 0.294 and the
        /// bottom about 0.302 of the measured discharge.
        /// </summary>
        public void GetExtrapolationCoefficients(ref RiverMovingDischarge thisMoving,
            ref RiverExtrapolationSetup extrapolation, ProfileExtrapolation.ProfileSectionType section,
            ref ProfileExtrapolation.ExtrapolationCoefficients coefficients)
        {
            coefficients.Reset();

            var thisResult = thisMoving.PResult;
            if (thisResult == null)
            {
                return;
            }
            var results = thisResult.Extrapolation;

            var wDepth = thisResult.WaterDepthInM;
            var topCellDepth = wDepth;
            var botCellDepth = wDepth;

            if (results.ValidCellCount > 0)
            {
                topCellDepth = thisResult.WaterDepthInM - (thisResult.CellStartInM + results.FirstGoodCellIndex * thisResult.CellSizeInM);
                botCellDepth = topCellDepth - (results.LastGoodCellIndex - results.FirstGoodCellIndex + 1) * thisResult.CellSizeInM;
            }

            var cellDepthStart = topCellDepth;
            var cellDepthEnd = botCellDepth;
            var fitType = ProfileExtrapolation.ExtrapolationType.PowerFit;
            var profileRange = ProfileExtrapolation.ProfileRangeType.Full;
            var exponent = 1.0 / 6.0;

            if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
            {
                fitType = extrapolation.FitTypeTop;
                profileRange = extrapolation.EntireProfileTop;
                exponent = extrapolation.ExponentTop;
            }
            else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
            {
                fitType = extrapolation.FitTypeBottom;
                profileRange = extrapolation.EntireProfileBottom;
                exponent = extrapolation.ExponentBottom;
            }

            coefficients.Power = 1.0 + exponent;

            switch (fitType)
            {
                case ProfileExtrapolation.ExtrapolationType.PowerFit:
                {
                    var wMean = thisResult.Discharge.MidInCms;

                    // For cell-count or fraction ranges, the reference discharge is the mean
                    // per-cell discharge of the chosen cells times their height span. Otherwise
                    // MidInCms is used and the layer velocity starts from the measured-layer mean.
                    if (profileRange == ProfileExtrapolation.ProfileRangeType.NumberOfCells ||
                        profileRange == ProfileExtrapolation.ProfileRangeType.Fraction)
                    {
                        int firstGoodCell;
                        int lastGoodCell;
                        wMean = GetSectionDischarge(ref thisResult, ref extrapolation, section, out firstGoodCell, out lastGoodCell, false);
                        cellDepthStart = wDepth - (thisResult.CellStartInM + firstGoodCell * thisResult.CellSizeInM);
                        cellDepthEnd = wDepth - (thisResult.CellStartInM + (lastGoodCell + 1) * thisResult.CellSizeInM);
                        wMean *= (cellDepthStart - cellDepthEnd);
                    }
                    else
                    {
                        for (var i = 0; i < 2; i++)
                        {
                            if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
                            {
                                results.TopVelocityInMs[i] = results.MidVelocityInMs[i];
                            }
                            else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
                            {
                                results.BotVelocityInMs[i] = results.MidVelocityInMs[i];
                            }
                        }
                    }

                    var divisor = Math.Pow(cellDepthStart, coefficients.Power) -
                                  Math.Pow(cellDepthEnd, coefficients.Power);

                    // The layer velocity is scaled in place by the ratio of the layer's power
                    // integral to the measured layer's, adjusted for the two thicknesses. A
                    // divisor that is not positive leaves both the coefficient and the velocity
                    // unchanged.
                    if (divisor > 0)
                    {
                        coefficients.Coefficient = (cellDepthStart - cellDepthEnd) / divisor * wMean / (cellDepthStart - cellDepthEnd);

                        if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
                        {
                            var topVelocityIntegral =
                                (Math.Pow(wDepth, coefficients.Power) -
                                 Math.Pow(cellDepthStart, coefficients.Power)) / divisor;

                            results.TopVelocityInMs[0] *=
                                (topCellDepth - cellDepthEnd) *
                                (topVelocityIntegral / (wDepth - cellDepthStart));

                            results.TopVelocityInMs[1] *=
                                (topCellDepth - cellDepthEnd) *
                                (topVelocityIntegral / (wDepth - cellDepthStart));
                        }
                        else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
                        {
                            var botVelocityIntegral =
                                Math.Pow(botCellDepth, coefficients.Power) / divisor;

                            // A bottom height of essentially zero leaves the bottom velocity as it
                            // was.
                            if (cellDepthEnd > 0.0000001)
                            {
                                results.BotVelocityInMs[0] *= (cellDepthStart - cellDepthEnd) * (botVelocityIntegral / cellDepthEnd);
                                results.BotVelocityInMs[1] *= (cellDepthStart - cellDepthEnd) * (botVelocityIntegral / cellDepthEnd);
                            }
                        }
                    }
                    break;
                }
                case ProfileExtrapolation.ExtrapolationType.Constant:
                {
                    int firstGoodCell;
                    int lastGoodCell;
                    // A constant fit uses the mean per-cell discharge of the chosen cells;
                    // GetExtrapolatedDischargePerDepth returns it when the coefficient is zero.
                    coefficients.Constant = GetSectionDischarge(ref thisResult, ref extrapolation, section,
                        out firstGoodCell, out lastGoodCell, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Station version of the layer fit. Water depth is reduced by the surface boundary, and
        /// the reference value is the measured layer's normal velocity, or the mean normal velocity
        /// of the chosen cells. Under ice or slush the top coefficient and integral are rebuilt
        /// from the depth of the first good cell below the surface. The layer velocities are scaled
        /// in place like the moving version, and DoStationaryProfileCalculations relies on that.
        /// </summary>
        public void GetExtrapolationCoefficientsStationary(ref RiverMovingDischarge thisMoving,
            ref RiverExtrapolationSetup extrapolation, ProfileExtrapolation.ProfileSectionType section,
            ref ProfileExtrapolation.ExtrapolationCoefficients coefficients, LegacyStationSetup thisStationSetup)
        {
            coefficients.Reset();

            var thisResult = thisMoving.PResult;

            if (thisResult == null)
            {
                return;
            }

            var results = thisResult.Extrapolation;

            var surfaceBoundary = RiverProcessor.GetSurfaceInM(thisStationSetup);
            var wDepth = thisResult.WaterDepthInM - surfaceBoundary;
            var topCellDepth = wDepth;
            var botCellDepth = wDepth;

            if (results.ValidCellCount > 0)
            {
                topCellDepth = thisResult.WaterDepthInM - (thisResult.CellStartInM + results.FirstGoodCellIndex * thisResult.CellSizeInM);
                botCellDepth = topCellDepth - (results.LastGoodCellIndex - results.FirstGoodCellIndex + 1) * thisResult.CellSizeInM;
            }

            var cellDepthStart = topCellDepth;
            var cellDepthEnd = botCellDepth;
            // Depth below the surface of the first good cell top, used under ice or slush.
            var surfaceStart = thisResult.CellStartInM + results.FirstGoodCellIndex * thisResult.CellSizeInM;

            var fitType = ProfileExtrapolation.ExtrapolationType.PowerFit;
            var profileRange = ProfileExtrapolation.ProfileRangeType.Full;
            var exponent = 1.0 / 6.0;

            if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
            {
                fitType = extrapolation.FitTypeTop;
                profileRange = extrapolation.EntireProfileTop;
                exponent = extrapolation.ExponentTop;
            }
            else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
            {
                fitType = extrapolation.FitTypeBottom;
                profileRange = extrapolation.EntireProfileBottom;
                exponent = extrapolation.ExponentBottom;
            }

            coefficients.Power = 1.0 + exponent;

            switch (fitType)
            {
                case ProfileExtrapolation.ExtrapolationType.PowerFit:
                {
                    var wMean = thisResult.Discharge.RotatedMidVelocityInMs[1];

                    if (profileRange == ProfileExtrapolation.ProfileRangeType.NumberOfCells ||
                        profileRange == ProfileExtrapolation.ProfileRangeType.Fraction)
                    {
                        int firstGoodCell;
                        int lastGoodCell;
                        wMean = GetSectionDischarge(ref thisResult, ref extrapolation, section,
                            out firstGoodCell, out lastGoodCell, true);
                        cellDepthStart = wDepth - (thisResult.CellStartInM + firstGoodCell * thisResult.CellSizeInM);
                        cellDepthEnd = wDepth - (thisResult.CellStartInM + (lastGoodCell + 1) * thisResult.CellSizeInM);

                        if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
                        {
                            // Under ice or slush the top reference depth follows the first cell of
                            // the chosen range.
                            if ((thisStationSetup.SurfaceType != LegacyStationSetup.SurfaceConditionType.OpenWater))
                            {
                                surfaceStart = thisResult.CellStartInM + firstGoodCell * thisResult.CellSizeInM;
                            }
                        }
                    }
                    else
                    {
                        for (var i = 0; i < 2; i++)
                        {
                            if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
                            {
                                results.TopVelocityInMs[i] = results.MidVelocityInMs[i];
                            }
                            else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
                            {
                                results.BotVelocityInMs[i] = results.MidVelocityInMs[i];
                            }
                        }
                    }

                    var divisor = Math.Pow(cellDepthStart, coefficients.Power) -
                                  Math.Pow(cellDepthEnd, coefficients.Power);

                    if (divisor > 0)
                    {
                        coefficients.Coefficient = (cellDepthStart - cellDepthEnd) / divisor * wMean;

                        if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
                        {
                            var topVelocityIntegral =
                                (Math.Pow(wDepth, coefficients.Power) -
                                 Math.Pow(cellDepthStart, coefficients.Power)) / divisor;

                            if ((thisStationSetup.SurfaceType != LegacyStationSetup.SurfaceConditionType.OpenWater))
                            {
                                coefficients.Coefficient = surfaceStart / Math.Pow(surfaceStart, coefficients.Power) * wMean;
                                topVelocityIntegral = Math.Pow(wDepth - cellDepthStart, coefficients.Power) / divisor;
                            }

                            results.TopVelocityInMs[0] *= (topCellDepth - cellDepthEnd) * (topVelocityIntegral / (wDepth - cellDepthStart));
                            results.TopVelocityInMs[1] *= (topCellDepth - cellDepthEnd) * (topVelocityIntegral / (wDepth - cellDepthStart));
                        }
                        else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
                        {
                            var botVelocityIntegral =
                                Math.Pow(botCellDepth, coefficients.Power) / divisor;

                            if (cellDepthEnd > 0.0000001)
                            {
                                results.BotVelocityInMs[0] *= (cellDepthStart - cellDepthEnd) * (botVelocityIntegral / cellDepthEnd);
                                results.BotVelocityInMs[1] *= (cellDepthStart - cellDepthEnd) * (botVelocityIntegral / cellDepthEnd);
                            }
                        }
                    }
                    break;
                }
                case ProfileExtrapolation.ExtrapolationType.Constant:
                {
                    int firstGoodCell;
                    int lastGoodCell;
                    coefficients.Constant = GetSectionDischarge(ref thisResult, ref extrapolation, section,
                        out firstGoodCell, out lastGoodCell, true);

                    break;
                }
            }
        }

        /// <summary>
        /// Picks the cells for a top or bottom fit and returns their mean per-cell discharge, or
        /// mean normal velocity for stations. It also writes the mean velocity of those cells into
        /// the layer's velocity array. The top takes all good cells, or CellsTop cells from the
        /// first good one. The bottom takes all good cells, the last CellsBottom, or the cells
        /// below a depth fraction: water 5 m at 20 %, cell start 0.8 m and size 0.5 m give start
        /// cell 6, so cells 6 to 9 when the last good cell is 9.
        /// </summary>
        private double GetSectionDischarge(ref ProcessingResult result, ref RiverExtrapolationSetup extrapolation,
            ProfileExtrapolation.ProfileSectionType section, out int firstValidCellIndex, out int lastValidCellIndex, bool isStationary)
        {
            var results = result.Extrapolation;
            var firstGoodCell = results.FirstGoodCellIndex;
            var lastGoodCell = results.LastGoodCellIndex;
            var validCellCount = 0;
            if (firstGoodCell >= 0)
            {
                // validCellCount is the span from first to last good cell, masked cells included.
                validCellCount = lastGoodCell - firstGoodCell + 1;
            }

            firstValidCellIndex = -1;
            lastValidCellIndex = -1;

            int cellCount = 0;
            double wMean = 0;

            if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
            {
                if ((extrapolation.EntireProfileTop == ProfileExtrapolation.ProfileRangeType.Full) ||
                    (extrapolation.CellsTop > validCellCount))
                {
                    cellCount = validCellCount;
                }
                else
                {
                    cellCount = validCellCount > extrapolation.CellsTop ? extrapolation.CellsTop : validCellCount;
                }

                wMean = GetCellRangeMeanDischargeAndVelocity(ref result, firstGoodCell, cellCount,
                    out firstValidCellIndex, out lastValidCellIndex, results.TopVelocityInMs, isStationary);
            }
            else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
            {
                if (extrapolation.EntireProfileBottom == ProfileExtrapolation.ProfileRangeType.Full)
                {
                    cellCount = validCellCount;
                }
                else if (extrapolation.EntireProfileBottom == ProfileExtrapolation.ProfileRangeType.NumberOfCells)
                {
                    cellCount = validCellCount > extrapolation.CellsBottom ? extrapolation.CellsBottom : validCellCount;
                }
                else if (extrapolation.EntireProfileBottom == ProfileExtrapolation.ProfileRangeType.Fraction &&
                         validCellCount > 0)
                {
                    var tCellRange = (result.WaterDepthInM - result.WaterDepthInM *
                                      (extrapolation.PercentageBottom / 100.0) - result.CellStartInM -
                                      result.CellSizeInM / 2.0) / result.CellSizeInM;

                    int start;

                    // The fractional start cell is rounded up unless it is within 0.0001 of a
                    // whole number.
                    if (Math.Abs((int)tCellRange - tCellRange) < 0.0001)
                    {
                        start = (int)tCellRange;
                    }
                    else
                    {
                        start = (int)tCellRange + 1;
                    }

                    if (start <= results.LastGoodCellIndex)
                    {
                        cellCount = results.LastGoodCellIndex - start + 1;
                    }
                    else
                    {
                        cellCount = 1;
                    }
                }

                // The bottom range ends at the last good cell and extends back cellCount cells.
                firstGoodCell = lastGoodCell - cellCount + 1;

                wMean = GetCellRangeMeanDischargeAndVelocity(ref result, firstGoodCell, cellCount,
                    out firstValidCellIndex, out lastValidCellIndex, results.BotVelocityInMs, isStationary);
            }

            return wMean;
        }

        /// <summary>
        /// Sums per-cell discharge, east and north velocity and normal velocity over the unmasked
        /// cells in range, skipping indices outside the mask. The discharge sum is divided by the
        /// span from the first to the last unmasked cell, so cells 3, 4 and 6 at 1 each give 3 / 4
        /// = 0.75. Velocities are divided by the unmasked count and written into meanVelocity. For
        /// stations the mean normal velocity is returned instead.
        /// </summary>
        private double GetCellRangeMeanDischargeAndVelocity(ref ProcessingResult result, int cellStart,
            int cellCount, out int firstValidCellIndex, out int lastValidCellIndex, double[] meanVelocity, bool isStationary)
        {
            var wMean = 0.0;

            firstValidCellIndex = -1;
            lastValidCellIndex = -1;

            meanVelocity[0] = 0.0;
            meanVelocity[1] = 0.0;

            var accVelocity = new double[2];
            double accNormalVelocity = 0;
            var validCellCount = 0;

            for (var cell = cellStart; cell < cellStart + cellCount; cell++)
            {
                if (cell < 0 || cell >= result.VelocityMask.Length)
                {
                    continue;
                }

                if (result.VelocityMask[cell] == 0)
                {
                    wMean += result.DischargeInCumecs[cell];

                    if (firstValidCellIndex < 0)
                    {
                        firstValidCellIndex = cell;
                    }

                    if (lastValidCellIndex < cell)
                    {
                        lastValidCellIndex = cell;
                    }

                    for (var component = 0; component < 2; component++)
                    {
                        accVelocity[component] += result.VelocityInMs[component][cell];
                    }

                    accNormalVelocity += result.NormalVelocity[cell];
                    validCellCount++;
                }
            }

            if (lastValidCellIndex >= 0)
            {
                wMean = wMean / (lastValidCellIndex - firstValidCellIndex + 1);
            }

            if (validCellCount > 0)
            {
                for (var component = 0; component < 2; component++)
                {
                    meanVelocity[component] = accVelocity[component] / validCellCount;
                }

                accNormalVelocity = accNormalVelocity / validCellCount;

                if (isStationary)
                {
                    wMean = accNormalVelocity;
                }
            }
            return wMean;
        }

        /// <summary>
        /// Returns discharge per unit height between two heights. With a coefficient it is
        /// coefficient × (zStart^p - zEnd^p) / (zStart - zEnd). With a zero coefficient the stored
        /// constant is returned. Heights closer than 0.0001 give 0.
        /// </summary>
        public double GetExtrapolatedDischargePerDepth(ProfileExtrapolation.ExtrapolationCoefficients coefficients,
            double zStart, double zEnd)
        {
            if (Math.Abs(zStart - zEnd) < 0.0001)
            {
                return 0.0;
            }

            if (Math.Abs(coefficients.Coefficient) > 0.0)
            {
                return coefficients.Coefficient *
                       (Math.Pow(zStart, coefficients.Power) -
                        Math.Pow(zEnd, coefficients.Power)) / (zStart - zEnd);
            }

            return coefficients.Constant;
        }

        private void AccumulateAverageSample(RiverMovingDischarge thisMoving, ref RiverMovingDischarge averageMoving, RiverAccumulator accumulator)
        {
            // Adds one sample into the average record through AccumulateResults, using the shared
            // accumulator's counts.
            var result = thisMoving.PResult;
            AccumulateResults(ref result, averageMoving.PResult, ref accumulator);
        }

        /// <summary>
        /// Adds a sample to a running average as new = (old × n + x) / (n + 1), so depths 4.0 then
        /// 5.0 average to 4.5. Samples with every cell masked are skipped, and so are samples whose
        /// cell size or start changed after the first. The track start comes from the first sample,
        /// the end and DMG from the latest, distances and elapsed time add up, and the boat
        /// velocity is averaged. Cells never averaged are masked afterwards.
        /// </summary>
        private void AccumulateResults(ref ProcessingResult thisResult, ProcessingResult averageResult, ref RiverAccumulator riverAccumulator)
        {
            if (thisResult.VelocityMask.All(v => v != 0))
            {
                return;
            }

            // Averaging cells of different sizes or starts would mix different depths, so once
            // depths exist such samples are rejected.
            if (riverAccumulator.DepthCount != 0 &&
                !(Math.Abs(averageResult.CellSizeInM - thisResult.CellSizeInM) < 0.0001 &&
                  Math.Abs(averageResult.CellStartInM - thisResult.CellStartInM) < 0.0001))
            {
                return;
            }

            averageResult.NumberOfBeams = thisResult.NumberOfBeams;
            averageResult.NumberOfCells = thisResult.NumberOfCells;
            averageResult.CellStartInM = thisResult.CellStartInM;
            averageResult.CellSizeInM = thisResult.CellSizeInM;
            averageResult.SensorDepthInM = thisResult.SensorDepthInM;
            averageResult.BlankingPlusPulseLengthInM = thisResult.BlankingPlusPulseLengthInM;
            averageResult.BtMinBeamDepthInM =
                (averageResult.BtMinBeamDepthInM * riverAccumulator.DepthCount + thisResult.BtMinBeamDepthInM) / (riverAccumulator.DepthCount + 1);
            averageResult.WaterDepthInM =
                (averageResult.WaterDepthInM * riverAccumulator.DepthCount + thisResult.WaterDepthInM) / (riverAccumulator.DepthCount + 1);
            riverAccumulator.DepthCount++;

            var sourceSpatial = thisResult.SpatialTrack;
            var destinationSpatial = averageResult.SpatialTrack;

            for (var component = 0; component < 2; component++)
            {
                if (riverAccumulator.SampleCount == 0)
                {
                    destinationSpatial.StartLocationInM[component] = sourceSpatial.StartLocationInM[component];
                }

                destinationSpatial.EndLocationInM[component] = sourceSpatial.EndLocationInM[component];
            }

            if (riverAccumulator.SampleCount == 0)
            {
                destinationSpatial.StartDistanceTravelledInM = sourceSpatial.StartDistanceTravelledInM;
                destinationSpatial.EndDistanceTravelledInM = sourceSpatial.EndDistanceTravelledInM;
                destinationSpatial.StartDmgInM = sourceSpatial.StartDmgInM;
                destinationSpatial.SystemTimeStampStart = sourceSpatial.SystemTimeStampStart;
                destinationSpatial.UtcStart = sourceSpatial.UtcStart;
                destinationSpatial.LatitudeStart = sourceSpatial.LatitudeStart;
                destinationSpatial.LongitudeStart = sourceSpatial.LongitudeStart;
            }
            else
            {
                destinationSpatial.EndDistanceTravelledInM +=
                    sourceSpatial.EndDistanceTravelledInM - sourceSpatial.StartDistanceTravelledInM;
            }

            destinationSpatial.DmgInM = sourceSpatial.DmgInM;
            destinationSpatial.SystemTimeStampEnd = sourceSpatial.SystemTimeStampEnd;
            destinationSpatial.UtcEnd = sourceSpatial.UtcEnd;
            destinationSpatial.LatitudeEnd = sourceSpatial.LatitudeEnd;
            destinationSpatial.LongitudeEnd = sourceSpatial.LongitudeEnd;
            destinationSpatial.ElapsedTimeInSec += sourceSpatial.ElapsedTimeInSec;

            for (var component = 0; component < 2; component++)
            {
                averageResult.SpatialTrack.VelocityInMs[component] =
                    (averageResult.SpatialTrack.VelocityInMs[component] * riverAccumulator.SampleCount + thisResult.SpatialTrack.VelocityInMs[component]) / (riverAccumulator.SampleCount + 1);
            }

            DoProfileAveraging(ref thisResult, ref averageResult, ref riverAccumulator);

            // The mask is rebuilt from the accumulator: a cell stays usable if any sample has
            // contributed a velocity to it.
            for (var i = 0; i < averageResult.VelocityMask.Length; i++)
            {
                averageResult.VelocityMask[i] = 0;
            }

            const int cellCount = 128;
            for (var cell = 0; cell < cellCount; cell++)
            {
                if (riverAccumulator.VelCellCount[cell] == 0)
                {
                    averageResult.VelocityMask[cell] = 1;
                }
            }

            riverAccumulator.SampleCount++;
            averageResult.SampleCount = riverAccumulator.SampleCount;
        }

        /// <summary>
        /// Adds one station sample into the station average; false means the sample was rejected
        /// and DoStationaryDischarge counts it.
        /// </summary>
        private bool AccumulateAverageStationSample(RiverMovingDischarge thisMoving, ref RiverMovingDischarge averageMoving, RiverAccumulator accumulator)
        {
            var thisResult = thisMoving.PResult;
            ProcessingResult averageResult = averageMoving.PResult;
            return AccumulateStationResults(ref thisResult, ref averageResult, ref accumulator);
        }

        /// <summary>
        /// Station running average. The first sample is always accepted. Later samples are rejected
        /// when the cell size or start changed by more than 0.0001, or when GetBottomRange found no
        /// depth source. Vertical-beam and bottom-track depths are averaged only when their flag is
        /// set, yet divided by the shared depth count.
        /// </summary>
        private bool AccumulateStationResults(ref ProcessingResult thisResult, ref ProcessingResult averageResult, ref RiverAccumulator riverAccumulator)
        {
            var doAverageSample = true;

            if (riverAccumulator.DepthCount > 0)
            {
                if (Math.Abs(averageResult.CellSizeInM - thisResult.CellSizeInM) > 0.0001 ||
                    Math.Abs(averageResult.CellStartInM - thisResult.CellStartInM) > 0.0001)
                {
                    doAverageSample = false;
                }
                else if (!_validVb && !_validBt && !_validUserDepth)
                {
                    doAverageSample = false;
                }
            }

            if (doAverageSample)
            {
                averageResult.NumberOfBeams = thisResult.NumberOfBeams;
                averageResult.NumberOfCells = thisResult.NumberOfCells;
                averageResult.CellStartInM = thisResult.CellStartInM;
                averageResult.CellSizeInM = thisResult.CellSizeInM;
                averageResult.SensorDepthInM = thisResult.SensorDepthInM;
                averageResult.BlankingPlusPulseLengthInM = thisResult.BlankingPlusPulseLengthInM;
                averageResult.BtMinBeamDepthInM =
                    (averageResult.BtMinBeamDepthInM * riverAccumulator.DepthCount + thisResult.BtMinBeamDepthInM) / (riverAccumulator.DepthCount + 1);
                averageResult.WaterDepthInM =
                    (averageResult.WaterDepthInM * riverAccumulator.DepthCount + thisResult.WaterDepthInM) / (riverAccumulator.DepthCount + 1);

                if (_validVb)
                {
                    averageResult.VbDepthInM =
                        (averageResult.VbDepthInM * riverAccumulator.DepthCount + thisResult.VbDepthInM) / (riverAccumulator.DepthCount + 1);
                }

                if (_validBt)
                {
                    averageResult.BtDepthInM =
                        (averageResult.BtDepthInM * riverAccumulator.DepthCount + thisResult.BtDepthInM) / (riverAccumulator.DepthCount + 1);
                }

                riverAccumulator.DepthCount++;

                DoProfileAveraging(ref thisResult, ref averageResult, ref riverAccumulator);

                for (var i = 0; i < averageResult.VelocityMask.Length; i++)
                {
                    averageResult.VelocityMask[i] = 0;
                }

                const int cellCount = 128;
                for (var cell = 0; cell < cellCount; cell++)
                {
                    if (riverAccumulator.VelCellCount[cell] == 0)
                    {
                        averageResult.VelocityMask[cell] = 1;
                    }
                }

                riverAccumulator.SampleCount++;
                averageResult.SampleCount = riverAccumulator.SampleCount;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Averages this sample's per-cell amplitude, velocity deviation and correlation into the
        /// average for every cell and beam, and velocity only for unmasked cells. Each quantity has
        /// its own per-cell count in the accumulator. An amplitude of exactly 32767.0 is set to 0
        /// in the sample's own array before averaging. The sample's cell and beam counts must fit
        /// the average's arrays.
        /// </summary>
        private void DoProfileAveraging(ref ProcessingResult thisResult, ref ProcessingResult averageResult, ref RiverAccumulator riverAccumulator)
        {
            int[] ampCellCount = riverAccumulator.AmpCellCount;
            double[][] differenceInAmplitude = thisResult.Amplitude;
            double[][] amplitude = averageResult.Amplitude;
            int[] velCellCount = riverAccumulator.VelCellCount;
            double[][] differenceInVelocity = thisResult.VelocityInMs;
            double[][] velocity = averageResult.VelocityInMs;
            int[] velocityStandardDeviationCellCount = riverAccumulator.VelStdCellCount;
            double[][] differenceInVelocityStandardDeviation = thisResult.VelocityStandardDeviation;
            double[][] velocityStandardDeviation = averageResult.VelocityStandardDeviation;
            int[] velocityCorrelationCellCount = riverAccumulator.VelCorCellCount;
            double[][] differenceInVelocityCorrelation = thisResult.VelocityCorrelation;
            double[][] velocityCorrelation = averageResult.VelocityCorrelation;
            byte[] velocityMask = thisResult.VelocityMask;
            var cell_count = thisResult.NumberOfCells;

            for (var cell = 0; cell < cell_count; cell++)
            {
                for (var beam = 0; beam < thisResult.NumberOfBeams; beam++)
                {
                    if (differenceInAmplitude[beam][cell] == 32767.0)
                    {
                        differenceInAmplitude[beam][cell] = 0.0;
                    }

                    amplitude[beam][cell] = (amplitude[beam][cell] * ampCellCount[cell] + differenceInAmplitude[beam][cell]) /
                                          (ampCellCount[cell] + 1);
                    velocityStandardDeviation[beam][cell] = (velocityStandardDeviation[beam][cell] *
                                                           velocityStandardDeviationCellCount[cell] + differenceInVelocityStandardDeviation[beam][cell]) /
                                                          (velocityStandardDeviationCellCount[cell] + 1);
                    velocityCorrelation[beam][cell] = (velocityCorrelation[beam][cell] *
                                                     velocityCorrelationCellCount[cell] + differenceInVelocityCorrelation[beam][cell]) /
                                                    (velocityCorrelationCellCount[cell] + 1);
                }

                ampCellCount[cell]++;
                velocityStandardDeviationCellCount[cell]++;
                velocityCorrelationCellCount[cell]++;

                if (velocityMask[cell] == 0)
                {
                    for (var beam = 0; beam < thisResult.NumberOfBeams; beam++)
                    {
                        velocity[beam][cell] =
                            (velocity[beam][cell] * velCellCount[cell] + differenceInVelocity[beam][cell]) / (velCellCount[cell] + 1);
                    }
                    velCellCount[cell]++;
                }
            }
        }

        /// <summary>
        /// Stores water speed, boat speed and their ratio, for example boat 1.5 m/s over water 0.5
        /// m/s gives 3. A zero water speed gives ratio 0. The slots with index 1 of the Rotated
        /// velocity fields receive layer speeds here, not rotated components. Nothing is done when
        /// prState.Process is 0.
        /// </summary>
        private void ComputeTransectDischarge(ref ProcessRiverState prState, ProcessingResult result)
        {
            if (prState.Process == 0)
            {
                return;
            }

            var thisSpatialResults = result.SpatialTrack;
            var results = result.Extrapolation;
            var thisDischarge = result.Discharge;

            var boatVelocity = thisSpatialResults.VelocityInMs;
            var waterSpeed = Math.Sqrt(results.MeanVelocityInMs[0] * results.MeanVelocityInMs[0] +
                                       results.MeanVelocityInMs[1] * results.MeanVelocityInMs[1]);

            var boatSpeed = Math.Sqrt(boatVelocity[0] * boatVelocity[0] + boatVelocity[1] * boatVelocity[1]);

            thisDischarge.WaterSpeedInMs = waterSpeed;
            thisDischarge.BoatSpeedInMs = boatSpeed;

            if (Math.Abs(waterSpeed) > 0.0)
            {
                result.Quality.BoatWaterSpeedRatio = boatSpeed / waterSpeed;
            }
            else
            {
                result.Quality.BoatWaterSpeedRatio = (double)0;
            }

            thisDischarge.RotatedTopVelocityInMs[1] =
                Math.Sqrt(results.TopVelocityInMs[0] * results.TopVelocityInMs[0] +
                          results.TopVelocityInMs[1] * results.TopVelocityInMs[1]);

            thisDischarge.RotatedMidVelocityInMs[1] =
                Math.Sqrt(results.MidVelocityInMs[0] * results.MidVelocityInMs[0] +
                          results.MidVelocityInMs[1] * results.MidVelocityInMs[1]);

            thisDischarge.RotatedBotVelocityInMs[1] =
                Math.Sqrt(results.BotVelocityInMs[0] * results.BotVelocityInMs[0] +
                          results.BotVelocityInMs[1] * results.BotVelocityInMs[1]);

            thisDischarge.RotatedMeanVelocityInMs[1] =
                Math.Sqrt(results.MeanVelocityInMs[0] * results.MeanVelocityInMs[0] +
                          results.MeanVelocityInMs[1] * results.MeanVelocityInMs[1]);
        }

        /// <summary>
        /// Computes one edge's discharge from the stored start or end average. The edge side is
        /// StartEdge for type 2 and the opposite side for type 4. The average's mean velocity is
        /// rotated to the direction from the track origin to the current end, and its normal part
        /// times distance, depth and the bank sign gives a base value. Vertical edges multiply it
        /// by the exponential factor, about 0.956 for distance 2 and depth 1. Sloped edges use the
        /// user coefficient, and other methods the user's estimate. Edge area is added to the
        /// sample's area.
        /// </summary>
        private void ComputeEdgeDischarge(long edgeType, ref ProcessRiverSample prSample, RiverUserSetup userSetup)
        {
            var edge = edgeType == 2 ? userSetup.StartEdge : userSetup.StartEdge > 0 ? 0 : 1;
            RiverMovingDischarge averageMoving = edgeType == 2 ? prSample.AverageMovingStart : prSample.AverageMovingEnd;

            var normalFlow = prSample.ThisMoving.PResult.AccumulatedDischarge;
            var results = averageMoving.PResult;
            if (results == null)
            {
                return;
            }

            var results2 = results.Discharge;
            var results3 = results.Extrapolation;

            double distance;
            double coefficient;
            double estimatedQ;
            int edgeTyp;

            // Side 1 uses the second bank's distance, coefficient, estimate and method; side 0
            // uses the first bank's.
            if (edge > 0)
            {
                distance = userSetup.DistanceToBank2;
                coefficient = userSetup.UserEdgeCoefficient2;
                estimatedQ = userSetup.EstimatedQ2;
                edgeTyp = userSetup.Method2;
            }
            else
            {
                distance = userSetup.DistanceToBank1;
                coefficient = userSetup.UserEdgeCoefficient1;
                estimatedQ = userSetup.EstimatedQ1;
                edgeTyp = userSetup.Method1;
            }

            var sign = userSetup.StartEdge == 0 ? 1 : -1;

            var spatial = prSample.ThisMoving.PResult.SpatialTrack;
            var angle = Math.Atan2(spatial.EndLocationInM[1], spatial.EndLocationInM[0]);
            results2.RotatedMeanVelocityInMs[0] =
                results3.MeanVelocityInMs[0] * Math.Cos(angle) +
                results3.MeanVelocityInMs[1] * Math.Sin(angle);

            results2.RotatedMeanVelocityInMs[1] =
                -results3.MeanVelocityInMs[0] * Math.Sin(angle) +
                results3.MeanVelocityInMs[1] * Math.Cos(angle);

            var quantity = sign * distance * results.WaterDepthInM * results2.RotatedMeanVelocityInMs[1];
            double discharge;

            if (edgeTyp == (int)EdgeComputation.EdgeComputationVertical)
            {
                if (results.WaterDepthInM > 0.0 && distance > 0.0)
                {
                    // The factor approaches (1 - 0.0875 × depth / distance) for wide edges, since
                    // q falls towards 0.
                    var q = Math.Exp(-4 * distance / results.WaterDepthInM);
                    discharge = quantity * (1.0 - 0.0875 * results.WaterDepthInM / distance * (1.0 - q)) / (1.0 - 0.35 * q);
                }
                else
                {
                    discharge = 0.0;
                }

                normalFlow.AreaInM3 += distance * results.WaterDepthInM;
            }
            else if (edgeTyp == (int)EdgeComputation.EdgeComputationSloped)
            {
                discharge = quantity * coefficient;
                normalFlow.AreaInM3 += distance * results.WaterDepthInM * 0.5;
            }
            else
            {
                discharge = estimatedQ;
                normalFlow.AreaInM3 += 0.0;
            }

            // Side 0 is written to LeftInCms, any other side to RightInCms.
            if (edge == 0)
            {
                prSample.ThisMoving.PResult.Discharge.LeftInCms = discharge;
            }
            else
            {
                prSample.ThisMoving.PResult.Discharge.RightInCms = discharge;
            }
        }

        /// <summary>
        /// Builds this sample's running totals from the last sample's totals plus this sample's
        /// discharge. Top, measured and bottom discharges add up, while edge discharges replace the
        /// old ones. A discharge-weighted mean flow vector gives the flow angle, with north flow
        /// giving 0 degrees. Area is this sample's edge area plus the swept depth-area components
        /// projected across the flow; with a 0-degree angle only the east component counts.
        /// </summary>
        private void UpdateAccumulatedDischarge(ref ProcessRiverSample prSample)
        {
            var thisTotalResults = prSample.ThisMoving.PResult.AccumulatedDischarge;

            DischargeResults lastTotalResults = null;

            if (prSample.LastMoving != null)
            {
                lastTotalResults = prSample.LastMoving.PResult.AccumulatedDischarge;
            }

            var thisResult = prSample.ThisMoving.PResult.Extrapolation;
            var thisDischarge = prSample.ThisMoving.PResult.Discharge;

            // This is the edge area that ComputeEdgeDischarge just added; it is put back after the
            // copy below.
            var prevArea = thisTotalResults.AreaInM3;

            if (lastTotalResults != null)
            {
                thisTotalResults.AreaInM3 = lastTotalResults.AreaInM3;
                thisTotalResults.AreaComponents[0] = lastTotalResults.AreaComponents[0];
                thisTotalResults.AreaComponents[1] = lastTotalResults.AreaComponents[1];
                thisTotalResults.TopInCms = lastTotalResults.TopInCms;
                thisTotalResults.MidInCms = lastTotalResults.MidInCms;
                thisTotalResults.BotInCms = lastTotalResults.BotInCms;
                thisTotalResults.TotalInCms = lastTotalResults.TotalInCms;
                thisTotalResults.LeftInCms = lastTotalResults.LeftInCms;
                thisTotalResults.RightInCms = lastTotalResults.RightInCms;
                thisTotalResults.RotatedMeanVelocityInMs[0] = lastTotalResults.RotatedMeanVelocityInMs[0];
                thisTotalResults.RotatedMeanVelocityInMs[1] = lastTotalResults.RotatedMeanVelocityInMs[1];
                thisTotalResults.RotatedTopVelocityInMs[0] = lastTotalResults.RotatedTopVelocityInMs[0];
                thisTotalResults.RotatedTopVelocityInMs[1] = lastTotalResults.RotatedTopVelocityInMs[1];
                thisTotalResults.RotatedMidVelocityInMs[0] = lastTotalResults.RotatedMidVelocityInMs[0];
                thisTotalResults.RotatedMidVelocityInMs[1] = lastTotalResults.RotatedMidVelocityInMs[1];
                thisTotalResults.RotatedBotVelocityInMs[0] = lastTotalResults.RotatedBotVelocityInMs[0];
                thisTotalResults.RotatedBotVelocityInMs[1] = lastTotalResults.RotatedBotVelocityInMs[1];
                thisTotalResults.BoatSpeedInMs = lastTotalResults.BoatSpeedInMs;
                thisTotalResults.WaterSpeedInMs = lastTotalResults.WaterSpeedInMs;
                thisTotalResults.MeanFlowVelocityInMs[0] = lastTotalResults.MeanFlowVelocityInMs[0];
                thisTotalResults.MeanFlowVelocityInMs[1] = lastTotalResults.MeanFlowVelocityInMs[1];
                thisTotalResults.MeanFlowAngleInDeg = lastTotalResults.MeanFlowAngleInDeg;
            }
            else
            {
                thisTotalResults.Reset();
            }

            thisTotalResults.AreaInM3 = prevArea;

            thisTotalResults.LeftInCms = thisDischarge.LeftInCms;
            thisTotalResults.RightInCms = thisDischarge.RightInCms;
            thisTotalResults.TopInCms += thisDischarge.TopInCms;
            thisTotalResults.MidInCms += thisDischarge.MidInCms;
            thisTotalResults.BotInCms += thisDischarge.BotInCms;

            for (var i = 0; i < 2; i++)
            {
                thisTotalResults.MeanFlowVelocityInMs[i] +=
                    ((thisDischarge.TopInCms + thisDischarge.MidInCms + thisDischarge.BotInCms) * thisResult.MeanVelocityInMs[i]);
            }

            thisTotalResults.MeanFlowAngleInDeg = RiverProcessor.Rad2Deg *
                    Math.Atan2(thisTotalResults.MeanFlowVelocityInMs[1], thisTotalResults.MeanFlowVelocityInMs[0]) - 90;

            var thisSpatial = prSample.ThisMoving.PResult.SpatialTrack;

            thisTotalResults.AreaComponents[0] +=
                (thisSpatial.VelocityInMs[0] * thisSpatial.ElapsedTimeInSec * prSample.ThisMoving.PResult.WaterDepthInM);

            thisTotalResults.AreaComponents[1] +=
                (thisSpatial.VelocityInMs[1] * thisSpatial.ElapsedTimeInSec * prSample.ThisMoving.PResult.WaterDepthInM);

            // The area components hold the whole swept area so far, so the total area is
            // recomputed on every sample rather than added to the last sample's area.
            thisTotalResults.AreaInM3 +=
                Math.Abs(Math.Sin(RiverProcessor.Deg2Rad * (thisTotalResults.MeanFlowAngleInDeg + 90)) *
                         thisTotalResults.AreaComponents[0]);

            thisTotalResults.AreaInM3 +=
                Math.Abs(Math.Cos(RiverProcessor.Deg2Rad * (thisTotalResults.MeanFlowAngleInDeg + 90)) *
                         thisTotalResults.AreaComponents[1]);

            thisTotalResults.TotalInCms = thisTotalResults.LeftInCms + thisTotalResults.RightInCms + thisTotalResults.TopInCms + thisTotalResults.MidInCms + thisTotalResults.BotInCms;
        }

        /// <summary>
        /// Public entry point for one moving-boat sample. The sample's GPS summary is copied into
        /// ThisRiverGps, the raw-position snapshots are preset to -1 and DoDischarge runs. Any
        /// snapshot that ProcessGpsGga changed is then written back, so the stored GPS records keep
        /// the raw antenna positions. ThisRiverGps and LastRiverGps must persist between calls,
        /// since the next sample reads the last end position.
        /// </summary>
        public void ProcessRiverData(ref ProcessRiverState prState, ref ProcessRiverSample prSample,
            RiverUserSetup userSetup, RiverProfileScreen riverProfileScreen, RiverExtrapolationSetup extrapolationSetup,
            RiverSystem riverSystem, bool useBottomTrack, int disableBeamIndex)
        {
            if (prSample.ThisRiverAll?.Gps != null)
            {
                prSample.ThisRiverGps.StartSatelliteTime = prSample.ThisRiverAll.Gps.StartSatelliteTime;
                prSample.ThisRiverGps.EndSatelliteTime = prSample.ThisRiverAll.Gps.EndSatelliteTime;
                prSample.ThisRiverGps.StartLatitude = prSample.ThisRiverAll.Gps.StartLatitude;
                prSample.ThisRiverGps.EndLatitude = prSample.ThisRiverAll.Gps.EndLatitude;
                prSample.ThisRiverGps.StartLongitude = prSample.ThisRiverAll.Gps.StartLongitude;
                prSample.ThisRiverGps.EndLongitude = prSample.ThisRiverAll.Gps.EndLongitude;
            }

            _dThisGpsLatitudeStart = -1;
            _dThisGpsLongitudeStart = -1;
            _dThisGpsLatitudeEnd = -1;
            _dThisGpsLongitudeEnd = -1;
            _dLastGpsLatitudeEnd = -1;
            _dLastGpsLongitudeEnd = -1;
            DoDischarge(ref prState, ref prSample, userSetup, riverProfileScreen,
                extrapolationSetup, riverSystem, useBottomTrack, disableBeamIndex);

            if (prSample.ThisRiverAll != null)
            {
                if (Math.Abs(_dThisGpsLatitudeStart - (-1)) > 0)
                {
                    prSample.ThisRiverGps.StartLatitude = _dThisGpsLatitudeStart;
                }

                if (Math.Abs(_dThisGpsLongitudeStart - (-1)) > 0)
                {
                    prSample.ThisRiverGps.StartLongitude = _dThisGpsLongitudeStart;
                }

                if (Math.Abs(_dThisGpsLatitudeEnd - (-1)) > 0)
                {
                    prSample.ThisRiverGps.EndLatitude = _dThisGpsLatitudeEnd;
                }

                if (Math.Abs(_dThisGpsLongitudeEnd - (-1)) > 0)
                {
                    prSample.ThisRiverGps.EndLongitude = _dThisGpsLongitudeEnd;
                }
            }

            if (prSample.LastRiverAll != null)
            {
                if (Math.Abs(_dLastGpsLatitudeEnd - (-1)) > 0)
                {
                    prSample.LastRiverGps.EndLatitude = _dLastGpsLatitudeEnd;
                }

                if (Math.Abs(_dLastGpsLongitudeEnd - (-1)) > 0)
                {
                    prSample.LastRiverGps.EndLongitude = _dLastGpsLongitudeEnd;
                }
            }
        }

        //This method process river data for stationary river. Because some features in processRiverData is not applicable to stationary, a new method is realized. 
        public void ProcessStationaryRiverData(ref ProcessRiverState prState,
            ref ProcessRiverSample prSample,
            RiverUserSetup userSetup,
            RiverProfileScreen riverProfileScreen,
            RiverExtrapolationSetup extrapolationSetup,
            RiverSystem riverSystem,
            List<StationTable> stationTable,
            int currentStationIndex,
             bool firstStationSample)
        {
            // Nothing here snapshots or restores GPS positions. All results go to the
            // station-table entry chosen by currentStationIndex and to the sample's station
            // average.
            DoStationaryDischarge(ref prSample, userSetup, riverProfileScreen,
                extrapolationSetup, riverSystem, stationTable, currentStationIndex, firstStationSample);
        }

        /// <summary>
        /// Sets the factor applied to every range and velocity: the chosen sound speed divided by
        /// the instrument's, so 1500 over 1480 m/s gives about 1.0135. With no overrides and
        /// salinity matching within 0.01 the factor is 1. A sound-speed override wins. Otherwise
        /// speed is computed from the setup salinity, the override or measured temperature, and a
        /// fixed third argument of 10. A result within 0.001 of the received speed also gives 1.
        /// </summary>
        private void UpdateSpeedOfSoundCorrection(ProcessRiverSample prSample, RiverUserSetup userSetup)
        {
            if (double.IsNaN(userSetup.SoundSpeedOverride) && double.IsNaN(userSetup.TemperatureOverride) &&
                GlobalUtilities.DoublesAreAlmostEqual(prSample.ThisRiverAll.Sensors.Salinity, userSetup.Salinity, 1e-2))
            {
                prSample.SoundSpeedCorrection = 1;
                return;
            }

            var rcvSs = prSample.ThisRiverAll.Sensors.SoundSpeed;
            double selectedSs;

            if (!double.IsNaN(userSetup.SoundSpeedOverride))
            {
                selectedSs = userSetup.SoundSpeedOverride;
            }
            else
            {
                var waterTemperature = double.IsNaN(userSetup.TemperatureOverride) ? prSample.ThisRiverAll.Sensors.Temperature : userSetup.TemperatureOverride;
                selectedSs = SoundSpeedCalculations.GetSoundSpeedPressure(userSetup.Salinity, waterTemperature, 10);
            }

            if (GlobalUtilities.DoublesAreAlmostEqual(selectedSs, rcvSs, 1e-3))
            {
                prSample.SoundSpeedCorrection = 1;
                return;
            }

            prSample.SoundSpeedCorrection = selectedSs / rcvSs;
        }
    }
}
