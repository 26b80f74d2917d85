/*
 * Replaces a chart's mouse handling. The wheel zooms the visible rectangle around the pointer. A
 * left-button drag pans, or draws a selection rectangle when Ctrl or Shift was held at the press.
 * On release, a click (under 3 pixels of travel) or a selecting drag is reported through
 * SelectionApplied with the area in viewport coordinates. _dragStart is non-null only between
 * press and release, and both the move and render code test it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Talrarel.Ctd.UserControls.ChartPlotterNavigation
{
    /// <summary>
    /// Mouse navigation of the map and the charts: the wheel zooms around the mouse, a left drag
    /// pans, a click or a drag with Ctrl selects (Shift adds to the selection), reported by
    /// SelectionApplied.
    /// </summary>
    public sealed class CustomChartsMouseNavigation : NavigationBase
    {
        private Point? _dragStart;
        private Point _dragCurrent;
        private bool _isSelecting;

        public CustomChartsMouseNavigation()
        {
            // Each wheel step scales the visible area by this factor, or by its inverse.
            WheelZoomSpeed = 1.2;
        }

        public double WheelZoomSpeed { get; set; }

        public event EventHandler<SelectionAppliedEventArgs> SelectionApplied;

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Does nothing when another handler has already taken the wheel event.
            if (Viewport == null || e.Handled) return;
            var point = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
            // Positive Delta zooms with ratio 1/WheelZoomSpeed and negative Delta with
            // WheelZoomSpeed, both centred on the data point under the mouse.
            Viewport.Visible = Viewport.Visible.Zoom(point, e.Delta > 0 ? 1 / WheelZoomSpeed : WheelZoomSpeed);
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Viewport == null) return;
            _dragStart = _dragCurrent = e.GetPosition(this);
            // The mode is fixed at the press, so pressing or releasing a key during the drag does
            // not switch between panning and selecting.
            _isSelecting = (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0;
            // Capture keeps move and release events arriving after the pointer leaves the control.
            CaptureMouse();
            Focus();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null || Viewport == null) return;
            var current = e.GetPosition(this);
            if (!_isSelecting)
            {
                var visible = Viewport.Visible;
                // Shifts the visible rectangle by the data-space distance from the last pointer
                // position to the new one, so the content follows the pointer. Both points use the
                // current transform, which changes as the view moves.
                visible.Location = visible.Location + (_dragCurrent.ScreenToViewport(Viewport.Transform) - current.ScreenToViewport(Viewport.Transform));
                Viewport.Visible = visible;
            }
            // Updated after panning so the next move measures from here. While selecting, this is
            // the rectangle's second corner.
            _dragCurrent = current;
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_dragStart == null) return;
            var start = _dragStart.Value;
            // Cleared first, so later moves without a new press neither pan nor draw.
            _dragStart = null;
            ReleaseMouseCapture();
            InvalidateVisual();
            if (Viewport == null) return;

            var end = e.GetPosition(this);
            // Less than 3 pixels of travel counts as a click in either mode. A drag that panned
            // reports nothing.
            bool isClick = (end - start).Length < 3;
            if (!isClick && !_isSelecting) return;
            // Spans the press and release points. For a click it is a near-empty area at the press
            // point.
            var area = new DataRect(start.ScreenToViewport(Viewport.Transform), end.ScreenToViewport(Viewport.Transform));
            var handler = SelectionApplied;
            // Shift is read at release, not at the press, to mark the selection as additive.
            if (handler != null)
                handler(this, new SelectionAppliedEventArgs(area, (Keyboard.Modifiers & ModifierKeys.Shift) != 0, isClick));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Drawn in screen coordinates from the press point to the current pointer, only during
            // a selecting drag. InvalidateVisual in move and release redraws or clears it.
            if (_dragStart != null && _isSelecting)
                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(40, 0, 0, 255)), new Pen(Brushes.Blue, 1), new Rect(_dragStart.Value, _dragCurrent));
        }
    }
}
