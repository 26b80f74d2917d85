/*
 * Marks the currently selected sample with two small triangles, one near the top and one near the
 * bottom of the data area, each pointing toward the data. When DrawLine is set, a vertical line
 * joins them. The x position is the sample's track distance or sample number, converted with the
 * chart's vertical axis configuration and clipped to the data width. Selection changes on the
 * measurement are re-raised as a whole-element notification. Color and DrawLine are settable
 * properties, and Dispose detaches the measurement handler.
 */
using System;
using System.ComponentModel;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using TalteVan.Framework.UI.Mvvm;


namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Draws the selected sample indicator in the Transect Display.
    /// </summary>
    public sealed class MovingBoatSelectedSampleIndicator : FrameElementBase, IDisposable
    {
        /// <summary>
        /// Defines the associated <see cref="MovingBoatAdcpMeasurementModel"/>
        /// for plotting.
        /// </summary>
        private MovingBoatAdcpMeasurementModel _measurement;
        /// <summary>
        /// True places the indicator by TrackDistance, false by SampleNumber.
        /// </summary>
        private readonly bool _isHorizontalAxisTrackDistance;
        /// <summary>
        /// When set, nothing is drawn while the selected sample is of another type.
        /// </summary>
        private readonly MovingBoatSampleType? _sampleType;

        /// <summary>
        /// Determines if this object has been disposed.
        /// </summary>
        private bool _isDisposed;
        
        /// <summary>
        /// On by default; when false, only the two triangles are drawn.
        /// </summary>
        private bool _drawLine = true;
        /// <summary>
        /// Default colour of the triangles and line until Color is set.
        /// </summary>
        private uint _color = 0xFFB0B0B0u;

        /// <summary>
        /// Initializes an instance of <see cref="MovingBoatSelectedSampleIndicator" /> class.
        /// </summary>
        /// <param name="chart">The <see cref="ChartModel"/> object this element is being drawn on.</param>
        /// <param name="measurement">The <see cref="MovingBoatAdcpMeasurementModel"/> containing the data.</param>
        public MovingBoatSelectedSampleIndicator(ChartModel chart, MovingBoatAdcpMeasurementModel measurement, MovingBoatSampleType? sampleType, bool isHorizontalAxisTrackDistance)
            : base(chart, true) 
        {
            _measurement = measurement;
            _sampleType = sampleType;
            _isHorizontalAxisTrackDistance = isHorizontalAxisTrackDistance;
            _measurement.PropertyChanged += MeasurementOnPropertyChanged;
       
        }

        /// <summary>
        /// Changes go through SetProperty; Draw reads the field each time it runs.
        /// </summary>
        public bool DrawLine
        {
            get => _drawLine;
            set => SetProperty(ref _drawLine, value);
        }

        public uint Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        #region Public Methods

        /// <summary>
        /// Renders the frame element to the render target.
        /// </summary>
        /// <param name="renderer">The render target.</param>
        public override void Draw(IGraphicRenderer renderer)
        {
            if (_isDisposed)
            {
                return;
            }
            if (!IsVisible)
            {
                return;
            }

            var selectedIndex = _measurement.SelectedSampleIndex;
            // No indicator is drawn while nothing valid is selected, for example when the index is
            // negative.
            if (selectedIndex < 0 || selectedIndex >= _measurement.Samples.Count)
            {
                return;
            }

            var selectedSample = _measurement.Samples[selectedIndex];
            if (selectedSample == null)
            {
                return;
            }
            // No sample of the matching type is substituted; the indicator simply stays hidden.
            if (_sampleType.HasValue && selectedSample.SampleType != _sampleType.Value)
            {
                return;
            }

            var selectedX = _isHorizontalAxisTrackDistance ? selectedSample.TrackDistance : selectedSample.SampleNumber;
            var verticalAxis = Chart.LeftAxisConfiguration ?? Chart.RightAxisConfiguration;
            if (verticalAxis == null)
            {
                return;
            }
            var converter = new CoordinateConverter(verticalAxis.PixelWidth, verticalAxis.PixelHeight, verticalAxis.HorizontalRange,
                                verticalAxis.InvertHorizontalAxis, verticalAxis.VerticalRange, verticalAxis.InvertVerticalAxis);
            var horizontalPixel = converter.ConvertX(selectedX);
            // The same clipping as the QC markers: ConvertX is relative to the data area, and
            // DataLeft is added only after the check.
            if (horizontalPixel < 0 || horizontalPixel >= Chart.FrameConfiguration.Layout.DataWidth + 1)
            {
                return;
            }
            horizontalPixel += Chart.FrameConfiguration.Layout.DataLeft;
            var top = Chart.FrameConfiguration.Layout.DataTop;
            var bottom = Chart.FrameConfiguration.Layout.DataBottom;

            // Both triangles are moved inward from the top and bottom edges by twice the thick
            // line width.
            var warningMarkerOffset = ChartTheme.ThickLineWidth * 2;
            
            // Top triangle: the apex is at top + FontSize/3 + offset, and the base runs from x -
            // FontSize/3 to x + FontSize/3 at top + offset. It is therefore 2/3 of a font size
            // wide and 1/3 high, with its point toward the data.
            renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel, top + ChartTheme.FontSize / 3 + warningMarkerOffset, horizontalPixel - ChartTheme.FontSize / 3, top + warningMarkerOffset);
            renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel, top + ChartTheme.FontSize / 3 + warningMarkerOffset, horizontalPixel + ChartTheme.FontSize / 3, top + warningMarkerOffset);
            renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel - ChartTheme.FontSize / 3, top + warningMarkerOffset, horizontalPixel + ChartTheme.FontSize / 3, top + warningMarkerOffset);

            // The bottom triangle mirrors the top one, with its apex FontSize/3 above its base.
            renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel, bottom - ChartTheme.FontSize / 3 - warningMarkerOffset, horizontalPixel - ChartTheme.FontSize / 3, bottom - warningMarkerOffset);
            renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel, bottom - ChartTheme.FontSize / 3 - warningMarkerOffset, horizontalPixel + ChartTheme.FontSize / 3, bottom - warningMarkerOffset);
            renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel - ChartTheme.FontSize / 3, bottom - warningMarkerOffset, horizontalPixel + ChartTheme.FontSize / 3, bottom - warningMarkerOffset);

            if (_drawLine)
            {
                // The line starts and ends FontSize/2 plus the offset from the edges. That is past
                // each apex (FontSize/3), leaving a gap of FontSize/6 at each triangle.
                renderer.DrawLine(Color, ChartTheme.ThickLineWidth, horizontalPixel, top + ChartTheme.FontSize / 2 + warningMarkerOffset,
                              horizontalPixel, bottom - ChartTheme.FontSize / 2 - warningMarkerOffset);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when the property is changed
        /// </summary>
        private void MeasurementOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A SelectedSampleIndex change moves the indicator, so it is re-raised as a null-name
            // notification covering the whole element.
            if (e.PropertyName.IsNullOrValue("SelectedSampleIndex"))
            {
                NotifyPropertyChanged(null);
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes and disposes all the member variables.
        /// </summary>
        public void Dispose()
        {
            // Repeat calls do nothing. Draw checks _isDisposed first because _measurement is null
            // afterwards.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            _measurement.PropertyChanged -= MeasurementOnPropertyChanged;
            _measurement = null;
        }
    }
}
