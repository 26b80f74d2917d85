using System.ComponentModel;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Base layer for passing to layer container for moving boat charts
    /// </summary>
    public abstract class MovingBoatLayerBase : LayerBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="chart"></param>
        /// <param name="displayData"></param>
        /// <param name="sampleType"></param>
        /// <param name="verticalAxis"></param>
        /// <param name="containsPolygons"></param>
        /// <param name="redrawOnSelectedSampleChanged">
        /// Whether to redraw the chart when the selected sample changes. This is necesssary if any of the properties
        /// of the layer's related samples depend on the selected sample.
        /// </param>
        /// <param name="foregroundRangeUpdateOnSelectedSampleChanged">
        /// If true the known range control is set to true every time the selected sample changes. This must be set to true
        /// if the reset of the known range depends on the selected sample and must otherwise be kept false as the known range
        /// reset is an expensive operation.
        /// </param>
        protected MovingBoatLayerBase(string name,
                                      ChartModel chart,
                                      MovingBoatDisplayDataModel displayData,
                                      MovingBoatSampleType? sampleType,
                                      VerticalAxisSide verticalAxis,
                                      bool containsPolygons,
                                      bool redrawOnSelectedSampleChanged,
                                      bool foregroundRangeUpdateOnSelectedSampleChanged)
            : base(name, verticalAxis, containsPolygons)
        {
            // The base constructor runs first with only the name, axis side and polygon flag;
            // these properties are set before the handlers below can fire.
            Chart = chart;

            DisplayData = displayData;
            Measurement = DisplayData.Measurement;

            SampleType = sampleType;
            // Stationary summaries always redraw on selection changes, whatever the caller passed.
            _redrawOnSelectedSampleChanged = redrawOnSelectedSampleChanged || Measurement.IsStationarySummary;
            _foregroundRangeUpdateOnSelectedSampleChanged = foregroundRangeUpdateOnSelectedSampleChanged;

            // These handlers keep the layer referenced by the measurement until Dispose detaches
            // them.
            DisplayData.Measurement.ConfigurationDataChanged += MeasurementConfigurationDataChanged;
            DisplayData.Measurement.PropertyChanged += MeasurementPropertyChanged;
        }

        /// <summary>
        /// Chart
        /// </summary>
        public ChartModel Chart { get; }

        /// <summary>
        /// Display data used in the containing chart container
        /// </summary>
        public MovingBoatDisplayDataModel DisplayData { get; }

        /// <summary>
        /// Measurement associated with this layer
        /// </summary>
        public MovingBoatAdcpMeasurementModel Measurement { get; }

        /// <summary>
        /// Sample type
        /// </summary>
        public MovingBoatSampleType? SampleType { get; }

        /// <summary>
        /// Triggers a repaint on measurement configuration changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void MeasurementConfigurationDataChanged(
            object sender,
            MovingBoatAdcpMeasurementConfigurationDataChangedEventArgs eventArgs)
        {
            SetContentChanged();
        }

        /// <summary>
        /// Used to check for changes in the measurement's sample count
        /// </summary>
        private int _lastSampleCount = -1;

        /// <summary>
        /// Whether to redraw the chart when the selected sample changes. This is necesssary if any of the properties
        /// of the related samples depend on the selected sample.
        /// </summary>
        private readonly bool _redrawOnSelectedSampleChanged;

        /// <summary>
        /// If true the known range control is set to true every time the selected sample changes. This must be set to true
        /// if the reset of the known range depends on the selected sample and must otherwise be kept false as the known range
        /// reset is an expensive operation.
        /// </summary>
        private bool _foregroundRangeUpdateOnSelectedSampleChanged;

        /// <summary>
        /// Triggers a repaint on measurement selected sample changes or changes in sample count
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void MeasurementPropertyChanged(
            object sender,
            PropertyChangedEventArgs eventArgs)
        {
            // A null property name means all properties changed and is treated like a selection
            // change.
            if (GlobalUtilities.IsNullOrValue(eventArgs.PropertyName,
                                              nameof(MovingBoatAdcpMeasurementModel.SelectedSampleIndex)))
            {
                // Forcing the known range to update is costly, so it is done only when the layer
                // was created to need it.
                if (_foregroundRangeUpdateOnSelectedSampleChanged)
                {
                    ForceUpdateKnownRange();
                }

                // When Samples is null the last count is reused, so a null list alone never counts
                // as a change.
                var sampleCount = Measurement.Samples?.Count ?? _lastSampleCount;

                // The first event after construction always redraws, because the stored count
                // starts at -1 and no real count matches it.
                if (_lastSampleCount != sampleCount)
                {
                    _lastSampleCount = sampleCount;
                    this.SetContentChanged();
                }
                else if (_redrawOnSelectedSampleChanged)
                {
                    this.SetContentChanged();
                }
            }
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        /// <param name="isDisposing"></param>
        protected override void Dispose(bool isDisposing)
        {
            // The handlers are detached only when isDisposing is true; the base is then always
            // called with true.
            if (isDisposing)
            {
                DisplayData.Measurement.ConfigurationDataChanged -= MeasurementConfigurationDataChanged;
                DisplayData.Measurement.PropertyChanged -= MeasurementPropertyChanged;
            }

            base.Dispose(true);
        }
    }
}
