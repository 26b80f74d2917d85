/*
 * Checks whether a native library can be loaded, using kernel32 LoadLibrary and FreeLibrary on
 * Windows and libdl dlopen and dlclose on Unix. CheckDLLExists loads the named library and frees
 * the handle straight away, returning true, or shows an error box and returns false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DRAROVIO
{
    public class TestDLL
    {
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        static extern bool FreeLibraryWin32(IntPtr hLibModule);

        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        static extern IntPtr LoadLibraryWin32(string lpLibFileName);

        // Mono on Linux has no kernel32: a library is the lib<name>.so beside this program, which
        // is the file Mono loads for "<name>.dll".
        [DllImport("libdl.so.2")]
        internal static extern IntPtr dlopen(string fileName, int flags);

        [DllImport("libdl.so.2")]
        static extern int dlclose(IntPtr handle);

        [DllImport("libdl.so.2")]
        internal static extern IntPtr dlsym(IntPtr handle, string symbol);

        public static bool FreeLibrary(IntPtr hLibModule)
        {
            // Any platform other than Unix takes the Win32 path.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return FreeLibraryWin32(hLibModule);
            // dlclose returns 0 on success, so this gives the same true-on-success result as
            // FreeLibrary.
            return dlclose(hLibModule) == 0;
        }

        public static IntPtr LoadLibrary(string lpLibFileName)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
                return LoadLibraryWin32(lpLibFileName);
            string dir = Path.GetDirectoryName(typeof(TestDLL).Assembly.Location);
            // For example, "cotargets64.dll" becomes libcotargets64.so in the directory of this
            // assembly.
            return dlopen(Path.Combine(dir, "lib" + Path.GetFileNameWithoutExtension(lpLibFileName) + ".so"), 2); // RTLD_NOW
        }

        public bool CheckDLLExists(string DLLName)
        {

            IntPtr hModule = IntPtr.Zero;
            hModule = LoadLibrary(DLLName);
            if (hModule != IntPtr.Zero)
            {
                // The handle only serves as a test, so it is released here and the library stays
                // unloaded by this check.
                FreeLibrary(hModule);
                return true;
            }
            else
            {
                Defines.MessageBox_Top(String.Format(Defines.msg["IDS_DLLERROR"], DLLName), Defines.msg["IDS_DLLERRORTITLE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
    }
}
