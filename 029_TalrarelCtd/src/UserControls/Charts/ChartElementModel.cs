using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.Charts;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Ctd.UserControls.Charts.Rendering;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.Units;

namespace Talrarel.Ctd.UserControls.Charts
{
    /// <summary>
    ///     Implements a chart element for the charts control.
    /// </summary>
    [Component(Lifestyle.Transient)]
    public sealed partial class ChartElementModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        ///     The overall ChartsControl Model
        /// </summary>
        private readonly ChartsControlModel _chartsControlModel;

        /// <summary>
        ///     Last accessed list of file graph elements.
        /// </summary>
        private readonly List<FileGraphElements> _fileGraphElements = new List<FileGraphElements>();

        /// <summary>
        ///     The chart renderer if chart is available.
        /// </summary>
        private ChartRenderer _chartRenderer;

        /// <summary>
        ///     Cached point size.
        /// </summary>
        private int _pointSize;

        /// <summary>
        ///     Cached line width.
        /// </summary>
        private double _lineWidth;

        /// <summary>
        ///     Cached sample list type.
        /// </summary>
        private SampleListType _sampleListType;

        /// <summary>
        ///     If show samples is enabled
        /// </summary>
        private bool _isShowSamplesEnabled;

        /// <summary>
        ///     If auto fit chart is enabled
        /// </summary>
        private bool _isAutoFitChartEnabled;

        /// <summary>
        ///     The chart font size
        /// </summary>
        private int _chartFontSize;

        /// <summary>
        ///     Common axis display unit
        /// </summary>
        private IUnitOfMeasurement _commonAxisUnit;

        /// <summary>
        ///     Other axis display unit
        /// </summary>
        private IUnitOfMeasurement _otherAxisUnit;

        /// <summary>
        ///     The chart's visible area.
        /// </summary>
        private DataRect _chartVisibleArea;

        /// <summary>
        ///     If the service mode is enabled.
        /// </summary>
        private bool _isServiceModeEnabled;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChartElementModel" /> class.
        /// </summary>
        /// <param name="chartsControlModel">The charts control model.</param>
        /// <param name="appSettingsChartIndex">Index of the application settings chart.</param>
        public ChartElementModel(ChartsControlModel chartsControlModel, int appSettingsChartIndex)
        {
            _chartsControlModel = chartsControlModel;
            AppSettingsChartIndex = appSettingsChartIndex;
            _pointSize = AppSettings.ChartsPointSize;
            _lineWidth = AppSettings.ChartsLineWidth;
            _chartFontSize = AppSettings.ChartsFontSize;
            _sampleListType = AppSettings.ChartsSampleListType;
            _isShowSamplesEnabled = AppSettings.ChartsIsShowSamplesEnabled;
            _isAutoFitChartEnabled = AppSettings.ChartsIsAutoFitChartEnabled;
            _isServiceModeEnabled = AppSettings.IsServiceModeEnabled;
            Graph = new Graph(AppSettings.ChartsCommonAxisCtdMeasurement, AppSettings.GetPlotForChart(AppSettingsChartIndex));
            _commonAxisUnit = Graph.CommonAxisCtdMeasurement.DisplayUnit;
            _otherAxisUnit = Graph.IndividualAxisCtdMeasurement.DisplayUnit;
            // The vertical axis setup depends on the Graph just created, so it must follow the
            // Graph assignment.
            FixVerticalAxis();
            // The subscription is removed in Dispose; without that, a disposed element would keep
            // reacting to settings changes.
            AppSettings.SettingsUpdated += AppSettingsUpdated;
        }

        /// <summary>
        ///     Gets the CTD file manager.
        /// </summary>
        public CtdFileManager CtdFileManager
        {
            get { return _chartsControlModel.CtdFileManager; }
        }


        /// <summary>
        ///     Gets the index of the application settings chart.
        /// </summary>
        public int AppSettingsChartIndex { get; private set; }

        /// <summary>
        ///     Gets the chart plotter.
        /// </summary>
        public ChartPlotter Chart { get; private set; }


        /// <summary>
        ///     Gets the graph the chart is to draw.
        /// </summary>
        public Graph Graph { get; private set; }

        /// <summary>
        ///     Gets the available graphs.
        /// </summary>
        public IEnumerable<KeyValuePair<string, ICtdMeasurement>> AvailableGraphs
        {
            get
            {
                List<KeyValuePair<string, ICtdMeasurement>> result = new List<KeyValuePair<string, ICtdMeasurement>>();
                foreach (ICtdMeasurement individualCtdMeasurement in AppSettings.AvailablePlotMeasurements)
                {
                    result.Add(new KeyValuePair<string, ICtdMeasurement>(GetGraphName(individualCtdMeasurement), individualCtdMeasurement));
                }

                return result;
            }
        }

