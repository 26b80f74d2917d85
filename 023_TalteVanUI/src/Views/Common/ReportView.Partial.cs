/*
 * Builds a scrollable report in which each page takes focus. Table rows are split into pages of
 * Table.MaxNumberOfVisibleRows, each chart gets its own page, and an optional station measurement
 * distribution chart comes last. The shorter constructors all chain into the last one. The left
 * soft button is always present; the right one appears only when it has a label. Both buttons pop
 * the view and then pass their ButtonType to the optional callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;

namespace TalteVan.UI.Views.Common
{
    // ReSharper disable TooManyDependencies
    public sealed class ReportView : View
    // ReSharper restore TooManyDependencies
    {
        /// <summary>
        /// This one uses a Close label without a back arrow and has no right button, icons or
        /// callback.
        /// </summary>
        public ReportView(string title, IEnumerable<KeyValuePair<string, string>> table, IEnumerable<SimpleChartDisplayInfo>  charts) : 
            this(title, table, charts, Lang.SS_Common_Close, false, null, null, null, null)
        {
        }

        /// <summary>
        /// The caller's label is shown with a back arrow; there is no right button.
        /// </summary>
        public ReportView(string title, string backButton, IEnumerable<KeyValuePair<string, string>> table, IEnumerable<SimpleChartDisplayInfo> charts) 
            : this(title, table, charts, backButton, true, null, null, null, null)
        {
        }

        /// <summary>
        /// This one has no station distribution chart.
        /// </summary>
        public ReportView(string title, IEnumerable<KeyValuePair<string, string>> table, IEnumerable<SimpleChartDisplayInfo> charts, string leftButton,
            bool isBackButton, System.Drawing.Bitmap leftButtonIcon, string rightButton, System.Drawing.Bitmap rightButtonIcon, 
            Action<ButtonType> buttonAction) :
            this(title, table, charts, null, leftButton, isBackButton, leftButtonIcon, rightButton, rightButtonIcon, buttonAction)
        {
        }

        /// <summary>
        /// Null table or charts are treated as empty, so a report with neither still gets its soft
        /// buttons.
        /// </summary>
        /// <summary>
        /// A report of one station with its measurement distribution chart and only a left button.
        /// </summary>
        public ReportView(string title, IEnumerable<KeyValuePair<string, string>> table, IEnumerable<SimpleChartDisplayInfo> charts,
            Station stationMeasurementsDistributionInfo, string leftButton, bool isBackButton = true) :
            this(title, table, charts, stationMeasurementsDistributionInfo, leftButton, isBackButton, null, null, null, null)
        {
        }

        public ReportView(string title, IEnumerable<KeyValuePair<string, string>> table, IEnumerable<SimpleChartDisplayInfo> charts, 
             Station stationMeasurementsDistributionInfo, string leftButton, bool isBackButton, System.Drawing.Bitmap leftButtonIcon, 
             string rightButton, System.Drawing.Bitmap rightButtonIcon, Action<ButtonType> buttonAction) :
                 base(title)
        {
            // In UI test mode the constructor stops after the base call, so the view has no pages,
            // beep or soft buttons.
            if (UITesting.IsInTestMode) return;

            // An input that is already a list is reused; any other sequence is copied once, so the
            // paging loop below never re-enumerates the caller's sequence.
            IList<KeyValuePair<string, string>> tableData = table == null ? new KeyValuePair<string, string>[] { } : table as IList<KeyValuePair<string, string>> ?? table.ToArray();
            IList<SimpleChartDisplayInfo> chartsInfo = charts == null ? new SimpleChartDisplayInfo[] { } : charts as IList<SimpleChartDisplayInfo> ?? charts.ToArray();

            if (AppContext.DataCollectionModel.DataFile != null)
            {
                // The beep sounds only while a data file is open and some row key begins with the
                // warning text, ignoring case.
                if (tableData.Any(r => r.Key.StartsWith(Lang.SS_Common_Warning, StringComparison.OrdinalIgnoreCase)))
                    AppContext.HardwareManager.Beep(false);
            }

            // ------------------------------------------------------------------
            // add in the scroll box to hold multiple pages of info.
            // ------------------------------------------------------------------
            var scrollBox = AddChild(new ScrollBox());
            // This counter gives each page a running index: table pages first, then chart pages,
            // then the station page.
            int focusableViewCount = 0;

            // ------------------------------------------------------------------
            // if we have a table, add it to the scroll box as a page
            // ------------------------------------------------------------------
            while (tableData.Any())
            {
                // Each pass takes up to one screen of rows. If that limit were 10, 23 rows would
                // make pages of 10, 10 and 3, while an empty table makes no table page.
                FocusManager.Add(scrollBox.AddChild<FocusablePage>(new FocusablePageWithTable(focusableViewCount++, tableData.Take(Table.MaxNumberOfVisibleRows))));
                // The remainder is copied to an array so that the next Any check and Take work on
                // the shortened rows.
                tableData = tableData.Skip(Table.MaxNumberOfVisibleRows).ToArray();
            }

            // ------------------------------------------------------------------
            // create the charts
            // ------------------------------------------------------------------
            for (var i = 0; i < chartsInfo.Count; i++)
            {
                FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(focusableViewCount++, chartsInfo[i])));
            }

            // ------------------------------------------------------------------
            // create the station discharge distribution chart if required.
            // ------------------------------------------------------------------
            if (stationMeasurementsDistributionInfo != null && stationMeasurementsDistributionInfo.PointMeasurements.Any())
            {
                FocusablePage newPage;
                // The station page is added only when the station has at least one point
                // measurement.
                FocusManager.Add(scrollBox.AddChild(newPage = new FocusablePage(focusableViewCount++)));
                // The chart gets a fixed rectangle inset 3 pixels in the page.
                newPage.AddChild(new StationMeasurementsDistributionChart(new System.Drawing.Rectangle(3, 3, 313, 153), stationMeasurementsDistributionInfo));
            }

            // ------------------------------------------------------------------
            // Add in the softkeys
            // ------------------------------------------------------------------
            LeftSoftButton = AddChild(new Button(leftButton, isBackButton ? ButtonType.SoftLeftWithArrow : ButtonType.SoftLeft, 
                leftButtonIcon, (a,b) => { Navigator.PopView(); if (buttonAction != null) buttonAction(ButtonType.SoftLeft); }));

            // A null right-button label leaves RightSoftButton unset, and buttonAction can then
            // only receive SoftLeft.
            if (rightButton != null)
            {
                // As on the left, the view is popped before the callback runs.
                RightSoftButton = AddChild(new Button(rightButton, ButtonType.SoftRight, rightButtonIcon, (a, b) => { Navigator.PopView(); if (buttonAction != null) buttonAction(ButtonType.SoftRight); }));
            } 

        }

    }
}
