/*
 * Tests a tile map configuration by downloading tiles on a thread-pool thread. Each subdomain is
 * first probed alone with one level-5 tile; then the full configuration fetches four level-1 tiles
 * into a 2×2 image grid. A shared error flag stops further requests after any failure, and at the
 * end the UI thread either enables OK and hides the message or shows an error text.
 */
namespace Talrarel.Ctd.Dialogs.Maps
{
    using System;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Imaging;
    using Globals.Localization;
    using Map;
    using Microsoft.Research.DynamicDataDisplay.Charts.Maps;

    /// <summary>
    /// Interaction logic for TestMapSettingsDialog.xaml
    /// </summary>
    public sealed partial class TestMapSettingsDialog: Window
    {
        /// <summary>
        /// Layer that SetImageSource uses to build request URIs; it is replaced before each probe
        /// so the request goes to the chosen subdomain.
        /// </summary>
        private TileLayer _tileLayer;
        /// <summary>
        /// Set by SetImageSource on any caught failure and never cleared, so one failed download
        /// skips all later requests.
        /// </summary>
        private bool _hasError;

        public TestMapSettingsDialog(TileLayerConfiguration mapSettings)
        {
            InitializeComponent();
            ThreadPool.QueueUserWorkItem(o =>
            {
                for (var i = 0; i < mapSettings.Subdomains.Length; i++)
                {
                    _tileLayer = new TileLayer(new TileLayerConfiguration(mapSettings.LayerName, mapSettings.ParameterizedUrl, mapSettings.MaxLevel, new [] { mapSettings.Subdomains[i] }, mapSettings.MapDataProvidedBy));
                    // Probe tile only, with no image to fill: x is i mod 15 and y is i div 15, so
                    // the subdomain at index 16 requests tile (1, 1).
                    SetImageSource(null, i % 15, i / 15, 5);
                    if (_hasError)
                    {
                        break;
                    }
                }

                // If there is going to be an error, it would be already detected by the previous loop. So we just set _tileLayer again.
                _tileLayer = new TileLayer(mapSettings);

                if (!_hasError)
                {
                    // The four level-1 tiles cover x −1..0 and y −1..0; each request is skipped
                    // once an earlier one has failed.
                    SetImageSource(_image00, -1, 0, 1);
                }

                if (!_hasError)
                {
                    SetImageSource(_image10, 0, 0, 1);
                }

                if (!_hasError)
                {
                    SetImageSource(_image01, -1, -1, 1);
                }

                if (!_hasError)
                {
                    SetImageSource(_image11, 0, -1, 1);
                }

                // Controls can only be touched on the UI thread, so the final state is marshalled
                // through the dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!_hasError)
                        {
                            _okButton.IsEnabled = true;
                            _message.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            _message.Text = "Error occurred...";
                        }
                    }));
            });
        }

        private void SetImageSource(Image image, int x, int y, int level)
        {
            var memoryStream = new MemoryStream();

            try
            {
                var indexUri = new Uri(_tileLayer.CreateRequestUri(new TileIndex(x, y, level)));
                var req = (HttpWebRequest)WebRequest.Create(indexUri);
                req.UserAgent = _tileLayer.UserAgent;

                using (var response = req.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        responseStream.CopyTo(memoryStream);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        // Decodes the bytes once only to check that they form an image; a bad
                        // payload throws and is caught below. The stream is then rewound so the
                        // display step can decode it again.
                        BitmapFrame.Create(memoryStream);
                        memoryStream.Seek(0, SeekOrigin.Begin);
                    }
                }
            }
            catch (NotSupportedException)
            {
                _hasError = true;
            }
            catch (WebException)
            {
                _hasError = true;
            }
            catch (ProtocolViolationException)
            {
                _hasError = true;
            }
            catch (UriFormatException)
            {
                _hasError = true;
            }
            catch (IOException)
            {
                _hasError = true;
            }
            catch (FileFormatException)
            {
                _hasError = true;
            }

            if (!_hasError && image != null)
            {
                // Invoke blocks until the UI thread has created the frame, so the stream is read
                // before this method returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    image.Source = BitmapFrame.Create(memoryStream);
                }));
            }
        }
        
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog also closes it.
            DialogResult = true;
        }
    }
}
