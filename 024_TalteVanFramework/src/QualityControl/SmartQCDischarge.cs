using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;

namespace TalteVan.Framework.QualityControl
{
    /// <summary>
    /// Evaluates the discharge for each station
    /// </summary>
    public class SmartQCDischarge
    {
        /// <summary>
        /// Evaluates a stations discharge against the percent of section discharge threshold
        /// </summary>
        /// <param name="smartQCUserSettings">The user defined quality threshold settings</param>
        /// <param name="referenceDischarge">The user defined reference discharge</param>
        /// <param name="stations">The list of stations to find the station which needs evaluated</param>
        /// <param name="stationId">The id of the current station</param>
        public static QualityControlWarnings CheckStationDischarge(SmartQCUserSettings smartQCUserSettings, double referenceDischarge, IList<Station> stations, Guid stationId)
        {
            // NaN marks an unset threshold or reference discharge, and either one disables the
            // check.
            var warnFlags = QualityControlWarnings.None;

            //only check if values have been set
            if (!double.IsNaN(smartQCUserSettings.PercentOfSectionDischargeThreshold) &&
                !double.IsNaN(referenceDischarge))
            {
                var discharge = FindStationDischarge(stations, stationId);
                // Station share in percent. Example: 1.2 of 10 gives 12, which warns above a 10
                // threshold. A missing station gives NaN and no warning. A zero reference gives
                // infinity or NaN.
                if (!double.IsNaN(discharge) && ((discharge*100)/referenceDischarge) > smartQCUserSettings.PercentOfSectionDischargeThreshold)
                {
                    warnFlags |= QualityControlWarnings.HighPercentOfDischarge;
                }
            }
            return warnFlags;
        }

        private static double FindStationDischarge(IList<Station> stations, Guid stationId)
        {
            // If ids repeat, the first matching station is used.
            var station = stations.Where(s => s.Id == stationId).FirstOrDefault();
            var discharge = station == null ? Double.NaN : station.Calculations.Discharge;
            return discharge;
        }
    }
}
