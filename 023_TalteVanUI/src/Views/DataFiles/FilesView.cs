/*
 * Lists the data files of one folder in a table showing row number, name, local creation time and
 * size in kilobytes, and lets the user open or delete a file. Each refresh discards the previous
 * table and builds a new one from a fresh directory listing, and the key handler works on the
 * array read by that same refresh. Deleting the last file also removes the folder, closes this
 * view and refreshes the folder list beneath it when that list is now on top.
 */
using System;
using System.Linq;
using System.Globalization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Configuration;
using TalteVan.UI.Views.DataReview;
using System.IO;
using Localization = TalteVan.Localization.Lang;
using ButtonType = TalteVan.UI.FormsX.ButtonType;
using System.Collections.Generic;

namespace TalteVan.UI.Views.DataFiles
{
    public class FilesView : View
    {
        readonly string _folder;
        Table _table;

        public FilesView(string folder) : base(folder)
        {
            // In UI test mode the constructor stops before storing the folder or building
            // controls, so no table or back button exists.
            if (UITesting.IsInTestMode) return;
            _folder = folder;
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            RefreshData();
            LeftSoftButton = AddChild(new Button(Localization.Lang.HH_DataFiles_FoldersBackButton, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));
        }

        public void RefreshData()
        {
            RefreshData(-1);
        }

        public void RefreshData(int selectedRow)
        {
            // Removing the old table from both focus and the child list keeps repeated refreshes
            // from stacking tables or leaving a stale focus target.
            if (_table != null)
            {
                FocusManager.Remove(_table);
                RemoveChild(_table);
            }

            var files = DataFileManager.GetFiles(_folder);

            var data = files.Select((f, index) =>
                {
                    var fileInfo = new FileInfo(DataFileManager.GetFullPath(_folder, f));
                    // Row cells are the one-based number, the file name without extension, the
                    // creation time formatted with the invariant culture, and the size rounded up
                    // to whole kilobytes: 1500 bytes gives 1.46 and shows as 2, and an empty file
                    // shows 0.
                    return new[]
                               {
                                   (index + 1).ToString(NumberFormatInfo.InvariantInfo),
                                   Path.GetFileNameWithoutExtension(f),
                                   UIUtilities.UtcToLocalTime(fileInfo.CreationTime).ToString("yyy-MM-dd HH:mm", NumberFormatInfo.InvariantInfo),
                                   Math.Ceiling(fileInfo.Length / 1024.0).ToString("F0", NumberFormatInfo.InvariantInfo) + Localization.Lang.SS_Common_Kilobyte_Abbreviation
                               };
                }).ToArray();
            FocusManager.Add(_table = AddChild(new Table(data, true, new []{"", Localization.Lang.SS_Common_Name, Localization.Lang.SS_Common_Time, Localization.Lang.SS_Common_Size})));
            // Row indices map straight into the files array of this refresh, which stays in step
            // with the table because both are rebuilt together.
            _table.TableRowKeyPressed = delegate(object sender, TableRowKeyPressedEventArgs e)
                                            {
                                                if (e.Key == KeypadKey.Select)
                                                {
                                                    // The SlowOperation scope is disposed once the
                                                    // summary view has been pushed.
                                                    using(new SlowOperation()) 
                                                        Navigator.PushNormalView(new DataFileSummaryView(DataFileManager.GetFullPath(_folder, files[e.Row]),Localization.Lang.HH_DataFiles_FilesBackButton));
                                                }
                                                else if (e.Key == KeypadKey.Backspace)
                                                {
                                                    Navigator.PushPopupView(new MessageBox(Localization.Lang.HH_DataFiles_DeleteFileConfirmation + ":\r\n" + files[e.Row],
                                                                                Localization.Lang.SS_Common_Confirmation,
                                                                                MessageBoxButtonType.Cancel,
                                                                                MessageBoxButtonType.Delete,
                                                                                delegate(object sender1, MessageBoxEventArgs e1) 
                                                                                    {
                                                                                        if (e1.ButtonType != MessageBoxButtonType.Delete) return;
                                                                                        try
                                                                                        {
                                                                                            DataFileManager.RemoveFile(_folder, files[e.Row]);
                                                                                            // While files remain, the table is rebuilt with the
                                                                                            // selection one row up, except that rows 0 and 1
                                                                                            // keep their index. Deleting row 3 selects row 2 and
                                                                                            // deleting row 1 selects row 1, which is the next
                                                                                            // file or, with only one file left, out of range, so
                                                                                            // no row is set.
                                                                                            if (DataFileManager.GetFiles(_folder).Any()) 
                                                                                                RefreshData(e.Row > 1 ? e.Row - 1 : e.Row);
                                                                                            else
                                                                                            {
                                                                                                DataFileManager.RemoveFolder(_folder);
                                                                                                Navigator.PopView();
                                                                                                // Popping may leave any view on top, so the folder
                                                                                                // list is refreshed only when the top view really is
                                                                                                // a FoldersView.
                                                                                                var foldersView = Navigator.TopView as FoldersView; //view may be changed
                                                                                                if (foldersView != null) foldersView.RefreshData();
                                                                                            }
                                                                                        }
                                                                                        catch (Exception threadException)
                                                                                        {
                                                                                            // Exceptions the common handler deals with are
                                                                                            // absorbed, and any other is rethrown from the
                                                                                            // callback.
                                                                                            if (!UIUtilities.HandleCommonException(threadException)) throw;
                                                                                        }
                                                                                    }));
                                                }
                                            };
            if (selectedRow >= 0 && selectedRow < files.Length) _table.SetSelectedRow(selectedRow);
        }
    }
}
