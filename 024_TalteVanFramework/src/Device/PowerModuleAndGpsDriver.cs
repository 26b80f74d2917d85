using System;
using System.Globalization;
using System.Text;
using System.Threading;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Common;
using TalteVan.Globals.HardwareLibraryMappings;

namespace TalteVan.Framework.Device
{
    /// <summary>
    /// The handheld's power module (battery voltage, power button, board clock, power off) and
    /// the GPS receiver it powers. The GPS is powered as FrameworkSettings.GpsMode asks: always,
    /// never, or (Manual) while a screen needs it. A PC (desktop mode) has neither board nor
    /// receiver: no battery reading is made (BatteryLevelMillivolts stays 0, which the battery
    /// checks ignore), the power button is never pressed, and GpsEvent reports the power state
    /// without time or position.
    /// </summary>
    /// <remarks>
    /// On the handheld the module and the GPS share the mainboard's power monitor port
    /// (HardwareBridge.MainboardOpenPowerMonitorPort): the GPS sends NMEA sentences ('$'), the
    /// module its own lines ('!'). The handheld writes '!' + text + CR to the module, the framing
    /// of the board library's SendMessageToPowerMonitor:
    ///   "!B"                 asks for a battery reading, answered "!B&lt;millivolts&gt;";
    ///   "!T&lt;yyyyMMddHHmmss&gt;" sets the module's clock (UTC);
    ///   "!OFF"               cuts the power.
    /// The board counts as present once it has answered. The GPS is switched on and off by the
    /// pulse of HardwareBridge.MainboardGpsOnOff; the power button is the mainboard's Power
    /// button, reported when it is released after the time it was held.
    /// </remarks>
    public class PowerModuleAndGpsDriver : IDisposable
    {
        private const int BoardAnswerTimeoutMs = 1000;
        private const int BatteryRequestIntervalMs = 60000;
        private const int BatteryFastRequestIntervalMs = 1000;
        private const int PowerButtonLongPressMs = 2000;

        private readonly object _syncRoot = new object();
        private readonly NativeSerialPortTextCommunicator _powerMonitorPort;
        private readonly AutoResetEvent _boardAnswered = new AutoResetEvent(false);
        private bool _isGpsNeeded;
        private bool _isGpsForcedOff;
        private bool _isDisposed;
        private DateTime? _gpsDate;

        public PowerModuleAndGpsDriver()
        {
            if (GlobalConstants.IsRunningOnDesktop)
                return;

            _powerMonitorPort = new NativeSerialPortTextCommunicator(HardwareBridge.MainboardOpenPowerMonitorPort()) { NewLine = "\r" };
            HardwareBridge.MainboardOnButton += OnMainboardButton;
            new Thread(PowerMonitorPortThread) { IsBackground = true }.Start();
            // Callers ask IsBoardPresent right after construction (the board test): the board's
            // answer to the first battery request is awaited.
            _boardAnswered.WaitOne(BoardAnswerTimeoutMs, false);
        }

        public event EventHandler<BatteryDriverEventArgs> BatteryLevelChanged;

        public event EventHandler<GpsDriverEventArgs> GpsEvent;

        public event EventHandler<PowerBoardPowerButtonUpEventArgs> PowerButtonUpEvent;

        /// <summary>
        /// Whether the power monitor board answered.
        /// </summary>
        public bool IsBoardPresent { get; private set; }

        /// <summary>
        /// The last battery reading (millivolts); 0 when none was made.
        /// </summary>
        public int BatteryLevelMillivolts { get; private set; }

        /// <summary>
        /// Asks for battery readings every second instead of every minute (battery screens).
        /// </summary>
        public bool BatteryLevelFastUpdate { get; set; }

        /// <summary>
        /// The last NMEA sentence received, for the board test.
        /// </summary>
        public string DiagnosticsGpsMessage { get; private set; }

        public bool IsGpsPowered { get; private set; }

        /// <summary>
        /// Set while a screen waits for GPS time or position; in Manual mode this powers the GPS.
        /// </summary>
        public bool IsGpsNeeded
        {
            get { return _isGpsNeeded; }
            set
            {
                _isGpsNeeded = value;
                if (value)
                    _isGpsForcedOff = false;
                EnsureGpsPowerProperlyConfigured();
            }
        }

