using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.Framework.UI.Charting.Frame
{
    /// <summary>
    /// Represents a fixed layout of a chart.
    /// </summary>
    public class ChartLayout
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="pixelSize"></param>
        public ChartLayout( ChartConfiguration configuration, IntSize pixelSize )
        {
            // We'll wild a guess as to a reasonable size of fonts.
            var stringHeight = (int)System.Math.Round( ChartTheme.FontSize * 1.25 );

            // Setup the layout for the rest of the chart sizes.
            Width = pixelSize.Width;
            Height = pixelSize.Height;
            Padding = (int)( ChartTheme.FontSize / 3f );
            // This offset is used only when an axis hides its grid values, so the label moves in
            // toward the data area by at most half the padding.
            var labelVerticalFudge = System.Math.Min( Padding / 2, (int)ChartTheme.FontSize / 4 );

            // Only the bottom, left and right margins reserve space for axis text; the top gets
            // padding plus one pixel.
            DataTop = Padding + 1; // 1 extra pixel for the top axis row label.
            // Each visible text row, the label or the grid values, reserves one stringHeight. For
            // example, with both rows visible and a font size of 12: stringHeight is 15, padding
            // is 4, and the bottom margin is 34 pixels.
            DataBottom = Height - Padding - ( ( configuration.BottomAxis.LabelVisibility == Visibility.Collapsed ? 0 : stringHeight ) +
                                              ( configuration.BottomAxis.GridValuesVisibility == Visibility.Collapsed ? 0 : stringHeight ) );
            DataLeft = Padding + ( configuration.LeftAxis.LabelVisibility == Visibility.Collapsed ? 0 : stringHeight ) +
                       ( configuration.LeftAxis.GridValuesVisibility == Visibility.Collapsed ? 0 : stringHeight );
            DataRight = Width - Padding - ( ( configuration.RightAxis.LabelVisibility == Visibility.Collapsed ? 0 : stringHeight ) +
                                            ( configuration.RightAxis.GridValuesVisibility == Visibility.Collapsed ? 0 : stringHeight ) );

            // The width and height can become zero or negative on small charts, because the
            // margins are not clamped.
            DataWidth = DataRight - DataLeft;
            DataHeight = DataBottom - DataTop;
            // Integer division rounds the center down when the sum is odd.
            DataCenterX = ( DataLeft + DataRight ) / 2;
            DataCenterY = ( DataTop + DataBottom ) / 2;

            // The label row sits below the grid value row, about 1.5 text heights below the data
            // edge.
            BottomLabelY = DataBottom + stringHeight + stringHeight / 2;
            BottomGridValuesY = DataBottom + stringHeight / 2 + stringHeight / 10;
            if ( configuration.BottomAxis.GridValuesVisibility == Visibility.Collapsed )
            {
                // Without grid values, the label moves up to just below the grid value position,
                // so there is no empty row.
                BottomLabelY = BottomGridValuesY + labelVerticalFudge;
            }

            // The left side mirrors the bottom: the label sits outside the values, and this X
            // value decreases moving away from the plot.
            LeftLabelX = DataLeft - stringHeight - stringHeight / 2;
            LeftGridValuesX = DataLeft - stringHeight / 2;
            if ( configuration.LeftAxis.GridValuesVisibility == Visibility.Collapsed )
            {
                LeftLabelX = LeftGridValuesX - labelVerticalFudge;
            }

            RightLabelX = DataRight + stringHeight + stringHeight / 2;
            RightGridValuesX = DataRight + stringHeight / 2;
            if ( configuration.RightAxis.GridValuesVisibility == Visibility.Collapsed )
            {
                // On the right, the collapsed-values case moves the label out from the plot edge
                // by the offset.
                RightLabelX = RightGridValuesX + labelVerticalFudge;
            }
        }

        /// <summary>
        /// Gets the width of the chart.
        /// </summary>
        public int Width { get; }

        /// <summary>
        /// Gets the height of the chart.
        /// </summary>
        public int Height { get; }

        /// <summary>
        /// Gets the padding around the entire chart.
        /// </summary>
        public int Padding { get; }

        /// <summary>
        /// Gets the left border of the actual plotting area of the chart.
        /// </summary>
        public int DataLeft { get; }

        /// <summary>
        /// Gets the right border of the actual plotting area of the chart.
        /// </summary>
        public int DataRight { get; }

        /// <summary>
        /// Gets the upper border of the actual plotting area of the chart.
        /// </summary>
        public int DataTop { get; }

        /// <summary>
        /// Gets the bottom border of the actual plotting area of the chart.
        /// </summary>
        public int DataBottom { get; }

        /// <summary>
        /// Gets the horizontal center the plotting area of the chart.
        /// </summary>
        public int DataCenterX { get; }

        /// <summary>
        /// Gets the vertical center of the plotting area of the chart.
        /// </summary>
        public int DataCenterY { get; }

        /// <summary>
        /// Gets the width of the plotting area of the chart.
        /// </summary>
        public int DataWidth { get; }

        /// <summary>
        /// Gets the height of the plotting area of the chart.
        /// </summary>
        public int DataHeight { get; }

        /// <summary>
        /// Gets the vertical pixel position of the horizontal axis labels.
        /// </summary>
        public int BottomLabelY { get; }

        /// <summary>
        /// Gets the vertical pixel position of the horizontal axis values.
        /// </summary>
        public int BottomGridValuesY { get; }

        /// <summary>
        /// Gets the horizontal pixel position of the left vertical axis labels.
        /// </summary>
        public int LeftLabelX { get; }

        /// <summary>
        /// Gets the horizontal pixel position of the left vertical axis values.
        /// </summary>
        public int LeftGridValuesX { get; }

        /// <summary>
        /// Gets the horizontal pixel position of the right vertical axis labels.
        /// </summary>
        public int RightLabelX { get; }

        /// <summary>
        /// Gets the horizontal pixel position of the right vertical axis values.
        /// </summary>
        public int RightGridValuesX { get; }
    }
}
