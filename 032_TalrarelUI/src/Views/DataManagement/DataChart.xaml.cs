/*
 * Shows sample data in a chart with two y axes: the left DataGraph is plotted in _chart and the
 * right DataGraph in _innerChart. FitToAll sets the vertical transform of _innerChart so that both
 * series share one plot area. The constructor replaces the default mouse navigation with a drag
 * selection, sets up axis tick formatting and adds a viewport restriction. The drag selection
 * picks the sample nearest the selection and scrolls the data grid to it. When a view model
 * arrives, property-change handlers send data, field, axis-mode and visibility changes into
 * FitToAll, which computes the content rectangles for both sides, sets the visible range and the
 * restriction limit, and refreshes the graphs. On first load the context menu is rebuilt with
 * localized fit-to-view, copy and save screenshot items and a Y scale dialog, and screenshots get
 * series legends drawn by AddLegendsToChart.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Win32;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Framework.Units;
using Talrarel.UI.Dialogs.ChartYScaleConfiguration;
using Talrarel.UI.Utilities;
using TalteVan.UI.Controls.D3Charting.ChartPlotterNavigation;
using TalteVan.UI.Controls.D3Charting.Ticks;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Brushes = System.Drawing.Brushes;

namespace Talrarel.UI.Views.DataManagement
{
    /// <summary>
    ///     Interaction logic for DataChart.xaml
    /// </summary>
    public sealed partial class DataChart : Talrarel.Framework.UI.MvvmUserControl<DataChartModel>
    {
        /// <summary>
        ///     The containing data management view.  Needed to coordinate sample selects in the data grid with chart clicks.
        /// </summary>
        private readonly DataManagementView _dataManagementView;

        /// <summary>
        ///     true if context menu has been updated to remove extraneous items.
        /// </summary>
        private bool _chartMenuUpdated;

        /// <summary>
        ///     The viewport restriction.  Needs to be a custom viewport such that the modification of the viewport can originate within the
        ///     control.
        /// </summary>
        private readonly DataGraphViewportRestriction _viewPortRestriction;

        /// <summary>
        ///     The graph plotter used for displaying the left sensor data.
        /// </summary>
        private DataGraph _dataGraphLeft;

        /// <summary>
        ///     The graph plotter used for displaying the right sensor data.
        /// </summary>
        private DataGraph _dataGraphRight;

        //_innerChart is what connects the two Viewport2D elements

        /// <summary>
        ///     Creates a new instance of this class.
        /// </summary>
        /// <param name="dataManagementView">
        ///     The data Management View.
        /// </param>
        public DataChart(DataManagementView dataManagementView)
        {
            // The named elements used below (_chart, _innerChart, _rightAxis, _chartDockPanel) are
            // created by InitializeComponent, so this call has to come before any of them is
            // touched.
            InitializeComponent();

            _dataManagementView = dataManagementView;

            // Loaded can fire more than once in WPF, for example each time the control re-enters
            // the visual tree. UpdateCharMenu guards itself with _chartMenuUpdated, so the menu is
            // rebuilt only on the first call.
            _chart.Loaded += (param0, param1) =>
            {
                UpdateCharMenu();
            };

            // The library's MouseNavigation children are removed before the custom navigation is
            // added, so only the custom one is left among the chart's children to handle the
            // mouse.
            _chart.Children.RemoveAll(typeof (Microsoft.Research.DynamicDataDisplay.Navigation.MouseNavigation));

            //CustomChartsMouseNavigation is a class that allows easy drag to zoom in functionality
            //and disables pan and zoom one MouseWheel interactions.
            var customMouseNavigation = new CustomChartsMouseNavigation(true)
            {
                CheckAllowSelectionFunction = () => true,
                HideSelectionRectangle = true
            };

            // Maps the right edge (XMax) of the dragged area to the nearest sample and makes it
            // the selected sample. Example on the sample-number axis: samples 10, 11 and 12 with
            // XMax 11.4 give distances 1.4, 0.4 and 0.6, so sample 11 is chosen.
            customMouseNavigation.SelectionApplied += (sender, e) =>
            {
                DisplayDataSet displayDataSet = ViewModel.DataManagementViewModel.DisplayDataSet;

                DisplaySample selectedSample;

                // Since the chart may be using sample number or time for the x-axis, need to take both into account here.
                if (ViewModel.IsSampleNumberXAxis)
                {
                    // Casting to double? makes LINQ's Min return null instead of throwing when the
                    // data set has no samples. That null ends the handler at the check below, so
                    // nothing is selected.
                    double? minDistanceToSample =
                        displayDataSet.SamplesOrderedByTime.Min(s => (double?) Math.Abs(s.SampleNumber - e.SelectedArea.XMax));
                    if (!minDistanceToSample.HasValue)
                    {
                        return;
                    }
                    // First returns the sample whose distance equals the minimum. When two samples
                    // are equally near, the earlier one in time order wins because the sequence is
                    // ordered by time.
                    selectedSample =
                        displayDataSet.SamplesOrderedByTime.First(
                            s =>
                                minDistanceToSample.Value ==
                                Math.Abs(s.SampleNumber -
                                         e.SelectedArea.XMax));
                }
                else
                {
                    // On the time axis, x values are OLE Automation dates: days as a double, with
                    // the time of day as a fraction. Sample times are therefore converted with
                    // ToOADate before the distance is taken, and one hour is about 0.0417.
                    double? minDistanceToSample =
                        displayDataSet.SamplesOrderedByTime.Min(
                            s => (double?) Math.Abs(s.SampleTime.ToOADate() - e.SelectedArea.XMax));
                    if (!minDistanceToSample.HasValue)
                    {
                        return;
                    }
                    selectedSample =
                        displayDataSet.SamplesOrderedByTime.First(
                            s =>
                                minDistanceToSample.Value ==
                                Math.Abs(s.SampleTime.ToOADate() - e.SelectedArea.XMax));
                }
                // The grid is scrolled to the sample before SelectedSample is assigned. The
                // DataManagementViewModel handler below reacts to a SelectedSample change by
                // refreshing both graphs.
                _dataManagementView.DataGridScrollIntoView(selectedSample);
                ViewModel.DataManagementViewModel.SelectedSample = selectedSample;
            };
            _chart.Children.Add(customMouseNavigation);

            // Setup the viewport restriction such that the PanAndZoom disabling of the mouse wheel interaction doesn't fire.
            ((Microsoft.Research.DynamicDataDisplay.Charts.VerticalAxis) _chart.MainVerticalAxis).AxisControl.TicksProvider = new SensibleMajorTicksProvider();
            ((Microsoft.Research.DynamicDataDisplay.Charts.VerticalAxis) _chart.MainVerticalAxis).LabelProvider.SetCustomFormatter(TickFormatterLeft);
            // Both vertical axes get SensibleMajorTicksProvider and a custom label formatter. Both
            // also get a fixed width of 45 rather than a width sized by their labels.
            _rightAxis.AxisControl.TicksProvider = new SensibleMajorTicksProvider();
            _rightAxis.LabelProvider.SetCustomFormatter(TickFormatterRight);
            _rightAxis.Width = _chart.MainVerticalAxis.Width = 45;
            ((FrameworkElement) _chart.MainVerticalAxis.Content).HorizontalAlignment = HorizontalAlignment.Right;

            //remove extra grid adornments because only the left one needs to display
            _innerChart.AxisGrid.DrawHorizontalTicks = false;
            _innerChart.AxisGrid.DrawHorizontalMinorTicks = false;
            _innerChart.AxisGrid.DrawVerticalTicks = false;
            _innerChart.AxisGrid.DrawVerticalMinorTicks = false;

            // The restriction belongs to the main chart's viewport. FitToAll clears and resets its
            // MaxVisible every time it refits.
            _viewPortRestriction = new DataGraphViewportRestriction(_chart);
            _chart.Viewport.Restrictions.Add(_viewPortRestriction);

            // At design time no handlers are attached and no graphs are created.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Each DataContextChanged with a non-null ViewModel attaches the handlers below to
                // that view model, to its DataManagementViewModel and to both graph
                // configurations. The two DataGraphs are then created if they do not exist yet.
                DataContextChanged += (param0, param1) =>
                {
                    if (ViewModel != null)
                    {
                        // Axis mode and axis visibility are applied at once, so the new view
                        // model's settings show without waiting for one of its properties to
                        // change.
                        AdjustHorizontalAxis();
                        AdjustVerticalAxesVisibility();
                        ViewModel.DataManagementViewModel.PropertyChanged += (sender1, e) =>
                        {
                            // Data-set and selection changes are ignored while the chart is
                            // hidden. An IsVisible change reaches DataChanged through the
                            // view-model handler below, which refits to whatever data set is
                            // current at that moment.
                            if (ViewModel.IsVisible)
                            {
                                if (e.PropertyName == "DisplayDataSet")
                                {
                                    DataChanged();
                                }
                                else if (e.PropertyName == "SelectedSample")
                                {
                                    // Only the chart dots need to update.  The lines don't change when a sample is selected.
                                    if (_dataGraphLeft != null)
                                    {
                                        _dataGraphLeft.ScheduleRefreshGraph();
                                    }
                                    if (_dataGraphRight != null)
                                    {
                                        _dataGraphRight.ScheduleRefreshGraph();
                                    }
                                }
                            }
                        };
                        ViewModel.PropertyChanged += (sender1, e) =>
                        {
                            // A DisplayField change on the view model itself goes through
                            // FieldChanged, the same path used by DisplayField changes on either
                            // graph configuration below.
                            if (e.PropertyName == "DisplayField")
                            {
                                FieldChanged();
                            }
                            else if (e.PropertyName == "IsVisible")
                            {
                                DataChanged();
                            }
                            else if (e.PropertyName == "IsSampleNumberXAxis")
                            {
                                // Switching between sample numbers and times replaces the
                                // horizontal axis; AdjustHorizontalAxis then refits.
                                AdjustHorizontalAxis();
                            }
                        };
                        foreach (
                            var graphConfiguration in
                                new[] {ViewModel.LeftGraphConfiguration, ViewModel.RightGraphConfiguration})
                        {
                            // The same handler is attached to the left and right configurations.
                            // Choosing a new field for either side therefore re-evaluates the
                            // visibility of both axes and refits both graphs.
                            graphConfiguration.PropertyChanged += (sender1, e) =>
                            {
                                if (e.PropertyName == "DisplayField")
                                {
                                    FieldChanged();
                                }
                            };
                        }
                        // Toggling the visibility of a plotted element only needs a redraw, not a
                        // refit, so the shared handler t just schedules a refresh on whichever
                        // graphs exist.
                        EventHandler t = (v, x) =>
                        {
                            if (_dataGraphLeft != null)
                            {
                                _dataGraphLeft.ScheduleRefreshGraph();
                            }
                            if (_dataGraphRight != null)
                            {
                                _dataGraphRight.ScheduleRefreshGraph();
                            }
                        };
                        ViewModel.LeftGraphConfiguration.ElementsVisibilityItemChanged += t;
                        ViewModel.RightGraphConfiguration.ElementsVisibilityItemChanged += t;
                    }

                    // Each graph is created only once, on the first data-context change that finds
                    // it null. The left graph is added to _chart and uses the main axes; the right
                    // one is added to _innerChart, which FitToAll gives its own vertical
                    // transform.
                    if (_dataGraphLeft == null)
                    {
                        // The second argument is true for the left graph and false for the right
                        // graph.
                        _dataGraphLeft = new DataGraph(ViewModel, true);
                        _chart.Children.Add(_dataGraphLeft);
                    }
                    if (_dataGraphRight == null)
                    {
                        _dataGraphRight = new DataGraph(ViewModel, false);
                        _innerChart.Children.Add(_dataGraphRight);
                    }
                };
            }
        }

        /// <summary>
        /// Left-axis labels use the display format for the unit of the left field and the current
        /// culture. The unit is read on every call, so a field change shows at the next label
        /// update without installing the formatter again.
        /// </summary>
        private String TickFormatterLeft(Microsoft.Research.DynamicDataDisplay.Charts.Axes.LabelTickInfo<double> info)
        {
            return info.Tick.ToString(UiUtilities.GetDisplayStringFormat(ViewModel.LeftGraphConfiguration.DisplayField.Unit),
                System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Works like TickFormatterLeft, but takes the format from the unit of the right field.
        /// </summary>
        private String TickFormatterRight(Microsoft.Research.DynamicDataDisplay.Charts.Axes.LabelTickInfo<double> info)
        {
            return info.Tick.ToString(UiUtilities.GetDisplayStringFormat(ViewModel.RightGraphConfiguration.DisplayField.Unit),
                System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Rebuilds the chart's default context menu once. It keeps the first three static items
        /// and replaces each with a localized item whose click handler is defined here, then
        /// appends a fourth item that opens the Y scale dialog.
        /// </summary>
        private void UpdateCharMenu()
        {
            if (_chartMenuUpdated)
            {
                return;
            }
            // The flag is set before any change is made, so a later Loaded event returns at once
            // instead of trimming and replacing the items again.
            _chartMenuUpdated = true;

            //remove extra menu items from the chart context menu
            while (_chart.DefaultContextMenu.StaticMenuItems.Count > 3)
            {
                // Items are removed from the end until only indexes 0 to 2 are left. The code
                // below replaces these by position as fit-to-view, copy screenshot and save
                // screenshot.
                _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(_chart.DefaultContextMenu.StaticMenuItems.Count - 1);
            }

            // Modify the fit to view menu item
            var menuItem = (MenuItem) _chart.DefaultContextMenu.StaticMenuItems[0];
            // The header is localized on the original item first because the replacement copies
            // Header and Icon from it.
            menuItem.Header = Lang.DataManagement_FitToView;
            // The old item is removed and the new one is inserted at index 0, so the remaining
            // items stay at indexes 1 and 2.
            _chart.DefaultContextMenu.StaticMenuItems.Remove(menuItem);
            var fitToViewAlignLeftAxisContextMenu = new MenuItem
            {
                Header = menuItem.Header,
                Icon = menuItem.Icon
            };
            // Fits the view to the left graph's content bounds, which FitToAll stores, enlarged by
            // 1.1 around their center. For x bounds of 0 to 100 this gives -5 to 105. Nothing
            // happens before the left graph exists.
            fitToViewAlignLeftAxisContextMenu.Click += (param0, param1) =>
            {
                if (_chart == null || _dataGraphLeft == null)
                {
                    return;
                }

                var bounds = _dataGraphLeft.GetValue(Viewport2D.ContentBoundsProperty);
                // GetValue returns object, so the type test also covers the case where no DataRect
                // has been stored yet.
                if (bounds is DataRect)
                {
                    // Zoom out by a factor of 1.1
                    _chart.Visible = ((DataRect) bounds).ZoomOutFromCenter(1.1);
                }
            };
            _chart.DefaultContextMenu.StaticMenuItems.Insert(0, fitToViewAlignLeftAxisContextMenu);

            //Modify copy screenshot context menu with current language
            menuItem = (MenuItem) _chart.DefaultContextMenu.StaticMenuItems[1];
            menuItem.Header = Lang.DataManagement_CopyScreenShot;
            var copyScreenshotMenu = new MenuItem
            {
                Header = Lang.DataManagement_CopyScreenShot,
                Icon = menuItem.Icon
            };
            // Captures the dock panel's area from the screen, draws the legends onto it and puts
            // the image on the clipboard.
            copyScreenshotMenu.Click += (param0, param1) =>
            {
                if (_chart == null || _chartDockPanel == null)
                {
                    return;
                }

                // The context menu is collapsed and the layout updated before the capture, so the
                // menu is not in the screen area copied below. It is made visible again at the
                // end.
                if (_chart.ContextMenu != null)
                {
                    _chart.ContextMenu.Visibility = Visibility.Collapsed;
                    _chart.UpdateLayout();
                }

                // PointToScreen gives the panel's top-left corner in screen coordinates, and the
                // size from GetTruePixelSizeOfVisualElement sets the bitmap size. Both are
                // truncated to int when passed to the Bitmap and to CopyFromScreen.
                Point point = _chartDockPanel.PointToScreen(new Point(0, 0));
                Size sizeOfPanel = GlobalUtilities.GetTruePixelSizeOfVisualElement(_chartDockPanel);
                using (var b = new Bitmap((int) sizeOfPanel.Width,
                    (int) sizeOfPanel.Height)) // Size is the size of your control that you what to capture
                {
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.CopyFromScreen((int) point.X, (int) point.Y, 0, 0, b.Size);
                        // Legends are drawn while the Graphics object is still open, after the
                        // screen copy, so they sit on top of the captured chart.
                        AddLegendsToChart(g, sizeOfPanel);
                    }
                    // GetHbitmap creates a GDI bitmap that the caller must free. DeleteObject
                    // releases that handle once the BitmapSource has been built from it.
                    var hBitmap = b.GetHbitmap();
                    var bb =
                        System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                            Int32Rect.Empty,
                            BitmapSizeOptions.FromWidthAndHeight(b.Width, b.Height));
                    DeleteObject(hBitmap);
                    Clipboard.SetImage(bb);
                }

                if (_chart.ContextMenu != null)
                {
                    _chart.ContextMenu.Visibility = Visibility.Visible;
                }
            };
            // The original copy item is replaced at the same index, so the order of the three
            // items is kept.
            _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(1);
            _chart.DefaultContextMenu.StaticMenuItems.Insert(1, copyScreenshotMenu);

            //Modify save screenshot context menu with current language
            menuItem = (MenuItem) _chart.DefaultContextMenu.StaticMenuItems[2];
            menuItem.Header = Lang.DataManagement_SaveScreenShot;
            var saveScreenshotMenu = new MenuItem
            {
                Header = Lang.DataManagement_SaveScreenShot,
                Icon = menuItem.Icon
            };
            // Uses the same capture as the copy item, but writes the bitmap to the file chosen in
            // a SaveFileDialog. Cancelling the dialog writes nothing.
            saveScreenshotMenu.Click += (param0, param1) =>
            {
                if (_chart == null || _chartDockPanel == null)
                {
                    return;
                }

                if (_chart.ContextMenu != null)
                {
                    _chart.ContextMenu.Visibility = Visibility.Collapsed;
                    _chart.UpdateLayout();
                }

                Point point = _chartDockPanel.PointToScreen(new Point(0, 0));
                Size sizeOfPanel = GlobalUtilities.GetTruePixelSizeOfVisualElement(_chartDockPanel);
                using (var b = new Bitmap((int) sizeOfPanel.Width,
                    (int) sizeOfPanel.Height)) // Size is the size of your control that you what to capture
                {
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.CopyFromScreen((int) point.X, (int) point.Y, 0, 0, b.Size);
                        AddLegendsToChart(g, sizeOfPanel);
                    }

                    var fileDialog = new SaveFileDialog
                    {
                        Filter =
                            " |*.png| |*.jpeg| |*.bmp| |*.*"
                    };
                    bool? result = fileDialog.ShowDialog();
                    if (result == true)
                    {
                        // Saving happens inside the using block, before the bitmap is disposed.
                        b.Save(fileDialog.FileName);
                    }
                }

                if (_chart.ContextMenu != null)
                {
                    _chart.ContextMenu.Visibility = Visibility.Visible;
                }
            };
            // The original save item is replaced at index 2 in the same way.
            _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(2);
            _chart.DefaultContextMenu.StaticMenuItems.Insert(2, saveScreenshotMenu);

            //Modify configure y scales context menu with current language
            fitToViewAlignLeftAxisContextMenu = new MenuItem
            {
                Header = Lang.DataManagement_ConfigureYScales
            };
            // Opens the Y scale dialog with this control's window as its owner. Only a true dialog
            // result applies the four limits to the view model.
            fitToViewAlignLeftAxisContextMenu.Click += (param0, param1) =>
            {
                if (_chart == null)
                {
                    return;
                }

                var dialog = new ChartYScaleConfigurationDialog(ViewModel.Resolver, ViewModel);
                dialog.Owner = Window.GetWindow(this);
                var dialogResult = dialog.ShowDialog();
                if (!dialogResult.HasValue || !dialogResult.Value)
                {
                    return;
                }

                // Each value passes through NaNDoubleToNullDouble before it is stored. FitToAll
                // uses fixed limits for a side only when that side's automatic scaling is off and
                // both its min and max are non-null.
                ViewModel.LeftYMin = GlobalUtilities.NaNDoubleToNullDouble(dialog.ViewModel.LeftYMin.Value);
                ViewModel.LeftYMax = GlobalUtilities.NaNDoubleToNullDouble(dialog.ViewModel.LeftYMax.Value);
                ViewModel.RightYMin = GlobalUtilities.NaNDoubleToNullDouble(dialog.ViewModel.RightYMin.Value);
                ViewModel.RightYMax = GlobalUtilities.NaNDoubleToNullDouble(dialog.ViewModel.RightYMax.Value);

                // Refits at once so the new limits show without waiting for a data change.
                FitToAll();
            };
            // Appended after the three replaced items, so the Y scale item ends up fourth in the
            // menu.
            _chart.DefaultContextMenu.StaticMenuItems.Add(fitToViewAlignLeftAxisContextMenu);
        }

        /// <summary>
        /// DeleteObject from gdi32 releases GDI handles such as the one returned by
        /// Bitmap.GetHbitmap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Draws colored series labels onto a captured screenshot, in rows 15 pixels apart starting
        /// at y = 5. Labels for the left field start at x = 92; labels for the right field sit in
        /// 200-pixel boxes that start 300 pixels from the panel's right edge. Which labels appear
        /// depends on the NativeName of the field: five for NoiseLevel; four for Vel, VelStd, SNR,
        /// CorScore and Amp; four axis labels for VelXYZ. Other fields and a null SampleField get
        /// no labels.
        /// </summary>
        private void AddLegendsToChart(Graphics g, Size sizeOfPanel)
        {
            // Antialiasing and high-quality modes apply only to the legend text drawn here; the
            // copied screen pixels are not redrawn.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode =
                System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode =
                System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            float color_left = 92;
            var beam1_left = new RectangleF(color_left, 5, 200, 40);
            var beam2_left = new RectangleF(color_left, 20, 200, 40);
            var beam3_left = new RectangleF(color_left, 35, 200, 40);
            var beam4_left = new RectangleF(color_left, 50, 200, 40);
            var beam5_left = new RectangleF(color_left, 65, 200, 40);

            // Example: a panel 900 pixels wide puts the right boxes at x 600 to 800. Far alignment
            // then ends each label at 800, which is 100 pixels from the edge.
            float color_right = (float) (sizeOfPanel.Width - 300);
            var beam1_right = new RectangleF(color_right, 5, 200, 40);
            var beam2_right = new RectangleF(color_right, 20, 200, 40);
            var beam3_right = new RectangleF(color_right, 35, 200, 40);
            var beam4_right = new RectangleF(color_right, 50, 200, 40);
            var beam5_right = new RectangleF(color_right, 65, 200, 40);

            // NativeName is compared with Equals, so a match has to be exact and case-sensitive.
            if (ViewModel.LeftGraphConfiguration.DisplayField.SampleField != null)
            {
                if (ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("NoiseLevel"))
                {
                    g.DrawString(Lang.Common_Beam1, new Font("Tahoma", 7), Brushes.Red, beam1_left);
                    g.DrawString(Lang.Common_Beam2, new Font("Tahoma", 7), Brushes.Blue, beam2_left);
                    g.DrawString(Lang.Common_Beam3, new Font("Tahoma", 7), Brushes.Purple, beam3_left);
                    g.DrawString(Lang.Common_Beam4, new Font("Tahoma", 7), Brushes.Cyan, beam4_left);
                    g.DrawString(Lang.Common_Beam5, new Font("Tahoma", 7), Brushes.Green, beam5_left);
                }
                if (ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("Vel") ||
                    ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("VelStd") ||
                    ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("SNR") ||
                    ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("CorScore") ||
                    ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("Amp"))
                {
                    g.DrawString(Lang.Common_Beam1, new Font("Tahoma", 7), Brushes.Red, beam1_left);
                    g.DrawString(Lang.Common_Beam2, new Font("Tahoma", 7), Brushes.Blue, beam2_left);
                    g.DrawString(Lang.Common_Beam3, new Font("Tahoma", 7), Brushes.Purple, beam3_left);
                    g.DrawString(Lang.Common_Beam4, new Font("Tahoma", 7), Brushes.Cyan, beam4_left);
                }
                if (ViewModel.LeftGraphConfiguration.DisplayField.SampleField.NativeName.Equals("VelXYZ"))
                {
                    g.DrawString(Lang.DataManagement_CenterX, new Font("Tahoma", 7), Brushes.Red, beam1_left);
                    g.DrawString(Lang.DataManagement_RightSideX, new Font("Tahoma", 7), Brushes.Cyan,
                        beam2_left);
                    g.DrawString(Lang.DataManagement_LeftSideX, new Font("Tahoma", 7), Brushes.Purple,
                        beam3_left);
                    g.DrawString(Lang.DataManagement_VerticalZ, new Font("Tahoma", 7), Brushes.Green,
                        beam4_left);
                }
            }
            if (ViewModel.RightGraphConfiguration.DisplayField.SampleField != null)
            {
                // Far alignment right-justifies the text in each box, so labels of different
                // lengths line up on the box's right edge.
                var stringAlignRight = StringFormat.GenericDefault;
                stringAlignRight.Alignment = StringAlignment.Far;
                if (ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("NoiseLevel"))
                {
                    g.DrawString(Lang.Common_Beam1, new Font("Tahoma", 7), Brushes.Red, beam1_right, stringAlignRight);
                    g.DrawString(Lang.Common_Beam2, new Font("Tahoma", 7), Brushes.Blue, beam2_right, stringAlignRight);
                    g.DrawString(Lang.Common_Beam3, new Font("Tahoma", 7), Brushes.Purple, beam3_right,
                        stringAlignRight);
                    g.DrawString(Lang.Common_Beam4, new Font("Tahoma", 7), Brushes.Cyan, beam4_right, stringAlignRight);
                    g.DrawString(Lang.Common_Beam5, new Font("Tahoma", 7), Brushes.Green, beam5_right, stringAlignRight);
                }
                if (ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("Vel") ||
                    ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("VelStd") ||
                    ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("SNR") ||
                    ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("CorScore") ||
                    ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("Amp"))
                {
                    g.DrawString(Lang.Common_Beam1, new Font("Tahoma", 7), Brushes.Red, beam1_right, stringAlignRight);
                    g.DrawString(Lang.Common_Beam2, new Font("Tahoma", 7), Brushes.Blue, beam2_right, stringAlignRight);
                    g.DrawString(Lang.Common_Beam3, new Font("Tahoma", 7), Brushes.Purple, beam3_right,
                        stringAlignRight);
                    g.DrawString(Lang.Common_Beam4, new Font("Tahoma", 7), Brushes.Cyan, beam4_right, stringAlignRight);
                }
                if (ViewModel.RightGraphConfiguration.DisplayField.SampleField.NativeName.Equals("VelXYZ"))
                {
                    g.DrawString(Lang.DataManagement_CenterX, new Font("Tahoma", 7), Brushes.Red, beam1_right,
                        stringAlignRight);
                    g.DrawString(Lang.DataManagement_RightSideX, new Font("Tahoma", 7), Brushes.Cyan,
                        beam2_right, stringAlignRight);
                    g.DrawString(Lang.DataManagement_LeftSideX, new Font("Tahoma", 7), Brushes.Purple,
                        beam3_right, stringAlignRight);
                    g.DrawString(Lang.DataManagement_VerticalZ, new Font("Tahoma", 7), Brushes.Green,
                        beam4_right, stringAlignRight);
                }
            }
        }

        /// <summary>
        ///     Gets the chart.
        /// </summary>
        /// <value>
        ///     The chart.
        /// </value>
        public ChartPlotter Chart => _chart;

        /// <summary>
        ///     Displayed data set changed, so ensure the graph transforms update.
        /// </summary>
        private void DataChanged()
        {
            // FitToAll also stores new content bounds on both graphs and schedules their refresh,
            // which is how the graphs pick up the new data set.
            FitToAll();
        }

        /// <summary>
        ///     One of fields changed, so update the vertical axis locations based off whether the field is "none".
        /// </summary>
        private void FieldChanged()
        {
            // Axis visibility is updated before the refit. FitToAll leaves a side whose field is
            // NoneField at its default rectangle.
            AdjustVerticalAxesVisibility();
            FitToAll();
        }

        /// <summary>
        ///     Adjusts the horizontal axis based off of whether the user selected sample number or time for the x axis.
        /// </summary>
        private void AdjustHorizontalAxis()
        {
            // Every switch replaces the main horizontal axis with a new instance and then refits,
            // because the x values change between sample numbers and OLE Automation dates.
            if (ViewModel.IsSampleNumberXAxis)
            {
                var gridAxis = new Microsoft.Research.DynamicDataDisplay.Charts.HorizontalAxis();
                gridAxis.AxisControl.TicksProvider = new IntegerMajorTicksProvider();
                _chart.MainHorizontalAxis = gridAxis;
            }
            else
            {
                var dateGridAxis = new Microsoft.Research.DynamicDataDisplay.Charts.HorizontalDateTimeAxis();
                // SetConversion maps the OLE Automation dates of UswMinDate and UswMaxDate to
                // those DateTimes. This matches the ToOADate x values used by FitToAll and by the
                // selection handler.
                dateGridAxis.SetConversion(GlobalConstants.UswMinDate.ToOADate(), GlobalConstants.UswMinDate,
                    GlobalConstants.UswMaxDate.ToOADate(), GlobalConstants.UswMaxDate);
                _chart.MainHorizontalAxis = dateGridAxis;
            }
            FitToAll();
        }

        /// <summary>
        ///     Adjusts the visibility of the left (Main) vertical axis and right vertical axis.
        /// </summary>
        private void AdjustVerticalAxesVisibility()
        {
            // A side whose field is NoneField has its axis collapsed; any other field shows it.
            _chart.MainVerticalAxis.Visibility = (ViewModel.LeftGraphConfiguration.DisplayField == DisplayFields.NoneField)
                ? Visibility.Collapsed
                : Visibility.Visible;
            _rightAxis.Visibility = (ViewModel.RightGraphConfiguration.DisplayField == DisplayFields.NoneField)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        /// <summary>
        ///     Fits to all data in both the left and right axis (unless configured with axis scales fixed).  Based off of which is
        ///     wider, adjust the ViewPort transform so they both start at the beginning and end at the end of the X axis.
        /// </summary>
        private void FitToAll()
        {
            // Nothing is recomputed while the chart is hidden. The IsVisible handler calls
            // DataChanged when visibility changes, so the chart refits when it is shown.
            if (!ViewModel.IsVisible)
            {
                return;
            }

            // Defaults for a side whose field is NoneField: x and y both run from 0 to 1. Their
            // height of 1 also keeps the alignment below from dividing by zero when the left side
            // shows nothing.
            var maxVisibleLeftDataRect = new DataRect(0, 0, 1, 1);
            var maxVisibleRightDataRect = new DataRect(0, 0, 1, 1);

            foreach (bool leftOrRight in new[] {true, false})
            {
                GraphConfigurationControlModel graphConfiguration = leftOrRight
                    ? ViewModel.LeftGraphConfiguration
                    : ViewModel.RightGraphConfiguration;
                if (graphConfiguration.DisplayField != DisplayFields.NoneField)
                {
                    // The field extremes of the data set are converted from the base unit to the
                    // field's display unit. A missing min counts as 0 and a missing max as 1.
                    double currentMinY = graphConfiguration.DisplayField.Unit.ConvertFromBaseUnitOrNoUnit(
                        ViewModel.DataManagementViewModel.DisplayDataSet.FieldMin[graphConfiguration.DisplayField.FieldIndex] ??
                            0.0);
                    double currentMaxY = graphConfiguration.DisplayField.Unit.ConvertFromBaseUnitOrNoUnit(
                        ViewModel.DataManagementViewModel.DisplayDataSet.FieldMax[graphConfiguration.DisplayField.FieldIndex] ??
                            1.0);

                    double minimumGraphSpan = UiUtilities.GetDisplayMinimumGraphSpan(leftOrRight
                        ? ViewModel.LeftGraphConfiguration.DisplayField.Unit
                        : ViewModel.RightGraphConfiguration.DisplayField.Unit);

                    double correctedCurrentYRange =
                        Math.Abs(currentMaxY - currentMinY);

                    // A flat or narrow range is widened equally on both sides until it reaches the
                    // unit's minimum span. Example: min 5, max 5 and a span of 2 give 4 to 6.
                    if (correctedCurrentYRange < minimumGraphSpan)
                    {
                        currentMinY -= (minimumGraphSpan - correctedCurrentYRange) / 2;
                        currentMaxY += (minimumGraphSpan - correctedCurrentYRange) / 2;
                    }
                    // Automatic limits are stored for each side that shows a field, whether or not
                    // they end up in use below.
                    if (leftOrRight)
                    {
                        ViewModel.LeftYAutoMin = currentMinY;
                        ViewModel.LeftYAutoMax = currentMaxY;
                    }
                    else
                    {
                        ViewModel.RightYAutoMin = currentMinY;
                        ViewModel.RightYAutoMax = currentMaxY;
                    }

                    // Fixed limits replace the automatic ones only when automatic scaling is off
                    // for the side and both limits are set. Limits less than 0.0001 apart are
                    // pushed 0.0005 outward each way, so 3 and 3 become 2.9995 to 3.0005.
                    if (!ViewModel.UseAutomaticLeftScaling)
                    {
                        if (leftOrRight)
                        {
                            if (ViewModel.LeftYMin != null && ViewModel.LeftYMax != null)
                            {
                                currentMinY = ViewModel.LeftYMin ?? 0;
                                currentMaxY = ViewModel.LeftYMax ?? 1;
                                if (Math.Abs(currentMinY - currentMaxY) < .0001)
                                {
                                    currentMinY -= .0005;
                                    currentMaxY += .0005;
                                }
                            }
                        }
                    }

                    // The right side follows the same rule, with RightYMin and RightYMax and the
                    // right automatic-scaling flag.
                    if (!ViewModel.UseAutomaticRightScaling)
                    {
                        if (!leftOrRight)
                        {
                            if (ViewModel.RightYMin != null && ViewModel.RightYMax != null)
                            {
                                currentMinY = ViewModel.RightYMin ?? 0;
                                currentMaxY = ViewModel.RightYMax ?? 1;
                                if (Math.Abs(currentMinY - currentMaxY) < .0001)
                                {
                                    currentMinY -= .0005;
                                    currentMaxY += .0005;
                                }
                            }
                        }
                    }
                    // On the sample-number axis, a data set without sample numbers spans 0 to 1. A
                    // single sample number n spans n to n + 1, so the rectangle never has zero
                    // width.
                    if (ViewModel.IsSampleNumberXAxis)
                    {
                        int minSampleNumber = ViewModel.DataManagementViewModel.DisplayDataSet.SampleNumberMin ?? 0;
                        int maxSampleNumber = ViewModel.DataManagementViewModel.DisplayDataSet.SampleNumberMax ?? 1;

                        if (minSampleNumber == maxSampleNumber)
                        {
                            maxSampleNumber++;
                        }
                        DataRect adjustedDataRect = new DataRect(new Point(minSampleNumber, currentMinY),
                            new Point(maxSampleNumber, currentMaxY));
                        if (leftOrRight)
                        {
                            maxVisibleLeftDataRect = adjustedDataRect;
                        }
                        else
                        {
                            maxVisibleRightDataRect = adjustedDataRect;
                        }
                    }
                    else
                    {
                        // On the time axis, a missing end falls back to UswMinDate or UswMaxDate
                        // and both ends are clamped to those bounds. A span shorter than 60
                        // seconds is extended from the start, so one sample at 12:00:00 gives
                        // 12:00:00 to 12:01:00.
                        DateTime minSampleDateTime = ViewModel.DataManagementViewModel.DisplayDataSet.SampleTimeMin ??
                                                     GlobalConstants.UswMinDate;
                        if (minSampleDateTime < GlobalConstants.UswMinDate)
                        {
                            minSampleDateTime = GlobalConstants.UswMinDate;
                        }
                        DateTime maxSampleDateTime = ViewModel.DataManagementViewModel.DisplayDataSet.SampleTimeMax ??
                                                     GlobalConstants.UswMaxDate;
                        if (maxSampleDateTime > GlobalConstants.UswMaxDate)
                        {
                            maxSampleDateTime = GlobalConstants.UswMaxDate;
                        }

                        if ((maxSampleDateTime - minSampleDateTime).TotalSeconds < 60)
                        {
                            maxSampleDateTime = minSampleDateTime.AddSeconds(60);
                        }

                        // X is stored as OLE Automation dates to match the conversion that
                        // AdjustHorizontalAxis sets on the date axis.
                        DataRect adjustedDataRect = new DataRect(
                            new Point(minSampleDateTime.ToOADate(), currentMinY),
                            new Point(maxSampleDateTime.ToOADate(), currentMaxY));
                        if (leftOrRight)
                        {
                            maxVisibleLeftDataRect = adjustedDataRect;
                        }
                        else
                        {
                            maxVisibleRightDataRect = adjustedDataRect;
                        }
                    }
                }
            }

            // MaxVisible is cleared while the new visible range is assigned. It is then set again
            // to the left rectangle enlarged by 2 around its center.
            _viewPortRestriction.MaxVisible = null;
            if (_chart != null && _innerChart != null)
            {
                // Finds the right-axis value that lines up with left-axis 0 when the left y range
                // is mapped linearly onto the right y range. Example: left -5 to 5 and right 0 to
                // 100 give 0 + 5 * 100 / 10 = 50. SetVerticalTransform then maps left 0 to right
                // 50 and left 5 to right 100, so the two axes share the plot's height.
                var adjustedVisibleDataRect =
                    maxVisibleRightDataRect.YMin +
                    (0 - maxVisibleLeftDataRect.YMin) * (maxVisibleRightDataRect.YMax - maxVisibleRightDataRect.YMin) /
                    (maxVisibleLeftDataRect.YMax - maxVisibleLeftDataRect.YMin);
                _innerChart.SetVerticalTransform(0, adjustedVisibleDataRect, maxVisibleLeftDataRect.YMax,
                    maxVisibleRightDataRect.YMax);
                // The visible range is the left rectangle enlarged by 1.1 around its center. The
                // right graph follows it through the inner chart's vertical transform.
                DataRect visibleRange = maxVisibleLeftDataRect.ZoomOutFromCenter(1.1);
                // If any edge or size is within 1e-7 of the current visible range, the range is
                // shrunk by 1.005 around its center. This keeps the value assigned from nearly
                // matching the current one.
                if (Math.Abs(visibleRange.XMin - _chart.Visible.XMin) < 0.0000001 ||
                    Math.Abs(visibleRange.YMin - _chart.Visible.YMin) < 0.0000001 ||
                    Math.Abs(visibleRange.Width - _chart.Visible.Width) < 0.0000001 ||
                    Math.Abs(visibleRange.Height - _chart.Visible.Height) < 0.0000001)
                {
                    visibleRange = visibleRange.ZoomInToCenter(1.005);
                }
                _chart.Visible = visibleRange;
            }
            // The restriction's limit is twice the left rectangle around its center; for x from 0
            // to 100 that is -50 to 150.
            _viewPortRestriction.MaxVisible = maxVisibleLeftDataRect.ZoomOutFromCenter(2);
            if (_dataGraphLeft != null)
            {
                // Content bounds are stored on each graph before its refresh is scheduled. The
                // fit-to-view menu item reads the left graph's value back.
                _dataGraphLeft.SetValue(Viewport2D.ContentBoundsProperty, maxVisibleLeftDataRect);
                _dataGraphLeft.ScheduleRefreshGraph();
            }
            if (_dataGraphRight != null)
            {
                _dataGraphRight.SetValue(Viewport2D.ContentBoundsProperty, maxVisibleRightDataRect);
                _dataGraphRight.ScheduleRefreshGraph();
            }
        }

    }
}