        /// <summary>
        /// Powers the GPS on or off as the GPS mode and the current needs ask, and tells the
        /// listeners when that changes.
        /// </summary>
        public void EnsureGpsPowerProperlyConfigured()
        {
            bool changed;
            lock (_syncRoot)
            {
                var powered = !_isDisposed && !_isGpsForcedOff &&
                              (FrameworkSettings.GpsMode == GpsMode.AlwaysOn ||
                               FrameworkSettings.GpsMode == GpsMode.Manual && _isGpsNeeded);
                changed = powered != IsGpsPowered;
                IsGpsPowered = powered;
                // The receiver's on/off line toggles its power, so it is pulsed once per change.
                if (changed && _powerMonitorPort != null)
                    HardwareBridge.MainboardGpsOnOff();
            }
            if (changed)
                GpsEvent?.Invoke(this, new GpsDriverEventArgs(IsGpsPowered, null, null));
        }

        /// <summary>
        /// Turns the GPS off (going to sleep) until it is needed again or reconfigured on wake.
        /// </summary>
        public void ForceGpsPowerOff()
        {
            _isGpsForcedOff = true;
            EnsureGpsPowerProperlyConfigured();
            _isGpsForcedOff = false;
        }

        /// <summary>
        /// Copies the system clock into the power board's clock, which keeps time while the
        /// handheld is off. Without a board the system clock is the only clock: nothing to copy.
        /// </summary>
        public void PowerBoardUpdateBoardTime()
        {
            if (_powerMonitorPort != null)
                SendToBoard("!T" + DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Cuts the power, after the GPS is off. Without a board (desktop mode) nothing is switched
        /// off.
        /// </summary>
        public void ShutDown()
        {
            Dispose();
            if (_powerMonitorPort != null)
                SendToBoard("!OFF");
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                if (_isDisposed)
                    return;
                _isDisposed = true;
            }
            EnsureGpsPowerProperlyConfigured();
            if (_powerMonitorPort != null)
                HardwareBridge.MainboardOnButton -= OnMainboardButton;
            BatteryLevelChanged = null;
            PowerButtonUpEvent = null;
        }

        private void SendToBoard(string message)
        {
            lock (_powerMonitorPort)
                _powerMonitorPort.WriteLine(message);
        }

        private void OnMainboardButton(MainboardButtonCode buttonCode, int durationMs)
        {
            // A zero duration is the press; the release carries the time the button was held.
            if (buttonCode == MainboardButtonCode.Power && durationMs > 0)
                PowerButtonUpEvent?.Invoke(this, new PowerBoardPowerButtonUpEventArgs(durationMs >= PowerButtonLongPressMs));
        }

        /// <summary>
        /// Asks the board for the battery level at the current rate and hands each line received
        /// to OnLine, until the driver is disposed.
        /// </summary>
        private void PowerMonitorPortThread()
        {
            var received = new StringBuilder();
            var lastBatteryRequest = 0;
            var isFirstRequest = true;
            while (!_isDisposed)
            {
                try
                {
                    var interval = BatteryLevelFastUpdate ? BatteryFastRequestIntervalMs : BatteryRequestIntervalMs;
                    if (isFirstRequest || unchecked(Environment.TickCount - lastBatteryRequest) >= interval)
                    {
                        isFirstRequest = false;
                        lastBatteryRequest = Environment.TickCount;
                        SendToBoard("!B");
                    }
                    received.Append(_powerMonitorPort.ReadExisting());
                    for (var end = IndexOfLineEnd(received); end >= 0; end = IndexOfLineEnd(received))
                    {
                        var line = received.ToString(0, end).Trim();
                        received.Remove(0, end + 1);
                        if (line.Length > 0)
                            OnLine(line);
                    }
                }
                catch (Exception)
                {
                    // A failed read or write is tried again on the next round.
                    Thread.Sleep(BatteryFastRequestIntervalMs);
                }
                Thread.Sleep(100);
            }
        }

        private static int IndexOfLineEnd(StringBuilder text)
        {
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\r' || text[i] == '\n')
                    return i;
            }
            return -1;
        }

        private void OnLine(string line)
        {
            int millivolts;
            if (line.StartsWith("!B", StringComparison.Ordinal) &&
                int.TryParse(line.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out millivolts))
            {
                BatteryLevelMillivolts = millivolts;
                IsBoardPresent = true;
                _boardAnswered.Set();
                BatteryLevelChanged?.Invoke(this, new BatteryDriverEventArgs(millivolts));
            }
            else if (line.StartsWith("$", StringComparison.Ordinal) && IsNmeaChecksumValid(line))
            {
                DiagnosticsGpsMessage = line;
                OnNmeaSentence(line.Substring(1, line.LastIndexOf('*') - 1).Split(','));
            }
        }

