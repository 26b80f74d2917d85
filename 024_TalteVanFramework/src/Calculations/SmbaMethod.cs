/*
 * Evaluates a moving-bed test over an array of river samples, using only samples whose step type
 * is MovingBoatTransect. CalculateSmbaMethodStatisticalParameters walks those samples once and,
 * for each, collects the cell-mean water velocity, the near-bed direction and the bottom-track
 * component along it. It reduces these to the mean moving-bed velocity, a depth-weighted mean
 * water velocity, their ratio and the mean near-bed speed, and stores them in the properties.
 * GetCorrectedTotalDischarge does not use that instance state: it takes the moving-bed and
 * near-bed velocities as arguments and scales the measured discharge by the ratio from
 * ComputeQmcRatio. Both paths share the private near-bed helpers, which fit a one-sixth power law
 * to the two deepest unmasked cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static TalteVan.Framework.Calculations.ProcessRiverState;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Class defines the Simple Moving Boat Algorithm
    /// </summary>
    public class SmbaMethod
    {
        #region Properties
        /// <summary>
        /// Sum of the per-sample moving-bed components along the near-bed direction, with the first
        /// transect sample's term left out.
        /// </summary>
        public double DistanceMovedUpStream { get; private set; }
        /// <summary>
        /// Number of transect samples used, not a time; it is the divisor for MeanMbVelocity.
        /// </summary>
        public double DurationOfTest { get; private set; }
        /// <summary>
        /// Running mean of the moving-bed component, with one entry appended per transect sample;
        /// no method in this class clears it, so repeated calls keep adding entries.
        /// </summary>
        public List<double> MbVelocityArray { get; } = new List<double>();
        public double MeanMbVelocity { get; private set; }
        public double MeanWaterVelocity { get; private set; }
        public double MeanNearBedVelocity { get; private set; }
        public double MeanRange { get; private set; }
        /// <summary>
        /// MeanMbVelocity divided by MeanWaterVelocity, floored at zero.
        /// </summary>
        public double PotentialError { get; private set; }
        /// <summary>
        /// Has a public setter only; no method in this class reads or writes it.
        /// </summary>
        public bool SmbaCorrectionRecommended { get; set; }

        #endregion

        #region Public static methods

        /// <summary>
        /// Compute corrected total discharge as in SMBA user manual Step 6.
        /// </summary>
        /// <param name="samples">Array of river data.</param>
        /// <param name="vmb">Mean moving-bed velocity along the transect (m/s).</param>
        /// <param name="vnb">Mean near-bed velocity along the transect (m/s).</param>
        /// <param name="userSetup">User setup.</param>
        /// <returns>Corrected total discharge.</returns>
        public static double GetCorrectedTotalDischarge(RiverData[] samples, double vmb, double vnb, RiverUserSetup userSetup)
        {
            // When no unmasked cell is found the ratio is 0, which leaves only the left and right
            // edge discharges in the result.
            double qmcRatio = ComputeQmcRatio(samples, vmb, vnb, userSetup);
            // Reads the accumulated totals of the last sample, so the array must be non-empty; an
            // empty array throws IndexOutOfRangeException here.
            var finalAccumulatedDischargeData = samples[samples.Length - 1].RiverMoving.PResult.AccumulatedDischarge;
            // Edge discharges pass through unscaled; only the top, bottom and middle parts are
            // multiplied by the ratio.
            return finalAccumulatedDischargeData.LeftInCms +
                finalAccumulatedDischargeData.RightInCms +
                (finalAccumulatedDischargeData.TopInCms + finalAccumulatedDischargeData.BotInCms + finalAccumulatedDischargeData.MidInCms) * qmcRatio;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Calculate SMBA method statistical parameters.
        /// </summary>
        /// <param name="samples">Array of river data.</param>
        /// <param name="userSetup">User setup.</param>
        public void CalculateSmbaMethodStatisticalParameters(RiverData[] samples, RiverUserSetup userSetup)
        {
            // Results are reset first so a repeated call does not mix in old values;
            // MeanNearBedVelocity is overwritten at the end, and MbVelocityArray is left as is.
            DistanceMovedUpStream = 0;
            DurationOfTest = 0;
            MeanMbVelocity = 0;
            MeanWaterVelocity = 0;            
            MeanRange = 0;
            PotentialError = 0;

            int numOfSamples = samples.Length;
            List<double> vEcellList = new List<double>();
            List<double> vNcellList = new List<double>();

            List<double> boatVEList = new List<double>();
            List<double> boatVNList = new List<double>();
            List<double> rangeList = new List<double>();

            List<double> vEbList = new List<double>();
            List<double> vNbList = new List<double>();

            List<double> straightMbVxList = new List<double>();

            List<double> vEctList = new List<double>();
            List<double> vNctList = new List<double>();
            List<double> vTotalList = new List<double>();

            List<double> vTotalXRangeList = new List<double>();

            for (int i = 0; i < numOfSamples; i++) //step 1
            {
                RiverData sample = samples[i];
                if (sample.StepType == MovingBoatStepType.MovingBoatTransect)
                {
                    var pResult = sample.RiverMoving.PResult;
                    var extrapolationResults = pResult.Extrapolation;
                    int firstGoodCell = extrapolationResults.FirstGoodCellIndex;
                    // The index range is inclusive: first 3 and last 7 give 5 cells. When both
                    // indices are -1 this still yields 1, so Step 4 below is skipped.
                    int goodCellCount = extrapolationResults.LastGoodCellIndex - extrapolationResults.FirstGoodCellIndex + 1;
                    double vE = 0;
                    double vN = 0;
                    int goodCells = 0;
                    double vEc = 0;
                    double vNc = 0;
                    double vEb = 0;
                    double vNb = 0;

                    //Step 2 and 3
                    if (firstGoodCell != -1)
                    {
                        // Averages east ([0]) and north ([1]) velocity over unmasked cells only;
                        // vEc and vNc stay 0 when the first index is -1 or every cell is masked.
                        for (int nCell = firstGoodCell; nCell < firstGoodCell + goodCellCount; nCell++)
                        {
                            if (pResult.VelocityMask[nCell] == 0)
                            {
                                vE += pResult.VelocityInMs[0][nCell];
                                vN += pResult.VelocityInMs[1][nCell];
                                goodCells++;
                            }
                        }
                        if (goodCells > 0)
                        {
                            vEc = vE / goodCells;
                            vNc = vN / goodCells;
                        }
                        else
                        {
                            vEc = 0.0;
                            vNc = 0.0;
                        }
                    }                    

                    // Method Smba Step 4: Compute near-bed velocity unit vectors along the transect. 
                    if (goodCellCount >= 2)
                    {
                        // With fewer than two good cells, vEb and vNb stay 0, so this sample adds
                        // a zero moving-bed component.
                        ComputeNearBedVelocityUnit(ref sample, out vEb, out vNb, out double vbMean);
                    }
                                        
                    // Step 5: Compute vmb across the channel
                    double tbEast = sample.RiverMoving.BottomVelocity[(int)userSetup.CoordinateSystem, 0] * -1.0;
                    // Negating the bottom velocity, then negating the dot product, projects the
                    // bottom velocity onto the near-bed unit vector. For example, bottom east 0.2,
                    // north 0 and unit (1, 0) give tbEast -0.2 and tbDotEb 0.2.
                    double tbNorth = sample.RiverMoving.BottomVelocity[(int)userSetup.CoordinateSystem, 1] * -1.0;
                    double tbDotEb = -1 * (tbEast * vEb + tbNorth * vNb);

                    vEbList.Add(vEb);
                    vNbList.Add(vNb);
                    rangeList.Add(pResult.WaterDepthInM);
                    vEcellList.Add(vEc);
                    vNcellList.Add(vNc);
                    boatVEList.Add(tbEast);
                    boatVNList.Add(tbNorth);
                    straightMbVxList.Add(tbDotEb);
                    // Mean of the components gathered so far, so entry k is the average over the
                    // first k+1 transect samples.
                    var avgsmbaMbVelocity = straightMbVxList.Sum() / straightMbVxList.Count;
                    MbVelocityArray.Add(avgsmbaMbVelocity);                 
                }
            }

            // Enumerable.Average throws InvalidOperationException when no sample is a transect
            // step, so at least one is required.
            MeanRange = rangeList.Average();

            double sumRange = rangeList.Sum();
            DurationOfTest = vEcellList.Count;
            MeanMbVelocity = straightMbVxList.Sum() / DurationOfTest;

            // When the mean moving-bed component is positive, each sample's water velocity is
            // shifted by its own component along its near-bed unit vector; otherwise the cell
            // means are used unchanged.
            for (int nIndex = 0; nIndex < vEcellList.Count; nIndex++)
            {
                double vE;
                double vN;
                if (MeanMbVelocity > 0)
                {
                    vE = vEcellList[nIndex] + vEbList[nIndex] * straightMbVxList[nIndex];
                    vN = vNcellList[nIndex] + vNbList[nIndex] * straightMbVxList[nIndex];                    
                }
                else
                {
                    vE = vEcellList[nIndex];
                    vN = vNcellList[nIndex];                    
                }                
                vEctList.Add(vE);
                vNctList.Add(vN);
                double vTotal = Math.Sqrt(Math.Pow(vE, 2.0) + Math.Pow(vN, 2.0));                
                vTotalList.Add(vTotal);
                // Depth-weighted term: depths 2 and 6 with speeds 0.5 and 1.0 give 0.5*2/8 +
                // 1.0*6/8 = 0.875 as MeanWaterVelocity.
                vTotalXRangeList.Add((vTotal * rangeList[nIndex]) / sumRange);
            }

            MeanWaterVelocity = vTotalXRangeList.Sum();
            PotentialError = MeanMbVelocity / MeanWaterVelocity;

            if (PotentialError < 0)
            {
                PotentialError = 0;
            }
            // Zeroing the first term overwrites the list, so this must come after MeanMbVelocity
            // and the correction loop have used it.
            straightMbVxList[0] = 0;
            DistanceMovedUpStream = straightMbVxList.Sum();
            
            // Clear allocated arrays
            vEcellList.Clear();
            vNcellList.Clear();

            boatVEList.Clear();
            boatVNList.Clear();
            rangeList.Clear();

            vEbList.Clear();
            vNbList.Clear();

            straightMbVxList.Clear();

            vEctList.Clear();
            vNctList.Clear();
            vTotalList.Clear();
            vTotalXRangeList.Clear();

            // Runs the near-bed fit again for each sample, because vEbList holds unit vectors
            // rather than velocities.
            MeanNearBedVelocity = ComputeMeanNearBedVelocity(samples);
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Sums over every unmasked good cell of every transect sample, in two versions: the
        /// measured cross product, and the product with both velocities shifted by the scaled
        /// near-bed vector. Each term is weighted by cell size and elapsed time. Returns the
        /// shifted sum over the measured sum.
        /// </summary>
        private static double ComputeQmcRatio(RiverData[] samples, double vmb, double vnb, RiverUserSetup userSetup)
        {
            int numOfSamples = samples.Length;
            double sumXEst = 0.0;
            double sumXEstVEi = 0.0;
            int countOfValidCells = 0;

            for (int i = 0; i < numOfSamples; i++) //step 1
            {
                RiverData sample = samples[i];
                if (sample.StepType == MovingBoatStepType.MovingBoatTransect)
                {
                    var pResult = sample.RiverMoving.PResult;
                    SpatialResults spatialTrack = pResult.SpatialTrack;
                    var extrapolationResults = pResult.Extrapolation;
                    double vEb = 0.0;
                    double vNb = 0.0;
                    // The sign is the same for every cell, so it cancels in the returned ratio and
                    // only sets the signs of the two sums.
                    int sign = userSetup.StartEdge == 0 ? 1 : -1;
                    int nFirstGoodCell = extrapolationResults.FirstGoodCellIndex;
                    int nGoodCellCount = extrapolationResults.LastGoodCellIndex - extrapolationResults.FirstGoodCellIndex + 1;

                    if (nFirstGoodCell >= 0)
                    {
                        if (nGoodCellCount >= 2)
                        {
                            // Method Smba Step 4: Compute near-bed velocity unit vectors along the transect.  
                            ComputeNearBedVelocityUnit(ref sample, out double vEbUnit, out double vNbUnit, out double vbMean);

                            // Method Smba Step 6:  Equation (7) Shift the near-bed velocity unit by Vmb
                            vEb = vmb * vbMean / vnb * vEbUnit;
                            // vbMean times the unit vector restores the near-bed vector, so this
                            // scales it by vmb/vnb. For example, vmb 0.1, vnb 0.2 and near-bed
                            // (0.4, 0) give a shift of (0.2, 0). With fewer than two good cells
                            // the shift stays zero.
                            vNb = vmb * vbMean / vnb * vNbUnit;
                        }

                        //Step 7: For segment 3, Compute Qmc(i) i.e. Xest(i)
                        for (int nCell = nFirstGoodCell; nCell < nFirstGoodCell + nGoodCellCount; nCell++)
                        {
                            if (pResult.VelocityMask[nCell] == 0)
                            {
                                // Cross product east*trackNorth - north*trackEast, with the track
                                // velocity negated; the denominator adds vEb and vNb to both the
                                // water components and the negated track components.
                                double qNumerator = sign * pResult.CellSizeInM * pResult.SpatialTrack.ElapsedTimeInSec * (
                                    pResult.VelocityInMs[0][nCell] * (spatialTrack.VelocityInMs[1] * -1.0) -
                                    pResult.VelocityInMs[1][nCell] * (spatialTrack.VelocityInMs[0] * -1.0));

                                double qDenominator = sign * pResult.CellSizeInM * pResult.SpatialTrack.ElapsedTimeInSec * (
                                    (pResult.VelocityInMs[0][nCell] + vEb) * (spatialTrack.VelocityInMs[1] * -1.0 + vNb) -
                                    (pResult.VelocityInMs[1][nCell] + vNb) * (spatialTrack.VelocityInMs[0] * -1.0 + vEb));

                                sumXEst += qNumerator;
                                sumXEstVEi += qDenominator;
                                countOfValidCells++;
                            }
                        }
                    }
                }
            }

            double ratio = 0.0;
            if (countOfValidCells > 0)
            {
                // sumXEstVEi holds the shifted terms and sumXEst the measured ones; when no sample
                // had two good cells both hold equal terms and the ratio is 1.
                ratio = sumXEstVEi / sumXEst;
            }
            
            return ratio;
        }

        /// <summary>
        /// <para>
        /// Compute near-bed velocity vectors along the transect.
        /// The server computes the logarithmic fit and extrapolates the logarithmic fit to the local boundary.
        /// The local boundary is defined as 10 % of the local depth.
        /// The server uses velocity profiles from two or more of the lowest cells to perform the fit.
        /// </para>
        /// </summary>
        /// <param name="sample">The sample.</param>
        /// <param name="vEb">The v eb.</param>
        /// <param name="vNb">The v nb.</param>
        private static void ComputeNearBedVelocity(ref RiverData sample, out double vEb, out double vNb)
        {
            var pResult = sample.RiverMoving.PResult;
            var extrapolationResults = pResult.Extrapolation;
            double H = pResult.WaterDepthInM; // Depth
            double hb = H * 0.10; // Near-boundary depth
            int N = 0; // Cell counter
            int nFirstGoodCell = extrapolationResults.FirstGoodCellIndex;
            int nGoodCellCount = extrapolationResults.LastGoodCellIndex - extrapolationResults.FirstGoodCellIndex + 1;

            double meanDepth = 0.0;
            double avgVEast = 0.0;
            double avgVNorth = 0.0;

            // Walks upward from the last good cell and stops at the second unmasked cell, so only
            // the two deepest unmasked cells are averaged. With one such cell the sums already
            // equal its values, and with none the result is zero.
            for (int nCell = (nFirstGoodCell + nGoodCellCount - 1); nCell >= nFirstGoodCell; --nCell)
            {
                if (pResult.VelocityMask[nCell] == 0)
                {
                    // Cell centre depth: start 0.5, size 0.25 and cell 3 give 0.5 + 0.25*3.5 =
                    // 1.375 m.
                    meanDepth += pResult.CellStartInM + pResult.CellSizeInM * ((double)nCell + 0.5);
                    avgVEast += pResult.VelocityInMs[0][nCell];
                    avgVNorth += pResult.VelocityInMs[1][nCell];

                    ++N;
                    if (N >= 2)
                    {
                        avgVEast = avgVEast / (double)N;
                        avgVNorth = avgVNorth / (double)N;

                        // Calculate the mean of the cells (using valid beams for during the measurement interval
                        // Calculate the value of the cell's depth value = start depth + (cell size * (cell index + 0.5))
                        meanDepth = meanDepth / (double)N;
                        break;
                    }
                }
            }

            meanDepth = H - meanDepth;

            // Compute the Xeb and Yeb values using the logrithmic fit to the start cell 
            vEb = avgVEast * Math.Pow(hb / meanDepth, 1.0 / 6.0);
            // One-sixth power law from that height above the bed down to hb, a tenth of the depth.
            // For example, depth 5 and height 1.0 give (0.5/1.0)^(1/6) ≈ 0.891 times the averaged
            // velocity.
            vNb = avgVNorth * Math.Pow(hb / meanDepth, 1.0 / 6.0);
        }

        /// <summary>
        /// Computes the mean of all the computed near bed east and north velocities across the samples.
        /// </summary>
        /// <param name="samples">Array of river data.</param>
        /// <returns>the magnitude of the mean near bed velocity across the samples.</returns>
        private static double ComputeMeanNearBedVelocity(RiverData[] samples)
        {
            int numOfSamples = samples.Length;
            double sumOfVEastNearBed = 0.0;
            double sumOfVNorthNearBed = 0.0;
            int countOfValidSamples = 0;

            for (int i = 0; i < numOfSamples; i++) //step 1
            {
                RiverData sample = samples[i];
                if (sample.StepType == MovingBoatStepType.MovingBoatTransect)
                {
                    var extrapolationResults = sample.RiverMoving.PResult.Extrapolation;
                    var goodCellCount = extrapolationResults.LastGoodCellIndex - extrapolationResults.FirstGoodCellIndex + 1;
                    // Uses the same two-good-cell rule as Step 4, so the same samples contribute
                    // as in the other passes.
                    if (goodCellCount >= 2)
                    {
                        ComputeNearBedVelocity(ref sample, out double vEb, out double vNb);                       

                        sumOfVEastNearBed += vEb;
                        sumOfVNorthNearBed += vNb;
                        countOfValidSamples++;
                    }
                }
            }

            double result = 0.0;
            if (countOfValidSamples <= 0)
            {
                return result;
            }

            double deltaMbVxMean = sumOfVEastNearBed / countOfValidSamples;
            double deltaMbVyMean = sumOfVNorthNearBed / countOfValidSamples;

            // Magnitude of the mean vector, not the mean of magnitudes: (0.3, 0) and (-0.1, 0)
            // give 0.1.
            result = Math.Sqrt(deltaMbVxMean * deltaMbVxMean + deltaMbVyMean * deltaMbVyMean);
            return result;
        }

        /// <summary>
        /// Compute Near Bed Velocity and convert to unit xyz per SMBA method
        /// </summary>
        /// <param name="sample">The river data reference.</param>
        /// <param name="vEbUnit">Computed near-bed unit vector x.</param>
        /// <param name="vNbUnit">Computed near-bed unit vector y.</param>
        /// <param name="vbMean">Computed meaned near-bed velocities.</param>
        private static void ComputeNearBedVelocityUnit(ref RiverData sample, out double vEbUnit, out double vNbUnit, out double vbMean)
        {
            ComputeNearBedVelocity(ref sample, out double vEb, out double vNb);

            vbMean = Math.Sqrt(vEb * vEb + vNb * vNb);

            // Convert to unity vector
            vEbUnit = vbMean > 0 ? vEb / vbMean : 0.0;
            // A zero near-bed vector gives a zero unit vector instead of NaN, which zeroes that
            // sample's moving-bed component and its shift.
            vNbUnit = vbMean > 0 ? vNb / vbMean : 0.0;
        }
        #endregion
    }
}
