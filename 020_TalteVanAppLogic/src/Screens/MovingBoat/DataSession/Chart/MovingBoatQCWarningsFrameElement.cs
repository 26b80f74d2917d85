/*
 * Draws a row of coloured markers across the top edge of the data area, one for each sample whose
 * QC warnings level is not None, optionally limited to one sample type. Each marker sits at the
 * sample's track distance or sample number on the horizontal axis. A marker closer than a third of
 * a marker width to the previous drawn one is dropped. The element listens to the measurement's
 * PropertyChanged and re-raises selection changes; Dispose detaches that handler.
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
    /// Draws Ensemble Messages in the Transect Display.
    /// </summary>
    public sealed class MovingBoatQCWarningsFrameElement : FrameElementBase, IDisposable
    {
        /// <summary>
        /// Defines the associated <see cref="MovingBoatAdcpMeasurementModel"/>
        /// for plotting.
        /// </summary>
        private MovingBoatAdcpMeasurementModel _measurement;

        /// <summary>
        /// True places samples by TrackDistance, false by SampleNumber.
        /// </summary>
        private readonly bool _isHorizontalAxisTrackDistance;

        /// <summary>
        /// Null draws samples of every type.
        /// </summary>
        private readonly MovingBoatSampleType? _sampleType;

        /// <summary>
        /// Determines if this object has been disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Initializes an instance of <see cref="MovingBoatQCWarningsFrameElement" /> class.
        /// </summary>
        /// <param name="chart">The <see cref="ChartModel"/> object this element is being drawn on.</param>
        /// <param name="measurement">The <see cref="MovingBoatAdcpMeasurementModel"/> containing the data.</param>
        public MovingBoatQCWarningsFrameElement(ChartModel chart, MovingBoatAdcpMeasurementModel measurement, MovingBoatSampleType? sampleType, bool isHorizontalAxisTrackDistance)
            : base(chart, false)
        {
            _measurement = measurement;
            _sampleType = sampleType;
            _isHorizontalAxisTrackDistance = isHorizontalAxisTrackDistance;
            // This subscription stays until Dispose removes it.
            _measurement.PropertyChanged += MeasurementOnPropertyChanged;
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
            if (_measurement.Samples == null)
            {
                return;
            }

            // The horizontal pixel mapping comes from the left axis configuration, or from the
            // right one when there is no left.
            var verticalAxis = Chart.LeftAxisConfiguration ?? Chart.RightAxisConfiguration;
            if (verticalAxis == null)
            {
                return;
            }

            var converter = new CoordinateConverter(verticalAxis.PixelWidth, verticalAxis.PixelHeight, verticalAxis.HorizontalRange,
                                verticalAxis.InvertHorizontalAxis, verticalAxis.VerticalRange, verticalAxis.InvertVerticalAxis);

            // Each marker square is centred on DataTop and reaches up to half a pixel from the
            // top. For example, DataTop 10.5 gives size 20, top 0.5 and bottom 20.5.
            var size = 2 * (Chart.FrameConfiguration.Layout.DataTop - 0.5f);            
            var top = Chart.FrameConfiguration.Layout.DataTop - size / 2;
            var bottom = Chart.FrameConfiguration.Layout.DataTop + size / 2;

            // A far-left start value, so the spacing check does not suppress the first marker
            // under normal layouts.
            var lastWarningMarkerX = -100f;
            foreach (var sample in _measurement.Samples)
            {
                if (_sampleType.HasValue && sample.SampleType != _sampleType.Value)
                {
                    continue;    
                }
                if (sample.QCWarningsLevel == MovingBoatQCWarningsLevel.None)
                {
                    continue;
                }
                var sampleX = _isHorizontalAxisTrackDistance ? sample.TrackDistance : sample.SampleNumber;
                var horizontalPixel = converter.ConvertX(sampleX);
                // ConvertX is relative to the data area, so samples outside 0 to DataWidth are
                // skipped before DataLeft is added.
                if (horizontalPixel < 0 || horizontalPixel >= Chart.FrameConfiguration.Layout.DataWidth + 1)
                {
                    continue;
                }
                horizontalPixel += Chart.FrameConfiguration.Layout.DataLeft;
                // Spacing is measured against the last marker actually drawn, not the last sample
                // looked at.
                if (Math.Abs(horizontalPixel - lastWarningMarkerX) < size / 3)
                {
                    continue;
                }
                lastWarningMarkerX = horizontalPixel;

                // Warning uses one colour and every other non-None level another; a Warning on a
                // sample with invalid bottom track or GPS gets a third.
                var warningColor = sample.QCWarningsLevel == MovingBoatQCWarningsLevel.Warning
                                       ? 0xFFFFFF00u
                                       : 0xFFFF0000u;
                if (sample.QCWarningsLevel == MovingBoatQCWarningsLevel.Warning && sample.InvalidBottomTrackOrGps)
                {
                    warningColor = 0xFF000000u;
                }

                // Each marker is filled with its level colour and outlined in one fixed colour.
                renderer.FillAndOutlineRectangle(warningColor, 
                                                 0xFFDF4A00u, 1, false, 
                                                 horizontalPixel - size / 2, top, horizontalPixel + size / 2, bottom);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Occurs when the property is changed
        /// </summary>
        private void MeasurementOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection changes are passed on as a change notification with a null property name,
            // which by the PropertyChanged convention covers the whole element.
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
            // Repeat calls do nothing. _measurement becomes null here, which is why Draw checks
            // _isDisposed before touching it.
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
