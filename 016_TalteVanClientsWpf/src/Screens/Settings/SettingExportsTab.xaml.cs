/*
 * Code-behind for a settings tab view typed to SettingsScreenModelEx; it only loads its XAML.
 */
using TalteVan.Clients.Wpf.Mvvm;


namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public partial class SettingsExportsTab : UserControlBase<SettingsScreenModelEx>
    {
        public SettingsExportsTab()
        {
            InitializeComponent();
        }
    }
}
