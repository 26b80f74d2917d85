/*
 * Gives the display settings dialog access to the shared LabAdvViewModel.
 */
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.LabAdv.DocumentView.DisplaySettings
{
    public class DisplaySettingsDialogModel : ModelBase
    {
        public DisplaySettingsDialogModel(LabAdvViewModel labAdvViewModel)
        {
            LabAdvViewModel = labAdvViewModel;
        }

        public LabAdvViewModel LabAdvViewModel { get; private set; }
    }
}
