/*
 * Builds the review screen for one data file. It reads the file, splits its summary rows into
 * focusable table pages inside a scroll box, and adds a menu on the right soft button. Once the
 * file has been read, the menu has the stations table entry, and it gets a stations charts entry
 * only for discharge files.
 */
using System;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Common;

namespace TalteVan.UI.Views.DataReview
{
    /// <summary>
    /// The summary of a finished data file, with a menu to its stations table and, for a
    /// discharge file, its stations charts. A file that can't be read asks for the desktop
    /// software instead.
    /// </summary>
    public class DataFileSummaryView : View
    {
        public DataFileSummaryView(string path, string backButton)
            : base(Lang.HH_DataFileReview_Title)
        {
            LeftSoftButton = AddChild(new Button(backButton, ButtonType.SoftLeftWithArrow, (a, b) => Navigator.PopView()));

            DataFile dataFile;
            try
            {
                dataFile = new DataFileComplete(path).GetDataFile();
            }
            catch (Exception e) when (e.IsCommonException())
            {
                // Only common exceptions are caught here. The view then shows a notice and no
                // menu, and any other exception propagates from the constructor.
                AddChild(new Label(UIConstants.DefaultScrollArea) { Text = Lang.HH_DataFileReview_UseDesktopSoftwareToViewFile });
                return;
            }

            var scrollBox = AddChild(new ScrollBox());
            var table = Reports.GetDataFileSummary(dataFile, true).ToArray();
            // Each page holds MaxNumberOfVisibleRows rows and the last page may be partial. At 8
            // rows per page, 20 rows give pages of 8, 8 and 4; an empty summary gives no page.
            for (int page = 0; page * Table.MaxNumberOfVisibleRows < table.Length; page++)
            {
                FocusManager.Add(scrollBox.AddChild<FocusablePage>(new FocusablePageWithTable(page, table.Skip(page * Table.MaxNumberOfVisibleRows).Take(Table.MaxNumberOfVisibleRows))));
            }

            Menu = new Menu(this, ButtonType.SoftRight);
            var incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.Menu);
            // Each button takes the incrementer's current position and shortcut key, and Increment
            // then moves on so the next button gets the following slot.
            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_StationsTable_Title, ButtonType.MenuButton, incrementer.ControlY, incrementer.ShortcutKey,
                (a, b) => Navigator.PushNormalView(new StationsTableView(dataFile, Lang.HH_DataFileReview_BackButton)))));
            incrementer.Increment();
            if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataReview_StationsCharts_Title, ButtonType.MenuButton, incrementer.ControlY, incrementer.ShortcutKey,
                    (a, b) => Navigator.PushNormalView(new StationsChartsView(dataFile)))));
                incrementer.Increment();
            }
        }
    }
}
