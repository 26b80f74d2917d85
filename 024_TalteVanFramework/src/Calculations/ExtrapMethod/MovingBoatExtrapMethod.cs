/*
 * Builds a depth-normalized profile from moving-boat velocity samples and chooses power-law fits
 * for the unmeasured top and bottom of the water column. CalculateNormData turns each sample's
 * valid cells into a depth fraction and a unit value scaled by that sample's mean. It then pools
 * them into twenty 0.05-wide depth bins holding median, quartiles and mean height, and lists bins
 * with enough values in ValidZDataIndex. GetSelectFit reads that NormalizedData, calls
 * CalculateFitData for several top/bottom method pairs, and picks automatic methods and an
 * exponent from residual and R² tests. CalculateExtrapQ reruns a discharge calculation for one
 * method pair, and CalculateExtrapQSensitivity compares such discharges against the one matching
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearRegression;
using MathNet.Numerics.Statistics;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;

namespace TalteVan.Framework.Calculations.ExtrapMethod
{
    /// <summary>
    /// Has no fields, so every method works only on its arguments and the objects it builds, and
    /// calls do not affect each other through the instance.
    /// </summary>
    public class MovingBoatExtrapMethod
    {
        /// <summary>
        /// Samples are read in collection order. Every per-sample array is sized to the largest
        /// cell count over all samples, and positions outside a sample's valid window stay NaN, so
        /// later loops skip them with IsNaN checks. The result holds per-cell arrays
        /// (CellDepthNormalized, UnitNormalized) indexed by sample and cell, and per-bin statistics
        /// indexed 0 to 19.
        /// </summary>
        public NormalizedData CalculateNormData(ObservableCollection<RiverData> riverDataSamples)
        {
            var riverDataItems = riverDataSamples.ToList();
            var sampleCount = riverDataItems.Count;
            // Twenty bins of 0.05 in depth fraction cover the range (0, 1]; the dz step in
            // CalculateFitData uses the same 0.05 width.
            var totalBins = 20;
            var maxBins = 0;
            var totalQ = 0.0;
            var normalizedData = new NormalizedData(sampleCount, totalBins);
            normalizedData.IsDischargeDataType = true;
            normalizedData.LowerExtent = 0.0;
            normalizedData.UpperExtent = 100.0;
            // Percent of the median per-bin count that a bin must exceed before it is used in
            // fitting; see minCount below.
            var percentThresholdZDataIndex = 20.0;


            var qArray = new double[sampleCount][];  //q value used in extrap

            foreach (var t in riverDataItems)
            {
                // Largest PResult.NumberOfCells over all samples; with no samples it stays 0, and
                // every per-sample array is then empty.
                maxBins = Math.Max(maxBins, t.RiverMoving.PResult.NumberOfCells);
            }

            for (var i = 0; i < sampleCount; i++)
            {
                normalizedData.CellDepthNormalized[i] = new double[maxBins];
                qArray[i] = new double[maxBins];

                var waterDepth = riverDataItems[i].RiverMoving.PResult.WaterDepthInM;
                var cellStartInM = riverDataItems[i].RiverMoving.PResult.CellStartInM;
                var cellSizeInM = riverDataItems[i].RiverMoving.PResult.CellSizeInM;
                var numberOfCells = riverDataItems[i].RiverMoving.NumberOfCells;
                // The valid window starts at FirstGoodCellIndex and spans ValidCellCount cells, so
                // lastCellIndex is inclusive: a first index of 2 with a count of 5 gives cells 2
                // to 6. A count of 0 puts lastCellIndex below the start, and no cell qualifies.
                var smoothingWindow = riverDataItems[i].RiverMoving.PResult.Extrapolation.ValidCellCount;
                var firstGoodCellIndex = riverDataItems[i].RiverMoving.PResult.Extrapolation.FirstGoodCellIndex;
                var lastCellIndex = (firstGoodCellIndex + smoothingWindow) - 1;

                // Track velocity of the sample, east at index 0 and north at index 1, used as the
                // second vector in the cross product below.
                var eastEnu = riverDataItems[i].RiverMoving.PResult.SpatialTrack.VelocityInMs[0];
                var northEnu = riverDataItems[i].RiverMoving.PResult.SpatialTrack.VelocityInMs[1];

                if (normalizedData.IsDischargeDataType)
                {
                    // Each cell starts as NaN in both arrays, so padding beyond numberOfCells and
                    // cells outside the window are excluded from every later step.
                    for (var bin = 0; bin < maxBins; bin++)
                    {
                        normalizedData.CellDepthNormalized[i][bin] = double.NaN;
                        qArray[i][bin] = double.NaN;

                        if (bin < numberOfCells && bin >= firstGoodCellIndex && bin <= lastCellIndex)
                        {
                            // Depth of the cell centre: start plus whole cells plus half a cell.
                            // Example: start 0.5, size 0.25, bin 2 gives 0.5 + 0.5 + 0.125 =
                            // 1.125, and with a water depth of 4.5 the fraction is 0.25.
                            var depthValue = (cellStartInM + (bin * cellSizeInM)) + (cellSizeInM / 2);
                            var eastValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[0][bin];
                            var northValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[1][bin];
                            // The depth fraction is stored even when a velocity is NaN; such a
                            // cell keeps a NaN q, so its UnitNormalized stays NaN and the bin
                            // statistics skip it.
                            normalizedData.CellDepthNormalized[i][bin] = depthValue / waterDepth;

                            if (!double.IsNaN(eastValue) && !double.IsNaN(northValue))
                            {
                                // Vertical component of the cross product of the cell velocity and
                                // the track velocity. Example: cell (1, 0) and track (0, 2) give
                                // 1·2 − 0·0 = 2. totalQ adds this over every sample and cell, so
                                // its sign reflects the whole set.
                                qArray[i][bin] = ((eastValue * northEnu) - (northValue * eastEnu));
                                totalQ += qArray[i][bin];
                            }
                        }
                    }
                }

                else
                {
                    var localU = 0.0;
                    var localV = 0.0;

                    for (var bin = 0; bin < maxBins; bin++)
                    {
                        normalizedData.CellDepthNormalized[i][bin] = double.NaN;
                        if (bin < numberOfCells && bin >= firstGoodCellIndex && bin <= lastCellIndex)
                        {
                            var depthValue = (cellStartInM + (bin * cellSizeInM)) + (cellSizeInM / 2);
                            var eastValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[0][bin];
                            var northValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[1][bin];
                            normalizedData.CellDepthNormalized[i][bin] = depthValue / waterDepth;

                            if (!double.IsNaN(eastValue) && !double.IsNaN(northValue))
                            {
                                localU += eastValue;   //local translational parameter for straightening
                                localV += northValue;  //local translational parameter for straightening
                            }
                        }
                    }

                    var localUm = 0.0;
                    var localVm = 0.0;
                    if (smoothingWindow > 0)
                    {
                        localUm = localU / smoothingWindow;
                        localVm = localV / smoothingWindow;
                    }

                    var localAngle = Math.Atan2(localVm, localUm);
                    var localCos = Math.Cos(localAngle);
                    var localSin = Math.Sin(localAngle);

                    for (var bin = 0; bin < maxBins; bin++)
                    {
                        qArray[i][bin] = double.NaN;
                        if (bin < numberOfCells && bin >= firstGoodCellIndex && bin <= lastCellIndex)
                        {
                            var eastValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[0][bin];
                            var northValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[1][bin];

                            if (!double.IsNaN(eastValue) && !double.IsNaN(northValue))
                            {
                                qArray[i][bin] = ((eastValue * localCos) + (northValue * localSin));
                                totalQ += qArray[i][bin];
                            }
                        }
                    }
                }
            }

            // This second pass can only run after totalQ covers every sample, because the sign
            // flip below has to be the same for all samples.
            for (var i = 0; i < sampleCount; i++)
            {
                var sum = 0.0;
                var segmentUMean = 0.0;
                var smoothingWindow = riverDataItems[i].RiverMoving.PResult.Extrapolation.ValidCellCount;
                normalizedData.UnitNormalized[i] = new double[maxBins];

                //Make all negative for positive Q 
                for (var bin = 0; bin < maxBins; bin++)
                {
                    if (!double.IsNaN(qArray[i][bin]))
                    {
                        // When the overall total is negative every q is negated, which makes the
                        // combined q positive while keeping each sample's shape.
                        if (totalQ < 0)
                        {
                            qArray[i][bin] *= -1;
                        }

                        sum += qArray[i][bin];
                    }
                }

                // The mean divides by ValidCellCount, not by the number of non-NaN cells, and is
                // taken as an absolute value. Example: q values 0.2, 0.4 and one NaN in a window
                // of 3 give a sum of 0.6 and a mean of 0.2.
                if (smoothingWindow > 0)
                {
                    segmentUMean = Math.Abs(sum / smoothingWindow);
                }

                var count = 0;
                for (var bin = 0; bin < maxBins; bin++)
                {
                    normalizedData.UnitNormalized[i][bin] = double.NaN;
                    if (!double.IsNaN(qArray[i][bin]))
                    {
                        // With a zero mean no division happens and the cell stays NaN; a NaN then
                        // fails the < 0 test below, so it is not counted.
                        if (segmentUMean > 0)
                        {
                            // Continuing the example: 0.2 / 0.2 = 1 and 0.4 / 0.2 = 2.
                            normalizedData.UnitNormalized[i][bin] = (qArray[i][bin] / segmentUMean);
                        }

                        if (normalizedData.UnitNormalized[i][bin] < 0)
                        {
                            count++;
                        }
                    }
                }

                // count reaches ValidCellCount only when every cell in the window has a value and
                // all of them are negative; the sample is then negated so that its profile is
                // positive. A sample with any NaN cell in its window is not flipped here.
                if (smoothingWindow > 0 && smoothingWindow == count)
                {
                    for (var bin = 0; bin < maxBins; bin++)
                    {
                        if (!double.IsNaN(qArray[i][bin]))
                        {
                            normalizedData.UnitNormalized[i][bin] *= -1;
                        }
                    }
                }
            }

            if (normalizedData.LowerExtent > 0.0 || normalizedData.UpperExtent < 100.0)
            {
                if (!normalizedData.IsDischargeDataType)
                {
                    totalQ = 0.0;
                    for (var i = 0; i < sampleCount; i++)
                    {
                        qArray[i] = new double[maxBins];
                        var numberOfCells = riverDataItems[i].RiverMoving.NumberOfCells;
                        var smoothingWindow = riverDataItems[i].RiverMoving.PResult.Extrapolation.ValidCellCount;
                        var firstGoodCellIndex = riverDataItems[i].RiverMoving.PResult.Extrapolation.FirstGoodCellIndex;
                        var lastCellIndex = (firstGoodCellIndex + smoothingWindow) - 1;

                        var eastEnu = riverDataItems[i].RiverMoving.PResult.SpatialTrack.VelocityInMs[0];
                        var northEnu = riverDataItems[i].RiverMoving.PResult.SpatialTrack.VelocityInMs[1];

                        for (var bin = 0; bin < maxBins; bin++)
                        {
                            qArray[i][bin] = double.NaN;
                            if (bin < numberOfCells && bin >= firstGoodCellIndex && bin <= lastCellIndex)
                            {
                                var eastValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[0][bin];
                                var northValue = riverDataItems[i].RiverMoving.PResult.VelocityInMs[1][bin];

                                if (!double.IsNaN(eastValue) && !double.IsNaN(northValue))
                                {
                                    qArray[i][bin] = ((eastValue * northEnu) - (northValue * eastEnu));
                                    totalQ += qArray[i][bin];
                                }
                            }
                        }
                    }
                }

                //CalculateProfile QPercent for each vertical

                var validProfileQPercent = new double[sampleCount];
                for (var i = 0; i < sampleCount; i++)
                {
                    var qValue = 0.0;
                    for (var bin = 0; bin < maxBins; bin++)
                    {
                        if (!double.IsNaN(qArray[i][bin]))
                        {
                            qValue += qArray[i][bin];
                        }
                    }

                    if (i > 0)
                    {
                        validProfileQPercent[i] = validProfileQPercent[i - 1] + qValue;
                    }
                    else
                    {
                        validProfileQPercent[i] = qValue;
                    }
                }

                //Make all negative for positive Q

                if (validProfileQPercent[sampleCount - 1] < 0)
                {
                    for (var i = 0; i < sampleCount; i++)
                    {
                        validProfileQPercent[i] *= -1;
                    }
                }

                var lowerEnd = validProfileQPercent[sampleCount - 1] * (normalizedData.LowerExtent / 100);
                var upperEnd = validProfileQPercent[sampleCount - 1] * (normalizedData.UpperExtent / 100);

                for (var i = 0; i < sampleCount; i++)
                {
                    if (!(validProfileQPercent[i] > lowerEnd) || !(validProfileQPercent[i] < upperEnd))
                    {
                        for (var bin = 0; bin < maxBins; bin++)
                        {
                            normalizedData.CellDepthNormalized[i][bin] = double.NaN;
                            normalizedData.UnitNormalized[i][bin] = double.NaN;
                        }
                    }
                }
            }

            //finding median, 25%, 75%
            var valuesInSegment = new List<double>();
            var valuesZInSegment = new List<double>();
            var unitNormalizedMedianNumberCounter = new List<double>();

            // For each depth bin, values are pooled over all samples and cells whose depth
            // fraction lies in (0.05·bin, 0.05·(bin+1)]. A fraction of exactly 0 falls in no bin.
            // Example: 0.23 goes to bin 4, whose range is (0.20, 0.25].
            for (var bin = 0; bin < totalBins; bin++)
            {
                // Loop through to find out how many UnitNormalized are in the segment
                valuesInSegment.Clear();
                valuesZInSegment.Clear();

                for (var i = 0; i < sampleCount; i++)
                {
                    for (var j = 0; j < maxBins; j++)
                    {
                        if (normalizedData.CellDepthNormalized[i][j] > 0.05 * bin &&
                            normalizedData.CellDepthNormalized[i][j] <= 0.05 * (bin + 1))
                        {
                            // Only cells that have a UnitNormalized value are pooled; a depth
                            // fraction alone does not count.
                            if (!double.IsNaN(normalizedData.UnitNormalized[i][j]))
                            {
                                valuesInSegment.Add(normalizedData.UnitNormalized[i][j]);
                                valuesZInSegment.Add(normalizedData.CellDepthNormalized[i][j]);
                            }
                        }
                    }
                }

                // A bin with no values gets NaN for its median and quartiles and a count of 0.
                normalizedData.UnitNormalizedMedian[bin] = CalculateMedian(valuesInSegment);
                normalizedData.UnitNormalizedMedianNumber[bin] = valuesInSegment.Count;
                normalizedData.UnitNormalized25[bin] = CalculatePercentile(valuesInSegment, 0.25);
                normalizedData.UnitNormalized75[bin] = CalculatePercentile(valuesInSegment, 0.75);
                // UnitNormalizedZ is one minus the mean depth fraction of the pooled cells, so bin
                // 0 has the largest Z. Example: fractions 0.21 and 0.23 give 1 − 0.22 = 0.78. With
                // no values, 0/0 makes it NaN.
                normalizedData.UnitNormalizedZ[bin] = 1 - (valuesZInSegment.Sum() / valuesZInSegment.Count);
                // Only bins that hold values feed the median count below, so empty bins do not
                // pull the threshold down.
                if (normalizedData.UnitNormalizedMedianNumber[bin] > 0)
                {
                    unitNormalizedMedianNumberCounter.Add(normalizedData.UnitNormalizedMedianNumber[bin]);
                }
            }

            // Example: bin counts 10, 40, 50 and 60 give a median of 45 and a minCount of 9, so a
            // bin needs more than 9 values. With no filled bins the median is NaN, every
            // comparison fails, ValidZDataIndex stays empty, and the fit methods then return null.
            var minCount = CalculateMedian(unitNormalizedMedianNumberCounter) * (percentThresholdZDataIndex / 100.0); //set valid Z position

            normalizedData.ValidZDataIndex.Clear();
            // Bins are added in ascending order, so along ValidZDataIndex the depth fraction rises
            // and UnitNormalizedZ falls; the fit code treats index 0 as the largest Z and the last
            // index as the smallest.
            for (var i = 0; i < totalBins; i++)
            {
                if (normalizedData.UnitNormalizedMedianNumber[i] > minCount)
                {
                    normalizedData.ValidZDataIndex.Add(i);
                }
            }

            return normalizedData;
        }

        /// <summary>
        /// Automatic selection; the power/power pair and the 0.1667 exponent passed here are only
        /// used when the fit method is Manual.
        /// </summary>
        public SelectFit GetSelectFit(NormalizedData normalizedData)
        {
            return GetSelectFit(normalizedData, FitMethod.Automatic, ExtrapolationMethod.PowerFit,
                ExtrapolationMethod.PowerFit, 0.1667);
        }

        /// <summary>
        /// Fits the profile with several method pairs and records the automatic choice. When
        /// fitMethod is Manual, SelectedFitData is replaced by a fit built from the manual
        /// arguments, while UAuto and ZAuto still hold the automatic curve.
        /// </summary>
        public SelectFit GetSelectFit(NormalizedData normalizedData, FitMethod fitMethod,
            ExtrapolationMethod topMethodManual, ExtrapolationMethod bottomMethodManual, double exponentManual)
        {
            if (normalizedData.ValidZDataIndex.Count == 0)
            {
                return null;
            }

            var selectFit = new SelectFit();

            // PP Method  fit 
            var fitData = CalculateFitData(normalizedData, ExtrapolationMethod.PowerFit, ExtrapolationMethod.PowerFit,
                ExponentMethod.Optimize, 0.0);

            selectFit.FitMethod = fitMethod;
            selectFit.PpExponent = fitData.Exponent;
            var expConfIntv = fitData.Exponent95ConfidenceInterval;
            var valid = normalizedData.ValidZDataIndex.Count;

            // Z values and medians of the valid bins in ValidZDataIndex order, so index 0 has the
            // largest Z and valid − 1 the smallest.
            var validUnitNormalizedZ = Enumerable.Range(0, valid)
                .Select(ix => normalizedData.UnitNormalizedZ[normalizedData.ValidZDataIndex[ix]]).ToArray();
            var validUnitNormalizedMedian = Enumerable.Range(0, valid)
                .Select(ix => normalizedData.UnitNormalizedMedian[normalizedData.ValidZDataIndex[ix]]).ToArray();

            // default
            selectFit.TopMethodAuto = ExtrapolationMethod.PowerFit;
            // These defaults stand when there are 6 or fewer valid bins; the result is then
            // power/power with 0.1667, and none of the tests below run.
            selectFit.BottomMethodAuto = ExtrapolationMethod.PowerFit;
            selectFit.ExponentAuto = 0.1667;

            selectFit.NsExponent = 0.1667;

            // At least 7 residuals are required, which keeps indices 0 to 3, middle − 1 and valid
            // − 2 inside the arrays.
            if (fitData.Residuals.Count > 6)
            {
                // Residuals of the baseline curve c·z^p at the last two valid bins, the ones with
                // the smallest Z.
                var topBottomResiduals = new[]
                {
                    validUnitNormalizedMedian[valid - 2] -
                    (fitData.Coefficient * Math.Pow(validUnitNormalizedZ[valid - 2], fitData.Exponent)),
                    validUnitNormalizedMedian[valid - 1] -
                    (fitData.Coefficient * Math.Pow(validUnitNormalizedZ[valid - 1], fitData.Exponent))
                };

                var topBottomResidualsSum = topBottomResiduals.Sum();

                // Residuals at the first two valid bins, the ones with the largest Z.
                var topZResiduals = new[]
                {
                    validUnitNormalizedMedian[0] - (fitData.Coefficient * Math.Pow(validUnitNormalizedZ[0], fitData.Exponent)),
                    validUnitNormalizedMedian[1] - (fitData.Coefficient * Math.Pow(validUnitNormalizedZ[1], fitData.Exponent))
                };

                var topZResidualsSum = topZResiduals.Sum();

                // This is the middle of the valid bins. For example, 9 valid
                // bins give index 4, so bins 3 and 4 are used.
                var middle = valid / 2;
                // Residuals at the two bins on either side of the middle of the valid list.
                var bottomZResiduals = new[]
                {
                    validUnitNormalizedMedian[middle - 1] -
                    (fitData.Coefficient * Math.Pow(validUnitNormalizedZ[middle - 1], fitData.Exponent)),
                    validUnitNormalizedMedian[middle] -
                    (fitData.Coefficient * Math.Pow(validUnitNormalizedZ[middle], fitData.Exponent))
                };

                var bottomZResidualsSum = bottomZResiduals.Sum();

                // top extrapolation default
                selectFit.TopMethodAuto = ExtrapolationMethod.PowerFit;
                selectFit.BottomMethodAuto = ExtrapolationMethod.PowerFit;

                // evaluate need for three pointer slope fit
                var validUnitNormalizedZFirst4 =
                    Enumerable.Range(0, 4).Select(ix => validUnitNormalizedZ[ix]).ToArray();
                var validUnitNormalizedMedianFirst4 =
                    Enumerable.Range(0, 4).Select(ix => validUnitNormalizedMedian[ix]).ToArray();

                // Check if first 4 cells are linear
                var lineFirst = Fit.Line(validUnitNormalizedZFirst4, validUnitNormalizedMedianFirst4);
                // Fit.Line returns (intercept, slope); fitFirst holds the line's value at each of
                // the four Z values, and residualFirst holds each median minus that value.
                var fitFirst = Enumerable.Range(0, 4)
                    .Select(ix => lineFirst.Item1 + lineFirst.Item2 * validUnitNormalizedZFirst4[ix]).ToArray();
                var residualFirst = Enumerable.Range(0, 4).Select(ix => validUnitNormalizedMedianFirst4[ix] - fitFirst[ix])
                    .ToArray();
                selectFit.TopRSquared =
                    GoodnessOfFit.RSquared(fitFirst, validUnitNormalizedMedianFirst4); //R2 for Linear fit

                var variance = Statistics.Mean(Enumerable.Range(0, residualFirst.Length)
                    .Select(ix => Math.Abs(residualFirst[ix])).ToArray());
                var varianceExp = Enumerable.Range(0, residualFirst.Length)
                    .Select(ix => (Math.Pow(residualFirst[ix], 2.0))).ToArray().Sum();
                selectFit.TopFitR2 = 1 - (varianceExp / variance);

                // If r squared below threshold or default exponent inside confidence interval, refit with default exponent
                if (fitData.RSquared < 0.8 ||
                    0.1667 > fitData.Exponent95ConfidenceInterval[0] &&
                    0.1667 < fitData.Exponent95ConfidenceInterval[1])
                {
                    // Because && binds tighter than ||, the outer test is R² below 0.8, or 0.1667
                    // strictly inside the exponent interval. A refit only happens when the top is
                    // also not linear enough: |TopFitR2| below 0.8 or the line's R² below 0.9. The
                    // refit keeps power top and bottom but fixes the exponent at 0.1667.
                    if (Math.Abs(selectFit.TopFitR2) < 0.8 || selectFit.TopRSquared < 0.9)
                    {
                        fitData = CalculateFitData(normalizedData, ExtrapolationMethod.PowerFit,
                            ExtrapolationMethod.PowerFit, ExponentMethod.Manual, 0.1667);
                    }
                }

                // From here on fitData is either the optimized fit or the 0.1667 refit.
                selectFit.ExponentAuto = fitData.Exponent;
                selectFit.FitRSquared = fitData.RSquared;
                // On the power/power grid the last Z is 1.00, where c·1^p = c, and the line at Z =
                // 1 equals intercept + slope; so TopMaxDiff is c − (intercept + slope).
                selectFit.TopMaxDiff = fitData.U[fitData.U.Count - 1] - (lineFirst.Item1 + lineFirst.Item2);

                // No-Slip Method fit 
                var fitDataNoSlip = CalculateFitData(normalizedData, ExtrapolationMethod.Constant,
                    ExtrapolationMethod.NoSlip, ExponentMethod.Optimize, 0.0);
                // This fit uses a Constant top with a NoSlip bottom and an optimized exponent; see
                // CalculateFitData for the subset of bins it is fitted on.
                selectFit.NsExponent = fitDataNoSlip.Exponent;
                selectFit.BottomRSquared = fitDataNoSlip.RSquared;

                // The grid row at Z = 0.1 is found with a tolerance because i·0.01 is not exact in
                // floating point. The NoSlip grid can stop below 0.1, leaving id2 at −1 and
                // BottomDiff at whatever SelectFit starts with.
                var id1 = -1;
                for (var i = 0; i < fitData.Z.Count; i++)
                {
                    if (Math.Abs(fitData.Z[i] - 0.1) < 0.000001)
                    {
                        id1 = i;
                        break;
                    }
                }

                var id2 = -1;
                for (var i = 0; i < fitDataNoSlip.Z.Count; i++)
                {
                    if (Math.Abs(fitDataNoSlip.Z[i] - 0.1) < 0.000001)
                    {
                        id2 = i;
                        break;
                    }
                }

                if (id1 >= 0 && id2 >= 0)
                {
                    selectFit.BottomDiff = fitData.U[id1] - fitDataNoSlip.U[id2];
                }

                // If profile is too full then choose No-Slip and Constant
                if ((Math.Abs(selectFit.TopMaxDiff) > 0.1 &&
                     (selectFit.TopMaxDiff > 0.0 ||
                      Math.Abs(validUnitNormalizedMedian[0] - fitData.U[fitData.U.Count - 1]) > 0.05))
                    || (Math.Abs(selectFit.BottomDiff) > 0.1 && selectFit.BottomRSquared > 0.6)
                    || (Math.Sign(validUnitNormalizedMedian[0]) != Math.Sign(validUnitNormalizedMedian[valid - 1]))
                    || ((Math.Sign(topZResidualsSum) * Math.Sign(topBottomResidualsSum) ==
                         Math.Sign(bottomZResidualsSum)) &&
                        Math.Abs(topZResidualsSum + topBottomResidualsSum) > 0.1))
                {
                    // Reached when any of four tests holds. One: the top of the power curve
                    // differs from the top line by more than 0.1 and either lies above it or
                    // differs from the top median by more than 0.05. Two: the power and NoSlip
                    // curves differ by more than 0.1 at Z = 0.1 while the NoSlip R² exceeds 0.6.
                    // Three: the top and bottom medians differ in sign. Four: the sign product of
                    // the top and bottom residual sums equals the sign of the middle sum, and the
                    // top and bottom sums add to more than 0.1 in size.
                    selectFit.BottomMethodAuto = ExtrapolationMethod.NoSlip;
                    // The NoSlip exponent is kept only when its R² is above 0.8; a NaN R² fails
                    // this test and falls back to 0.1667 with FitRSquared set to NaN.
                    if (fitDataNoSlip.RSquared > 0.8)
                    {
                        selectFit.ExponentAuto = fitDataNoSlip.Exponent;
                        selectFit.FitRSquared = fitDataNoSlip.RSquared;
                    }
                    else
                    {
                        selectFit.ExponentAuto = 0.1667;
                        selectFit.FitRSquared = double.NaN;
                    }

                    if (!double.IsNaN(fitDataNoSlip.Exponent95ConfidenceInterval[0]) &&
                        !double.IsNaN(fitDataNoSlip.Exponent95ConfidenceInterval[1]))
                    {
                        expConfIntv[0] = fitDataNoSlip.Exponent95ConfidenceInterval[0];
                        expConfIntv[1] = fitDataNoSlip.Exponent95ConfidenceInterval[1];
                    }
                    else
                    {
                        expConfIntv[0] = double.NaN;
                        expConfIntv[1] = double.NaN;
                    }

                    selectFit.TopMethodAuto = ExtrapolationMethod.Constant;
                }
                else
                {
                    // Otherwise power top and bottom are kept with the exponent of the power fit,
                    // whether optimized or refitted to 0.1667 above.
                    selectFit.ExponentAuto = fitData.Exponent;
                }
            }

            // The selected curve is always rebuilt with ExponentMethod.Manual at ExponentAuto, so
            // it uses exactly that exponent even when the exponent came from an optimized fit.
            selectFit.SelectedFitData = CalculateFitData(normalizedData, selectFit.TopMethodAuto,
                selectFit.BottomMethodAuto, ExponentMethod.Manual, selectFit.ExponentAuto);
            selectFit.UAuto = selectFit.SelectedFitData.U;
            selectFit.ZAuto = selectFit.SelectedFitData.Z;

            if (selectFit.FitMethod == FitMethod.Manual)
            {
                selectFit.SelectedFitData = CalculateFitData(normalizedData, topMethodManual, bottomMethodManual,
                    ExponentMethod.Manual, exponentManual);
            }

            return selectFit;
        }

        /// <summary>
        /// Runs a full discharge computation on a copy of the transect setup that has the given
        /// extrapolation swapped in. The bottom fit is built with the given
        /// bottomExtrapolationMethod.
        /// </summary>
        public double CalculateExtrapQ(IEnumerable<RiverData> riverDataItems, TransectSetup transectSetup,
            RiverSystem riverSystem, ExtrapolationMethod topExtrapolationMethod,
            ExtrapolationMethod bottomExtrapolationMethod, ProfilePartType topProfilePartType,
            ProfilePartType bottomProfilePartType, double exponent)
        {
            var ts = transectSetup;

            // Top and bottom use the same exponent; each profile part is built from its type with
            // the values 0.2 and 1, and the incoming setup's BottomDiscard is carried into the new
            // configuration.
            var topProfilePart = new ProfilePart(topProfilePartType, 0.2, 1);
            var topExtrapolationFit = new ExtrapolationFit(topExtrapolationMethod, topProfilePart, exponent);

            var bottomProfilePart = new ProfilePart(bottomProfilePartType, 0.2, 1);
            var bottomExtrapolationFit =
                new ExtrapolationFit(bottomExtrapolationMethod, bottomProfilePart, exponent);

            var extrapConfig = new ExtrapolationConfiguration(ts.ExtrapolationConfiguration.BottomDiscard,
                topExtrapolationFit, bottomExtrapolationFit);

            // Only the last argument of CloneWithChanges is set, the new extrapolation
            // configuration. A new helper is built over that setup and fed every sample, and its
            // TransectSummary's TotalDischarge is returned.
            var ts1 = ts.CloneWithChanges(null, null, null, null, null, null, null, extrapConfig);
            var cal = new MovingBoatCalculationsHelper(ts1, riverSystem);
            cal.AddSamples(riverDataItems);
            return cal.TransectSummary.TotalDischarge;
        }

        /// <summary>
        /// Takes mean discharges already computed for each method pair, picks one as the reference
        /// according to selectFit, and expresses each pair as a percent difference from that
        /// reference.
        /// </summary>
        public ExtrapQSensitivity CalculateExtrapQSensitivity(SelectFit selectFit, double qPowerPowerMean,
            double qPowerPowerOptimizeMean, double qConstantNoSlipMean, double qConstantNoSlipOptimizeMean,
            double q3PointSlopeNoSlipMean, double q3PointSlopeNoSlipOptimizeMean, double qManualMean)
        {
            var extrapQSensitivity = new ExtrapQSensitivity();
            extrapQSensitivity.QPowerPowerMean = qPowerPowerMean;
            extrapQSensitivity.QPowerPowerOptimizeMean = qPowerPowerOptimizeMean;
            extrapQSensitivity.QConstantNoSlipMean = qConstantNoSlipMean;
            extrapQSensitivity.QConstantNoSlipOptimizeMean = qConstantNoSlipOptimizeMean;
            extrapQSensitivity.Q3PointSlopeNoSlipMean = q3PointSlopeNoSlipMean;
            extrapQSensitivity.Q3PointSlopeNoSlipOptimizeMean = q3PointSlopeNoSlipOptimizeMean;

            double qReferenceValue;


            if (selectFit.FitMethod == FitMethod.Manual)
            {
                qReferenceValue = qManualMean;
                extrapQSensitivity.ReferenceQSensitivityMethod = ReferenceQSensitivityMethod.Manual;
            }
            else
            {
                var topMethod = selectFit.TopMethodAuto;
                // The exponent counts as optimized unless it lies within 0.0001 of 0.1667: 0.1667
                // and 0.16675 are not optimized, 0.2 is.
                var optimized = !(Math.Abs(selectFit.ExponentAuto - 0.1667) < 0.0001);

                // The top method decides the pair: PowerFit maps to power/power, Constant to
                // constant/no-slip, and any other method to three-point slope/no-slip.
                if (topMethod == ExtrapolationMethod.PowerFit)
                {
                    qReferenceValue = optimized ? qPowerPowerOptimizeMean : qPowerPowerMean;
                    extrapQSensitivity.ReferenceQSensitivityMethod =
                        optimized ? ReferenceQSensitivityMethod.PowerPowerOptimized : ReferenceQSensitivityMethod.PowerPower;
                }
                else if (topMethod == ExtrapolationMethod.Constant)
                {
                    qReferenceValue = optimized ? qConstantNoSlipOptimizeMean : qConstantNoSlipMean;
                    extrapQSensitivity.ReferenceQSensitivityMethod = optimized
                        ? ReferenceQSensitivityMethod.ConstantNoSlipOptimized
                        : ReferenceQSensitivityMethod.ConstantNoSlip;
                }
                else
                {
                    qReferenceValue = optimized ? q3PointSlopeNoSlipOptimizeMean : q3PointSlopeNoSlipMean;
                    extrapQSensitivity.ReferenceQSensitivityMethod = optimized
                        ? ReferenceQSensitivityMethod.ThreePointNoSlipOptimized
                        : ReferenceQSensitivityMethod.ThreePointNoSlip;
                }
            }

            // Each value is (q − reference) / reference × 100; for example q = 105 with reference
            // 100 gives 5. A reference of 0 gives infinite or NaN values, because double division
            // does not throw.
            extrapQSensitivity.QPowerPowerPercentDifference =
                (qPowerPowerMean - qReferenceValue) / qReferenceValue * 100;
            extrapQSensitivity.QPowerPowerOptimizePercentDifference =
                (qPowerPowerOptimizeMean - qReferenceValue) / qReferenceValue * 100;
            extrapQSensitivity.QConstantNoSlipPercentDifference =
                (qConstantNoSlipMean - qReferenceValue) / qReferenceValue * 100;
            extrapQSensitivity.QConstantNoSlipOptimizePercentDifference =
                (qConstantNoSlipOptimizeMean - qReferenceValue) / qReferenceValue * 100;
            extrapQSensitivity.Q3PointSlopeNoSlipPercentDifference =
                (q3PointSlopeNoSlipMean - qReferenceValue) / qReferenceValue * 100;
            extrapQSensitivity.Q3PointSlopeNoSlipOptimizePercentDifference =
                (q3PointSlopeNoSlipOptimizeMean - qReferenceValue) / qReferenceValue * 100;
            // The manual difference is filled in only in Manual mode, where qManualMean is also
            // the reference.
            if (selectFit.FitMethod == FitMethod.Manual)
            {
                extrapQSensitivity.QManualMeanPercentDifference = (qManualMean - qReferenceValue) / qReferenceValue *
                                                                  100;
            }

            return extrapQSensitivity;
        }

        /// <summary>
        /// Builds a FitData for one top/bottom method pair: a Z grid with a power-law U curve, the
        /// exponent with its interval, R², an area-matched coefficient and residuals, and for
        /// non-PowerFit tops a set of points above maxZ appended to Z and U. Returns null when no
        /// bin is valid.
        /// </summary>
        private FitData CalculateFitData(NormalizedData normalizedData, ExtrapolationMethod topMethod,
            ExtrapolationMethod bottomMethod, ExponentMethod expMethod, double exponent)
        {
            if (normalizedData.ValidZDataIndex.Count == 0)
            {
                return null;
            }

            var fitData = new FitData();

            fitData.TopMethod = topMethod;
            fitData.BottomMethod = bottomMethod;
            fitData.ExpMethod = expMethod;

            // A NoSlip bottom requested with a PowerFit top is handled as a Constant top, so it
            // goes through the Constant/NoSlip branch below.
            if (fitData.BottomMethod == ExtrapolationMethod.NoSlip && fitData.TopMethod == ExtrapolationMethod.PowerFit)
            {
                fitData.TopMethod = ExtrapolationMethod.Constant;
            }

            var uBoundList = new List<double>();
            var uConstBoundList = new List<double>();

            // maxZ ends up as the largest Z among the valid bins.
            var maxZ = 0.0;

            var totalZCount = normalizedData.ValidZDataIndex.Count;
            var validZ = new double[totalZCount];
            var validU = new double[totalZCount];
            for (var ix = 0; ix < totalZCount; ix++)
            {
                var index = normalizedData.ValidZDataIndex[ix];
                validZ[ix] = normalizedData.UnitNormalizedZ[index];
                validU[ix] = normalizedData.UnitNormalizedMedian[index];
                maxZ = Math.Max(validZ[ix], maxZ);
            }

            // By default the exponent is fitted on all valid bins; the NoSlip branches replace
            // this list with a subset of low-Z bins.
            var optimizedZIndex = normalizedData.ValidZDataIndex;

            // Grid of 101 rows from 0.00 to 1.00 in steps of 0.01. The single NaN in each bound
            // list stops the append step at the end from adding anything.
            if (fitData.TopMethod == ExtrapolationMethod.PowerFit &&
                fitData.BottomMethod == ExtrapolationMethod.PowerFit)
            {
                // top and bottom PowerFit
                for (var i = 0; i < 101; i++)
                {
                    fitData.Z.Add(i * 0.01);
                }

                uBoundList.Add(double.NaN);
                uConstBoundList.Add(double.NaN);
            }
            else if (fitData.TopMethod == ExtrapolationMethod.Constant &&
                     fitData.BottomMethod == ExtrapolationMethod.PowerFit)
            {
                // top Constant and bottom PowerFit
                for (var i = 0; i < 101; i++)
                {
                    // Grid rows stop below maxZ, and bound points start one step above it.
                    // Example: maxZ 0.93 gives grid rows 0.00 to 0.92, then bound Z values 0.94,
                    // 0.95 and on while below 1, each with U equal to the top median validU[0].
                    if (i * 0.01 < maxZ)
                    {
                        fitData.Z.Add(i * 0.01);
                    }

                    var z = maxZ + ((i + 1) * 0.01);
                    if (z < 1)
                    {
                        uBoundList.Add(z);
                        uConstBoundList.Add(validU[0]);
                    }
                }

                // For any nonzero exponent this NaN Z row gives a NaN U row, which sits between
                // the power curve and the appended bound points.
                fitData.Z.Add(double.NaN);
            }
            else if (fitData.TopMethod == ExtrapolationMethod.ThreePointSlope &&
                     fitData.BottomMethod == ExtrapolationMethod.PowerFit)
            {
                // ThreePointSlope top with powerfit bottom
                for (var i = 0; i < 101; i++)
                {
                    if (i * 0.01 < maxZ)
                    {
                        fitData.Z.Add(i * 0.01);
                    }

                    var z = maxZ + ((i + 1) * 0.01);
                    if (z < 1)
                    {
                        uBoundList.Add(z);
                    }
                }

                fitData.Z.Add(double.NaN);

                // With fewer than 6 valid bins the top stays constant at the top median; otherwise
                // a straight line is fitted through the three largest-Z bins and evaluated at each
                // bound Z.
                if (totalZCount < 6)
                {
                    for (var i = 0; i < uBoundList.Count; i++)
                    {
                        uConstBoundList.Add(validU[0]);
                    }
                }
                else
                {
                    var validZForLinearFit = new[]
                    {
                        validZ[0],
                        validZ[1],
                        validZ[2]
                    };

                    var validUForLinearFit = new[]
                    {
                        validU[0],
                        validU[1],
                        validU[2]
                    };

                    var coefficients = Fit.Polynomial(validZForLinearFit, validUForLinearFit, 1,
                        DirectRegressionMethod.QR);

                    foreach (var z in uBoundList)
                    {
                        // Fit.Polynomial with order 1 returns the intercept at index 0 and the
                        // slope at index 1.
                        uConstBoundList.Add(z * coefficients[1] + coefficients[0]);
                    }
                }
            }
            else if (fitData.TopMethod == ExtrapolationMethod.Constant &&
                     fitData.BottomMethod == ExtrapolationMethod.NoSlip)
            {
                var opitimizedZList = new List<int>();
                if (fitData.ExpMethod == ExponentMethod.Optimize)
                {
                    // The optimized exponent uses the last third of the valid list, the bins with
                    // the smallest Z. Example: 12 valid bins start at 12 − 4 = 8 and use 4 bins;
                    // 11 bins start at 8 and use only 3.
                    for (var i = totalZCount - (totalZCount / 3); i < totalZCount; i++)
                    {
                        opitimizedZList.Add(normalizedData.ValidZDataIndex[i]);
                    }

                    // With fewer than 4 bins the exponent falls back to 0.1667, still fitted on
                    // the same subset.
                    if (opitimizedZList.Count < 4)
                    {
                        fitData.ExpMethod = ExponentMethod.Default;
                    }
                }
                else
                {
                    // For Manual or Default exponents the subset is every valid bin with Z ≤ 0.2,
                    // or only the last valid bin when none qualifies.
                    var uBelow20List = new List<int>();
                    for (var i = 0; i < totalZCount; i++)
                    {
                        if (validZ[i] <= 0.2)
                        {
                            uBelow20List.Add(i);
                        }
                    }

                    if (uBelow20List.Count == 0)
                    {
                        opitimizedZList.Add(normalizedData.ValidZDataIndex[totalZCount - 1]);
                    }
                    else
                    {
                        foreach (var container in uBelow20List)
                        {
                            opitimizedZList.Add(normalizedData.ValidZDataIndex[container]);
                        }
                    }
                }

                for (var i = 0; i < 101; i++)
                {
                    // Grid rows run from 0 up to below the Z of the first bin in the subset, which
                    // has the subset's largest Z; the bound points above maxZ are constant at the
                    // top median.
                    if (i * 0.01 < normalizedData.UnitNormalizedZ[opitimizedZList[0]])
                    {
                        fitData.Z.Add(i * 0.01);
                    }

                    var z = maxZ + ((i + 1) * 0.01);
                    if (z < 1)
                    {
                        uBoundList.Add(z);
                        uConstBoundList.Add(validU[0]);
                    }
                }

                fitData.Z.Add(double.NaN);

                optimizedZIndex = opitimizedZList;
            }
            else if (fitData.TopMethod == ExtrapolationMethod.ThreePointSlope &&
                     fitData.BottomMethod == ExtrapolationMethod.NoSlip)
            {
                // Uses the same subset and grid rules as the Constant/NoSlip branch, with the
                // bound values taken from the three-point line rule of the
                // ThreePointSlope/PowerFit branch.
                var opitimizedZList = new List<int>();
                if (fitData.ExpMethod == ExponentMethod.Optimize)
                {
                    for (var i = totalZCount - (totalZCount / 3); i < totalZCount; i++)
                    {
                        opitimizedZList.Add(normalizedData.ValidZDataIndex[i]);
                    }

                    if (opitimizedZList.Count < 4)
                    {
                        fitData.ExpMethod = ExponentMethod.Default;
                    }
                }
                else
                {
                    var uBelow20List = new List<int>();
                    for (var i = 0; i < totalZCount; i++)
                    {
                        if (validZ[i] <= 0.2)
                        {
                            uBelow20List.Add(i);
                        }
                    }

                    if (uBelow20List.Count == 0)
                    {
                        opitimizedZList.Add(normalizedData.ValidZDataIndex[totalZCount - 1]);
                    }
                    else
                    {
                        foreach (var container in uBelow20List)
                        {
                            opitimizedZList.Add(normalizedData.ValidZDataIndex[container]);
                        }
                    }
                }

                for (var i = 0; i < 101; i++)
                {
                    if (i * 0.01 < normalizedData.UnitNormalizedZ[opitimizedZList[0]])
                    {
                        fitData.Z.Add(i * 0.01);
                    }

                    var z = maxZ + ((i + 1) * 0.01);
                    if (z < 1)
                    {
                        uBoundList.Add(z);
                    }
                }

                fitData.Z.Add(double.NaN);
                optimizedZIndex = opitimizedZList;

                if (totalZCount < 6)
                {
                    for (var i = 0; i < uBoundList.Count; i++)
                    {
                        uConstBoundList.Add(validU[0]);
                    }
                }
                else
                {
                    var validZForLinearFit = new[]
                    {
                        validZ[0],
                        validZ[1],
                        validZ[2]
                    };

                    var validUForLinearFit = new[]
                    {
                        validU[0],
                        validU[1],
                        validU[2]
                    };

                    var coefficients = Fit.Polynomial(validZForLinearFit, validUForLinearFit, 1,
                        DirectRegressionMethod.QR);

                    foreach (var z in uBoundList)
                    {
                        uConstBoundList.Add(z * coefficients[1] + coefficients[0]);
                    }
                }
            }

            // Z and median of each bin in the chosen subset, in ValidZDataIndex order.
            var optimizedCount = optimizedZIndex.Count;
            var unitNormalizedZ = new double[optimizedCount];
            var unitNormalizedMedian = new double[optimizedCount];

            for (var i = 0; i < optimizedCount; i++)
            {
                var index = optimizedZIndex[i];

                unitNormalizedZ[i] = normalizedData.UnitNormalizedZ[index];
                unitNormalizedMedian[i] = normalizedData.UnitNormalizedMedian[index];
            }

            // These NaN values remain for R² and the interval whenever two or fewer points are
            // fitted.
            fitData.Exponent = double.NaN;
            fitData.Exponent95ConfidenceInterval = new[] {double.NaN, double.NaN};
            fitData.RSquared = double.NaN;

            switch (fitData.ExpMethod)
            {
                case ExponentMethod.Manual:
                    // LinearCombination with the single basis z^p fits only the scale c in u =
                    // c·z^p; the exponent itself is taken as given.
                    double userDefinedCoeff = exponent;
                    var coefficientstemp =
                        Fit.LinearCombination(unitNormalizedZ, unitNormalizedMedian,
                            t => Math.Pow(t, userDefinedCoeff));
                    fitData.Exponent = userDefinedCoeff;

                    // R² and the interval need more than two points, because the interval divides
                    // by n − 2 degrees of freedom.
                    if (unitNormalizedZ.Length > 2)
                    {
                        var yfit = new double[unitNormalizedMedian.Length];
                        for (var label = 0; label < yfit.Length; label++)
                        {
                            yfit[label] = coefficientstemp[0] * Math.Pow(unitNormalizedZ[label], userDefinedCoeff);
                        }

                        fitData.RSquared = GoodnessOfFit.RSquared(yfit, unitNormalizedMedian);
                        var conflit =
                            GetCoefficientConfidenceInterval(unitNormalizedZ, unitNormalizedMedian,
                                coefficientstemp[0]);
                        fitData.Exponent95ConfidenceInterval[0] = conflit.Item1;
                        fitData.Exponent95ConfidenceInterval[1] = conflit.Item2;
                    }

                    break;

                case ExponentMethod.Default:
                    // Same as the Manual case, with the exponent fixed at 0.1667.
                    var coefficients = Fit.LinearCombination(unitNormalizedZ, unitNormalizedMedian,
                        t => Math.Pow(t, 0.1667));
                    fitData.Exponent = 0.1667;

                    if (unitNormalizedZ.Length > 2)
                    {
                        var yfit = new double[unitNormalizedMedian.Length];
                        for (var label = 0; label < yfit.Length; label++)
                        {
                            yfit[label] = coefficients[0] * Math.Pow(unitNormalizedZ[label], 0.1667);
                        }

                        fitData.RSquared = GoodnessOfFit.RSquared(yfit, unitNormalizedMedian);
                        var conflit =
                            GetCoefficientConfidenceInterval(unitNormalizedZ, unitNormalizedMedian, coefficients[0]);
                        fitData.Exponent95ConfidenceInterval[0] = conflit.Item1;
                        fitData.Exponent95ConfidenceInterval[1] = conflit.Item2;
                    }

                    break;

                case ExponentMethod.Optimize:
                    // Fit.Power returns (a, b) for u = a·z^b. When a comes back NaN, only the
                    // scale is fitted instead, with the exponent set to 0.1667.
                    var optimized = Fit.Power(unitNormalizedZ, unitNormalizedMedian, DirectRegressionMethod.QR);
                    var coeff = optimized.Item1;
                    var exp = optimized.Item2;

                    if (double.IsNaN(optimized.Item1))
                    {
                        coeff = Fit.LinearCombination(unitNormalizedZ, unitNormalizedMedian,
                            t => Math.Pow(t, 0.1667))[0];
                        exp = 0.1667;
                    }

                    fitData.Exponent = exp;

                    // The stored exponent is raised to at least 0.05; the R² and interval below
                    // still use exp as fitted, before that floor.
                    if (fitData.Exponent < 0.05)
                    {
                        fitData.Exponent = 0.05;
                    }

                    if (unitNormalizedZ.Length > 2)
                    {
                        //------Get corelationcoefficient--
                        var yfit = new double[unitNormalizedMedian.Length];
                        for (var label = 0; label < yfit.Length; label++)
                        {
                            yfit[label] = coeff * Math.Pow(unitNormalizedZ[label], exp);
                        }

                        fitData.RSquared = GoodnessOfFit.RSquared(yfit, unitNormalizedMedian);


                        var conflit = GetCoefficientConfidenceInterval(unitNormalizedZ, unitNormalizedMedian, exp);
                        fitData.Exponent95ConfidenceInterval[0] = conflit.Item1;
                        fitData.Exponent95ConfidenceInterval[1] = conflit.Item2;
                    }

                    break;

                default:
                    // Any ExponentMethod value other than the three handled above throws.
                    throw new ArgumentOutOfRangeException();
            }

            // Integrating c·z^p across a bin of width 0.05 centred at z gives c/(p+1)·dz. Setting
            // the sum over all bins equal to 0.05·Σu gives c = (p+1)·0.05·Σu / Σdz, so the curve's
            // area over the fitted bins matches the area of the medians. This c replaces the
            // regression scale. Example: p = 0 gives dz = 0.05 per bin and c = mean median.
            var dz = new double[unitNormalizedMedian.Length];
            for (var i = 0; i < optimizedCount; i++)
            {
                dz[i] = Math.Pow(unitNormalizedZ[i] + 0.025, fitData.Exponent + 1.0) -
                        Math.Pow(unitNormalizedZ[i] - 0.025, fitData.Exponent + 1.0);
            }

            // Calculate c
            fitData.Coefficient = (fitData.Exponent + 1.0) * 0.05 * Enumerable.Sum(unitNormalizedMedian) /
                                  Enumerable.Sum(dz);

            // Calculate the residuals
            for (var i = 0; i < optimizedCount; i++)
            {
                // One residual per fitted bin, in subset order, measured against the area-matched
                // coefficient rather than the regression scale.
                fitData.Residuals.Add(unitNormalizedMedian[i] - fitData.Coefficient *
                    Math.Pow(unitNormalizedZ[i], fitData.Exponent));
            }

            // Calculate the velocity profile
            foreach (var c in fitData.Z)
            {
                // U gets one entry per Z grid row, computed before the bound points are appended.
                fitData.U.Add(fitData.Coefficient * Math.Pow(c, fitData.Exponent));
            }

            // Top and bottom above or below velocity
            var nanCheck = true;
            // Bound points are appended only when some bound Z is a number and both lists have the
            // same length; the power/power case never appends.
            foreach (var u in uBoundList)
            {
                if (!double.IsNaN(u))
                {
                    nanCheck = false;
                    break;
                }
            }

            if (!nanCheck && uBoundList.Count == uConstBoundList.Count)
            {
                for (var j = 0; j < uBoundList.Count; j++)
                {
                    fitData.Z.Add(uBoundList[j]);
                    fitData.U.Add(uConstBoundList[j]);
                }
            }

            return fitData;
        }

        /// <summary>
        /// Returns exponent ± t·SE, where SE is a slope standard error from a straight-line model
        /// of ln u against ln z, using the given value as the slope.
        /// </summary>
        private static Tuple<double, double> GetCoefficientConfidenceInterval(double[] zFit, double[] yFit,
            double exponent)
        {
            //Linear Fit
            var logZi = zFit.Select(z => Math.Log(z)).ToArray();
            var logVi = yFit.Select(y => Math.Log(y)).ToArray();
            var n = logZi.Length;
            var zMean = Statistics.Mean(logZi);
            var zx = logZi.Select(z => z - zMean).ToArray();
            var zxSum = Enumerable.Sum(zx.Select(z => Math.Pow(z, 2.0)).ToArray());
            var yMean = Statistics.Mean(logVi);
            var yx = logVi.Select(y => y - yMean).ToArray();
            var yxSum = Enumerable.Sum(yx.Select(y => Math.Pow(y, 2.0)).ToArray());
            var zy = new double[n];
            for (var i = 0; i < n; i++)
            {
                zy[i] = zx[i] * yx[i];
            }

            var zySum = Enumerable.Sum(zy);
            // Computes sqrt((Syy − b·Szy) / (n − 2)) from the centred log sums, where b is the
            // exponent argument.
            var se = Math.Pow((yxSum - exponent * zySum) / (n - 2.0), 0.5);

            // This is the 0.975 quantile of Student's t with n − 2 degrees of freedom, for a
            // two-sided 95 percent interval.
            var t = StudentT.InvCDF(0.0, 1.0, n - 2.0, 0.975);
            // The slope error is that value divided by sqrt(Szz) and rounded to two decimals; for
            // example 0.3 / sqrt(4) = 0.15. With n = 3 there is 1 degree of freedom and t is about
            // 12.71, so the interval becomes very wide.
            var exponentErr = Math.Round(se / Math.Pow(zxSum, 0.5), 2);

            return Tuple.Create(exponent - (t * exponentErr), exponent + (t * exponentErr));
        }

        /// <summary>
        /// Sorts a copy, so the caller's list order is unchanged. An even count averages the two
        /// middle values, for example 1, 3, 5, 7 gives 4; an empty list gives NaN.
        /// </summary>
        private static double CalculateMedian(List<double> values)
        {
            if (values.Count == 0)
            {
                return double.NaN;
            }

            var arr = values.ToArray();
            Array.Sort(arr);
            var length = arr.Length;
            if (length % 2 == 0) // even
            {
                var values1 = arr[(length / 2) - 1];
                var values2 = arr[length / 2];
                return (values1 + values2) / 2;
            }

            return arr[length / 2];
        }

        /// <summary>
        /// Linear interpolation between neighbouring ranks of a sorted copy. Example: 1, 2, 3, 4 at
        /// 0.75 gives position 2.25, so 3·0.75 + 4·0.25 = 3.25. A percentile of 1 lands on the last
        /// index and returns the maximum; an empty list gives NaN.
        /// </summary>
        private static double CalculatePercentile(List<double> values, double percentile)
        {
            if (values.Count == 0)
            {
                return double.NaN;
            }

            var array = values.ToArray();
            Array.Sort(array);

            var position = percentile * (array.Length - 1);
            var index = (int) position;
            var fraction = position - index;

            if (index + 1 < array.Length)
            {
                return array[index] * (1 - fraction) + array[index + 1] * fraction;
            }
            else
            {
                return array[index];
            }
        }
    }
}
