/*
 * Singleton model behind the map view: it owns the points graph and the tile map background on a
 * ChartPlotter and keeps them in step with the file list and the app settings. The constructor
 * subscribes to collection, selection, snapshot and displayed-chart changes on the FileListModel
 * and to file updates from its CtdFileManager. Each of those handlers only schedules a refresh on
 * the points graph, which exists only after SetChart has received a plotter. Settings changes
 * either rebuild the background layer or schedule a refresh, and Dispose removes every
 * subscription the constructor added.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Maps;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.GeoreferencedImages;
using Talrarel.Ctd.Map;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Ctd.SharedModels.GeoreferencedImages;
using Talrarel.Ctd.UserControls.Map.Points;
using Talrarel.Framework.Ioc;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.UserControls.Map
{
    [Component(Lifestyle.Singleton)]
    public sealed class MapControlModel : IDisposable, INotifyPropertyChanged, Talrarel.Framework.UI.IControlModel
    {
        /// <summary>Handed in by the container; the view base classes ask for it.</summary>
        [Unity.Dependency]
        public Talrarel.Framework.Ioc.IResolver Resolver { get; set; }

        #region Class Member Declarations
        
        /// <summary>
        /// Created in SetChart and cleared when SetChart gets null; every refresh handler checks it
        /// for null, so events that arrive before a chart is attached are ignored.
        /// </summary>
        private PointsGraph _pointsGraph;
        private bool _isCoordinatesControlVisible;
        /// <summary>
        /// Last applied map name and up-cast flag, compared in AppSettingsUpdated to decide which
        /// kind of update is needed.
        /// </summary>
        private string _backgroundMapName;
        private bool _displayUpCastLocation;
        private string _copyrightMessage;
        
        #endregion

        #region Constructors and Destructor
        
        public MapControlModel(FileListModel fileListModel)
        {
            FileListModel = fileListModel;
            ((INotifyCollectionChanged)FileListModel).CollectionChanged += FileListModelCollectionChanged;             // add = CollectionChanged
            FileListModel.SelectionChanged += FileListModelSelectionChanged;               // selection change
            FileListModel.ThreadSafeListSnapshotUpdated += FileListModelThreadSafeListSnapshotUpdated;
            FileListModel.DisplayedChartsSelectionChanged += FileListModelDisplayedChartsSelectionChanged;
            FileListModel.CtdFileManager.CtdFileUpdated += CtdFileManagerFileUpdated;      // file updated, such as after apply filter
            // Seeding the cached values here means a later SettingsUpdated reacts only to values
            // that differ from these.
            _backgroundMapName = AppSettings.MapName;
            _displayUpCastLocation = AppSettings.MapDisplayUpCastLocation;
            AppSettings.SettingsUpdated += AppSettingsUpdated;
        }
        
        private void FileListModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) // e.g. FileModel added or deleted
        {
            if (_pointsGraph != null)
            {
                _pointsGraph.ScheduleRefreshGraph();
            }
        }

        private void FileListModelDisplayedChartsSelectionChanged(object sender, FileSelectionChangedEventArgs e)
        {
            if (_pointsGraph != null)
            {
                _pointsGraph.ScheduleRefreshGraph();
            }
            
        }
        private void FileListModelSelectionChanged(object sender, FileSelectionChangedEventArgs e)
        {
            if (_pointsGraph != null)
            {
                _pointsGraph.ScheduleRefreshGraph();
            }
        }

        private void FileListModelThreadSafeListSnapshotUpdated(object sender, EventArgs e)
        {
            if (_pointsGraph != null)
            {
                _pointsGraph.ScheduleRefreshGraph();
            }
        }
        private void CtdFileManagerFileUpdated(object sender, CtdFileUpdatedEventArgs e)
        {
            if (_pointsGraph != null)
            {
                _pointsGraph.ScheduleRefreshGraph();
            }
        }
        #endregion
    
        /// <summary>
        /// A non-null plotter can be attached only once; a second one throws unless null was passed
        /// in between, which clears Chart and the graph reference. Attaching adds the points graph
        /// at z-index 10, above the map layer at 5, and then builds the background.
        /// </summary>
        public void SetChart(ChartPlotter chart) {
            if (chart == null) {
                Chart = null;
                _pointsGraph = null;
            } else {
                if (Chart != null) {
                    throw new InvalidOperationException("MapControlModel.Chart already assigned.");
                }
    
                Chart = chart;
    
                _pointsGraph = new PointsGraph(this);
                Chart.Children.Add(_pointsGraph);
                Panel.SetZIndex(_pointsGraph, 10);
    
                RecreateBackgroundLayer();
            }
        }
    
        public ChartPlotter Chart { get; private set; }

        public FileListModel FileListModel { get; private set; }

        public bool IsCoordinatesControlVisible
        {
            get { return _isCoordinatesControlVisible; }
            set
            {
                if (_isCoordinatesControlVisible != value)
                {
                    _isCoordinatesControlVisible = value;
                    NotifyPropertyChanged("IsCoordinatesControlVisible");
                }
            }
        }

        public string CopyrightMessage
        {
            get { return _copyrightMessage; }
            set
            {
                if (_copyrightMessage != value)
                {
                    _copyrightMessage = value;
                    NotifyPropertyChanged("CopyrightMessage");
                }
            }
        }
        
        #region Zoom

        /// <summary>
        /// Padding added on each side of the zoomed extent: 5% of the span, but at least 0.005 data
        /// units, so a single point or points in a line still give a rectangle with non-zero size.
        /// </summary>
        private const double ZoomBufferFactor = 0.05;
        private const double MinZoomBuffer = 0.005;

        public void ZoomWorld()
        {
            if (Chart != null)
            {
                Chart.Visible = PointsGraph.WorldExtent;
            }
        }

        /// <summary>
        /// Bounds the D3Location1 of every file in FileListModel when zoomToFiltered is true,
        /// otherwise only of selected files; files without that location are skipped. If nothing
        /// qualifies, xMin stays at Double.MaxValue and the view is left unchanged. Example: x from
        /// 10 to 20 gives a buffer of 0.5 and a visible x range of 9.5 to 20.5; a single point at
        /// x=3 gives the minimum buffer 0.005 and a range of 2.995 to 3.005.
        /// </summary>
        public void ZoomToSelectedOrFiltered(bool zoomToFiltered)
        {
            if (Chart != null)
            {
                double xMin = Double.MaxValue;
                double xMax = Double.MinValue;
                double yMin = Double.MaxValue;
                double yMax = Double.MinValue;

                foreach (FileModel fileModel in FileListModel)
                {
                    if (fileModel.D3Location1 != null)
                    {
                        if (zoomToFiltered || fileModel.IsSelected)
                        {
                            if (xMin > fileModel.D3Location1.Value.X)
                            {
                                xMin = fileModel.D3Location1.Value.X;
                            }

                            if (xMax < fileModel.D3Location1.Value.X)
                            {
                                xMax = fileModel.D3Location1.Value.X;
                            }

                            if (yMin > fileModel.D3Location1.Value.Y)
                            {
                                yMin = fileModel.D3Location1.Value.Y;
                            }
                            if (yMax < fileModel.D3Location1.Value.Y)
                            {
                                yMax = fileModel.D3Location1.Value.Y;
                            }
                        }
                    }
                }

                if (xMin != Double.MaxValue)
                {
                    double xBuffer = ZoomBufferFactor * (xMax - xMin);
                    if (xBuffer < MinZoomBuffer)
                    {
                        xBuffer = MinZoomBuffer;
                    }

                    xMin = xMin - xBuffer;
                    xMax = xMax + xBuffer;

                    double yBuffer = ZoomBufferFactor * (yMax - yMin);
                    if (yBuffer < MinZoomBuffer)
                    {
                        yBuffer = MinZoomBuffer;
                    }

                    yMin = yMin - yBuffer;
                    yMax = yMax + yBuffer;

                    // DataRect is built from the lower-left corner plus width and height, hence
                    // the differences.
                    Chart.Visible = new DataRect(xMin, yMin, xMax - xMin, yMax - yMin);
                }
            }
        }

        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// A map-settings change or a different map name rebuilds the whole background. Only when
        /// neither applies is the up-cast flag compared, and a change there merely schedules a
        /// points refresh. If both change in one update, only the first branch runs, so
        /// _displayUpCastLocation keeps its old value until a later update.
        /// </summary>
        private void AppSettingsUpdated(object sender, EventArgs e)
        {
            if (AppSettings.MapSettingsUpdated || _backgroundMapName != AppSettings.MapName)
            {
                _backgroundMapName = AppSettings.MapName;
                RecreateBackgroundLayer();
            }
            else if (_displayUpCastLocation != AppSettings.MapDisplayUpCastLocation)
            {
                _displayUpCastLocation = AppSettings.MapDisplayUpCastLocation;
                if (_pointsGraph != null)
                {
                    _pointsGraph.ScheduleRefreshGraph();
                }
            }
        }

        #region IDisposable

        private bool _disposed;
        public void Dispose()
        {
            // The flag turns repeated Dispose calls into no-ops, so each handler is removed once.
            if (!_disposed)
            {
                _disposed = true;
                ((INotifyCollectionChanged)FileListModel).CollectionChanged -= FileListModelCollectionChanged;
                FileListModel.SelectionChanged -= FileListModelSelectionChanged;
                FileListModel.ThreadSafeListSnapshotUpdated -= FileListModelThreadSafeListSnapshotUpdated;
                FileListModel.DisplayedChartsSelectionChanged -= FileListModelDisplayedChartsSelectionChanged;
                FileListModel.CtdFileManager.CtdFileUpdated -= CtdFileManagerFileUpdated;
                AppSettings.SettingsUpdated -= AppSettingsUpdated;
            }
        }

        #endregion

        #region Background Map
        
        private void RecreateBackgroundLayer()
        {
            if (Chart == null)
            {
                return;
            }

            // Remove existing layers:
            Chart.Children.RemoveAll(typeof(Microsoft.Research.DynamicDataDisplay.Charts.Maps.Map));
    
            // Add map layer:
            Microsoft.Research.DynamicDataDisplay.Charts.Maps.Map map = new Microsoft.Research.DynamicDataDisplay.Charts.Maps.Map();
            Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network.SourceTileServer tileServer = MapSettings.GetMapByName(AppSettings.MapName);
            if (tileServer == null)
            {
                CopyrightMessage = null;
                return;
            }
            map.SourceTileServer = tileServer;
            Chart.Children.Add(map);
            Panel.SetZIndex(map, 5);

            // Only a file-system cache with a non-empty server name gets the custom folder; any
            // other cache keeps the location the map gave it.
            FileSystemTileServer fileSystemTileServer = map.FileTileServer as FileSystemTileServer;
            if (fileSystemTileServer != null && !String.IsNullOrEmpty(fileSystemTileServer.ServerName))
            {
                fileSystemTileServer.CacheLocation = CacheLocation.CustomPath;
                fileSystemTileServer.CachePath = Constants.GetMapCacheFolder(fileSystemTileServer.ServerName);
            }

            string copyrightMessage;
            OfflineMapLayer offlineMapLayer = tileServer as OfflineMapLayer;
            if (offlineMapLayer != null)
            {
                copyrightMessage = offlineMapLayer.MapDataProvidedBy;
            }
            else
            {
                // Any server that is not an OfflineMapLayer is cast to TileLayer, and the cast
                // throws InvalidCastException if it is neither.
                copyrightMessage = ((TileLayer)(object)tileServer).MapDataProvidedByMessage;
            }

            if (String.IsNullOrEmpty(copyrightMessage))
            {
                CopyrightMessage = null;
            }
            else
            {
                // Example: a provider text of "X" gives the localized prefix, a space and then
                // "X"; a null or empty provider text leaves the message null.
                CopyrightMessage = Lang.Common_MapMessage_MapDataProvidedBy + " " + copyrightMessage;
            }

            // Add georeferenced images:
            IEnumerable<GeoreferencedImageModel> geoImageCollection = GeoreferencedImageSettings.GetAllImages().Where(i => i.IsVisible == true);
            // Count() and the later Reverse() each enumerate the deferred Where query, so
            // GetAllImages is called for each.
            if (geoImageCollection.Count() > 0)
            {
                ViewportHostPanel imagePanel = new ViewportHostPanel();

                // Images are added in reverse of their settings order. All of them are children of
                // one panel with no z-index of their own, so the first listed image is added last
                // and draws on top.
                foreach (GeoreferencedImageModel geoImageModel in geoImageCollection.Reverse())
                {
                    // An image that cannot be decoded (NotSupportedException) or read
                    // (IOException) is written to debug output and skipped. Other exceptions
                    // propagate, such as a UriFormatException from a malformed FilePath in the Uri
                    // constructor.
                    try
                    {
                        BitmapImage bitmap = new BitmapImage(new Uri(geoImageModel.FilePath));
                        GeoreferencedImage geoImage = new GeoreferencedImage(bitmap, geoImageModel.Projection);
                        Image image = new Image { Source = bitmap };
                        imagePanel.Children.Add(image);
                        ViewportPanel.SetViewportBounds(image, geoImage.D3MercatorDataRect);
                        Panel.SetZIndex(imagePanel, 100);
                        // Transparency is a percentage: 30 gives an opacity of (100 - 30) / 100 =
                        // 0.7, and 0 gives a fully opaque image.
                        image.Opacity = (100.0 - geoImageModel.Transparency) / 100.0;
                        image.Stretch = Stretch.Fill;
                    }
                    catch (NotSupportedException nex)
                    {
                        System.Diagnostics.Debug.WriteLine(nex.Message);
                    }
                    catch (IOException ioex)
                    {
                        System.Diagnostics.Debug.WriteLine(ioex.Message);
                    }
                }

                // The panel is added even when every image failed, in which case it is empty.
                map.Children.Add(imagePanel);
            }
        }
#endregion
    }
}
