/*
 * Scores a compass calibration against a set of check points, each a raw magnetometer sample with
 * an optional known reference heading. Raw samples are corrected through the calibration's master
 * pass. Each point then gets a heading error, a heading error in a fitted plane, a field-strength
 * error against the mean magnitude, and a tilt error from pairs of points with opposite reference
 * headings. Every mutating method computes the affected point and then runs UpdateStatistics,
 * which rebuilds the min/max summaries and reruns every point with a mid-range tilt offset.
 * ComputePlanePoints must run before ComputePoint for planar headings to be current, and
 * RecomputeAll keeps that order.
 */
using System;
using System.Collections.Generic;
using G4CompassMath.Data;
using G4CompassMath.EllipsoidMath;
using G4CompassMath.Globals;

namespace G4CompassMath.Calculations
{
    public class CompassCheck
    {
        /// <summary>
        /// Runs RecomputeAll on the still empty point list, so only HardIronPercent and
        /// SoftIronPercent get values here; every other statistic stays NaN until points are added.
        /// </summary>
        public CompassCheck(CompassCalibration cc)
        {
            CompassCalibrationForCheck = cc;

            MinHeadingErrorDegrees = double.NaN;
            MaxHeadingErrorDegrees = double.NaN;
            MinTiltInDegrees = double.NaN;
            MaxTiltInDegrees = double.NaN;
            MinPlanarHeadingErrorDegrees = double.NaN;
            MaxPlanarHeadingErrorDegrees = double.NaN;
            MinMagneticErrorPercent = double.NaN;
            MaxMagneticErrorPercent = double.NaN;
            TiltErrorInDegrees = double.NaN;
            HardIronPercent = double.NaN;
            SoftIronPercent = double.NaN;
            Points = new List<CheckPoint>();
            RecomputeAll();
        }

        /// <summary>
        /// Unlike the other constructor this skips RecomputeAll, so HardIronPercent and
        /// SoftIronPercent also stay NaN until UpdateStatistics runs.
        /// </summary>
        public CompassCheck()
        {
            CompassCalibrationForCheck = new CompassCalibration();

            MinHeadingErrorDegrees = double.NaN;
            MaxHeadingErrorDegrees = double.NaN;
            MinTiltInDegrees = double.NaN;
            MaxTiltInDegrees = double.NaN;
            MinPlanarHeadingErrorDegrees = double.NaN;
            MaxPlanarHeadingErrorDegrees = double.NaN;
            MinMagneticErrorPercent = double.NaN;
            MaxMagneticErrorPercent = double.NaN;
            TiltErrorInDegrees = double.NaN;
            HardIronPercent = double.NaN;
            SoftIronPercent = double.NaN;
            Points = new List<CheckPoint>();
        }

        #region Public Properties

        public List<CheckPoint> Points { get; set; }

        /// <summary>
        /// Range of signed heading errors over Points, in degrees; NaN until UpdateStatistics sees
        /// at least one point.
        /// </summary>
        public double MinHeadingErrorDegrees { get; set; }

        public double MaxHeadingErrorDegrees { get; set; }

        /// <summary>
        /// Range of corrected tilt over Points; its midpoint is the offset used for the final
        /// paired tilt errors.
        /// </summary>
        public double MinTiltInDegrees { get; set; }

        public double MaxTiltInDegrees { get; set; }

        /// <summary>
        /// Range of heading errors taken from PlaneM in the fitted plane rather than from the
        /// corrected heading.
        /// </summary>
        public double MinPlanarHeadingErrorDegrees { get; set; }
        public double MaxPlanarHeadingErrorDegrees { get; set; }

        /// <summary>
        /// Range of field-strength deviation from the master pass mean magnitude, in percent.
        /// </summary>
        public double MinMagneticErrorPercent { get; set; }

        public double MaxMagneticErrorPercent { get; set; }

        /// <summary>
        /// Largest absolute paired tilt error after the mid-range offset is applied.
        /// </summary>
        public double TiltErrorInDegrees { get; set; }

        /// <summary>
        /// Its master pass supplies the correction, the coefficients and the mean magnitude that
        /// every computation here uses.
        /// </summary>
        public CompassCalibration CompassCalibrationForCheck { get; set; }

        /// <summary>
        /// Both iron percents depend only on the calibration, not on Points.
        /// </summary>
        public double HardIronPercent { get; set; }

