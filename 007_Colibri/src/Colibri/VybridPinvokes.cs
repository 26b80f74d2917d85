using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Colibri
{
	internal class VybridPinvokes
	{
        public const int InterruptDetectEdgeRising = 1;
        public const int InterruptDetectEdgeFalling = 2;

	    private const int StoreToRegistry = 0;
        private const int StoreVolatile = 1;
	    #region Public

#if DEBUG
        private const string BoardDll = "CebsDesktop.dll";
#else
        private const string BoardDll = "BritezaAllLibrariesDll.dll";
#endif

        // All PWMs
        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        internal static extern IntPtr Pwm_Init([MarshalAs(UnmanagedType.LPWStr)] string portName);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        internal static extern bool Pwm_Deinit(IntPtr hPort);

        [DllImport(BoardDll)]
        internal static extern bool Pwm_Open(IntPtr hPort);

        [DllImport(BoardDll)]
        internal static extern bool Pwm_SetPwm(IntPtr hPort, int freq, int duty);

        [DllImport(BoardDll)]
        internal static extern bool Pwm_Close(IntPtr hPort);


        // Interrupts

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern IntPtr Int_Init();

	    [DllImport(BoardDll, CharSet = CharSet.Auto)]
	    private static extern bool Int_Deinit(IntPtr hInt);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        public static extern int Int_RequestSysInterrupt(IntPtr hInt, int irq);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        public static extern bool Int_InterruptInitialize(IntPtr hInt, int irq, IntPtr eventHandle, IntPtr data, int dataSize);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        public static extern void Int_InterruptDone(IntPtr hInt, int irq);

	    [DllImport(BoardDll, CharSet = CharSet.Auto)]
	    public static extern void Int_InterruptDisable(IntPtr hInt, int irq);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        public static extern bool Int_ReleaseSysIntr(IntPtr hInt, int systemInterrupt);


        // GPIO
        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern IntPtr Gpio_Init([MarshalAs(UnmanagedType.LPWStr)] string registryPath);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern bool Gpio_Deinit(IntPtr hGpio);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern bool Gpio_Open(IntPtr hGpio);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern bool Gpio_Close(IntPtr hGpio);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern void Gpio_SetDir(IntPtr hGpio, int io, bool dirOut);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern void Gpio_SetLevel(IntPtr hGpio, int io, bool level);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern bool Gpio_GetLevel(IntPtr hGpio, int io);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern void Gpio_ConfigureAsGpio(IntPtr hGpio, int io);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern int Gpio_NormalizeIo(int io);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        private static extern bool Gpio_SetConfigString(IntPtr hGpio, int io, [MarshalAs(UnmanagedType.LPWStr)] string paramName2, [MarshalAs(UnmanagedType.LPWStr)] string value, int storageType);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        public static extern uint Gpio_GetConfigString(IntPtr hGpio, int io, [MarshalAs(UnmanagedType.LPWStr)] string paramName2, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pValue, int maxBytes);

        [DllImport(BoardDll, CharSet = CharSet.Auto)]
        public static extern uint Gpio_GetConfigInt(IntPtr hGpio, int io, [MarshalAs(UnmanagedType.LPWStr)] string paramName2, byte[] result);



        public static bool Int_SetGPIOIrqEdge(int gpioPin, int edge)
        {
            bool rising = (edge & InterruptDetectEdgeRising) != 0;
            bool falling = (edge & InterruptDetectEdgeFalling) != 0;
            string strEdge;
            if (rising && falling)
                strEdge = "anyedge";
            else if (rising)
                strEdge = "rising";
            else
                strEdge = "falling";

            return Gpio_SetConfigString(_gpioHandle, gpioPin | 0x100000/*general GPIO*/, null, "irqtrig=" + strEdge, StoreVolatile);
        }

        public static int Int_GetGPIOIrq(int gpioPin)
        {
            byte[] result = new byte[16];
            Gpio_GetConfigInt(_gpioHandle, gpioPin | 0x100000/*general GPIO*/, "irq", result);
            int irq = BitConverter.ToInt32(result, 0);
            return irq;
        }

        #endregion Public

        #region implementation
#region Private

        private static IntPtr _gpioHandle;
        private static IntPtr _intHandle;
	    private static IntPtr _pwmBeeper;
	    private static IntPtr _pwmScreenBrightness;

        public static int Int_RequestSysInterrupt(int irq)
        {
            return Int_RequestSysInterrupt(_intHandle, irq);
        }

        public static bool Int_InterruptInitialize(int irq, IntPtr eventHandle, IntPtr data, int dataSize)
        {
            return Int_InterruptInitialize(_intHandle, irq, eventHandle, data, dataSize);
        }

        public static void Int_InterruptDone(int irq)
        {
            Int_InterruptDone(_intHandle, irq);
        }

        public static void Int_InterruptDisable(int irq)
        {
            Int_InterruptDisable(_intHandle, irq);
        }

        public static void Int_ReleaseSysIntr(int irq)
        {
            Int_ReleaseSysIntr(_intHandle, irq);
        }

        public static void Gpio_SetSodimmPinDir(int pin, bool dirOut)
        {
            Gpio_SetDir(_gpioHandle, pin | 0x200000/*SODIMM*/, dirOut);
        }

        public static void Gpio_SetSodimmPinLevel(int pin, bool high)
        {
            Gpio_SetLevel(_gpioHandle, pin | 0x200000/*SODIMM*/, high);
        }

        public static bool Gpio_GetSodimmPinLevel(int pin)
        {
            return Gpio_GetLevel(_gpioHandle, pin | 0x200000/*SODIMM*/);
        }

        public static void Gpio_SodimmPinConfigureAsGpio(int pin)
        {
            Gpio_ConfigureAsGpio(_gpioHandle, pin | 0x200000/*SODIMM*/);
        }

        public static int Gpio_GetGpioPinFromSodimmPin(int pin)
        {
            return Gpio_NormalizeIo(pin | 0x200000/*SODIMM*/) & 0xffff;
        }

        public static void Initialize(bool minimal)
        {
            if (!minimal)
            {
                // Interrupts
                _intHandle = Int_Init();
                if (_intHandle == IntPtr.Zero)
                    throw new IOException("Int_Init failed");

                // Beeper
                _pwmBeeper = Pwm_Init("PWM4");
                if (_pwmBeeper == IntPtr.Zero)
                    throw new IOException("Could not initialize beeper (Pwm_Init)");
                if (!Pwm_Open(_pwmBeeper))
                    throw new IOException("Could not initialize beeper (Pwm_Open)");

                // LCD backlight
                _pwmScreenBrightness = Pwm_Init("PWM1");
                if (_pwmScreenBrightness == IntPtr.Zero)
                    throw new IOException("Could not initialize beeper (Pwm_Init)");
                if (!Pwm_Open(_pwmScreenBrightness))
                    throw new IOException("Could not initialize beeper (Pwm_Open)");
            }

            if (_gpioHandle != IntPtr.Zero)
                throw new InvalidOperationException();
            _gpioHandle = Gpio_Init(null);
            if (_gpioHandle == IntPtr.Zero)
                throw new IOException("Gpio_Init failed");
            if (!Gpio_Open(_gpioHandle))
                throw new IOException("Gpio_Open failed");
        }

        public static void DeInitialize()
        {
            if (_pwmBeeper != IntPtr.Zero)
            {
                Pwm_Close(_pwmBeeper);
                _pwmBeeper = IntPtr.Zero;
            }
            if (_pwmScreenBrightness != IntPtr.Zero)
            {
                Pwm_Close(_pwmScreenBrightness);
                _pwmScreenBrightness = IntPtr.Zero;
            }

            if (_intHandle != IntPtr.Zero)
            {
                Int_Deinit(_intHandle);
                _intHandle = IntPtr.Zero;
            }
            if (_gpioHandle != IntPtr.Zero)
            {
                Gpio_Close(_gpioHandle);
                Gpio_Deinit(_gpioHandle);
                _gpioHandle = IntPtr.Zero;
            }
        }

		#endregion Private
		#endregion implementation
	}
}
