/*
 * Routes each mainboard operation to one of two hardware libraries, Mainboard or
 * Colibri.Vybrid.Mainboard, chosen by IsOldCpu, which probes the Windows folder once and caches
 * the answer. Each forwarding member checks IsOldCpu on every call, so callers use one API
 * whichever board is present. CPU power modes are translated member by member between each
 * library's enum and MainboardCpuPowerMode. Button events from the active library are funneled
 * into one private event, which is hooked to the hardware only on the first subscription, under a
 * lock.
 */
namespace TalteVan.Globals.HardwareLibraryMappings {
    using System.IO;
    using System.Linq;
    using CALDAREX;
    using Colibri;

    public static class HardwareBridge {
        /// <summary>
        /// Guards _onButton and _isOnButtonInitialized so that concurrent subscriptions cannot
        /// attach the hardware forwarder twice.
        /// </summary>
        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Null until IsOldCpu is first read; afterwards holds the detection result.
        /// </summary>
        private static bool? _isOldCpu;
        /// <summary>
        /// Set when the first subscriber causes a forwarder to be attached to the hardware event;
        /// nothing resets it.
        /// </summary>
        private static bool _isOnButtonInitialized;

        /// <summary>
        /// True when the \windows folder holds no file matching vybrid*.*; a folder with any
        /// matching file reports false. The probe runs on the first read and its result is cached,
        /// and the read is not locked, so threads racing on the first read may each probe.
        /// </summary>
        public static bool IsOldCpu {
            get {
                if (!_isOldCpu.HasValue)
                    _isOldCpu = !Directory.GetFiles("\\windows", "vybrid*.*").Any();
                return _isOldCpu.Value;
            }
        }

        #region static methods

        /// <summary>
        ///     Saves all registry changes since last reboot.
        /// </summary>
        public static void MainboardSaveRegistry() {
            // Like every forward here, this re-reads the cached IsOldCpu, so all calls in one
            // process go to the same library.
            if (IsOldCpu)
                Mainboard.SaveRegistry();
            else
                Colibri.Vybrid.Mainboard.SaveRegistry();
        }

        /// <summary>
        /// The returned port belongs to the active library and should be closed through
        /// MainboardClosePort, which picks that same library.
        /// </summary>
        public static ICommunicationStreamRS232 MainboardOpenAdvPort() {
            if (IsOldCpu)
                return Mainboard.OpenAdvPort();
            return Colibri.Vybrid.Mainboard.OpenAdvPort();
        }

        public static ICommunicationStreamRS232 MainboardOpenPowerMonitorPort() {
            if (IsOldCpu)
                return Mainboard.OpenPowerMonitorPort();
            return Colibri.Vybrid.Mainboard.OpenPowerMonitorPort();
        }

        /// <summary>
        /// The uint result is handed back unchanged; its meaning comes from the library.
        /// </summary>
        public static uint MainboardBeep(uint freqHz, int durationMs) {
            if (IsOldCpu)
                return Mainboard.Beep(freqHz, durationMs);
            return Colibri.Vybrid.Mainboard.Beep(freqHz, durationMs);
        }

        /// <summary>
        /// Values pass through without range checks, so the active library decides which brightness
        /// values it accepts.
        /// </summary>
        public static uint MainboardLcdBrightness {
            get { return IsOldCpu ? Mainboard.LcdBrightness : Colibri.Vybrid.Mainboard.LcdBrightness; }
            set {
                if (IsOldCpu)
                    Mainboard.LcdBrightness = value;
                else
                    Colibri.Vybrid.Mainboard.LcdBrightness = value;
            }
        }

