/*
 * Holds which single chart element is shown on its own, with -1 meaning every element is visible.
 * The valid range comes from a count callback that is read on each set, so it follows the chart's
 * current data. Clone shares that callback and copies the selection.
 */
using System;

namespace TalteVan.UI.Controls
{
    public class VisibleChartElementsManager
    {
        readonly Func<int> _getCurrentElementCountFunc;
        int _visibleElement = -1;

        public VisibleChartElementsManager(Func<int> getCurrentElementCountFunc)
        {
            _getCurrentElementCountFunc = getCurrentElementCountFunc;
        }

        public int VisibleElement
        {
            get { return _visibleElement; }
            set
            {
                if (_visibleElement == value) return;
                // Out-of-range values reset to -1 instead of throwing: with 3 elements, setting 3
                // or -5 shows all elements.
                if (value < 0 || value >= _getCurrentElementCountFunc())
                {
                    _visibleElement = -1;
                    return;
                }
                _visibleElement = value;
            }
        }

        public bool IsElementVisible(int elementIndex)
        {
            return _visibleElement == -1 || _visibleElement == elementIndex;
        }

        public int GetCurrentElementCount()
        {
            return _getCurrentElementCountFunc();
        }

        public VisibleChartElementsManager Clone()
        {
            return new VisibleChartElementsManager(_getCurrentElementCountFunc) { VisibleElement = VisibleElement };
        }
    }
}
