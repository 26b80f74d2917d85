/*
 * Code-behind for the map chart of file locations. It swaps the chart's stock mouse navigation for
 * a custom one, turns each applied selection into changes of the files' IsSelected flags, and then
 * switches on chart display for selected files up to a configured limit. Plus and minus keys zoom
 * by two around the centre. Pointer moves and drags show latitude and longitude in a readout, and
 * dropping a FileModel stores a user location for it. Outside design mode, the chart instance is
 * handed to whichever MapControlModel becomes the DataContext.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unity;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Talrarel.Ctd.Map.CoordinateConversions;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Ctd.UserControls.ChartPlotterNavigation;
using Talrarel.Ctd.UserControls.Map.Points;
using Talrarel.Framework.UI;
using TalrarelGlobals = Talrarel.Globals;

namespace Talrarel.Ctd.UserControls.Map
{
    /// <summary>
    /// Interaction logic for MapControl.xaml
    /// </summary>
    public sealed partial class MapControl
    {
        public MapControl()
        {
            InitializeComponent();

            // Each time the chart raises Loaded, its default context menu is cut back to its first
            // three static items by removing the last item until three remain.
            _chart.Loaded += (a, b) =>
                                 {
                                     while (_chart.DefaultContextMenu.StaticMenuItems.Count > 3)
                                     {
                                         _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(
                                             _chart.DefaultContextMenu.StaticMenuItems.Count - 1);
                                     }
                                 };

            // Only the first MouseNavigation child is removed, and the break stops enumerating the
            // Children collection as soon as it has been changed.
            foreach (var plotterElement in _chart.Children)
            {
                if (plotterElement is MouseNavigation)
                {
                    _chart.Children.Remove(plotterElement);
                    break;
                }
            }

            // The replacement navigation's SelectionApplied event is the path by which area and
            // click selections reach MapSelectionApplied.
            var customNavigation = new CustomChartsMouseNavigation
                                                {
                                                    WheelZoomSpeed = 1.5
                                                };
            customNavigation.SelectionApplied += MapSelectionApplied;

            _chart.Children.Add(customNavigation);

            _chart.Visible = PointsGraph.WorldExtent;

            // On each DataContext change, the previous MapControlModel gets SetChart(null) and the
            // new one gets this chart, so only the current model holds it. Contexts of other types
            // are skipped by the as-casts.
            if (!DesignerProperties.GetIsInDesignMode(this)) //stop the error from being thrown the the visual studio, om this line
                DataContextChanged += (sender, e) =>
                                          {
                                              var oldVm = e.OldValue as MapControlModel;

                                              if (oldVm != null)
                                              {
                                                  oldVm.SetChart(null);
                                              }

                                              var newVm = e.NewValue as MapControlModel;

                                              if (newVm != null)
                                              {
                                                  newVm.SetChart(_chart);
                                              }
                                          };
        }

        #region Helper Functions

        /// <summary>
        /// The x difference is used as it is, and the y difference is multiplied by 180 /
        /// WebMercator.MaxLatitude before the Euclidean length is taken. For example, dx 3 and a
        /// scaled dy of 4 give 5. Both click hit tests compare this against a pixel radius
        /// converted to data units.
        /// </summary>
        private static double GetD3AdjustedDistance(double x1, double y1, double x2, double y2)
        {
            //the map coordinates are projected, so the vertical difference
            //is scaled by 180 / WebMercator.MaxLatitude before the distance between the two points is measured.
            var latXs = x1 - x2;
            var latYs = (y1 - y2)*(180.0/WebMercator.MaxLatitude);

            return Math.Sqrt(latXs*latXs + latYs*latYs);
        }

        #endregion Helper Functions

        #region Map Selection

        /// <summary>
        /// A selection is applied in three steps. Unless it adds to the existing selection, files
        /// outside the area are deselected. Then a click or a drawn rectangle selects more files.
        /// Last, newly selected files are switched to chart display. Files without a D3Location1
        /// value are never selected here.
        /// </summary>
        private void MapSelectionApplied(object sender, SelectionAppliedEventArgs e)
        {
            if (!e.AddToExistingSelection)
            {
                // Selected files whose location lies inside the new area stay selected; every
                // other selected file, including one with no location, is cleared.
                foreach (var ytFile in ViewModel.FileListModel)
                {
                    if (ytFile.IsSelected)
                    {
                        if (ytFile.D3Location1.HasValue && e.SelectedArea.Contains((Point) ytFile.D3Location1))
                        {
                            continue;
                        }

                        ytFile.IsSelected = false;
                    }
                }
            }

            // A click is resolved by the point at XMin and YMin of the selected area. It is
            // matched against clusters when IsZoomOkForClusterDrawing holds, and against single
            // files otherwise.
            if (e.IsClickSelect)
            {
                var dataRect = _chart.Visible;
                // Clusters are used when 30 pixels span more than 0.0005 data units. For example,
                // a visible width of 10 over 1000 px gives 0.3, so clusters are used.
                if (Clusterer.IsZoomOkForClusterDrawing(dataRect.Width, _chart.Viewport.Output.Width))
                {
                    // BuildClusters returns a grid whose empty cells are null, hence the null
                    // check, and only clusters with no Parent are hit-tested.
                    var clusters = Clusterer.BuildClusters(ViewModel.FileListModel, _chart.Visible, _chart.Viewport.Output);

                    foreach (var cluster in clusters)
                    {
                        if (cluster != null)
                        {
                            if (cluster.Parent == null)
                            {
                                // The hit radius in data units is half the drawn cluster size in
                                // pixels, times the data units per pixel. For a size of 20 px, a
                                // visible width of 360 and an output width of 720 px, this is 10 *
                                // 0.5 = 5.
                                var clusterSizeGeography = PointsGraph.GetClusterSize(cluster.NumberOfPoints)/
                                                           2.0*_chart.Visible.Width/_chart.Viewport.Output.Width;

                                // The distance runs from the centre of the cluster's bounding box
                                // to the clicked point.
                                if (GetD3AdjustedDistance(
                                    (cluster.MinX + cluster.MaxX)/2.0, (cluster.MinY + cluster.MaxY)/2.0,
                                    e.SelectedArea.XMin, e.SelectedArea.YMin) < clusterSizeGeography)
                                {
                                    // A one-point cluster selects just its file. The break ends
                                    // the search at the first cluster hit, so later clusters are
                                    // not considered.
                                    if (cluster.NumberOfPoints == 1)
                                    {
                                        cluster.File.IsSelected = true;
                                        break;
                                    }

                                    // For a larger cluster, every unselected located file inside
                                    // its Min/Max box is selected, with the bounds inclusive.
                                    // Membership is decided by the box, not by the cluster's own
                                    // file list.
                                    foreach (var file in ViewModel.FileListModel)
                                    {
                                        if (!file.IsSelected && file.D3Location1.HasValue)
                                        {
                                            if ((cluster.MinX <= file.D3Location1.Value.X) &&
                                                (file.D3Location1.Value.X <= cluster.MaxX) &&
                                                (cluster.MinY <= file.D3Location1.Value.Y) &&
                                                (file.D3Location1.Value.Y <= cluster.MaxY))
                                            {
                                                file.IsSelected = true;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When zoomed in too far for clusters, the nearest unselected located file
                    // within a one-point cluster's radius is selected. The radius starts as the
                    // best distance, so a file wins only when strictly closer than it and than
                    // every earlier candidate, and ties keep the first.
                    var clusterSizeGeography = PointsGraph.GetClusterSize(1)/2.0*_chart.Visible.Width/
                                               _chart.Viewport.Output.Width;

                    FileModel theClosestYtFile = null;

                    var theClosestFileDistance = clusterSizeGeography;

                    foreach (var file in ViewModel.FileListModel)
                    {
                        if (!file.IsSelected && file.D3Location1.HasValue)
                        {
                            var distance = GetD3AdjustedDistance(e.SelectedArea.XMin, e.SelectedArea.YMin,
                                                                 file.D3Location1.Value.X, file.D3Location1.Value.Y);

                            if (distance < theClosestFileDistance)
                            {
                                theClosestYtFile = file;
                                theClosestFileDistance = distance;
                            }
                        }
                    }

                    // When no file is within range, the selection stays as the first step left it.
                    if (theClosestYtFile != null)
                    {
                        theClosestYtFile.IsSelected = true;
                    }
                }
            }
            else
            {
                // A drawn rectangle adds every unselected file whose location it contains.
                foreach (var file in ViewModel.FileListModel)
                {
                    if (!file.IsSelected && file.D3Location1.HasValue)
                    {
                        if (e.SelectedArea.Contains(file.D3Location1.Value))
                        {
                            file.IsSelected = true;
                        }
                    }
                }
            }


            // Selected files without a chart are switched on in list order until the count of
            // displayed charts reaches AppSettings.ChartsAutoLoadMaxNumber. With a limit of 5 and
            // 3 shown, at most 2 more are turned on; with 5 or more already shown, nothing
            // changes.
            var numOfFilesWithChartDisplayed =
                ViewModel.FileListModel.Count(f => f.IsChartDisplayed);

            if (numOfFilesWithChartDisplayed < AppSettings.ChartsAutoLoadMaxNumber)
            {
                foreach (var file in ViewModel.FileListModel)
                {
                    if (file.IsSelected && !file.IsChartDisplayed)
                    {
                        file.IsChartDisplayed = true;

                        numOfFilesWithChartDisplayed++;

                        if (numOfFilesWithChartDisplayed >= AppSettings.ChartsAutoLoadMaxNumber)
                        {
                            break;
                        }
                    }
                }
            }
        }

        #endregion Map Selection

        #region Handling Zooming

        /// <summary>
        /// Numpad or main-keyboard plus zooms in by 2 around the visible centre, and minus zooms
        /// out by 2. Marking the key handled keeps ordinary handlers further along the route from
        /// acting on it, while other keys pass through.
        /// </summary>
        private void ChartKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Add) || (e.Key == Key.OemPlus))
            {
                ViewModel.Chart.Visible = ViewModel.Chart.Visible.ZoomInToCenter(2.0);
                e.Handled = true;
            }
            else if ((e.Key == Key.Subtract) || (e.Key == Key.OemMinus))
            {
                ViewModel.Chart.Visible = ViewModel.Chart.Visible.ZoomOutFromCenter(2.0);
                e.Handled = true;
            }
        }

        #endregion Handling Zooming

        #region Handling Map Coordinates Control

        /// <summary>
        /// Builds the readout as latitude abbreviation and y, then longitude abbreviation and x,
        /// each formatted with the configured LatitudeLongitudeFormat. TwoLines adds a space after
        /// the first colon and a line break between the values; any other type separates them with
        /// two spaces.
        /// </summary>
        private static string GetLocationText(double x, double y)
        {
            return TalrarelGlobals.Localization.Lang.Common_LatitudeAbbreviation +
                   ":" + (AppSettings.MapCoordinatesControlType == MapCoordinatesControlType.TwoLines ? " " : "") +
                   TalrarelGlobals.LatitudeLongitude.LatitudeLongitudeConverter.NumberToString(y, true,
                                                                                          AppSettings.
                                                                                              LatitudeLongitudeFormat) +
                   (AppSettings.MapCoordinatesControlType == MapCoordinatesControlType.TwoLines ? "\r\n" : "  ") +
                   TalrarelGlobals.Localization.Lang.Common_LongitudeAbbreviation +
                   ":" +
                   TalrarelGlobals.LatitudeLongitude.LatitudeLongitudeConverter.NumberToString(x, false,
                                                                                          AppSettings.
                                                                                              LatitudeLongitudeFormat);
        }

        /// <summary>
        /// The pointer is converted from screen to viewport to geographic coordinates. Outside ±180
        /// longitude or ±85 latitude, the readout is hidden and no effect is set. Only a dragged
        /// FileModel that allows user coordinates gets the Move effect and a live readout.
        /// </summary>
        private void ChartDragOver(object sender, DragEventArgs e)
        {
            var p = _chart.Viewport.Transform.ScreenToViewport(e.GetPosition(_chart));
            var l = D3Mercator.D3MercatorToGeographic(p);

            if ((Math.Abs(l.X) > 180.0) || (Math.Abs(l.Y) > 85))
            {
                ViewModel.IsCoordinatesControlVisible = false;
                return;
            }

            var ytFile = e.Data.GetData(typeof (FileModel)) as FileModel;

            if (ytFile != null && ytFile.CanUserAssignCoordinate)
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;

                _coordinatesTextBlock.Text = GetLocationText(l.X, l.Y);

                ShowCoordinatesControlIfUserSettingsAllow();
            }
        }

        /// <summary>
        /// Uses the same conversion and range limits as ChartDragOver. An already mapped file is
        /// refused with a message. Otherwise its location is stored by file id through the file
        /// manager, with the configured default altitude cast to float.
        /// </summary>
        private void ChartDragDrop(object sender, DragEventArgs e)
        {
            var p = _chart.Viewport.Transform.ScreenToViewport(e.GetPosition(_chart));
            var l = D3Mercator.D3MercatorToGeographic(p);

            if ((Math.Abs(l.X) > 180.0) || (Math.Abs(l.Y) > 85))
            {
                ViewModel.IsCoordinatesControlVisible = false;
                return;
            }

            var ytFile = e.Data.GetData(typeof (FileModel)) as FileModel;

            if (ytFile!=null && ytFile.CanUserAssignCoordinate)
            {
                if (ytFile.IsMapped)
                {
                    MessageBox.Show(Window.GetWindow(this),
                                "This file has a manual location assigned already. " +
                                "To assign a new location, please remove the current one first - right-click on the file and select Location -> Remove manual location.",
                                "Error",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                ViewModel.FileListModel.CtdFileManager.UpdateFileUserSpecifiedLocation(ytFile.Id, l.X, l.Y,
                                                                            (float) AppSettings.GeneralDepthCalculationAltitudeWhenUndefined);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving during a drag hides the readout, whatever the setting.
        /// </summary>
        private void ChartDragLeave(object sender, DragEventArgs e)
        {
            ViewModel.IsCoordinatesControlVisible = false;
        }

        /// <summary>
        /// Shows the readout unless the coordinates control type is Hidden; callers set its text
        /// first.
        /// </summary>
        private void ShowCoordinatesControlIfUserSettingsAllow()
        {
            ViewModel.IsCoordinatesControlVisible =
                AppSettings.MapCoordinatesControlType != MapCoordinatesControlType.Hidden;
        }

        /// <summary>
        /// Applies the same conversion and ±180/±85 limits as the drag handlers, so within range
        /// the readout follows the pointer.
        /// </summary>
        private void ChartMouseMove(object sender, MouseEventArgs e)
        {
            var p = _chart.Viewport.Transform.ScreenToViewport(e.GetPosition(_chart));
            var l = D3Mercator.D3MercatorToGeographic(p);

            if ((Math.Abs(l.X) > 180.0) || (Math.Abs(l.Y) > 85))
            {
                ViewModel.IsCoordinatesControlVisible = false;
                return;
            }

            _coordinatesTextBlock.Text = GetLocationText(l.X, l.Y);

            ShowCoordinatesControlIfUserSettingsAllow();
        }

        private void ChartMouseLeave(object sender, MouseEventArgs e)
        {
            ViewModel.IsCoordinatesControlVisible = false;
        }

        #endregion Handling Map Coordinates Control
    }
}
