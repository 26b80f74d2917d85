/*
 * Handles the clicks on a context menu for a file row. Each handler takes the FileModel from the
 * clicked item's DataContext and sends a change for that file's Id to the CtdFileManager reached
 * through FileModel.FilesListModel. Changes to cast type 1 or 2 are made only after the user
 * confirms a dialog.
 */
namespace Talrarel.Ctd.CommonControls.FileDataGridControls
{
    using System.Windows;
    using System.Windows.Controls;
    using Talrarel.Ctd.SharedModels.Files;

    public partial class FileContextMenu : ContextMenu
    {
        public FileContextMenu()
        {
            InitializeComponent();
        }

        private void RemoveManualLocation(object sender, RoutedEventArgs e)
        {
            // This cast throws InvalidCastException unless the handler is attached to a MenuItem.
            // The next cast likewise requires that the item's DataContext be a FileModel.
            var menuItem = (MenuItem)sender;
            var fileModel = (FileModel)menuItem.DataContext;
            // Passes null for all three location values of this file.
            fileModel.FilesListModel.CtdFileManager.UpdateFileUserSpecifiedLocation(fileModel.Id, null, null, null);
        }

        private void ChangeToCastMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Returns here and leaves the cast type unchanged unless the user picks OK.
            if (!ShowCastTypeChangeWarning())
            {
                return;
            }

            var menuItem = (MenuItem)sender;
            var fileModel = (FileModel)menuItem.DataContext;
            fileModel.FilesListModel.CtdFileManager.UpdateFileCastType(fileModel.Id, 1);

        }

        private void ChangeToSpotSampleMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (!ShowCastTypeChangeWarning())
            {
                return;
            }

            var menuItem = (MenuItem)sender;
            var fileModel = (FileModel)menuItem.DataContext;
            fileModel.FilesListModel.CtdFileManager.UpdateFileCastType(fileModel.Id, 2);
        }

        private void ChangeToInvalidMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Unlike the two handlers above, this change is made without asking for confirmation.
            var menuItem = (MenuItem)sender;
            var fileModel = (FileModel)menuItem.DataContext;
            fileModel.FilesListModel.CtdFileManager.UpdateFileCastType(fileModel.Id, 3);
        }

        private void UpdateIsFileMarkedAsDeleted(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var fileModel = (FileModel)menuItem.DataContext;
            // Forwards the value that IsMarkedAsDeleted already holds on the model; this handler
            // does not change that value.
            fileModel.FilesListModel.CtdFileManager.UpdateFileIsMarkedAsDeleted(fileModel.Id, fileModel.IsMarkedAsDeleted);
        }

        private bool ShowCastTypeChangeWarning()
        {
            // Returns true only for OK, which is also the default button. The dialog is owned by
            // the window that contains this menu.
            return MessageBoxResult.OK == MessageBox.Show(Window.GetWindow(this),
                                                          Globals.Localization.Lang.Common_CastTypeChangeMessage,
                                                          "CastAway™-CTD",
                                                          MessageBoxButton.OKCancel,
                                                          MessageBoxImage.Question,
                                                          MessageBoxResult.OK);
        }
    }
}
