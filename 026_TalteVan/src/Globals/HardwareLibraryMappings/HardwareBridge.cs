using System;
using System.IO;
using System.Linq;

using Colibri.Vybrid;

using CALDAREX.IO;


namespace TalteVan.Globals.HardwareLibraryMappings
{
    /// <summary>
    /// This static class implements a "hardware bridge" that allows a 
    /// single application to run on both Colibri and Colibri Vybrid CPU 
    /// modules. Not every function is implemented, but we can add them 
    /// in as needed.
    /// </summary>
    public static class HardwareBridge
    {
        /// <summary>
        /// Cached result of the module detection; null means detection has not run yet. Once set,
        /// it never changes for the life of the process.
        /// </summary>
        private static bool? _isOldCpu;

        /// <summary>
        /// Returns true if the CPU is an old Colibri CPU module and not 
        /// a Vybrid CPU module.
        /// </summary>
        public static bool IsOldCpu
        {
            get
            {
                // The first read scans the \windows directory, and every later read returns the
                // cached answer. A driver library installed after that first read is therefore not
                // noticed until the application restarts.
                if (!_isOldCpu.HasValue)
                {
                    // The Vybrid CPU libraries are installed in a 
                    // sub-directory of \windows instead of in \windows 
                    // directly. So we can detect them by the dll file 
                    // in the folder. A PC has no \windows folder: it answers as
                    // the Colibri board, whose layer has its stand-ins.
                    _isOldCpu = GlobalConstants.IsRunningOnDesktop || !(new DirectoryInfo(@"\windows")).GetFiles("vybrid*.*").Any();
                }

                // Every member below branches on this value, so the first hardware call of any
                // kind pays for the directory scan.
                return _isOldCpu.Value;
            }
        }

        /// <summary>
        /// Saves the Windows CE registry.
        /// </summary>
        public static void MainboardSaveRegistry()
        {
            // Every member follows this pattern: it checks IsOldCpu and calls the same-named
            // member of exactly one driver library. Both libraries must be deployable, because
            // both are referenced.
            if (IsOldCpu)
                Colibri.Mainboard.SaveRegistry();
            else
                Colibri.Vybrid.Mainboard.SaveRegistry();
        }

        /// <summary>
        /// Open the input port for the ADV probe. The only way to disconnect
        /// this port is with the ClosePort method.
        /// </summary>
        /// <remarks>
        /// The DSP side of the probe/firmware MUST already be configured for the port
        /// to function.<br/>
        /// For sensor <= 32, the default is 115200.<br/>
        /// For sensor  > 32, the default is 230400.
        ///
        /// If available, the preferred method to open the ADV port is via the <see cref="Colibri.Mainboard.CurrentlyAttachedProbe"/>> 
        /// property.
        /// </remarks>
        public static CALDAREX.IO.ICommunicationStreamRS232 MainboardOpenAdvPort()
        {
            // Returns the driver's stream unchanged. Close it through MainboardClosePort, which
            // routes to the same driver because IsOldCpu cannot change in between.
            if (IsOldCpu)
                return Colibri.Mainboard.OpenAdvPort();

            return Colibri.Vybrid.Mainboard.OpenAdvPort();
        }

        /// <summary>
        /// Physically does not open but returns a handle to power monitor port.
        /// </summary>
        /// <returns></returns>
        public static CALDAREX.IO.ICommunicationStreamRS232 MainboardOpenPowerMonitorPort()
        {
            if (IsOldCpu)
                return Colibri.Mainboard.OpenPowerMonitorPort();

            return Colibri.Vybrid.Mainboard.OpenPowerMonitorPort();
        }

        /// <summary>
        /// Rings the Colibri's onboard beeper.
        /// </summary>
        /// <param name="freqHz">The frequency in Hz of the beep.</param>
        /// <param name="durationMs">The millisecond duration of the beep.</param>
        public static uint MainboardBeep(uint freqHz, int durationMs)
        {
            // The frequency and duration go to the driver unchanged, and the driver's return value
            // is handed back as is.
            if (IsOldCpu)
                return Colibri.Mainboard.Beep(freqHz, durationMs);
            
            return Colibri.Vybrid.Mainboard.Beep(freqHz, durationMs);
        }

        /// <summary>
        /// Sets and gets the LCD brightness.
        /// </summary>
        /// <value>The LCD brightness.</value>
        public static uint MainboardLcdBrightness
        {
            get 
            { 
                if (IsOldCpu)
                    return Colibri.Mainboard.LcdBrightness;

                return Colibri.Vybrid.Mainboard.LcdBrightness;
            }
            set 
            {
                // The brightness value is written through without range checks. Any clamping is
                // the driver's business.
                if (IsOldCpu)
                    Colibri.Mainboard.LcdBrightness = value;
                else
                    Colibri.Vybrid.Mainboard.LcdBrightness = value;
            }
        }

