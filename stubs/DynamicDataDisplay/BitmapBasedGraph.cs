// Stand-in for DynamicDataDisplay's BitmapBasedGraph: a graph
// that asks its subclass for a bitmap of the visible data rectangle and shows it over the plot area.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Microsoft.Research.DynamicDataDisplay
{
    public abstract class BitmapBasedGraph : FrameworkElement, IPlotterElement
    {
        private Plotter _plotter;
        private BitmapSource _frame;

        protected BitmapBasedGraph()
        {
            IsHitTestVisible = false;
        }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        protected Viewport2D Viewport
        {
            get { var plotter = _plotter as Plotter2D; return plotter == null ? null : plotter.Viewport; }
        }

        protected abstract BitmapSource RenderFrame(DataRect visible, Rect output);

        public virtual void OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            if (Viewport != null) Viewport.PropertyChanged += ViewportChanged;
            UpdateVisualization();
        }

        public virtual void OnPlotterDetaching(Plotter plotter)
        {
            if (Viewport != null) Viewport.PropertyChanged -= ViewportChanged;
            _plotter = null;
        }

        private void ViewportChanged(object sender, EventArgs e)
        {
            UpdateVisualization();
        }

        /// <summary>
        /// Renders the frame again, on the element's dispatcher.
        /// </summary>
        protected void UpdateVisualization()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateVisualization));
                return;
            }
            var viewport = Viewport;
            if (viewport == null) return;
            var output = viewport.Output;
            // This stub renders the frame synchronously on the dispatcher thread.
            // DynamicDataDisplay's BitmapBasedGraph renders frames on a background thread.
            _frame = output.Width > 0 && output.Height > 0 ? RenderFrame(viewport.Visible, output) : null;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_frame != null)
            {
                drawingContext.DrawImage(_frame, new Rect(0, 0, _frame.PixelWidth, _frame.PixelHeight));
            }
        }
    }
}
