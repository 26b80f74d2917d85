using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;

namespace TalteVan.Framework.QualityControl
{
    class AutomatedBeamCheckConstants
    {
        public const double MaxNoiseLevelDifference = 200;
        public const double MinSnrForPeakTests = 7; //dB
        public const double MaxPeakLocationDifference = 0.0155; //meter
        public const double MinPeakShapeChange = -2;
        public const double MaxPeakShapeChange = 15;
        public const double PeakSearchRange = 0.0247; //meter
        public const double NominalPeakPosition = 0.117; //meter
        public const int MaxPeakShapeErrors = 2;
    }

    /// <summary>
    /// Computes per-beam averages of diagnostics samples in the constructor and derives warning
    /// flags from them. With no samples or no probe info, every average stays unset and GetWarnings
    /// returns None.
    /// </summary>
    public class AutomatedBeamCheck
    {
        /// <summary>
        /// Sentinel kept in _indexPeak when the averaged peak falls outside the search window. It
        /// can never be a real offset, because real offsets are non-negative.
        /// </summary>
        private const int PeakNotInNominalRange = -32767;

        private double[] _beamPeakPosition;
        private double[] _beamSnr;
        private int[] _indexPeak; //index of _peakShape within the nominal peak region that corresponds to the actual peak position
        private double _meanSnr;

        /// <summary>
        /// For each beam, this contains a function of ProfileRange amplitude, normalized so that it can be compared to nominal. 
        /// The values are truncated to only the range of interest, that is [.0923,.1417]
        /// </summary>
        private double[][] _peakShape;

        private readonly IList<DiagnosticsSample> _samples;
        private readonly ProbeInfo _probeInfo;

        public AutomatedBeamCheck(IList<DiagnosticsSample> samples, ProbeInfo probeInfo)
        {
            _samples = samples;
            _probeInfo = probeInfo;
            // The averages are computed only here, and SNR comes first. The peak shape step needs
            // the peak position means, so CalculatePeakPositionMeans must run before
            // CalculatePeakShape.
            if (_samples.Any() && _probeInfo != null)
            {
                CalculateSnrMeans();
                CalculatePeakPositionMeans();
                CalculatePeakShape();
            }
        }

        public int NumberPeaksOutsideNominalRegion { get; private set; }

        /// <summary>
        /// Evaluate the list of diagnostics samples against the provided probe info.
        /// </summary>
        /// <param name="snrThreshold">User specified SNR Warning threshold</param>
        /// <returns>Warnings to evaluate for the set of diagnostics samples</returns>
        public QualityControlWarnings GetWarnings(double snrThreshold)
        {
            var warns = QualityControlWarnings.None;

            if (_samples.Any() && _probeInfo != null)
            {
                warns |= CheckSnr(snrThreshold);
                warns |= CheckNoiseLevel();
                // Peak position and shape are only meaningful with a strong echo. At a mean SNR of
                // 7 dB or less, those checks are skipped.
                if (_meanSnr > AutomatedBeamCheckConstants.MinSnrForPeakTests)
                {
                    warns |= CheckPeakPosition();
                    warns |= CheckPeakShape();
                }
            }

            return warns;
        }

        public static QualityControlWarnings GetWarnings(double snrThreshold, IList<DiagnosticsSample> samples,
            ProbeInfo probeInfo)
        {
            var abc = new AutomatedBeamCheck(samples, probeInfo);
            return abc.GetWarnings(snrThreshold);
        }

        /// <summary>
        /// Calculates the Profile Range value of each sample, then averages these values to create one
        /// range array. This method considers all samples. Warnings should be evaluated per user
        /// settings on a per discharge basis.
        /// </summary>
        /// <returns>Averaged array of profile range lengths.</returns>
        private double[] AverageProfileRange()
        {
            //first, determine the minimum length
            //these arrays should all be the same length, but we are only using data from the diagnostics samples
            var minLength = Int32.MaxValue;
            foreach (var s in _samples)
            {
                if (s.ProfileRange.Count < minLength)
                {
                    minLength = s.ProfileRange.Count;
                }
            }
            // Trimming to the shortest sample keeps every index valid for every sample.
            double[] avgRange = new double[minLength];


            /////////////* Average over all samples */////////////
            foreach (var s in _samples)
            {
                for (int r = 0; r < minLength; r++)
                {
                    avgRange[r] += s.ProfileRange[r];
                }
            }
            //divide by the number if samples
            if (_samples.Count() > 1)
                for (int r = 0; r < minLength; r++)
                {
                    avgRange[r] = avgRange[r] / _samples.Count();
                }

            return avgRange;
        }

