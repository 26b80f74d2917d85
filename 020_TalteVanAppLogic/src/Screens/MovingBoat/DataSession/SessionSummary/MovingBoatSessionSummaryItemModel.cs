/*
 * Wraps one row of the moving-boat session summary table. A row is either an individual ADCP
 * measurement or a statistics row, such as Mean, Std Dev, COV or Totals, which arrives with the
 * type Unsupported. The constructor fixes the row's identity, its display name and its start-time
 * text. Each DisplayText property then formats one field of the current summary.
 * Coefficient-of-variance rows are shown as plain three-decimal ratios, and every other row is
 * converted to display units through its Measurement.
 */
using System;
using System.Globalization;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary
{
    public class MovingBoatSessionSummaryItemModel : ModelBase, IDisposable
    {
        private AdcpMeasurementSummary _adcpMeasurementSummary;
        private bool _highlightRecords;
        private bool _showEnableDisableCheckBox;
        private bool _isDisposed;

        public MovingBoatSessionSummaryItemModel(MovingBoatAdcpMeasurementModel measurement, 
            AdcpMeasurementType adcpMeasurementType, 
            string adcpMeasurementId, 
            AdcpMeasurementSummary adcpMeasurementSummary,
            MovingBoatSessionSummaryStatisticsType movingBoatSessionSummaryStatisticsType)
        {
            Measurement = measurement;
            AdcpMeasurementType = adcpMeasurementType;

            AdcpMeasurementId = adcpMeasurementId;
            // This keeps the text before the first underscore, so "T3_x" gives "T3". An id without
            // an underscore is kept whole, and a null id gives null.
            AdcpMeasurementIdAbbr = adcpMeasurementId?.Split('_')[0];
            // Statistics rows get a localized statistic name. Every other row gets the display
            // name that AdcpMeasurementStorageInfo derives from the id.
            AdcpMeasurementName = adcpMeasurementType == AdcpMeasurementType.Unsupported 
                ? GetStatisticsNameFromId(adcpMeasurementId)
                : AdcpMeasurementStorageInfo.GetDisplayNameFromId(AdcpMeasurementId);

            _adcpMeasurementSummary = adcpMeasurementSummary;
            MovingBoatSessionSummaryStatisticsType = movingBoatSessionSummaryStatisticsType;

            // Assume here that all measurement start times will be within the same session and therefore
            // use the same time zone offset property from the current session
            StartTimeToShortTimeString = measurement == null ? "" : StartTimeInDisplayTimeZone.ToString("HH:mm:ss");

            // Only the exact id "COV" switches the row to unitless formatting in HelperConverter.
            IsCoefficientOfVariance = AdcpMeasurementId == "COV";

            _highlightRecords = false;
            // The enable checkbox appears only on a transect row that is not a statistics row. A
            // null Measurement makes the comparison false.
            _showEnableDisableCheckBox = MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.None && Measurement?.AdcpMeasurementType == AdcpMeasurementType.Transect;
        }
        public MovingBoatAdcpMeasurementModel Measurement { get; }
        public AdcpMeasurementType AdcpMeasurementType { get; }
        public bool IsCoefficientOfVariance { get; }
        public AdcpMeasurementSummary AdcpMeasurementSummary
        {
            get => _adcpMeasurementSummary;
            set
            {
                // A null property name signals that every property changed. That refreshes all the
                // DisplayText and time properties, which derive from the summary.
                if (SetProperty(ref _adcpMeasurementSummary, value))
                    NotifyPropertyChanged(null);
            }
        }
        public string AdcpMeasurementName { get; }
        public string AdcpMeasurementId { get; }
        public string AdcpMeasurementIdAbbr { get; }
        public string StartTimeToShortTimeString { get; }
        public MovingBoatSessionSummaryStatisticsType MovingBoatSessionSummaryStatisticsType { get; }
        public bool HighlightRecords { get => _highlightRecords; set => SetProperty(ref _highlightRecords, value); }
        public bool ShowEnableDisableCheckBox { get => _showEnableDisableCheckBox; set => SetProperty(ref _showEnableDisableCheckBox, value); }
        /// <summary>
        /// These read Measurement and cast its RawSession to SessionStorage.DataSession, so they
        /// need a non-null Measurement backed by that type. They shift the UTC time by the
        /// session's DataCollectionLocalTimeUtcOffset.
        /// </summary>
        public DateTime StartTimeInDisplayTimeZone => UnitsUtilities.ConvertUtcTimeToDisplayTime(AdcpMeasurementSummary.StartTime, ((TalteVan.Framework.Data.SessionStorage.DataSession)Measurement.DataSession.RawSession).Properties.DataCollectionLocalTimeUtcOffset);
        public DateTime StartGaugeHeightObservationTimeInDisplayTimeZone => UnitsUtilities.ConvertUtcTimeToDisplayTime(AdcpMeasurementSummary.StartGaugeHeightObservationTime, ((TalteVan.Framework.Data.SessionStorage.DataSession)Measurement.DataSession.RawSession).Properties.DataCollectionLocalTimeUtcOffset);
        public DateTime EndGaugeHeightObservationTimeInDisplayTimeZone => UnitsUtilities.ConvertUtcTimeToDisplayTime(AdcpMeasurementSummary.EndGaugeHeightObservationTime, ((TalteVan.Framework.Data.SessionStorage.DataSession)Measurement.DataSession.RawSession).Properties.DataCollectionLocalTimeUtcOffset);
        /// <summary>
        /// Each of these is recomputed from the current summary on every read, so nothing is
        /// cached.
        /// </summary>
        public string TotalDischargeDisplayText => HelperConverter(AdcpMeasurementSummary.TotalDischarge, Measurements.Discharge);
        public string TotalDischargeCorrectedDisplayText => HelperConverter(AdcpMeasurementSummary.TotalDischargeCorrected, Measurements.Discharge);
        public string TopDischargeDisplayText => HelperConverter(AdcpMeasurementSummary.TopDischarge, Measurements.Discharge);
        public string BottomDischargeDisplayText => HelperConverter(AdcpMeasurementSummary.BottomDischarge, Measurements.Discharge);
        public string MiddleDischargeDisplayText => HelperConverter(AdcpMeasurementSummary.MiddleDischarge, Measurements.Discharge);
        public string LeftDischargeDisplayText => HelperConverter(AdcpMeasurementSummary.LeftDischarge, Measurements.Discharge);
        public string RightDischargeDisplayText => HelperConverter(AdcpMeasurementSummary.RightDischarge, Measurements.Discharge);
        public string MeasuredPercentDisplayText => HelperConverter(AdcpMeasurementSummary.FractionMeasured, Measurements.FractionPercent);
        public string BoatSpeedDisplayText => HelperConverter(AdcpMeasurementSummary.BoatSpeed, Measurements.WaterSpeed);
        public string MeanSpeedDisplayText => HelperConverter(AdcpMeasurementSummary.MeanSpeed, Measurements.WaterSpeed);
        public string TrackDistanceDisplayText => HelperConverter(AdcpMeasurementSummary.TrackDistance, Measurements.Distance);
        public string DmgDisplayText => HelperConverter(AdcpMeasurementSummary.Dmg, Measurements.Distance);
        public string WidthDisplayText => HelperConverter(AdcpMeasurementSummary.Width, Measurements.Distance);
        public string LeftDistanceDisplayText => HelperConverter(AdcpMeasurementSummary.LeftDistance, Measurements.Distance);
        public string RightDistanceDisplayText => HelperConverter(AdcpMeasurementSummary.RightDistance, Measurements.Distance);
        public string MaxDepthDisplayText => HelperConverter(AdcpMeasurementSummary.MaxDepth, Measurements.Depth);
        public string MeanDepthDisplayText => HelperConverter(AdcpMeasurementSummary.MeanDepth, Measurements.Depth);
        public string AreaDisplayText => HelperConverter(AdcpMeasurementSummary.Area, Measurements.Area);
        /// <summary>
        /// Gauge heights are formatted with the Depth measurement, so they share its display unit.
        /// </summary>
        public string StartGaugeHeightDisplayText => HelperConverter(AdcpMeasurementSummary.StartGaugeHeight, Measurements.Depth);
        public string EndGaugeHeightDisplayText => HelperConverter(AdcpMeasurementSummary.EndGaugeHeight, Measurements.Depth);

        /// <summary>
        /// On a COV row the value is a ratio. With an en-US culture, 0.04567 gives "0.046", and NaN
        /// gives an empty cell. Other rows delegate unit conversion and formatting to the
        /// measurement.
        /// </summary>
        private string HelperConverter(double value, Measurement measurement)
        {
            if (IsCoefficientOfVariance)
            {
                if (double.IsNaN(value))
                    return "";
                return value.ToString("0.000", NumberFormatInfo.CurrentInfo);
            }
            return measurement.ConvertToDisplayUnitAndFormat(value);
        }
        /// <summary>
        /// The ids must match exactly, including the space in "Std Dev". Any unrecognized id is
        /// shown unchanged.
        /// </summary>
        private string GetStatisticsNameFromId(string statisticsId)
        {
            if (statisticsId == "Mean")
                return Lang.Common_Mean; 
            if (statisticsId == "Std Dev")
                return Lang.Common_StdDev;
            if (statisticsId == "COV")
                return Lang.Common_CoefficientOfVariation;
            if (statisticsId == "Totals")
                return Lang.Common_Totals;
            return statisticsId;
        }
        /// <summary>
        /// This only sets the disposed flag, and repeated calls return immediately.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
        }
    }
}
