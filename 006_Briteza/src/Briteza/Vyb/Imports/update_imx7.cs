/*
 * Declares the update functions reached through the Imx7Upd_ entry points of
 * BritezaAllLibrariesDll.dll, with the same shape as update and update_imx6. The handle from
 * Imx7Upd_Init is the first argument of each later call except Imx7Upd_GetVersion, which fills a
 * BritezaCommon.tVersion by reference. Imx7Upd_Deinit is the last call on a handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class update_imx7
{
[DllImport("BritezaAllLibrariesDll.dll")]
   	public static extern IntPtr Imx7Upd_Init(string registryPath); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx7Upd_Deinit(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Imx7Upd_Backup(IntPtr hUpdate);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Imx7Upd_Restore(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Imx7Upd_SetConfigString(IntPtr hUpdate, string paramName,
                                               string value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern bool Imx7Upd_SetConfigInt(IntPtr hUpdate, string paramName,
                                               uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern uint Imx7Upd_GetConfigString(IntPtr hUpdate, string paramName,
                                               StringBuilder pValue, uint maxBytes);
[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern uint Imx7Upd_GetConfigInt(IntPtr hUpdate, string paramName,
                                               ref uint pValue);
[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern bool Imx7Upd_RegistrySave(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern bool Imx7Upd_RegistryClear(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void Imx7Upd_GetVersion(ref BritezaCommon.tVersion ver);
}//class update_imx7
}//namespace
