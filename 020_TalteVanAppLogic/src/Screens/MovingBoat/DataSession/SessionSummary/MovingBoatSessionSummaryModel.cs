/*
 * Keeps a table of summary rows for a moving-boat data session: one row per ADCP measurement, in
 * the session's order, followed by four statistics rows (Mean, Std Dev, COV, Totals) computed over
 * the measurements enabled for the summary. UpdateSessionSummary builds the table on its first
 * call and afterwards adds, removes or refreshes single rows, subscribing to each measurement's
 * PropertyChanged so that summary and enablement changes flow back in. Each change ends in
 * UpdateSessionSummaryStatistics, which recomputes the trailing statistics rows and then re-flags
 * rows whose total discharge strays more than 5% from the mean. Row selection is forwarded to the
 * data session, and Dispose detaches from the static settings event and saves the column
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary
{
    /// <summary>
    /// Model for session summary
    /// </summary>
    public class MovingBoatSessionSummaryModel : ModelBase, IDisposable
    {
        /// <summary>
        /// Display identifiers given as AdcpMeasurementId to the four statistics rows appended
        /// after the measurement rows; the code finds those rows by their statistics type, not by
        /// these strings.
        /// </summary>
        public const string StatisticsMeanId = "Mean";
        public const string StatisticsStdDevId = "Std Dev";
        public const string StatisticsCovId = "COV";
        public const string StatisticsTotalsId = "Totals";

        /// <summary>
        /// Total number of AdcpMeasurementSummary Statistics
        /// </summary>
        public int SessionSummaryStatistics { get; } = 4;

        /// <summary>
        /// Session Summary Item Selected In Session Summary Panel
        /// </summary>
        private MovingBoatSessionSummaryItemModel _selectedSessionSummaryItem;
        
        /// <summary>
        /// Represents if the Session Summary Panel is Visible or Not
        /// </summary>
        private bool _isSessionSummaryVisible;

        /// <summary>
        /// Constructor for model
        /// </summary>
        /// <param name="dataSession"> data session model containing the measurements of the session summary</param>
        public MovingBoatSessionSummaryModel(MovingBoatDataSessionModel dataSession)
        {
            // The data session supplies measurement order, enablement and selection; the item
            // collection starts empty and is only filled by the first UpdateSessionSummary call.
            _dataSession = dataSession;
            SessionSummaryItems = new System.Collections.ObjectModel.ObservableCollection<MovingBoatSessionSummaryItemModel>();
            SessionSummaryColumn = new MovingBoatSessionSummaryColumnModel();
           
            // Subscribing to a static event keeps this model reachable until Dispose removes the
            // handler; each settings change re-runs highlighting and visibility.
            AppLogicSettings.SettingsChanged += AppSettingsChanged;
        }

        #region  ---------------------------  Properties  ----------------------------------

        /// <summary>
        /// Flag to represent if Session Summary Panel is visible or not
        /// </summary>
        public bool IsSessionSummaryVisible
        {
            get => _isSessionSummaryVisible;
            set => SetProperty(ref _isSessionSummaryVisible, value);
        }

        /// <summary>
        /// Collection of Session Summary Items
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MovingBoatSessionSummaryItemModel>SessionSummaryItems { get; }

        /// <summary>
        /// Session Summary Column Configuration Model
        /// </summary>
        public MovingBoatSessionSummaryColumnModel SessionSummaryColumn { get; }

        /// <summary>
        /// Session Summary Item Selected In Session Summary Panel
        /// </summary>
        public MovingBoatSessionSummaryItemModel SelectedSessionSummaryItem
        {
            get => _selectedSessionSummaryItem;
            set
            {
                // When SetProperty returns false, the same item was chosen again, and nothing is
                // forwarded to the data session.
                if (!SetProperty(ref _selectedSessionSummaryItem, value))
                    return;

                // Statistics rows carry a null Measurement, and clearing the selection gives null
                // too; in both cases the data session keeps its current selection.
                if (_selectedSessionSummaryItem?.Measurement == null)
                    return;

                // Pushes the row's measurement into the data session as its selected measurement.
                _dataSession.SelectedAdcpMeasurement = _selectedSessionSummaryItem.Measurement;
            }
        }
        #endregion

        #region  ---------------------------  Methods  ----------------------------------

        /// <summary>
        /// Update the Session Summary for Session
        /// </summary>
        /// <param name="measurement">Measurement that changed</param>
        /// <param name="onSummaryItemChanged">Flag for Measurement Summary Item Change</param>
        public void UpdateSessionSummary(MovingBoatAdcpMeasurementModel measurement = null, bool onSummaryItemChanged = false)
        {
            if (SessionSummaryItems == null)
                return;

            // A non-empty table has already been built, so this branch changes one row for the
            // given measurement; an empty table is built from scratch in the else branch.
            if (SessionSummaryItems.Any())
            {
                // Incremental updates need to know which measurement to act on, so a call without
                // one after the table exists throws.
                if (measurement == null) throw new InvalidOperationException("Measurement to add / remove / modify is null");

                // Finds the row holding this exact measurement instance by reference; -1 means the
                // measurement has no row yet.
                int measurementIndex =
                    SessionSummaryItems.IndexOf(SessionSummaryItems.FirstOrDefault(ss => ss.Measurement == measurement));

                // With onSummaryItemChanged the call refreshes an existing row; otherwise it
                // toggles the row, removing it when present and adding it when absent.
                if (onSummaryItemChanged)
                {
                    // A refresh cannot create a row, so a measurement without a row is rejected.
                    if (measurementIndex == -1)
                        throw new InvalidOperationException("Select a session summary item to modify");

                    // Copies the measurement's current Summary into its row; the statistics read
                    // Summary directly from the data session's measurements, so they see the new
                    // values too.
                    SessionSummaryItems[measurementIndex].AdcpMeasurementSummary = measurement.Summary;

                    UpdateSessionSummaryStatistics();
                }
                else
                {
                    // The toggle path expects the statistics rows to have been appended by an
                    // earlier build.
                    if (SessionSummaryItems.Count < 3) throw new InvalidOperationException("Session summary statistics does not exist");

                    // The Mean row must sit exactly SessionSummaryStatistics (4) places before the
                    // end, so all measurement rows come first. Example: 3 measurement rows plus 4
                    // statistics rows give Count 7, and Mean must be at index 3.
                    if (SessionSummaryItems.IndexOf(
                            SessionSummaryItems.FirstOrDefault(ss => ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean)) !=
                        SessionSummaryItems.Count - SessionSummaryStatistics)
                        throw new InvalidOperationException("Index of mean session summary statistics is not correct");

                    // A row that is already present means the measurement is being taken out of
                    // the table.
                    if (measurementIndex >= 0)
                    {
                        // Unsubscribes before removing, so the removed measurement no longer
                        // triggers summary updates on this model.
                        SessionSummaryItems[measurementIndex].Measurement.PropertyChanged -= MeasurementOnPropertyChanged;
                        SessionSummaryItems.RemoveAt(measurementIndex);
                    }
                    else
                    {
                        // An absent row means the measurement is being added; it gets statistics
                        // type None, which marks it as a measurement row.
                        MovingBoatSessionSummaryItemModel sessionSummaryItem = new MovingBoatSessionSummaryItemModel(measurement, measurement.AdcpMeasurementType,
                            measurement.AdcpMeasurementId, measurement.Summary, MovingBoatSessionSummaryStatisticsType.None);

                        // Inserts at the measurement's index in the data session, keeping
                        // measurement rows in session order ahead of the statistics rows when the
                        // earlier rows already match. Example: session [A, B, C] and table [A, C,
                        // Mean, Std Dev, COV, Totals]; B has session index 1, giving [A, B, C,
                        // Mean, ...].
                        SessionSummaryItems.Insert(_dataSession.AdcpMeasurements.IndexOf(measurement), sessionSummaryItem);

                        // Subscribes so later Summary or IsEnabledInSessionSummary changes on this
                        // measurement reach MeasurementOnPropertyChanged.
                        sessionSummaryItem.Measurement.PropertyChanged += MeasurementOnPropertyChanged;

                    }

                    // Recomputes the statistics rows; if the removal left no measurement rows in
                    // front of Mean, this clears the whole table.
                    UpdateSessionSummaryStatistics();
                }
            }
            else
            {
                // With nothing to summarise, the panel is hidden and the table stays empty, so the
                // next call takes this build branch again.
                if (!_dataSession.AdcpMeasurements.Any())
                {
                    IsSessionSummaryVisible = false;
                    return;
                }    

                // Adds one row per measurement in data session order, so row positions line up
                // with the session indexes used by later inserts.
                foreach (MovingBoatAdcpMeasurementModel adcpMeasurement in _dataSession.AdcpMeasurements)
                {
                    SessionSummaryItems.Add(new MovingBoatSessionSummaryItemModel(adcpMeasurement, adcpMeasurement.AdcpMeasurementType,
                        adcpMeasurement.AdcpMeasurementId, adcpMeasurement.Summary, MovingBoatSessionSummaryStatisticsType.None));
                    // Hooks the measurement of the row just added, so its property changes feed
                    // back into the table.
                    SessionSummaryItems.Last().Measurement.PropertyChanged += MeasurementOnPropertyChanged;
                }

                // No Mean row exists yet at this point, so this appends the four statistics rows
                // after the measurement rows.
                UpdateSessionSummaryStatistics();

                // Brings the table selection in line with a measurement already selected in the
                // session; FirstOrDefault yields null if that measurement has no row.
                if (_dataSession.SelectedAdcpMeasurement != null)
                    SelectedSessionSummaryItem = SessionSummaryItems.FirstOrDefault(ssi => ssi.Measurement == _dataSession.SelectedAdcpMeasurement);
            }

            // Visible only when rows exist and the show-panel setting is on; after a removal that
            // emptied the table, this hides the panel.
            IsSessionSummaryVisible = SessionSummaryItems.Any() && AppLogicSettings.MovingBoatShowSummaryPanel;
        }

        /// <summary>
        /// Get called when a measurement property gets changed
        /// if the measurement summary changed, it updates the session summary
        /// </summary>
        /// <param name="sender"> measurement in session </param>
        /// <param name="e"> property changed event arg </param>
        private void MeasurementOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The two checks are independent, so one notification can trigger both updates. The
            // cast of sender holds because this handler is only attached to measurement models,
            // and a Summary change refreshes the sender's row, which also recomputes statistics.
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "Summary")) 
                UpdateSessionSummary((MovingBoatAdcpMeasurementModel)sender, onSummaryItemChanged: true);

            // An enablement change alters which measurements feed the statistics and highlighting,
            // but it adds or removes no row.
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "IsEnabledInSessionSummary"))
                UpdateSessionSummaryStatistics();
        }

        /// <summary>
        /// Update the Session Summary Statistics
        /// </summary>
        private void UpdateSessionSummaryStatistics()
        {
            if (SessionSummaryItems == null)
                return;

            if (!SessionSummaryItems.Any())
                return;

            // Locates the Mean row; -1 means the statistics rows have not been appended yet.
            int indexOfMean =
                SessionSummaryItems.IndexOf(
                    SessionSummaryItems.FirstOrDefault(ss => ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean));

            // Mean at index 0 means no measurement rows are left in front of it, so the statistics
            // rows are dropped too and the empty table is rebuilt by the next UpdateSessionSummary
            // call.
            if (indexOfMean == 0)
            {
                SessionSummaryItems.Clear();
                return;
            }
            
            // Maps each summary field to its values across enabled measurements;
            // GetAdcpMeasurementSummaryStatistics looks these keys up, so both sides must use the
            // same names.
            Dictionary<string, List<double>> measImportStatDic = new Dictionary<string, List<double>>();

            // Statistics cover only session measurements flagged IsEnabledInSessionSummary, read
            // from the data session rather than from the table rows; with none enabled, every list
            // is empty and each computed statistic comes out as 0.
            var adcpMeasurementSummaries = _dataSession.AdcpMeasurements.Where(adcpMeasurement =>
                adcpMeasurement.IsEnabledInSessionSummary).ToArray();
            
            // Durations are kept as seconds so they can be summed as doubles and turned back into
            // a TimeSpan for the Totals row.
            List<double> durationSecondsList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.Duration.TotalSeconds).ToList();

            List<double> trackDistanceList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.TrackDistance).ToList();

            List<double> dmgList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.Dmg).ToList();

            List<double> widthList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.Width).ToList();

            List<double> areaList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.Area).ToList();

            List<double> meanSpeedList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.MeanSpeed).ToList();

            List<double> boatSpeedList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.BoatSpeed).ToList();
            
            List<double> leftDischargeList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.LeftDischarge).ToList();

            List<double> rightDischargeList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.RightDischarge).ToList();

            List<double> topDischargeList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.TopDischarge).ToList();

            List<double> bottomDischargeList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.BottomDischarge).ToList();

            List<double> middleDischargeList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.MiddleDischarge).ToList();

            List<double> totalDischargeList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.TotalDischarge).ToList();

            List<double> totalDischargeCorrectedList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.TotalDischargeCorrected).ToList();

            List<double> fractionMeasuredList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.FractionMeasured).ToList();

            List<double> maxDepthList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.MaxDepth).ToList();

            List<double> meanDepthList =
                adcpMeasurementSummaries.Select(adcpMeasurement => adcpMeasurement.Summary.MeanDepth).ToList();
            
            // Duration uses a literal key because the Totals lookup uses the same literal; the
            // other fields use nameof, so their keys follow the property names.
            measImportStatDic.Add("DurationSeconds", durationSecondsList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.TrackDistance), trackDistanceList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.Dmg), dmgList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.Width), widthList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.Area), areaList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.MeanSpeed), meanSpeedList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.BoatSpeed), boatSpeedList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.LeftDischarge), leftDischargeList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.RightDischarge), rightDischargeList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.TopDischarge), topDischargeList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.BottomDischarge), bottomDischargeList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.MiddleDischarge), middleDischargeList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.TotalDischarge), totalDischargeList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.TotalDischargeCorrected), totalDischargeCorrectedList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.FractionMeasured), fractionMeasuredList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.MaxDepth), maxDepthList);
            measImportStatDic.Add(nameof(AdcpMeasurementSummary.MeanDepth), meanDepthList);
            
            // On the first computation the statistics rows are appended in the fixed order Mean,
            // Std Dev, COV, Totals, each with a null measurement and type Unsupported; the
            // in-place update below depends on this order.
            if (indexOfMean == -1)
            {
                SessionSummaryItems.Add(new MovingBoatSessionSummaryItemModel(null, AdcpMeasurementType.Unsupported,
                    StatisticsMeanId,
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.Mean), MovingBoatSessionSummaryStatisticsType.Mean));
                SessionSummaryItems.Add(new MovingBoatSessionSummaryItemModel(null, AdcpMeasurementType.Unsupported,
                    StatisticsStdDevId,
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.StdDev), MovingBoatSessionSummaryStatisticsType.StdDev));
                SessionSummaryItems.Add(new MovingBoatSessionSummaryItemModel(null, AdcpMeasurementType.Unsupported,
                    StatisticsCovId,
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.Cov), MovingBoatSessionSummaryStatisticsType.Cov));
                SessionSummaryItems.Add(new MovingBoatSessionSummaryItemModel(null, AdcpMeasurementType.Unsupported,
                    StatisticsTotalsId,
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.Totals), MovingBoatSessionSummaryStatisticsType.Totals));
            }
            else
            {
                // Existing statistics rows are updated in place by offset from Mean, which
                // requires the four rows to be adjacent and in the order they were appended.
                SessionSummaryItems[indexOfMean].AdcpMeasurementSummary =
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.Mean);

                SessionSummaryItems[indexOfMean + 1].AdcpMeasurementSummary =
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.StdDev);

                SessionSummaryItems[indexOfMean + 2].AdcpMeasurementSummary =
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.Cov);

                SessionSummaryItems[indexOfMean + 3].AdcpMeasurementSummary =
                    GetAdcpMeasurementSummaryStatistics(measImportStatDic,
                        MovingBoatSessionSummaryStatisticsType.Totals);
            }

            // Highlighting runs after the Mean row holds its new values, because it compares every
            // row against that row.
            HighlightSessionSummaryRecords();
        }

        /// <summary>
        /// Calls when app logic settings has changed
        /// Updates _isSessionSummaryVisible based on the app logic setting 
        /// </summary>
        private void AppSettingsChanged(object sender, EventArgs e)
        {
            // Both the highlighting permission and the show-panel flag come from these settings,
            // so both are re-evaluated.
            HighlightSessionSummaryRecords();
            IsSessionSummaryVisible = SessionSummaryItems.Any() && AppLogicSettings.MovingBoatShowSummaryPanel;
        }

        /// <summary>
        /// Highlights the Session Summary Records based on the total discharge of the records
        /// </summary>
        private void HighlightSessionSummaryRecords()
        {
            if (this.SessionSummaryItems == null)
                return;

            if (!this.SessionSummaryItems.Any())
                return;

            // Highlighting compares against the Mean row; before statistics exist there is nothing
            // to compare with.
            MovingBoatSessionSummaryItemModel meanSummaryItem = this.SessionSummaryItems.FirstOrDefault(ss => ss.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean);
            if (meanSummaryItem == null)
                return;

            // This mean covers only enabled measurements, with NaN values left out.
            double totalDischargeOfMeanSummaryItem = meanSummaryItem.AdcpMeasurementSummary.TotalDischarge;
            foreach (MovingBoatSessionSummaryItemModel ssi in this.SessionSummaryItems)
            {
                double totalDischargeOfSsi = ssi.AdcpMeasurementSummary.TotalDischarge;

                // Flags totals outside a ±5% band around the mean. Example: a mean of 100 gives a
                // band of 95 to 105, so 94 or 106 lies outside while 104 lies inside. A NaN total
                // compares false on both sides and is never flagged.
                if (totalDischargeOfSsi < 0.95 * totalDischargeOfMeanSummaryItem || 1.05 * totalDischargeOfMeanSummaryItem < totalDischargeOfSsi)
                {
                    // Only measurement rows (type None) can be highlighted, and only when the
                    // setting allows it and the measurement is enabled. The type check comes
                    // first, so the null Measurement of a statistics row is never dereferenced.
                    if (ssi.MovingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.None && AppLogicSettings.MovingBoatAllowHighlightRecords && ssi.Measurement.IsEnabledInSessionSummary)
                    {
                        ssi.HighlightRecords = true;
                        // Skips the reset below, which every other row reaches.
                        continue;
                    }
                }

                // Statistics rows, rows inside the band and rows that may not be highlighted end
                // here, which clears any flag set by an earlier pass.
                ssi.HighlightRecords = false;
            }
        }

        /// <summary>
        /// Gets AdcpMeasurementSummary Statistics [Mean, Std Dev, COV, Totals]
        /// of the Measurements in Session Summary
        /// </summary>
        /// <param name="measurementSummaryDictionary"> Measurement Summary Dictionary </param>
        /// <param name="movingBoatSessionSummaryStatisticsType"> Current statistics type </param>
        /// <returns>AdcpMeasurementSummary Statistics [Mean, Std Dev, COV, Totals]</returns>
        private AdcpMeasurementSummary GetAdcpMeasurementSummaryStatistics(Dictionary<string, List<double>> measurementSummaryDictionary, MovingBoatSessionSummaryStatisticsType movingBoatSessionSummaryStatisticsType)
        {
            // None, and any type not handled below, returns an empty summary stamped with the
            // current UTC time; the statistics rows never request these.
            if (movingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.None)
                return new AdcpMeasurementSummary(DateTime.UtcNow);

            // Each statistics row uses the same constructor layout: DateTime.MinValue,
            // TimeSpan.Zero and NaN fill the slots with no statistic, and the sixteen fields from
            // TrackDistance to MeanDepth take the computed values in the order the dictionary
            // lists them.
            if (movingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Mean)
                return new AdcpMeasurementSummary(DateTime.MinValue, TimeSpan.Zero,
                    double.NaN, double.NaN,
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TrackDistance)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Dmg)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Width)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Area)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MeanSpeed)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.BoatSpeed)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.LeftDischarge)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.RightDischarge)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TopDischarge)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.BottomDischarge)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MiddleDischarge)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TotalDischarge)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TotalDischargeCorrected)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.FractionMeasured)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MaxDepth)]),
                    GetSummaryMean(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MeanDepth)]),
                    double.NaN, DateTime.MinValue, double.NaN, DateTime.MinValue);

            // Population standard deviation per field, with the same slot layout as the Mean row.
            if (movingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.StdDev)
                return new AdcpMeasurementSummary(DateTime.MinValue, TimeSpan.Zero,
                    double.NaN, double.NaN,
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TrackDistance)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Dmg)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Width)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Area)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MeanSpeed)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.BoatSpeed)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.LeftDischarge)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.RightDischarge)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TopDischarge)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.BottomDischarge)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MiddleDischarge)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TotalDischarge)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TotalDischargeCorrected)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.FractionMeasured)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MaxDepth)]),
                    GetSummaryStdDev(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MeanDepth)]),
                    double.NaN, DateTime.MinValue, double.NaN, DateTime.MinValue);

            // Coefficient of variation per field, given as a ratio rather than a percentage.
            if (movingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Cov)
                return new AdcpMeasurementSummary(DateTime.MinValue, TimeSpan.Zero,
                    double.NaN, double.NaN,
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TrackDistance)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Dmg)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Width)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.Area)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MeanSpeed)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.BoatSpeed)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.LeftDischarge)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.RightDischarge)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TopDischarge)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.BottomDischarge)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MiddleDischarge)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TotalDischarge)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.TotalDischargeCorrected)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.FractionMeasured)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MaxDepth)]),
                    GetSummaryCov(measurementSummaryDictionary[nameof(AdcpMeasurementSummary.MeanDepth)]),
                    double.NaN, DateTime.MinValue, double.NaN, DateTime.MinValue);

            // Totals only sums duration, and every other numeric slot is NaN. Example: enabled
            // durations of 120 s and 90 s give TimeSpan.FromSeconds(210), which is 3.5 minutes.
            if (movingBoatSessionSummaryStatisticsType == MovingBoatSessionSummaryStatisticsType.Totals)
                return new AdcpMeasurementSummary(DateTime.MinValue,
                    TimeSpan.FromSeconds(GetSummaryTotals(measurementSummaryDictionary["DurationSeconds"])), 
                    double.NaN, double.NaN,
                    double.NaN, double.NaN, double.NaN, double.NaN,
                    double.NaN, double.NaN, double.NaN, double.NaN,
                    double.NaN, double.NaN, double.NaN, double.NaN, 
                    double.NaN, double.NaN, double.NaN, double.NaN,
                    double.NaN, DateTime.MinValue, double.NaN, DateTime.MinValue);

            return new AdcpMeasurementSummary(DateTime.UtcNow);
        }

        /// <summary>
        /// Gets the summary mean of the dataset given in the parameter
        /// </summary>
        /// <param name="parameter"> given data set </param>
        /// <returns> summary mean of the dataset given in the parameter </returns>
        private double GetSummaryMean(IEnumerable<double> parameter)
        {
            // The lists built above are List<double>, so the cast fails and NaN values are
            // filtered out; an array is used as is, without filtering, which is why GetSummaryCov
            // passes its already filtered array.
            double[] parameterArray = parameter as double[] ?? parameter.Where(p => !double.IsNaN(p)).ToArray();

            // Average throws on an empty sequence, so having no values, or only NaN, yields 0.0
            // instead.
            if (parameterArray.Length == 0)
                return 0.0;

            return parameterArray.Average();
        }

        /// <summary>
        /// Gets the summary standard deviation of the dataset given in the parameter
        /// </summary>
        /// <param name="parameter"> given data set </param>
        /// <returns> summary standard deviation of the dataset given in the parameter </returns>
        private double GetSummaryStdDev(IEnumerable<double> parameter)
        {
            // Same NaN filtering and empty handling as GetSummaryMean.
            double[] parameterArray = parameter as double[] ?? parameter.Where(p => !double.IsNaN(p)).ToArray();

            if (parameterArray.Length == 0)
                return 0.0;

            double avg = parameterArray.Average();
            // Divides by n, not n - 1. Example: values 2 and 4 give mean 3, squared deviations 1
            // and 1, their average 1, and a result of 1.
            return Math.Sqrt(parameterArray.Average(v => Math.Pow(v - avg, 2)));
        }

        /// <summary>
        /// Gets the summary coefficient of variation of the dataset given in the parameter
        /// </summary>
        /// <param name="parameter"> given data set </param>
        /// <returns> summary coefficient of variation of the dataset given in the parameter </returns>
        private double GetSummaryCov(IEnumerable<double> parameter)
        {
            double[] parameterArray = parameter as double[] ?? parameter.Where(p => !double.IsNaN(p)).ToArray();

            if (parameterArray.Length == 0)
                return 0.0;

            // A zero mean returns 0.0 instead of dividing. The sign is kept, so a negative mean
            // gives a negative ratio. Example: values 2 and 4 give 1 / 3 ≈ 0.333.
            if (Math.Abs(GetSummaryMean(parameterArray)) > 0)
                return GetSummaryStdDev(parameterArray) / GetSummaryMean(parameterArray);

            return 0.0;
        }

        /// <summary>
        /// Gets the summary totals of the dataset given in the parameter
        /// </summary>
        /// <param name="parameter"> given data set </param>
        /// <returns> summary totals of the dataset given in the parameter </returns>
        private double GetSummaryTotals(IEnumerable<double> parameter)
        {
            // NaN durations are dropped before summing, so one missing duration does not turn the
            // whole total into NaN.
            double[] parameterArray = parameter as double[] ?? parameter.Where(p => !double.IsNaN(p)).ToArray();

            if (parameterArray.Length == 0)
                return 0.0;

            return parameterArray.Sum();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls return here, so rows are disposed and the configuration saved
            // only once.
            if (_isDisposed)
                return;

            _isDisposed = true;

            // Each row is disposed, but the collection itself is left as it is.
            foreach (MovingBoatSessionSummaryItemModel ssi in SessionSummaryItems)
            {
                ssi.Dispose();
            }

            // Removes the static-event handler so settings changes no longer reach a disposed
            // model.
            AppLogicSettings.SettingsChanged -= AppSettingsChanged;
            // SaveConfiguration is called on the column model type, not on this instance's
            // SessionSummaryColumn.
            MovingBoatSessionSummaryColumnModel.SaveConfiguration();
        }

        #endregion

        #region  ---------------------------  Private Fields  -----------------------------

        /// <summary>
        /// Data Session containing Adcp Measurements to create session summary from
        /// </summary>
        private readonly MovingBoatDataSessionModel _dataSession;

        /// <summary>
        /// Session Summary Disposed
        /// </summary>
        private bool _isDisposed;
        #endregion
    }
}
