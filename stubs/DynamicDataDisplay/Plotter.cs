// Stand-in for DynamicDataDisplay's Plotter family: a plain
// WPF host whose Children (graphs, axes, navigation) are kept and, when they are elements, laid
// over one another. Rendering beyond that is left to the children.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Microsoft.Research.DynamicDataDisplay
{
    public interface IPlotterElement
    {
        void OnPlotterAttached(Plotter plotter);
        void OnPlotterDetaching(Plotter plotter);
        Plotter Plotter { get; }
    }

    public sealed class PlotterChildrenCollection : ObservableCollection<IPlotterElement>
    {
        public void RemoveAll(Type type)
        {
            foreach (var item in this.Where(type.IsInstanceOfType).ToList())
            {
                Remove(item);
            }
        }

        public void RemoveAll<T>()
        {
            RemoveAll(typeof(T));
        }
    }

    [ContentProperty("Children")]
    public class Plotter : ContentControl
    {
        private readonly DockPanel _layout = new DockPanel { LastChildFill = true };
        private readonly StackPanel _leftPanel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel _rightPanel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel _bottomPanel = new StackPanel();

        public Plotter()
        {
            CentralGrid = new Grid { ClipToBounds = true };
            DockPanel.SetDock(_bottomPanel, Dock.Bottom);
            DockPanel.SetDock(_leftPanel, Dock.Left);
            DockPanel.SetDock(_rightPanel, Dock.Right);
            _layout.Children.Add(_bottomPanel);
            _layout.Children.Add(_leftPanel);
            _layout.Children.Add(_rightPanel);
            _layout.Children.Add(CentralGrid);
            Content = _layout;
            Children = new PlotterChildrenCollection();
            Children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                {
                    foreach (IPlotterElement item in e.OldItems)
                    {
                        item.OnPlotterDetaching(this);
                        if (item is UIElement element) RemoveVisual(element);
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (IPlotterElement item in e.NewItems)
                    {
                        if (item is UIElement element) AddVisual(element);
                        item.OnPlotterAttached(this);
                    }
                }
            };
        }

        public PlotterChildrenCollection Children { get; private set; }

        /// <summary>
        /// The plot area, where graphs and navigation lie over one another.
        /// </summary>
        public Grid CentralGrid { get; private set; }

        private Panel PanelFor(UIElement element)
        {
            var axis = element as Charts.GeneralAxis;
            if (axis == null) return CentralGrid;
            switch (axis.Placement)
            {
                case Charts.AxisPlacement.Right: return _rightPanel;
                case Charts.AxisPlacement.Bottom:
                // Top axes go into the bottom panel in this stub, below the plot area.
                // DynamicDataDisplay's Plotter keeps a separate top panel above the plot area for
                // them.
                case Charts.AxisPlacement.Top: return _bottomPanel;
                default: return _leftPanel;
            }
        }

        private void AddVisual(UIElement element)
        {
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(element) as Panel;
            if (parent != null) parent.Children.Remove(element);
            PanelFor(element).Children.Add(element);
        }

        private void RemoveVisual(UIElement element)
        {
            var parent = System.Windows.Media.VisualTreeHelper.GetParent(element) as Panel;
            if (parent != null) parent.Children.Remove(element);
        }
    }
}
