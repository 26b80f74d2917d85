using System;
using System.Globalization;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Builds the file name a point measurement's details are stored under in a data file, so a
    /// measurement and its details with the same Id map to the same file.
    /// </summary>
    public static class PointMeasurementHelper
    {
        public static string GetFileName(this PointMeasurement pointMeasurement)
        {
            return GetFileName(pointMeasurement.Id);
        }

        public static string GetFileName(this PointMeasurementDetails pointMeasurementDetails)
        {
            return GetFileName(pointMeasurementDetails.Id);
        }

        private static string GetFileName(Guid guid)
        {
            return "PointMeasurement_" + guid.ToString("N", NumberFormatInfo.InvariantInfo) + ".json";
        }
    }
}
