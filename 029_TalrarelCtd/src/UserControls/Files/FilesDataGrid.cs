namespace Talrarel.Ctd.UserControls.Files
{
    /// <summary>
    /// Makes the toolkit grid's selection batching public so callers can change many selected items
    /// at once.
    /// </summary>
    public class FilesDataGrid : Microsoft.Windows.Controls.DataGrid
    {
        //
        // Extends the WPF Toolkit DataGrid...
        //

        //
        // Exposes BeginUpdateSelectedItems and EndUpdateSelectedItems...
        // EndUpdateSelectedItems triggers the SelectionChanged event on the DataGrid Object...
        //

        public void BeginUpdateSelectedItems()
        {
            base.BeginUpdateSelectedItems();
        }

        /// <summary>
        /// SelectionChanged is raised once here, after the batch, instead of once for every item
        /// changed.
        /// </summary>
        public void EndUpdateSelectedItems()
        {
            base.EndUpdateSelectedItems();
        }
    }
}