        /// <summary>
        /// Average the shape of the peak over all samples. Also determine the number of samples
        /// that have bottom tracking peaks outside the nominal region.
        /// </summary>
        /// <param name="iBeam">Index of beam to consider</param>
        /// <param name="peakShape">Average peak shape, relative to the nominal range of interest</param>
        /// <param name="indexPeakShapeActualPeak">
        /// The index of the actual average peak, in PeakShape coordinates, or PeakNotInNominalRange
        /// </param>
        private void CalculateAverageShapeOfNominalPeakRegion(int iBeam, out int indexPeakShapeActualPeak,
            out double[] peakShape)
        {
            var profileRange = AverageProfileRange();
            // Window is 0.117 ± 0.0247 m, that is 0.0923 to 0.1417 m, snapped to the nearest
            // profile bins.
            var iPeakShapeLow = ClosestProfileIndexFromRange(AutomatedBeamCheckConstants.NominalPeakPosition - AutomatedBeamCheckConstants.PeakSearchRange,
                profileRange);
            var iPeakShapeHigh = ClosestProfileIndexFromRange(AutomatedBeamCheckConstants.NominalPeakPosition + AutomatedBeamCheckConstants.PeakSearchRange,
                profileRange);

            /////////////* Average over all samples */////////////
            var len = iPeakShapeHigh-iPeakShapeLow+1;
            peakShape = new double[len];
            foreach (var s in _samples)
            {
                // count number of samples outside this range
                if (s.Beams[iBeam].Statistics.PeakPosition > profileRange[iPeakShapeHigh] ||
                    s.Beams[iBeam].Statistics.PeakPosition < profileRange[iPeakShapeLow])
                {
                    // Accumulates across all beams, and it is reset only in CalculatePeakShape.
                    // The average profile range is recomputed for each beam.
                    NumberPeaksOutsideNominalRegion++;
                }

                for (int i = 0; i < len; i++)
                {
                    peakShape[i] += s.Beams[iBeam].Profile[iPeakShapeLow + i];
                }
            }
            ///////////////////////////////////////////////////////////////

            //divide by the number if samples
            if (_samples.Count > 1)
                for (int i = 0; i < len; i++)
                {
                    peakShape[i] = peakShape[i]/_samples.Count;
                }

            indexPeakShapeActualPeak = ClosestProfileIndexFromRange(_beamPeakPosition[iBeam], profileRange);
            // A window that collapses to one bin cannot show a shape, so it is treated as out of
            // range too.
            if (indexPeakShapeActualPeak < iPeakShapeLow || indexPeakShapeActualPeak > iPeakShapeHigh ||
                iPeakShapeLow == iPeakShapeHigh)
                indexPeakShapeActualPeak = PeakNotInNominalRange;
            else
                indexPeakShapeActualPeak = indexPeakShapeActualPeak - iPeakShapeLow;
        }

        private void CalculatePeakPositionMeans()
        {
            _beamPeakPosition = new double[_probeInfo.NumberOfBeams];
            foreach (var s in _samples)
            {
                for (int i = 0; i < _probeInfo.NumberOfBeams; i++)
                {
                    _beamPeakPosition[i] += s.Beams[i].Statistics.PeakPosition;
                }
            }

            if (_samples.Count > 1)
                for (int i = 0; i < _probeInfo.NumberOfBeams; i++)
                {
                    _beamPeakPosition[i] /= _samples.Count;
                }
        }

        private void CalculatePeakShape()
        {
            _peakShape = new double[_probeInfo.NumberOfBeams][];
            _indexPeak = new int[_probeInfo.NumberOfBeams];
            NumberPeaksOutsideNominalRegion = 0;

            for (var i = 0; i < _probeInfo.NumberOfBeams; i++)
            {
                CalculateAverageShapeOfNominalPeakRegion(i, out _indexPeak[i], out _peakShape[i]);
            }
        }

        private void CalculateSnrMeans()
        {
            var snrLevel = new List<double>();

            _beamSnr = new double[_probeInfo.NumberOfBeams];
            for (var iBeam = 0; iBeam < _probeInfo.NumberOfBeams; iBeam++)
            {
                snrLevel.Clear();
                snrLevel.AddRange(_samples.Select(s => s.Beams[iBeam].Statistics.PeakLevel));
                // Mean of each beam's peak levels, then the mean of those beam means. Every beam
                // is weighted equally.
                _beamSnr[iBeam] = SmartQCSnr.Mean(snrLevel);
            }
            _meanSnr = SmartQCSnr.Mean(_beamSnr);
        }

        private QualityControlWarnings CheckNoiseLevel()
        {
            var warn = QualityControlWarnings.None;

            var meanNL = new double[_probeInfo.NumberOfBeams];
            foreach (var s in _samples)
            {
                for (int i = 0; i < _probeInfo.NumberOfBeams; i++)
                {
                    meanNL[i] += s.Beams[i].Statistics.NoiseLevel;
                }
            }

            // The divisor is applied even for one sample, unlike the other averages. The result is
            // the same.
            if (_samples.Count > 0)
                for (int i = 0; i < _probeInfo.NumberOfBeams; i++)
                {
                    meanNL[i] /= _samples.Count;
                    if (Math.Abs(meanNL[i] - _probeInfo.NominalBeamStatistics[i].NoiseLevel) >
                        AutomatedBeamCheckConstants.MaxNoiseLevelDifference)
                        warn |= QualityControlWarnings.NoiseLevel;
                }

            return warn;
        }

