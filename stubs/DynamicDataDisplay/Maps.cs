// Stand-in for DynamicDataDisplay's map layer: a map is a renderer,
// so the stand-in keeps its tile server, cache settings and child elements and draws nothing;
// tile servers build the address of a tile but fetch nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay.Charts.Maps;

namespace Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network
{
    /// <summary>A server of map tiles, addressed by tile index.</summary>
    public abstract class SourceTileServer
    {
        public string ServerName { get; set; }
        public int MaxLevel { get; set; }
        public string UserAgent { get; set; }

        /// <summary>The address of one tile.</summary>
        public abstract string CreateRequestUri(TileIndex index);
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Maps
{
    /// <summary>A tile: x and y counted from the centre of the map (y northwards) at a zoom level.</summary>
    public struct TileIndex
    {
        public TileIndex(long x, long y, double level)
            : this()
        {
            X = x;
            Y = y;
            Level = level;
        }

        public long X { get; private set; }
        public long Y { get; private set; }
        public double Level { get; private set; }
    }

    public enum CacheLocation
    {
        ApplicationData,
        CustomPath
    }

    /// <summary>The disk cache of a map's tiles.</summary>
    public sealed class FileSystemTileServer
    {
        public string ServerName { get; set; }
        public CacheLocation CacheLocation { get; set; }
        public string CachePath { get; set; }
    }

    /// <summary>A background map layer of a plotter.</summary>
    public class Map : FrameworkElement, IPlotterElement
    {
        private Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network.SourceTileServer _sourceTileServer;

        public Map()
        {
            Children = new Collection<UIElement>();
        }

        public Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network.SourceTileServer SourceTileServer
        {
            get { return _sourceTileServer; }
            set
            {
                _sourceTileServer = value;
                FileTileServer = value == null ? null : new FileSystemTileServer { ServerName = value.ServerName };
            }
        }

        public FileSystemTileServer FileTileServer { get; private set; }

        public Collection<UIElement> Children { get; private set; }

        public Plotter Plotter { get; private set; }

        public void OnPlotterAttached(Plotter plotter)
        {
            Plotter = plotter;
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            Plotter = null;
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>A panel whose children are placed by the data rectangle set with ViewportPanel.</summary>
    public class ViewportHostPanel : Canvas
    {
    }

    public static class ViewportPanel
    {
        public static readonly DependencyProperty ViewportBoundsProperty = DependencyProperty.RegisterAttached(
            "ViewportBounds", typeof(DataRect), typeof(ViewportPanel), new FrameworkPropertyMetadata(DataRect.Empty));

        public static void SetViewportBounds(DependencyObject obj, DataRect value)
        {
            obj.SetValue(ViewportBoundsProperty, value);
        }

        public static DataRect GetViewportBounds(DependencyObject obj)
        {
            return (DataRect)obj.GetValue(ViewportBoundsProperty);
        }
    }
}
