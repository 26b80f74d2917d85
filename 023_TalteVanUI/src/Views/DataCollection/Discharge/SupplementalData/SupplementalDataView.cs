/*
 * Lists the open data file's supplemental records in a table, and lets the user add, edit and
 * delete them. RefreshData rebuilds the whole table from the data file each time it is called. It
 * is also handed to SupplementalDataRecordView as a callback, so the list is rebuilt after a
 * record is added or edited. Deleting asks for confirmation, removes the record, saves the data
 * file at once, and rebuilds the table with a neighbouring record selected.
 */
using System;
using System.Collections.Generic;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;

namespace TalteVan.UI.Views.DataCollection.Discharge.SupplementalData
{
    public class SupplementalDataView : View
    {
        private Table _table;

        public SupplementalDataView() : base(Lang.HH_DataCollection_SupplementalData_Title)
        {
            // In UI test mode no table or buttons are created.
            if (UITesting.IsInTestMode) return;
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            RefreshData();

            LeftSoftButton = AddChild(new Button(Lang.HH_DataCollection_BackButton, ButtonType.SoftLeftWithArrow, (a, b) => Navigator.PopView()));
            RightSoftButton = AddChild(new Button(Lang.SS_Common_Add, ButtonType.SoftRight, (a, b) => Navigator.PushPopupView(new SupplementalDataRecordView(null, RefreshData))));
        }

        public void RefreshData()
        {
            // Rebuilds the table with no row chosen, so the table keeps its default selection.
            RefreshData(null);
        }

        public void RefreshData(SupplementalDataRecord selectedRecord)
        {
            // The old table is removed from focus handling and from the children before a new one
            // is built, so only one table is present at a time.
            if (_table != null)
            {
                FocusManager.Remove(_table);
                RemoveChild(_table);
            }

            var rows = new List<string[]>();
            // The headers come from the same validation rules that format each cell below, in the
            // same column order as the row arrays.
            var titles = new[] {Lang.SS_Common_Time, SupplementalDataRecordValidation.GaugeHeight.Name, SupplementalDataRecordValidation.RatedDischarge.Name, SupplementalDataRecordValidation.Temperature.Name, SupplementalDataRecordValidation.Salinity.Name, SupplementalDataRecordValidation.Comment.Name};
            var selectedIndex = -1;
            foreach (var data in AppContext.DataCollectionModel.DataFile.SupplementalData)
            {
                // The record is matched by reference. For example, if it is the third record,
                // rows.Count is 2 before it is added, so selectedIndex becomes 2.
                if (ReferenceEquals(data, selectedRecord)) selectedIndex = rows.Count;
                rows.Add(
                    new[] 
                    {
                        UIUtilities.UtcToLocalTime(data.Time).ToString("HH:mm"),
                        SupplementalDataRecordValidation.GaugeHeight.ConvertToDisplayUnitAndFormat(data.GaugeHeight),
                        SupplementalDataRecordValidation.RatedDischarge.ConvertToDisplayUnitAndFormat(data.RatedDischarge),
                        SupplementalDataRecordValidation.Temperature.ConvertToDisplayUnitAndFormat(data.Temperature),
                        SupplementalDataRecordValidation.Salinity.ConvertToDisplayUnitAndFormat(data.Salinity),
                        data.Comment
                    });
            }
            // Rows are built in list order, so a table row index equals the index in
            // SupplementalData. The key handlers below rely on this to find the record.
            FocusManager.Add(_table = AddChild(new Table(rows.ToArray(), true, titles)
            {
                TableRowKeyPressed = (sender, e) =>
                                       {
                                           // UpArrowLeft opens the record in the editor, and
                                           // Backspace asks before deleting it.
                                           if (e.Key == KeypadKey.UpArrowLeft)
                                           {
                                               Navigator.PushNormalView(new SupplementalDataRecordView(AppContext.DataCollectionModel.DataFile.SupplementalData[e.Row], RefreshData));
                                           }
                                           else if (e.Key == KeypadKey.Backspace)
                                           {
                                               Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_SupplementalData_DeleteConfirmation, Lang.SS_Common_Confirmation, MessageBoxButtonType.Yes, MessageBoxButtonType.NoSelected, (sender1, e1) =>
                                                                                                                                                                                                   {
                                                                                                                                                                                                       // Only a Yes result removes the record; any other
                                                                                                                                                                                                       // button does nothing.
                                                                                                                                                                                                       if (e1.ButtonType != MessageBoxButtonType.Yes) return;
                                                                                                                                                                                                       AppContext.DataCollectionModel.DataFile.SupplementalData.Remove(AppContext.DataCollectionModel.DataFile.SupplementalData[e.Row]);
                                                                                                                                                                                                       // The change is written to the data file right away,
                                                                                                                                                                                                       // not when the view closes.
                                                                                                                                                                                                       AppContext.DataCollectionModel.DataFileSave();
                                                                                                                                                                                                       // After a delete, the selection goes to the record
                                                                                                                                                                                                       // before the deleted one if there is one. Otherwise
                                                                                                                                                                                                       // it goes to the record that moved into its place,
                                                                                                                                                                                                       // and otherwise to nothing. For example, deleting
                                                                                                                                                                                                       // row 0 of three selects the new row 0, and deleting
                                                                                                                                                                                                       // the only record selects nothing.
                                                                                                                                                                                                       RefreshData(e.Row > 0 ? AppContext.DataCollectionModel.DataFile.SupplementalData[e.Row - 1] : e.Row < AppContext.DataCollectionModel.DataFile.SupplementalData.Count ? AppContext.DataCollectionModel.DataFile.SupplementalData[e.Row] : null);
                                                                                                                                                                                                   }));
                                           }
                                       }
            }));
            // An index of -1 means the record was not found, and the table's default selection is
            // kept.
            if (selectedIndex >= 0) _table.SetSelectedRow(selectedIndex);
        }
    }
}
