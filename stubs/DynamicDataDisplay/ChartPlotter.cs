// Stand-in for DynamicDataDisplay's Plotter2D, ChartPlotter and InjectedPlotter: a plotter
// with a viewport, main axes placed around the plot area, the
// default mouse navigation and context menu, and an undo provider. Graph children draw themselves.
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Plotter2D : Plotter
    {
        public Plotter2D()
        {
            Viewport = new Viewport2D(CentralGrid);
            UndoProvider = new UndoProvider();
        }

        public Viewport2D Viewport { get; private set; }

        public UndoProvider UndoProvider { get; private set; }

        public CoordinateTransform Transform
        {
            get { return Viewport.Transform; }
        }

        public DataRect Visible
        {
            get { return Viewport.Visible; }
            set { Viewport.Visible = value; }
        }

        public void FitToView()
        {
            DataRect bounds = DataRect.Empty;
            foreach (var child in Children)
            {
                var element = child as DependencyObject;
                if (element != null)
                {
                    bounds.Union(Viewport2D.GetContentBounds(element));
                }
            }
            if (!bounds.IsEmpty)
            {
                Visible = bounds;
            }
        }
    }

    public class ChartPlotter : Plotter2D
    {
        private GeneralAxis _mainHorizontalAxis;
        private GeneralAxis _mainVerticalAxis;

        public ChartPlotter()
        {
            // This stub adds no legend or keyboard navigation. DynamicDataDisplay's ChartPlotter
            // adds both.
            AxisGrid = new AxisGrid();
            Children.Add(AxisGrid);
            MainHorizontalAxis = new HorizontalAxis();
            MainVerticalAxis = new VerticalAxis();
            Children.Add(new MouseNavigation());
            DefaultContextMenu = new DefaultContextMenu();
            Children.Add(DefaultContextMenu);
        }

        public AxisGrid AxisGrid { get; private set; }

        public DefaultContextMenu DefaultContextMenu { get; private set; }

        public GeneralAxis MainHorizontalAxis
        {
            get { return _mainHorizontalAxis; }
            set
            {
                if (_mainHorizontalAxis != null) Children.Remove(_mainHorizontalAxis);
                _mainHorizontalAxis = value;
                if (value != null)
                {
                    value.Placement = AxisPlacement.Bottom;
                    Children.Add(value);
                }
            }
        }

        public GeneralAxis MainVerticalAxis
        {
            get { return _mainVerticalAxis; }
            set
            {
                if (_mainVerticalAxis != null) Children.Remove(_mainVerticalAxis);
                _mainVerticalAxis = value;
                if (value != null)
                {
                    value.Placement = AxisPlacement.Left;
                    Children.Add(value);
                }
            }
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    using System;
    /// <summary>
    /// A plotter laid over its parent plotter's plot area, with its own vertical range and the
    /// parent's horizontal range.
    /// </summary>
    public class InjectedPlotter : ChartPlotter, IPlotterElement
    {
        private Plotter _plotter;
        private double _parentMin = 0, _childMin = 0, _parentMax = 1, _childMax = 1;

        public InjectedPlotter()
        {
            MainHorizontalAxis = null;
            MainVerticalAxis = null;
            Children.RemoveAll(typeof(MouseNavigation));
            Children.Remove(DefaultContextMenu);
            Background = null;
        }

        Plotter IPlotterElement.Plotter
        {
            get { return _plotter; }
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            var parent = plotter as Plotter2D;
            if (parent != null)
            {
                parent.Viewport.PropertyChanged += (s, e) => FollowParent();
            }
        }

        /// <summary>
        /// Ties this plotter's vertical range to the parent's: parentMin lines up with childMin and
        /// parentMax with childMax, linearly in between.
        /// </summary>
        public void SetVerticalTransform(double parentMin, double childMin, double parentMax, double childMax)
        {
            _parentMin = parentMin;
            _childMin = childMin;
            _parentMax = parentMax;
            _childMax = childMax;
            FollowParent();
        }

        private void FollowParent()
        {
            var parent = _plotter as Plotter2D;
            if (parent == null || _parentMax == _parentMin)
            {
                return;
            }
            double scale = (_childMax - _childMin) / (_parentMax - _parentMin);
            double yMin = _childMin + (parent.Visible.YMin - _parentMin) * scale;
            double yMax = _childMin + (parent.Visible.YMax - _parentMin) * scale;
            Visible = new DataRect(new Point(parent.Visible.XMin, Math.Min(yMin, yMax)), new Point(parent.Visible.XMax, Math.Max(yMin, yMax)));
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            _plotter = null;
        }
    }
}
