using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.Framework.UI.Charting.Layers
{
    /// <summary>
    /// Represents a rectangle layer that is drawn for each data point.
    /// </summary>
    public sealed class SimpleRectangleLayer : LayerBase
    {
        #region private variables
        private bool _invertDirection;
        private uint _rectangleColor = 0xffff0000;
        /// <summary>
        /// The size is a half-width in data units, not pixels. With 0.01, a point at (2, 5) covers
        /// 1.99 to 2.01 on X and 4.99 to 5.01 on Y.
        /// </summary>
        private double _rectangleSize = 0.01;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleRectangleLayer( string label, VerticalAxisSide verticalAxis ) : base( label, verticalAxis, false )
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the color of the rectangles.
        /// </summary>
        public uint RectangleColor
        {
            get => _rectangleColor;
            set
            {
                if ( SetProperty( ref _rectangleColor, value, nameof( RectangleColor ) ) )
                    ContentVersion++;
            }
        }

        /// <summary>
        /// Gets or sets the size of the rectangles.
        /// </summary>
        public double RectangleSize
        {
            get => _rectangleSize;
            set
            {
                // A change in size or direction affects how the layer is drawn, so it bumps
                // ContentVersion like a data change.
                if ( SetProperty( ref _rectangleSize, value, nameof( RectangleSize ) ) )
                    ContentVersion++;
            }
        }

        /// <summary>
        /// Gets or sets a Boolean value indicating whether the rectangle should be inverted when drawn.
        /// </summary>
        public bool InvertDirection
        {
            get => _invertDirection;
            set
            {
                if ( SetProperty( ref _invertDirection, value, nameof( InvertDirection ) ) )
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
        /// Sets the data for this layer. Each point will be represented as a rectangle on the actual
        /// chart.
        /// </summary>
        public void SetData( System.Collections.Generic.IEnumerable<XyData> data )
        {
            // The data is copied, and null clears it; because the test is by reference, only null
            // repeated against null is skipped.
            var finalData = data == null ? null : new ReadOnlyCollection<XyData>( data.ToArray() );
            if ( Data == finalData )
                return;
            Data = finalData;
            NotifyPropertyChanged( nameof( Data ) );
            ContentVersion++;
        }
        #endregion

        #region overrides
        public override void InternalDrawAndKnownRangeProcessing( IGraphicRenderer renderer, VerticalAxisConfiguration context, out XyRange lastKnownRange,
                                             bool doNotDrawJustUpdateLastKnownRange )
        {
            var data = Data;
            if ( data == null )
            {
                lastKnownRange = XyRange.Undefined;
                return;
            }

            XyData minimum, maximum;
            // Get the extreme values.
            XyData.UndefinedValue.ClearRanges( out minimum, out maximum );
            foreach ( var xyData in data )
                xyData.UpdateRanges( ref minimum, ref maximum );

            // The reported range covers the point centers only, not the rectangle extents around
            // them.
            lastKnownRange = new XyRange( minimum.X, minimum.Y, maximum.X, maximum.Y );
            if ( doNotDrawJustUpdateLastKnownRange )
                return;

            var coordinateConverter = new CoordinateConverter( renderer, context );

            foreach ( var xyData in data )
            {
                // Get the four corners of the square.
                var xm = xyData.X - _rectangleSize;
                var xp = xyData.X + _rectangleSize;
                var ym = xyData.Y - _rectangleSize;
                var yp = xyData.Y + _rectangleSize;

                var xpix1 = coordinateConverter.ConvertX( xm );
                var xpix2 = coordinateConverter.ConvertX( xp );
                var ypix1 = coordinateConverter.ConvertY( ym );
                var ypix2 = coordinateConverter.ConvertY( yp );

                // The two branches pass the converted Y edges in opposite order, so
                // InvertDirection only changes which Y edge is given first to FillRectangle.
                if ( _invertDirection )
                    renderer.FillRectangle( _rectangleColor, xpix1, ypix1, xpix2, ypix2 );
                else
                    renderer.FillRectangle( _rectangleColor, xpix1, ypix2, xpix2, ypix1 );
            }
        }

        public override LegendRenderingInfo GetLegendInfo( IGraphicRenderer renderer, int itemIndex )
        {
            return LegendUtilities.GetDefaultLegendInfo( this, itemIndex, Label, renderer );
        }

        public override void DrawLegend( IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height )
        {
            LegendUtilities.DrawLineLegend( Label, RectangleColor, renderer, left, top, labelWidth, dataWidth, height );
        }
        #endregion
    }
}
