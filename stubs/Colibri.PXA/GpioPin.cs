// Stand-in for the Colibri PXA board library's GpioPin (and the pin types its calls take): a pin
// addressed by its SODIMM number, whose level and direction are kept in memory; an interrupt is
// the KernelEvent being set.
using System.Collections.Generic;

namespace Colibri.PXA
{
    public enum PinDirection
    {
        Input = 0,
        Output = 1,
    }

    public enum EdgeDetection
    {
        Both = 3,
    }

    public enum WaitResult
    {
        Normal,
        Timeout,
    }

    /// <summary>
    /// The carrier board's pins that the board code names.
    /// </summary>
    public enum SodimmPins
    {
        KEYPAD_WAKEUP,
        KEY_COL1, KEY_COL2, KEY_COL3, KEY_COL4, KEY_COL5,
        KEY_ROW1, KEY_ROW2, KEY_ROW3, KEY_ROW4, KEY_ROW5,
        LCD_PWR_EN, LCD_BRIGHT_ADJ,
        RS232_PROBE_EN, PROBE_PWR_EN, PROBE_DET_N,
        BT_PWR_EN, BT_FACTORY_RESET_N,
        GPS_ON_OFF,
        SPARE_PWM,
        PWR_SW_CPU_N,
        VBAT_MEAS_PLUS, VBAT_EN_MEAS_PLUS,
    }

    public class GpioPin
    {
        static readonly Dictionary<int, bool> levels = new Dictionary<int, bool>();

        readonly int sodimmPin;
        KernelEvent irqEvent;

        GpioPin(int sodimmPin)
        {
            this.sodimmPin = sodimmPin;
        }

        public static GpioPin FromSodimmPin(SodimmPins sodimmPin, PinDirection direction)
        {
            return FromSodimmPin(sodimmPin, direction, false);
        }

        public static GpioPin FromSodimmPin(SodimmPins sodimmPin, PinDirection direction, bool outputState)
        {
            GpioPin pin = new GpioPin((int)sodimmPin);
            pin.Value = outputState;
            pin.Direction = direction;
            return pin;
        }

        internal static void SetLevel(int sodimmPin, bool level)
        {
            lock (levels)
                levels[sodimmPin] = level;
        }

        public PinDirection Direction { get; set; }

        public bool Value
        {
            get
            {
                lock (levels)
                    return levels.TryGetValue(sodimmPin, out bool level) && level;
            }
            set { SetLevel(sodimmPin, value); }
        }

        public void SetupIrq(EdgeDetection edgeDetection, KernelEvent kernelEvent)
        {
            irqEvent = kernelEvent;
        }

        public WaitResult WaitInterrupt(uint timeoutMs)
        {
            return irqEvent.Event.WaitOne((int)timeoutMs) ? WaitResult.Normal : WaitResult.Timeout;
        }

        public void DoneInterrupt()
        {
        }

        public void DisableIrq()
        {
            irqEvent = null;
        }
    }
}
