/*
 * Groups the bottom, left and right axis settings with chart-wide layout flags. The right axis is
 * always filled in, so readers of RightAxis never see null.
 */
using System;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Units;

namespace TalteVan.Framework.UI.Charting
{
    public class ChartConfiguration
    {
        /// <summary>
        /// A chart with two axes forwards a null right axis and false for labelling grid lines on
        /// the right. The main constructor then puts in the hidden placeholder axis.
        /// </summary>
        public ChartConfiguration(AxisConfiguration bottomAxis, AxisConfiguration leftAxis, bool lockHorizontalVerticalRatio = false, bool invalidateAllLayersTogether = false) :
                                this(bottomAxis, leftAxis, null, false, lockHorizontalVerticalRatio, invalidateAllLayersTogether)
        {

        }

        public ChartConfiguration(AxisConfiguration bottomAxis, AxisConfiguration leftAxis, AxisConfiguration rightAxis, bool labelGridLinesOnRight, bool lockHorizontalVerticalRatio = false, bool invalidateAllLayersTogether = false)
        {
            BottomAxis = bottomAxis;
            LeftAxis = leftAxis;
            // A missing right axis becomes an axis with a null label and null measurement whose
            // label and grid values are both collapsed. Its LabelWithUnits is therefore empty.
            RightAxis = rightAxis ?? new AxisConfiguration(null, false, Visibility.Collapsed, Visibility.Collapsed, null, false, Double.NaN);
            LabelGridLinesOnRight = labelGridLinesOnRight;
            LockHorizontalVerticalRatio = lockHorizontalVerticalRatio;
            // Taken from the platform-wide PlatformUtilities.MinimizeMemoryUse setting.
            InvalidateAllLayersTogether = PlatformUtilities.MinimizeMemoryUse;
        }

        public AxisConfiguration BottomAxis { get; }
        public AxisConfiguration LeftAxis { get; }
        public AxisConfiguration RightAxis { get; }
        public bool LabelGridLinesOnRight { get; }
        public bool LockHorizontalVerticalRatio { get; }
        public bool InvalidateAllLayersTogether { get; }
    }
}
