using System.Windows.Media.Imaging;
using TalteVan.Framework.UI.Charting.Frame;

namespace TalteVan.Clients.Wpf.Controls.Charting
{
    /// <summary>
    /// One vertical axis of a chart: the configuration to show and the last bitmap of its layers.
    /// Redraw (run on a worker thread) draws the current configuration; a result is kept only if
    /// the configuration was not replaced meanwhile.
    /// </summary>
    public sealed class ChartVerticalAxisConfigurationAndBitmap
    {
        private readonly object _lock = new object();
        private VerticalAxisConfiguration _currentConfiguration;
        private Rendering _lastRendering = Rendering.None;

        /// <summary>A bitmap and the configuration it was drawn for.</summary>
        public sealed class Rendering
        {
            public static readonly Rendering None = new Rendering(null, null);

            public Rendering(VerticalAxisConfiguration configuration, BitmapSource bitmap)
            {
                Configuration = configuration;
                Bitmap = bitmap;
            }

            public VerticalAxisConfiguration Configuration { get; }
            public BitmapSource Bitmap { get; }
        }

        public VerticalAxisConfiguration CurrentConfiguration
        {
            get { lock (_lock) return _currentConfiguration; }
            set { lock (_lock) _currentConfiguration = value; }
        }

        public Rendering LastRendering
        {
            get { lock (_lock) return _lastRendering; }
        }

        /// <summary>True while the current configuration has not been drawn (a too small one is never drawn).</summary>
        public bool RedrawNeeded
        {
            get
            {
                lock (_lock)
                    return _currentConfiguration != null && _currentConfiguration != _lastRendering.Configuration
                        && _currentConfiguration.PixelWidth >= XamlRenderer.MinBitmapWidthHeight
                        && _currentConfiguration.PixelHeight >= XamlRenderer.MinBitmapWidthHeight;
            }
        }

        public void Redraw()
        {
            var configuration = CurrentConfiguration;
            if (configuration == null)
                return;

            BitmapSource bitmap;
            using (var renderer = new BitmapRenderer(configuration.PixelWidth, configuration.PixelHeight))
            {
                foreach (var layer in configuration.Layers)
                    layer.Draw(renderer, configuration);
                bitmap = renderer.ToBitmapSource();
            }

            lock (_lock)
            {
                if (_currentConfiguration == configuration)
                    _lastRendering = new Rendering(configuration, bitmap);
            }
        }

        /// <summary>Drops the bitmap and the configuration, so nothing of an earlier model is drawn or kept.</summary>
        public void ClearLastRenderingAndCancelPendingRedraw()
        {
            lock (_lock)
            {
                _lastRendering = Rendering.None;
                _currentConfiguration = null;
            }
        }
    }
}