        private QualityControlWarnings CheckPeakPosition()
        {
            var warn = QualityControlWarnings.None;

            // Beams 0 and 1 are always compared, so at least two beams are assumed. A third beam
            // is compared against both.
            if (Math.Abs(_beamPeakPosition[0] - _beamPeakPosition[1]) > AutomatedBeamCheckConstants.MaxPeakLocationDifference)
                warn |= QualityControlWarnings.PeakPosition;

            if (_probeInfo.NumberOfBeams > 2 &&
                (Math.Abs(_beamPeakPosition[1] - _beamPeakPosition[2]) > AutomatedBeamCheckConstants.MaxPeakLocationDifference ||
                 Math.Abs(_beamPeakPosition[0] - _beamPeakPosition[2]) > AutomatedBeamCheckConstants.MaxPeakLocationDifference))
                warn |= QualityControlWarnings.PeakPosition;

            for (int i = 0; i < _probeInfo.NumberOfBeams; i++)
            {
                var nomPos = _probeInfo.NominalBeamStatistics[i].PeakPosition;
                if (Math.Abs(nomPos - _beamPeakPosition[i]) > AutomatedBeamCheckConstants.MaxPeakLocationDifference)
                    warn |= QualityControlWarnings.PeakPosition;
            }

            return warn;
        }

        private QualityControlWarnings CheckPeakShape()
        {
            var warn = QualityControlWarnings.None;

            //check to see if any peaks were outside nominal region; this is an automatic failure
            if (_indexPeak.Any(item => item == PeakNotInNominalRange))
            {
                warn |= QualityControlWarnings.PeakShape;
            }
            else
            {
                for (var iBeam = 0; iBeam < _probeInfo.NumberOfBeams; iBeam++)
                {
                    var numErrors = 0;
                    // The end points are skipped so i - 1 and i + 1 stay in range. Before the
                    // peak, each bin is compared with the one below it; from the peak on, with the
                    // one above. A rising-then-falling peak therefore gives positive differences
                    // on both sides.
                    for (var i = 1; i < _peakShape[iBeam].Count() - 1; i++)
                    {
                        double derivative = (i < _indexPeak[iBeam])
                            ? _peakShape[iBeam][i] - _peakShape[iBeam][i - 1]
                            : _peakShape[iBeam][i] - _peakShape[iBeam][i + 1];
                        // A dip below -2 costs one error, and a jump above 15 costs two. More than
                        // 2 errors in a beam raises the flag. Example: one steep jump plus one dip
                        // gives 3.
                        if (derivative < AutomatedBeamCheckConstants.MinPeakShapeChange)
                        {
                            numErrors = numErrors + 1;
                        }
                        else if (derivative > AutomatedBeamCheckConstants.MaxPeakShapeChange)
                        {
                            numErrors = numErrors + 2;
                        }
                    }

                    if (numErrors > AutomatedBeamCheckConstants.MaxPeakShapeErrors)
                        warn |= QualityControlWarnings.PeakShape;
                }

            }
            return warn;
        }

        private QualityControlWarnings CheckSnr(double snrThreshold)
        {
            var warn = QualityControlWarnings.None;

            warn |= SmartQCSnr.CheckForSnrWarningLowSnr(_beamSnr);
            warn |= SmartQCSnr.CheckForSnrWarningSnrDiffersBetweenBeams(snrThreshold, _beamSnr);

            return warn;
        }

        /// <summary>
        /// Search through the profile range looking for the index closest to the
        /// desired range value.
        /// </summary>
        /// <param name="range"></param>
        /// <param name="profileRange"></param>
        /// <returns>Index of the range value closest to the provided range value</returns>
        private static int ClosestProfileIndexFromRange(double range, double[] profileRange)
        {
            int index;

            //find the range value just before the input range value
            //the closest value will be either <i> or <i+1>
            var i = profileRange.Where(entry => entry <= range).Count()-1;

            //special cases
            if (i >= profileRange.Count()-1) //beyond end of array
            {
                index = i; //use last index
            }
            else if (i < 0) //before beginning of array
            {
                index = 0;
            }
            else
            {
                var distanceToI = range - profileRange[i];
                var distanceToIp1 = profileRange[i+1] - range;
                // Clamping guards negative distances. On a tie, i + 1 is chosen.
                if (distanceToI < 0) {distanceToI=0;}
                if (distanceToIp1 < 0) {distanceToIp1=0;}

                index = distanceToI < distanceToIp1 ? i : i+1;
            }

            //just to be safe
            if (index < 0) {index = 0;}
            if (index > profileRange.Count()-1) {index = profileRange.Count()-1;}

            return index;
        }
    }
}
