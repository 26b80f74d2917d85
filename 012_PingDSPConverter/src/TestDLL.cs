/*
 * Checks whether a native library can be loaded, using kernel32 on any non-Unix platform and libdl
 * on Unix. A nonzero handle from LoadLibrary means success, and that handle must be passed back to
 * FreeLibrary.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PingDSPConverter
{
    class TestDLL
    {
        [DllImport("kernel32", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibraryWin32(IntPtr hLibModule);

        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        static extern IntPtr LoadLibraryWin32(string lpLibFileName);

        // Mono on Linux has no kernel32: the probe opens the lib<name>.so beside this program,
        // which is the file Mono loads for "<name>.dll".
        [DllImport("libdl.so.2")]
        static extern IntPtr dlopen(string fileName, int flags);

        [DllImport("libdl.so.2")]
        static extern int dlclose(IntPtr handle);

        public static bool FreeLibrary(IntPtr hLibModule)
        {
            // Any platform ID other than Unix, MacOSX included, takes the kernel32 path.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return FreeLibraryWin32(hLibModule);
            // dlclose returns 0 on success, so this maps that result to true.
            return dlclose(hLibModule) == 0;
        }

        public static IntPtr LoadLibrary(string lpLibFileName)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return LoadLibraryWin32(lpLibFileName);
            string dir = Path.GetDirectoryName(typeof(TestDLL).Assembly.Location);
            // For example, "geo32.dll" becomes "libgeo32.so" in this assembly's directory.
            return dlopen(Path.Combine(dir, "lib" + Path.GetFileNameWithoutExtension(lpLibFileName) + ".so"), 2); // RTLD_NOW
        }
    }
}
