/*
 * Code-behind for the moving-boat settings tab; it only loads its markup.
 */
using TalteVan.Clients.Wpf.Mvvm;

namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public partial class SettingsMovingBoatTab : UserControlBase<SettingsScreenModelEx>
    {
        public SettingsMovingBoatTab()
        {
            InitializeComponent();
        }
    }
}
