namespace Talrarel.Ctd.Dialogs.Import
{
    public sealed partial class ImportDialog
    {
        /// <summary>The constructor the container uses; it hands in the dialog's model.</summary>
        public ImportDialog(ImportDialogModel viewModel)
            : this()
        {
            ViewModel = viewModel;
        }
    }
}
