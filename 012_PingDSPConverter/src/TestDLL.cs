using System;
using System.Runtime.InteropServices;

namespace PingDSPConverter
{
    /// <summary>
    /// Raw kernel32 imports, used only to probe whether geo32.dll can be loaded before any geo32
    /// call is made.
    /// </summary>
    class TestDLL
    {
        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);
    }
}
