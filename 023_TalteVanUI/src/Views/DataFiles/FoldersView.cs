/*
 * Lists the data file folders in a table, with a row number, the folder name and its file count
 * for each, and rebuilds that table whenever the folder set may have changed. Select pushes a view
 * of the folder's files. Backspace shows a confirmation box whose Delete button removes the folder
 * and refreshes the list.
 */
using System;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Localization;
using TalteVan.UI.FormsX;

namespace TalteVan.UI.Views.DataFiles
{
    /// <summary>
    /// The folders of the data files; the select key opens a folder's files, backspace deletes
    /// the folder after a confirmation.
    /// </summary>
    public class FoldersView : View
    {
        private Table _table;

        public FoldersView() : base(Lang.HH_DataFiles_Title_SelectFolder)
        {
            // In test mode, neither the table nor the back button is created.
            if (UITesting.IsInTestMode) return;
            RefreshData();
            LeftSoftButton = AddChild(new Button(Lang.HH_Home_BackButton, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));
        }

        public void RefreshData()
        {
            // The old table is taken out of focus handling and out of the children before a new
            // one is added, so repeated refreshes leave a single table.
            if (_table != null)
            {
                FocusManager.Remove(_table);
                RemoveChild(_table);
            }

            var folders = DataFileManager.GetFolders();
            // Row numbers start at 1, so the third folder shows as "3".
            var data = folders.Select((f, index) => new[] { (index + 1).ToString(NumberFormatInfo.InvariantInfo), f, DataFileManager.GetFiles(f).Length.ToString(NumberFormatInfo.InvariantInfo) }).ToArray();
            FocusManager.Add(_table = AddChild(new Table(data, true, new[] { "", Lang.SS_Common_Name, Lang.HH_DataFiles_Title })));
            _table.TableRowKeyPressed = delegate(object sender, TableRowKeyPressedEventArgs e)
            {
                if (e.Key == KeypadKey.Select)
                {
                    // e.Row indexes the folders array read by this refresh, and that array matches
                    // the rows shown.
                    Navigator.PushNormalView(new FilesView(folders[e.Row]));
                }
                else if (e.Key == KeypadKey.Backspace)
                {
                    Navigator.PushPopupView(new MessageBox(Lang.HH_DataFiles_DeleteFolderConfirmation + ":\r\n" + folders[e.Row], Lang.SS_Common_Confirmation,
                        MessageBoxButtonType.Cancel, MessageBoxButtonType.Delete,
                        delegate(object sender1, MessageBoxEventArgs e1)
                        {
                            if (e1.ButtonType != MessageBoxButtonType.Delete) return;
                            try
                            {
                                DataFileManager.RemoveFolder(folders[e.Row]);
                                RefreshData();
                            }
                            catch (Exception exception)
                            {
                                // Exceptions the common handler does not accept are rethrown.
                                if (!UIUtilities.HandleCommonException(exception)) throw;
                            }
                        }));
                }
            };
        }
    }
}
