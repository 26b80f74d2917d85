using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.Framework.UI.Charting.Layers
{
    /// <summary>
    /// Represents a circle layer for data. For each item a circle will be drawn.
    /// </summary>
    public sealed class SimpleCircleLayer : LayerBase
    {
        #region private variables
        /// <summary>
        /// Colors are packed as 32-bit unsigned values; the default is 0xffff0000.
        /// </summary>
        private uint _circleColor = 0xffff0000;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleCircleLayer( string label, VerticalAxisSide verticalAxis ) : base( label, verticalAxis, false )
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the color of the circles.
        /// </summary>
        public uint CircleColor
        {
            get => _circleColor;
            set
            {
                // ContentVersion is bumped only when SetProperty reports an actual change, so
                // assigning the same color does not mark the layer for redraw.
                if ( SetProperty( ref _circleColor, value, nameof( CircleColor ) ) )
                    ContentVersion++;
            }
        }

        /// <summary>
        /// Gets the data that this layer is displaying. This will include all data that has been
        /// set with the <see cref="SetData"/> method.
        /// </summary>
        public ReadOnlyCollection<XyData> Data { get; private set; }
        #endregion

        #region public methods

        /// <summary>
        /// Sets the data for this layer. Each point will be represented as a circle on the actual
        /// chart.
        /// </summary>
        public void SetData( System.Collections.Generic.IEnumerable<XyData> data )
        {
            // The input is copied into an array once, so later changes to the caller's sequence do
            // not reach the layer and a lazy sequence is enumerated only here.
            var finalData = data == null ? null : new ReadOnlyCollection<XyData>( data.ToArray() );
            // This is a reference comparison, and a non-null input always yields a new collection,
            // so only a repeated null skips the change notification.
            if ( Data == finalData )
                return;
            Data = finalData;
            NotifyPropertyChanged( nameof( Data ) );
            ContentVersion++;
        }
        #endregion

        #region overrides
        /// <summary>
        /// The range is always computed, even when drawing is skipped, so callers can size the axes
        /// before any layer draws.
        /// </summary>
        public override void InternalDrawAndKnownRangeProcessing( IGraphicRenderer renderer, VerticalAxisConfiguration context, out XyRange lastKnownRange,
                                             bool doNotDrawJustUpdateLastKnownRange )
        {
            var data = Data;
            if ( data == null )
            {
                // With no data set, the layer reports an undefined range and draws nothing; an
                // empty collection still goes through the range code below.
                lastKnownRange = XyRange.Undefined;
                return;
            }

            XyData minimum, maximum;
            // Get the extreme values.
            XyData.UndefinedValue.ClearRanges( out minimum, out maximum );
            foreach ( var xyData in data )
                xyData.UpdateRanges( ref minimum, ref maximum );

            // The minimum and maximum are tracked per axis, so the corners of this range need not
            // be actual data points.
            lastKnownRange = new XyRange( minimum.X, minimum.Y, maximum.X, maximum.Y );
            if ( doNotDrawJustUpdateLastKnownRange )
                return;

            var coordinateConverter = new CoordinateConverter( renderer, context );

            // All points are converted to pixels before drawing starts.
            var points = data.Select( coordinateConverter.Convert ).ToArray();

            var layerColor = _circleColor;

            foreach ( var floatPoint in points )
                renderer.DrawCircle( layerColor, ChartTheme.LineLayerLineWidth, floatPoint.X, floatPoint.Y, ChartTheme.FontSize / 2f );
        }

        public override LegendRenderingInfo GetLegendInfo( IGraphicRenderer renderer, int itemIndex )
        {
            return LegendUtilities.GetDefaultLegendInfo( this, itemIndex, Label, renderer );
        }

        public override void DrawLegend( IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height )
        {
            LegendUtilities.DrawLineLegend( Label, CircleColor, renderer, left, top, labelWidth, dataWidth, height );
        }
        #endregion
    }
}
