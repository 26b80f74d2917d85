/*
 * Computes a station's mean velocity in the vertical from point velocities taken at fractional
 * depths, with one public method per velocity method. Each point method first runs VerifyInput,
 * which checks the measurement count and then checks that the depth fractions are nondecreasing
 * and match the depths the method expects; on failure the method returns XyzData.UndefinedValue.
 * Valid input goes to WeightedAverage with fixed weights and a norm, or, for the vertical velocity
 * curve, to a trapezoidal depth-weighted average or a straight average. When isJapanese is set,
 * each depth is expected twice in a row, so counts, expected depths and weights are all doubled.
 * All methods are static and share no state.
 */
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Globals;

namespace TalteVan.Framework.FlowCalculations {
    /// <summary>
    /// Responsible for computing a StationCalculation using a VelocityMethod.
    /// </summary>
    public class StationVelocityMethod {
        /// <summary>
        /// Takes two points at the depths listed for Kreps; the weighted sum is returned without
        /// division because norm is 1.
        /// </summary>
        public static XyzData KrepsTwoPoint(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var weights = new[] {0.31, 0.634};
                double norm = 1;
                vX = WeightedAverage(isJapanese, weights, norm, velocities);
            }

            return vX;
        }

        /// <summary>
        /// Takes one point at 0.6 or 0.5 depth, or two equal-depth points when isJapanese is set;
        /// with weight 1 and norm 1 the point passes through unchanged.
        /// </summary>
        public static XyzData OnePoint(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var weights = new[] {1.0};
                double norm = 1;
                vX = WeightedAverage(isJapanese, weights, norm, velocities);
            }

