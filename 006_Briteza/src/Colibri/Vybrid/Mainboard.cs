using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using CALDAREX.IO;
using CALDAREX.Windows;

namespace Colibri.Vybrid
{
  /// <summary>
  /// Provides C# methods which access Colibri Vybrid functionality, such as GPIO lines and
  /// communication interfaces; the counterpart of Colibri.Mainboard for the older board.
  /// </summary>
  public class Mainboard
  {
    /// <summary>
    /// Opens the clock, system-info and pin services; runs first, before any pin below is made.
    /// </summary>
    private static bool initialized = Common.Initialize();

    /// <summary>
    /// Cached copy of the last mode set through CpuMode.
    /// </summary>
    private static CpuPowerMode cpuPowerMode = CpuPowerMode.Normal;

    private const string GpsPortName = "COM3";
    private const string BluetoothPortName = "COM1";
    private const string AdvPortName = "COM2";
    public const int BluetoothOperatingBaudRate = 460800;

    private const uint IOCTL_HAL_REBOOT = 0x0101003C;

    private static int[] lcdController_sodimmPins = {
      76, 70, 60, 58, 78, 72, 80, 46, 62, 48, 74, 50, 52,
      54, 66, 64, 57, 61, 71, 56, 82, 68
    };

    // power controlling pins
    private static GpioPin pinPowerEn_Lcd = GpioPin.FromSodimmPin(SodimmPins.LCD_PWR_EN, PinDirection.Output, true);
    private static GpioPin pinPowerEn_ProbeRs232 = GpioPin.FromSodimmPin(SodimmPins.RS232_PROBE_EN, PinDirection.Output, false);
    private static GpioPin pinPowerEn_Probe = GpioPin.FromSodimmPin(SodimmPins.PROBE_PWR_EN, PinDirection.Output, false);
    private static GpioPin pinPowerEn_Bluetooth = GpioPin.FromSodimmPin(SodimmPins.BT_PWR_EN, PinDirection.Output, false);
    private static GpioPin pinGpsOnOff = GpioPin.FromSodimmPin(SodimmPins.GPS_ON_OFF, PinDirection.Output, false);
    private static GpioPin pinBluetoothFactoryReset = GpioPin.FromSodimmPin(SodimmPins.BT_FACTORY_RESET_N, PinDirection.Output, true);
    private static GpioPin pinProbeDetectN = GpioPin.FromSodimmPin(SodimmPins.PROBE_DET_N, PinDirection.Input);

    private static PinPowerGroup btPins = new PinPowerGroup();
    private static PinPowerGroup lcdPins = new PinPowerGroup();

    /// <summary>
    /// The backlight is PWM1 and the beeper PWM4; the beeper starts at 0% duty so it stays silent
    /// until Beep is called.
    /// </summary>
    private static PwmPin pinLcdBrightness = new PwmPin(PwmPinConstants.CHANNEL1, 1000, 50, SodimmPins.LCD_BRIGHT_ADJ, 1);
    private static PwmPin pinBeeper = new PwmPin(PwmPinConstants.CHANNEL4, 1000, 0, SodimmPins.SPARE_PWM, 1);
    private static Keypad keypad = new Keypad();
    private static BtModem btModem = new BtModem(on => PowerBluetooth = on, OpenBluetoothPort, BluetoothFactoryReset);
    private static PowerButton powerButton = new PowerButton();

    private static Queue<ButtonEvent> buttonEventsQueue = new Queue<ButtonEvent>();
    private static AutoResetEvent queueEvent = new AutoResetEvent(false);
    private static bool translateButtonsToWindowsKeys = false;

    private static ComPort portUmon = new ComPort();
    private static ComPort portAdv = new ComPort();
    private static ComPort portBt = new ComPort();

    /// <summary>Delegate for button press events.</summary>
    public delegate void ButtonHandler(ButtonCode buttonCode, int durationMs);
    /// <summary>Event raised when a button on the board gets pressed (duration 0) and released.</summary>
    public static event ButtonHandler OnButton;

    /// <summary>
    /// Called from the keypad and power button threads; the handlers run later on HandlerThread.
    /// </summary>
    internal static void PendButtonEvent(ButtonCode code, int durationMs)
    {
      ButtonEvent ev;
      lock (buttonEventsQueue)
      {
        ev.code = code;
        ev.durationMs = durationMs;
        buttonEventsQueue.Enqueue(ev);
      }
      queueEvent.Set();
    }