        /// <summary>
        ///     Gets or sets the graph information.
        /// </summary>
        public KeyValuePair<string, ICtdMeasurement> GraphInfo
        {
            get { return new KeyValuePair<string, ICtdMeasurement>(GetGraphName(Graph.IndividualAxisCtdMeasurement), Graph.IndividualAxisCtdMeasurement); }
            set
            {
                // Setting the same measurement again does nothing. Otherwise the change goes only
                // to the settings, and the graph is rebuilt when the settings update event
                // arrives.
                if (Graph.IndividualAxisCtdMeasurement != value.Value)
                {
                    AppSettings.SetPlotForChart(AppSettingsChartIndex, value.Value);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the size of the chart font.
        /// </summary>
        public int ChartFontSize
        {
            get { return _chartFontSize; }
            private set
            {
                if (_chartFontSize != value)
                {
                    _chartFontSize = value;
                    NotifyPropertyChanged("ChartFontSize");
                }
            }
        }

        /// <summary>
        ///     Gets if chart mode is valid.
        /// </summary>
        public bool IsChartModeValid
        {
            // This checks the measurements stored in the settings for both axes, not the current
            // Graph, against the cached sample list type.
            get { return BusinessLogicUtilities.CheckIsValidMeasurementForSampleListType(AppSettings.ChartsCommonAxisCtdMeasurement, _sampleListType) && BusinessLogicUtilities.CheckIsValidMeasurementForSampleListType(AppSettings.GetPlotForChart(AppSettingsChartIndex), _sampleListType); }
        }


        /// <summary>
        ///     Gets the name of the graph.
        /// </summary>
        /// <param name="individualCtdMeasurement">The individual CTD measurement.</param>
        /// <returns></returns>
        private static string GetGraphName(ICtdMeasurement individualCtdMeasurement)
        {
            // For example, a measurement named Temperature with unit abbreviation °C gives
            // "Temperature (°C)".
            return individualCtdMeasurement.Name + " (" + individualCtdMeasurement.DisplayUnit.Abbreviation + ")";
        }

        /// <summary>
        ///     Called when the application settings are updated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event to do nothing with.</param>
        private void AppSettingsUpdated(object sender, EventArgs e)
        {
            bool dataAltered = false;
            bool sampleListChanged = false;
            bool graphChanged = false;

            // Font size is only a bound property, so it raises a notification but does not force a
            // replot.
            if (ChartFontSize != AppSettings.ChartsFontSize)
            {
                ChartFontSize = AppSettings.ChartsFontSize;
            }

            if (_pointSize != AppSettings.ChartsPointSize)
            {
                _pointSize = AppSettings.ChartsPointSize;
                dataAltered = true;
            }

            if (_lineWidth != AppSettings.ChartsLineWidth)
            {
                _lineWidth = AppSettings.ChartsLineWidth;
                dataAltered = true;
            }

            if (_sampleListType != AppSettings.ChartsSampleListType)
            {
                _sampleListType = AppSettings.ChartsSampleListType;
                dataAltered = true;
                sampleListChanged = true;
                // Points depend on which samples are listed, so every file's cached points are
                // dropped before the next refresh.
                foreach (FileGraphElements fileGraphElements in _fileGraphElements)
                {
                    fileGraphElements.ClearPoints();
                }
            }

            if (_isServiceModeEnabled != AppSettings.IsServiceModeEnabled)
            {
                _isServiceModeEnabled = AppSettings.IsServiceModeEnabled;
                dataAltered = true;
            }

            {
                ICtdMeasurement individualAxisMeasurement = AppSettings.GetPlotForChart(AppSettingsChartIndex);
                // The unit checks matter because a display unit can change while the measurement
                // stays the same, and the cached axis units are the only way to notice that.
                if (Graph.CommonAxisCtdMeasurement != AppSettings.ChartsCommonAxisCtdMeasurement || Graph.IndividualAxisCtdMeasurement != individualAxisMeasurement || Graph.CommonAxisCtdMeasurement.DisplayUnit != _commonAxisUnit || Graph.IndividualAxisCtdMeasurement.DisplayUnit != _otherAxisUnit)
                {
                    // A new Graph replaces the old one instead of mutating it, so code holding the
                    // previous instance keeps consistent axes until it reads Graph again.
                    Graph = new Graph(AppSettings.ChartsCommonAxisCtdMeasurement, individualAxisMeasurement);
                    _commonAxisUnit = Graph.CommonAxisCtdMeasurement.DisplayUnit;
                    _otherAxisUnit = Graph.IndividualAxisCtdMeasurement.DisplayUnit;
                    FixVerticalAxis();
                    dataAltered = true;
                    sampleListChanged = true;
                    graphChanged = true;
                    // Cached points were computed for the old axes and must be dropped, or stale
                    // coordinates would be drawn against the new graph.
                    foreach (FileGraphElements fileGraphElements in _fileGraphElements)
                    {
                        fileGraphElements.ClearPoints();
                    }

                    NotifyPropertyChanged("AvailableGraphs");
                    NotifyPropertyChanged("GraphInfo");
                }
            }

            if (_isShowSamplesEnabled != AppSettings.ChartsIsShowSamplesEnabled)
            {
                _isShowSamplesEnabled = AppSettings.ChartsIsShowSamplesEnabled;
                dataAltered = true;
            }

            if (_isAutoFitChartEnabled != AppSettings.ChartsIsAutoFitChartEnabled)
            {
                _isAutoFitChartEnabled = AppSettings.ChartsIsAutoFitChartEnabled;
                // Turning auto fit off needs no redraw; turning it on forces a refit of the
                // current data.
                if (_isAutoFitChartEnabled)
                {
                    dataAltered = true;
                    graphChanged = true;
                }
            }

            // Collecting the changes into flags means at most one refresh is scheduled per
            // settings update, however many settings changed.
            if (dataAltered)
            {
                NotifyPropertyChanged("IsChartModeValid");
                // The argument asks for a refit of the view: always after a graph change, and
                // after a sample list change only when auto fit is on, so a user's zoom survives
                // style-only changes.
                if (_chartRenderer != null)
                    _chartRenderer.ScheduleRefreshPlot(graphChanged || (sampleListChanged && _isAutoFitChartEnabled));
            }
        }

        /// <summary>
        ///     Sets the chart plotter.
        /// </summary>
        /// <param name="chart">The chart plotter.</param>
        /// <exception cref="System.InvalidOperationException">Chart already assigned.</exception>
        public void SetChart(ChartPlotter chart)
        {
            // Passing null detaches the plotter so it can be replaced later; the renderer and the
            // viewport subscription stay as they are.
            if (chart == null)
            {
                Chart = null;
                return;
            }

            // A second assignment would add a second renderer and a second viewport handler, so it
            // is refused.
            if (Chart != null)
                throw new InvalidOperationException("Chart already assigned.");

            Chart = chart;
            _chartRenderer = new ChartRenderer(this);
            Chart.Children.Add(_chartRenderer);
            // Caching the current visible area first means the handler reports only real changes
            // after subscription.
            _chartVisibleArea = chart.Viewport.Visible;
            Chart.Viewport.PropertyChanged += ViewportPropertyChanged;
            FixVerticalAxis();
            // Elements built for a previous plotter are dropped, and the full refresh below
            // rebuilds them against this chart.
            lock (_fileGraphElements)
            {
                _fileGraphElements.Clear();
            }

            _chartRenderer.ScheduleRefreshPlot(true);
        }


        /// <summary>
        ///     Called when the viewport has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Visible")
                return;

            DataRect dataRect = (DataRect) e.NewValue;
            // Comparing with the cached area stops the feedback loop: an area pushed in by
            // ExternalChangeVisible is already cached, so it is not broadcast back to the
            // siblings.
            if (_chartVisibleArea != dataRect)
            {
                _chartVisibleArea = dataRect;
                _chartsControlModel.ChartVisibleAreaUpdated(this, dataRect);
            }
        }

        /// <summary>
        ///     Externally the change the visible area of the chart control..
        /// </summary>
        /// <param name="visibleArea">The visible area.</param>
        public void ExternalChangeVisible(DataRect visibleArea)
        {
            if (Chart == null || Graph == null)
                return;

            // Only the shared axis is synchronised; the other axis keeps this chart's own range
            // because each chart plots a different measurement.
            if (Graph.IsCommonAxisHorizontal)
            {
                if (Chart.Viewport.Visible.XMin != visibleArea.XMin || Chart.Viewport.Visible.Width != visibleArea.Width)
                {
                    // The cache is updated before setting Visible so the resulting viewport event
                    // sees no change and does not re-broadcast.
                    _chartVisibleArea = new DataRect(visibleArea.XMin, Chart.Viewport.Visible.YMin, visibleArea.Width, Chart.Viewport.Visible.Height);
                    Chart.Viewport.Visible = _chartVisibleArea;
                }
            }
            else
            {
                if (Chart.Viewport.Visible.YMin != visibleArea.YMin || Chart.Viewport.Visible.Height != visibleArea.Height)
                {
                    _chartVisibleArea = new DataRect(Chart.Viewport.Visible.XMin, visibleArea.YMin, Chart.Viewport.Visible.Width, visibleArea.Height);
                    Chart.Viewport.Visible = _chartVisibleArea;
                }
            }
        }

        /// <summary>
        ///     Adds the file.
        /// </summary>
        /// <param name="fileModel">The file model.</param>
        public void AddFile(FileModel fileModel)
        {
            // The same file is never added twice. This check reads the list outside the lock, so
            // it relies on adds and removes coming from one thread.
            if (_fileGraphElements.Any(f => f.FileModel == fileModel))
                return;

            lock (_fileGraphElements)
            {
                _fileGraphElements.Add(new FileGraphElements(this, fileModel));
            }

            // The first file always triggers a refit so the chart starts around its data; later
            // files refit only with auto fit on.
            _chartRenderer.ScheduleRefreshPlot(_fileGraphElements.Count == 1 || _isAutoFitChartEnabled);
        }

        /// <summary>
        ///     Removes the file.
        /// </summary>
        /// <param name="fileModel">The file model.</param>
        public void RemoveFile(FileModel fileModel)
        {
            FileGraphElements fileGraphElements = _fileGraphElements.FirstOrDefault(f => f.FileModel == fileModel);
            if (fileGraphElements != null)
            {
                lock (_fileGraphElements)
                {
                    _fileGraphElements.Remove(fileGraphElements);
                }

                // Removing a file refits only with auto fit on, so the current zoom is kept
                // otherwise.
                _chartRenderer.ScheduleRefreshPlot(_isAutoFitChartEnabled);
            }
        }

        /// <summary>
        ///     Finds the samples in area.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="area">The area.</param>
        /// <returns></returns>
        private List<int> FindSamplesInArea(FileModel file, DataRect area)
        {
            List<int> result = new List<int>();

            // The loop reads the file data through members named NotThreadSafe, so it is expected
            // to run on the thread that owns the file models.
            foreach (CtdSample ctdSample in file.FileInfoNotThreadSafe.RawSamples)
            {
                // The x/y swap and the y negation must mirror how the renderer places points, or
                // the selection rectangle will match the wrong samples; this assumes a reversed
                // vertical axis is drawn as negated data, so a depth of 12 is tested at y = -12.
                double ctdMeasurementX = Graph.CommonAxisCtdMeasurement.CalculateFromSample(ctdSample, file.CastPropertiesNotThreadSafe);
                double ctdMeasurementY = Graph.IndividualAxisCtdMeasurement.CalculateFromSample(ctdSample, file.CastPropertiesNotThreadSafe);
                double x = Graph.IsCommonAxisHorizontal ? ctdMeasurementX : ctdMeasurementY;
                double y = Graph.IsCommonAxisHorizontal ? ctdMeasurementY : ctdMeasurementX;
                if (Graph.IsVerticalAxisReversed)
                {
                    // Negation instead of a coordinate transform keeps the test in plotted data
                    // space, which is the space the selection area is given in.
                    y = -y;
                }

                if (area.Contains(x, y))
                {
                    result.Add(ctdSample.SampleNumber);
                }
            }

            return result;
        }

        /// <summary>
        ///     Finds the files and samples in area.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <returns></returns>
        internal List<KeyValuePair<FileModel, List<int>>> FindFilesAndSamplesInArea(DataRect area)
        {
            List<KeyValuePair<FileModel, List<int>>> result = new List<KeyValuePair<FileModel, List<int>>>();

            foreach (FileGraphElements fileGraphElements in _fileGraphElements)
            {
                List<int> samples = FindSamplesInArea(fileGraphElements.FileModel, area);
                // Files with no samples inside the area are left out, so an empty result means
                // nothing was selected.
                if (samples.Count > 0)
                {
                    result.Add(new KeyValuePair<FileModel, List<int>>(fileGraphElements.FileModel, samples));
                }
            }

            return result;
        }

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets the current file graph eleements.
        /// </summary>
        /// <returns></returns>
        internal List<FileGraphElements> GetCurrentFileGraphEleements()
        {
            List<FileGraphElements> result;
            lock (_fileGraphElements)
            {
                // The snapshot lets the renderer enumerate without holding the lock while another
                // thread changes the list.
                result = _fileGraphElements.ToList();
            }

            return result;
        }

        /// <summary>
        ///     Invoked when the property has changed.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        ///     Unsubscribes from application settings updates.
        /// </summary>
        public void Dispose()
        {
            AppSettings.SettingsUpdated -= AppSettingsUpdated;
        }
    }
}
