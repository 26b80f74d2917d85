namespace Talrarel.Ctd.Dialogs.DataBackup
{
    public sealed partial class DataBackupDialog
    {
        /// <summary>The constructor the container uses; it hands in the dialog's model.</summary>
        public DataBackupDialog(DataBackupDialogModel viewModel)
            : this()
        {
            ViewModel = viewModel;
        }
    }
}
