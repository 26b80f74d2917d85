// Stand-in for DynamicDataDisplay's navigation elements: the
// navigation base with its viewport, the default mouse navigation (wheel zoom, drag pan), the
// default context menu, the selection adorner and the undo provider.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Keeps the values of changed properties so a change can be undone.
    /// </summary>
    public sealed class UndoProvider
    {
        private readonly Stack<Tuple<DependencyObject, DependencyProperty, object>> _undoStack = new Stack<Tuple<DependencyObject, DependencyProperty, object>>();
        private Tuple<DependencyObject, DependencyProperty, object> _pending;

        public void CaptureOldValue(DependencyObject target, DependencyProperty property, object oldValue)
        {
            _pending = Tuple.Create(target, property, oldValue);
        }

        public void CaptureNewValue(DependencyObject target, DependencyProperty property, object newValue)
        {
            if (_pending != null && _pending.Item1 == target && _pending.Item2 == property && !Equals(_pending.Item3, newValue))
            {
                _undoStack.Push(_pending);
            }
            _pending = null;
        }

        public bool CanUndo
        {
            get { return _undoStack.Count > 0; }
        }

        public void Undo()
        {
            if (_undoStack.Count == 0) return;
            var entry = _undoStack.Pop();
            entry.Item1.SetValue(entry.Item2, entry.Item3);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public abstract class NavigationBase : ContentControl, IPlotterElement
    {
        private Plotter _plotter;

        protected NavigationBase()
        {
            Background = Brushes.Transparent;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        protected Plotter2D Plotter2D
        {
            get { return _plotter as Plotter2D; }
        }

        protected Viewport2D Viewport
        {
            get { return Plotter2D == null ? null : Plotter2D.Viewport; }
        }

        protected virtual void OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
        }

        protected virtual void OnPlotterDetaching(Plotter plotter)
        {
            _plotter = null;
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            OnPlotterAttached(plotter);
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            OnPlotterDetaching(plotter);
        }
    }

    /// <summary>
    /// Wheel zooms around the mouse; a left drag pans.
    /// </summary>
    public class MouseNavigation : NavigationBase
    {
        private Point? _panStart;

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Viewport == null || e.Handled) return;
            var point = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            Viewport.Visible = Viewport.Visible.Zoom(point, e.Delta > 0 ? 1 / 1.2 : 1.2);
            e.Handled = true;
        }

        /// <summary>
        /// Every left drag pans in this stub, and there is no zoom to a dragged rectangle;
        /// DynamicDataDisplay's MouseNavigation does that zoom when a modifier key is held during
        /// the drag and draws the rectangle with RectangleSelectionAdorner.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Viewport == null) return;
            _panStart = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            Plotter2D.UndoProvider.CaptureOldValue(Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_panStart == null || Viewport == null) return;
            var current = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            var visible = Viewport.Visible;
            visible.Location = visible.Location + (_panStart.Value - current);
            Viewport.Visible = visible;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_panStart == null) return;
            _panStart = null;
            ReleaseMouseCapture();
            if (Viewport != null) Plotter2D.UndoProvider.CaptureNewValue(Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
        }
    }

    /// <summary>
    /// The plotter's context menu: fit to view, copy screenshot, save screenshot, quick help; the
    /// items can be replaced through StaticMenuItems.
    /// </summary>
    public class DefaultContextMenu : IPlotterElement
    {
        private Plotter _plotter;
        private readonly ContextMenu _menu = new ContextMenu();

        public DefaultContextMenu()
        {
            StaticMenuItems = new ObservableCollection<object>();
            StaticMenuItems.CollectionChanged += (s, e) => Rebuild();
            var fitToView = new MenuItem { Header = "Fit to view" };
            fitToView.Click += (s, e) => { var p = _plotter as Plotter2D; if (p != null) p.FitToView(); };
            var copyScreenshot = new MenuItem { Header = "Copy screenshot" };
            copyScreenshot.Click += (s, e) => { var image = Screenshot(); if (image != null) Clipboard.SetImage(image); };
            var saveScreenshot = new MenuItem { Header = "Save screenshot" };
            saveScreenshot.Click += (s, e) => SaveScreenshot();
            // Quick help gets no Click handler in this stub, so choosing it does nothing; in
            // DynamicDataDisplay it opens a help window.
            var quickHelp = new MenuItem { Header = "Quick help" };
            StaticMenuItems.Add(fitToView);
            StaticMenuItems.Add(copyScreenshot);
            StaticMenuItems.Add(saveScreenshot);
            StaticMenuItems.Add(quickHelp);
        }

        public ObservableCollection<object> StaticMenuItems { get; private set; }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        public void OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            plotter.ContextMenu = _menu;
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            if (plotter.ContextMenu == _menu) plotter.ContextMenu = null;
            _plotter = null;
        }

        private void Rebuild()
        {
            _menu.Items.Clear();
            foreach (var item in StaticMenuItems)
            {
                _menu.Items.Add(item);
            }
        }

        private BitmapSource Screenshot()
        {
            if (_plotter == null || _plotter.ActualWidth < 1 || _plotter.ActualHeight < 1) return null;
            var bitmap = new RenderTargetBitmap((int)_plotter.ActualWidth, (int)_plotter.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(_plotter);
            return bitmap;
        }

        private void SaveScreenshot()
        {
            var image = Screenshot();
            if (image == null) return;
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "PNG|*.png", DefaultExt = ".png" };
            if (dialog.ShowDialog() != true) return;
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = File.Create(dialog.FileName))
            {
                encoder.Save(stream);
            }
        }
    }

    /// <summary>
    /// Draws the selection or zoom rectangle over an element.
    /// </summary>
    public class RectangleSelectionAdorner : Adorner
    {
        private Rect? _border;

        public RectangleSelectionAdorner(UIElement element)
            : base(element)
        {
            Fill = new SolidColorBrush(Color.FromArgb(60, 100, 100, 100));
            Pen = new Pen(Brushes.Black, 1);
            IsHitTestVisible = false;
        }

        public Brush Fill { get; set; }

        public Pen Pen { get; set; }

        public Rect? Border
        {
            get { return _border; }
            set
            {
                _border = value;
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_border.HasValue)
            {
                drawingContext.DrawRectangle(Fill, Pen, _border.Value);
            }
        }
    }
}
