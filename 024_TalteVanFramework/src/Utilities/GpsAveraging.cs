/*
 * Keeps a bounded history of GPS fixes and returns one recorded fix as the best position estimate.
 * GetBestEstimate uses only the high-quality fixes once there are at least ten of them, and all
 * fixes otherwise. With fewer than two it returns the first fix or null. With two to four it
 * returns the fix with the lowest HDOP, breaking ties by the smaller satellite count. With five or
 * more it takes the median latitude and median longitude separately and returns the stored fix
 * nearest that point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data.Probe;

namespace TalteVan.Framework.Utilities
{

	public class GpsAveraging
	{
        private const int MaxRecordCount = 1000;
        private const int MinimumHighQualityRecordsToApplyFilter = 10;

        private readonly List<GpsRecord> _records = new List<GpsRecord>();

        public GpsAveraging()
            : this(null)
        {
        }

        public GpsAveraging(IEnumerable<GpsRecord> records)
        {
            if (records != null)
            {
                foreach (GpsRecord record in records)
                {
                    AddRecord(record);
                }
            }
        }

        public void AddRecord(GpsRecord gpsRecord)
        {
            // Null records are ignored silently.
            if (gpsRecord == null)
            {
                return;
            }

            // The check runs before the add and uses >, so the list settles at 1001 entries. For
            // example, at 1001 the oldest entry is removed, leaving 1000, and the add brings it
            // back to 1001.
            if (_records.Count > MaxRecordCount)
            {
                _records.RemoveAt(0);
            }
            _records.Add(gpsRecord);
        }

        public GpsRecord GetBestEstimate()
        {
            //Use high quality records as the base if possible.
            List<GpsRecord> data;
            // Below ten high-quality fixes, filtering would leave too few points, so the whole
            // history is used instead.
            if (GetHighQualityRecordCount() < MinimumHighQualityRecordsToApplyFilter)
            {
                data = _records;
            }
            else
            {
                data = _records.Where(r => r.IsHighQuality).ToList();
            }

            if (data.Count < 2)
            {
                return data.FirstOrDefault();
            }

            if (data.Count < 5)
            {
                return data.OrderBy(r => r.Hdop).ThenBy(r => r.NumberOfSatellites).First();
            }

            //Get the region of 1 to 2 records around the median.
            int numberOfRecordsToCut = ((data.Count % 2) == 0 ? 2 : 1);
            // Example with 6 fixes: two values are taken after skipping 6/2 - 1 = 2, so the 3rd
            // and 4th sorted values are averaged. With 5 fixes, the 3rd sorted value is used
            // alone. Because latitude and longitude are sorted independently, the centre need not
            // match any single fix.
            double orderedNumberOfRecordsToAverageLatitude = data.Select(r => r.Latitude).OrderBy(v => v).Skip((data.Count / 2) - (numberOfRecordsToCut - 1)).Take(numberOfRecordsToCut).Average();
            double orderedNumberOfRecordsToAverageLongitude = data.Select(r => r.Longitude).OrderBy(v => v).Skip((data.Count / 2) - (numberOfRecordsToCut - 1)).Take(numberOfRecordsToCut).Average();

            //Get a 'scaler' that takes longitude to latitude - this is because these are rects.
            double scalerForLongitude = Math.Cos(((orderedNumberOfRecordsToAverageLatitude * Math.PI) / 180.0));

            //We want to get the point closest to a Euclidean distance from the 2d center of this region.
            GpsRecord result = null;
            double minDistance = Double.MaxValue;
            foreach (GpsRecord record in data)
            {
                double longDistance = Math.Abs(record.Longitude - orderedNumberOfRecordsToAverageLongitude);
                // This handles wrap across the 180° meridian. Fixes at 179 and -179 differ by 358,
                // which becomes -2. The sign is harmless because the value is squared below.
                if (longDistance > 180.0)
                {
                    longDistance -= 360.0;
                }
                longDistance *= scalerForLongitude;

                double latDistance = Math.Abs(record.Latitude - orderedNumberOfRecordsToAverageLatitude);
                double distance = Math.Sqrt(longDistance * longDistance + latDistance * latDistance);
                // The strict comparison keeps the earliest fix in list order when distances tie.
                if (minDistance > distance)
                {
                    minDistance = distance;
                    result = record;
                }
            }

            return result;
        }

        public int Count
        {
            get { return _records.Count; }
        }

        public int GetHighQualityRecordCount()
        {
            return _records.Count(r => r.IsHighQuality);
        }
	}

}