        /// <summary>
        /// The two hex digits after '*' are the XOR of the characters between '$' and '*'.
        /// </summary>
        private static bool IsNmeaChecksumValid(string sentence)
        {
            var star = sentence.LastIndexOf('*');
            if (star < 0 || star + 3 != sentence.Length)
                return false;
            var checksum = 0;
            for (var i = 1; i < star; i++)
                checksum ^= sentence[i];
            return string.Equals(checksum.ToString("X2", CultureInfo.InvariantCulture), sentence.Substring(star + 1), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// RMC gives the date (when its fix is valid); GGA the time of day, the position and the
        /// fix quality. Each GGA is reported, with the satellite time once the date is known and
        /// with the position when there is a fix.
        /// </summary>
        private void OnNmeaSentence(string[] fields)
        {
            var type = fields[0];
            TimeSpan timeOfDay;
            if (type.EndsWith("RMC", StringComparison.Ordinal) && fields.Length > 9 && fields[2] == "A")
            {
                DateTime date;
                if (DateTime.TryParseExact(fields[9], "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    _gpsDate = date;
            }
            else if (type.EndsWith("GGA", StringComparison.Ordinal) && fields.Length > 11 && TryParseNmeaTime(fields[1], out timeOfDay))
            {
                DateTime? gpsTime = null;
                if (_gpsDate.HasValue)
                    gpsTime = DateTime.SpecifyKind(_gpsDate.Value + timeOfDay, DateTimeKind.Utc);

                GpsRecord record = null;
                int fixQuality, satellites;
                double latitude, longitude, hdop, altitude, geoidalSeparation;
                if (int.TryParse(fields[6], NumberStyles.Integer, CultureInfo.InvariantCulture, out fixQuality) && fixQuality > 0 &&
                    TryParseNmeaDegrees(fields[2], fields[3], out latitude) &&
                    TryParseNmeaDegrees(fields[4], fields[5], out longitude) &&
                    int.TryParse(fields[7], NumberStyles.Integer, CultureInfo.InvariantCulture, out satellites) &&
                    double.TryParse(fields[8], NumberStyles.Float, CultureInfo.InvariantCulture, out hdop) &&
                    double.TryParse(fields[9], NumberStyles.Float, CultureInfo.InvariantCulture, out altitude) &&
                    double.TryParse(fields[11], NumberStyles.Float, CultureInfo.InvariantCulture, out geoidalSeparation))
                {
                    var satelliteTime = gpsTime ?? DateTime.SpecifyKind(DateTime.UtcNow.Date + timeOfDay, DateTimeKind.Utc);
                    record = new GpsRecord(DateTime.UtcNow, satelliteTime, latitude, longitude, fixQuality, satellites, hdop, altitude, geoidalSeparation);
                }
                GpsEvent?.Invoke(this, new GpsDriverEventArgs(IsGpsPowered, gpsTime, record));
            }
        }

        /// <summary>
        /// "hhmmss" or "hhmmss.sss".
        /// </summary>
        private static bool TryParseNmeaTime(string text, out TimeSpan timeOfDay)
        {
            int hours, minutes;
            double seconds;
            timeOfDay = TimeSpan.Zero;
            if (text.Length < 6 ||
                !int.TryParse(text.Substring(0, 2), NumberStyles.None, CultureInfo.InvariantCulture, out hours) ||
                !int.TryParse(text.Substring(2, 2), NumberStyles.None, CultureInfo.InvariantCulture, out minutes) ||
                !double.TryParse(text.Substring(4), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out seconds))
                return false;
            timeOfDay = new TimeSpan(hours, minutes, 0) + TimeSpan.FromSeconds(seconds);
            return true;
        }

        /// <summary>
        /// "dddmm.mmmm" with its hemisphere; south and west are negative.
        /// </summary>
        private static bool TryParseNmeaDegrees(string text, string hemisphere, out double degrees)
        {
            if (!double.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out degrees))
                return false;
            var wholeDegrees = Math.Floor(degrees / 100);
            degrees = wholeDegrees + (degrees - wholeDegrees * 100) / 60;
            if (hemisphere == "S" || hemisphere == "W")
                degrees = -degrees;
            return hemisphere == "N" || hemisphere == "S" || hemisphere == "E" || hemisphere == "W";
        }
    }
}
