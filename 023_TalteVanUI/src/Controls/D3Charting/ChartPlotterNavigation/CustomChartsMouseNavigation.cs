/*
 * Turns mouse input on a chart plotter into four gestures: dragging chart content through
 * caller-supplied hooks, panning the visible data area, a Shift/Ctrl drag that selects or an Alt
 * drag that zooms (both drawn with a rectangle adorner), and wheel zoom around the cursor. Preview
 * handlers on the plotter's parent give each left press to one mode and set a flag, and later move
 * and release events act on that flag. Each mode captures the mouse when it starts and releases it
 * on the left-button release. Panning and object moves record the visible rect before and after
 * with the plotter's undo provider. Selections reach SelectionApplied in data coordinates, and a
 * click is reported as a zero-size rect.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace TalteVan.UI.Controls.D3Charting.ChartPlotterNavigation
{
    /// <summary>
    /// A navigation element that installs its handlers on the plotter's parent; each press starts
    /// at most one mode, tracked by _isMovingObjects, _isPanning and _isZoomingOrSelecting.
    /// </summary>
    public class CustomChartsMouseNavigation : NavigationBase
    {
        #region Constructors

        /// <summary>
        /// When disablePanCursor is true, panning leaves the cursor unchanged instead of switching
        /// it to the scroll-all cursor.
        /// </summary>
        public CustomChartsMouseNavigation(bool disablePanCursor)
        {
            _disablePanCursor = disablePanCursor;
        }
        #endregion

        /// <summary>
        /// Sampled when a zoom/selection drag starts, so pressing or releasing Alt later in the
        /// drag does not change it: set means the drag zooms the viewport, clear means it reports a
        /// selection.
        /// </summary>
        private bool _wasAltPressedAtStartOfMouseDrag;
        private bool _disablePanCursor;

        private AdornerLayer _adornerLayer;
        /// <summary>
        /// The layer is looked up lazily, and a null result is not cached, so the next access tries
        /// again. Hit testing is turned off so the adorner does not take mouse events away from the
        /// plotter.
        /// </summary>
        protected AdornerLayer AdornerLayer
        {
            get
            {
                if (_adornerLayer == null)
                {
                    _adornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (_adornerLayer != null)
                    {
                        _adornerLayer.IsHitTestVisible = false;
                    }
                }
                return _adornerLayer;
            }
        }
        /// <summary>
        /// Guards against adding a second adorner to the layer; RemoveSelectionAdorner clears it
        /// again.
        /// </summary>
        private bool _adornerAdded;
        private RectangleSelectionAdorner _selectionAdorner;
        /// <summary>
        /// Preview (tunnelling) handlers on the parent run before the plotter's children see the
        /// events, so this navigation gets every press, move, release and wheel turn over the
        /// chart.
        /// </summary>
        protected override void OnPlotterAttached(Plotter plotter)
        {
            base.OnPlotterAttached(plotter);
            Mouse.AddPreviewMouseDownHandler(Parent, OnMouseDown);
            Mouse.AddPreviewMouseMoveHandler(Parent, OnMouseMove);
            Mouse.AddPreviewMouseUpHandler(Parent, OnMouseUp);
            Mouse.AddPreviewMouseWheelHandler(Parent, OnMouseWheel);
        }

        /// <summary>
        /// Removes the same four handlers that OnPlotterAttached added, before the base detaches.
        /// </summary>
        protected override void OnPlotterDetaching(Plotter plotter)
        {
            Mouse.RemovePreviewMouseDownHandler(Parent, OnMouseDown);
            Mouse.RemovePreviewMouseMoveHandler(Parent, OnMouseMove);
            Mouse.RemovePreviewMouseUpHandler(Parent, OnMouseUp);
            Mouse.RemovePreviewMouseWheelHandler(Parent, OnMouseWheel);
            base.OnPlotterDetaching(plotter);
        }

        /// <summary>
        /// Events that another handler already consumed are skipped. Delta is negated, so a forward
        /// turn (positive Delta) reaches MouseWheelZoom as a negative value. Marking the event
        /// handled stops later handlers from also acting on the wheel.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Handled) return;

            var mousePos = e.GetPosition(this);
            int wheelRotationDelta = -e.Delta;
            MouseWheelZoom(mousePos, wheelRotationDelta);
            e.Handled = true;
        }

        /// <summary>
        /// When true, a selection drag draws a transparent fill and a zero-width transparent pen,
        /// so the rectangle is invisible while selection still works.
        /// </summary>
        public bool HideSelectionRectangle { get; set; }

        /// <summary>
        /// Builds the adorner from the current rectangle, which is null at the start of a drag
        /// until the first move. An Alt zoom drag keeps the adorner's own fill. A selection drag
        /// gets a translucent red fill (alpha 100 of 255) unless HideSelectionRectangle is set.
        /// When no adorner layer exists, nothing is added and _adornerAdded stays false.
        /// </summary>
        private void AddSelectionAdorner()
        {
            if (!_adornerAdded)
            {
                var adornerLayer = AdornerLayer;
                if (adornerLayer != null)
                {
                    _selectionAdorner = new RectangleSelectionAdorner(this) { Border = _zoomAndSelectionRect };
                    if (!_wasAltPressedAtStartOfMouseDrag)
                    {
                        if (!HideSelectionRectangle)
                        {
                            _selectionAdorner.Fill = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                        }
                        else
                        {
                            _selectionAdorner.Fill = Brushes.Transparent;
                            _selectionAdorner.Pen = new Pen(Brushes.Transparent, 0);
                        }
                    }
                    adornerLayer.Add(_selectionAdorner);
                    _adornerAdded = true;
                }
            }
        }

        /// <summary>
        /// Detaches the adorner and resets _adornerAdded so that the next drag can add a fresh one.
        /// </summary>
        private void RemoveSelectionAdorner()
        {
            var adornerLayer = AdornerLayer;
            if (adornerLayer != null)
            {
                adornerLayer.Remove(_selectionAdorner);
                _adornerAdded = false;
            }
        }

        /// <summary>
        /// Pushes the latest clipped rectangle to the adorner and forces it to redraw.
        /// </summary>
        private void UpdateSelectionAdorner()
        {
            _selectionAdorner.Border = _zoomAndSelectionRect;
            _selectionAdorner.InvalidateVisual();
        }

        /// <summary>
        /// Base of the wheel zoom factor: it is raised to the number of 120-unit wheel steps in
        /// MouseWheelZoom.
        /// </summary>
        private double _wheelZoomSpeed = 1.2;
        public double WheelZoomSpeed
        {
            get { return _wheelZoomSpeed; }
            set { _wheelZoomSpeed = value; }
        }

        /// <summary>
        /// Read-only views of the gesture state for derived classes that override the virtual start
        /// and stop methods.
        /// </summary>
        protected bool IsZoomingOrSelecting
        {
            get { return _isZoomingOrSelecting; }
        }

        protected bool IsPanning
        {
            get { return _isPanning; }
        }

        protected bool IsMovingObjects
        {
            get { return _isMovingObjects; }
        }

        protected Point PanningStartPointInViewport
        {
            get { return _panningStartPointInViewport; }
        }

        /// <summary>
        /// True when Shift or Control is among the held modifiers, so an extra key such as Alt does
        /// not stop it; (mods | Shift) == mods holds exactly when the Shift bit is set. It returns
        /// false whenever CheckAllowSelectionFunction is set and returns false, which blocks
        /// Shift/Ctrl selection drags but not Alt zoom drags.
        /// </summary>
        private bool IsShiftOrCtrl
        {
            get
            {
                if (CheckAllowSelectionFunction != null && !CheckAllowSelectionFunction())
                {
                    return false;
                }

                var mods = Keyboard.Modifiers;
                return (mods | ModifierKeys.Shift) == mods || (mods | ModifierKeys.Control) == mods;
            }
        }

        /// <summary>
        /// Same bit test for Alt; unlike IsShiftOrCtrl, it is not gated by
        /// CheckAllowSelectionFunction.
        /// </summary>
        private static bool IsAlt
        {
            get
            {
                var mods = Keyboard.Modifiers;
                return (mods | ModifierKeys.Alt) == mods;
            }
        }

        #region events
        public event EventHandler<SelectionAppliedEventArgs> SelectionApplied;

        /// <summary>
        /// The add-to-existing flag comes from the left or right Shift key at the moment of
        /// notification, not at the start of the drag.
        /// </summary>
        private void NotifySelectionApplied(DataRect rect, bool isClickSelect)
        {
            if (SelectionApplied != null)
            {
                var e = new SelectionAppliedEventArgs(rect, IsShiftPressed(), isClickSelect);
                SelectionApplied(this, e);
            }
        }

        /// <summary>
        /// Optional gate on selection: when it is set and returns false, Shift/Ctrl drags do not
        /// start and clicks on release are not reported.
        /// </summary>
        public Func<bool> CheckAllowSelectionFunction { get; set; }
        #endregion

        #region panning and zooming

        private bool _isZoomingOrSelecting;
        private bool _isPanning;
        /// <summary>
        /// Selection rectangle in screen coordinates, already clipped to the viewport output. It is
        /// null between drags and until the first move of a drag.
        /// </summary>
        private Rect? _zoomAndSelectionRect;
        private Point _panningStartPointInViewport;
        private Point _zoomStartPoint;
        /// <summary>
        /// Kept in screen units so that OnMouseUp can tell a click (under one pixel of movement)
        /// from a pan.
        /// </summary>
        private Point _panningStartPointInScreen;

        /// <summary>
        /// A plain left press with no modifier keys. OnMouseDown tests object moving first, so this
        /// wins only when no object claims the press.
        /// </summary>
        protected virtual bool ShouldStartPanning(MouseButtonEventArgs e)
        {
            return e.ChangedButton == MouseButton.Left &&
                    Keyboard.Modifiers == ModifierKeys.None;
        }

        /// <summary>
        /// A left press with Shift, Control or Alt held.
        /// </summary>
        protected virtual bool ShouldStartZoom(MouseButtonEventArgs e)
        {
            return e.ChangedButton == MouseButton.Left && (IsShiftOrCtrl || IsAlt);
        }

        /// <summary>
        /// The start point is stored in both screen and data coordinates. The old Visible rect is
        /// captured for undo here and paired with CaptureNewValue in StopPanning. Capturing the
        /// mouse keeps move and release events arriving when the cursor leaves the chart.
        /// </summary>
        protected virtual void StartPanning(MouseButtonEventArgs e)
        {
            _panningStartPointInScreen = e.GetPosition(this);
            _panningStartPointInViewport = _panningStartPointInScreen.ScreenToViewport(Viewport.Transform);
            Plotter2D.UndoProvider.CaptureOldValue(Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
            _isPanning = true;
            CaptureMouse();
        }

        /// <summary>
        /// A press outside the viewport's output rect starts nothing, so no adorner and no capture
        /// are created.
        /// </summary>
        protected virtual void StartZoom(MouseButtonEventArgs e)
        {
            _zoomStartPoint = e.GetPosition(this);
            var outputBounds = Viewport.Output;

            if (outputBounds.Contains(_zoomStartPoint))
            {
                _isZoomingOrSelecting = true;
                _wasAltPressedAtStartOfMouseDrag = IsAlt;
                AddSelectionAdorner();
                CaptureMouse();
            }
        }


        /// <summary>
        /// Tries the modes in a fixed order (moving objects, then panning, then zoom/selection), so
        /// at most one starts per press. The parent takes keyboard focus on every press, even when
        /// no mode starts.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ShouldStartMovingObjectsInternal(e))
            {
                StartMovingObjectsInternal(e);
            }
            else if (ShouldStartPanning(e))
            {
                StartPanning(e);
            }
            else if (ShouldStartZoom(e))
            {
                StartZoom(e);
            }
            ((IInputElement)Parent).Focus();
        }

        /// <summary>
        /// Events are ignored unless a gesture is active. Each branch also needs the left button
        /// held, so a move with the button up does nothing.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isPanning && !_isZoomingOrSelecting && !_isMovingObjects)
            {
                return;
            }

            if (_isMovingObjects && e.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.Hand;
                var panningEndPointInScreen = e.GetPosition(this);
                UpdateMovingObjects(panningEndPointInScreen);
                return;
            }

            if (_isPanning && e.LeftButton == MouseButtonState.Pressed)
            {
                // we should compare delta in viewport bounds, to compute new "pseudo center"
                // after this we should re-set Viewport's Visible rect (all other properties should be recalculated)
                var panningEndPointInViewport = e.GetPosition(this).ScreenToViewport(Viewport.Transform);
                // This keeps the data point grabbed at mouse down under the cursor. Example: a
                // start at data X 5 with the cursor now at data X 3 gives delta +2, so the visible
                // rect shifts by +2 and the cursor maps to 5 again.
                var location = Viewport.Visible.Location;
                var delta = _panningStartPointInViewport - panningEndPointInViewport;
                location = location + delta;

                // Skipping a zero delta avoids reassigning Visible and changing the cursor when
                // the mouse has not moved in data space.
                if (delta.X != 0 || delta.Y != 0)
                {
                    if (!_disablePanCursor)
                    {
                        Cursor = Cursors.ScrollAll;
                    }
                    var v = Viewport.Visible;
                    v.Location = location;
                    Viewport.Visible = v;
                }
                return;
            }

            if (_isZoomingOrSelecting && e.LeftButton == MouseButtonState.Pressed)
            {
                // Hand cursor for an Alt zoom drag, crosshair for a selection drag.
                Cursor = _wasAltPressedAtStartOfMouseDrag ? Cursors.Hand : Cursors.Cross;
                var zoomEndPoint = e.GetPosition(this);
                UpdateZoomRect(zoomEndPoint);
            }
        }

        /// <summary>
        /// Reads the physical Shift keys directly rather than Keyboard.Modifiers.
        /// </summary>
        private static bool IsShiftPressed()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// new Rect(point, point) orders the corners, so a drag in any direction gives a
        /// positive-size rect. Intersecting with Output keeps the rect inside the plot area when
        /// the cursor leaves it. Example: a start of (50,40), a cursor at (10,300) and an output
        /// 200 high give x 10..50 and y 40..200.
        /// </summary>
        private void UpdateZoomRect(Point zoomEndPoint)
        {
            var outputBounds = Viewport.Output;
            var rect = new Rect(_zoomStartPoint, zoomEndPoint);
            _zoomAndSelectionRect = Rect.Intersect(rect, outputBounds);
            UpdateSelectionAdorner();
        }

        /// <summary>
        /// A release within one pixel of the start point on both axes, during a pan or a
        /// zoom/selection drag, counts as a click. It is reported as a zero-size rect at the
        /// release point with isClickSelect true. OnParentMouseUp then ends the mode in every case.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CheckAllowSelectionFunction == null || CheckAllowSelectionFunction())
            {
                var mousePos = e.GetPosition(this);
                if ((_isPanning && Math.Abs(mousePos.X - _panningStartPointInScreen.X) < 1 && Math.Abs(mousePos.Y - _panningStartPointInScreen.Y) < 1) ||
                    (_isZoomingOrSelecting && Math.Abs(mousePos.X - _zoomStartPoint.X) < 1 && Math.Abs(mousePos.Y - _zoomStartPoint.Y) < 1))
                {
                    var point1 = mousePos.ScreenToViewport(Viewport.Transform);
                    var point2 = mousePos.ScreenToViewport(Viewport.Transform);
                    var rect = new Rect(point1, point2);
                    NotifySelectionApplied(rect, true);
                }
            }
            OnParentMouseUp(e);
        }

        /// <summary>
        /// Only a left-button release ends a mode, and only the first active one in the same order
        /// as OnMouseDown. Each flag is cleared before its stop method runs, so overrides see the
        /// gesture as already over.
        /// </summary>
        protected virtual void OnParentMouseUp(MouseButtonEventArgs e)
        {
            if (_isMovingObjects && e.ChangedButton == MouseButton.Left)
            {
                _isMovingObjects = false;
                StopMovingObjectsInternal(e);
            }
            else if (_isPanning && e.ChangedButton == MouseButton.Left)
            {
                _isPanning = false;
                StopPanning(e);
            }
            else if (_isZoomingOrSelecting && e.ChangedButton == MouseButton.Left)
            {
                _isZoomingOrSelecting = false;
                StopZooming();
            }
        }

        protected virtual void StopZooming()
        {
            // Capture and adorner are released here whether or not a rect exists, so a click with
            // no move also cleans up.
            if (_zoomAndSelectionRect != null)
            {
                // The clipped screen corners are converted to data coordinates, and the Rect
                // constructor orders them again after the conversion.
                var dataPoint1 = _zoomAndSelectionRect.Value.TopLeft.ScreenToViewport(Viewport.Transform);
                var dataPoint2 = _zoomAndSelectionRect.Value.BottomRight.ScreenToViewport(Viewport.Transform);
                var dataRectVisible = new Rect(dataPoint1, dataPoint2);

                // An Alt drag sets the view to the dragged area. A plain drag reports the area as
                // a selection, but only when the two converted corners differ.
                if (!_wasAltPressedAtStartOfMouseDrag)
                {
                    if (dataPoint1 != dataPoint2)
                    {
                        NotifySelectionApplied(dataRectVisible, false);
                    }
                }
                else
                {
                    Viewport.Visible = dataRectVisible;
                }

                // Cleared so that the next drag does not start with a leftover rectangle.
                _zoomAndSelectionRect = null;
            }
            ReleaseMouseCapture();
            RemoveSelectionAdorner();
            this.ClearValue(CursorProperty);
        }

        /// <summary>
        /// Records the final Visible rect as the undo entry's new value, gives focus back to the
        /// plotter and restores the cursor inherited from the plotter.
        /// </summary>
        protected virtual void StopPanning(MouseButtonEventArgs e)
        {
            Plotter2D.UndoProvider.CaptureNewValue(Plotter2D.Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
            Plotter2D.Focus();

            ReleaseMouseCapture();
            this.ClearValue(CursorProperty); // reset to the default value inherited from plotter
        }

        /// <summary>
        /// If focus leaves during a drag, the adorner is removed and the mouse capture is released.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (_isZoomingOrSelecting)
            {
                RemoveSelectionAdorner();
            }
            ReleaseMouseCapture();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Zooms around the data point under the cursor with factor = WheelZoomSpeed^(|delta|/120),
        /// inverted when delta is negative. With the default 1.2, a forward notch (Delta 120,
        /// passed in as −120) gives 1.2, inverted to about 0.833. A backward notch gives 1.2, and
        /// Delta 240 gives 1.44, inverted to about 0.694.
        /// </summary>
        private void MouseWheelZoom(Point mousePos, int wheelRotationDelta)
        {
            var point = mousePos.ScreenToViewport(Viewport.Transform);
            var zoomFactor = Math.Abs(wheelRotationDelta / 120.0);
            zoomFactor = Math.Pow(WheelZoomSpeed, zoomFactor);
            if (wheelRotationDelta < 0)
            {
                zoomFactor = 1 / zoomFactor;
            }
            Viewport.Visible = Viewport.Visible.Zoom(point, zoomFactor);
        }

        #endregion
        /// <summary>
        /// Caller-supplied hooks for dragging chart content. StartMovingObjects gets the press
        /// position and returns true to claim the drag. UpdateMovingObjects gets each position
        /// while the left button is held. EndMovingObjects gets the release position.
        /// </summary>
        public Func<Point, bool> StartMovingObjects { get; set; }
        public Action<Point> UpdateMovingObjects { get; set; }
        public Action<Point> EndMovingObjects { get; set; }

        private bool _isMovingObjects;
        /// <summary>
        /// Object moving is considered only for a plain left press and only when both the start and
        /// end hooks are set; the start hook then decides by position.
        /// </summary>
        public bool ShouldStartMovingObjectsInternal(MouseButtonEventArgs eventArgs)
        {
            if (eventArgs.ChangedButton != MouseButton.Left || Keyboard.Modifiers != ModifierKeys.None)
            {
                return false;
            }

            if (StartMovingObjects == null || EndMovingObjects == null)
            {
                return false;
            }

            return StartMovingObjects(eventArgs.GetPosition(this));
        }

        /// <summary>
        /// As with panning, the visible rect is captured for undo here and its new value is
        /// recorded on release.
        /// </summary>
        protected virtual void StartMovingObjectsInternal(MouseButtonEventArgs e)
        {
            Plotter2D.UndoProvider.CaptureOldValue(Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
            _isMovingObjects = true;
            CaptureMouse();
        }

        /// <summary>
        /// The end hook is called last, after the capture is released and the cursor is reset.
        /// </summary>
        protected virtual void StopMovingObjectsInternal(MouseButtonEventArgs e)
        {
            Plotter2D.UndoProvider.CaptureNewValue(Plotter2D.Viewport, Viewport2D.VisibleProperty, Viewport.Visible);
            Plotter2D.Focus();

            ReleaseMouseCapture();
            this.ClearValue(CursorProperty); // reset to the default value inherited from plotter
            EndMovingObjects(e.GetPosition(this));
        }
    }

    /// <summary>
    /// Payload of SelectionApplied: the area in data coordinates, whether Shift was held (add to
    /// the existing selection), and whether the area came from a click rather than a drag.
    /// </summary>
    public class SelectionAppliedEventArgs : EventArgs
    {
        public DataRect SelectedArea { get; private set; }
        public bool AddToExistingSelection { get; private set; }
        public bool IsClickSelect { get; private set; }

        public SelectionAppliedEventArgs(DataRect selectedArea, bool addToExistingSelection, bool isClickSelect)
        {
            SelectedArea = selectedArea;
            AddToExistingSelection = addToExistingSelection;
            IsClickSelect = isClickSelect;
        }
    }
}
