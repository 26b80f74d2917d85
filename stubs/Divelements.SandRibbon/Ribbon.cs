// Stand-in for Divelements.SandRibbon's Ribbon:
// holds the ribbon tabs and shows the selected one.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Divelements.SandRibbon
{
    [ContentProperty("Tabs")]
    public class Ribbon : ContentControl
    {
        private readonly ObservableCollection<RibbonTab> _tabs = new ObservableCollection<RibbonTab>();

        public Ribbon()
        {
            _tabs.CollectionChanged += (s, e) =>
            {
                if (SelectedTab == null || !_tabs.Contains(SelectedTab))
                {
                    SelectedTab = _tabs.Count > 0 ? _tabs[0] : null;
                }
            };
        }

        public ObservableCollection<RibbonTab> Tabs
        {
            get { return _tabs; }
        }

        public RibbonTab SelectedTab
        {
            get { return (RibbonTab)Content; }
            set
            {
                if (Content == value) return;
                Content = value;
                var handler = SelectedTabChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedTabChanged;
    }
}