        /// <summary>
        /// Sets and gets the CPU power mode. This results in a change in the CPU clock
        /// frequency. In general, higher clock frequencies will cause desktop Windows 
        /// to be more responsive but result in more power consumption.
        /// </summary>
        /// <value>The CPU's power mode.</value>
        public static MainboardCpuPowerMode MainboardCpuMode
        {
          get 
	      { 
              if (IsOldCpu)
              {
                  // Translates the driver's own enum into the shared MainboardCpuPowerMode, so
                  // callers never see a driver-specific type. A value outside the four known modes
                  // throws instead of being guessed.
                  switch (Colibri.Mainboard.CpuMode)
	              {
		              case Colibri.Mainboard.CpuPowerMode.Minimum: return MainboardCpuPowerMode.Minimum;
                      case Colibri.Mainboard.CpuPowerMode.Normal: return MainboardCpuPowerMode.Normal;
                      case Colibri.Mainboard.CpuPowerMode.High: return MainboardCpuPowerMode.High;
                      case Colibri.Mainboard.CpuPowerMode.Crazy: return MainboardCpuPowerMode.Crazy;
                      
                      // Reached only if the older driver reports a mode other than the four mapped
                      // above.
                      default: throw new NotImplementedException();
                  }
              }
              else
              {
                  // Same translation as above, using the Vybrid library's enum. The two enums are
                  // separate types and must be mapped case by case.
                  switch (Colibri.Vybrid.Mainboard.CpuMode)
	              {
		              case Colibri.Vybrid.Mainboard.CpuPowerMode.Minimum: return MainboardCpuPowerMode.Minimum;
                      case Colibri.Vybrid.Mainboard.CpuPowerMode.Normal: return MainboardCpuPowerMode.Normal;
                      case Colibri.Vybrid.Mainboard.CpuPowerMode.High: return MainboardCpuPowerMode.High;
                      case Colibri.Vybrid.Mainboard.CpuPowerMode.Crazy: return MainboardCpuPowerMode.Crazy;
                      
                      // Reached only if the Vybrid driver reports a mode other than the four
                      // mapped above.
                      default: throw new NotImplementedException();
                  }
              }
          }
          set 
	      {
              if (IsOldCpu)
              {
                  // Maps the shared enum back to the older driver's enum. Any value other than the
                  // four named modes, such as a cast integer, throws and leaves the CPU mode
                  // unchanged.
                  switch (value)
	              {
		              case MainboardCpuPowerMode.Minimum: Colibri.Mainboard.CpuMode = Colibri.Mainboard.CpuPowerMode.Minimum; break;
                      case MainboardCpuPowerMode.Normal: Colibri.Mainboard.CpuMode = Colibri.Mainboard.CpuPowerMode.Normal; break;
                      case MainboardCpuPowerMode.High: Colibri.Mainboard.CpuMode = Colibri.Mainboard.CpuPowerMode.High; break;
                      case MainboardCpuPowerMode.Crazy: Colibri.Mainboard.CpuMode = Colibri.Mainboard.CpuPowerMode.Crazy; break;
                      
                      default: throw new NotImplementedException();
                  }
              }
              else
              {
                  // Maps the shared enum back to the Vybrid driver's enum, with the same
                  // four-value rule as the older branch.
                  switch (value)
	              {
		              case MainboardCpuPowerMode.Minimum: Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.Minimum; break;
                      case MainboardCpuPowerMode.Normal: Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.Normal; break;
                      case MainboardCpuPowerMode.High: Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.High; break;
                      case MainboardCpuPowerMode.Crazy: Colibri.Vybrid.Mainboard.CpuMode = Colibri.Vybrid.Mainboard.CpuPowerMode.Crazy; break;
                      
                      default: throw new NotImplementedException();
                  }
              }
          }
        }

        /// <summary>
        /// Opens a com port and returns the stream to communicate to the Bluetooth module. The Bluetooth module must be powered on for communication to occur.
        /// </summary>
        public static CALDAREX.IO.ICommunicationStreamRS232 MainboardOpenBluetoothPort()
        {
            if (IsOldCpu)
                return Colibri.Mainboard.OpenBluetoothPort();

            return Colibri.Vybrid.Mainboard.OpenBluetoothPort();
        }

        /// <summary>
        /// This function should always be called when the application exits.
        /// </summary>
        public static void MainboardOnAppExit()
        {
            // Only the active driver's exit handling runs. The other library is never called here.
            if (IsOldCpu)
                Colibri.Mainboard.OnAppExit();
            else
                Colibri.Vybrid.Mainboard.OnAppExit();
        }

