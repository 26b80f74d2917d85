/*
 * A page holding one SimpleChartControl that shares its SimpleChartDisplayInfo, so keypad changes
 * to that info's LineVisibility are read by the chart at its next render. Releasing ArrowDown sets
 * VisibleElement to -1, and releasing 1 to 9 sets it to 0 to 8; each change is followed by
 * NotifyChanged.
 */
using TalteVan.UI.Controls;
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    public sealed class FocusablePageWithChart : FocusablePage
    {
        private readonly SimpleChartDisplayInfo _chartDisplayInfo;

        /// <summary>
        /// The default chart rectangle is 313 by 147 px at (3, 6).
        /// </summary>
        public FocusablePageWithChart(int pageNumber, SimpleChartDisplayInfo chartDisplayInfo) : 
            this(pageNumber, new System.Drawing.Rectangle(3, 6, 313, 147), chartDisplayInfo)
        {
        }

        public FocusablePageWithChart(int pageNumber, System.Drawing.Rectangle chartRectangle, SimpleChartDisplayInfo chartDisplayInfo) : base(pageNumber)
        {
            _chartDisplayInfo = chartDisplayInfo;
            this.AddChild(new SimpleChartControl(chartRectangle, _chartDisplayInfo));
        }

        public override void HandleKeypadKey(Framework.Device.KeypadKey key, Framework.Device.KeypadKeyState state)
        {
            // Only key releases act; other keys are ignored, and base key handling is not called.
            if (state != Framework.Device.KeypadKeyState.Up)
            {
                return;
            }

            if (key == Framework.Device.KeypadKey.ArrowDown)
            {
                _chartDisplayInfo.LineVisibility.VisibleElement = -1;
                NotifyChanged();
            }

            else if (key >= Framework.Device.KeypadKey.Numeric1 && key <= Framework.Device.KeypadKey.Numeric9)
            {
                // Relies on Numeric1 through Numeric9 being consecutive KeypadKey values, mapping
                // Numeric1 to 0 and Numeric9 to 8.
                _chartDisplayInfo.LineVisibility.VisibleElement = (int)key - (int)Framework.Device.KeypadKey.Numeric1;
                NotifyChanged();
            }
        }
    }
}
