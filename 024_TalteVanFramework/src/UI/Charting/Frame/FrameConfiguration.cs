using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.Framework.UI.Charting.Frame
{
    /// <summary>
    /// Encapsulates all needed data to fully configure a chart.
    /// </summary>
    public class FrameConfiguration
    {
        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="layout"></param>
        /// <param name="horizontalRange"></param>
        /// <param name="leftAxisRange"></param>
        /// <param name="rightAxisRange"></param>
        public FrameConfiguration( ChartConfiguration configuration, ChartLayout layout, Range horizontalRange, Range leftAxisRange, Range rightAxisRange )
        {
            // The layout and configuration are kept by reference; nothing in this class copies
            // them.
            Configuration = configuration;
            Layout = layout;

            // Assert a span for a range
            if ( horizontalRange.Span == 0 )
                horizontalRange = new Range( horizontalRange.Min - 1.5, horizontalRange.Max + 1.5 );
            // Each vertical axis is widened independently, so the left axis and the right axis can
            // each fall back on their own.
            if ( leftAxisRange.Span == 0 )
                leftAxisRange = new Range( leftAxisRange.Min - 1.5, leftAxisRange.Max + 1.5 );
            if ( rightAxisRange.Span == 0 )
                rightAxisRange = new Range( rightAxisRange.Min - 1.5, rightAxisRange.Max + 1.5 );

            // After this point every range has a nonzero span, unless the range's bounds are not
            // finite.
            HorizontalRange = horizontalRange;
            LeftAxisRange = leftAxisRange;
            RightAxisRange = rightAxisRange;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the layout of the chart.
        /// </summary>
        public ChartLayout Layout { get; }

        /// <summary>
        /// Gets the configuration of the chart.
        /// </summary>
        public ChartConfiguration Configuration { get; }

        /// <summary>
        /// Gets the x-axis range of the chart.
        /// </summary>
        public Range HorizontalRange { get; }

        /// <summary>
        /// Gets the y-axis range on the left side vertical axis.
        /// </summary>
        public Range LeftAxisRange { get; }

        /// <summary>
        /// Gets the y-axis range on the right side vertical axis.
        /// </summary>
        public Range RightAxisRange { get; }
        #endregion
    }
}
