using System.Windows.Controls;
using Divelements.SandRibbon;

namespace Talrarel.Ctd
{
    public sealed partial class MainWindow
    {
        /// <summary>Picking a page by its tab brings up the ribbon tab of the same index.</summary>
        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != _tabControl || _tabControl.SelectedIndex < 0 || _tabControl.SelectedIndex >= _ribbon.Tabs.Count)
                return;
            var tab = _ribbon.Tabs[_tabControl.SelectedIndex];
            if (_ribbon.SelectedTab != tab)
                _ribbon.SelectedTab = tab;
        }
    }
}
