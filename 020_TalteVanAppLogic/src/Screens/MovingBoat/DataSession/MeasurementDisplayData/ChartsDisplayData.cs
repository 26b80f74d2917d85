/*
 * Owns the chart models shown for one measurement and the chart settings shared by all
 * measurements of the same kind. Two static bags are loaded from settings once and hold the
 * per-chart sub-bags. Each chart reads its settings at construction, and ForceUpdateSettings
 * rebuilds the bag from the live charts. SaveConfiguration writes the bags to storage. A static
 * list of live instances lets ResetZoomAndColorMapRanges reach every open chart, and Dispose takes
 * a last settings snapshot before it removes the instance and disposes its charts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData
{
    /// <summary>
    /// The charts of one measurement: five time-series line charts over all samples and, for the
    /// transect section, a line chart, a ship track and a color map. Axis parameters, ranges and
    /// legends of each chart are kept per chart in a shared configuration, separately for moving-boat
    /// measurements and stationary summaries.
    /// </summary>
    public sealed class ChartsDisplayData : ModelBase, IDisposable
    {
        /// <summary>
        /// Read once when the type is first used, under the key "ChartsDisplayData";
        /// ForceUpdateSettings replaces it with a new bag.
        /// </summary>
        private static PropertyBag _configuration = SettingsManager.LoadSettings(nameof(ChartsDisplayData));
        /// <summary>
        /// The settings key is the field's own name, "_stationaryConfiguration", and
        /// SaveConfiguration uses the same key.
        /// </summary>
        private static PropertyBag _stationaryConfiguration = SettingsManager.LoadSettings(nameof(_stationaryConfiguration));
        /// <summary>
        /// Holds each instance from construction until Dispose; every access locks the list itself.
        /// </summary>
        private static readonly List<ChartsDisplayData> LiveInstances = new List<ChartsDisplayData>();

        /// <summary>
        /// Once set, ForceUpdateSettings returns at once, so a disposed instance can no longer
        /// replace the shared configuration.
        /// </summary>
        private bool _isDisposed;

        public ChartsDisplayData(MovingBoatDisplayDataModel displayData, bool displayQCWarnings)
        {
            DisplayData = displayData;
            DisplayQCWarnings = displayQCWarnings;
            var parameters = displayData.Parameters;
            // The bag is picked once here from IsStationarySummary, so every chart of this
            // instance reads the same kind of configuration.
            var config = Configuration;

            // Each chart reads the sub-bag stored under its property name, which is also the key
            // ForceUpdateSettings writes from the property names. The two names must stay equal or
            // saved settings are lost.
            MovingBoatChartHolderModel Line(string name, MovingBoatSampleType? sampleType, Parameters.MovingBoatParameter left, Parameters.MovingBoatParameter right) =>
                new MovingBoatChartHolderModel(this, sampleType, MovingBoatChartType.Line, left, 0, right, 0, config.GetPropertyBag(name, null));

            TimeSeriesLineChart1 = Line(nameof(TimeSeriesLineChart1), null, parameters.TotalDischarge, null);
            TimeSeriesLineChart2 = Line(nameof(TimeSeriesLineChart2), null, parameters.Depth, null);
            TimeSeriesLineChart3 = Line(nameof(TimeSeriesLineChart3), null, parameters.BoatSpeed, parameters.MeanSpeed);
            TimeSeriesLineChart4 = Line(nameof(TimeSeriesLineChart4), null, parameters.Heading, null);
            TimeSeriesLineChart5 = Line(nameof(TimeSeriesLineChart5), null, parameters.Voltage, parameters.Temperature);
            // Unlike the five charts above, the transect charts are limited to TransectSection
            // samples.
            TransectTimeSeriesChart = Line(nameof(TransectTimeSeriesChart), MovingBoatSampleType.TransectSection, parameters.Depth, parameters.BoatSpeed);
            TransectColorMapChart = new MovingBoatChartHolderModel(this, MovingBoatSampleType.TransectSection, MovingBoatChartType.ColorMap,
                parameters.Speed, 0, null, 0, config.GetPropertyBag(nameof(TransectColorMapChart), null));
            TransectShipTrackChart = new MovingBoatShipTrackModel(this, MovingBoatSampleType.TransectSection, config.GetPropertyBag(nameof(TransectShipTrackChart), null));

            // Registering lets ResetZoomAndColorMapRanges reach this instance; Dispose removes it
            // again.
            lock (LiveInstances)
                LiveInstances.Add(this);
        }

        public MovingBoatDisplayDataModel DisplayData { get; }
        public bool DisplayQCWarnings { get; }

        public MovingBoatChartHolderModel TimeSeriesLineChart1 { get; }
        public MovingBoatChartHolderModel TimeSeriesLineChart2 { get; }
        public MovingBoatChartHolderModel TimeSeriesLineChart3 { get; }
        public MovingBoatChartHolderModel TimeSeriesLineChart4 { get; }
        public MovingBoatChartHolderModel TimeSeriesLineChart5 { get; }
        public MovingBoatChartHolderModel TransectTimeSeriesChart { get; }
        public MovingBoatChartHolderModel TransectColorMapChart { get; }
        public MovingBoatShipTrackModel TransectShipTrackChart { get; }

        /// <summary>
        /// A change is stored with the chart settings and rebuilds the measurement's display data, so
        /// every chart is created again with the new horizontal axis.
        /// </summary>
        public bool UseTrackDistanceForHorizontalAxis
        {
            // False when the key is absent, as in a newly created bag.
            get => Configuration.GetBool(nameof(UseTrackDistanceForHorizontalAxis), false);
            set
            {
                // Returning on an unchanged value avoids rebuilding every chart for nothing.
                if (value == UseTrackDistanceForHorizontalAxis)
                    return;
                // The current chart settings are stored before the rebuild below, because the new
                // charts are created from this configuration.
                ForceUpdateSettings();
                Configuration.SetBool(nameof(UseTrackDistanceForHorizontalAxis), value);
                NotifyPropertyChanged(nameof(UseTrackDistanceForHorizontalAxis));
                // Rebuilding creates new charts that read the bag just updated, including the new
                // axis choice.
                DisplayData.Measurement.ReinitializeDisplayData();
            }
        }

        /// <summary>
        /// Both bags are static, so every instance for the same kind of measurement reads and
        /// replaces the same configuration.
        /// </summary>
        private PropertyBag Configuration => DisplayData.Measurement.IsStationarySummary ? _stationaryConfiguration : _configuration;

        /// <summary>
        /// Copies the current chart settings into the shared configuration; nothing is written to
        /// storage until SaveConfiguration runs.
        /// </summary>
        public void ForceUpdateSettings()
        {
            if (_isDisposed)
                return;
            // A new bag replaces the old one entirely, so only the axis flag and the entries of
            // this instance's current charts remain.
            var config = new PropertyBag();
            config.SetBool(nameof(UseTrackDistanceForHorizontalAxis), UseTrackDistanceForHorizontalAxis);
            // Entries are added sorted by property name, so they are always written in the same
            // order.
            foreach (var chart in this.GetPropertiesWithNamesOfType<MovingBoatChartHolderModel>().OrderBy(p => p.Key))
                config.SetPropertyBag(chart.Key, chart.Value.SerializeConfiguration());
            foreach (var shipTrack in this.GetPropertiesWithNamesOfType<MovingBoatShipTrackModel>().OrderBy(p => p.Key))
                config.SetPropertyBag(shipTrack.Key, shipTrack.Value.SerializeConfiguration());

            // Whichever instance calls this last sets the configuration for its whole kind of
            // measurement.
            if (DisplayData.Measurement.IsStationarySummary)
                _stationaryConfiguration = config;
            else
                _configuration = config;
        }

        /// <summary>
        /// Returns every open chart to automatic scaling and automatic color-map limits.
        /// </summary>
        public static void ResetZoomAndColorMapRanges()
        {
            // The list is copied under the lock and the charts are updated outside it, so the lock
            // is not held during the updates.
            ChartsDisplayData[] instances;
            lock (LiveInstances)
                instances = LiveInstances.ToArray();
            foreach (var instance in instances)
            {
                foreach (var chart in instance.GetPropertiesOfType<MovingBoatChartHolderModel>())
                {
                    chart.ChartModel.SetAllAxesAutoScaled(true);
                    chart.ChartModel.ColorMapManualRange = null;
                }
                // The ship track is not a MovingBoatChartHolderModel, so the loop above misses it
                // and it is reset here.
                instance.TransectShipTrackChart.ChartModel.SetAllAxesAutoScaled(true);
            }
        }

        /// <summary>
        /// Writes each configuration only when it differs from the stored one; common platform
        /// exceptions are swallowed so a failed write does not stop the application.
        /// </summary>
        public static void SaveConfiguration()
        {
            try
            {
                // The stored settings are loaded again and compared as compact text; if the text
                // is equal, nothing is written.
                if (SettingsManager.LoadSettings(nameof(ChartsDisplayData)).ToCompactString() != _configuration.ToCompactString())
                    SettingsManager.SaveSettings(nameof(ChartsDisplayData), _configuration);
                if (SettingsManager.LoadSettings(nameof(_stationaryConfiguration)).ToCompactString() != _stationaryConfiguration.ToCompactString())
                    SettingsManager.SaveSettings(nameof(_stationaryConfiguration), _stationaryConfiguration);
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e))
            {
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            // The snapshot must run before the flag is set, because ForceUpdateSettings does
            // nothing once _isDisposed is true.
            ForceUpdateSettings();
            _isDisposed = true;
            lock (LiveInstances)
                LiveInstances.Remove(this);
            foreach (var chart in this.GetPropertiesOfType<MovingBoatChartHolderModel>())
                chart.Dispose();
            // The ship track is not among the chart holders enumerated above, so it is disposed on
            // its own.
            TransectShipTrackChart.Dispose();
        }
    }
}
