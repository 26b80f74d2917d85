/*
 * Event data for an applied chart selection: the selected data rectangle, whether it extends the
 * existing selection, and whether it came from a click.
 */
using System;
using Microsoft.Research.DynamicDataDisplay;

namespace Talrarel.Ctd.UserControls.ChartPlotterNavigation
{
    public class SelectionAppliedEventArgs : EventArgs
    {
        public SelectionAppliedEventArgs(DataRect selectedArea, bool addToExistingSelection, bool isClickSelect)
        {
            SelectedArea = selectedArea;
            AddToExistingSelection = addToExistingSelection;
            IsClickSelect = isClickSelect;
        }

        public DataRect SelectedArea { get; private set; }
        public bool AddToExistingSelection { get; private set; }
        /// <summary>
        /// A public field rather than a get-only property, so handlers can change it.
        /// </summary>
        public bool IsClickSelect;
    }

}
