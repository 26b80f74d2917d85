/*
 * Derives moving-bed statistics from a sequence of moving-boat transect samples and uses a
 * moving-bed velocity to rescale measured discharge. Only samples whose StepType is
 * MovingBoatTransect contribute; all other samples are skipped. GetMovingBedVelocity and
 * CalculateMovingBedStatisticalParameters store their results in the read-only properties,
 * overwriting them on each call and zeroing them through ResetData when no usable transect sample
 * is found. GetCorrectedTotalDischarge is static and keeps no state: it builds a discharge ratio
 * from near-bed velocities, which are extrapolated from the last two unmasked cells of each
 * sample's good range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Framework.Calculations
{
    public class LoopMethod
    {
        /// <summary>
        /// DmgInM of the last transect sample that has a processing result; either instance method
        /// sets it.
        /// </summary>
        public double Dmg { get; private set; }
        /// <summary>
        /// SampleNumber minus one of the last transect sample; it divides Dmg to give a boat speed
        /// and scales CompassError.
        /// </summary>
        public double LoopTime { get; private set; }
        /// <summary>
        /// Bearing in degrees from 0 to 360, measured from north toward east, of the last sample's
        /// end location; for example an end location of east 3, north -3 gives 135.
        /// </summary>
        public double MbDir { get; private set; }
        /// <summary>
        /// Bearing of the flux-weighted mean water velocity over all cells, in the same 0 to 360
        /// convention as MbDir.
        /// </summary>
        public double FlowDir { get; private set; }
        /// <summary>
        /// Ratio of Dmg / LoopTime to FlowSpeed, not multiplied by 100, and forced to zero when
        /// that boat speed is below 0.012.
        /// </summary>
        public double PercentQError { get; private set; }
        public double FlowSpeed { get; private set; }
        /// <summary>
        /// Fraction from 0 to 1 of the bottom-velocity values flagged as bad.
        /// </summary>
        public double PercentBadBt { get; private set; }
        /// <summary>
        /// Absolute difference of the mean flow directions before and after the split sample, not
        /// wrapped into 0 to 180.
        /// </summary>
        public double DiffFlowDir { get; private set; }
        public double CompassError { get; private set; }
        /// <summary>
        /// Sum of the two parts' directional spreads, in degrees.
        /// </summary>
        public double Uncertainty { get; private set; }
        /// <summary>
        /// Set when more than nine consecutive bottom-velocity values are flagged bad; ResetData
        /// leaves it unchanged.
        /// </summary>
        public bool BtError { get; private set; }

        /// <summary>
        /// Returns Dmg divided by the last transect sample's SampleNumber minus one: a DmgInM of 12
        /// with SampleNumber 121 gives 12 / 120 = 0.1. Returns 0 for null or empty input, for no
        /// result, and, without resetting, when that count is not positive.
        /// </summary>
        public double GetMovingBedVelocity(RiverData[] riverDataSamples)
        {
            double mbv = 0;
            if (riverDataSamples == null) return mbv;
            int nSamples = riverDataSamples.Length;

            if (nSamples == 0) return mbv;

            double totalSampleNumber = 0;
            List<double> spatialTrack = new List<double>();
            spatialTrack.Clear();

            for (int i = 0; i < nSamples; ++i)
            {
                RiverData riverDatum = riverDataSamples[i];
                if (riverDatum.StepType == ProcessRiverState.MovingBoatStepType.MovingBoatTransect)
                {
                    ProcessingResult processingResult = riverDatum.RiverMoving.PResult;
                    if (processingResult != null)
                    {
                        spatialTrack.Add(processingResult.SpatialTrack.DmgInM);
                    }
                    // Taken from every transect sample, even one without a result, so the last
                    // transect sample sets it while Dmg comes from the last sample that had a
                    // result.
                    totalSampleNumber = riverDatum.RawDataSample.SampleNumber - 1;
                }
            }

            if (spatialTrack.Count == 0)
            {
                // Zeroes the stored statistics so values from an earlier call are not reported.
                ResetData();
                return mbv;
            }

            Dmg = spatialTrack[spatialTrack.Count - 1];
            if (totalSampleNumber > 0)
            {
                mbv = Dmg / totalSampleNumber;
            }
            spatialTrack.Clear();
            return mbv;
        }

        public void CalculateMovingBedStatisticalParameters(RiverData[] riverDataSamples, RiverUserSetup userSetup)
        {
            if (riverDataSamples == null) return;
            int nSamples = riverDataSamples.Length;

            if (nSamples == 0) return;

            // Per-cell lists are flat across samples, in sample order; sampleNumbersDdot holds
            // each sample's cell count so later steps can tell which flat entries belong to which
            // samples.
            List<double> velocityIntegrals = new List<double>();
            List<double> weightSubset = new List<double>();
            List<double> velocityEIntegrals = new List<double>();
            List<double> velocityNIntegrals = new List<double>();
            List<double> bottomVelocityE = new List<double>();
            List<double> spatialTrackDmgList = new List<double>();
            List<double> spatialTrackDeList = new List<double>();
            List<double> spatialTrackDnList = new List<double>();
            List<double> spatialTrackDdotList = new List<double>();
            List<double> numeratorSubset = new List<double>();
            List<double> denominatorSubset = new List<double>();
            List<double> velocityIntegralsQ = new List<double>();
            List<double> velocityIntegralsNW = new List<double>();
            List<double> velocityEWIntegrals = new List<double>();
            List<double> velocityNWIntegrals = new List<double>();
            List<double> velocityIntegralsE = new List<double>();
            List<double> velocityIntegralsN = new List<double>();
            List<double> wncAngles = new List<double>();
            List<int> sampleNumbersDdot = new List<int>();
            List<int> sampleNumbers = new List<int>();

            const double rad2Deg = 57.29564553093965;

            // save the velocity integrals to calculate standard error
            for (int k = 0; k < nSamples; ++k)
            {
                RiverData sample = riverDataSamples[k];
                // Every transect sample is dereferenced for RiverMoving.PResult here, so each must
                // carry a processing result.
                if (sample.StepType == ProcessRiverState.MovingBoatStepType.MovingBoatTransect)
                {
                    ProcessingResult pResult = sample.RiverMoving.PResult;
                    ProfileExtrapolation.Results extrap = pResult.Extrapolation;
                    SpatialResults pSpatialTrack = pResult.SpatialTrack;

                    // various numbers to control the cell number
                    // the beginning and ending index
                    int firstGoodCellIndex = extrap.FirstGoodCellIndex;
                    // the number of good cells counted
                    int nCells = extrap.LastGoodCellIndex - extrap.FirstGoodCellIndex + 1;
                    double velocityIntegral = 0;
                    double velocityIntegralE = 0;
                    double velocityIntegralN = 0;
                    double velocityIntegralNW = 0;
                    double velocityIntegralNWE = 0;
                    double velocityIntegralNWN = 0;
                    int sampleNumberDdot = 0;
                    double edgeCoeff = userSetup.StartEdge == 0 ? 1 : -1;

                    if (firstGoodCellIndex != -1)
                    {
                        for (int i = firstGoodCellIndex; i < firstGoodCellIndex + nCells; ++i)
                        {
                            if (pResult.VelocityMask[i] == 0)
                            {
                                // Cell weight: the cross product of the cell's water velocity with
                                // the negated track velocity, times cell size and elapsed time,
                                // taken as a magnitude; ComputeQmcRatio uses the same product with
                                // its sign.
                                double velocityIntegralsSub = Math.Abs(edgeCoeff * pResult.CellSizeInM * pResult.SpatialTrack.ElapsedTimeInSec * (pResult.VelocityInMs[0][i] * (pSpatialTrack.VelocityInMs[1] * -1) - pResult.VelocityInMs[1][i] * (pSpatialTrack.VelocityInMs[0] * -1)));
                                double velocityEIntegral = pResult.VelocityInMs[0][i];
                                double velocityNIntegral = pResult.VelocityInMs[1][i];
                                // A second weight using only the track speed, so cells weigh by
                                // time and cell size regardless of flow direction; these weights
                                // feed FlowSpeed.
                                double velocityIntegralsNWSub = Math.Abs(edgeCoeff * pResult.CellSizeInM * pResult.SpatialTrack.ElapsedTimeInSec * Math.Sqrt(Math.Pow(pSpatialTrack.VelocityInMs[1] * -1, 2) + Math.Pow((pSpatialTrack.VelocityInMs[0] * -1), 2)));

                                velocityIntegral += velocityIntegralsSub;
                                velocityIntegralNW += velocityIntegralsNWSub;
                                velocityIntegralE += pResult.VelocityInMs[0][i] * velocityIntegralsSub;
                                velocityIntegralN += pResult.VelocityInMs[1][i] * velocityIntegralsSub;
                                velocityIntegralNWE += pResult.VelocityInMs[0][i] * velocityIntegralsNWSub;
                                velocityIntegralNWN += pResult.VelocityInMs[1][i] * velocityIntegralsNWSub;
                                sampleNumberDdot++;

                                velocityIntegrals.Add(velocityIntegralsSub);
                                velocityEIntegrals.Add(velocityEIntegral);
                                velocityNIntegrals.Add(velocityNIntegral);
                            }
                        }
                    }
                    // One entry per transect sample, zero when no cell passed the mask, keeping
                    // all per-sample lists aligned by index.
                    sampleNumbersDdot.Add(sampleNumberDdot);

                    velocityIntegralsQ.Add(velocityIntegral);
                    velocityIntegralsNW.Add(velocityIntegralNW);
                    // velocityEWIntegrals gets flux-weighted east and velocityNWIntegrals
                    // flux-weighted north; velocityIntegralsE and velocityIntegralsN get the
                    // components weighted by track speed.
                    velocityEWIntegrals.Add(velocityIntegralE);
                    velocityNWIntegrals.Add(velocityIntegralN);
                    velocityIntegralsE.Add(velocityIntegralNWE);
                    velocityIntegralsN.Add(velocityIntegralNWN);

                    // Only component 0 of the bottom velocity for the chosen coordinate system,
                    // negated, is checked for bad bottom tracking.
                    bottomVelocityE.Add(sample.RiverMoving.BottomVelocity[(int)userSetup.CoordinateSystem, 0] * -1);

                    spatialTrackDmgList.Add(pResult.SpatialTrack.DmgInM);
                    spatialTrackDeList.Add(pResult.SpatialTrack.EndLocationInM[0]);
                    spatialTrackDnList.Add(pResult.SpatialTrack.EndLocationInM[1]);

                    // Overwritten by each transect sample, so the last one wins.
                    LoopTime = sample.RawDataSample.SampleNumber - 1;
                }
            }

            if (spatialTrackDmgList.Count == 0)
            {
                ResetData();
                return;
            }

            Dmg = spatialTrackDmgList.Last();
            MbDir = Math.Atan2(spatialTrackDeList.Last(), spatialTrackDnList.Last()) * rad2Deg;
            if (MbDir < 0) MbDir += 360;
            double dTotalEEnd = spatialTrackDeList.Last() - spatialTrackDeList[0];
            double dTotalNEnd = spatialTrackDnList.Last() - spatialTrackDnList[0];

            // Perpendicular distance of each sample's displacement from the chord between the
            // first and last end locations; the vertical parts are 0, so only the third cross term
            // counts. Example: chord east 10, north 0 and point east 4, north 3 give |10*3 - 0*4|
            // / 10 = 3.
            for (int i = 0; i < spatialTrackDeList.Count; ++i)
            {
                double dTotalENSub = spatialTrackDeList[i] - spatialTrackDeList[0];
                double dTotalNNSub = spatialTrackDnList[i] - spatialTrackDnList[0];
                double mbAngleCross1 = dTotalNEnd * 0 - 0 * dTotalNNSub;
                double mbAngleCross2 = 0 * dTotalENSub - dTotalEEnd * 0;
                double mbAngleCross3 = dTotalEEnd * dTotalNNSub - dTotalNEnd * dTotalENSub;
                double mbAngleTraveled = Math.Sqrt(Math.Pow(mbAngleCross1, 2) + Math.Pow(mbAngleCross2, 2) + Math.Pow(mbAngleCross3, 2)) / Math.Sqrt(Math.Pow(dTotalEEnd, 2) + Math.Pow(dTotalNEnd, 2) + Math.Pow(0, 2));
                spatialTrackDdotList.Add(mbAngleTraveled);
            }

            // check for bad BT
            double countBadBt = 0;
            int countBlank = 0;
            BtError = false;
            for (int i = 0; i < bottomVelocityE.Count; ++i)
            {
                // The first value is compared with zero, later ones with their predecessor; a
                // value is bad if it changed by less than 1e-5 or is nearly zero. A value held for
                // eleven readings after a different one makes ten bad in a row and sets BtError.
                double btDiff = i == 0 ? Math.Abs(bottomVelocityE[0]) : Math.Abs(bottomVelocityE[i] - bottomVelocityE[i - 1]);
                if (btDiff < 0.00001 || Math.Abs(bottomVelocityE[i]) < 0.00000001)
                {
                    countBadBt++;
                    countBlank++;
                    // more than a second of bad BT (if >10 0 0 0 ...)
                    if (countBlank > 9) BtError = true;
                }
                else
                    countBlank = 0;
            }
            // 3 bad values out of 60 give 0.05.
            PercentBadBt = countBadBt / bottomVelocityE.Count;

            double velocityIntegralsTotal = velocityIntegralsQ.Sum();
            double velocityIntegralsNWTotal = velocityIntegralsNW.Sum();
            double velocityEWTotal = velocityEWIntegrals.Sum();
            double velocityNWTotal = velocityNWIntegrals.Sum();
            double velocityIntegralsETotal = velocityIntegralsE.Sum();
            double velocityIntegralsNTotal = velocityIntegralsN.Sum();

            // wmean holds the flux-weighted mean east component and emean the north one;
            // atan2(east, north) yields a bearing from north.
            double wmean = velocityEWTotal / velocityIntegralsTotal;
            double emean = velocityNWTotal / velocityIntegralsTotal;

            FlowDir = Math.Atan2(wmean, emean) * rad2Deg;
            if (FlowDir < 0) FlowDir += 360;

            // Same means with the track-speed weights, whose magnitude becomes FlowSpeed.
            wmean = velocityIntegralsETotal / velocityIntegralsNWTotal;
            emean = velocityIntegralsNTotal / velocityIntegralsNWTotal;

            FlowSpeed = Math.Sqrt(Math.Pow(wmean, 2) + Math.Pow(emean, 2));
            double boatSpeed = 0.0;
            if (LoopTime > 0.0) boatSpeed = Dmg / LoopTime;
            // Example: Dmg 24 and LoopTime 600 give 0.04, and with FlowSpeed 0.8 the ratio is
            // 0.05.
            PercentQError = boatSpeed / FlowSpeed;
            if (boatSpeed < 0.012) PercentQError = 0.0;

            // standard error:
            double maxDdot = spatialTrackDdotList.Max();
            // nSamplesMax is one plus the index of the last sample whose chord distance equals the
            // maximum within 1e-8; samples before it form the first part, the rest the second.
            // Distances 0, 2, 5, 3, 0 give 3.
            int nSamplesMax = 0;
            for (int i = 0; i < spatialTrackDdotList.Count; ++i)
            {
                if (Math.Abs(maxDdot - spatialTrackDdotList[i]) < 0.00000001) nSamplesMax = i + 1;
            }

            for (int i = 0; i < nSamplesMax; ++i)
            {
                numeratorSubset.Add(velocityEWIntegrals[i]);
                denominatorSubset.Add(velocityIntegralsQ[i]);
                sampleNumbers.Add(sampleNumbersDdot[i]);
            }

            // Flux-weighted mean east component over the first part only.
            wmean = numeratorSubset.Sum() / denominatorSubset.Sum();

            numeratorSubset.Clear();
            denominatorSubset.Clear();
            sampleNumbers.Clear();

            for (int i = 0; i < nSamplesMax; ++i)
            {
                numeratorSubset.Add(velocityNWIntegrals[i]);
                denominatorSubset.Add(velocityIntegralsQ[i]);
                sampleNumbers.Add(sampleNumbersDdot[i]);
            }

            emean = numeratorSubset.Sum() / denominatorSubset.Sum();

            double dir1 = Math.Atan2(wmean, emean) * rad2Deg;
            // m1 sums the first part's cell counts; since per-cell lists are in sample order,
            // their first m1 entries are exactly that part's cells.
            int m1 = sampleNumbers.Sum();
            for (int i = 0; i < m1; ++i)
            {
                // Each cell's direction minus the part's mean direction, wrapped into -180 to 180:
                // a cell at -170 with dir1 170 gives -340, wrapped to 20. Only the square is used,
                // so the sign after wrapping does not matter.
                double wncAngleSub = Math.Atan2(velocityEIntegrals[i], velocityNIntegrals[i]) * rad2Deg - dir1;
                if (wncAngleSub > 180)
                {
                    wncAngleSub = 360 - wncAngleSub;
                }
                else if (wncAngleSub < -180)
                {
                    wncAngleSub = 360 + wncAngleSub;
                }
                double wncAngle = velocityIntegrals[i] * Math.Pow(wncAngleSub, 2);
                wncAngles.Add(wncAngle);
                weightSubset.Add(velocityIntegrals[i]);
            }

            // Flux-weighted variance of the angular deviations with an (m1 - 1) / m1 correction,
            // square-rooted and scaled by 2 / sqrt(m1). Example: m1 = 4, unit weights, squared
            // deviations summing to 12 give 12 / 3 = 4, root 2, then 2 * 2 / 2 = 2.
            double u1 = 2 * Math.Sqrt(wncAngles.Sum() / ((m1 - 1) * weightSubset.Sum() / m1)) / Math.Sqrt(m1);

            numeratorSubset.Clear();
            denominatorSubset.Clear();
            sampleNumbers.Clear();
            weightSubset.Clear();
            wncAngles.Clear();

            // Repeats the mean direction for the second part, from sample nSamplesMax to the end.
            for (int i = nSamplesMax; i < velocityEWIntegrals.Count; ++i)
            {
                numeratorSubset.Add(velocityEWIntegrals[i]);
                denominatorSubset.Add(velocityIntegralsQ[i]);
                sampleNumbers.Add(sampleNumbersDdot[i]);
            }

            wmean = numeratorSubset.Sum() / denominatorSubset.Sum();

            numeratorSubset.Clear();
            denominatorSubset.Clear();
            sampleNumbers.Clear();

            for (int i = nSamplesMax; i < velocityNWIntegrals.Count; ++i)
            {
                numeratorSubset.Add(velocityNWIntegrals[i]);
                denominatorSubset.Add(velocityIntegralsQ[i]);
                sampleNumbers.Add(sampleNumbersDdot[i]);
            }

            emean = numeratorSubset.Sum() / denominatorSubset.Sum();

            double dir2 = Math.Atan2(wmean, emean) * rad2Deg;
            int m2 = sampleNumbers.Sum();
            // Per-cell entries from m1 onward are the second part's cells; m2 counts them.
            for (int i = m1; i < velocityEIntegrals.Count; ++i)
            {
                double wncAngleSub = Math.Atan2(velocityEIntegrals[i], velocityNIntegrals[i]) * rad2Deg - dir2;
                if (wncAngleSub > 180)
                {
                    wncAngleSub = 360 - wncAngleSub;
                }
                else if (wncAngleSub < -180)
                {
                    wncAngleSub = 360 + wncAngleSub;
                }
                double wncAngle = velocityIntegrals[i] * Math.Pow(wncAngleSub, 2);
                wncAngles.Add(wncAngle);
                weightSubset.Add(velocityIntegrals[i]);
            }

            double u2 = 2 * Math.Sqrt(wncAngles.Sum() / ((m2 - 1) * weightSubset.Sum() / m2)) / Math.Sqrt(m2);

            DiffFlowDir = Math.Abs(dir1 - dir2);

            double aa = 0;
            if (nSamplesMax > 0)
            {
                // Distance from the end location of the split sample to half the final end
                // location; only the final location term is halved.
                aa = Math.Sqrt(Math.Pow(spatialTrackDeList[nSamplesMax - 1] - spatialTrackDeList[spatialTrackDeList.Count - 1] / 2, 2) + Math.Pow(spatialTrackDnList[nSamplesMax - 1] - spatialTrackDnList[spatialTrackDnList.Count - 1] / 2, 2));
            }

            // Example: aa 100, DiffFlowDir 10 degrees (sine of 5 degrees about 0.0872), LoopTime
            // 600 and FlowSpeed 0.8 give 2 * 100 * 0.0872 * 100 / 480, about 3.63.
            CompassError = 2 * aa * (Math.Sin(DiffFlowDir / 2 / 57.29578)) * 100 / (LoopTime * FlowSpeed);
            Uncertainty = u1 + u2;

            // clear temporary data containers
            velocityIntegrals.Clear();
            weightSubset.Clear();
            velocityEIntegrals.Clear();
            velocityNIntegrals.Clear();
            bottomVelocityE.Clear();
            spatialTrackDmgList.Clear();
            spatialTrackDeList.Clear();
            spatialTrackDnList.Clear();
            spatialTrackDdotList.Clear();
            numeratorSubset.Clear();
            denominatorSubset.Clear();
            velocityIntegralsQ.Clear();
            velocityIntegralsNW.Clear();
            velocityEWIntegrals.Clear();
            velocityNWIntegrals.Clear();
            velocityIntegralsE.Clear();
            velocityIntegralsN.Clear();
            wncAngles.Clear();
            sampleNumbersDdot.Clear();
            sampleNumbers.Clear();
        }

        /// <summary>
        /// Needs a non-empty array whose last element has a processing result. Edge discharges stay
        /// as measured and only top, bottom and middle are scaled: left 2, right 3 and 68 in the
        /// other three with a ratio of 1.05 give 5 + 71.4 = 76.4.
        /// </summary>
        public static double GetCorrectedTotalDischarge(RiverData[] samples, double vmb, RiverUserSetup userSetup)
        {
            double qmcOverQb = ComputeQmcRatio(samples, vmb, userSetup);
            DischargeResults totalDischarge = samples[samples.Length - 1].RiverMoving.PResult.AccumulatedDischarge;

            double qTotal = totalDischarge.LeftInCms + totalDischarge.RightInCms + (totalDischarge.TopInCms + totalDischarge.BotInCms + totalDischarge.MidInCms) * qmcOverQb;
            return qTotal;
        }

        /* qmc / q */
        private static double ComputeQmcRatio(RiverData[] samples, double vmb, RiverUserSetup userSetup)
        {
            // Sums, over all unmasked cells, the signed cross product before and after adding a
            // correction vector to both the water velocity and the negated track velocity, and
            // returns corrected over uncorrected. edgeCoeff is the same for every sample, so it
            // cancels in the ratio.
            int numSamples = samples.Length;
            double mbByQ = 0, mbByQLocal = 0;
            int count = 0;
            // Mean near-bed speed across samples; each sample's own near-bed speed is divided by
            // it below.
            double vnb = ComputeMeanNearBedVelocity(samples);
            for (int k = 0; k < numSamples; ++k)
            {
                RiverData sample = samples[k];
                if (sample.StepType == ProcessRiverState.MovingBoatStepType.MovingBoatTransect)
                {
                    ProcessingResult pResult = sample.RiverMoving.PResult;
                    SpatialResults pSpatialTrack = pResult.SpatialTrack;
                    ProfileExtrapolation.Results extrap = pResult.Extrapolation;
                    double vnbmcUnitE = 0, vnbmcUnitN = 0;
                    double edgeCoeff = userSetup.StartEdge == 0 ? 1 : -1;

                    // the beginning and ending index of the cells;
                    int firstGoodCellIndex = extrap.FirstGoodCellIndex;
                    // the number of good cells counted
                    int nCells = extrap.LastGoodCellIndex - extrap.FirstGoodCellIndex + 1;
                    if (firstGoodCellIndex >= 0)
                    {
                        // With fewer than two cells in the good range the correction stays zero
                        // and the cells count uncorrected in both sums.
                        if (nCells >= 2)
                        {
                            ComputeNearBedVelocityUnit(ref sample, out double vnbUnitE, out double vnbUnitN,
                                                    out double vnbMean);
                            // vmb is scaled by this sample's near-bed speed relative to the mean
                            // and pointed along the sample's near-bed direction: vmb 0.1, vnbMean
                            // 0.3 and vnb 0.2 give a correction of length 0.15.
                            vnbmcUnitE = vmb * vnbMean / vnb * vnbUnitE;
                            vnbmcUnitN = vmb * vnbMean / vnb * vnbUnitN;
                        }

                        for (int i = firstGoodCellIndex; i < firstGoodCellIndex + nCells; ++i)
                        {
                            if (pResult.VelocityMask[i] == 0)
                            {
                                double spatialTrackSub = edgeCoeff * pResult.CellSizeInM * pResult.SpatialTrack.ElapsedTimeInSec * (pResult.VelocityInMs[0][i] * (pSpatialTrack.VelocityInMs[1] * -1) - pResult.VelocityInMs[1][i] * (pSpatialTrack.VelocityInMs[0] * -1));
                                double spatialTrackSubLocal = edgeCoeff * pResult.CellSizeInM * pResult.SpatialTrack.ElapsedTimeInSec * ((pResult.VelocityInMs[0][i] + vnbmcUnitE) * (pSpatialTrack.VelocityInMs[1] * -1 + vnbmcUnitN) - (pResult.VelocityInMs[1][i] + vnbmcUnitN) * (pSpatialTrack.VelocityInMs[0] * -1 + vnbmcUnitE));

                                mbByQ += spatialTrackSub;
                                mbByQLocal += spatialTrackSubLocal;
                                count++;
                            }
                        }
                    }
                }
            }
            // With no unmasked cell counted the ratio stays 0, and GetCorrectedTotalDischarge then
            // returns only the edge discharges.
            double qmcOverQb = 0;
            if (count > 0)
            {
                qmcOverQb = mbByQLocal / mbByQ;
            }
            return qmcOverQb;
        }

        /// <summary>
        /// Splits a sample's near-bed velocity into its speed and a unit direction for
        /// ComputeQmcRatio.
        /// </summary>
        private static void ComputeNearBedVelocityUnit(ref RiverData sample, out double vEbUnit, out double vNbUnit, out double vbMean)
        {
            ComputeNearBedVelocity(ref sample, out double vEb, out double vNb);
            vbMean = Math.Sqrt(vEb * vEb + vNb * vNb);
            // A zero near-bed speed gives zero unit components, so the sample adds no moving-bed
            // correction.
            vEbUnit = vbMean > 0 ? vEb / vbMean : 0.0;
            vNbUnit = vbMean > 0 ? vNb / vbMean : 0.0;
        }
        /// <summary>
        /// Averages components and then takes the magnitude, so differing directions partly cancel:
        /// (0.2, 0) and (0, 0.2) average to (0.1, 0.1), about 0.141 rather than 0.2. Only transect
        /// samples with at least two cells in the good range count; returns 0 when none do.
        /// </summary>
        private static double ComputeMeanNearBedVelocity(RiverData[] samples)
        {
            int numSamples = samples.Length;
            double vnbEMean = 0;
            double vnbNMean = 0;
            int count = 0;
            for (int k = 0; k < numSamples; ++k)
            {
                RiverData sample = samples[k];
                if (sample.StepType == ProcessRiverState.MovingBoatStepType.MovingBoatTransect)
                {
                    ProfileExtrapolation.Results extrap = sample.RiverMoving.PResult.Extrapolation;
                    int nCells = extrap.LastGoodCellIndex - extrap.FirstGoodCellIndex + 1;
                    if (nCells >= 2)
                    {
                        ComputeNearBedVelocity(ref sample, out double vnbE, out double vnbN);
                        vnbEMean += vnbE;
                        vnbNMean += vnbN;
                        ++count;
                    }
                }
            }
            double vnb = 0;
            if (count > 0)
            {
                double vnbEMeanF = vnbEMean / count;
                double vnbNMeanF  = vnbNMean / count;
                vnb = Math.Sqrt(vnbEMeanF * vnbEMeanF + vnbNMeanF * vnbNMeanF);
            }
            return vnb;
        }

        /* see equation 18 in Mueller 2006. used the same thing in ProfileExtrapolation */
        private static void ComputeNearBedVelocity(ref RiverData sample, out double vEb, out double vNb)
        {
            // Walks the good range backwards from its last cell, stops after two unmasked cells
            // and averages their centre depths and velocities, then scales the velocities by (zb /
            // depth) to the power 1/6, with zb a tenth of the water depth.
            ProcessingResult pResult = sample.RiverMoving.PResult;
            ProfileExtrapolation.Results extrap = pResult.Extrapolation;
            double dm = pResult.WaterDepthInM; // recalculated depth
            double zb = dm * 0.1; // bt_depth * 0.1

            int firstGoodCellIndex = extrap.FirstGoodCellIndex;
            int nCells = extrap.LastGoodCellIndex - extrap.FirstGoodCellIndex + 1;
            // Second to last good cell
            int goodCellCount = 0;
            double depth = 0, vEbUnCorr = 0, vNbUnCorr = 0;
            for (int index = firstGoodCellIndex + nCells - 1; index >= firstGoodCellIndex; --index)
            {
                if (pResult.VelocityMask[index] == 0)
                {
                    // Centre depth of the cell: its start offset plus half a cell beyond index
                    // whole cells.
                    depth += pResult.CellStartInM + (pResult.CellSizeInM * (index + 0.5));
                    vEbUnCorr += pResult.VelocityInMs[0][index];
                    vNbUnCorr += pResult.VelocityInMs[1][index];
                    ++goodCellCount;

                    // If fewer than two unmasked cells exist, the loop ends without dividing: one
                    // cell leaves its own values, none leaves both velocities zero.
                    if (goodCellCount >= 2)
                    {
                        vEbUnCorr /= goodCellCount;
                        vNbUnCorr /= goodCellCount;
                        depth /= goodCellCount;
                        break;
                    }
                }
            }

            // convert depth to distance from the surface
            depth = dm - depth;
            // Here depth is the water depth minus the averaged centre depth. Example: water depth
            // 5, zb 0.5, centres 3.8 and 4.0 give depth 1.1, a factor of about 0.877, so 0.5
            // becomes about 0.44.
            vEb = vEbUnCorr * Math.Pow(zb / depth, 1.0 / 6.0);
            vNb = vNbUnCorr * Math.Pow(zb / depth, 1.0 / 6.0);
        }

        private void ResetData()
        {
            // BtError keeps its previous value.
            LoopTime = Dmg = MbDir = FlowDir = PercentQError = FlowSpeed = PercentBadBt = DiffFlowDir = Uncertainty = CompassError = 0;
        }
    }
}