    private static void HandlerThread()
    {
      while (true)
      {
        if (!queueEvent.WaitOne(1000, false))
          continue;
        while (true)
        {
          ButtonEvent ev;
          lock (buttonEventsQueue)
          {
            if (buttonEventsQueue.Count == 0)
              break;
            ev = buttonEventsQueue.Dequeue();
          }
          // Only the release, with its hold time, becomes a Windows key press.
          if (translateButtonsToWindowsKeys && ev.durationMs > 0)
            Keypad.SendWindowsKeyPress(ev.code);
          ButtonHandler handlerCopy = OnButton;
          if (handlerCopy != null)
            handlerCopy(ev.code, ev.durationMs);
        }
      }
    }

    private struct ButtonEvent
    {
      internal ButtonCode code;
      internal int durationMs;
    }

    static Mainboard()
    {
      InitPowerPinGroups();

      OnPowerOn();

      Thread t = new Thread(HandlerThread);
      t.IsBackground = true;
      t.Priority = ThreadPriority.Normal;
      t.Start();
    }

    /// <summary>Needs to be called before the application exits.</summary>
    public static void OnAppExit()
    {
      keypad.Stop();
      powerButton.Stop();
      portUmon.Close();
      Common.DeInitialize();
    }

    private static void InitPowerPinGroups()
    {
      foreach (int pinNumber in lcdController_sodimmPins)
        lcdPins.AddPin(pinNumber, PinDirection.Output, false);

      // Each pin is driven in its regular direction while the group is enabled and falls back to
      // a low input when it is disabled.
      btPins.AddPin2(35, 1, PinDirection.Output, PinDirection.Input, false);
      btPins.AddPin2(33, 1, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(27, 0, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(25, 1, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(102, 0, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(104, 0, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(134, 0, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(22, 0, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(105, 0, PinDirection.Input, PinDirection.Input, false);
      btPins.AddPin2(65, 0, PinDirection.Output, PinDirection.Input, false);
    }

    private static void OnPowerOn()
    {
      PowerBluetooth = false;
      PowerProbe = false;
      PowerProbeSerial = false;

      CpuMode = CpuPowerMode.Normal;
      portUmon.Open(GpsPortName, 57600);
      portUmon.BaudRate = 57600;
    }

    /// <summary>Controls the bluetooth module's power state</summary>
    public static bool PowerBluetooth
    {
      get { return pinPowerEn_Bluetooth.Value; }
      set
      {
        pinPowerEn_Bluetooth.Value = value;
        btPins.Enabled = value;
      }
    }

    /// <summary>Turns the bluetooth modem on and configures it for a specified baud rate.</summary>
    public static ICommunicationStreamRS232 OpenBtModemAndSetBaudRate(int baudRate, bool forceFactoryReset)
    {
      PowerBluetooth = true;
      btModem.BluetoothModemSetBaudRate(baudRate, forceFactoryReset);
      return portBt;
    }

    /// <summary>Performs a factory reset of the bluetooth module by pulsing its reset line.</summary>
    public static void BluetoothFactoryReset()
    {
      pinBluetoothFactoryReset.Value = false;
      Thread.Sleep(1050);
      pinBluetoothFactoryReset.Value = true;
    }

    /// <summary>Controls LCD controller power state</summary>
    public static bool PowerLcd
    {
      get { return pinPowerEn_Lcd.Value; }
      set
      {
        // The signal pins are released before the supply goes off and driven only after it is on.
        if (value == false)
          lcdPins.Enabled = false;
        pinPowerEn_Lcd.Value = value;
        pinLcdBrightness.Enabled = value;
        if (value == true)
          lcdPins.Enabled = true;
      }
    }

    /// <summary>Controls LCD background backlight (0=off, 100=max)</summary>
    public static uint LcdBrightness
    {
      get { return pinLcdBrightness.DutyCyclePercentage; }
      set { pinLcdBrightness.DutyCyclePercentage = value; }
    }

    /// <summary>Controls power supply to the probe power header</summary>
    public static bool PowerProbe
    {
      get { return pinPowerEn_Probe.Value; }
      set { pinPowerEn_Probe.Value = value; }
    }

    /// <summary>Controls whether serial port pin 1 shall carry the serial TxD or Probe DET signal</summary>
    public static bool PowerProbeSerial
    {
      get { return pinPowerEn_ProbeRs232.Value; }
      set { pinPowerEn_ProbeRs232.Value = value; }
    }

    /// <summary>
    /// Performs a hard reset of the whole embedded system.
    /// </summary>
    public static unsafe void CpuReset(bool fullReset)
    {
      if (fullReset)
      {
        int resetParameters = 0;
        CoreDll.KernelIoControl(IOCTL_HAL_REBOOT, &resetParameters, 4, null, 0, null);
      }
      else
      {
        CoreDll.KernelIoControl(IOCTL_HAL_REBOOT, null, 0, null, 0, null);
      }
    }

    /// <summary>Outputs a tone of the given frequency on the beeper for the given duration. Returns the real set frequency.</summary>
    public static uint Beep(uint freqHz, int durationMs)
    {
      pinBeeper.Frequency = freqHz;
      pinBeeper.DutyCyclePercentage = 50;
      Thread.Sleep(durationMs);
      pinBeeper.DutyCyclePercentage = 0;
      return pinBeeper.Frequency;
    }

    /// <summary>Toggles the GPS module's on/off state by pulsing its ON_OFF line.</summary>
    public static void GpsOnOff()
    {
      pinGpsOnOff.Value = true;
      Thread.Sleep(220);
      pinGpsOnOff.Value = false;
    }

    public enum CpuPowerMode
    {
      Minimum = 0,
      Normal = 1,
      High = 2,
      Crazy = 3
    }

    /// <summary>
    /// The CPU power mode last set. The Vybrid clock service is opened by Common, but these
    /// imports hold no call that changes the CPU clock, so the mode is only kept.
    /// </summary>
    public static CpuPowerMode CpuMode
    {
      get { return cpuPowerMode; }
      set { cpuPowerMode = value; }
    }

    /// <summary>Returns the power monitor port, opened at start with 57600 baud; it stays open until OnAppExit.</summary>
    public static ICommunicationStreamRS232 OpenPowerMonitorPort()
    {
      return portUmon;
    }

    /// <summary>Opens the advanced probe port with 230400 baud</summary>
    public static ICommunicationStreamRS232 OpenAdvPort()
    {
      int baudRate = 230400;
      if (!portAdv.IsOpen && !portAdv.Open(AdvPortName, baudRate))
        throw new IOException("OpenPort failed.");

      portAdv.BaudRate = baudRate;
      return portAdv;
    }

    /// <summary>Opens the Bluetooth port with 460800 baud and RTS/CTS handshake</summary>
    public static ICommunicationStreamRS232 OpenBluetoothPort()
    {
      int baudRate = BluetoothOperatingBaudRate;
      if (!portBt.IsOpen && !portBt.Open(BluetoothPortName, baudRate, Win32Api.RtsControl.Handshake, true))
        throw new IOException("OpenPort failed.");

      portBt.BaudRate = baudRate;
      return portBt;
    }

    /// <summary>Closes any serial port of the board but the power monitor port.</summary>
    public static void ClosePort(ICommunicationStreamRS232 port)
    {
      if (port == null) return;
      if (port == portUmon) return;

      ((ComPort)port).Close();
    }

    /// <summary>Formats the SD card</summary>
    public static void FormatSdCard()
    {
      ToradexUtils.FormatSdCard();
    }

    /// <summary>Flush all disks</summary>
    public static void FlushDisks()
    {
      ToradexUtils.FlushDisks();
    }

    /// <summary>Flush registry</summary>
    public static void SaveRegistry()
    {
      ToradexUtils.SaveRegistry();
    }

    /// <summary>Returns the module's serial number, or an empty string when it cannot be read.</summary>
    public static string ColibriSerialNumber
    {
      get { return Common.GetSerialNumber(); }
    }

    /// <summary>Checks whether the advanced probe is attached, as signalled by its active-low detect line.</summary>
    public static bool IsAdvAttached
    {
      get { return !pinProbeDetectN.Value; }
    }

    /// <summary>If enabled, button releases are sent as key presses to the Windows desktop.</summary>
    public static bool TranslateButtonsToWindowsKeys
    {
      get { return translateButtonsToWindowsKeys; }
      set { translateButtonsToWindowsKeys = value; }
    }

    /// <summary>Returns the currently active button, or ButtonCode.Invalid if no button is pressed.</summary>
    public static ButtonCode CurrentlyPressedButton
    {
      get { return keypad.CurrentKeyDown; }
    }
  }
}
