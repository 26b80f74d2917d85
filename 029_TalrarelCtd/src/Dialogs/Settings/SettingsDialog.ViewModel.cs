namespace Talrarel.Ctd.Dialogs.Settings
{
    public sealed partial class SettingsDialog
    {
        /// <summary>The constructor the container uses; it hands in the dialog's model.</summary>
        public SettingsDialog(SettingsDialogModel viewModel)
            : this()
        {
            ViewModel = viewModel;
        }
    }
}
