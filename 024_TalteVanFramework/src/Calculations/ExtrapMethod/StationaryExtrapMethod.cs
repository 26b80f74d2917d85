/*
 * Turns averaged station profiles into depth–velocity data, fits power-law curves with different
 * top and bottom extrapolation choices, and turns the chosen fit into a depth-averaged velocity.
 * CalculateExtrapData builds a StationaryExtrapData from a StationTable. GetSelectFit feeds that
 * data through CalculateFitData several times to choose the automatic top method, bottom method
 * and exponent. CalculateExtrapMeanVelocity combines an extrapolated top layer, the measured
 * middle and an extrapolated bottom layer into one mean. CalculateExtrapMeanVelocitySensitivity
 * compares mean velocities computed elsewhere against a reference chosen from the fit. The class
 * keeps no instance state, so the methods depend only on their arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.Statistics;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using MathNet.Numerics.LinearRegression;
using Double = System.Double;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of stations, and calls need no set order
    /// beyond building the data before fitting it.
    /// </summary>
    public class StationaryExtrapMethod
    {
        /// <summary>
        /// Multiplying by this turns degrees into radians; for example 90 × π/180 = π/2.
        /// </summary>
        private const double Deg2Rad = Math.PI / 180.0;


        /// <summary>
        /// Each profile row is indexed by position inside the valid cell window, not by absolute
        /// cell index. The averaged velocities are copied from the station's averaged result, not
        /// recomputed from the rows. ValidDataIndex ends up holding every position
        /// 0..validCellCount-1, including positions whose velocity is NaN.
        /// </summary>
        public StationaryExtrapData CalculateExtrapData(StationaryCalculationsHelperStationData stationaryCalculationsHelperStationData,
            StationTable stationTable, double taglineAzimuth)
        {
            var samplesUsedForProfileAveraging =
                stationaryCalculationsHelperStationData.SamplesUsedForProfileAveraging;
            var numbOfProfiles = samplesUsedForProfileAveraging.Count;
            var stationMeasurementResults = stationTable.StationMeasurementResults;

            var riverMoving = stationTable.StationRiverMoving;
            var cellStart = riverMoving.PResult.CellStartInM;
            var cellSize = riverMoving.PResult.CellSizeInM;
            var validCellCount = riverMoving.PResult.Extrapolation.ValidCellCount;
            var firstGoodCellIndex = riverMoving.PResult.Extrapolation.FirstGoodCellIndex;
            var isMagVelocityMethodEnabled = stationTable.StationSetup.IsMagnitudeVelocityMethodEnabled;
            var flowAngleCorrection = stationTable.StationSetup.FlowAngleCorrection;

            // The compass flag chooses both the plane of ProfileVelocity that is read, through
            // (int)coordEnumType as its first index, and the projection angle below.
            var coordEnumType = stationTable.StationSetup.EnableCompass ? CoordinateSystem.Xyz : CoordinateSystem.Enu;
            // This holds an angle in radians, not a sine. The XYZ default of
            // 3π/2 is used as the projection angle directly.
            double alpha = 3 * Math.PI / 2;

            // For ENU the angle is 90° minus the tagline azimuth; for example an azimuth of 30°
            // gives 60°, which is π/3.
            if (coordEnumType == CoordinateSystem.Enu)
                alpha = Deg2Rad * (90 - taglineAzimuth);

            // Sized for numbOfProfiles rows and validCellCount cells per averaged array.
            var sE = new StationaryExtrapData(numbOfProfiles, validCellCount);

            for (var i = 0; i < numbOfProfiles; i++)
            {
                // Each profile gets its own row with validCellCount entries.
                sE.NormalVelocity[i] = new double[validCellCount];
                var kvpRiverSampleRiverMovingDischargePairing = samplesUsedForProfileAveraging[i];
                var mainTrackX = kvpRiverSampleRiverMovingDischargePairing.Value.PResult.SpatialTrack.VelocityInMs[0];
                var mainTrackY = kvpRiverSampleRiverMovingDischargePairing.Value.PResult.SpatialTrack.VelocityInMs[1];
                var countK = 0;
                // j walks absolute cell indexes while countK is the 0-based position in the row;
                // with firstGoodCellIndex 3 and validCellCount 4, j runs 3..6 while countK runs
                // 0..3.
                for (var j = firstGoodCellIndex; j < firstGoodCellIndex + validCellCount; j++)
                {
                    // Preset to NaN so that a position left without a projected value reads as
                    // missing.
                    sE.NormalVelocity[i][countK] = Double.NaN;

                    // Subtracts the sample's track velocity, the first two components of
                    // SpatialTrack.VelocityInMs, from the cell's horizontal components.
                    var cellTrackX = kvpRiverSampleRiverMovingDischargePairing.Value.ProfileVelocity[(int)coordEnumType, 0, j] - mainTrackX;
                    var cellTrackY = kvpRiverSampleRiverMovingDischargePairing.Value.ProfileVelocity[(int)coordEnumType, 1, j] - mainTrackY;
                    // When either component is NaN, the cell is skipped without advancing countK
                    // and without adding to NumberOfValidVelocityCells.
                    if (double.IsNaN(cellTrackX) || double.IsNaN(cellTrackY)) continue;

                    // With the magnitude method, speed is scaled by the cosine of the flow angle
                    // correction; 1.0 at 60° gives 0.5. Otherwise the value is −x·sin α + y·cos α.
                    // For ENU with azimuth 90°, α = 0 and the result is y. For the XYZ default, α
                    // = 3π/2, so sin = −1, cos ≈ 0 and the result is x.
                    if (isMagVelocityMethodEnabled)
                        sE.NormalVelocity[i][countK] = Math.Sqrt(cellTrackX * cellTrackX + cellTrackY * cellTrackY) *
                                                       Math.Cos(flowAngleCorrection * Deg2Rad);
                    else
                        sE.NormalVelocity[i][countK] = (-cellTrackX) * Math.Sin(alpha) + cellTrackY * Math.Cos(alpha);


                    // Counts, per cell position, how many profiles supplied a usable value.
                    sE.NumberOfValidVelocityCells[countK]++;

                    countK++;
                }
            }

            // Running sum used for the mean measured velocity below.
            var averagedNormalVelocity = 0.0;
            var countL = 0;
            // The cell centre depth is cellStart + i·cellSize + cellSize/2. With cellStart 0.5,
            // cellSize 0.25 and i = 3, that is 1.375. With a station depth of 3.0, AveragedCellZ
            // becomes 1.625, the distance from the cell centre down to the station depth.
            for (var i = firstGoodCellIndex; i < firstGoodCellIndex + validCellCount; i++)
            {
                var cellDepth = cellStart + i * cellSize + cellSize / 2;
                sE.AveragedCellDepth[countL] = cellDepth;
                sE.AveragedNormalVelocity[countL] =
                    stationTable.StationRiverMoving.PResult.NormalVelocity[i];
                sE.AveragedCellZ[countL] = stationMeasurementResults.StationDepth - cellDepth;
                averagedNormalVelocity += sE.AveragedNormalVelocity[countL];
                countL++;
            }

            sE.AveragedDepth = stationMeasurementResults.StationDepth;
            // A NaN in any averaged cell makes this mean NaN, and a validCellCount of zero gives
            // 0/0, which is NaN.
            sE.AveragedMeasuredNormalVelocity = averagedNormalVelocity / validCellCount;
            sE.CellSize = cellSize;
            // Cleared and refilled so that every position is marked valid; the fitting code reads
            // cells only through this list.
            sE.ValidDataIndex.Clear();
            for (var i = 0; i < validCellCount; i++)
            {
                sE.ValidDataIndex.Add(i);
            }

            return sE;
        }

        /// <summary>
        /// Returns null when no cell is valid. It starts from a power/power fit with an optimized
        /// exponent and defaults both exponents to 0.1667. Only with more than six residuals does
        /// it run the tests that can swap in a fixed exponent or a constant-top, no-slip-bottom
        /// model. SelectedFitData is then evaluated from the automatic choice and replaced by the
        /// manual settings when FitMethod is Manual, while UAuto and ZAuto keep the automatic
        /// profile.
        /// </summary>
        public SelectFit GetSelectFit(StationaryExtrapData stationaryExtrapData, FitMethod fitMethod,
            ExtrapolationMethod topMethodManual,
            ExtrapolationMethod bottomMethodManual, double exponentManual)
        {
            if (stationaryExtrapData.ValidDataIndex.Count == 0)
                return null;


            var selectFit = new SelectFit();

            // This is the baseline fit. CalculateFitData returns null only for an empty
            // ValidDataIndex, which the check above rules out.
            var fitData = CalculateFitData(stationaryExtrapData, ExtrapolationMethod.PowerFit,
                ExtrapolationMethod.PowerFit, ExponentMethod.Optimize, 0);



            selectFit.FitMethod = fitMethod;
            selectFit.PpExponent = fitData.Exponent;


            var exponent95ConfidenceInterval = fitData.Exponent95ConfidenceInterval;

            // Positions follow ValidDataIndex order, so index 0 is the shallowest cell with the
            // largest z, and n-1 is the deepest cell with the smallest z.
            var n = stationaryExtrapData.ValidDataIndex.Count;
            var validAveragedCellZ =
                Enumerable.Range(0, n).Select(ix => stationaryExtrapData.AveragedCellZ[
                    stationaryExtrapData.ValidDataIndex[ix]]).ToArray();
            var validAveragedNormalVelocity =
                Enumerable.Range(0, n).Select(ix => stationaryExtrapData.AveragedNormalVelocity[
                    stationaryExtrapData.ValidDataIndex[ix]]).ToArray();

            selectFit.TopMethodAuto = ExtrapolationMethod.PowerFit;
            selectFit.BottomMethodAuto = ExtrapolationMethod.PowerFit;
            selectFit.ExponentAuto = 0.1667;
            selectFit.NsExponent = 0.1667;


            // For power/power the residual count equals n, so this branch needs n ≥ 7. That also
            // makes the first four cells and the middle pair used below exist.
            if (fitData.Residuals.Count > 6)
            {
                // res1 sums measured minus fitted velocity over the two deepest cells, res2 over
                // the two top cells, and res3 over the two cells around the middle. With n = 9,
                // middleIndex is 4, so res3 uses positions 3 and 4.
                var u1 = new[]
                {
                    validAveragedNormalVelocity[n - 2],
                    validAveragedNormalVelocity[n - 1]
                };
                var v1 = new[]
                {
                    fitData.Coefficient * Math.Pow(validAveragedCellZ[n - 2], fitData.Exponent),
                    fitData.Coefficient * Math.Pow(validAveragedCellZ[n - 1], fitData.Exponent)
                };

                var res1 = new[] {u1[0] - v1[0], u1[1] - v1[1]}.Sum();

                var u2 = new[]
                {
                    validAveragedNormalVelocity[0],
                    validAveragedNormalVelocity[1]
                };
                var v2 = new[]
                {
                    fitData.Coefficient * Math.Pow(validAveragedCellZ[0], fitData.Exponent),
                    fitData.Coefficient * Math.Pow(validAveragedCellZ[1], fitData.Exponent)
                };
                var res2 = new[] {u2[0] - v2[0], u2[1] - v2[1]}.Sum();

                var middleIndex = n / 2;
                var u3 = new[]
                {
                    validAveragedNormalVelocity[middleIndex - 1],
                    validAveragedNormalVelocity[middleIndex]
                };
                var v3 = new[]
                {
                    fitData.Coefficient * Math.Pow(validAveragedCellZ[middleIndex - 1], fitData.Exponent),
                    fitData.Coefficient * Math.Pow(validAveragedCellZ[middleIndex], fitData.Exponent)
                };
                var res3 = new[] {u3[0] - v3[0], u3[1] - v3[1]}.Sum();


                selectFit.TopMethodAuto = ExtrapolationMethod.PowerFit;
                selectFit.BottomMethodAuto = ExtrapolationMethod.PowerFit;

                // Fits a straight line v = a + b·z through the four top cells. Fit.Line returns
                // the intercept as Item1 and the slope as Item2.
                var validZTop = Enumerable.Range(0, 4)
                    .Select(ix => validAveragedCellZ[ix]).ToArray();
                var validVTop = Enumerable.Range(0, 4)
                    .Select(ix => validAveragedNormalVelocity[ix]).ToArray();
                var topLineFit = Fit.Line(validZTop, validVTop);

                var validVModel =
                    Enumerable.Range(0, 4).Select(ix => topLineFit.Item1 + topLineFit.Item2 * validZTop[ix]).ToArray();
                var res = Enumerable.Range(0, 4).Select(ix => validVTop[ix] - validVModel[ix]).ToArray();
                // GoodnessOfFit.RSquared takes the modelled values first and the observed values
                // second.
                selectFit.TopRSquared = GoodnessOfFit.RSquared(validVModel, validVTop);

                var resAvg = Statistics.Mean(res.Select(Math.Abs).ToArray());
                var resId = res.Select(el => Math.Pow(el, 2)).Sum();
                // Residuals of 0.02, −0.02, 0.02, −0.02 give resAvg 0.02 and resId 0.0016, so
                // TopFitR2 = 1 − 0.08 = 0.92.
                selectFit.TopFitR2 = 1 - resId / resAvg;

                // Because && binds tighter than ||, the outer test is R² < 0.8, or 0.1667 lying
                // strictly inside the interval. When that holds and the top line fits poorly, the
                // baseline is refitted with the exponent fixed at 0.1667.
                if (fitData.RSquared < 0.8 ||
                    0.1667 > fitData.Exponent95ConfidenceInterval[0] &&
                    0.1667 < fitData.Exponent95ConfidenceInterval[1])
                    if (Math.Abs(selectFit.TopFitR2) < 0.8 || selectFit.TopRSquared < 0.9)
                        fitData = CalculateFitData(stationaryExtrapData, ExtrapolationMethod.PowerFit,
                            ExtrapolationMethod.PowerFit, ExponentMethod.Manual, 0.1667);

                selectFit.ExponentAuto = fitData.Exponent;
                selectFit.FitRSquared = fitData.RSquared;

                // For a power/power fit the last Z entry is the averaged depth itself. TopMaxDiff
                // is therefore the fitted surface velocity minus the top line extended to the same
                // z.
                selectFit.TopMaxDiff = fitData.U[fitData.U.Count - 1] -
                                       (topLineFit.Item1 + topLineFit.Item2 * stationaryExtrapData.AveragedDepth);

                // With Optimize, this constant/no-slip fit uses only the deepest third of the
                // cells. It drops to the default exponent when that third holds fewer than four
                // cells.
                var fitDataConstantNoSlip = CalculateFitData(stationaryExtrapData,
                    ExtrapolationMethod.Constant, ExtrapolationMethod.NoSlip,
                    ExponentMethod.Optimize, 0);
                selectFit.NsExponent = fitDataConstantNoSlip.Exponent;
                selectFit.BottomRSquared = fitDataConstantNoSlip.RSquared;

                // Rounded to two decimals so that it can match the 0.01 spacing of the Z grid; a
                // depth of 3.456 gives 0.35. When either search below finds no match, BottomDiff
                // keeps its previous value.
                double zBottom = Math.Round(0.1 * stationaryExtrapData.AveragedDepth, 2);

                var idx1 = -1;
                var idx2 = -1;
                for (var i = 0; i < fitData.Z.Count; i++)
                    if (Math.Abs(fitData.Z[i] - zBottom) < 1e-6)
                    {
                        idx1 = i;
                        break;
                    }

                for (var i = 0; i < fitDataConstantNoSlip.Z.Count; i++)
                    if (Math.Abs(fitDataConstantNoSlip.Z[i] - zBottom) < 1e-6)
                    {
                        idx2 = i;
                        break;
                    }

                if (idx1 >= 0 && idx2 >= 0)
                    selectFit.BottomDiff = fitData.U[idx1] - fitDataConstantNoSlip.U[idx2];

                // Each trigger is measured against the mean measured velocity. c1 flags a top
                // mismatch over 10% when the surface fit sits above the line or the top cell
                // differs from it by more than 5%. c2 flags a bottom difference over 10% with a
                // no-slip R² above 0.6.
                var avgMeasV = stationaryExtrapData.AveragedMeasuredNormalVelocity;
                var c1 = Math.Abs(selectFit.TopMaxDiff) > 0.1 * avgMeasV && (selectFit.TopMaxDiff > 0 ||
                         Math.Abs(validAveragedNormalVelocity[0]-fitData.U[fitData.U.Count-1]) > 0.05*avgMeasV);
                var c2 = Math.Abs(selectFit.BottomDiff) > 0.1 * avgMeasV && selectFit.BottomRSquared > 0.6;

                var c4 = false;

                // Despite their names, zFirst and zLast hold the velocities of the first and last
                // valid cells; c4 flags a change of sign between them.
                var zFirst = stationaryExtrapData.AveragedNormalVelocity[stationaryExtrapData.ValidDataIndex[0]];
                var zLast =
                    stationaryExtrapData.AveragedNormalVelocity[
                        stationaryExtrapData.ValidDataIndex[n - 1]];
                if (!(double.IsNaN(zFirst) || double.IsNaN(zLast)))
                    c4 = Math.Sign(zFirst) != Math.Sign(zLast);

                // With res1 = 0.05, res2 = 0.04, res3 = 0.01 and avgMeasV = 0.5, the signs give 1
                // × 1 == 1, and 0.09 > 0.05, so dEq is true.
                var dEq = false;

                if (!(double.IsNaN(res1) || double.IsNaN(res2) || double.IsNaN(res3)))
                    dEq = Math.Sign(res1) * Math.Sign(res2) == Math.Sign(res3) && Math.Abs(res1 + res2) > 0.1 * avgMeasV;

                // Any trigger switches to a constant top and a no-slip bottom.
                if (c1 || c2 || c4 || dEq)
                {
                    selectFit.BottomMethodAuto = ExtrapolationMethod.NoSlip;
                    // The no-slip exponent is kept only when its fit explains more than 80% of the
                    // variance. Otherwise the exponent falls back to 0.1667 and FitRSquared is set
                    // to NaN.
                    if (fitDataConstantNoSlip.RSquared > 0.8)
                    {
                        selectFit.ExponentAuto = fitDataConstantNoSlip.Exponent;
                        selectFit.FitRSquared = fitDataConstantNoSlip.RSquared;
                    }
                    else
                    {
                        selectFit.ExponentAuto = 0.1667;
                        selectFit.FitRSquared = double.NaN;
                    }

                    if (!(double.IsNaN(fitDataConstantNoSlip.Exponent95ConfidenceInterval[0]) ||
                          double.IsNaN(fitDataConstantNoSlip.Exponent95ConfidenceInterval[1])))
                    {
                        exponent95ConfidenceInterval[0] = fitDataConstantNoSlip.Exponent95ConfidenceInterval[0];
                        exponent95ConfidenceInterval[1] = fitDataConstantNoSlip.Exponent95ConfidenceInterval[1];
                    }
                    else
                    {
                        exponent95ConfidenceInterval[0] = double.NaN;
                        exponent95ConfidenceInterval[1] = double.NaN;
                    }


                    selectFit.TopMethodAuto = ExtrapolationMethod.Constant;
                }
                else
                {
                    // Keeps the baseline exponent, which is 0.1667 when the refit above ran.
                    selectFit.ExponentAuto = fitData.Exponent;
                }
            }

            // Evaluated with a fixed exponent so that the chosen value is not re-optimized.
            // CalculateFitData turns a PowerFit top into Constant whenever the bottom is NoSlip.
            selectFit.SelectedFitData = CalculateFitData(stationaryExtrapData,
                selectFit.TopMethodAuto, selectFit.BottomMethodAuto,
                ExponentMethod.Manual, selectFit.ExponentAuto);

            selectFit.UAuto = selectFit.SelectedFitData.U;
            selectFit.ZAuto = selectFit.SelectedFitData.Z;

            // Only SelectedFitData is replaced; UAuto and ZAuto still describe the automatic fit.
            if (selectFit.FitMethod == FitMethod.Manual)

                selectFit.SelectedFitData = CalculateFitData(stationaryExtrapData,
                    topMethodManual, bottomMethodManual, ExponentMethod.Manual, exponentManual);

            return selectFit;
        }


        /// <summary>
        /// Weights three layer velocities by their thickness: h1 from the top of the depth to zTop,
        /// h2 over the measured cells, and h3 from zBottom down to zero. With depth 3, cellStart
        /// 0.5, cellSize 0.25 and good cells 0..7, zTop = 2.5, zBottom = 0.5 and the layers are
        /// 0.5, 2.0 and 0.5. Upper 0.8, mid 1.0 and lower 0.6 then give (0.4 + 2.0 + 0.3)/3 = 0.9.
        /// </summary>
        public double CalculateExtrapMeanVelocity(StationTable stationTable,
            StationaryExtrapData stationaryExtrapData,
            ExtrapolationMethod topExtrapolationMethod, ExtrapolationMethod bottomExtrapolationMethod,
            ProfilePartType topProfilePartType
            , ProfilePartType bottomProfilePartType, double exponent)
        {
            const double minDepth = 0.0;
            var modifiedTopProfilePart = new ProfilePart(topProfilePartType, 0.2, 1);
            var modifiedTopExtrapolation = new ExtrapolationFit(topExtrapolationMethod,
                modifiedTopProfilePart, exponent);

            var modifiedBottomProfilePart = new ProfilePart(bottomProfilePartType, 0.2, 1);
            var modifiedBottomExtrapolation = new ExtrapolationFit(bottomExtrapolationMethod,
                modifiedBottomProfilePart, exponent);

            var riverMoving = stationTable.StationRiverMoving;
            var cellStart = riverMoving.PResult.CellStartInM;
            var cellSize = riverMoving.PResult.CellSizeInM;
            var firstGoodCellIndex = riverMoving.PResult.Extrapolation.FirstGoodCellIndex;
            var lastGoodCellIndex = riverMoving.PResult.Extrapolation.LastGoodCellIndex;
            var validCellCount = riverMoving.PResult.Extrapolation.ValidCellCount;

            var dh = 0.0;
            var averagedDepth = stationaryExtrapData.AveragedDepth;
            var depth100Percent = averagedDepth - minDepth;
            double zTop = depth100Percent, zBottom = depth100Percent;
            // With no valid cells, zTop and zBottom stay at the full depth. h1 and h2 become 0 and
            // both extrapolated velocities are 0, so the result is 0.
            if (validCellCount > 0)
            {
                zTop = averagedDepth - (cellStart + firstGoodCellIndex * cellSize);
                zBottom = zTop - (lastGoodCellIndex - firstGoodCellIndex + 1) * cellSize;
            }

            var h1 = depth100Percent - zTop;
            var h2 = zTop - zBottom;
            var h3 = zBottom;

            var midVelocity = stationaryExtrapData.AveragedMeasuredNormalVelocity;

            var upperVelocity = validCellCount == 0
                ? 0
                : GetExtrapolatedTopVelocity(stationTable, stationaryExtrapData, modifiedTopExtrapolation,
                    midVelocity, depth100Percent, zTop, zBottom);

            var lowerVelocity = validCellCount == 0
                ? 0
                : GetExtrapolatedBottomVelocity(stationTable, stationaryExtrapData,
                    modifiedBottomExtrapolation, midVelocity, zTop, zBottom);

            var averagedVelocity = 0.0;
            // A zero depth skips the division and returns 0.
            if (Math.Abs(depth100Percent) > 0) 
                averagedVelocity = (upperVelocity * h1 + midVelocity * h2 + lowerVelocity * h3) / depth100Percent;

            return averagedVelocity;
        }

        /// <summary>
        /// The top layer runs from zTop up to dH, and the measured layer from zBot to zTop. The
        /// PowerFit case scales midVelocity by the power-law ratio between those two layers.
        /// Methods other than PowerFit, ThreePointSlope and Constant return 0.
        /// </summary>
        private double GetExtrapolatedTopVelocity(StationTable stationTable, StationaryExtrapData stationaryExtrapData,
            ExtrapolationFit modifiedTopExtrapolation, double midVelocity, double dH, double zTop, double zBot)
        {
            var riverMoving = stationTable.StationRiverMoving;
            var cellStart = riverMoving.PResult.CellStartInM;
            var cellSize = riverMoving.PResult.CellSizeInM;
            var firstGoodCellIndex = riverMoving.PResult.Extrapolation.FirstGoodCellIndex;
            var validCellCount = riverMoving.PResult.Extrapolation.ValidCellCount;

            // n is one plus the fit's Coefficient and serves as the power in the layer integrals.
            var n = 1 + modifiedTopExtrapolation.Coefficient;
            var upperVelocity = 0.0;
            switch (modifiedTopExtrapolation.Method)
            {
                case ExtrapolationMethod.PowerFit:
                    upperVelocity = midVelocity;

                    var ds = Math.Pow(zTop, n) - Math.Pow(zBot, n);
                    if (ds > 0)
                    {
                        // c = (dH^n − zTop^n)/(zTop^n − zBot^n). For n = 1 the factor reduces to 1
                        // and the top velocity equals midVelocity. When ds is not positive,
                        // midVelocity is returned unscaled.
                        var c = (Math.Pow(dH, n) - Math.Pow(zTop, n)) / ds;
                        upperVelocity *= (zTop - zBot) * (c / (dH - zTop));
                    }

                    break;
                // With fewer than three cells the result is midVelocity; with three to five it is
                // the mean of the first three cells; with six or more it comes from a
                // least-squares line through the first three cells.
                case ExtrapolationMethod.ThreePointSlope:
                    if (validCellCount < 6)
                    {
                        if (validCellCount < 3)
                        {
                            upperVelocity = midVelocity;
                        }
                        else
                        {
                            upperVelocity = (stationaryExtrapData.AveragedNormalVelocity[0] +
                                             stationaryExtrapData.AveragedNormalVelocity[1] +
                                             stationaryExtrapData.AveragedNormalVelocity[2]) / 3;
                        }
                    }
                    else
                    {
                        var zSum = 0.0;
                        var yzSum = 0.0;
                        var z2Sum = 0.0;
                        var ySum = 0.0;
                        // count is fixed at 3, so the loop stops after the first three cells even
                        // when more are valid.
                        var count = 3;
                        var k = 0;
                        for (var i = 0; i < validCellCount; i++)
                        {
                            var z = stationaryExtrapData.AveragedCellDepth[i];
                            var v = stationaryExtrapData.AveragedNormalVelocity[i];

                            zSum = zSum + z;
                            ySum = ySum + v;
                            z2Sum = z2Sum + Math.Pow(z, 2);
                            yzSum = yzSum + z * v;

                            k++;
                            if (k >= count)
                                break;
                        }

                        var zDiff = z2Sum - (zSum * zSum) / count;
                        var slope = 0.0;
                        // A near-zero spread of depths leaves the slope at 0, so the result
                        // becomes the first cell's velocity.
                        if (Math.Abs(zDiff) > 1e-4)
                            slope = (yzSum - zSum * ySum / count) / zDiff;

                        // The line is anchored at the first cell's point rather than at the
                        // regression intercept.
                        var intercept = stationaryExtrapData.AveragedNormalVelocity[0] -
                                        slope * stationaryExtrapData.AveragedCellDepth[0];

                        // This equals intercept + slope·d/2, where d is the depth of the top edge
                        // of the first good cell. It is the line's value halfway down the
                        // unmeasured top layer.
                        upperVelocity = (2 * intercept + slope * (cellStart + firstGoodCellIndex * cellSize)) / 2;
                    }

                    break;
                case ExtrapolationMethod.Constant:
                    upperVelocity = stationaryExtrapData.AveragedNormalVelocity[0];
                    break;
                default:
                    break;
            }

            return upperVelocity;
        }

        /// <summary>
        /// PowerFit starts from midVelocity, and NoSlip starts from the mean of the deepest cells.
        /// Both are then scaled by a power-law factor. In the PowerFit case that factor is the
        /// ratio of the power-law means over the bottom layer and over zBot..zTop. Other methods
        /// start from 0.
        /// </summary>
        private double GetExtrapolatedBottomVelocity(StationTable stationTable, StationaryExtrapData stationaryExtrapData,
            ExtrapolationFit modifiedBottomExtrapolation, double midVelocity, double zTop, double zBot)
        {
            var riverMoving = stationTable.StationRiverMoving;
            var cellStart = riverMoving.PResult.CellStartInM;
            var cellSize = riverMoving.PResult.CellSizeInM;
            var lastGoodCellIndex = riverMoving.PResult.Extrapolation.LastGoodCellIndex;
            var firstGoodCellIndex = riverMoving.PResult.Extrapolation.FirstGoodCellIndex;
            var validCellCount = riverMoving.PResult.Extrapolation.ValidCellCount;

            double zTopLower = zTop;
            double zBotLower = zBot;
            var averagedDepth = stationaryExtrapData.AveragedDepth;
            var z = 1 + modifiedBottomExtrapolation.Coefficient;

            var lowerVelocity = 0.0;
            switch (modifiedBottomExtrapolation.Method)
            {
                case ExtrapolationMethod.PowerFit:
                    lowerVelocity = midVelocity;
                    break;
                case ExtrapolationMethod.NoSlip:
                    // This is the fractional cell index whose centre sits at depth (1 −
                    // ProfileFraction)·averagedDepth. With depth 3, fraction 0.2, cellStart 0.5
                    // and cellSize 0.25, it is (2.4 − 0.625)/0.25 = 7.1.
                    var indexZFrom5Percent = ((averagedDepth - averagedDepth * modifiedBottomExtrapolation.ProfilePart.ProfileFraction) - cellStart - cellSize / 2) / cellSize;

                    int indexZFrom;
                    // Rounds up unless the value is within 0.0001 of an integer, so 7.1 becomes 8.
                    if (Math.Abs((int) indexZFrom5Percent - indexZFrom5Percent) < 0.0001)
                        indexZFrom = (int) indexZFrom5Percent; //8.00xx -> 8
                    else
                        indexZFrom = (int) indexZFrom5Percent + 1; //8.45 -> 9

                    // When indexZFrom lies past the last good cell, only the final cell is used;
                    // with last good index 9 and indexZFrom 8, nLast is 2.
                    var nLast = 1; //at least 1 point
                    if (indexZFrom <= lastGoodCellIndex)
                        nLast = lastGoodCellIndex - indexZFrom + 1;

                    // Converts the count into a start position inside the valid window, whose
                    // positions run from 0 to validCellCount-1.
                    var startNoSlipIndex = validCellCount - nLast;
                    var lastNoSlipIndex = startNoSlipIndex + nLast - 1;
                    lowerVelocity = stationaryExtrapData.AveragedNormalVelocity[validCellCount - 1];

                    // A negative start keeps the last cell's velocity along with the original zTop
                    // and zBot span.
                    if (startNoSlipIndex >= 0)
                    {
                        lowerVelocity = 0;
                        for (var i = startNoSlipIndex; i < validCellCount; i++)
                            lowerVelocity += stationaryExtrapData.AveragedNormalVelocity[i];

                        lowerVelocity /= (validCellCount - startNoSlipIndex);
                        // The span covered by the averaged cells, measured upward from the
                        // averaged depth as in zTop.
                        zTopLower = averagedDepth - (cellStart + (firstGoodCellIndex + startNoSlipIndex) * cellSize);
                        zBotLower = averagedDepth - (cellStart + (firstGoodCellIndex + lastNoSlipIndex + 1) * cellSize);
                    }

                    break;
                default:
                    break;
            }

            // With z = 1 and the PowerFit span, the factor reduces to 1, leaving midVelocity. The
            // factor is skipped when ds is not positive or zBot is essentially zero.
            var ds = Math.Pow(zTopLower, z) - Math.Pow(zBotLower, z);

            if (ds > 0)
            {
                var c = Math.Pow(zBot, z) / ds;
                if (zBot > 1e-7)
                    lowerVelocity *= (zTopLower - zBotLower) * (c / zBotLower);
            }

            return lowerVelocity;
        }


        /// <summary>
        /// The reference is the manual mean for a manual fit. Otherwise the top method picks the
        /// family, with PowerFit, Constant, or else three-point. The optimized variant is chosen
        /// when ExponentAuto differs from 0.1667 by at least 1e-4. Every other mean is reported as
        /// a percent difference from that reference.
        /// </summary>
        public ExtrapMeanVelocitySensitivity CalculateExtrapMeanVelocitySensitivity(SelectFit selectFit,
            double meanVelocityPowerPower, double meanVelocityPowerPowerOptimize,
            double meanVelocityConstantNoSlip, double meanVelocityConstantNoSlipOptimize,
            double meanVelocity3PointSlopeNoSlip, double meanVelocity3PointSlopeNoSlipOptimize,
            double meanVelocityManual)
        {
            var emv = new ExtrapMeanVelocitySensitivity();
            emv.MeanVelocityPowerPower = meanVelocityPowerPower;
            emv.MeanVelocityPowerPowerOptimize = meanVelocityPowerPowerOptimize;
            emv.MeanVelocityConstantNoSlip = meanVelocityConstantNoSlip;
            emv.MeanVelocityConstantNoSlipOptimize = meanVelocityConstantNoSlipOptimize;
            emv.MeanVelocity3PointSlopeNoSlip = meanVelocity3PointSlopeNoSlip;
            emv.MeanVelocity3PointSlopeNoSlipOptimize = meanVelocity3PointSlopeNoSlipOptimize;

            var baseValue = 0.0;

            if (selectFit.FitMethod == FitMethod.Manual)
            {
                baseValue = meanVelocityManual;
                emv.ReferenceMeanVelocitySensitivityMethod = ReferenceMeanVelocitySensitivityMethod.Manual;
            }
            else
            {
                var isOptimal = !(Math.Abs(selectFit.ExponentAuto - 0.1667) < 1e-4);
                var method = selectFit.TopMethodAuto;
                switch (method)
                {
                    case ExtrapolationMethod.PowerFit:
                        baseValue = isOptimal ? meanVelocityPowerPowerOptimize : meanVelocityPowerPower;
                        emv.ReferenceMeanVelocitySensitivityMethod = isOptimal
                            ? ReferenceMeanVelocitySensitivityMethod.PowerPowerOptimized
                            : ReferenceMeanVelocitySensitivityMethod.PowerPower;
                        break;
                    case ExtrapolationMethod.Constant:
                        baseValue = isOptimal ? meanVelocityConstantNoSlipOptimize : meanVelocityConstantNoSlip;
                        emv.ReferenceMeanVelocitySensitivityMethod = isOptimal
                            ? ReferenceMeanVelocitySensitivityMethod.ConstantNoSlipOptimized
                            : ReferenceMeanVelocitySensitivityMethod.ConstantNoSlip;
                        break;
                    // Covers ThreePointSlope and any other top method.
                    default:
                        baseValue = isOptimal ? meanVelocity3PointSlopeNoSlipOptimize : meanVelocity3PointSlopeNoSlip;
                        emv.ReferenceMeanVelocitySensitivityMethod = isOptimal
                            ? ReferenceMeanVelocitySensitivityMethod.ThreePointNoSlipOptimized
                            : ReferenceMeanVelocitySensitivityMethod.ThreePointNoSlip;
                        break;
                }
            }

            // (x − base)/base·100; with base 0.50 and x 0.52 this gives 4. A base of 0 yields
            // infinity or NaN under IEEE division.
            emv.MeanVelocityPowerPowerPercentDifference =
                (meanVelocityPowerPower - baseValue) / baseValue * 100;
            emv.MeanVelocityPowerPowerOptimizePercentDifference =
                (meanVelocityPowerPowerOptimize - baseValue) / baseValue * 100;
            emv.MeanVelocityConstantNoSlipPercentDifference =
                (meanVelocityConstantNoSlip - baseValue) / baseValue * 100;
            emv.MeanVelocityConstantNoSlipOptimizePercentDifference =
                (meanVelocityConstantNoSlipOptimize - baseValue) / baseValue * 100;
            emv.MeanVelocity3PointSlopeNoSlipPercentDifference =
                (meanVelocity3PointSlopeNoSlip - baseValue) / baseValue * 100;
            emv.MeanVelocity3PointSlopeNoSlipOptimizePercentDifference =
                (meanVelocity3PointSlopeNoSlipOptimize - baseValue) / baseValue * 100;

            // The manual difference is filled only for manual fits and otherwise keeps its
            // default.
            if (selectFit.FitMethod == FitMethod.Manual)
                emv.MeanVelocityManualPercentDifference = (meanVelocityManual - baseValue) / baseValue * 100;

            return emv;
        }


        /// <summary>
        /// Builds a Z grid in 0.01 steps, chooses which cells to fit, finds an exponent by the
        /// requested method, and derives the coefficient from cell-averaged power-law integrals. It
        /// then evaluates U on the grid and appends straight top-extension points for the no-slip
        /// models. Only power/power, constant/no-slip and three-point/no-slip set up a grid; other
        /// pairs leave Z empty.
        /// </summary>
        private FitData CalculateFitData(StationaryExtrapData stationaryExtrapData, ExtrapolationMethod topMethod,
            ExtrapolationMethod bottomMethod, ExponentMethod expMethod, double exponent)
        {
            if (stationaryExtrapData.ValidDataIndex.Count == 0)
                return null;

            var fitData = new FitData();
            fitData.TopMethod = topMethod;
            fitData.BottomMethod = bottomMethod;
            fitData.ExpMethod = expMethod;

            // A power top with a no-slip bottom is treated as a constant top.
            if (fitData.BottomMethod == ExtrapolationMethod.NoSlip && fitData.TopMethod == ExtrapolationMethod.PowerFit)
                fitData.TopMethod = ExtrapolationMethod.Constant;

            var lastDataPoint = new List<double>();
            var firstDataPoint = new List<double>();

            var z2Max = 0.0;
            var n = stationaryExtrapData.ValidDataIndex.Count;
            var validZ = new double[n];
            var validV = new double[n];

            // Defaults to all valid positions; the no-slip branches replace it with their subset.
            List<int> validIdx;
            for (var i = 0; i < n; i++)
            {
                var idx = stationaryExtrapData.ValidDataIndex[i];
                validZ[i] = stationaryExtrapData.AveragedCellZ[idx];
                validV[i] = stationaryExtrapData.AveragedNormalVelocity[idx];
                z2Max = Math.Max(validZ[i], z2Max);
            }


            validIdx = stationaryExtrapData.ValidDataIndex;


            var h = stationaryExtrapData.AveragedDepth;
            // The number of 0.01 steps in the depth; a depth of 2.345 gives 235, so the grid runs
            // 0..2.34 and then h.
            var d1Idx = (int) Math.Round(h * 100);

            if (fitData.TopMethod == ExtrapolationMethod.PowerFit &&
                fitData.BottomMethod == ExtrapolationMethod.PowerFit)
            {
                for (var i = 0; i < d1Idx; i++) fitData.Z.Add(i * 0.01);

                fitData.Z.Add(h);
                firstDataPoint.Add(double.NaN);
                lastDataPoint.Add(double.NaN);

                // One point cannot determine an exponent, so the default 0.1667 is used.
                if (n == 1) fitData.ExpMethod = ExponentMethod.Default;
            }
            else if (fitData.TopMethod == ExtrapolationMethod.Constant &&
                     fitData.BottomMethod == ExtrapolationMethod.NoSlip)
            {
                var noslipIdx = new List<int>();

                if (fitData.ExpMethod == ExponentMethod.Optimize)
                {
                    // Takes the deepest third of the positions. With n = 12 these are 8..11, which
                    // is four points. With n = 11 these are 8..10, which falls back to the
                    // default, so optimizing needs n ≥ 12.
                    for (var i = n - n / 3; i < n; i++)
                        noslipIdx.Add(i);

                    if (noslipIdx.Count < 4)
                        fitData.ExpMethod = ExponentMethod.Default;
                }
                else
                {
                    // Picks cells whose z is at most 20% of the depth. With none, the deepest cell
                    // is used; with one or more, those cells are used.
                    var tmpIdx = new List<int>();
                    for (var i = 0; i < n; i++)
                        if (validZ[i] <=
                            stationaryExtrapData.AveragedDepth * 0.20)
                            tmpIdx.Add(i);

                    if (tmpIdx.Count == 0)
                    {
                        noslipIdx.Add(stationaryExtrapData.ValidDataIndex[n - 1]);
                    }
                    else if (tmpIdx.Count == 1)
                    {
                        noslipIdx.Add(stationaryExtrapData.ValidDataIndex[tmpIdx[0]]);
                    }
                    else
                    {
                        foreach (var idx in tmpIdx)
                            noslipIdx.Add(stationaryExtrapData.ValidDataIndex[idx]);
                    }
                }


                // The grid covers z below the top no-slip point. Each step above the highest
                // measured z, z2Max, and below the depth becomes an extension point carrying the
                // top cell velocity. With z2Max 2.50 and depth 2.55 these are roughly 2.51 to
                // 2.54.
                for (var i = 0; i < d1Idx; i++)
                {
                    if (i * 0.01 < stationaryExtrapData.AveragedCellZ[noslipIdx[noslipIdx.Count - 1]])
                        fitData.Z.Add(i * 0.01);

                    var zPoint = z2Max + (i + 1) * 0.01;
                    if (zPoint < stationaryExtrapData.AveragedDepth)
                    {
                        firstDataPoint.Add(zPoint);
                        lastDataPoint.Add(validV[0]);
                    }
                }

                // The NaN entry evaluates to a NaN velocity and separates the fitted curve from
                // the appended extension points.
                fitData.Z.Add(double.NaN);
                validIdx = noslipIdx;
            }
            else if (fitData.TopMethod == ExtrapolationMethod.ThreePointSlope &&
                     fitData.BottomMethod == ExtrapolationMethod.NoSlip)
            {
                var noslipIdx = new List<int>();

                if (fitData.ExpMethod == ExponentMethod.Optimize)
                {
                    for (var i = n - n / 3; i < n; i++)
                        noslipIdx.Add(i);

                    if (noslipIdx.Count < 4)
                        fitData.ExpMethod = ExponentMethod.Default;
                }
                else
                {
                    var tmpIdx = new List<int>();
                    for (var i = 0; i < n; i++)
                        if (validZ[i] <=
                            stationaryExtrapData.AveragedDepth * 0.20)
                            tmpIdx.Add(i);

                    if (tmpIdx.Count == 0)
                    {
                        noslipIdx.Add(stationaryExtrapData.ValidDataIndex[n - 1]);
                    }
                    else if (tmpIdx.Count == 1)
                    {
                        noslipIdx.Add(stationaryExtrapData.ValidDataIndex[tmpIdx[0]]);
                    }
                    else
                    {
                        foreach (var idx in tmpIdx)
                            noslipIdx.Add(stationaryExtrapData.ValidDataIndex[idx]);
                    }
                }


                for (var i = 0; i < d1Idx; i++)
                {
                    if (i * 0.01 < stationaryExtrapData.AveragedCellZ[noslipIdx[noslipIdx.Count - 1]])
                        fitData.Z.Add(i * 0.01);

                    var zPoint = z2Max + (i + 1) * 0.01;
                    if (zPoint < stationaryExtrapData.AveragedDepth)
                        firstDataPoint.Add(zPoint);
                }

                fitData.Z.Add(double.NaN);
                validIdx = noslipIdx;

               

                // With fewer than six cells the extension carries the top cell velocity. Otherwise
                // it follows a QR least-squares line through the three top cells, where coeff[0]
                // is the intercept and coeff[1] is the slope.
                if (n < 6)
                {
                    foreach (var z in firstDataPoint)
                    {
                        lastDataPoint.Add(validV[0]);
                    }
                }
                else
                {
                    var coeff = Fit.Polynomial(new[] {validZ[0], validZ[1], validZ[2]},
                        new[] {validV[0], validV[1], validV[2]}, 1, DirectRegressionMethod.QR);

                    foreach (var z in firstDataPoint)
                    {
                        lastDataPoint.Add(z * coeff[1] + coeff[0]);
                    }
                }
            }

            // Gathers the (z, v) pairs actually used for fitting.
            var numbOfPoints = validIdx.Count;
            var zFit = new double[numbOfPoints];
            var yFit = new double[numbOfPoints];

            for (var i = 0; i < numbOfPoints; i++)
            {
                var idx = validIdx[i];
                zFit[i] = stationaryExtrapData.AveragedCellZ[idx];
                yFit[i] = stationaryExtrapData.AveragedNormalVelocity[idx];
            }

            // NaN defaults remain whenever two or fewer points skip the R² and interval step.
            fitData.Exponent = double.NaN;
            fitData.Exponent95ConfidenceInterval = new[] {double.NaN, double.NaN};
            fitData.RSquared = double.NaN;
            switch (fitData.ExpMethod)
            {
                case ExponentMethod.Manual:
                    var userDefinedCoeff = exponent;
                    // With a single basis function z^p and no intercept, this gives the
                    // least-squares multiplier b in v ≈ b·z^p.
                    var b1 = Fit.LinearCombination(zFit, yFit, t => Math.Pow(t, userDefinedCoeff));
                    fitData.Exponent = userDefinedCoeff;

                    if (zFit.Length > 2)
                    {
                        var yFitLc = new double[yFit.Length];
                        for (var i = 0; i < yFitLc.Length; i++)
                            yFitLc[i] = b1[0] * Math.Pow(zFit[i], userDefinedCoeff);

                        fitData.RSquared = GoodnessOfFit.RSquared(yFitLc, yFit);

                        var exp95Ci = GetCoefficientConfidenceInterval(zFit, yFit, b1[0]);
                        fitData.Exponent95ConfidenceInterval[0] = exp95Ci.Item1;
                        fitData.Exponent95ConfidenceInterval[1] = exp95Ci.Item2;
                    }

                    break;
                case ExponentMethod.Default:
                    var b2 = Fit.LinearCombination(zFit, yFit, t => Math.Pow(t, 0.1667));
                    fitData.Exponent = 0.1667;

                    if (zFit.Length > 2)
                    {
                        var yFitLc = new double[yFit.Length];
                        for (var i = 0; i < yFitLc.Length; i++)
                            yFitLc[i] = b2[0] * Math.Pow(zFit[i], 0.1667);

                        fitData.RSquared = GoodnessOfFit.RSquared(yFitLc, yFit);

                        var exp95Ci = GetCoefficientConfidenceInterval(zFit, yFit, b2[0]);
                        fitData.Exponent95ConfidenceInterval[0] = exp95Ci.Item1;
                        fitData.Exponent95ConfidenceInterval[1] = exp95Ci.Item2;
                    }

                    break;
                case ExponentMethod.Optimize:
                    // Fit.Power returns (a, b) for y = a·x^b. A NaN multiplier falls back to a
                    // 0.1667 fit.
                    var powerFit = Fit.Power(zFit, yFit);

                    var coeff = powerFit.Item1;
                    var expOptimal = powerFit.Item2;

                    if (double.IsNaN(powerFit.Item1))
                    {
                        coeff = Fit.LinearCombination(zFit, yFit, t => Math.Pow(t, 0.1667))[0];

                        expOptimal = 0.1667;
                    }

                    // Only the stored Exponent is clamped at 0.05; the R² and interval below use
                    // expOptimal.
                    fitData.Exponent = expOptimal;
                    if (fitData.Exponent < 0.05)
                        fitData.Exponent = 0.05;


                    if (zFit.Length > 2)
                    {
                        var yFitPw = new double[yFit.Length];
                        for (var i = 0; i < yFitPw.Length; i++)
                            yFitPw[i] = coeff * Math.Pow(zFit[i], expOptimal);

                        fitData.RSquared = GoodnessOfFit.RSquared(yFitPw, yFit);

                        var exp95Ci = GetCoefficientConfidenceInterval(zFit, yFit, expOptimal);
                        fitData.Exponent95ConfidenceInterval[0] = exp95Ci.Item1;
                        fitData.Exponent95ConfidenceInterval[1] = exp95Ci.Item2;
                    }

                    break;
                // Any other ExpMethod value throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The mean of C·z^p over a cell [z − Δ/2, z + Δ/2] is C·((z + Δ/2)^(p+1) − (z −
            // Δ/2)^(p+1))/((p + 1)Δ). Matching the sum of these means to the sum of measured
            // velocities gives C. With p = 0 each term is Δ, so C equals the mean velocity.
            var idSum = new double[yFit.Length];

            for (var i = 0; i < numbOfPoints; i++)
                idSum[i] =
                    Math.Pow(zFit[i] + 0.5 * stationaryExtrapData.CellSize, fitData.Exponent + 1) -
                    Math.Pow(zFit[i] - 0.5 * stationaryExtrapData.CellSize, fitData.Exponent + 1);

            fitData.Coefficient = (fitData.Exponent + 1) * stationaryExtrapData.CellSize *
                                  yFit.Sum() / idSum.Sum();


            // Residuals compare each measured point with the point value of the fitted curve.
            for (var i = 0; i < numbOfPoints; i++)
                fitData.Residuals.Add(yFit[i] - fitData.Coefficient * Math.Pow(zFit[i], fitData.Exponent));

            foreach (var z in fitData.Z)
                fitData.U.Add(fitData.Coefficient * Math.Pow(z, fitData.Exponent));

            // The power/power case adds only a NaN extension point, so its Z and U are never
            // extended.
            var isDataIncorrect = true;
            foreach (var p in firstDataPoint)
                if (!double.IsNaN(p))
                {
                    isDataIncorrect = false;
                    break;
                }

            if (isDataIncorrect == false && firstDataPoint.Count == lastDataPoint.Count)
                for (var i = 0; i < firstDataPoint.Count; i++)
                {
                    fitData.Z.Add(firstDataPoint[i]);
                    fitData.U.Add(lastDataPoint[i]);
                }


            return fitData;
        }

        /// <summary>
        /// Works on x = ln z and y = ln v. The residual sum of squares is Syy − b·Sxy, using the
        /// passed value as b. The standard error is sqrt(SS/(n − 2))/sqrt(Sxx), rounded to two
        /// decimals, and the interval is b ± t·SE. Non-positive z or v produce NaN or infinite
        /// logs.
        /// </summary>
        private static Tuple<double, double> GetCoefficientConfidenceInterval(double[] zFit, double[] yFit,
            double exponent)
        {
            var verticalData = zFit.Select(z => Math.Log(z)).ToArray();
            var velocityData = yFit.Select(y => Math.Log(y)).ToArray();
            var n = verticalData.Length;
            var zMean = Statistics.Mean(verticalData);
            var vScaleZ = verticalData.Select(z => z - zMean).ToArray();
            var denomZZBar = vScaleZ.Select(z => Math.Pow(z, 2)).Sum();

            var yMean = Statistics.Mean(velocityData);
            var vScaleU = velocityData.Select(y => y - yMean).ToArray();
            var denomUUBar = vScaleU.Select(y => Math.Pow(y, 2)).Sum();

            var numG = new double[n];
            for (var i = 0; i < n; i++)
                numG[i] = vScaleZ[i] * vScaleU[i];
            var numGSum = numG.Sum();


            var residualStd = Math.Pow((denomUUBar - exponent * numGSum) / (n - 2), 0.5);
            // The two-sided 95% Student t quantile with n − 2 degrees of freedom; for n = 5 it is
            // about 3.182.
            var t = MathNet.Numerics.Distributions.StudentT.InvCDF(0, 1, n - 2, 0.975);

            // Rounding happens before the t multiplier, so 0.0349 becomes 0.03.
            var marginOfError = Math.Round(residualStd / Math.Pow(denomZZBar, 0.5), 2);

            return Tuple.Create(exponent - t * marginOfError, exponent + t * marginOfError);
        }
    }
}
