/*
 * Computes a depth-averaged two-component water velocity for one moving-boat sample, taken
 * relative to the chosen track reference. GetExtrapolatedMeanVelocity subtracts the reference
 * velocity from each profile cell. It then averages the unmasked cells between the first and last
 * good cell into a measured-layer mean. GetThreePointSlopeVelocity or GetExtrapolatedVelocity
 * supplies the layer above, and GetExtrapolatedVelocity supplies the layer below. The three layer
 * means are weighted by their thicknesses and divided by the water depth. Both helpers read the
 * same Extrapolation cell range and depth fields of the processing result, so they and the caller
 * work on the same good cells.
 */
using System;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TrackReference = TalteVan.Framework.Data.TrackReference;
using CoordinateSystem = TalteVan.Framework.Data.CoordinateSystem;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public static class ExtrapolatedMeanVelocity
    {
        public static XyData GetExtrapolatedMeanVelocity(MovingBoatSampleModel sampleModel, RiverExtrapolationSetup extrapolationSetup, TrackReference trackReference, CoordinateSystem coordinateSystem)
        {
            double[] extrapolatedMeanVelocity = new double[2];
            double[] sectionVelocity = new double[2];
            double[][] beamVelocity = new double[2][];
            for (int i = 0; i < beamVelocity.Length; i++)
            {
                // Each component holds at most 128 cells, so a result with more cells makes the
                // cell loop below throw IndexOutOfRangeException.
                beamVelocity[i] = new double[128];
            }

            var result = sampleModel.RiverData.RiverMoving.PResult;

            // Index 0 and 1 are the two horizontal components. The same index picks the component
            // in the reference arrays and in the profile array, whose first index is the
            // coordinate system.
            for (int beams = 0; beams < 2; beams++)
            {
                switch (trackReference)
                {
                    case TrackReference.BottomTrack:
                        {
                            sectionVelocity[beams] = sampleModel.RiverData.RiverMoving.BottomVelocity[(int)coordinateSystem, beams];
                            break;
                        }
                    case TrackReference.Gga:
                        {
                            sectionVelocity[beams] = sampleModel.RiverData.RiverMoving.GpsGgaVelocity[beams];
                            break;
                        }
                    case TrackReference.Vtg:
                        {
                            sectionVelocity[beams] = sampleModel.RiverData.RiverMoving.GpsVtgVelocity[beams];
                            break;
                        }
                    // Any other track reference throws NotImplementedException before any value is
                    // produced.
                    default:
                        throw new NotImplementedException();
                }

                for (int i = 0; i < result.NumberOfCells; i++)
                {
                    // A NaN cell stays NaN instead of being differenced against the reference.
                    if (double.IsNaN(sampleModel.RiverData.RiverMoving.ProfileVelocity[(int)coordinateSystem, beams, i]))
                    {
                        beamVelocity[beams][i] = double.NaN;
                    }
                    else
                    {
                        // Example: a cell component of 1.2 with a reference component of 0.9 gives
                        // 0.3.
                        beamVelocity[beams][i] = sampleModel.RiverData.RiverMoving.ProfileVelocity[(int)coordinateSystem, beams, i] - sectionVelocity[beams];
                    }
                }
            }

            var extrapolation = result.Extrapolation;
            double[] topVelocity = new double[2];
            double[] midVelocity = new double[2];
            double[] botVelocity = new double[2];

            midVelocity[0] = 0.0;
            midVelocity[1] = 0.0;
            double[] velocity = new double[2];

            // A negative first good cell index means there are no usable cells, and the measured
            // mean then stays zero.
            if (extrapolation.FirstGoodCellIndex >= 0)
            {
                int validCount = 0;
                // The upper bound reduces to LastGoodCellIndex inclusive. With first 2 and last 5,
                // cells 2, 3, 4 and 5 are visited, and only those whose mask is None are summed.
                for (int i = extrapolation.FirstGoodCellIndex; i < extrapolation.FirstGoodCellIndex + (extrapolation.LastGoodCellIndex - extrapolation.FirstGoodCellIndex + 1); i++)
                {
                    if (result.VelocityMask[i] == (ushort)VelocityMask.None)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            velocity[j] += beamVelocity[j][i];
                        }
                        validCount++;
                    }
                }

                // If every cell in the range is masked, validCount stays 0 and the zero mean is
                // kept rather than dividing by zero.
                if (validCount > 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        midVelocity[i] = velocity[i] / validCount;
                    }
                }
            }

            double waterDepth = result.WaterDepthInM;
            double topEffectiveDepth = waterDepth;
            double botEffectiveDepth = waterDepth;
            // These are heights above the bottom: the top of the first good cell and the bottom of
            // the last. Example: depth 5, cell start 0.5, size 0.25 and cells 1 to 8 give 5 - 0.75
            // = 4.25 and 4.25 - 2.0 = 2.25. With no valid cells both levels stay at the full
            // depth.
            if (extrapolation.ValidCellCount > 0)
            {
                topEffectiveDepth = result.WaterDepthInM - (result.CellStartInM + extrapolation.FirstGoodCellIndex * result.CellSizeInM);
                botEffectiveDepth = topEffectiveDepth - (extrapolation.LastGoodCellIndex - extrapolation.FirstGoodCellIndex + 1) * result.CellSizeInM;
            }

            topVelocity[0] = topVelocity[1] = botVelocity[0] = botVelocity[1] = 0.0;

            // The three thicknesses are the unmeasured layer above the good cells (0.75 in the
            // example), the measured layer (2.0) and the layer below (2.25). They always add up to
            // waterDepth, so the weighted sum below is a depth average.
            double midEffectiveDepth = waterDepth - topEffectiveDepth;
            double botSectionDepth = topEffectiveDepth - botEffectiveDepth;
            double topSectionDepth = botEffectiveDepth;

            // Cross product of the measured-layer mean with the reference velocity, scaled by the
            // measured thickness and the elapsed time; it is used below only as a zero test.
            double surfaceP = (midVelocity[0] * sectionVelocity[1] - midVelocity[1] * sectionVelocity[0]) * botSectionDepth * result.SpatialTrack.ElapsedTimeInSec;

            // Only the top layer can use the three-point slope; every other top fit, and every
            // bottom fit, goes through GetExtrapolatedVelocity.
            if (extrapolationSetup.FitTypeTop == ProfileExtrapolation.ExtrapolationType.ThreePointSlope)
            {
                topVelocity = GetThreePointSlopeVelocity(result, midVelocity, beamVelocity);
            }
            else
            {
                topVelocity = GetExtrapolatedVelocity(result, extrapolationSetup, ProfileExtrapolation.ProfileSectionType.TopSection, midVelocity);
            }
            botVelocity = GetExtrapolatedVelocity(result, extrapolationSetup, ProfileExtrapolation.ProfileSectionType.BottomSection, midVelocity);

            for (int i = 0; i < 2; i++)
            {
                // The negated comparison also catches NaN, so a zero or NaN surfaceP drops both
                // extrapolated layers and leaves only the measured contribution.
                if (!(Math.Abs(surfaceP) > 0))
                {
                    topVelocity[i] = 0.0;
                    botVelocity[i] = 0.0;
                }

                // A zero water depth yields zero instead of a division by zero. Example: top 0.5,
                // mid 0.4, bottom 0.3 with thicknesses 0.75, 2.0 and 2.25 over depth 5 gives
                // (0.375 + 0.8 + 0.675) / 5 = 0.37.
                if (Math.Abs(waterDepth) > 0)
                {
                    extrapolatedMeanVelocity[i] = (topVelocity[i] * midEffectiveDepth + midVelocity[i] * botSectionDepth + botVelocity[i] * topSectionDepth) / waterDepth;
                }
                else
                {
                    extrapolatedMeanVelocity[i] = 0.0;
                }
            }

            return new XyData(extrapolatedMeanVelocity[0], extrapolatedMeanVelocity[1]);
        }

        /// <summary>
        /// Estimates the mean velocity above the first good cell from a straight line of velocity
        /// against cell-centre depth. With no good cells the result is zero. One or two good cells
        /// reuse the measured mean, and three to five average the first unmasked cells, up to three
        /// of them. Six or more get a least-squares slope per component over the first three
        /// unmasked cells.
        /// </summary>
        private static double[] GetThreePointSlopeVelocity(ProcessingResult result, double[] midVelocity, double[][] velocity)
        {
            double[] top = new double[2];
            ProfileExtrapolation.Results extrap = result.Extrapolation;
            int goodCellCount = extrap.ValidCellCount;
            double cellStart = result.CellStartInM;
            double cellSize = result.CellSizeInM;
            int start = extrap.FirstGoodCellIndex;

            double[] v1 = new double[2];
            double[] slope = new double[2];
            if (goodCellCount < 6)
            {
                if (goodCellCount == 0)
                {
                    top[0] = 0.0;
                    top[1] = 0.0;
                }
                else if (goodCellCount < 3)
                {
                    top[0] = midVelocity[0];
                    top[1] = midVelocity[1];
                }
                else
                {
                    double[] v = new double[2];
                    int validCount = 0;
                    // The loop stops after three unmasked cells; if all of them are masked the
                    // result falls back to zero.
                    for (int i = start; i < start + goodCellCount; i++)
                    {
                        if (result.VelocityMask[i] == (ushort)VelocityMask.None)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                v[j] += velocity[j][i];
                            }

                            validCount++;
                        }
                        if (validCount >= 3)
                        {
                            break;
                        }
                    }
                    if (validCount > 0)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            top[i] = v[i] / validCount;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            top[i] = 0.0;
                        }
                    }
                }
                v1[0] = top[0];
                v1[1] = top[1];
            }
            else
            {
                for (int j = 0; j <= 1; j++)
                {
                    double sum1 = 0.0;
                    double sum2 = 0.0;
                    double sum4 = 0.0;
                    double sum5 = 0.0;
                    int validCount = 0;
                    int numCells = 3;
                    // The sums of depth, velocity, depth squared and depth times velocity feed the
                    // normal equations of a linear fit, and the loop stops after numCells unmasked
                    // cells.
                    for (int i = start; i < start + goodCellCount; i++)
                    {
                        if (result.VelocityMask[i] == (ushort)VelocityMask.None)
                        {
                            double depth = cellStart + (i + 0.5) * cellSize;
                            sum1 += depth;
                            sum2 += velocity[j][i];
                            sum4 += Math.Pow(depth, 2.0);
                            sum5 += depth * velocity[j][i];
                            validCount++;
                            if (validCount >= numCells)
                            {
                                break;
                            }
                        }
                    }

                    // A zero D gives slope and intercept of zero rather than dividing by zero.
                    double D = sum4 - sum1 * sum1 / numCells;
                    if (Math.Abs(D) > 0)
                    {
                        slope[j] = (sum5 - sum1 * sum2 / numCells) / D;
                        v1[j] = (sum2 - slope[j] * sum1) / numCells;
                    }
                    else
                    {
                        slope[j] = 0.0;
                        v1[j] = 0.0;
                    }

                    // The intercept is then replaced so that the line passes exactly through the
                    // first unmasked cell, keeping only the fitted slope.
                    for (int i = start; i < start + goodCellCount; i++)
                    {
                        if (result.VelocityMask[i] == (ushort)VelocityMask.None)
                        {
                            double depth = cellStart + (i + 0.5) * cellSize;
                            v1[j] = velocity[j][i] - slope[j] * depth;
                            break;
                        }
                    }
                }

                // (2·v1 + slope·d)/2 is the line's value at half of d, the depth of the top of the
                // first good cell. For a straight line this equals its mean from depth 0 down to
                // d. Example: v1 0.2, slope 0.1 and d 1.0 give 0.25.
                top[0] = (2 * v1[0] + slope[0] * (cellStart + start * cellSize)) / 2;
                top[1] = (2 * v1[1] + slope[1] * (cellStart + start * cellSize)) / 2;
            }
            return top;
        }

        /// <summary>
        /// Scales the measured-layer mean to the mean of the top or bottom layer under a power law,
        /// where velocity grows with height above the bottom raised to exp. Fit type, range and
        /// exponent come from the setup for the chosen section; any other section keeps power fit
        /// with exponent 1/6. A fit type other than power fit returns zeros.
        /// </summary>
        private static double[] GetExtrapolatedVelocity(ProcessingResult result, RiverExtrapolationSetup extrapolation, ProfileExtrapolation.ProfileSectionType section, double[] midVelocity)
        {
            double[] avgVelocity = new double[2];
            ProfileExtrapolation.Results extrap = result.Extrapolation;
            double waterDepth = result.WaterDepthInM;
            double topEffectiveDepth = waterDepth;
            double botEffectiveDepth = waterDepth;
            // Same level computation as in the caller, repeated here from the same result fields.
            if (extrap.ValidCellCount > 0)
            {
                topEffectiveDepth = result.WaterDepthInM - (result.CellStartInM + extrap.FirstGoodCellIndex * result.CellSizeInM);
                botEffectiveDepth = topEffectiveDepth - (extrap.LastGoodCellIndex - extrap.FirstGoodCellIndex + 1) * result.CellSizeInM;
            }

            double fitDepthTop = topEffectiveDepth;
            double fitDepthBot = botEffectiveDepth;

            ProfileExtrapolation.ExtrapolationType fit = ProfileExtrapolation.ExtrapolationType.PowerFit;
            ProfileExtrapolation.ProfileRangeType all = default(ProfileExtrapolation.ProfileRangeType);
            double exp = 1.0 / 6.0;

            if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
            {
                fit = extrapolation.FitTypeTop;
                all = extrapolation.EntireProfileTop;
                exp = extrapolation.ExponentTop;
            }
            else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
            {
                fit = extrapolation.FitTypeBottom;
                all = extrapolation.EntireProfileBottom;
                exp = extrapolation.ExponentBottom;
            }

            // Integrating z^exp gives z^(exp+1)/(exp+1), and the common divisor cancels in the
            // ratios below, so only the powers are needed.
            double expPlus = 1.0 + exp;

            if (fit == ProfileExtrapolation.ExtrapolationType.PowerFit)
            {
                if (all == ProfileExtrapolation.ProfileRangeType.Full || all == ProfileExtrapolation.ProfileRangeType.Full)
                {
                    //Use all cells
                    int first = -1;
                    int last = -1;

                    fitDepthTop = result.WaterDepthInM - (result.CellStartInM + first * result.CellSizeInM);
                    fitDepthBot = result.WaterDepthInM - (result.CellStartInM + (last + 1) * result.CellSizeInM);
                }
                else
                {
                    // Only use measured portion of the profile
                    for (int i = 0; i < 2; i++)
                    {
                        // avgVelocity starts as the measured mean, which the power-law factor
                        // below rescales.
                        avgVelocity[i] = midVelocity[i];
                    }
                }

                // The denominator is proportional to the integral over the fitted layer; if it is
                // not positive, avgVelocity is returned without scaling.
                double denominator = Math.Pow(fitDepthTop, expPlus) - Math.Pow(fitDepthBot, expPlus);

                if (denominator > 0)
                {
                    if (section == ProfileExtrapolation.ProfileSectionType.TopSection)
                    {
                        // The factor is the ratio of the two layer means: the top layer integral
                        // over its thickness, divided by the fitted integral over its thickness.
                        // Example with exp 1, depth 5 and levels 4.25 and 2.25: (25 - 18.0625) /
                        // 13 = 0.534, times 2 / 0.75, gives 1.42, which matches 4.625 / 3.25 for a
                        // linear profile.
                        double depthToUse = (Math.Pow(waterDepth, expPlus) - Math.Pow(fitDepthTop, expPlus)) / denominator;
                        avgVelocity[0] *= (topEffectiveDepth - fitDepthBot) * (depthToUse / (waterDepth - fitDepthTop));
                        avgVelocity[1] *= (topEffectiveDepth - fitDepthBot) * (depthToUse / (waterDepth - fitDepthTop));
                    }
                    else if (section == ProfileExtrapolation.ProfileSectionType.BottomSection)
                    {
                        // The bottom layer runs from the bed up to botEffectiveDepth. With the
                        // same example, 5.0625 / 13 × 2 / 2.25 = 0.346, which matches 1.125 /
                        // 3.25.
                        double depthToUse = Math.Pow(botEffectiveDepth, expPlus) / denominator;


                        // This guards the division by fitDepthBot; a bottom level at or near zero
                        // leaves the measured mean unscaled.
                        if (fitDepthBot > 0.0000001)
                        {
                            avgVelocity[0] *= (fitDepthTop - fitDepthBot) * (depthToUse / fitDepthBot);
                            avgVelocity[1] *= (fitDepthTop - fitDepthBot) * (depthToUse / fitDepthBot);
                        }
                    }
                }
            }
            return avgVelocity;
        }
    }
}
