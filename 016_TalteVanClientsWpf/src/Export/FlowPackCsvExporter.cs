/*
 * Builds CSV text for session summary items, one string per row. A header row names eight columns.
 * It is followed by one row per summary item whose measurement exists and is enabled in the
 * session summary. Each row splits the measurement start time into date and time fields, then adds
 * the duration and the total discharge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
using TalteVan.Units;
using static TalteVan.Units.Measurements;

namespace TalteVan.Clients.Wpf.Export
{
    public class FlowPackCsvExporter
    {
        private readonly MovingBoatDataSessionModel _dataSession;

        public FlowPackCsvExporter(MovingBoatDataSessionModel dataSession)
        {
            _dataSession = dataSession;
        }

        /// <summary>
        /// Returns the header first, then the data rows in the order of the summary items. With no
        /// qualifying item, only the header comes back. Rows carry no line terminator.
        /// </summary>
        public List<string> Export()
        {
            List<string> csvRows = new List<string>();
            // Items without a measurement are dropped before the measurement flag is read.
            List<MovingBoatSessionSummaryItemModel> sessionSummaryItems = _dataSession.SessionSummary.SessionSummaryItems.Where(ss => ss.Measurement != null && ss.Measurement.IsEnabledInSessionSummary).ToList();
            string csvHeaders = $"Year,Month,Day,Hour,Minute,Seconds,Duration (s),Discharge ({Discharge.DisplayUnit.InvariantAbbreviation})";
            csvRows.Add(csvHeaders);
            const string delimiter = ",";
            foreach (MovingBoatSessionSummaryItemModel sessionSummaryItem in sessionSummaryItems)
            {
                DateTime startTime = sessionSummaryItem.AdcpMeasurementSummary.StartTime;
                csvHeaders = startTime.Year.ToString();
                csvHeaders += delimiter;
                csvHeaders += startTime.Month.ToString();
                csvHeaders += delimiter;
                csvHeaders += startTime.Day.ToString();
                csvHeaders += delimiter;
                csvHeaders += startTime.Hour.ToString();
                csvHeaders += delimiter;
                csvHeaders += startTime.Minute.ToString();
                csvHeaders += delimiter;
                csvHeaders += startTime.Second.ToString();
                csvHeaders += delimiter;
                TimeSpan duration = sessionSummaryItem.AdcpMeasurementSummary.Duration;
                // Total seconds keep their fraction and use the invariant culture. A duration of 1
                // min 30.5 s is written as 90.5 with a point, not a comma that would split the
                // field.
                csvHeaders += duration.TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
                csvHeaders += delimiter;
                // Converts to the same display unit named in the header, written like the duration.
                double discharge = Discharge.ConvertToDisplayUnit(sessionSummaryItem.AdcpMeasurementSummary.TotalDischarge);
                // A NaN discharge leaves the last field empty rather than writing NaN.
                string unitConversion = double.IsNaN(discharge) ? "" : discharge.ToString(Discharge.GetDisplayFormat(), System.Globalization.CultureInfo.InvariantCulture);
                csvHeaders += unitConversion;
                csvRows.Add(csvHeaders);
            }
            return csvRows;
        }
    }
}
