using System;
using System.Globalization;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Talrarel.Ctd.UserControls.Charts.Ticks;

namespace Talrarel.Ctd.UserControls.Charts
{
    public sealed partial class ChartElementModel
    {
        /// <summary>
        /// Gives the chart's axes the sensible ticks; a reversed vertical axis (depth, pressure)
        /// holds negated values, so its labels show them without the sign.
        /// </summary>
        private void FixVerticalAxis()
        {
            if (Chart == null || Graph == null)
                return;
            var horizontalAxis = Chart.MainHorizontalAxis as NumericAxis;
            if (horizontalAxis != null)
                horizontalAxis.AxisControl.TicksProvider = new SensibleMajorTicksProvider();
            var verticalAxis = Chart.MainVerticalAxis as NumericAxis;
            if (verticalAxis == null)
                return;
            bool isReversed = Graph.IsVerticalAxisReversed;
            verticalAxis.LabelProvider.SetCustomFormatter(info => (isReversed ? -info.Tick : info.Tick).ToString("G6", CultureInfo.CurrentCulture));
            verticalAxis.AxisControl.TicksProvider = new SensibleMajorTicksProvider();
        }
    }
}