        public double SoftIronPercent { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Clears only the heading error range and the maximum magnetic error; the other statistics
        /// and every point's Result keep their values.
        /// </summary>
        public void ResetResults()
        {
            MinHeadingErrorDegrees = double.NaN;
            MaxHeadingErrorDegrees = double.NaN;
            MaxMagneticErrorPercent = double.NaN;
        }

        /// <summary>
        /// Statistics keep their last values until UpdateStatistics runs again.
        /// </summary>
        public void ResetPoints()
        {
            Points.Clear();
        }

        /// <summary>
        /// Replaces the first point whose reference heading lies within 0.5 degrees of the new one,
        /// else appends. Example: existing 90.0 and new 90.3 replace; 90.5 does not (0.5 is not
        /// below 0.5) and is appended. A NaN reference heading never matches, so such points are
        /// always appended. The point's PlaneM is used as stored, since ComputePlanePoints is not
        /// called here.
        /// </summary>
        public void SetPointByReferenceAndUpdate(CheckPoint ptNew)
        {
            int n = Points.Count;
            for (int i = 0; i < n; i++)
            {
                if (Math.Abs(Points[i].ReferenceHeading - ptNew.ReferenceHeading) < 0.5)
                {
                    Points[i] = ptNew;
                    ComputePoint(i);
                    UpdateStatistics();
                    return;
                }

            }
            //Not found so add
            Points.Add(ptNew);
            ComputePoint(Points.Count - 1);
            UpdateStatistics();
        }

        /// <summary>
        /// Computes only the new point before the statistics pass; its PlaneM is taken as given.
        /// </summary>
        public void AddPointAndUpdate(CheckPoint pt)
        {
            Points.Add(pt);
            ComputePoint(Points.Count - 1);
            UpdateStatistics();
        }

        /// <summary>
        /// Throws for an out-of-range index as List.RemoveAt does; UpdateStatistics then recomputes
        /// every remaining point, so a former partner of the removed point no longer pairs with
        /// anything.
        /// </summary>
        public void RemovePointAndUpdate(int index)
        {
            Points.RemoveAt(index);
            UpdateStatistics();
        }

        /// <summary>
        /// Changing the reference can create or break an opposite pairing, which ComputePoint
        /// rechecks against all points.
        /// </summary>
        public void SetPointReferenceAdnUpdate(int index, double refHeading)
        {
            Points[index].ReferenceHeading = refHeading;
            ComputePoint(index);
            UpdateStatistics();
        }

        /// <summary>
        /// Derives all results for one point; tiltOffsetInDegrees is subtracted from both tilts of
        /// a pair. UpdateStatistics calls this with the midpoint of the tilt range.
        /// </summary>
        public void ComputePoint(int pointIndex, double tiltOffsetInDegrees)
        {
            CheckPoint pt = Points[pointIndex];
            CheckPointResult ptResult = pt.Result;
            Hpr sh = new Hpr();
            double magnitude = 0;
            // Corrected heading and tilt come back in sh and the corrected field strength in
            // magnitude.
            CompassCalibrationForCheck.ComputeCorrectedHpr(pt.RawSample, ref sh, out magnitude);
            Points[pointIndex].Result.ComputedHpr = sh;
            double magnitudeAvg = CompassCalibrationForCheck.MasterPass.Statistics.MeanMagnitude;
            // Percent deviation from the master pass mean magnitude, e.g. 0.55 against a mean of
            // 0.5 gives 10. It is stored here because the no-reference branch below reads it.
            Points[pointIndex].Result.MagneticErrorPercent = 100 * (magnitude - magnitudeAvg) / magnitudeAvg;

            //Bubble level plane heading error
            Points[pointIndex].Result.PlanarHeadingDegrees = GlobalConstants.FixHeading(90 - Math.Atan2(pt.PlaneM.Y, pt.PlaneM.X) * GlobalConstants.Rad2Deg, 0, 360);
            // The planar heading above is measured clockwise from the plane's Y axis: PlaneM (0,1)
            // gives 0, (1,0) gives 90, (0,-1) gives 180. Without a reference heading, the
            // field-strength error is turned into an angle instead, e.g. 10 percent gives
            // atan(0.1), about 5.71 degrees.
            if (double.IsNaN(pt.ReferenceHeading))
            {
                Points[pointIndex].Result.HeadingErrorDegrees = Math.Atan(ptResult.MagneticErrorPercent / 100) * 180 / Math.PI;
                Points[pointIndex].Result.HeadingInPlaneErrorDegrees = Math.Atan(ptResult.MagneticErrorPercent / 100) * 180 / Math.PI;
            }
            else
            {
                // Signed error passed to FixHeading with bounds -180 and 180, e.g. computed 95
                // against reference 90 gives 5.
                Points[pointIndex].Result.HeadingErrorDegrees = GlobalConstants.FixHeading(ptResult.ComputedHpr.HeadingDeg - pt.ReferenceHeading, -180, 180);
                Points[pointIndex].Result.HeadingInPlaneErrorDegrees = GlobalConstants.FixHeading(ptResult.PlanarHeadingDegrees - pt.ReferenceHeading, -180, 180);
            }

            Points[pointIndex].Result.MagneticErrorPercent = 100 * (magnitude - magnitudeAvg) / magnitudeAvg;
            Points[pointIndex].Result.MagneticStrength = magnitude;

            //Compute Tilt Error
            int n = Points.Count;
            // Stays NaN unless some point's reference heading is between 179 and 181 degrees away;
            // NaN references never pair, since comparisons with NaN are false.
            ptResult.TiltErrorInDegrees = double.NaN;
            for (int i = 0; i < n; i++)
            {
                CheckPoint ptOtherIndex = Points[i];
                double referenceErrorDegrees = Math.Abs(pt.ReferenceHeading - ptOtherIndex.ReferenceHeading);
                if (referenceErrorDegrees > 179 && referenceErrorDegrees < 181)
                {
                    // Sum of both offset tilts: tilts 2 and 1 with offset 1.5 give 0.5 - 0.5 = 0,
                    // and with offset 0 they give 3. The partner gets the negated value, so the
                    // sign depends on which of the pair was computed last; only absolute values
                    // reach the statistics. With several opposite partners the last one wins.
                    double tiltError = ptResult.ComputedHpr.TiltDeg - tiltOffsetInDegrees + (ptOtherIndex.Result.ComputedHpr.TiltDeg - tiltOffsetInDegrees);
                    ptResult.TiltErrorInDegrees = tiltError;
                    Points[i].Result.TiltErrorInDegrees = -tiltError;
                }
            }
        }
        /// <summary>
        /// Same steps with the tilt offset fixed at zero, so a pair's tilt error is the raw sum of
        /// both tilts; UpdateStatistics later redoes every point with the mid-range offset.
        /// </summary>
        public void ComputePoint(int pointIndex)
        {
            double tiltOffsetInDegrees = 0;
            CheckPoint pt = Points[pointIndex];
            CheckPointResult ptResult = pt.Result;
            Hpr sh = new Hpr();
            double magnitude = 0;
            CompassCalibrationForCheck.ComputeCorrectedHpr(pt.RawSample, ref sh, out magnitude);
            Points[pointIndex].Result.ComputedHpr = sh;
            double magnitudeAvg = CompassCalibrationForCheck.MasterPass.Statistics.MeanMagnitude;
            Points[pointIndex].Result.MagneticErrorPercent = 100 * (magnitude - magnitudeAvg) / magnitudeAvg;

            //Bubble level plane heading error
            Points[pointIndex].Result.PlanarHeadingDegrees = GlobalConstants.FixHeading(90 - Math.Atan2(pt.PlaneM.Y, pt.PlaneM.X) * GlobalConstants.Rad2Deg, 0, 360);
            if (double.IsNaN(pt.ReferenceHeading))
            {
                Points[pointIndex].Result.HeadingErrorDegrees = Math.Atan(ptResult.MagneticErrorPercent / 100) * 180 / Math.PI;
                Points[pointIndex].Result.HeadingInPlaneErrorDegrees = Math.Atan(ptResult.MagneticErrorPercent / 100) * 180 / Math.PI;
            }
            else
            {
                Points[pointIndex].Result.HeadingErrorDegrees = GlobalConstants.FixHeading(ptResult.ComputedHpr.HeadingDeg - pt.ReferenceHeading, -180, 180);
                Points[pointIndex].Result.HeadingInPlaneErrorDegrees = GlobalConstants.FixHeading(ptResult.PlanarHeadingDegrees - pt.ReferenceHeading, -180, 180);
            }

            Points[pointIndex].Result.MagneticErrorPercent = 100 * (magnitude - magnitudeAvg) / magnitudeAvg;
            Points[pointIndex].Result.MagneticStrength = magnitude;

            //Compute Tilt Error
            int n = Points.Count;
            ptResult.TiltErrorInDegrees = double.NaN;
            for (int i = 0; i < n; i++)
            {
                CheckPoint ptOtherIndex = Points[i];
                double referenceErrorDegrees = Math.Abs(pt.ReferenceHeading - ptOtherIndex.ReferenceHeading);
                if (referenceErrorDegrees > 179 && referenceErrorDegrees < 181)
                {
                    double tiltError = ptResult.ComputedHpr.TiltDeg - tiltOffsetInDegrees + (ptOtherIndex.Result.ComputedHpr.TiltDeg - tiltOffsetInDegrees);
                    ptResult.TiltErrorInDegrees = tiltError;
                    Points[i].Result.TiltErrorInDegrees = -tiltError;
                }
            }
        }

        /// <summary>
        /// Rebuilds every summary from Points. It also reruns ComputePoint on every point, so the
        /// per-point results it leaves reflect the mid-range tilt offset.
        /// </summary>
        public void UpdateStatistics()
        {
            MinHeadingErrorDegrees = double.NaN;
            MaxHeadingErrorDegrees = double.NaN;
            MinPlanarHeadingErrorDegrees = double.NaN;
            MaxPlanarHeadingErrorDegrees = double.NaN;
            MinMagneticErrorPercent = double.NaN;
            MaxMagneticErrorPercent = double.NaN;
            MinTiltInDegrees = double.NaN;
            MaxTiltInDegrees = double.NaN;
            TiltErrorInDegrees = double.NaN;

            //First compute global cal properties
            CalPoint ch = CompassCalibrationForCheck.MasterPass.Coefs.HardIronOffsets;
            // Hard-iron offset size as a percent of mean field strength: a Magnitude() of 0.05
            // against a mean of 0.5 gives 10.
            HardIronPercent = ch.Magnitude() * 100.0 / CompassCalibrationForCheck.MasterPass.Statistics.MeanMagnitude;
            CalPoint si = CompassCalibrationForCheck.MasterPass.Coefs.SoftIronScales;
            double[] siArray = { si.X, si.Y, si.Z };

            //Sum up printable difference so "good" will be 0
            double sum = 0;
            double sum0 = 0;
            // Scales below 1 are replaced by minus their reciprocal so shrink and stretch count
            // alike: 0.8 becomes -1.25. For scales 1.1, 1.0 and 0.8 the deviations are 0.1, 0 and
            // 0.25, and the root of their squares is about 0.269, giving 26.9. All scales equal to
            // 1 give 0.
            for (int i = 0; i < 3; i++)
            {
                double val = siArray[i];
                if (val < 1.0) val = -1.0 / val;
                sum0 += val;
                double dif = Math.Abs(Math.Abs(val) - 1.0);
                sum += dif * dif;
            }
            double siPercent = Math.Sqrt(sum);
            // Negative when the negated reciprocals of small scales outweigh the large ones, e.g.
            // 0.9, 0.9, 1.1 sum to about -1.12, while 1.1, 1.0, 0.8 sum to 0.85 and keep the sign.
            if (sum0 < 0) siPercent = -siPercent;
            siPercent = 100.0 * siPercent;
            SoftIronPercent = siPercent;

            int n = Points.Count;
            // With no points the range statistics stay NaN, but the hard- and soft-iron percents
            // above are already set.
            if (n == 0) return;

            //Update points
            this.MinHeadingErrorDegrees = Points[0].Result.HeadingErrorDegrees;
            this.MaxHeadingErrorDegrees = Points[0].Result.HeadingErrorDegrees;

            this.MinPlanarHeadingErrorDegrees = Points[0].Result.HeadingInPlaneErrorDegrees;
            this.MaxPlanarHeadingErrorDegrees = Points[0].Result.HeadingInPlaneErrorDegrees;

            this.MinMagneticErrorPercent = Points[0].Result.MagneticErrorPercent;
            this.MaxMagneticErrorPercent = Points[0].Result.MagneticErrorPercent;
            this.MinTiltInDegrees = Points[0].Result.ComputedHpr.TiltDeg;
            this.MaxTiltInDegrees = Points[0].Result.ComputedHpr.TiltDeg;
            this.TiltErrorInDegrees = Math.Abs(Points[0].Result.TiltErrorInDegrees);
            for (int i = 0; i < n; i++)
            {
                CheckPointResult pt = Points[i].Result;
                if (pt.HeadingErrorDegrees < this.MinHeadingErrorDegrees) this.MinHeadingErrorDegrees = pt.HeadingErrorDegrees;
                if (pt.HeadingErrorDegrees > this.MaxHeadingErrorDegrees) this.MaxHeadingErrorDegrees = pt.HeadingErrorDegrees;
                if (pt.HeadingInPlaneErrorDegrees < this.MinPlanarHeadingErrorDegrees) this.MinPlanarHeadingErrorDegrees = pt.HeadingInPlaneErrorDegrees;
                if (pt.HeadingInPlaneErrorDegrees > this.MaxPlanarHeadingErrorDegrees) this.MaxPlanarHeadingErrorDegrees = pt.HeadingInPlaneErrorDegrees;

                if (pt.MagneticErrorPercent < this.MinMagneticErrorPercent) this.MinMagneticErrorPercent = pt.MagneticErrorPercent;
                if (pt.MagneticErrorPercent > this.MaxMagneticErrorPercent) this.MaxMagneticErrorPercent = pt.MagneticErrorPercent;
                double tilt = pt.ComputedHpr.TiltDeg;
                // Tilt bounds also accept a value when the current bound is NaN.
                if ((tilt > MaxTiltInDegrees) || double.IsNaN(MaxTiltInDegrees)) MaxTiltInDegrees = tilt;
                if ((tilt < MinTiltInDegrees) || double.IsNaN(MinTiltInDegrees)) MinTiltInDegrees = tilt;
                double tiltError = Math.Abs(pt.TiltErrorInDegrees);
                // This first-pass tilt error uses a zero offset and is replaced after the rerun
                // below.
                if ((tiltError > Math.Abs(TiltErrorInDegrees)) || double.IsNaN(TiltErrorInDegrees)) TiltErrorInDegrees = tiltError;
            }

            //Recompute tilt error with average tilt
            double tiltAvgInDegrees = (MaxTiltInDegrees + MinTiltInDegrees) / 2;
            // The offset is the midpoint of the tilt range, e.g. tilts 1 to 4 give 2.5. Heading
            // and magnetic results don't depend on it, so the ranges found above still match after
            // the rerun.
            for (int i = 0; i < n; i++)
            {
                ComputePoint(i, tiltAvgInDegrees);
            }

            //Compute final tilt error
            TiltErrorInDegrees = 0;
            // The running maximum starts at 0 rather than NaN, so NaN point errors are skipped and
            // the result is 0 when no point is paired.
            for (int i = 0; i < n; i++)
            {
                double tiltError = Math.Abs(Points[i].Result.TiltErrorInDegrees);
                if ((tiltError > Math.Abs(TiltErrorInDegrees)) || double.IsNaN(TiltErrorInDegrees)) TiltErrorInDegrees = tiltError;
            }

        }

        /// <summary>
        /// Matches Comparison&lt;CheckPoint&gt; for List.Sort. It orders by reference heading and
        /// falls back to the computed heading when the reference is NaN, so a point with no
        /// reference and a computed 45 sorts before one with reference 90.
        /// </summary>
        public int CompareCheckPoints(CheckPoint cp1, CheckPoint cp2)
        {
            double h1 = cp1.ReferenceHeading;
            double h2 = cp2.ReferenceHeading;

            if (double.IsNaN(h1)) h1 = cp1.Result.ComputedHpr.HeadingDeg;
            if (double.IsNaN(h2)) h2 = cp2.Result.ComputedHpr.HeadingDeg;

            if (h1 < h2) return -1;
            else if (h1 > h2) return 1;
            else return 0;
        }

        /// <summary>
        /// Corrects each raw sample with the master pass coefficients and passes the three
        /// coordinate arrays to the plane fit, which rewrites them in place. The rewritten values
        /// become each point's PlaneM; the center, radius and matrix the fit fills are not kept.
        /// </summary>
        public void ComputePlanePoints()
        {
            int n = Points.Count;
            double[] xs = new double[n];
            double[] ys = new double[n];
            double[] zs = new double[n];
            // The arrays are built before this check, and an empty list leaves every point
            // untouched.
            if (n == 0) return;

            CalCoefficients coef = CompassCalibrationForCheck.MasterPass.Coefs;
            for (int i = 0; i < n; i++)
            {
                CalPoint c = new CalPoint().CorrectRawPoint(Points[i].RawSample.M, coef);
                xs[i] = c.X;
                ys[i] = c.Y;
                zs[i] = c.Z;
            }

            double[] center = new double[3];
            double radius = 0;
            double[,] transMat = new double[3, 3];

            CompassFlatCal.Fit2dPlaneAndRotateAroundCenter(ref xs, ref ys, ref zs, n, center, ref radius, ref transMat);

            for (int i = 0; i < n; i++)
            {
                Points[i].PlaneM.X = xs[i];
                Points[i].PlaneM.Y = ys[i];
                Points[i].PlaneM.Z = zs[i];
            }
        }

        public void RecomputeAll()
        {
            // Plane points go first because ComputePoint reads PlaneM for the planar heading.
            ComputePlanePoints();
            int n = Points.Count;
            for (int i = 0; i < n; i++)
            {
                ComputePoint(i);
            }
            UpdateStatistics();
        }

        #endregion



    }
}
