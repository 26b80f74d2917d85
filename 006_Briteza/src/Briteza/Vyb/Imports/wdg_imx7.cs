/*
 * Declares the watchdog entry points with the Imx7Wdg_ prefix, matching wdg call for call. The
 * handle from Imx7Wdg_Init, opened by port name, is passed to Refresh and to the integer get and
 * set calls, then released with Imx7Wdg_Deinit. Imx7Wdg_GetVersion needs no handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class wdg_imx7
{

[DllImport("BritezaAllLibrariesDll.dll")]
   	public static extern IntPtr Imx7Wdg_Init(string portName); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx7Wdg_Deinit(IntPtr hPort); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx7Wdg_Refresh(IntPtr hPort, uint timeMs); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Imx7Wdg_GetConfigInt(IntPtr hPort, string paramName, ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx7Wdg_SetConfigInt(IntPtr hPort, string paramName, uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void Imx7Wdg_GetVersion(ref BritezaCommon.tVersion ver);

}//class wdg_imx7
}//namespace
