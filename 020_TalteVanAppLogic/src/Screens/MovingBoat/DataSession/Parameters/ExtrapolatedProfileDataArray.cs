/*
 * Builds twenty chart points for one extrapolated section of a sample's profile, with y a depth in
 * display units and x the extrapolated value near that depth. Discharge profiles get their
 * coefficients from RiverProcessor through the moving-boat call. Other profiles use the stationary
 * call and a station surface offset. A top section with the three-point slope fit instead takes x
 * from a line that ResolveThreePoint fits to the supplied per-cell values. Without river moving
 * data, the array comes back with every element at its default value.
 */
using System;
using System.Collections.ObjectModel;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public static class ExtrapolatedProfileDataArray
    {
        public static XyData[] GetExrapolatedProfileDataArray(MovingBoatSampleModel sampleModel, ProfileExtrapolation.ProfileSectionType profileExtrapolationSectionType, ProfileParameterData parameterData, ExtrapolationConfiguration extrapolationConfiguration, bool isDischargeProfile)
        {
            RiverExtrapolationSetup extrapolationSetup = MovingBoatCalculationsHelper.GetExtrapolationSetupFromExtrapolationConfiguration(extrapolationConfiguration);

            // binCount fixes the length of every array built and returned here.
            int binCount = 20;
            var resultData = new XyData[binCount];
            var xData = new double[binCount];
            var yData = new double[binCount];

            var riverMoving = sampleModel.RiverData?.RiverMoving;
            if (riverMoving == null)
            {
                return resultData;
            }

            var result = riverMoving.PResult;
            var proc = new RiverProcessor();
            var coeff = new ProfileExtrapolation.ExtrapolationCoefficients();
            ProfileExtrapolation.Results extrap = result.Extrapolation;
            int lastCellIndex = extrap.LastGoodCellIndex + 1;
            double surface = 0;
            // Only non-discharge profiles read a surface offset from the stationary station. The
            // offset lowers waterDepth and sets where the top section's y values start.
            if (!isDischargeProfile)
            {
                surface = RiverProcessor.GetSurfaceInM(StationarySingleStationCalculationsHelper.LegacyStationSetupFromStation(sampleModel.StationaryStation.Station));
            }

            double waterDepth = result.WaterDepthInM - surface;
            double topEffectiveDepth = waterDepth;
            double botEffectiveDepth = waterDepth;
            // These are heights above the bottom, computed as in the mean-velocity calculation:
            // the top of the first good cell and the bottom of the last one.
            if (extrap.ValidCellCount > 0)
            {
                topEffectiveDepth = result.WaterDepthInM - (result.CellStartInM + extrap.FirstGoodCellIndex * result.CellSizeInM);
                botEffectiveDepth = topEffectiveDepth - (extrap.LastGoodCellIndex - extrap.FirstGoodCellIndex + 1) * result.CellSizeInM;
            }

            double binSize;
            double depth;
            double binSizeCell;
            double depthCell;
            double minDepth;

            // depth and minDepth follow the height scale that the coefficients use, while
            // depthCell is a depth from the top used for the y axis. Top and mid sections step
            // their width divided by 19, so 20 points span the whole width. Any other section type
            // returns the default-filled array.
            switch (profileExtrapolationSectionType)
            {
                case ProfileExtrapolation.ProfileSectionType.TopSection:
                    binSize = extrap.TopWidthInM / (binCount - 1);
                    depth = waterDepth + 0.5 * binSize;
                    binSizeCell = extrap.TopWidthInM / (binCount - 1);
                    depthCell = 0.0 + surface;
                    minDepth = topEffectiveDepth - 0.5 * binSize;
                    break;
                case ProfileExtrapolation.ProfileSectionType.BottomSection:
                    binSize = extrap.BotWidthInM / (binCount - 2);
                    depth = botEffectiveDepth + 0.5 * binSize;
                    binSizeCell = extrap.BotWidthInM / (binCount - 1);
                    depthCell = result.CellStartInM + lastCellIndex * result.CellSizeInM;
                    minDepth = 0.0;
                    break;
                case ProfileExtrapolation.ProfileSectionType.MidSection:
                    binSize = extrap.MidWidthInM / (binCount - 1);
                    depth = topEffectiveDepth + 0.5 * binSize;
                    binSizeCell = extrap.MidWidthInM / (binCount - 1);
                    depthCell = result.CellStartInM + extrap.FirstGoodCellIndex * result.CellSizeInM;
                    minDepth = botEffectiveDepth - 0.5 * binSize;
                    break;
                default:
                    return resultData;
            }

            // y values start at depthCell and grow by binSizeCell. Example: a top section with no
            // offset and TopWidthInM 0.95 runs from 0 to 0.95 in steps of 0.05.
            for (int i = 0; i < binCount; i++)
            {
                yData[i] = Measurements.Depth.ConvertToDisplayUnit(depthCell); // Y Axis
                depthCell += binSizeCell;
            }



            // Calculate Extrapolations
            if (isDischargeProfile)
            {
                proc.GetExtrapolationCoefficients(ref riverMoving, ref extrapolationSetup, profileExtrapolationSectionType, ref coeff);
            }
            else
            {
                var ls = StationarySingleStationCalculationsHelper.LegacyStationSetupFromStation(sampleModel.StationaryStation.Station);
                proc.GetExtrapolationCoefficientsStationary(ref riverMoving, ref extrapolationSetup, profileExtrapolationSectionType, ref coeff, ls);
            }


            // Only a top section with the three-point slope fit replaces the coefficient curve;
            // the coefficients have still been computed above.
            if (profileExtrapolationSectionType == ProfileExtrapolation.ProfileSectionType.TopSection
                && extrapolationSetup.FitTypeTop == ProfileExtrapolation.ExtrapolationType.ThreePointSlope)
            {
                double slope = 0;
                double offset = 0;

                // With no valid cells, slope and offset stay zero and every x is zero. Otherwise
                // the points start at depth 0 and step by CellStartInM / 20.
                if (extrap.ValidCellCount > 0)
                {
                    ResolveThreePoint(riverMoving, parameterData.Cells, out slope, out offset);

                    binSize = result.CellStartInM / binCount;
                }

                for (int i = 0; i < binCount; i++)
                {
                    xData[i] = offset + slope * (binSize * i);
                }
            }
            else
            {
                // Each x is the extrapolated value between depth and depthBin, one binSize apart,
                // stepping downward. Both are clamped at minDepth, so the last points repeat the
                // floor instead of passing the section. Example: depth 5.025 with binSize 0.05
                // gives a first interval of 5.025 to 4.975.
                double depthBin = depth - binSize;
                for (int i = 0; i < binCount; i++)
                {
                    xData[i] = Measurements.WaterSpeed.ConvertToDisplayUnit(proc.GetExtrapolatedDischargePerDepth(coeff, depth, depthBin)); // X Axis

                    depth -= binSize;
                    depthBin -= binSize;
                    if (depth < minDepth)
                    {
                        depth = minDepth;
                    }

                    if (depthBin < minDepth)
                    {
                        depthBin = minDepth;
                    }
                }
            }

            for (int i = 0; i < binCount; i++)
            {
                resultData[i] = new XyData(xData[i], yData[i]);
            }

            return resultData;
        }

        /// <summary>
        /// Fits value against cell-centre depth over the first three unmasked good cells by least
        /// squares, then moves the offset so the line passes through the first unmasked cell.
        /// dischargePerCell is indexed by absolute cell index, so it must hold entries up to the
        /// last cell read. A zero D gives slope 0 and offset 0.
        /// </summary>
        private static void ResolveThreePoint(RiverMovingDischarge riverMoving, ReadOnlyCollection<double> dischargePerCell, out double slope, out double offset)
        {
            var result = riverMoving.PResult;
            ProfileExtrapolation.Results extrap = riverMoving.PResult.Extrapolation;
            int goodCellCount = extrap.ValidCellCount;
            double cellStart = result.CellStartInM;
            double cellSize = result.CellSizeInM;
            int start = extrap.FirstGoodCellIndex;

            double totDepth = 0;
            double sumQ = 0;
            double sumD2 = 0;
            double sumDQ = 0;
            int numCells = 3;
            int cellCount = 0;
            for (int i = start; i < start + goodCellCount; i++)
            {
                if (result.VelocityMask[i] == (ushort)VelocityMask.None)
                {
                    double depth = cellStart + (i + 0.5) * cellSize;
                    totDepth += depth;
                    sumQ += dischargePerCell[i];
                    sumD2 += Math.Pow(depth, 2);
                    sumDQ += depth * dischargePerCell[i];
                    cellCount++;
                    if (cellCount >= numCells)
                    {
                        break;
                    }
                }
            }

            double D = sumD2 - totDepth * totDepth / numCells;
            if (Math.Abs(D) > 0)
            {
                slope = (sumDQ - totDepth * sumQ / numCells) / D;
                offset = (sumQ - slope * totDepth) / numCells;
            }
            else
            {
                slope = 0;
                offset = 0;
            }
            // If no cell in the range is unmasked, the sums stayed zero and the zero line from
            // above is kept.
            for (int i = start; i < start + goodCellCount; i++)
            {
                if (result.VelocityMask[i] == (ushort)VelocityMask.None)
                {
                    double depth = cellStart + (i + 0.5) * cellSize;
                    offset = dischargePerCell[i] - slope * depth;
                    return;
                }
            }
        }
    }
}
