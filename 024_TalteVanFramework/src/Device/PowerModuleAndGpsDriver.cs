using System;
using TalteVan.Framework.Utilities;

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
    public class PowerModuleAndGpsDriver : IDisposable
    {
        private readonly object _syncRoot = new object();
        private bool _isGpsNeeded;
        private bool _isGpsForcedOff;
        private bool _isDisposed;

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
        }

        /// <summary>
        /// Cuts the power. Without a board (desktop mode) nothing is switched off.
        /// </summary>
        public void ShutDown()
        {
            Dispose();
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
            BatteryLevelChanged = null;
            PowerButtonUpEvent = null;
        }
    }
}
