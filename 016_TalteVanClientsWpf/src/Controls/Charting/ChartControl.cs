/*
 * Draws a chart held by a ChartModel taken from the DataContext, and turns mouse and keyboard
 * input into changes of that model's axis ranges. Layers for the left and right vertical axes are
 * rendered into two bitmap buffers on a background task. OnRender stretches the last finished
 * bitmaps into the data area, then draws the frame and frame elements on top. Model property
 * changes either repaint the control or, for an axis configuration, pass the new configuration to
 * the matching buffer and start the background redraw loop. Pan and zoom compute new ranges and
 * pass them to SetRanges, turning off autoscaling for each axis they change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TalteVan.Clients.Wpf.Screens.Scaling;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Globals;
using ChartVisibility = TalteVan.Framework.UI.Charting.Visibility;

namespace TalteVan.Clients.Wpf.Controls.Charting {

	/// <summary>
	/// ViewModel is null until the DataContext is a ChartModel, and every render and input path
	/// checks for that before using it.
	/// </summary>
	public class ChartControl: FrameworkElement, IChart {
		/// <summary>
		/// If either dimension is below 5 units, OnRender draws nothing, not even the background.
		/// </summary>
		private const int MinWidthHeight = 5;
		/// <summary>
		/// True while a background redraw loop is running; VerticalAxesContextChanged starts a loop
		/// only when this is false, and the loop's finally clears it.
		/// </summary>
		private bool _axisRenderPending;
		/// <summary>
		/// Each buffer holds one vertical axis's current configuration and its last finished
		/// rendering; the background loop redraws a buffer while its RedrawNeeded is set.
		/// </summary>
		private readonly ChartVerticalAxisConfigurationAndBitmap _leftAxisBuffer = new ChartVerticalAxisConfigurationAndBitmap();
		private readonly ChartVerticalAxisConfigurationAndBitmap _rightAxisBuffer = new ChartVerticalAxisConfigurationAndBitmap();

		/// <summary>
		/// Returns a new array on each call, left buffer before right; OnRender reverses it to
		/// choose the draw order.
		/// </summary>
		private ChartVerticalAxisConfigurationAndBitmap[] GetVerticalAxesBuffers() {
			return new[] { _leftAxisBuffer, _rightAxisBuffer };
		}
		/// <summary>
		/// Resize throttling state, used only when EnableDelayedResizeOnAllCharts is on: whether a
		/// call is already waiting, the time of the latest size event, and how long events must
		/// stop before the size is applied.
		/// </summary>
		private bool _renderSizeChangedUpdatePending;
		private DateTime _renderSizeChangedLastEventTime = DateTime.UtcNow;
		private readonly TimeSpan _renderSizeChangedProcessEventTimeout = TimeSpan.FromMilliseconds( 100 );

		/// <summary>
		/// Set only in DataContextChanged; it stays null when the DataContext is not a ChartModel.
		/// </summary>
		public ChartModel ViewModel { get; private set; }

		public ChartControl() {
			Focusable = true;
			SnapsToDevicePixels = true;
			TextOptions.SetTextFormattingMode( this, TextFormattingMode.Display );
			// With Ctrl held, the opening is marked handled, so no context menu appears and
			// Ctrl+right-click reaches the autoscale reset in OnMouseUp.
			ContextMenuOpening += ( _, args ) => args.Handled = Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl );
			// The old model is unhooked before the switch, so a replaced model no longer repaints
			// this control.
			DataContextChanged += ( s, e ) => {
				if ( ViewModel != null ) {
					ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
				}
				ViewModel = DataContext as ChartModel;
				if ( ViewModel != null ) {
					// The buffers still hold images for the previous model; clearing them and
					// cancelling pending redraws keeps those images out of OnRender, which skips a
					// rendering whose Bitmap is null.
					_leftAxisBuffer.ClearLastRenderingAndCancelPendingRedraw();
					_leftAxisBuffer.CurrentConfiguration = ViewModel.LeftAxisConfiguration;
					_rightAxisBuffer.ClearLastRenderingAndCancelPendingRedraw();
					_rightAxisBuffer.CurrentConfiguration = ViewModel.RightAxisConfiguration;
					ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
					// The model gets the current pixel size right away, because
					// OnRenderSizeChanged fires only on later size changes; before layout this is
					// 0 x 0.
					ViewModel.Size = new IntSize( (int)ActualWidth, (int)ActualHeight );
					ViewModel.ProcessAutoScaling();
					VerticalAxesContextChanged();
					InvalidateVisual();
				}
			};

		}

		/// <summary>
		/// The four checks are independent, so an event that passes several of them runs each
		/// action. Two axis changes in one event still start at most one background loop, because
		/// of _axisRenderPending.
		/// </summary>
		private void ViewModelOnPropertyChanged( object sender, PropertyChangedEventArgs e ) {
			if ( GlobalUtilities.IsNullOrValue( e.PropertyName, nameof(ChartModel.FrameElementsContentVersion) ) ) {
				InvalidateVisual();
			}
			if ( GlobalUtilities.IsNullOrValue( e.PropertyName, nameof(ChartModel.FrameConfiguration) ) ) {
				InvalidateVisual();
			}
			if ( GlobalUtilities.IsNullOrValue( e.PropertyName, nameof(ChartModel.LeftAxisConfiguration) ) ) {
				_leftAxisBuffer.CurrentConfiguration = ViewModel.LeftAxisConfiguration;
				VerticalAxesContextChanged();
			}
			if ( GlobalUtilities.IsNullOrValue( e.PropertyName, nameof(ChartModel.RightAxisConfiguration) ) ) {
				_rightAxisBuffer.CurrentConfiguration = ViewModel.RightAxisConfiguration;
				VerticalAxesContextChanged();
			}
		}

		/// <summary>
		/// Static, so it switches resize throttling for every ChartControl at once; it is read on
		/// each size change.
		/// </summary>
		public static bool EnableDelayedResizeOnAllCharts { get; set; }

		/// <summary>
		/// Raised after a double-click inside the data area but not on the legend, with the point
		/// converted to a horizontal value, a left-axis value and a right-axis value.
		/// </summary>
		public event EventHandler<ChartDataDoubleClickedEventArgs> OnDataDoubleClicked;

		/// <summary>
		/// Fire-and-forget. The loop runs while any buffer reports RedrawNeeded, so a configuration
		/// set during the loop is picked up without starting a second task. Each Redraw runs on a
		/// thread-pool thread, and Dispatcher.Invoke blocks the loop until the UI thread has called
		/// InvalidateVisual.
		/// </summary>
		private void VerticalAxesContextChanged() {
			// A call made while a loop is running returns at once; that loop's while condition
			// then sees the new RedrawNeeded.
			if ( _axisRenderPending ) {
				return;
			}

			_axisRenderPending = true;
			Task.Run( () => {

				try {
					while ( GetVerticalAxesBuffers().Any( a => a.RedrawNeeded ) ) {

						foreach ( var buffer in GetVerticalAxesBuffers() ) {
							// A null ViewModel counts as disposed through the ?? true; either case
							// ends the task, and the finally still clears the pending flag.
							if ( ViewModel?.CheckIsDisposed() ?? true ) {
								return;
							}

							if ( buffer.RedrawNeeded ) {
								buffer.Redraw();
								// When Application.Current is null the bitmap is still redrawn,
								// but no repaint is requested.
								Application.Current?.Dispatcher.Invoke( InvalidateVisual );
							}
						}

					}
				}
				finally {
					_axisRenderPending = false;
				}
			} );
		}

		/// <summary>
		/// Draw order is background, then axis bitmaps clipped to the data area, then the frame,
		/// then frame elements with Legend instances last so they end up on top.
		/// </summary>
		protected override void OnRender( DrawingContext drawingContext ) {
			if ( ActualWidth < MinWidthHeight || ActualHeight < MinWidthHeight ) {
				return;
			}
			if ( ViewModel == null ) {
				drawingContext.DrawRectangle( Brushes.Gainsboro, new Pen( Brushes.DarkGray, 2 ), new Rect( 0, 0, ActualWidth, ActualHeight ) );
				return;
			}
			var config = ViewModel.FrameConfiguration;
			var layout = config.Layout;
			using ( var graphicRenderer = new XamlRenderer( drawingContext, (int)ActualWidth, (int)ActualHeight ) ) {
				graphicRenderer.FillRectangle( ChartTheme.BackgroundColor, 0, 0, (float)ActualWidth, (float)ActualHeight );
				// A layout with no data area paints only the background.
				if ( layout.DataWidth < 1 || layout.DataHeight < 1 ) {
					return;
				}
				// By default the right buffer is drawn first and the left one on top of it. If any
				// left-axis layer contains polygons, the order flips and the right axis's bitmap
				// covers the left.
				var bitmaps = Enumerable.Reverse( GetVerticalAxesBuffers() ).ToArray();
				if ( ViewModel.LeftAxisConfiguration.Layers.Any( l => l.ContainsPolygons ) ) {
					bitmaps = Enumerable.Reverse( bitmaps ).ToArray();
				}
				var clipGeo = new RectangleGeometry( new Rect( layout.DataLeft, layout.DataTop, layout.DataWidth, layout.DataHeight ) );
				drawingContext.PushClip( clipGeo );
				foreach ( var verticalBitmap in bitmaps ) {
					var bitmap1 = verticalBitmap.LastRendering;
					if ( bitmap1.Bitmap == null ) {
						continue;
					}
					// A bitmap was rendered for the ranges stored in its own configuration, which
					// can lag behind the current ones. Converting its corners with the current
					// ranges places and scales the old image where those values now lie, so pan
					// and zoom show a stretched image until the redraw arrives.
					var cc = new CoordinateConverter( layout.DataWidth, layout.DataHeight, config.HorizontalRange, config.Configuration.BottomAxis.InvertDirection, verticalBitmap.CurrentConfiguration.VerticalRange, verticalBitmap.CurrentConfiguration.InvertVerticalAxis );
					var x1 = cc.ConvertX( bitmap1.Configuration.HorizontalRange.Min );
					var x2 = cc.ConvertX( bitmap1.Configuration.HorizontalRange.Max );
					// Inverted axes give x1 > x2; swapping keeps the Rect's width positive.
					if ( x1 > x2 ) {
						GlobalUtilities.Swap( ref x1, ref x2 );
					}
					var y1 = cc.ConvertY( bitmap1.Configuration.VerticalRange.Min );
					var y2 = cc.ConvertY( bitmap1.Configuration.VerticalRange.Max );
					if ( y1 > y2 ) {
						GlobalUtilities.Swap( ref y1, ref y2 );
					}
					// Skips a bitmap that would be stretched past three times its size. For
					// example, a 400-wide bitmap whose range now covers 1300 units after zooming
					// in is left out, and the area shows background until a new rendering arrives.
					if ( x2 - x1 > 3 * bitmap1.Bitmap.Width ) {
						continue;
					}
					if ( y2 - y1 > 3 * bitmap1.Bitmap.Height ) {
						continue;
					}
					drawingContext.DrawImage( bitmap1.Bitmap, new Rect( layout.DataLeft + x1, layout.DataTop + y1, ( x2 - x1 ), ( y2 - y1 ) ) );
				}
				// Pops the data-area clip pushed before the loop.
				drawingContext.Pop();

				FrameDrawing.DrawFrame( graphicRenderer, config );
				// Each element gets its own clip, either the data area or the whole layout as it
				// requests, and the finally pops it even if Draw throws, keeping pushes and pops
				// paired.
				foreach ( var frameElement in ViewModel.FrameElements.OrderBy( fe => fe is Legend ) ) {
					var rect = ( frameElement.LimitDrawingToDataArea )
						? new Rect( layout.DataLeft, layout.DataTop, layout.DataWidth, layout.DataHeight )
						: new Rect( 0, 0, layout.Width, layout.Height );
					var clip = new RectangleGeometry( rect );
					drawingContext.PushClip( clip );
					try {
						frameElement.Draw( graphicRenderer );
					}
					finally {
						drawingContext.Pop();
					}
				}
			}
		}

		/// <summary>
		/// async void, so WPF does not wait for it. With throttling on, only the first call of a
		/// burst waits; later calls update the timestamp and return. With events at 0, 50 and 120
		/// ms, the first call checks at about 100, 200 and 300 ms, leaves the loop at the first
		/// check past 220 ms, and applies the size current at that moment.
		/// </summary>
		protected override async void OnRenderSizeChanged( SizeChangedInfo sizeInfo ) {
			base.OnRenderSizeChanged( sizeInfo );
			if ( ViewModel == null ) {
				return;
			}
			if ( EnableDelayedResizeOnAllCharts ) {
				// General throttle procedure
				_renderSizeChangedLastEventTime = DateTime.UtcNow;
				if ( _renderSizeChangedUpdatePending ) {
					return;
				}
				_renderSizeChangedUpdatePending = true;
				try {
					while ( _renderSizeChangedLastEventTime + _renderSizeChangedProcessEventTimeout > DateTime.UtcNow ) {
						await Task.Delay( _renderSizeChangedProcessEventTimeout );
					}
				}
				finally {
					_renderSizeChangedUpdatePending = false;
				}
			}

			// Sizes under 10 in either direction are not passed on, so the model keeps its last
			// usable size.
			if ( ActualWidth < 10 || ActualHeight < 10 ) {
				return;
			}

			ViewModel.Size = new IntSize( (int)ActualWidth, (int)ActualHeight );
		}

		/// <summary>
		/// Holding Shift lets zoom and pan change the left and right axes separately; otherwise,
		/// touching either vertical axis changes both.
		/// </summary>
		private bool EnableIndependentLeftRightAxisNavigation => Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift );

		#region IHittestable implementation

		/// <summary>
		/// Every tested point counts as a hit, so mouse input arrives even where nothing has been
		/// drawn.
		/// </summary>
		protected override HitTestResult HitTestCore( PointHitTestParameters hitTestParameters ) {
			return new PointHitTestResult( this, hitTestParameters.HitPoint );
		}

		#endregion

		#region Processing input

		protected override void OnMouseWheel( MouseWheelEventArgs e ) {
			base.OnMouseWheel( e );
			if ( ViewModel == null ) {
				return;
			}
			if ( !ViewModel.AllowMouseInput ) {
				return;
			}
			// Wheel down gives -0.25 (zoom out) and wheel up gives 0.2 (zoom in). A span of s
			// becomes 0.8s after one step in and 1.25 × 0.8s = s after one step back out.
			var zoomFactor = ( e.Delta < 0 ) ? -0.25 : 0.2;
			var position = e.GetPosition( this );
			ProcessZoom( position, zoomFactor );
		}

		/// <summary>
		/// Shrinks or grows each chosen range by factor × span, split between the two ends in
		/// proportion to the point's distance from each data-area edge, so the value under the
		/// point stays fixed. For example, with factor 0.2, range 0..100 and the point a quarter of
		/// the way across, Min rises by 5 and Max falls by 15, giving 5..85. The value at 25% was
		/// 25 before and is still 5 + 0.25 × 80 = 25.
		/// </summary>
		private void ProcessZoom( System.Windows.Point position, double factor ) {
			if ( ViewModel == null ) {
				return;
			}
			if ( !ViewModel.AllowMouseInput ) {
				return;
			}
			var config = ViewModel.FrameConfiguration;
			var layout = config.Layout;
			// The horizontal axis changes for points within the data columns. The left axis
			// changes for points within the data rows left of the data's right edge, which
			// includes the left axis area, and the right axis likewise for points right of the
			// data's left edge.
			bool changeHorizontalAxis = ( position.X > layout.DataLeft ) && ( position.X < layout.DataRight );
			bool changeLeftAxis = ( position.Y > layout.DataTop ) && ( position.Y < layout.DataBottom ) && ( position.X < layout.DataRight );
			bool changeRightAxis = ( position.Y > layout.DataTop ) && ( position.Y < layout.DataBottom ) && ( position.X > layout.DataLeft );
			if ( !EnableIndependentLeftRightAxisNavigation && ( changeLeftAxis || changeRightAxis ) ) {
				changeLeftAxis = true;
				changeRightAxis = true;
			}

			// With the ratio locked, all three axes always zoom together, wherever the point lies.
			if ( ViewModel.Configuration.LockHorizontalVerticalRatio ) {
				changeHorizontalAxis = true;
				changeLeftAxis = true;
				changeRightAxis = true;
			}

			var deltaHorLeft = ( factor * ( position.X - layout.DataLeft ) ) / layout.DataWidth;
			var deltaHorRight = ( factor * ( layout.DataRight - position.X ) ) / layout.DataWidth;
			// On an inverted axis the pixel distances belong to the opposite ends of the range, so
			// the two deltas trade places.
			if ( config.Configuration.BottomAxis.InvertDirection ) {
				GlobalUtilities.Swap( ref deltaHorLeft, ref deltaHorRight );
			}
			var horRange = changeHorizontalAxis
				? new Range( config.HorizontalRange.Min + deltaHorLeft * config.HorizontalRange.Span, config.HorizontalRange.Max - deltaHorRight * config.HorizontalRange.Span )
				: config.HorizontalRange;

			// Pixel Y grows downward, so the part below the point scales Min and the part above it
			// scales Max.
			var deltaLeftAxisDown = ( factor * ( layout.DataBottom - position.Y ) ) / layout.DataHeight;
			var deltaLeftAxisUp = ( factor * ( position.Y - layout.DataTop ) ) / layout.DataHeight;
			if ( config.Configuration.LeftAxis.InvertDirection ) {
				GlobalUtilities.Swap( ref deltaLeftAxisDown, ref deltaLeftAxisUp );
			}
			var leftRange = changeLeftAxis
				? new Range( config.LeftAxisRange.Min + deltaLeftAxisDown * config.LeftAxisRange.Span, config.LeftAxisRange.Max - deltaLeftAxisUp * config.LeftAxisRange.Span )
				: config.LeftAxisRange;

			var deltaRightAxisDown = ( factor * ( layout.DataBottom - position.Y ) ) / layout.DataHeight;
			var deltaRightAxisUp = ( factor * ( position.Y - layout.DataTop ) ) / layout.DataHeight;
			if ( config.Configuration.RightAxis.InvertDirection ) {
				GlobalUtilities.Swap( ref deltaRightAxisDown, ref deltaRightAxisUp );
			}
			var rightRange = changeRightAxis
				? new Range( config.RightAxisRange.Min + deltaRightAxisDown * config.RightAxisRange.Span, config.RightAxisRange.Max - deltaRightAxisUp * config.RightAxisRange.Span )
				: config.RightAxisRange;

			if ( changeHorizontalAxis ) {
				ViewModel.IsHorizontalAxisAutoScaled = false;
			}
			if ( changeLeftAxis ) {
				ViewModel.IsLeftAxisAutoScaled = false;
			}
			if ( changeRightAxis ) {
				ViewModel.IsRightAxisAutoScaled = false;
			}
			ViewModel.SetRanges( horRange, leftRange, rightRange );

		}

		/// <summary>
		/// Which axes a left-button drag pans, fixed at mouse down. _mouseMovePreviousPoint is the
		/// last point already applied, so each move pans only by the step since then.
		/// </summary>
		private bool _mouseDownPanX, _mouseDownPanYLeft, _mouseDownPanYRight;
		private Point _mouseMovePreviousPoint;

		protected override void OnMouseDown( MouseButtonEventArgs e ) {
			// Taking focus here lets OnKeyDown receive keys after a click on the chart.
			Keyboard.Focus( this );
			base.OnMouseDown( e );
			if ( e.Handled ) {
				return;
			}
			if ( ViewModel == null ) {
				return;
			}
			if ( e.LeftButton != MouseButtonState.Pressed ) {
				return;
			}
			var position = e.GetPosition( this );
			// A double-click is handled even when AllowMouseInput is false, because that check
			// comes after it.
			if ( e.ClickCount == 2 ) {
				OnMouseDoubleClick( position );
				return;
			}
			if ( !ViewModel.AllowMouseInput ) {
				return;
			}
			_mouseMovePreviousPoint = e.GetPosition( this );
			var layout = ViewModel.FrameConfiguration.Layout;
			_mouseDownPanX = ( _mouseMovePreviousPoint.X > layout.DataLeft ) && ( _mouseMovePreviousPoint.X < layout.DataRight );
			_mouseDownPanYLeft = ( _mouseMovePreviousPoint.Y > layout.DataTop ) && ( _mouseMovePreviousPoint.Y < layout.DataBottom ) && ( _mouseMovePreviousPoint.X < layout.DataRight );
			_mouseDownPanYRight = ( _mouseMovePreviousPoint.Y > layout.DataTop ) && ( _mouseMovePreviousPoint.Y < layout.DataBottom ) && ( _mouseMovePreviousPoint.X > layout.DataLeft );
			if ( !EnableIndependentLeftRightAxisNavigation ) {
				if ( _mouseDownPanYLeft || _mouseDownPanYRight ) {
					_mouseDownPanYLeft = true;
					_mouseDownPanYRight = true;
				}
			}

			// Capture keeps move and up events arriving when the pointer leaves the control;
			// OnMouseMove and OnMouseUp pan only while the mouse is captured.
			Mouse.Capture( this );
		}

		protected override void OnMouseUp( MouseButtonEventArgs e ) {
			base.OnMouseDown( e );
			if ( ViewModel == null ) {
				return;
			}
			if ( !ViewModel.AllowMouseInput ) {
				return;
			}

			var position = e.GetPosition( this );
			// Ctrl+right-click inside the data area resets every axis to autoscaling; outside the
			// data area it returns without doing anything.
			if ( e.ChangedButton == MouseButton.Right && e.RightButton == MouseButtonState.Released ) {
				if ( Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl ) ) {
					var layout = ViewModel.FrameConfiguration.Layout;
					if ( position.X > layout.DataLeft && position.X < layout.DataRight
						 && position.Y > layout.DataTop && position.Y < layout.DataBottom ) {
						ViewModel.SetAllAxesAutoScaled( true );
					}
					return;
				}
			}

			if ( !IsMouseCaptured ) {
				return;
			}
			if ( e.LeftButton != MouseButtonState.Released ) {
				return;
			}
			// Applies the last step of the drag before releasing capture.
			MouseDownProcessMovement( position );
			Mouse.Capture( null );
		}

		protected override void OnMouseMove( MouseEventArgs e ) {
			base.OnMouseMove( e );
			if ( ViewModel == null ) {
				return;
			}
			if ( !ViewModel.AllowMouseInput ) {
				return;
			}
			if ( !IsMouseCaptured ) {
				return;
			}
			if ( e.LeftButton != MouseButtonState.Pressed ) {
				return;
			}
			MouseDownProcessMovement( e.GetPosition( this ) );
		}

		/// <summary>
		/// Moves each selected range by the drag step converted to value units, keeping its span.
		/// For example, a 50-pixel drag to the right over a 500-wide data area with span 200 gives
		/// deltaX = 50/500 × 200 × -1 = -20, so the range shifts down and the content follows the
		/// pointer.
		/// </summary>
		private void MouseDownProcessMovement( Point toPoint ) {
			// The same point means no movement, so SetRanges is not called.
			if ( _mouseMovePreviousPoint == toPoint ) {
				return;
			}

			var config = ViewModel.FrameConfiguration;
			var chartConfig = config.Configuration;
			var layout = config.Layout;

			var deltaX = !_mouseDownPanX
				? 0
				: ( toPoint.X - _mouseMovePreviousPoint.X ) / layout.DataWidth *
				  config.HorizontalRange.Span * ( chartConfig.BottomAxis.InvertDirection ? 1 : -1 );
			var deltaYLeft = !_mouseDownPanYLeft
				? 0
				: ( toPoint.Y - _mouseMovePreviousPoint.Y ) / layout.DataHeight *
				  config.LeftAxisRange.Span * ( chartConfig.LeftAxis.InvertDirection ? -1 : 1 );
			var deltaYRight = !_mouseDownPanYRight
				? 0
				: ( toPoint.Y - _mouseMovePreviousPoint.Y ) / layout.DataHeight *
				  config.RightAxisRange.Span * ( chartConfig.RightAxis.InvertDirection ? -1 : 1 );
			if ( _mouseDownPanX ) {
				ViewModel.IsHorizontalAxisAutoScaled = false;
			}
			if ( _mouseDownPanYLeft ) {
				ViewModel.IsLeftAxisAutoScaled = false;
			}
			if ( _mouseDownPanYRight ) {
				ViewModel.IsRightAxisAutoScaled = false;
			}
			ViewModel.SetRanges(
				new Range( config.HorizontalRange.Min + deltaX, config.HorizontalRange.Max + deltaX ),
				new Range( config.LeftAxisRange.Min + deltaYLeft, config.LeftAxisRange.Max + deltaYLeft ),
				new Range( config.RightAxisRange.Min + deltaYRight, config.RightAxisRange.Max + deltaYRight )
			);
			_mouseMovePreviousPoint = toPoint;
		}

		/// <summary>
		/// The region decides the action. Left of the data area edits the left axis; right of it
		/// edits the right axis, but only when that axis shows labels or grid values; below it
		/// edits the horizontal axis. Anywhere else goes to the legend or the data area.
		/// </summary>
		private async void OnMouseDoubleClick( Point position ) {
			var layout = ViewModel.FrameConfiguration.Layout;
			SetScaleDialog dialog;
			if ( position.X < layout.DataLeft ) {
				// The last argument offers the mirror option only when the right axis shows labels
				// or grid values.
				dialog = new SetScaleDialog( ViewModel.IsLeftAxisAutoScaled, ViewModel.LeftAxisRange.Min, ViewModel.LeftAxisRange.Max, ViewModel.Configuration.RightAxis.LabelVisibility == ChartVisibility.Visible || ViewModel.Configuration.RightAxis.GridValuesVisibility == ChartVisibility.Visible );
				await dialog.ShowAsync( Window.GetWindow( this ) );
				if ( !dialog.ViewModel.OkClicked ) {
					return;
				}
				if ( dialog.ViewModel.IsAutomaticScaleSelected ) {
					ViewModel.IsLeftAxisAutoScaled = true;
				}
				else {
					ViewModel.IsLeftAxisAutoScaled = false;
					ViewModel.LeftAxisRange = new Range( dialog.ViewModel.Min, dialog.ViewModel.Max );
					// With mirroring chosen, the same manual range is copied to the right axis,
					// under the same visibility condition.
					if ( ( (SelectionField<bool>)dialog.ViewModel.MirrorAxis ).SelectedNativeValue && ( ViewModel.Configuration.RightAxis.LabelVisibility == ChartVisibility.Visible || ViewModel.Configuration.RightAxis.GridValuesVisibility == ChartVisibility.Visible ) ) {
						ViewModel.IsRightAxisAutoScaled = false;
						ViewModel.RightAxisRange = new Range( dialog.ViewModel.Min, dialog.ViewModel.Max );
					}
				}
			}
			else if ( position.X > layout.DataRight && ( ViewModel.Configuration.RightAxis.LabelVisibility == ChartVisibility.Visible || ViewModel.Configuration.RightAxis.GridValuesVisibility == ChartVisibility.Visible ) ) {
				dialog = new SetScaleDialog( ViewModel.IsRightAxisAutoScaled, ViewModel.RightAxisRange.Min, ViewModel.RightAxisRange.Max, true );
				await dialog.ShowAsync( Window.GetWindow( this ) );
				if ( !dialog.ViewModel.OkClicked ) {
					return;
				}
				if ( dialog.ViewModel.IsAutomaticScaleSelected ) {
					ViewModel.IsRightAxisAutoScaled = true;
				}
				else {
					ViewModel.IsRightAxisAutoScaled = false;
					ViewModel.RightAxisRange = new Range( dialog.ViewModel.Min, dialog.ViewModel.Max );
					if ( ( (SelectionField<bool>)dialog.ViewModel.MirrorAxis ).SelectedNativeValue ) {
						ViewModel.IsLeftAxisAutoScaled = false;
						ViewModel.LeftAxisRange = new Range( dialog.ViewModel.Min, dialog.ViewModel.Max );
					}
				}
			}
			else if ( position.Y > layout.DataBottom ) {
				dialog = new SetScaleDialog( ViewModel.IsHorizontalAxisAutoScaled, ViewModel.HorizontalRange.Min, ViewModel.HorizontalRange.Max, false );
				await dialog.ShowAsync( Window.GetWindow( this ) );
				if ( !dialog.ViewModel.OkClicked ) {
					return;
				}
				if ( dialog.ViewModel.IsAutomaticScaleSelected ) {
					ViewModel.IsHorizontalAxisAutoScaled = true;
				}
				else {
					ViewModel.IsHorizontalAxisAutoScaled = false;
					ViewModel.HorizontalRange = new Range( dialog.ViewModel.Min, dialog.ViewModel.Max );
				}
			}
			else {
				// The legend is tested before the data area, so a double-click on a legend drawn
				// over the data opens the color map dialog and raises no OnDataDoubleClicked.
				var legendDrawingArea = ViewModel.GetLegend()?.GetLastDrawingRectangle();
				if ( legendDrawingArea != null && position.X > legendDrawingArea.Left && position.X < legendDrawingArea.Right && position.Y > legendDrawingArea.Top && position.Y < legendDrawingArea.Bottom ) {
					if ( ViewModel.Layers.First() is IColorMapLayer ) {
						var cm = (IColorMapLayer)ViewModel.Layers.First();
						// A manual range takes precedence over the cell range; if both are null,
						// the dialog starts from NaN bounds.
						var range = ViewModel.ColorMapManualRange ?? cm.GetCellRange();
						dialog = new SetScaleDialog( ViewModel.ColorMapManualRange == null, range?.Min ?? double.NaN, range?.Max ?? double.NaN, false );
						await dialog.ShowAsync( Window.GetWindow( this ) );
						if ( !dialog.ViewModel.OkClicked ) {
							return;
						}
						// Choosing automatic sets the manual range back to null.
						ViewModel.ColorMapManualRange = dialog.ViewModel.IsAutomaticScaleSelected ? null : new Range( dialog.ViewModel.Min, dialog.ViewModel.Max );
					}
				}
				else if ( position.X >= layout.DataLeft && position.X <= layout.DataRight && position.Y >= layout.DataTop && position.Y <= layout.DataBottom ) {
					// The data-area test here includes the edges. Each vertical axis needs its own
					// converter, because the same pixel row maps to different values on the left
					// and right ranges.
					var cc = new CoordinateConverter( layout.DataWidth, layout.DataHeight, ViewModel.HorizontalRange, ViewModel.Configuration.BottomAxis.InvertDirection, ViewModel.LeftAxisRange, ViewModel.Configuration.LeftAxis.InvertDirection );
					var x = cc.ConvertBackX( (float)(position.X - layout.DataLeft) );
					var yLeft = cc.ConvertBackY( (float)(position.Y - layout.DataTop) );
					var yRight = new CoordinateConverter( layout.DataWidth, layout.DataHeight, ViewModel.HorizontalRange, ViewModel.Configuration.BottomAxis.InvertDirection, ViewModel.RightAxisRange, ViewModel.Configuration.RightAxis.InvertDirection ).ConvertBackY( (float)(position.Y - layout.DataTop) );
					OnDataDoubleClicked?.Invoke( this, new ChartDataDoubleClickedEventArgs( x, yLeft, yRight ) );
				}
			}
		}

		protected override void OnKeyDown( KeyEventArgs e ) {
			if ( ViewModel == null ) {
				return;
			}
			// Keyboard zoom is centred on the middle of the data area.
			var zoomPoint = new Point( ViewModel.FrameConfiguration.Layout.DataLeft+ViewModel.FrameConfiguration.Layout.DataWidth/2, ViewModel.FrameConfiguration.Layout.DataTop + ViewModel.FrameConfiguration.Layout.DataHeight/2 );
			// Return resets all axes to autoscaling, whether or not AllowMouseInput is set.
			if ( e.Key == Key.Return || e.Key == Key.Return ) {
				ViewModel.SetAllAxesAutoScaled( true );
			}
			else if ( e.Key == Key.Z ) {
				// Z zooms in by 0.25 and Shift+Z zooms out by 0.25, through ProcessZoom, so
				// nothing happens when AllowMouseInput is false. One step in and one step out do
				// not cancel: 0.75 × 1.25 = 0.9375 of the original span.
				ProcessZoom( zoomPoint, Keyboard.IsKeyDown( Key.LeftShift ) || Keyboard.IsKeyDown( Key.RightShift ) ? -0.25 : 0.25 );
			}
		}

		#endregion

	}
}
