/*
 * Code-behind for the data management screen. It builds the table's columns and six chart rows
 * from the view model's field and chart lists. It sets up the profile chart with its own mouse
 * navigation, tick providers and screenshot menu items, and keeps the profile graph's visible
 * range in step with the view model's property changes. Mouse handlers on the file tree change
 * which files are selected and store the selected file names in the application settings. Closing
 * the view saves the chart, grid and axis choices back to the settings unless the default settings
 * flag is set. The grid and graphs are only built once a view model arrives as DataContext; the
 * constructor just wires up the profile chart and waits for that change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Unity;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.BusinessLogic;
using Talrarel.BusinessLogic.Devices;
using Talrarel.BusinessLogic.FileStorage;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Converters;
using Talrarel.UI.Dialogs.RecordedFileConfigurationViewer;
using System.Globalization;
using Talrarel.UI.Utilities;
using TalteVan.UI.Controls.D3Charting.ChartPlotterNavigation;
using Size = System.Windows.Size;
using RectangleF = System.Drawing.RectangleF;
using FieldType = Talrarel.BusinessLogic.Devices.FieldType;
using TalteVan.UI.Controls.D3Charting.Ticks;
using Talrarel.Framework;
using Talrarel.Framework.Units;

namespace Talrarel.UI.Views.DataManagement
{
    public sealed partial class DataManagementView : ViewControlBase<DataManagementViewModel>
    {
        /// <summary>
        /// Created on the first DataContext change that carries a view model and then added to the
        /// profile chart; the handlers below do nothing while it is still null.
        /// </summary>
        private ProfileGraph _profileGraph;

        #region Constructor

        public DataManagementView()
        {
            InitializeComponent();
            // InitializeProfileChart must run after InitializeComponent because it uses the
            // _profileChart element that the markup creates.
            InitializeProfileChart();
        }

        #endregion // Constructor
        #region New Methods

        /// <summary>
        /// Rebuilds the table columns from the view model's field list, then the chart rows.
        /// With no view model, the table and charts are left empty.
        /// </summary>
        private void CreateDataGridFieldsAndGraphs()
        {
            // Clearing first lets this run again on every DataContext change without leaving
            // behind columns, rows or charts from the previous view model.
            _dataGrid.Columns.Clear();
            _chartsGrid.RowDefinitions.Clear();
            _chartsGrid.Children.Clear();
            if (ViewModel == null)
                return;

            // Fields come in display order, and a field with several elements gets one column per
            // element. For example, a field with ElementCount 3 adds three columns, each with a
            // header and binding path built from its element index.
            foreach (var dataGridFieldModel in ViewModel.SortedForDisplayDataGridFieldsAll)
            {
                for (int subFieldIndex = 0; subFieldIndex < dataGridFieldModel.DisplayField.ElementCount; subFieldIndex++)
                {
                    DataGridTextColumn dataGridTextColumn = new DataGridTextColumn
                    {
                        Header = dataGridFieldModel.DisplayField.GetDisplayNameWithUnits(subFieldIndex),
                        Binding = new Binding(dataGridFieldModel.DisplayField.GetDisplayBinding((subFieldIndex)))
                        {
                            // System fields are bound raw with no unit converter, other fields go
                            // through a converter built from the field's unit, and only the sample
                            // time field gets a date-time format.
                            Mode = BindingMode.OneWay,
                            Converter = (dataGridFieldModel.DisplayField.FieldType == FieldType.System) ? (IValueConverter) null : new BaseUnitToDisplayStringConverter(dataGridFieldModel.DisplayField.Unit),
                            StringFormat = dataGridFieldModel.DisplayField == DisplayFields.SampleTimeField ? "yyyy-MM-dd HH:mm:ss" : null
                        }
                    };
                    // Column visibility follows the field model's IsSelected flag, so columns are
                    // hidden or shown without rebuilding the grid.
                    BindingOperations.SetBinding(dataGridTextColumn, DataGridColumn.VisibilityProperty, new Binding("IsSelected") { Source = dataGridFieldModel, Converter = BoolToCollapsedVisibilityConverter.Instance });
                    _dataGrid.Columns.Add(dataGridTextColumn);
                }

            }


            Setter heightSetter;
            DataTrigger isChartVisibleTrigger;
            // Builds six grid rows and six charts, one for each of Charts[0] through Charts[5], so
            // the view model's Charts list must hold at least six entries or the indexing below
            // throws.
            for (int i = 0; i < 6; i++)
            {
                heightSetter = new Setter
                {
                    Property = RowDefinition.HeightProperty,
                    Value = new GridLength(0)
                };

                // The binding has no explicit source, so it resolves against the data context the
                // row inherits, which is the view model. When that chart's IsVisible is false the
                // trigger sets the row height to zero; otherwise the row keeps its default height.
                isChartVisibleTrigger = new DataTrigger
                {
                    Binding = new Binding("Charts[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].IsVisible"),
                    Value = false
                };

                isChartVisibleTrigger.Setters.Add(heightSetter);

                // Each row needs its own style because each trigger binds to a different chart
                // index.
                Style rowStyle = new Style(typeof(RowDefinition));
                rowStyle.Triggers.Add(isChartVisibleTrigger);
                var rowDefinition = new RowDefinition { Style = rowStyle };
                _chartsGrid.RowDefinitions.Insert(i, rowDefinition);

                // Each chart takes the matching chart model as its data context and goes into the
                // row with the same index.
                var chart = new DataChart(this);
                chart.Margin = new Thickness(5);
                chart.DataContext = ViewModel.Charts[i];
                Grid.SetRow(chart, i);
                _chartsGrid.Children.Insert(i, chart);
            }
        }

        /// <summary>
        /// Toggles the clicked file's selection, moves the table back to the first row and stores
        /// the names of all selected files so the same set can be restored.
        /// </summary>
        private void FileClicked(object sender, MouseButtonEventArgs e)
        {
            var selectedFile = (FileModel)((FrameworkElement)sender).DataContext;
            selectedFile.IsSelected = !selectedFile.IsSelected;
            _dataGrid.SelectedIndex = 0;
            var files = new ReadOnlyCollection<String > ( (from f in ViewModel.SelectedFiles select f.Name).ToList());
            // Remmeber the files that are being displayed nd cause only those to display when reopening Data Management view.
            AppSettings.PreviouslyOpenFiles = files;

           

        }

        /// <summary>
        /// Clicking a folder icon selects all of its files when none are selected and otherwise
        /// clears all of them. For example, a folder with 2 of 5 files selected ends with none
        /// selected. A folder with a null Files list is ignored.
        /// </summary>
        private void FolderIconClicked(object sender, MouseButtonEventArgs e)
        {
            var selectedFolder = (FolderModel)((Image)sender).DataContext;
            if (selectedFolder.Files == null)
                return;

            var isSelected = selectedFolder.SelectedFilesCount == 0 ? true : false;
            foreach(var file in selectedFolder.Files)
                file.IsSelected = isSelected;

            _dataGrid.SelectedIndex = 0;

            var files = new ReadOnlyCollection<String > ( (from f in ViewModel.SelectedFiles select f.Name).ToList());
            // Remember the files that are being displayed and cause only those to display when reopening Data Management view.
            AppSettings.PreviouslyOpenFiles = files;
         

        }

        /// <summary>
        /// Stops scanning first. The display choices are saved to the settings only when the
        /// default graphical and tabular settings flag is not set; when it is set, the view closes
        /// without saving them.
        /// </summary>
        public override bool TryCloseView()
        {
            ViewModel.StopScan();

            //At this point we can return
            if (AppSettings.IsSetDefaultGraphicalAndTabularSettings)
                return base.TryCloseView();

            AppSettings.DataManagementIsSampleNumberXAxis = ViewModel.IsSampleNumberXAxis;
            AppSettings.DataManagementDisplayOrganization = ViewModel.DataDisplayOrganization;
            // Builds one visibility flag per field in DataGridFieldsAll, matched by index. In
            // service mode, or for fields whose type sorts below ServiceMode, the current
            // IsSelected value is saved. For service mode fields outside service mode, the stored
            // flag at the same index is kept, so the stored list must be at least as long as the
            // field list.
            AppSettings.DataManagementGridFieldsVisibility = new ReadOnlyCollection<bool>(ViewModel.DataGridFieldsAll.Select((f, index) => ViewModel.AppContext.IsServiceModeEnabled || f.DisplayField.FieldType < FieldType.ServiceMode ? f.IsSelected : AppSettings.DataManagementGridFieldsVisibility[index]).ToArray());
            // Chart visibility and the left and right graph fields are saved in chart order, one
            // entry per chart.
            AppSettings.DataManagementChartVisibility = new ReadOnlyCollection<bool>(ViewModel.Charts.Select(c => c.IsVisible).ToArray());
            AppSettings.DataManagementLeftGraphFields = new ReadOnlyCollection<DisplayField>(ViewModel.Charts.Select(c => c.LeftGraphConfiguration.DisplayField).ToArray());
            AppSettings.DataManagementRightGraphFields = new ReadOnlyCollection<DisplayField>(ViewModel.Charts.Select(c => c.RightGraphConfiguration.DisplayField).ToArray());
            AppSettings.DataManagementProfileField = ViewModel.ProfileField;
            // Settings are written to storage once, after all of the values above are set.
            AppSettings.Save();
            return base.TryCloseView();
        }

        /// <summary>
        /// Reads the device configuration from the recorded file behind the menu's file model,
        /// found under the downloaded files folder by its relative path, and shows it in a modal
        /// dialog owned by this window. Exceptions that the common handler accepts are reported to
        /// the user; any others are rethrown.
        /// </summary>
        private void ShowSystemConfiguration(object sender, RoutedEventArgs e)
        {
            try
            {
                FileModel model = (FileModel)((MenuItem)sender).DataContext;
                var selectedFile = Path.Combine(AppSettings.DownloadedFilesFolder,
                    model.FileInfo.RelativePath);
                DeviceConfiguration configuration = new RecordedFileInfo(selectedFile).DeviceConfiguration;
                var recordedFileConfigurationDialog = new RecordedFileConfigurationViewerDialog(ViewModel.Resolver, Path.GetFileName(selectedFile), configuration) { Owner = Window.GetWindow(this) };
                recordedFileConfigurationDialog.ShowDialog();
            }
            catch (Exception exception)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), exception))
                    throw;
            }
        }

        /// <summary>
        /// Each of the three data organization handlers only sets the matching flag on the view
        /// model to true.
        /// </summary>
        private void DataOrganizationBySiteName(object sender, RoutedEventArgs e)
        {
            ViewModel.IsDataOrganizedBySiteName = true;
        }

        private void DataOrganizationByFileName(object sender, RoutedEventArgs e)
        {
            ViewModel.IsDataOrganizedByFileName = true;
        }

        private void DataOrganizationBySerialNumber(object sender, RoutedEventArgs e)
        {
            ViewModel.IsDataOrganizedBySerialNumber = true;
        }

        /// <summary>
        /// Replaces the chart's default mouse navigation with a custom one whose selection check
        /// always returns false, and gives both axes a SensibleMajorTicksProvider. Outside the
        /// designer it also hooks DataContextChanged, where the grid and charts are built and the
        /// profile graph is created and kept up to date.
        /// </summary>
        private void InitializeProfileChart()
        {
            // The context menu is rewritten once the chart has loaded; UpdateCharMenu makes sure
            // this happens only once.
            _profileChart.Loaded += (param0, param1) => { UpdateCharMenu(); };

            // Removing the library's MouseNavigation children before adding the custom one leaves
            // a single navigation handler on the chart.
            _profileChart.Children.RemoveAll(typeof(Microsoft.Research.DynamicDataDisplay.Navigation.MouseNavigation));
            var customMouseNavigation = new CustomChartsMouseNavigation(true) { CheckAllowSelectionFunction = () => false };
            _profileChart.Children.Add(customMouseNavigation);
            _profileChart.MainVerticalAxis.AxisControl.TicksProvider = new SensibleMajorTicksProvider();
            _profileChart.MainHorizontalAxis.AxisControl.TicksProvider = new SensibleMajorTicksProvider();

            // In design mode no handlers are attached, so the designer never needs a view model.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContextChanged += (param0, param1) =>
                {
                    if (ViewModel != null)
                    {
                        CreateDataGridFieldsAndGraphs();
                        if (_profileGraph == null)
                        {
                            _profileGraph = new ProfileGraph(ViewModel);
                            _profileChart.Children.Add(_profileGraph);

                        }

                        ViewModel.PropertyChanged += (sender, e) =>
                                                         {
                                                             if (_profileGraph != null)
                                                             {
                                                                 // Only a ProfileDataModel change that has data and a
                                                                 // chosen profile field resets the visible range. Any
                                                                 // property change still schedules a redraw.
                                                                 if (e.PropertyName == "ProfileDataModel" && ViewModel.ProfileDataModel != null && ViewModel.ProfileField != ProfileDisplayFields.NoneProfileField)
                                                                 {
                                                                     // A missing minimum or maximum is taken as zero in
                                                                     // base units before it is converted to display
                                                                     // units.
                                                                     double minValue = ViewModel.ProfileField.Unit.ConvertFromBaseUnitOrNoUnit(ViewModel.ProfileDataModel.ValueMin ?? 0.0);
                                                                     double maxValue = ViewModel.ProfileField.Unit.ConvertFromBaseUnitOrNoUnit(ViewModel.ProfileDataModel.ValueMax ?? 0.0);
                                                                     double displayMinimumGraphSpan = UiUtilities.GetDisplayMinimumGraphSpan(ViewModel.ProfileField.Unit);
                                                                     double difference = Math.Abs(minValue - maxValue);

                                                                     // Widens a narrow value range evenly on both sides
                                                                     // up to the minimum span. For example, with values
                                                                     // 10 and 11 and a minimum span of 4, the difference
                                                                     // is 1 and each side moves by 1.5, giving 8.5 to
                                                                     // 12.5.
                                                                     if (difference < displayMinimumGraphSpan)
                                                                     {
                                                                         minValue -= (displayMinimumGraphSpan - difference) / 2;
                                                                         maxValue += (displayMinimumGraphSpan - difference) / 2;

                                                                     }

                                                                     //Set the graph range around the difference above
                                                                     double minDepthValue = PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.0);
                                                                     // Depth runs from zero to the profile's depth, both
                                                                     // in display length units.
                                                                     double maxDepthValue = PresentationConstants.LengthUnit.ConvertFromBaseUnit(ViewModel.ProfileDataModel.Depth);
                                                                     double minDepthSpan = UiUtilities.GetDisplayMinimumGraphSpan(
                                                                         PresentationConstants.LengthUnit);
                                                                     double depthDifference = Math.Abs(minDepthValue - maxDepthValue);

                                                                     // A depth range that is too small is widened only at
                                                                     // the maximum, so zero stays at the start. For
                                                                     // example, a depth of 1 with a minimum span of 5
                                                                     // becomes 0 to 5.
                                                                     if (depthDifference < minDepthSpan)
                                                                         maxDepthValue += minDepthSpan - depthDifference;

                                                                     // Values go on X and depth on Y. The rectangle is
                                                                     // then enlarged around its center by a factor of 1.1
                                                                     // to leave a margin.
                                                                     Microsoft.Research.DynamicDataDisplay.DataRect dataRect = new Microsoft.Research.DynamicDataDisplay.DataRect(new System.Windows.Point(minValue, minDepthValue), new System.Windows.Point(maxValue, maxDepthValue)).ZoomOutFromCenter(1.1);

                                                                     _profileChart.Visible = dataRect;
                                                                     // The same rectangle sets both the chart's visible
                                                                     // area and the graph's content bounds.
                                                                     _profileGraph.SetValue(Microsoft.Research.DynamicDataDisplay.Viewport2D.ContentBoundsProperty, dataRect);
                                                                 }
                                                                 _profileGraph.ScheduleRefreshGraph();
                                                             }

                                                         };
                        // A change in which profile elements are visible only triggers a redraw
                        // when a profile field is chosen.
                        ViewModel.ProfileElementsVisibilityItemChanged += (@as, by) =>
                                                                              {
                                                                                  if (ViewModel.ProfileField != ProfileDisplayFields.NoneProfileField && _profileGraph != null)
                                                                                  {
                                                                                      _profileGraph.ScheduleRefreshGraph();
                                                                                  }

                                                                              };
                    }
                };
            }
        }
        /// <summary>
        /// Set on the first call so the menu is rebuilt only once, even if the chart raises Loaded
        /// again.
        /// </summary>
        private bool _chartMenuUpdated;
        private void UpdateCharMenu()
        {
            if (_chartMenuUpdated)
                return;
            _chartMenuUpdated = true;
            // Trims the default menu to its first three items. Items 1 and 2 are then each
            // replaced with a new item that reuses the original icon but has a localized header
            // and this view's own screenshot handler.
            while (_profileChart.DefaultContextMenu.StaticMenuItems.Count > 3)
                _profileChart.DefaultContextMenu.StaticMenuItems.RemoveAt(_profileChart.DefaultContextMenu.StaticMenuItems.Count - 1);
            // Copy Screen 
            MenuItem copyScreen = (MenuItem)_profileChart.DefaultContextMenu.StaticMenuItems[1];
            copyScreen.Header = Talrarel.Globals.Localization.Lang.DataManagement_CopyScreenShot;

            MenuItem copyScreenMenu = new MenuItem() { Header = Talrarel.Globals.Localization.Lang.DataManagement_CopyScreenShot, Icon = copyScreen.Icon };
            copyScreenMenu.Click += (param0, param1) =>
                                        {
                                            if (_profileChart == null || _ProfileChartDockPanel == null)
                                                return;
                                            // The capture covers the dock panel around the chart,
                                            // measured in true pixels from its top-left screen
                                            // point. The legend is drawn onto the captured image
                                            // before the Graphics object is disposed.
                                            var point = _ProfileChartDockPanel.PointToScreen(new System.Windows.Point(0, 0));
                                            var size = _ProfileChartDockPanel.GetTruePixelSizeOfVisualElement();
                                            using (var bitmap = new System.Drawing.Bitmap((int)size.Width, (int)size.Height))
                                            {
                                                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                                                {
                                                    graphics.CopyFromScreen((int)point.X, (int)point.Y, 0, 0, bitmap.Size);
                                                    AddLegendToProfileChart(graphics, size);
                                                }
                                                // The GDI bitmap handle from GetHbitmap is turned
                                                // into a WPF BitmapSource and released with
                                                // DeleteObject before the image is put on the
                                                // clipboard.
                                                var hBitmap = bitmap.GetHbitmap();
                                                var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(bitmap.Width, bitmap.Height));
                                                DeleteObject(hBitmap);
                                                Clipboard.SetImage(bitmapSource);
                                            }
                                        };
            _profileChart.DefaultContextMenu.StaticMenuItems.RemoveAt(1);
            _profileChart.DefaultContextMenu.StaticMenuItems.Insert(1, copyScreenMenu);
            // Save Screen
            MenuItem saveCapture = (MenuItem)_profileChart.DefaultContextMenu.StaticMenuItems[2];
            saveCapture.Header = Talrarel.Globals.Localization.Lang.DataManagement_SaveScreenShot;

            MenuItem saveScreenShot = new MenuItem() { Header = Talrarel.Globals.Localization.Lang.DataManagement_SaveScreenShot, Icon = saveCapture.Icon};
            saveScreenShot.Click += (param0, param1) =>
            {
                if (_profileChart == null || _ProfileChartDockPanel == null)
                    return;
                var point = _ProfileChartDockPanel.PointToScreen(new System.Windows.Point(0, 0));
                var size = _ProfileChartDockPanel.GetTruePixelSizeOfVisualElement();
                // Same capture as the copy item, but the bitmap is written to the chosen file only
                // when the dialog returns true; a cancelled dialog saves nothing.
                using (var bitmap = new System.Drawing.Bitmap((int)size.Width, (int)size.Height))
                {
                    using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen((int)point.X, (int)point.Y, 0, 0, bitmap.Size);
                        AddLegendToProfileChart(graphics, size);
                    }
                    var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                    {
                        Filter = " |*.png| |*.jpeg| |*.bmp| |*.*"
                    };

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        bitmap.Save(saveFileDialog.FileName);

                    }


                }
            };
            _profileChart.DefaultContextMenu.StaticMenuItems.RemoveAt(2);
            _profileChart.DefaultContextMenu.StaticMenuItems.Insert(2, saveScreenShot);
        }

        /// <summary>
        /// Releases GDI objects, here the HBITMAP created for the clipboard copy.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Draws the legend text at fixed pixel positions on the captured image instead of reading
        /// it from the chart. The five boxes start at (40, 60), each one 15 pixels below the last
        /// and 200 by 40 in size; sizeOfPanel is not used. Nothing is drawn when no profile field
        /// is set.
        /// </summary>
        void AddLegendToProfileChart(System.Drawing.Graphics g, Size sizeOfPanel)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            float x = 40;
            float y = 60;
            float gap = 15;
            RectangleF rect1 = new RectangleF(x, y, 200, 40);
            y += gap;
            RectangleF rect2 = new RectangleF(x, y, 200, 40);
            y += gap;
            RectangleF rect3 = new RectangleF(x, y, 200, 40);
            y += gap;
            RectangleF rect4 = new RectangleF(x, y, 200, 40);
            y += gap;
            RectangleF rect5 = new RectangleF(x, y, 200, 40);
            if (ViewModel.ProfileField != null)
            {
                // One profile field index gets four direction labels. Every other field gets four
                // beam labels, plus a fifth only in service mode and only for the two indexes
                // checked below.
                if (ViewModel.ProfileField.FieldIndex == -97)
                {
                    g.DrawString(Lang.DataManagement_CenterX, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Red, rect1);
                    g.DrawString(Lang.DataManagement_RightSideX, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Cyan, rect2);
                    g.DrawString(Lang.DataManagement_LeftSideX, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Purple, rect3);
                    g.DrawString(Lang.DataManagement_VerticalZ, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Green, rect4);
                }
                else
                {
                    g.DrawString(Lang.Common_Beam1, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Red, rect1);
                    g.DrawString(Lang.Common_Beam2, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Blue, rect2);
                    g.DrawString(Lang.Common_Beam3, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Purple, rect3);
                    g.DrawString(Lang.Common_Beam4, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Cyan, rect4);
                    if (ViewModel.AppContext.IsServiceModeEnabled)
                    {
                        if (ViewModel.ProfileField.FieldIndex == -98 || ViewModel.ProfileField.FieldIndex == 3)
                        {
                            g.DrawString(Lang.Common_Beam5, new System.Drawing.Font("Tahoma", 7f), System.Drawing.Brushes.Green, rect5);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the table to the given sample only when the table is visible; UpdateLayout makes
        /// the layout pass finish right away.
        /// </summary>
        internal void DataGridScrollIntoView(DisplaySample selectedSample)
        {
            if (ViewModel.IsTableVisible)
            {
                _dataGrid.ScrollIntoView(selectedSample);
                _dataGrid.UpdateLayout();
            }
        }

        private void FolderClicked(object sender, MouseButtonEventArgs e)
        {
            ;
        }

        /// <summary>
        /// Deselects the menu's file, tells the view model, stores the names of the files still
        /// selected, and removes the file's full path from the files database's selected files
        /// list. It then closes and reopens the data management view through the main window and
        /// refreshes the folders without clearing the selection.
        /// </summary>
        private void RemoveFileFromTreeView(object sender, RoutedEventArgs e)
        {
            try
            {
                FileModel model = (FileModel)((MenuItem)sender).DataContext;
                var selectedFile = Path.Combine(AppSettings.DownloadedFilesFolder, model.FileInfo.RelativePath);
                var file = (FileModel)((MenuItem)sender).DataContext;
                file.IsSelected = false;
                ViewModel.FileSelectionChanged(file);
                var selectedFileList = new List<string>();
                foreach (var selFile in ViewModel.SelectedFiles)
                {
                    selectedFileList.Add(selFile.Name);
                }
                // Remember the files that are being displayed and cause only those to display when reopening Data Management view.
                AppSettings.PreviouslyOpenFiles = new ReadOnlyCollection<string>(selectedFileList);

                FilesDatabase filesDatabase = new FilesDatabase();
                filesDatabase.RemoveFileFromSelectedFilesDictionary(selectedFile);

                // The folder refresh runs on the view model resolved from the container after the
                // view has been reopened.
                MainWindow window = ViewModel.Resolver.Resolve<MainWindow>();
                window.TryCloseCurrentView();
                window.OpenDataManagement();
                DataManagementViewModel viewModel = ViewModel.Resolver.Resolve<DataManagementViewModel>();

                viewModel.RefreshFoldersDoNotClearSelectedFiles();


            }
            catch (Exception exception)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), exception))
                    throw;
            }
        }

        /// <summary>
        /// On a right click on a file's panel, when the selected files are not displayed, the
        /// second context menu item is removed before the menu opens. Nothing in this handler puts
        /// the item back.
        /// </summary>
        private void _stackPanelMenu_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var menuItem = sender as StackPanel;
            if (menuItem == null) return;


            var contextMenu = menuItem.ContextMenu;

            if (ViewModel != null)
            {
                if (!ViewModel.AreSelectedFilesDisplayed)
                {
                    if (contextMenu != null && contextMenu.Items.Count > 1)
                    {
                        contextMenu.Items.RemoveAt(1);
                    }
                }
            }
        }

            #endregion // New Methods
        }
}
