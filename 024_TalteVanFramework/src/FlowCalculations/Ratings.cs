/*
 * Derives discharge and gauge-height ratings from time-stamped gauge records. Gauge series are
 * treated as piecewise linear in time. TimeAverageGaugeData integrates them by trapezoids over a
 * window, and the other methods pick that window from a station's creation time, its point
 * measurement span, or the span of a whole section. Records are sorted by time before any index
 * lookup, because the lookups count records at or before a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using CALDAREX;

namespace TalteVan.Framework.FlowCalculations
{
    public class Ratings
    {
        /// <summary>
        /// Computes the rated discharge at a specific time
        /// </summary>
        /// <param name="gaugeData">The external gauge data list</param>
        /// <returns>Rated discharge at st time</returns>
        public static double ComputeRatedDischarge(IList<SupplementalDataRecord> gaugeData, Station station)
        {
            // NaN is returned for an empty list, or for two or more records with no station.
            double ratedDischarge = double.NaN;
            
            if (gaugeData.Any())
            {
                // if there is only one entry, then make it rated discharge
                if (gaugeData.Count == 1)
                    ratedDischarge = gaugeData[0].RatedDischarge;
                else if (gaugeData.Count >= 2 && station != null)
                {
                    // With point measurements, the result is rated discharge time-averaged over
                    // the station's measurement span, treating the one station as a section.
                    if (station.PointMeasurements.Any())
                    {
                        SectionRatings H20ratings = ComputeRatings(gaugeData, new List<Station>() { station });
                        ratedDischarge = H20ratings.Discharge;
                    }
                    else
                    {
                        List<SupplementalDataRecord> selectedGaugeData = gaugeData.OrderBy(item => item.Time).ToList();
                        List<DateTime> gaugeDateTimes = selectedGaugeData.Select(d => d.Time).ToList();

                        // startIndex is the last record at or before the creation time, or 0 when
                        // every record is later.
                        int startIndex = Math.Max(0, gaugeDateTimes.Where(item => item <= station.CreationTime).Count() - 1);

                        // An exact time match uses that record alone. Otherwise endIndex is the
                        // next record, capped at the last, so a creation time after all records
                        // yields the last record's value.
                        int endIndex = gaugeDateTimes[startIndex] == station.CreationTime ? startIndex :
                            Math.Min(startIndex+1, selectedGaugeData.Count - 1);

                        if (startIndex == endIndex)
                            ratedDischarge = selectedGaugeData[startIndex].RatedDischarge;
                        else
                        {
                            // Weights each record by the other's time distance: 100 at 10:00, 200
                            // at 10:10 and creation at 10:02 give 120 s and 480 s, so (100*480 +
                            // 200*120)/600 = 120. A creation time before the first record makes
                            // timeDifference negative, extrapolating along the first two records.
                            TimeSpan ts = station.CreationTime - gaugeDateTimes[startIndex];
                            double timeDifference = ts.TotalSeconds;
                            double gaugeMid2endTimeDifference = (gaugeDateTimes[endIndex] - station.CreationTime).TotalSeconds;
                            ratedDischarge = (selectedGaugeData[startIndex].RatedDischarge * gaugeMid2endTimeDifference +
                                selectedGaugeData[endIndex].RatedDischarge * timeDifference) / (timeDifference + gaugeMid2endTimeDifference);
                        }
                    }
                }
            }

            return ratedDischarge;
        }

        /// <summary>
        /// Computes the rated discharge and gauge height for the section
        /// </summary>
        /// <param name="gaugeDataIn">The external gauge data list</param>
        /// <returns>SectionRatings, containing the discharge and gauge height ratings of the section</returns>
        public static SectionRatings ComputeRatings(IList<SupplementalDataRecord> gaugeDataIn, IList<Station> stations)
        {
            SectionRatings retVal = new SectionRatings();
            // Reuses the caller's list when it already is a List, otherwise copies it into one.
            List<SupplementalDataRecord> gaugeData = gaugeDataIn as List<SupplementalDataRecord> ?? gaugeDataIn.ToList();
            if (gaugeData != null && gaugeData.Any() && stations != null && stations.Any())
            {
                // The sorted copy feeds both helpers below, which assume ascending times.
                List<SupplementalDataRecord> selectedGaugeData = gaugeData.OrderBy(item => item.Time).ToList();                
                // The section window runs from the earliest to the latest creation or measurement
                // time of any station.
                DateTime sectionStart = GetSectionStartTime(stations);
                DateTime sectionEnd = GetSectionEndTime(stations);

                // Discharge and GaugeHeightTimeWeighted are passed as out arguments, so they must
                // be fields of SectionRatings.
                ComputeRatingsBetweenTimes(selectedGaugeData, sectionStart, sectionEnd, out retVal.Discharge, out retVal.GaugeHeightTimeWeighted);                
                retVal.GaugeHeightDischargeWeighted = ComputeDischargeWeightedGaugeHeight(selectedGaugeData, stations);
            }
            else
                retVal = new SectionRatings();

            return retVal;
        }

        public static double ComputeDischargeWeightedGaugeHeight(IList<SupplementalDataRecord> gaugeDataIn, IList<Station> stations)
        {
            double retVal = double.NaN;
            List<SupplementalDataRecord> gaugeData = gaugeDataIn as List<SupplementalDataRecord> ?? gaugeDataIn.ToList();
            if (gaugeData != null && gaugeData.Any() && stations != null && stations.Any())
            {
                double gaugeDischargeWeighting = 0;
                double totalDischarge = 0;

                // Each station's gauge height, averaged over its own measurement span, is weighted
                // by its discharge: heights 2.0 and 3.0 with discharges 10 and 30 give (20 +
                // 90)/40 = 2.75.
                foreach (Station station in stations)
                {
                    DateTime measureStart;
                    DateTime measureEnd;
                    GetMeasurementStartEndTime(station, out measureStart, out measureEnd);
                    gaugeDischargeWeighting += TimeAverageGaugeData(
                        gaugeData.Select(g => g.Time).ToList(),
                        gaugeData.Select(g => g.GaugeHeight).ToList(), measureStart, measureEnd) * station.Calculations.Discharge;
                    totalDischarge += station.Calculations.Discharge;
                }

                // A zero total discharge leaves the result NaN instead of dividing by zero.
                if (totalDischarge != 0)
                    retVal = gaugeDischargeWeighting / totalDischarge;
            }

            return retVal;        
        }

        /// <summary>
        /// Expects gaugeDataIn sorted by time and leaves both outputs NaN when it is empty.
        /// </summary>
        public static void ComputeRatingsBetweenTimes(IList<SupplementalDataRecord> gaugeDataIn, DateTime sectionStartTime, DateTime sectionEndTime, out double ratedDischarge, out double ratedGaugeHeight)
        {
            ratedDischarge = double.NaN;
            ratedGaugeHeight = double.NaN;
            List<SupplementalDataRecord> gaugeData = gaugeDataIn as List<SupplementalDataRecord> ?? gaugeDataIn.ToList();
            if (!gaugeData.Any())
                return;

            List<DateTime> gaugeTime = gaugeData.Select(d => d.Time).ToList();
            
            int len = gaugeData.Count;
            // endIndex is the first record after the window end, capped at the last record.
            int startIndex = Math.Max(0, gaugeTime.Where(item => item <= sectionStartTime).Count() - 1);
            int endIndex = Math.Min(len - 1, gaugeTime.Where(item => item <= sectionEndTime).Count());

            // Indices are equal with a single record, or when the window lies wholly after all
            // records (both the last) or wholly before them (both the first), so that record's
            // values are used as they stand.
            if (startIndex == endIndex)
            {
                ratedDischarge = gaugeData[startIndex].RatedDischarge;
                ratedGaugeHeight = gaugeData[startIndex].GaugeHeight;
            }
            else
            {
                ratedDischarge = TimeAverageGaugeData(gaugeData.Select(g => g.Time).ToList(), gaugeData.Select(g => g.RatedDischarge).ToList(), sectionStartTime, sectionEndTime);
                ratedGaugeHeight = TimeAverageGaugeData(gaugeData.Select(g => g.Time).ToList(), gaugeData.Select(g => g.GaugeHeight).ToList(), sectionStartTime, sectionEndTime);
            }
        }

        /// <summary>
        /// Takes the earliest start and latest end over all point measurements in any order. A
        /// station without them gets a zero-length window at its creation time.
        /// </summary>
        public static void GetMeasurementStartEndTime(Station station, out DateTime startTime, out DateTime endTime)
        {
            if (station.PointMeasurements.Any())
            {
                startTime = station.PointMeasurements[0].StartTime;
                endTime = station.PointMeasurements.Last().EndTime;

                foreach (PointMeasurement measurement in station.PointMeasurements)
                {
                    if (measurement.StartTime < startTime)          // get the earliest measurement start time
                        startTime = measurement.StartTime;
                    if (measurement.EndTime > endTime)              // get the latest measurement end time
                        endTime = measurement.EndTime;
                }
            }
            else
            {
                startTime = station.CreationTime;
                endTime = station.CreationTime;
            }
        }

        /// <summary>
        /// Each interval between neighbouring records is clipped to the window and integrated by
        /// the trapezoid rule, and the sum is divided by the covered seconds. gaugeTime and
        /// gaugeData must be the same length and ascending in time.
        /// </summary>
        public static double TimeAverageGaugeData(List<DateTime> gaugeTime, List<double> gaugeData, DateTime startTime, DateTime endTime)
        {
            double retVal = double.NaN;

            if (gaugeData != null && gaugeData.Any())
            {
                int startIndex = Math.Max(0, gaugeTime.Where(item => item <= startTime).Count() - 1);
                int endIndex = Math.Min(gaugeTime.Count - 1, gaugeTime.Where(item => item <= endTime).Count());
                if (startIndex == endIndex)
                    retVal = gaugeData[startIndex];
                else
                {
                    double runSum = 0;
                    double tSum = 0;

                    for (int i = startIndex; i < endIndex; i++)
                    {
                        // With 2.0 at 0 s, 4.0 at 60 s and a window of 15 s to 45 s, the slope is
                        // 2/60 per second and the ends interpolate to 2.5 and 3.5. That gives 30 s
                        // times 3.0 over 30 s, so the result is 3.0.
                        double slope = (gaugeData[i + 1] - gaugeData[i]) / (gaugeTime[i + 1] - gaugeTime[i]).TotalSeconds;
                        double gaugeStart, gaugeEnd;
                        DateTime ts, te;
                        // The first interval is always clipped to startTime, so a window starting
                        // before the first record extrapolates back along the first slope.
                        if (gaugeTime[i] < startTime || i == startIndex)
                        {
                            ts = startTime;
                            gaugeStart = gaugeData[i] + slope * (startTime - gaugeTime[i]).TotalSeconds;
                        }
                        else
                        {
                            ts = gaugeTime[i];
                            gaugeStart = gaugeData[i];
                        }
                        // The last interval always ends at endTime, extrapolating forward along
                        // its slope when endTime lies beyond the last record.
                        if (gaugeTime[i + 1] > endTime || i == endIndex - 1)
                        {
                            te = endTime;
                            gaugeEnd = gaugeData[i] + slope * (endTime - gaugeTime[i]).TotalSeconds;
                        }
                        else
                        {
                            te = gaugeTime[i + 1];
                            gaugeEnd = gaugeData[i + 1];
                        }
                        // A zero-length window weighs one second, so the result is the
                        // interpolated value at that instant.
                        double t = (te - ts).TotalSeconds;
                        if (ts == te) t = 1;    // in cases of tiny measurements, prevents divide by zero
                        runSum += t * (gaugeStart + gaugeEnd) / 2;
                        tSum += t;
                    }

                    if (tSum != 0)
                        retVal = runSum / tSum;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the latest creation or measurement time of the stations
        /// </summary>
        private static DateTime GetSectionEndTime(IList<Station> stations)
        {
            // Seeds with the last station, so stations must not be empty, as ComputeRatings checks
            // before calling.
            DateTime retVal = stations.Last().CreationTime;
            foreach (Station station in stations)
            {
                if (station.CreationTime > retVal)
                    retVal = station.CreationTime;

                foreach (PointMeasurement measurement in station.PointMeasurements)
                {
                    if (measurement.StartTime > retVal)
                        retVal = measurement.StartTime;
                    if (measurement.EndTime > retVal)
                        retVal = measurement.EndTime;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the earliest creation or measurement time of the stations
        /// </summary>
        private static DateTime GetSectionStartTime(IList<Station> stations)
        {
            // Measurement end times are compared too, so an end earlier than every start and
            // creation time still wins.
            DateTime retVal = stations[0].CreationTime;
            foreach (Station station in stations)
            {
                if (station.CreationTime < retVal)
                    retVal = station.CreationTime;

                foreach (PointMeasurement measurement in station.PointMeasurements)
                {
                    if (measurement.StartTime < retVal)
                        retVal = measurement.StartTime;
                    if (measurement.EndTime < retVal)
                        retVal = measurement.EndTime;
                }
            }
            return retVal;
        }
    }    
}