        /// <summary>
        /// Reads the active library's CpuMode and maps it by name to Minimum, Normal, High or
        /// Crazy. Any other library value throws NotSupportedException instead of picking a mode.
        /// </summary>
        public static MainboardCpuPowerMode MainboardCpuMode {
            get {
                if (IsOldCpu)
                    switch (Mainboard.CpuMode) {
                        case Mainboard.CpuPowerMode.Minimum:
                            return MainboardCpuPowerMode.Minimum;
                        case Mainboard.CpuPowerMode.Normal:
                            return MainboardCpuPowerMode.Normal;
                        case Mainboard.CpuPowerMode.High:
                            return MainboardCpuPowerMode.High;
                        case Mainboard.CpuPowerMode.Crazy:
                            return MainboardCpuPowerMode.Crazy;
                        default:
                            throw new System.NotSupportedException();
                    }
                switch (Colibri.Vybrid.Mainboard.CpuMode) {
                    case Colibri.Vybrid.Mainboard.CpuPowerMode.Minimum:
                        return MainboardCpuPowerMode.Minimum;
                    case Colibri.Vybrid.Mainboard.CpuPowerMode.Normal:
                        return MainboardCpuPowerMode.Normal;
                    case Colibri.Vybrid.Mainboard.CpuPowerMode.High:
                        return MainboardCpuPowerMode.High;
                    case Colibri.Vybrid.Mainboard.CpuPowerMode.Crazy:
                        return MainboardCpuPowerMode.Crazy;
                    default:
                        throw new System.NotSupportedException();
                }
            }
            // Reverse of the getter: a MainboardCpuPowerMode outside the four named members, for
            // example one cast from an unlisted integer, throws NotSupportedException before
            // anything is written to the library.
            set {
                if (IsOldCpu)
                    switch (value) {
                        case MainboardCpuPowerMode.Minimum:
                            Mainboard.CpuMode = Mainboard.CpuPowerMode.Minimum;
                            break;
                        case MainboardCpuPowerMode.Normal:
                            Mainboard.CpuMode = Mainboard.CpuPowerMode.Normal;
                            break;
                        case MainboardCpuPowerMode.High:
                            Mainboard.CpuMode = Mainboard.CpuPowerMode.High;
                            break;
                        case MainboardCpuPowerMode.Crazy:
                            Mainboard.CpuMode = Mainboard.CpuPowerMode.Crazy;
                            break;
                        default:
                            throw new System.NotSupportedException();
                    }
                else
                    switch (value) {
                        case MainboardCpuPowerMode.Minimum:
                            Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.Minimum;
                            break;
                        case MainboardCpuPowerMode.Normal:
                            Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.Normal;
                            break;
                        case MainboardCpuPowerMode.High:
                            Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.High;
                            break;
                        case MainboardCpuPowerMode.Crazy:
                            Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.Crazy;
                            break;
                        default:
                            throw new System.NotSupportedException();
                    }
            }
        }

        public static ICommunicationStreamRS232 MainboardOpenBluetoothPort() {
            if (IsOldCpu)
                return Mainboard.OpenBluetoothPort();
            return Colibri.Vybrid.Mainboard.OpenBluetoothPort();
        }

        public static void MainboardOnAppExit() {
            if (IsOldCpu)
                Mainboard.OnAppExit();
            else
                Colibri.Vybrid.Mainboard.OnAppExit();
        }

        /// <summary>
        /// This and the power flags below hold no state here; each get asks the active library
        /// afresh, and each set writes straight through.
        /// </summary>
        public static bool MainboardPowerLcd {
            get { return IsOldCpu ? Mainboard.PowerLcd : Colibri.Vybrid.Mainboard.PowerLcd; }
            set {
                if (IsOldCpu)
                    Mainboard.PowerLcd = value;
                else
                    Colibri.Vybrid.Mainboard.PowerLcd = value;
            }
        }

        public static bool MainboardPowerBluetooth {
            get { return IsOldCpu ? Mainboard.PowerBluetooth : Colibri.Vybrid.Mainboard.PowerBluetooth; }
            set {
                if (IsOldCpu)
                    Mainboard.PowerBluetooth = value;
                else
                    Colibri.Vybrid.Mainboard.PowerBluetooth = value;
            }
        }

        public static bool MainboardPowerProbe {
            get { return IsOldCpu ? Mainboard.PowerProbe : Colibri.Vybrid.Mainboard.PowerProbe; }
            set {
                if (IsOldCpu)
                    Mainboard.PowerProbe = value;
                else
                    Colibri.Vybrid.Mainboard.PowerProbe = value;
            }
        }

        public static bool MainboardPowerProbeSerial {
            get { return IsOldCpu ? Mainboard.PowerProbeSerial : Colibri.Vybrid.Mainboard.PowerProbeSerial; }
            set {
                if (IsOldCpu)
                    Mainboard.PowerProbeSerial = value;
                else
                    Colibri.Vybrid.Mainboard.PowerProbeSerial = value;
            }
        }

        /// <summary>
        /// fullReset passes through untouched, and its effect is defined by the library.
        /// </summary>
        public static void MainboardCpuReset(bool fullReset) {
            if (IsOldCpu)
                Mainboard.CpuReset(fullReset);
            else
                Colibri.Vybrid.Mainboard.CpuReset(fullReset);
        }

        /// <summary>
        /// Read-only; the serial number comes straight from the active library on each read.
        /// </summary>
        public static string MainboardColibriSerialNumber {
            get { return IsOldCpu ? Mainboard.ColibriSerialNumber : Colibri.Vybrid.Mainboard.ColibriSerialNumber; }
        }

        public static void MainboardFlushDisks() {
            if (IsOldCpu)
                Mainboard.FlushDisks();
            else
                Colibri.Vybrid.Mainboard.FlushDisks();
        }

