using System;
using System.Linq;
using System.Collections.Generic;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;

namespace TalteVan.Framework.QualityControl
{
    public class SmartQCSnr
    {
        /// <summary>
        /// Helper constant to hold the deci variable in the Log10 calcultion.
        /// </summary>
        private const double Deci = 10.0d;

        /// <summary>
        /// Helper contant to hold the base variable in the Log10 calculation.
        /// </summary>
        private const double Base10 = 10.0d;

        /// <summary>
        /// Combines the SNR checks for one point. The fixed low-SNR tiers always run, while the
        /// threshold-based checks run only when the user threshold is not NaN.
        /// </summary>
        public static QualityControlWarnings CheckForSnrWarning(SmartQCUserSettings smartQCUserSettings,
                                                                PointMeasurement pointMeasurement,
                                                                DataFile dataFile)
        {
            var snrWarning = QualityControlWarnings.None;

            var snr = pointMeasurement.SampleStatistics.Snr;
            // Averages every beam the probe reports. The section comparison below may use only the
            // first numBeams of these.
            double[] data = Enumerable.Range(0, snr.GetBeamCount()).Select(iBeam => snr.GetItem(iBeam).Average).ToArray();

            snrWarning |= SmartQCSnr.CheckForSnrWarningLowSnr(data);

            if (!double.IsNaN(smartQCUserSettings.SnrThreshold))
            {
                // From QRev_TM.pdf, notification level 3 of 5, "Average SNR of beams below user warning threshold"
                if (data.Average() < smartQCUserSettings.SnrThreshold)
                {
                    snrWarning |= QualityControlWarnings.LowSnr;
                }

                //From MMT_TM.pdf, CORR classifications p. 114: Suspect if the SNR of the beams differ by more than 3 dB
                snrWarning |= SmartQCSnr.CheckForSnrWarningSnrDiffersBetweenBeams(smartQCUserSettings.SnrThreshold, data);

                // Flag when single beam varies more than 5 dB
                if ((snr.Beam0.StandardDeviation > SmartQCConstants.MaxSnrStdDeviation) || (snr.Beam1.StandardDeviation > SmartQCConstants.MaxSnrStdDeviation) ||
                    ((snr.GetBeamCount() == 3) && (snr.Beam2.StandardDeviation > SmartQCConstants.MaxSnrStdDeviation)))
                {
                    snrWarning |= QualityControlWarnings.SingleBeamSnrVariation;
                }

                // Flag when beam SNR for a pointmeasurement differs from the mean of the section
                var meanSnrOfSection = MeanSnrOfSection(dataFile);
                var isValidMeanSnrOfSection = !double.IsNaN(meanSnrOfSection);

                if (isValidMeanSnrOfSection)
                {
                    // Probe and pointmeasurement
                    int numBeams = dataFile.Configuration.DataCollectionMode == DataCollectionMode.General ?
                                            pointMeasurement.ProbeInfo.NumberOfBeams : 2; // 2 beams for RiverSurveyor
                    var meanSnrOfPm = SmartQCSnr.Mean(data.Take(numBeams));

                    // For example, a point averaging 20 dB against a section mean of 35 dB differs
                    // by 15 and warns at the default threshold of 10.
                    if (Math.Abs(meanSnrOfPm - meanSnrOfSection) > smartQCUserSettings.SnrThreshold)
                    {
                        snrWarning |= QualityControlWarnings.SnrChangeMidTransect;
                    }
                }
            }
            return snrWarning;
        }

        /// <summary>
        /// The SNR value of all beams, if there are any, are less than the low SNR value.
        /// </summary>
        public static QualityControlWarnings CheckForSnrWarningLowSnr(IEnumerable<double> data)
        {
            var list = data as IList<double> ?? data.ToList();

            // The more severe tier is checked first and returned on its own, so LowSnr and
            // ApproachingLowSnr are never set together. Empty input returns None.
            if (list.Any(v => v < SmartQCConstants.LowSnrThreshold))
            {
                return QualityControlWarnings.LowSnr;
            }
            if (list.Any(v => v < SmartQCConstants.ApproachingLowSnrThreshold))
            {
                return QualityControlWarnings.ApproachingLowSnr;
            }
            return QualityControlWarnings.None;
        }

        /// <summary>
        /// Return true when there is 3 beam SNR and any one of the three beams has a SNR that differs by more than the
        /// calibration threshhold from one of the other beams.   If there are only two beams the SNR will be
        /// compared.
        /// </summary>
        /// <param name="snrThreshold">The threshold in dB to compare to the absolute difference between beams</param>
        /// <param name="data">Array of SNR beam data</param>
        public static QualityControlWarnings CheckForSnrWarningSnrDiffersBetweenBeams(double snrThreshold, IEnumerable<double> data)
        {
            var snrWarning = QualityControlWarnings.None;
            // At least two values are required, or the indexing throws. Any beams beyond the third
            // are ignored.
            var list = data as IList<double> ?? data.ToArray();
            var beamCount = list.Count();

            var diff01 = Math.Abs(list[0] - list[1]);
            if (diff01 > snrThreshold)
            {
                snrWarning |= QualityControlWarnings.SnrDiffersBetweenBeams;
            }

            if (beamCount == 3)
            {
                var diff02 = Math.Abs(list[0] - list[2]);
                var diff12 = Math.Abs(list[1] - list[2]);

                if (diff02 > snrThreshold || diff12 > snrThreshold)
                {
                    snrWarning |= QualityControlWarnings.SnrDiffersBetweenBeams;
                }
            }
            return snrWarning;
        }

        /// <summary>
        /// Returns the mean of the sum of the SNRs in the items list.
        /// </summary>
        /// <param name="items">List of Snr Values for a beam</param>
        /// <returns></returns>
        public static double Mean(IEnumerable<double> items)
        {
            var count = 0;
            double sum = 0.0;
            foreach (var item in items)
            {
                sum += item;
                count++;
            }

            if (count != 0)
            {
                return sum / count;
            }

            return double.NaN;
        }

        /// <summary>
        /// Return the average SNR per beam for the whole section (by station)
        /// </summary>
        public static double MeanSnrOfSection(DataFile dataFile)
        {
            var stationSnrList = new List<double>();
            foreach (var station in dataFile.Stations)
            {
                if (station.PointMeasurements.Any())
                {
                    stationSnrList.Add(MeanSnrOfStation(station, dataFile.Configuration.DataCollectionMode));
                }
            }

            var result = stationSnrList.Count > 0 ? Mean(stationSnrList) : double.NaN;
            return result;
        }

        /// <summary>
        /// Returns the average unweighted SNR for all point measurements in the station on a per beam basis.
        /// </summary>
        public static double MeanSnrOfStation(Station station, TalteVan.Framework.Configuration.DataCollectionMode mode)
        {
            var stationSnrList = new List<double>();
            foreach (var pointMeasurement in station.PointMeasurements)
            {
                // Probe and pointmeasurement
                var numBeams = mode == TalteVan.Framework.Configuration.DataCollectionMode.General ?
                        pointMeasurement.ProbeInfo.NumberOfBeams
                        : 2; // 2 beams for RiverSurveyor
                var snrBeamData = pointMeasurement;
                var beamSnrData = Enumerable.Range(0, numBeams).Select(idx => snrBeamData.SampleStatistics.Snr.GetItem(idx).Average);
                stationSnrList.AddRange(beamSnrData);
            }

            var mean = Mean(stationSnrList);
            return mean;
        }
    }
}
