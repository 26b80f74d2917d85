/*
 * Reshapes each proposed zoom or pan of the chart before the viewport accepts it. The overridden
 * Apply first reverts an axis to its previous range when the proposed rectangle is narrower or
 * flatter than a minimum size. When MaxVisible is set, it also checks each axis on its own and
 * reverts it when the proposed range lies wholly outside the bound or is larger than it.
 */
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Talrarel.UI.Views.DataManagement
{
    public class DataGraphViewportRestriction : ViewportRestriction
    {
        private readonly ChartPlotter _chart;

        public DataGraphViewportRestriction(ChartPlotter chart)
        {
            _chart = chart;
        }

        public DataRect? MaxVisible { get; set; }

        public override DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport)
        {
            // A date-time axis accepts far narrower ranges than a numeric axis, where spans under
            // 1 are refused.
            double minRangeWidth = _chart.MainHorizontalAxis is HorizontalDateTimeAxis ? 1e-7 : 1;

            if (proposedDataRect.Width < minRangeWidth)
            {
                proposedDataRect.XMin = previousDataRect.XMin;
                proposedDataRect.Width = previousDataRect.Width;
            }

            // The height minimum is the same for every axis type.
            if (proposedDataRect.Height < 1e-4)
            {
                proposedDataRect.YMin = previousDataRect.YMin;
                proposedDataRect.Height = previousDataRect.Height;
            }

            // Without a bound, only the minimum-size checks above apply.
            if (!MaxVisible.HasValue) { return proposedDataRect; }

            double xmin = proposedDataRect.XMin;
            double xmax = proposedDataRect.XMax;

            // Example with a bound of X 0..100: a proposal of 20..150 is 130 wide, which exceeds
            // 100, so X reverts. A proposal of 110..120 starts past 100 and also reverts. A
            // proposal of 90..120 overlaps the bound and fits its width, so it is kept.
            if (xmin > MaxVisible.Value.XMax || xmax < MaxVisible.Value.XMin || xmax - xmin > MaxVisible.Value.Width)
            {
                xmin = previousDataRect.XMin;
                xmax = previousDataRect.XMax;
            }

            double ymin = proposedDataRect.YMin;
            double ymax = proposedDataRect.YMax;

            if (ymin > MaxVisible.Value.YMax || ymax < MaxVisible.Value.YMin || ymax - ymin > MaxVisible.Value.Height)
            {
                ymin = previousDataRect.YMin;
                ymax = previousDataRect.YMax;
            }

            // X and Y were decided independently, so the result can combine a kept X range with a
            // reverted Y range.
            return new DataRect(new Point(xmin, ymin), new Point(xmax, ymax));
        }
    }
}
