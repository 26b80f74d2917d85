/*
 * Code-behind for a user control that displays FilesViewTabModel data.
 */
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewPanelSystemInfo : UserControlBase<FilesViewTabModel>
    {
        public FilesViewPanelSystemInfo()
        {
            this.InitializeComponent();
        }
    }
}