        public static void MainboardFormatSdCard() {
            if (IsOldCpu)
                Mainboard.FormatSdCard();
            else
                Colibri.Vybrid.Mainboard.FormatSdCard();
        }


        /// <summary>
        /// Both branches yield 460800, so callers get 460800 whichever library is active.
        /// </summary>
        public static int MainboardBluetoothOperatingBaudRate {
            get { return IsOldCpu ? 460800 : 460800; }
        }

        /// <summary>
        /// Both arguments go straight to the active library, and the port it returns is handed back
        /// as is.
        /// </summary>
        public static ICommunicationStreamRS232 MainboardOpenBtModemAndSetBaudRate(int baudRate, bool forceFactoryReset) {
            if (IsOldCpu)
                return Mainboard.OpenBtModemAndSetBaudRate(baudRate, forceFactoryReset);
            return Colibri.Vybrid.Mainboard.OpenBtModemAndSetBaudRate(baudRate, forceFactoryReset);
        }

        public static bool MainboardIsAdvAttached {
            get { return IsOldCpu ? Mainboard.IsAdvAttached : Colibri.Vybrid.Mainboard.IsAdvAttached; }
        }

        /// <summary>
        /// IsOldCpu is cached, so a port opened by any of the MainboardOpen members here reaches
        /// the ClosePort of the library that opened it.
        /// </summary>
        public static void MainboardClosePort(ICommunicationStreamRS232 port) {
            if (IsOldCpu)
                Mainboard.ClosePort(port);
            else
                Colibri.Vybrid.Mainboard.ClosePort(port);
        }

        /// <summary>
        /// Both accessors forward, so the flag's value lives only in the library and not in this
        /// class.
        /// </summary>
        public static bool MainboardTranslateButtonsToWindowsKeys {
            get {
                return IsOldCpu
                           ? Mainboard.TranslateButtonsToWindowsKeys
                           : Colibri.Vybrid.Mainboard.TranslateButtonsToWindowsKeys;
            }
            set {
                if (IsOldCpu)
                    Mainboard.TranslateButtonsToWindowsKeys = value;
                else
                    Colibri.Vybrid.Mainboard.TranslateButtonsToWindowsKeys = value;
            }
        }

        public static void MainboardGpsOnOff() {
            if (IsOldCpu)
                Colibri.Mainboard.GpsOnOff();
            else
                Colibri.Vybrid.Mainboard.GpsOnOff();
        }

        /// <summary>
        /// Private multicast delegate holding every MainboardOnButton subscriber; the two
        /// forwarders below invoke it.
        /// </summary>
        private static event MainboardButtonHandler _onButton;

        /// <summary>
        /// Adding a handler appends it to _onButton and, on the first add only, subscribes one
        /// forwarder to the active library's OnButton, so ten subscribers still make a single
        /// hardware subscription. Removing only detaches from _onButton; the forwarder stays
        /// attached and finds no handler once the list is empty.
        /// </summary>
        public static event MainboardButtonHandler MainboardOnButton {
            add {
                lock (_syncRoot) {
                    _onButton += value;
                    // Later subscriptions stop here, because the forwarder is already attached.
                    if (_isOnButtonInitialized) return;
                    _isOnButtonInitialized = true;
                    if (IsOldCpu)
                        Mainboard.OnButton += ColibriOnButton;
                    else
                        Colibri.Vybrid.Mainboard.OnButton += ColibriVybridOnButton;
                }
            }
            remove {
                lock (_syncRoot) {
                    _onButton -= value;
                }
            }
        }

        /// <summary>
        ///     Calls on button press/release events.
        /// </summary>
        private static void ColibriOnButton(ButtonCode buttonCode, int durationMilliseconds) {
            // The delegate is copied to a local before the null check, so a remove on another
            // thread between check and call cannot leave null to invoke.
            MainboardButtonHandler handler = _onButton;
            if (handler != null)
                handler(buttonCode, durationMilliseconds);
        }

        /// <summary>
        /// Same forwarding for the Vybrid library's own button code type; the handler receives the
        /// code and the duration unchanged.
        /// </summary>
        private static void ColibriVybridOnButton(Colibri.Vybrid.ButtonCode buttonCode, int durationMilliseconds) {
            MainboardButtonHandler handler = _onButton;
            if (handler != null)
                handler(buttonCode, durationMilliseconds);
        }

        /// <summary>
        /// Read-only; it returns whatever button the active library reports at the moment of the
        /// read.
        /// </summary>
        public static MainboardButtonCode MainboardCurrentlyPressedButton {
            get { return IsOldCpu ? Mainboard.CurrentlyPressedButton : Colibri.Vybrid.Mainboard.CurrentlyPressedButton; }
        }

        #endregion
    }
}
