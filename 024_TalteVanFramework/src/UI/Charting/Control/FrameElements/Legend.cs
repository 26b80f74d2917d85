/*
 * Draws a framed legend inside the chart's data area. It asks every layer for one info per legend
 * item and sizes a box from the widest label, the widest data part and the summed heights. It
 * places the box by the two alignments with a margin taken from the theme font size, then lets
 * each layer draw its own row, top to bottom. The box drawn last is kept so callers can query
 * where the legend appeared.
 */
using System.Linq;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;

namespace TalteVan.Framework.UI.Charting.Control.FrameElements
{
    public class Legend : FrameElementBase
    {
        #region InstanceData

        private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Right;
        private VerticalAlignment _verticalAlignment;
        /// <summary>
        /// Stays null when the last Draw call drew nothing, because the legend was hidden or had no
        /// content.
        /// </summary>
        private Tools.Rectangle _lastDrawingRectangle;

        #endregion InstanceData

        #region Constructor

        /// <summary>
        /// The legend passes false to the base, so it does not limit its drawing to the data area.
        /// </summary>
        public Legend(ChartModel chart) : base(chart, false)
        {
        }

        #endregion Constructor
    
        #region Public Properties

        /// <summary>
        /// Gets or sets the horizontal alignment of the legend.
        /// Default: right.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get => _horizontalAlignment;
            set => SetProperty(ref _horizontalAlignment, value);
        }


        /// <summary>
        /// Gets or sets the vertical alignment of the legend.
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get => _verticalAlignment;
            set => SetProperty(ref _verticalAlignment, value);
        }

        /// <summary>
        /// Gets the rectangle that was last drawn to.
        /// </summary>
        public Tools.Rectangle GetLastDrawingRectangle()
        {
            return _lastDrawingRectangle;
        }

        #endregion Public Properties

        #region RenderingSupport

        /// <summary>
        /// Draws this frame element.
        /// </summary>
        public override void Draw(IGraphicRenderer renderer)
        {
            // Cleared first, so a hidden or empty legend reports null rather than the box from an
            // earlier draw.
            _lastDrawingRectangle = null;

            if (!IsVisible)
                return;

            // Preprocessing legend information
            var maxLabelWidth = 0;
            var maxDataWidth = 0;
            var totalHeight = 0;
            var layout = Chart.FrameConfiguration.Layout;

            // Flattened into one array ordered by layer, then by item index. The same infos then
            // drive both the measuring pass and the drawing pass, and null entries are skipped in
            // both.
            var legendInfo = Chart.Layers.SelectMany(l => Enumerable.Range(0, l.GetLegendItemCount()).Select(ix => l.GetLegendInfo(renderer, ix))).ToArray();
            foreach(var info in legendInfo)
            {
                if (info == null)
                    continue;

                if (maxLabelWidth < info.LabelWidth)
                    maxLabelWidth = info.LabelWidth;

                if (maxDataWidth < info.DataWidth)
                    maxDataWidth = info.DataWidth;

                totalHeight += info.Height;
            }

            // Nothing is drawn if any total is zero, for example when no layer reports an item or
            // every info is null.
            if (maxLabelWidth == 0 || maxDataWidth == 0 || totalHeight == 0)
                return;

            // Dimensions determined, drawing
            var frameMarginX = (int)(ChartTheme.FontSize / 2);
            var frameMarginY = (int)(ChartTheme.FontSize / 4);
            // With a font size of 12, this gives a 6 px inner margin on the sides, 3 px above and
            // below, and 6 px between the box and the data area edge.
            var externalMargin = (int)(ChartTheme.FontSize / 2);

            int width = maxLabelWidth + maxDataWidth + frameMarginX * 2;
            int height = totalHeight + frameMarginY * 2;
            // If the box does not fit inside the data area with the normal margin, the margin
            // shrinks to 2 px. For example, with a DataWidth of 200 and a margin of 6, any width
            // over 188 triggers this. Centered placements do not use the margin.
            if (width > layout.DataWidth - 2 * externalMargin || height > layout.DataHeight - 2 * externalMargin)
                externalMargin = 2;

            int left;
            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    left = layout.DataLeft + externalMargin;
                    break;
                case HorizontalAlignment.Center:
                    left = layout.DataCenterX - width / 2;
                    break;
                case HorizontalAlignment.Right:
                    left = layout.DataRight - width - externalMargin;
                    break;
                // Alignment values other than the three handled ones throw.
                default:
                    throw new System.NotImplementedException();
            }

            int top;
            switch (VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    top = layout.DataTop + externalMargin;
                    break;
                case VerticalAlignment.Center:
                    top = layout.DataCenterY - height / 2;
                    break;
                case VerticalAlignment.Bottom:
                    top = layout.DataBottom - height - externalMargin;
                    break;
                default:
                    throw new System.NotImplementedException();
            }

            renderer.FillAndOutlineRectangle(ChartTheme.LegendBackgroundColor, ChartTheme.LegendFrameColor, ChartTheme.LineWidth,
                                             false, left, top, left + width, top + height);
            // Stored as left, top, right, bottom, the same corners passed to the renderer.
            _lastDrawingRectangle = new Tools.Rectangle(left, top, left + width, top + height);

            int currentX = left + frameMarginX;
            int currentY = top + frameMarginY;
            foreach (var info in legendInfo)
            {
                if (info == null)
                    continue;

                // Each layer draws its own row, given the shared maximum widths so the label and
                // data columns line up. The row then moves down by that item's height.
                info.Layer.DrawLegend(renderer, info.ItemIndex, currentX, currentY, maxLabelWidth, maxDataWidth, info.Height);

                currentY += info.Height;
            }
        }

        #endregion RenderingSupport
    }
}
