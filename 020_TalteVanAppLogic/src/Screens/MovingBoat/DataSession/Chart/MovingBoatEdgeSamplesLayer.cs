using System;
using System.ComponentModel;
using System.Drawing;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart
{
    /// <summary>
    /// Handles the drawing of an edge sample highlights for a MovingBoatAdcpMeasurementModel.
    /// </summary>
    public sealed class MovingBoatEdgeSamplesLayer : FrameElementBase, IDisposable
    {
        /// <summary>
        /// Indicates the measurement being represented by this layer.
        /// </summary>
        private MovingBoatAdcpMeasurementModel _measurement;

        /// <summary>
        /// Mandatory parameter setting to determine horizontal axis value mode - you can only draw samples on track distances or sample numbers
        /// </summary>
        private readonly bool _isHorizontalAxisTrackDistance;

        /// <summary>
        /// Left bank outer sample
        /// </summary>
        private readonly int _leftBankOuterSampleNumber;

        /// <summary>
        /// Left bank inner sample
        /// </summary>
        private readonly int _leftBankInnerSampleNumber;

        /// <summary>
        /// Right bank inner sample
        /// </summary>
        private readonly int _rightBankInnerSampleNumber;

        /// <summary>
        /// Right bank outer sample
        /// </summary>
        private readonly int _rightBankOuterSampleNumber;

        /// <summary>
        /// Color of the highlight
        /// </summary>
        private uint _color = 0x44B0B0B0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chart">Owning chart</param>
        /// <param name="measurement">Measurement being charted/associated with the sample</param>
        /// <param name="isHorizontalAxisTrackDistance">Mandatory parameter setting to determine horizontal axis value mode - you can only draw samples on track distances or sample numbers</param>
        public MovingBoatEdgeSamplesLayer(
            ChartModel chart,
            MovingBoatAdcpMeasurementModel measurement,
            int leftBankOuterSampleNumber,
            int leftBankInnerSampleNumber,
            int rightBankInnerSampleNumber,
            int rightBankOuterSampleNumber,
            bool isHorizontalAxisTrackDistance)
            : base(chart, true)
        {
            // The measurement is kept until Dispose, which detaches the handler and clears this
            // reference; Draw must not run after that, hence the disposed check there.
            _measurement = measurement;

            _leftBankOuterSampleNumber = leftBankOuterSampleNumber;
            _leftBankInnerSampleNumber = leftBankInnerSampleNumber;
            _rightBankInnerSampleNumber = rightBankInnerSampleNumber;
            _rightBankOuterSampleNumber = rightBankOuterSampleNumber;

            _isHorizontalAxisTrackDistance = isHorizontalAxisTrackDistance;

            // Subscribing here ties this layer to the measurement's lifetime; without Dispose the
            // measurement keeps the layer alive through this handler.
            _measurement.PropertyChanged += MeasurementOnPropertyChanged;

        }

        /// <summary>
        /// Color of the highlight
        /// </summary>
        public uint Color
        {
            get => _color;

            set => SetProperty(ref _color,
                               value);
        }

        /// <inheritdoc />
        public override void Draw(IGraphicRenderer renderer)
        {
            // After Dispose the measurement reference is null, so drawing would throw.
            if (_isDisposed)
            {
                return;
            }

            if (!IsVisible)
            {
                return;
            }

            // Sample numbers mark sample centres, so each highlighted band is widened by half a
            // sample to cover whole samples. The sign flips with the start edge because the axis
            // then runs the other way; for start at the left bank and outer sample 0, inner sample
            // 3, the band spans 0 - 0.5 to 3 + 0.5.
            var additionalOffset = _measurement.TransectSetup.EdgeConfiguration.StartEdge == TalteVan.Framework.Data.MovingBoat.EdgeType.LeftBank ? 0.5 : -0.5;

            // The four sample numbers are used as indices into Samples in track-distance mode, so
            // they must be valid indices there; in sample-number mode they are used directly as
            // axis values.
            var leftBankOuterSample = _isHorizontalAxisTrackDistance ? _measurement.Samples[_leftBankOuterSampleNumber].TrackDistance : _leftBankOuterSampleNumber;
            var leftBankInnerSample = _isHorizontalAxisTrackDistance ? _measurement.Samples[_leftBankInnerSampleNumber].TrackDistance : _leftBankInnerSampleNumber;
            var rightBankInnerSample = _isHorizontalAxisTrackDistance ? _measurement.Samples[_rightBankInnerSampleNumber].TrackDistance : _rightBankInnerSampleNumber;
            var rightBankOuterSample = _isHorizontalAxisTrackDistance ? _measurement.Samples[_rightBankOuterSampleNumber].TrackDistance : _rightBankOuterSampleNumber;

            // The left axis is preferred; with neither axis configured there is no scale to
            // convert with, so nothing is drawn.
            var context = Chart.LeftAxisConfiguration ?? Chart.RightAxisConfiguration;
            if (context == null)
            {
                return;
            }

            var coordinateConverter = new CoordinateConverter(
                context.PixelWidth,
                context.PixelHeight,
                context.HorizontalRange,
                context.InvertHorizontalAxis,
                context.VerticalRange,
                context.InvertVerticalAxis);

            var left_1 = coordinateConverter.ConvertX(leftBankOuterSample - additionalOffset);
            var right_1 = coordinateConverter.ConvertX(leftBankInnerSample + additionalOffset);
            var left_2 = coordinateConverter.ConvertX(rightBankInnerSample - additionalOffset);
            var right_2 = coordinateConverter.ConvertX(rightBankOuterSample + additionalOffset);

            // The converter yields positions relative to the data area, so the data area's left
            // edge is added to get renderer coordinates.
            left_1 = left_1 + Chart.FrameConfiguration.Layout.DataLeft;
            right_1 = right_1 + Chart.FrameConfiguration.Layout.DataLeft;
            left_2 = left_2 + Chart.FrameConfiguration.Layout.DataLeft;
            right_2 = right_2 + Chart.FrameConfiguration.Layout.DataLeft;

            var top = Chart.FrameConfiguration.Layout.DataTop;
            var bottom = Chart.FrameConfiguration.Layout.DataBottom;

            // draw left area 
            if (right_1 - Chart.FrameConfiguration.Layout.DataLeft >= 0 && left_1 <= Chart.FrameConfiguration.Layout.DataRight)
            {
                renderer.FillRectangle(this.Color,
                                        left_1 >= Chart.FrameConfiguration.Layout.DataLeft ? left_1 : Chart.FrameConfiguration.Layout.DataLeft,
                                        top,
                                        right_1 <= Chart.FrameConfiguration.Layout.DataRight ? right_1 : Chart.FrameConfiguration.Layout.DataRight,
                                        bottom);
            }

            // draw right area 
            if (Chart.FrameConfiguration.Layout.DataRight - left_2 >= 0 && Chart.FrameConfiguration.Layout.DataLeft <= right_2)
            {
                renderer.FillRectangle(this.Color,
                                        left_2 >= Chart.FrameConfiguration.Layout.DataLeft ? left_2 : Chart.FrameConfiguration.Layout.DataLeft,
                                        top,
                                        right_2 <= Chart.FrameConfiguration.Layout.DataRight ? right_2 : Chart.FrameConfiguration.Layout.DataRight,
                                        bottom);
            }
        }

        /// <summary>
        /// Triggers a repaint if the selected sample index changes.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void MeasurementOnPropertyChanged(object sender,
                                                  PropertyChangedEventArgs e)
        {
            // A null property name means all properties changed, so it also triggers a repaint.
            if (GlobalUtilities.IsNullOrValue(e.PropertyName,
                                              nameof(MovingBoatAdcpMeasurementModel.SelectedSampleIndex)))
            {
                // Passing null reports every property as changed, which makes the chart repaint
                // this layer.
                NotifyPropertyChanged(null);
            }
        }

        /// <summary>
        /// Flag indicating if this object has been disposed.
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// Handler for disposing this object.
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls are ignored, so the handler is detached only once.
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
