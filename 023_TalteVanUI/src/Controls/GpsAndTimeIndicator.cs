/*
 * Draws a small status indicator: a satellite icon whose colour shows GPS power and fix quality,
 * followed by the local time as HH:mm. GPS driver events feed IsGpsPowered and GpsRecord through
 * GpsDriverEventHandler, and each setter requests a redraw only when its value actually changes. A
 * background thread wakes just after each minute boundary so the clock text is redrawn while GPS
 * is off. Dispose sets _isDisposed, which both the thread loop and the event handler check, and
 * detaches from the driver event.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Controls
{
    public sealed class GpsAndTimeIndicator : Control, IDisposable
    {
        public GpsAndTimeIndicator()
            : base(new Rectangle(2, 8, 56, 17))
        {
            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent += GpsDriverEventHandler;
            // The loop starts with 0:00 as the last shown time, so its first pass requests a
            // redraw except at exactly midnight UTC. While GPS is powered it requests none, and
            // the shown minute then refreshes only through the setters or other repaints. It runs
            // as a background thread, so it does not keep the process alive.
            new Thread(() =>
            {
                int lastHour = 0, lastMinute = 0;
                while (!_isDisposed)
                {
                    var utc = DateTime.UtcNow;
                    var hour = utc.Hour;
                    var minute = utc.Minute;
                    if (lastHour != hour || lastMinute != minute)
                    {
                        lastHour = hour;
                        lastMinute = minute;
                        if (!_isGpsPowered)
                        {
                            AppContext.SafeBeginInvoke((Action)NotifyChanged);
                        }
                    }

                    // Sleeps until half a second past the next minute: at 12:34:45 it waits (60 -
                    // 45) * 1000 + 500 = 15,500 ms. Because of this long sleep, the loop can
                    // notice _isDisposed up to about a minute after Dispose.
                    Thread.Sleep((60 - utc.Second) * 1000 + 500);
                }
            }) { IsBackground = true }.Start();
        }

        private readonly Font _font = Fonts.GetFont();
        /// <summary>
        /// Seeded from the driver at construction; after that, only GPS events change it.
        /// </summary>
        private bool _isGpsPowered = AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsPowered;
        /// <summary>
        /// This tells whether the GPS module is powered currently.
        /// </summary>
        public bool IsGpsPowered
        {
            get { return _isGpsPowered; }
            private set
            {
                if (_isGpsPowered == value) return;
                _isGpsPowered = value;
                NotifyChanged();
            }
        }

        private GpsRecord _gpsRecord;
        /// <summary>
        /// This is the latest GPS record; if it is null, then there isn't
        /// a GPS signal.
        /// </summary>
        public GpsRecord GpsRecord
        {
            get { return _gpsRecord; }
            private set
            {
                if (_gpsRecord == value) return;
                _gpsRecord = value;
                NotifyChanged();
            }
        }

        private bool _activeClientHasLocation;
        public bool ActiveClientHasLocation
        {
            get { return _activeClientHasLocation; }
            set
            {
                if (_activeClientHasLocation == value) return;
                _activeClientHasLocation = value;
                NotifyChanged();
            }
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            var location = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);

            // The clock colour defaults to the high-quality colour and keeps it when GPS is off,
            // or when GPS is powered but there is no record.
            var gpsIndicatorColor = Theme.GpsIndicatorIconHighQualityDataColor as Color?;
            // Draw satellite indicator
            if (_isGpsPowered)
            {
                var gpsRecord = _gpsRecord;
                var color = gpsRecord == null ? Theme.GpsIndicatorIconNoDataColor :
                    (gpsRecord.IsHighQuality ? Theme.GpsIndicatorIconHighQualityDataColor : Theme.GpsIndicatorIconLowQualityDataColor);
                graphics.DrawLine(color, location.X + 5, location.Y, location.X + 8, location.Y);
                graphics.DrawLine(color, location.X + 5, location.Y + 1, location.X + 8, location.Y + 1);
                graphics.DrawLine(color, location.X + 10, location.Y, location.X + 11, location.Y);
                graphics.DrawLine(color, location.X + 10, location.Y + 1, location.X + 11, location.Y + 1);
                graphics.DrawLine(color, location.X + 13, location.Y, location.X + 16, location.Y);
                graphics.DrawLine(color, location.X + 13, location.Y + 1, location.X + 16, location.Y + 1);
                // Draws a widening triangle under the dashes: row i spans x+10-i to x+11+i at
                // y+4+2i, so row 0 is 2 pixels wide and row 6 is 14 pixels wide at y+16.
                for (var i = 0; i < 7; i++)
                {
                    graphics.DrawLine(color, location.X + 10 - i, location.Y + 4 + i * 2, location.X + 10 + (i + 1), location.Y + 4 + i * 2);
                }

                if (gpsRecord != null)
                {
                    // When the device and satellite clocks agree within 60 s, the time is drawn
                    // steadily. Otherwise it blinks: it is drawn in the no-data colour on odd UTC
                    // seconds and hidden on even ones, where the colour is null.
                    if (Math.Abs((gpsRecord.DeviceTime - gpsRecord.SatelliteTime).TotalSeconds) < 60)
                    {
                        gpsIndicatorColor = Theme.GpsIndicatorIconHighQualityDataColor;
                    }
                    else
                    {
                        gpsIndicatorColor = (DateTime.UtcNow.Second % 2 != 0) ? Theme.GpsIndicatorIconNoDataColor as Color? : null;
                    }
                }
            }
            if (gpsIndicatorColor.HasValue)
            {
                var brush = new SolidBrush(gpsIndicatorColor.Value);
                // When GPS is powered, the text starts 20 pixels in so it clears the icon;
                // otherwise it starts 5 pixels in. It is centred vertically on the frame's midline
                // plus one pixel.
                graphics.GdiGraphics.DrawString(UIUtilities.UtcToLocalTime(DateTime.UtcNow).ToString("HH:mm", DateTimeFormatInfo.InvariantInfo), _font, brush,
                    location.X + (_isGpsPowered ? 20 : 5), location.Y + Frame.Height / 2f + 1f, new StringFormat
                    {
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Center,
                    });
            }
        }

        private void GpsDriverEventHandler(object sender, TalteVan.Framework.Device.GpsDriverEventArgs e)
        {
            // The _isDisposed check inside the invoked delegate drops events that arrive after
            // Dispose. Power is set before the record, so each change can raise its own redraw.
            AppContext.SafeInvoke((Action)(() =>
            {
                if (_isDisposed) return;
                IsGpsPowered = e.IsPowered;
                GpsRecord = e.GpsRecord;
            }));
        }

        private bool _isDisposed;
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent -= GpsDriverEventHandler;
        }
    }
}