            return vX;
        }

        /// <summary>
        /// Plain mean of the 0.2 and 0.8 points; in the Japanese layout all four readings get
        /// weight 1 and the norm becomes 4.
        /// </summary>
        public static XyzData TwoPoint(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var weights = new[] {1.0, 1.0};
                double norm = 2;
                vX = WeightedAverage(isJapanese, weights, norm, velocities);
            }

            return vX;
        }

        /// <summary>
        /// Example: X velocities 0.8, 1.0 and 0.6 at 0.2, 0.6 and 0.8 give (0.8 + 2×1.0 + 0.6) / 4
        /// = 0.85.
        /// </summary>
        public static XyzData ThreePoint(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var weights = new[] {1.0, 2.0, 1.0};
                double norm = 4;
                vX = WeightedAverage(isJapanese, weights, norm, velocities);
            }

            return vX;
        }

        /// <summary>
        /// The weights add up to 10, so norm 10 yields a true weighted mean of the five depths.
        /// </summary>
        public static XyzData FivePoint(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var weights = new[] {1.0, 3.0, 3.0, 2.0, 1.0};
                double norm = 10;
                vX = WeightedAverage(isJapanese, weights, norm, velocities);
            }

            return vX;
        }

        /// <summary>
        /// The weights 1+2+2+2+2+1 add up to 10, matching the norm.
        /// </summary>
        public static XyzData SixPoint(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var weights = new[] {1.0, 2.0, 2.0, 2.0, 2.0, 1.0};
                double norm = 10;
                vX = WeightedAverage(isJapanese, weights, norm, velocities);
            }

            return vX;
        }

        public static XyzData VerticalVelocityCurve(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var vX = XyzData.UndefinedValue;
            if (VerifyInput(isJapanese, method, velocities, probeDepthFraction)) {
                var numMeasurements = velocities.Count();
                // An empty list is sent to the straight average, which returns zeros, because the
                // depth-weighted path reads index 0 unconditionally and would fail on it.
                if ((numMeasurements == 0) || (numMeasurements > 40)) {
                    vX = VerticalVelocityStraightAverage(velocities, probeDepthFraction);
                }
                else {
                    vX = VerticalVelocityDepthWeightedAverage(isJapanese, velocities, probeDepthFraction);
                }
            }

            return vX;
        }

        /// <summary>
        /// Only X carries the manually entered velocity; Y and Z are NaN.
        /// </summary>
        public static XyzData InputVelocity(Station station) {
            var vX = new XyzData(station.ManualVelocity, double.NaN, double.NaN);
            return vX;
        }

        /// <summary>
        /// Bank and island stations get zero velocity; other stations stay undefined, and
        /// Section.UpdateStationVelocityNone later fills them from neighbouring stations.
        /// </summary>
        public static XyzData None(Station station) {
            var velocity = XyzData.UndefinedValue;
            if (station.StationType.IsBankOrIsland()) {
                velocity = new XyzData(0, 0, 0);
            }

            return velocity;
        }

        /// <summary>
        /// Checks the count first, so the loop's indexing never runs past the list. In the Japanese
        /// layout each expected depth must appear at two consecutive positions, e.g.
        /// TwoTenthsEightTenths expects 0.2, 0.2, 0.8, 0.8.
        /// </summary>
        private static bool DoesProbeDepthFractionMatchExpected(
            bool isJapanese,
            IList<double> probeDepthFraction,
            double[] expectedProbeDepthFraction) {
            var expectedNumMeasurements = expectedProbeDepthFraction.Length;
            if (isJapanese) {
                expectedNumMeasurements *= 2;
            }

            var result = probeDepthFraction.Count == expectedNumMeasurements;
            if (result) {
                for (var i = 0; i < expectedProbeDepthFraction.Length; i++) {
                    if (isJapanese) {
                        result &= GlobalUtilities.DoublesAreEqual(probeDepthFraction[2 * i], expectedProbeDepthFraction[i]);
                        result &= GlobalUtilities.DoublesAreEqual(probeDepthFraction[2 * i + 1], expectedProbeDepthFraction[i]);
                    }
                    else {
                        result &= GlobalUtilities.DoublesAreEqual(probeDepthFraction[i], expectedProbeDepthFraction[i]);
                    }
                }
            }

            return result;
        }

        private static double[] GetExpectedProbeDepthFraction(VelocityMethod method) {
            // Methods not listed get an empty array, so they pass the depth check only when no
            // depth fractions are supplied.
            var result = new double[] {};
            switch (method) {
                case VelocityMethod.SixTenths:
                    result = new double[] {0.6};
                    break;

                case VelocityMethod.FiveTenths:
                    result = new double[] {0.5};
                    break;

                case VelocityMethod.TwoTenthsEightTenths:
                    result = new double[] {0.2, 0.8};
                    break;

                case VelocityMethod.Kreps:
                    result = new double[] {0, 0.62};
                    break;

                case VelocityMethod.TwoTenthsSixTenthsEightTenths:
                    result = new double[] {0.2, 0.6, 0.8};
                    break;

                case VelocityMethod.FivePoint:
                    result = new double[] {0.0, 0.2, 0.6, 0.8, 1.0};
                    break;

                case VelocityMethod.SixPoint:
                    result = new double[] {0.0, 0.2, 0.4, 0.6, 0.8, 1.0};
                    break;
            }

            return result;
        }

        /// <summary>
        /// Ordering is checked before the per-method depth match; an unordered list fails every
        /// method, including the vertical velocity curve.
        /// </summary>
        private static bool VerifyFractionalDepths(
            bool isJapanese,
            VelocityMethod method,
            IList<double> probeDepthFraction) {
            var result = false;
            if (VerifyFractionalDepthOrder(probeDepthFraction)) {
                switch (method) {
                    // These methods accept any nondecreasing depths, since they use no fixed depth
                    // pattern.
                    case VelocityMethod.None:
                    case VelocityMethod.ManualEntry:
                    case VelocityMethod.VerticalVelocityCurve:
                        result = true;
                        break;
                    default:
                        var expectedProbeDepthFraction = GetExpectedProbeDepthFraction(method);

                        result = DoesProbeDepthFractionMatchExpected(
                            isJapanese,
                            probeDepthFraction,
                            expectedProbeDepthFraction);

                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Equal neighbours are allowed, which the Japanese duplicate pairs and the depth-weighted
        /// merging of repeated depths both need.
        /// </summary>
        private static bool VerifyFractionalDepthOrder(IList<double> probeDepthFraction) {
            bool result = true;
            for (var i = 1; i < probeDepthFraction.Count(); i++) {
                if (probeDepthFraction[i] < probeDepthFraction[i - 1]) {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Count is checked before depths, so DoesProbeDepthFractionMatchExpected only sees lists
        /// whose count was already validated by method.
        /// </summary>
        private static bool VerifyInput(bool isJapanese, VelocityMethod method, IList<XyzData> velocities, IList<double> probeDepthFraction) {
            var validInput = true;
            if (validInput) {
                validInput &= VerifyNumberOfMeasurements(isJapanese, method, velocities);
            }

            if (validInput) {
                validInput &= VerifyFractionalDepths(isJapanese, method, probeDepthFraction);
            }

            return validInput;
        }

        /// <summary>
        /// Methods with no case expect zero measurements. The expected count is doubled for the
        /// Japanese layout, e.g. SixPoint needs 12.
        /// </summary>
        private static bool VerifyNumberOfMeasurements(bool isJapanese, VelocityMethod method, IList<XyzData> data) {
            var expectedNumberOfMeasurements = 0;
            switch (method) {
                case VelocityMethod.SixTenths:
                case VelocityMethod.FiveTenths:
                    expectedNumberOfMeasurements = 1;
                    break;
                case VelocityMethod.TwoTenthsEightTenths:
                case VelocityMethod.Kreps:
                    expectedNumberOfMeasurements = 2;
                    break;

                case VelocityMethod.TwoTenthsSixTenthsEightTenths:
                    expectedNumberOfMeasurements = 3;
                    break;

                case VelocityMethod.FivePoint:
                    expectedNumberOfMeasurements = 5;
                    break;

                case VelocityMethod.SixPoint:
                    expectedNumberOfMeasurements = 6;
                    break;

                case VelocityMethod.None:
                case VelocityMethod.ManualEntry:
                    expectedNumberOfMeasurements = 0;
                    break;

                // The count stays 0 here, but the result expression below accepts any count for
                // this method.
                case VelocityMethod.VerticalVelocityCurve:
                    //this is a special case.  Any number is fine.
                    break;
            }

            if (isJapanese) {
                expectedNumberOfMeasurements *= 2;
            }

            var result = (method == VelocityMethod.VerticalVelocityCurve)
                         || (data.Count == expectedNumberOfMeasurements);

            return result;
        }

        /// <summary>
        /// Merges readings at repeated depths into their mean, then integrates velocity over depth
        /// from surface 0 to bed 1. Requires at least one measurement and nondecreasing depths, as
        /// VerticalVelocityCurve and VerifyInput ensure.
        /// </summary>
        private static XyzData VerticalVelocityDepthWeightedAverage(
            bool isJapanese,
            IList<XyzData> measurements,
            IList<double> probeDepthFraction) {
            // This implementation computes variable-weight parameters based on depth-fraction
            var numMeasurements = probeDepthFraction.Distinct().ToList().Count;
            // Arrays are sized by distinct depths; because depths are ordered, equal depths sit
            // next to each other and the merge loop fills one slot per distinct depth.
            var xVelocities = new double[numMeasurements];
            var yVelocities = new double[numMeasurements];
            var zVelocities = new double[numMeasurements];
            var depths = new double[numMeasurements];
            // Merge points at the same depth
            var iAdd = 0;
            var i = 0;
            xVelocities[iAdd] = measurements[i].X;
            yVelocities[iAdd] = measurements[i].Y;
            zVelocities[iAdd] = measurements[i].Z;
            depths[iAdd] = probeDepthFraction[i];

            double weightCount = 1;
            iAdd = 1;
            while (i + 1 < probeDepthFraction.Count) {
                i++;
                // A repeat of the previous depth is added to the open slot, and weightCount tracks
                // how many readings it holds so the slot can be divided into a mean once the depth
                // changes.
                if (GlobalUtilities.DoublesAreEqual(probeDepthFraction[i], probeDepthFraction[i - 1])) {
                    xVelocities[iAdd - 1] += measurements[i].X;
                    yVelocities[iAdd - 1] += measurements[i].Y;
                    zVelocities[iAdd - 1] += measurements[i].Z;
                    weightCount++;
                }
                else {
                    if (weightCount > 1d) {
                        xVelocities[iAdd - 1] /= weightCount;
                        yVelocities[iAdd - 1] /= weightCount;
                        zVelocities[iAdd - 1] /= weightCount;
                    }
                    xVelocities[iAdd] = measurements[i].X;
                    yVelocities[iAdd] = measurements[i].Y;
                    zVelocities[iAdd] = measurements[i].Z;
                    depths[iAdd] = probeDepthFraction[i];
                    weightCount = 1;
                    iAdd++;
                }
            }
            // Closes the last slot, which the loop never divides because no later depth change
            // occurs.
            if (weightCount > 1d) {
                xVelocities[iAdd - 1] /= weightCount;
                yVelocities[iAdd - 1] /= weightCount;
                zVelocities[iAdd - 1] /= weightCount;
            }

            // Depth 0.0 starting point
            double depthNext = probeDepthFraction[0];
            // The shallowest velocity is held constant from the surface down to the first depth,
            // so it is weighted by that depth.
            double depthSum = depthNext;
            double vXWeighted = xVelocities[0] * depthNext;
            double vYWeighted = yVelocities[0] * depthNext;
            double vZWeighted = zVelocities[0] * depthNext;

            // Trapezoidal method to calculate velocity (depth is discretionary)
            i = 1;
            // Each interval between merged depths is weighted by its thickness times the mean of
            // its two end velocities. Example: depths 0.2 and 0.8 with X 1.0 and 2.0 give 0.2×1.0
            // + 0.6×1.5 = 1.1 so far.
            while (i < numMeasurements) {
                depthNext = depths[i] - depths[i - 1];
                depthSum += depthNext;
                vXWeighted += depthNext * (xVelocities[i] + xVelocities[i - 1]) / 2.0;
                vYWeighted += depthNext * (yVelocities[i] + yVelocities[i - 1]) / 2.0;
                vZWeighted += depthNext * (zVelocities[i] + zVelocities[i - 1]) / 2.0;
                i++;
            }

            // Weight depth for point out of the loop (last point)
            if (isJapanese) {
                depthNext = .5;
            }
            else {
                depthNext = 0.8571428571428571;
            }
            // The bottom segment from the last depth to 1 is weighted by the given factor times
            // its thickness, while depthSum adds the full thickness. Continuing the example:
            // 0.8571428571428571 × 0.2 ≈ 0.171, times 2.0 adds about 0.343, for a total near 1.443
            // and depthSum 1.0.
            depthNext *= (1 - depths[numMeasurements - 1]);
            depthSum += (1 - depths[numMeasurements - 1]);
            vXWeighted += (xVelocities[numMeasurements - 1] * depthNext);
            vYWeighted += (yVelocities[numMeasurements - 1] * depthNext);
            vZWeighted += (zVelocities[numMeasurements - 1] * depthNext);

            if (!depthSum.BasicallyEquals(1.0)) {
                vXWeighted = double.NaN;
                vYWeighted = double.NaN;
                vZWeighted = double.NaN;
            }

            return new XyzData(vXWeighted, vYWeighted, vZWeighted);
        }

        /// <summary>
        /// Only depths between 0 and 1 inclusive count. With exactly one such point its value is
        /// returned as is, and with none the result is zeros.
        /// </summary>
        private static XyzData VerticalVelocityStraightAverage(IList<XyzData> measurements, IList<double> probeDepthFraction) {
            double vX = 0;
            double vY = 0;
            double vZ = 0;
            var numBelow1 = 0;
            for (var i = 0; i < probeDepthFraction.Count(); i++) {
                if (probeDepthFraction[i] >= 0 && probeDepthFraction[i] <= 1) {
                    numBelow1++;
                    vX += measurements[i].X;
                    vY += measurements[i].Y;
                    vZ += measurements[i].Z;
                }
            }

            if (numBelow1 > 1) {
                vX /= numBelow1;
                vY /= numBelow1;
                vZ /= numBelow1;
            }

            return new XyzData(vX, vY, vZ);
        }

        /// <summary>
        /// Multiplies each component by its weight, sums, and divides by norm; the result is NaN
        /// when the weight count differs from the data count or norm is zero.
        /// </summary>
        private static XyzData WeightedAverage(
            bool isJapanese,
            double[] weightsIn,
            double norm,
            IEnumerable<XyzData> dataEnumerable) {
            // Uses the input directly when it is already a list, otherwise copies it once so
            // indexed access works.
            var data = dataEnumerable as IList<XyzData> ?? dataEnumerable.ToArray();
            double[] weights;
            // Each weight is repeated for the duplicate reading at the same depth, and norm is
            // doubled to match, e.g. ThreePoint becomes 1,1,2,2,1,1 over 8.
            if (isJapanese) {
                weights = new double[2 * weightsIn.Length];
                for (var i = 0; i < weightsIn.Length; i++) {
                    weights[2 * i] = weightsIn[i];
                    weights[2 * i + 1] = weightsIn[i];
                }
                norm *= 2.0;
            }
            else {
                weights = new double[weightsIn.Length];
                weightsIn.CopyTo(weights, 0);
            }
            double vX = 0;
            double vY = 0;
            double vZ = 0;
            if ((weights.Length != data.Count()) || GlobalUtilities.DoublesAreEqual(norm, 0.0)) {
                vX = double.NaN;
                vY = double.NaN;
                vZ = double.NaN;
            }
            else {
                for (var i = 0; i < weights.Length; i++) {
                    vX += weights[i] * data[i].X;
                    vY += weights[i] * data[i].Y;
                    vZ += weights[i] * data[i].Z;
                }

                // Dividing by a norm of 1 would change nothing, so it is skipped.
                if (!GlobalUtilities.DoublesAreEqual(norm, 1.0)) {
                    vX /= norm;
                    vY /= norm;
                    vZ /= norm;
                }
            }

            return new XyzData(vX, vY, vZ);
        }
    }
}