        /// <summary>
        /// Sets and gets the status of the LCD.
        /// </summary>
        public static bool MainboardPowerLcd
        {
            get 
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.PowerLcd;

                return Colibri.Vybrid.Mainboard.PowerLcd;
            }
            set 
	        {
                if (IsOldCpu)
                    Colibri.Mainboard.PowerLcd = value;
                else
                    Colibri.Vybrid.Mainboard.PowerLcd = value;
            }
        }

        /// <summary>
        /// Sets and gets the status of the Bluetooth module.
        /// </summary>
        public static bool MainboardPowerBluetooth
        {
            get 
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.PowerBluetooth;

                return Colibri.Vybrid.Mainboard.PowerBluetooth;
            }
            set 
	        {
                if (IsOldCpu)
                    Colibri.Mainboard.PowerBluetooth = value;
                else
                    Colibri.Vybrid.Mainboard.PowerBluetooth = value;
            }
        }

        /// <summary>
        /// Sets and gets the status of the Firewire module. 
        /// </summary>
        /// <remarks>Setting this to false allows us to attach the turbocap which otherwise would bring the turbocap busses down.</remarks>
        public static bool MainboardPowerProbe
        {
            get 
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.PowerProbe;

                return Colibri.Vybrid.Mainboard.PowerProbe;
            }
            // Written straight to the active driver. The remark above describes why a caller might
            // switch this off.
            set 
	        {
                if (IsOldCpu)
                    Colibri.Mainboard.PowerProbe = value;
                else
                    Colibri.Vybrid.Mainboard.PowerProbe = value;
            }
        }

        /// <summary>
        /// Sets and gets the status of the serial port between the MB and ADV.
        /// </summary>
        public static bool MainboardPowerProbeSerial
        {
            get 
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.PowerProbeSerial;

                return Colibri.Vybrid.Mainboard.PowerProbeSerial;
            }
            set 
	        {
                if (IsOldCpu)
                    Colibri.Mainboard.PowerProbeSerial = value;
                else
                    Colibri.Vybrid.Mainboard.PowerProbeSerial = value;
            }
        }

        /// <summary>
        /// Resets the CPU.
        /// </summary>
        /// <param name="fullReset">Set to true if you want dos files flushed to disk.</param>
        public static void MainboardCpuReset(bool fullReset)
        {
            // The fullReset flag is passed through unchanged to the active driver.
            if (IsOldCpu)
                Colibri.Mainboard.CpuReset(fullReset);
            else
                Colibri.Vybrid.Mainboard.CpuReset(fullReset);
        }

        /// <summary>
        /// Get the serial number of the Colibri.
        /// </summary>
        public static string MainboardColibriSerialNumber
        {
            get 
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.ColibriSerialNumber;

                return Colibri.Vybrid.Mainboard.ColibriSerialNumber;
            }
        }

        /// <summary>
        /// This will flush queued disk writes to the disk. Typically you only need to use
        /// this function if you have previously opened a file with FILE_FLAG_WRITE_THROUGH
        /// by calling win32:CreateFile. 
        /// </summary>
        public static void MainboardFlushDisks()
        {
            if (IsOldCpu)
                Colibri.Mainboard.FlushDisks();
            else
                Colibri.Vybrid.Mainboard.FlushDisks();
        }

        /// <summary>
        /// Formats the SD Card. WARNING: Not implemented on host
        /// </summary>
        public static void MainboardFormatSdCard()
        {
            if (IsOldCpu)
                Colibri.Mainboard.FormatSdCard();
            else
                Colibri.Vybrid.Mainboard.FormatSdCard();
        }
        
        /// <summary>
        /// The 'normal operating' bluetooth baudRate
        /// </summary>
        public static int MainboardBluetoothOperatingBaudRate
        {
            get
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.BluetoothOperatingBaudRate;

                return Colibri.Vybrid.Mainboard.BluetoothOperatingBaudRate;
            }
        }

        /// <summary>
        /// Opens the Bluetooth modem and sets its baud rate.
        /// </summary>
        public static ICommunicationStreamRS232 MainboardOpenBtModemAndSetBaudRate(int baudRate, bool forceFactoryReset)
        {
            // The baud rate and the reset flag are passed through without checks. Any validation
            // is left to the driver.
            if (IsOldCpu)
                return Colibri.Mainboard.OpenBtModemAndSetBaudRate(baudRate, forceFactoryReset);

            return Colibri.Vybrid.Mainboard.OpenBtModemAndSetBaudRate(baudRate, forceFactoryReset);
        }

        /// <summary>
        ///  Returns true if an ADV is attached.
        /// </summary>
        public static bool MainboardIsAdvAttached
        {
            get
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.IsAdvAttached;

                return Colibri.Vybrid.Mainboard.IsAdvAttached;
            }
        }

        /// <summary>
        /// Disconnect a port opened via OpenxxxPort call. <br/>
        /// OK to call with a null parameter.
        /// </summary>
        public static void MainboardClosePort(ICommunicationStreamRS232 port)
        {
            // The port is passed to whichever driver is active, including null, which the summary
            // says is accepted. A port must be closed by the same driver that opened it; the
            // cached IsOldCpu guarantees this.
            if (IsOldCpu)
                Colibri.Mainboard.ClosePort(port);
            else
                Colibri.Vybrid.Mainboard.ClosePort(port);
        }

        /// <summary>
        /// If true, the Colibri buttons are "translated" to "keyboard" events. Use
        /// this to test with a sample Windows CE application - keyboard code is there from the beginning.
        /// </summary>
        /// <remarks>
        /// This sets the value within the Microsoft(R) Windows CE(C) registry.
        /// Use false for the release version.
        /// </remarks>
        public static bool MainboardTranslateButtonsToWindowsKeys
        {
            get
            {
                if (IsOldCpu)
                    return Colibri.Mainboard.TranslateButtonsToWindowsKeys;

                return Colibri.Vybrid.Mainboard.TranslateButtonsToWindowsKeys;
            }
            // This writes a registry setting through the driver. It may need MainboardSaveRegistry
            // to persist on the device.
            set
            {
                if (IsOldCpu)
                    Colibri.Mainboard.TranslateButtonsToWindowsKeys = value;
                else
                    Colibri.Vybrid.Mainboard.TranslateButtonsToWindowsKeys = value;
            }
        }

        /// <summary>
        /// Gps - ON / OFF
        /// </summary>
        public static void MainboardGpsOnOff()
        {
            // Forwards a single toggle call with no state kept here. Callers cannot read the
            // resulting GPS state through this class.
            if (IsOldCpu)
                Colibri.Mainboard.GpsOnOff();
            else
                Colibri.Vybrid.Mainboard.GpsOnOff();
        }
        #region Event OnButton

        private static event MainboardButtonHandler _onButton;

        /// <summary>
        /// Guards the one-time hookup to the driver's button event. Only the first subscriber
        /// attaches the forwarder, and only to the driver chosen by IsOldCpu, so later subscribers
        /// are not forwarded twice. Removing every subscriber leaves the forwarder attached; it
        /// then finds no handler and does nothing.
        /// </summary>
        private static bool _isOnButtonInitialized = false;

        /// <summary>
        /// Handle mainboard button press notification.
        /// </summary>
        /// <returns></returns>
        public static event MainboardButtonHandler MainboardOnButton { add { lock (_syncRoot) { _onButton += value; if (_isOnButtonInitialized == false) { _isOnButtonInitialized = true; if (IsOldCpu) Colibri.Mainboard.OnButton += ColibriOnButton; else Colibri.Vybrid.Mainboard.OnButton += ColibriVybridOnButton; } } } remove { lock (_syncRoot) { _onButton -= value; } } }

        /// <summary>
        /// Forwarder for the older module's button event. It checks for null because every
        /// subscriber may have been removed while the driver hookup stays in place.
        /// </summary>
        private static void ColibriOnButton(Colibri.ButtonCode buttonCode, int durationMilliseconds)
        {
            if (_onButton != null)
                _onButton((MainboardButtonCode)buttonCode, durationMilliseconds);
        }

        /// <summary>
        /// Forwarder for the Vybrid module's button event. It behaves the same as the older
        /// module's forwarder, but takes that library's own button code type.
        /// </summary>
        private static void ColibriVybridOnButton(Colibri.Vybrid.ButtonCode buttonCode, int durationMilliseconds)
        {
            if (_onButton != null)
                _onButton((MainboardButtonCode)buttonCode, durationMilliseconds);
        }

        #endregion Event OnButton

        /// <summary>
        /// This property returns the code for any currently pressed button. <br/>
        /// <br/>
        /// A better use of this method is searching for the button pressed in the OnButton command.
        /// </summary>
        public static MainboardButtonCode MainboardCurrentlyPressedButton
        {
            get
            {
                // Returns the driver's button code directly as MainboardButtonCode. No translation
                // happens here, unlike the CPU mode property.
                if (IsOldCpu)
                    return (MainboardButtonCode)Colibri.Mainboard.CurrentlyPressedButton;

                return (MainboardButtonCode)Colibri.Vybrid.Mainboard.CurrentlyPressedButton;
            }
        }

        /// <summary>
        /// Private object for thread safety.
        /// </summary>
        private static readonly object _syncRoot = new object();
    }
}
