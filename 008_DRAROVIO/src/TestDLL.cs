using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DRAROVIO
{
    public class TestDLL
    {
        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        [DllImport("kernel32")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);

        /// <summary>
        /// Loads the library only to test that it can be found, then frees it at once. On failure
        /// it shows an error and returns false.
        /// </summary>
        public bool CheckDLLExists(string DLLName)
        {

            IntPtr hModule = IntPtr.Zero;
            hModule = LoadLibrary(DLLName);
            if (hModule != IntPtr.Zero)
            {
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
