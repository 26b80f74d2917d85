/*
 * Owns the device drivers and sends beeps, screen brightness, power-off and soft reset to the
 * mainboard, while on the desktop most calls return early or use the system beep. The constructor
 * initializes global hardware control before it creates the power/GPS, CPU speed and keypad
 * drivers. Power-off and soft reset both set the global powering-off indicator first. Then, on a
 * background thread, they wait until the CPU speed driver no longer reports the data file write
 * cache client, flush disks, and shut down or reset. Dispose releases the power/GPS and keypad
 * drivers and deinitializes hardware control, once.
 */
using System;
using System.Media;
using System.Threading;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;
using TalteVan.Localization;

namespace TalteVan.Framework.Device
{
    public class HardwareManager : IDisposable
    {
        /// <summary>
        /// Static, so every instance shares one brightness value and it can be set before any
        /// manager exists.
        /// </summary>
        static private ScreenBrightness _screenBrightness;

        public CpuSpeedDriver CpuSpeedDriver { get; private set; }
        public KeypadDriver KeypadDriver { get; private set; }
        public PowerModuleAndGpsDriver PowerModuleAndGpsDriver { get; private set; }

        private bool _isCurrentlyProcessingBeep;
        private bool _powerOffStarted;
        private bool _isDisposed;

        public HardwareManager()
        {
            if (!GlobalConstants.IsRunningOnDesktop)
            {
                GlobalHardwareControl.Initialize();
            }

            PowerModuleAndGpsDriver = new PowerModuleAndGpsDriver();
            CpuSpeedDriver = new CpuSpeedDriver();
            KeypadDriver = new KeypadDriver();
        }


        static public ScreenBrightness ScreenBrightness
        {
            get { return _screenBrightness; }
            set
            {
                _screenBrightness = value;
                if (GlobalConstants.IsRunningOnDesktop)
                {
                    return;
                }
                // The cast applies to the duty cycle before the integer division, so 65500 gives
                // 100 and anything below 655 gives 0.
                HardwareBridge.MainboardLcdBrightness = (uint)_screenBrightness.GetDutyCycle() / 655u;
            }
        }

        public void Beep(bool isMajorEvent)
        {
            // Never suppresses every beep; MajorEvents suppresses only calls with isMajorEvent
            // false.
            if (FrameworkSettings.BeeperUsage == BeeperUsage.Never || FrameworkSettings.BeeperUsage == BeeperUsage.MajorEvents && !isMajorEvent)
            {
                return;
            }

            // If the user wants us to beep and we're running, we beeeeeeep.
            if (GlobalConstants.IsRunningOnDesktop)
            {
                SystemSounds.Beep.Play();
                return;
            }

            // If we're already busy beeeeeeping, the user knows it, we do not bother...
            if (_isCurrentlyProcessingBeep)
            {
                return;
            }
            // The flag is set before the thread starts, so calls made while a beep plays are
            // dropped, not queued.
            _isCurrentlyProcessingBeep = true;
            // ...we beeeeeeep in a separate thread, so as to not delay the app even at all
            new Thread(() =>
            {
                try
                {
                    HardwareBridge.MainboardBeep(2000, 300);
                }
                finally
                {
                    // Cleared in finally so a failing beep call does not block all later beeps.
                    _isCurrentlyProcessingBeep = false;
                }
            })
            { IsBackground = true }.Start();
        }

        public void PowerOff()
        {
            // PowerOff does nothing on the desktop or before the power module driver exists.
            if (GlobalConstants.IsRunningOnDesktop || PowerModuleAndGpsDriver == null)
            {
                return;
            }
            // A second call would start another shutdown thread, so only the first call proceeds.
            if (_powerOffStarted)
            {
                return;
            }
            _powerOffStarted = true;
            // Set before the thread starts, so a SoftReset called meanwhile sees the indicator and
            // returns.
            GlobalHardwareControl.SetIsPoweringOff();
            new Thread(() =>
            {
                WaitForPendingDataFileCacheWrites(this);
                GlobalHardwareControl.FlushDisks();
                PowerModuleAndGpsDriver.ShutDown();

                // After ShutDown the thread idles forever instead of returning.
                while (true)
                {
                    Thread.Sleep(100);
                }
            })
            { IsBackground = true }.Start();
        }

        public void SoftReset()
        {
            // The indicator is set by both PowerOff and SoftReset, so only the first of them runs.
            if (GlobalHardwareControl.IsPoweringOffGlobalIndicator)
                return;
            GlobalHardwareControl.SetIsPoweringOff();
            new Thread(() =>
            {
                WaitForPendingDataFileCacheWrites(this);
                GlobalHardwareControl.FlushDisks();
                GlobalHardwareControl.SoftReset(Lang.HH_Other_PleaseWait);
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Polls every 100 ms with no timeout; if the cache client stays on, shutdown or reset
        /// never continues.
        /// </summary>
        private void WaitForPendingDataFileCacheWrites(HardwareManager hardwareManager)
        {
            while (hardwareManager.CpuSpeedDriver.IsClientOn(CpuSpeedDriverClient.DataFileWriteCache))
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            // Repeated Dispose calls return here, so drivers are disposed and hardware
            // deinitialized at most once.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            if (PowerModuleAndGpsDriver != null)
            {
                PowerModuleAndGpsDriver.Dispose();

            }
            if (KeypadDriver != null)
            {
                KeypadDriver.Dispose();
            }
            if (!GlobalConstants.IsRunningOnDesktop)
            {
                HardwareBridge.MainboardCpuMode = MainboardCpuPowerMode.Normal;//If we were not required to be able to wake up, we would close power at this point.
                GlobalHardwareControl.DeInitialize();
            }
        }
    }
}
