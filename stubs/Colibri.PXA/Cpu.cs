// Stand-in for the Colibri PXA board library's Cpu, Pxa310Clock and PXAClocks: the PXA310's
// peripheral clock switches and clock configuration, kept in memory.
namespace Colibri.PXA
{
    public enum Pxa310Clock
    {
        LCD = 1,
        USBH = 2,
        PWM_3_1 = 3,
        I2C = 4,
        PWM = 5,
        AC97 = 6,
        USBC = 7,
        USB2 = 8,
    }

    public struct PXAClocks
    {
        public uint runClk;
        public uint cpuClk;
        public uint sysClk;
        public uint memClk;
        public uint sramClk;
    }

    public static class Cpu
    {
        static readonly bool[] clocks = CreateClocks();

        static bool[] CreateClocks()
        {
            bool[] all = new bool[64];
            for (int i = 0; i < all.Length; i++)
                all[i] = true;
            return all;
        }

        public static void EnableClock(Pxa310Clock clock, bool enable)
        {
            clocks[(int)clock] = enable;
        }

        public static bool IsClockEnabled(Pxa310Clock clock)
        {
            return clocks[(int)clock];
        }

        public static PXAClocks ClockConfiguration { get; set; }

        /// <summary>
        /// The module's serial number; a PC has none.
        /// </summary>
        public static string ColibriSerialNumber
        {
            get { return string.Empty; }
        }
    }
}
