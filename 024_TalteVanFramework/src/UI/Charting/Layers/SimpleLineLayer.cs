using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.Framework.UI.Charting.Layers
{
    /// <summary>
    /// Represents a line layer of data. This class draws a simple line connecting all the data 
    /// points.
    /// </summary>
    public sealed class SimpleLineLayer : LayerBase
    {
        #region private variables
        private uint _lineColor = 0xffff0000;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleLineLayer( string label, VerticalAxisSide verticalAxis ) : base( label, verticalAxis, false )
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        public uint LineColor
        {
            get => _lineColor;
            set
            {
                // ContentVersion changes only when the color really changes.
                if ( SetProperty( ref _lineColor, value, nameof( LineColor ) ) )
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
        /// Sets the data for this layer. Each point will be represented as a vertex of the line on
        /// the actual chart.
        /// </summary>
        public void SetData( System.Collections.Generic.IEnumerable<XyData> data )
        {
            // A snapshot of the input is taken, so the layer never sees later edits to the source
            // sequence.
            var finalData = data == null ? null : new ReadOnlyCollection<XyData>( data.ToArray() );
            // Reference equality: setting null twice is a no-op, but any non-null input counts as
            // new data.
            if ( Data == finalData )
                return;
            Data = finalData;
            NotifyPropertyChanged( nameof( Data ) );
            ContentVersion++;
        }

        /// <summary>
        /// Surfaces the virtual drawing of data on to the graphics object.
        /// </summary>
        public override void InternalDrawAndKnownRangeProcessing( IGraphicRenderer renderer, VerticalAxisConfiguration context, out XyRange lastKnownRange,
                                                                  bool doNotDrawJustUpdateLastKnownRange )
        {
            var data = Data;
            if ( data == null )
            {
                // A null data set yields an undefined range and no drawing.
                lastKnownRange = XyRange.Undefined;
                return;
            }

            XyData minimum, maximum;
            // Get the extreme values.
            XyData.UndefinedValue.ClearRanges( out minimum, out maximum );
            foreach ( var xyData in data )
                xyData.UpdateRanges( ref minimum, ref maximum );

            // The range covers the extremes of X and Y taken separately.
            lastKnownRange = new XyRange( minimum.X, minimum.Y, maximum.X, maximum.Y );
            // In range-only mode this returns before anything touches the renderer.
            if ( doNotDrawJustUpdateLastKnownRange )
                return;

            // The points are joined in their stored order, so unsorted X values make the line
            // double back.
            renderer.DrawPolyline( _lineColor, ChartTheme.LineLayerLineWidth, context, data, false );
        }

        public override LegendRenderingInfo GetLegendInfo( IGraphicRenderer renderer, int itemIndex )
        {
            return LegendUtilities.GetDefaultLegendInfo( this, itemIndex, Label, renderer );
        }

        public override void DrawLegend( IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height )
        {
            LegendUtilities.DrawLineLegend( Label, LineColor, renderer, left, top, labelWidth, dataWidth, height );
        }
        #endregion
    }
}
