/*
 * Declares the watchdog entry points with the Imx6Wdg_ prefix, with the same signatures as wdg.
 * Imx6Wdg_Init maps a port name to a handle that the refresh and integer config calls use until
 * Imx6Wdg_Deinit. Imx6Wdg_Refresh takes its time in milliseconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class wdg_imx6
{

[DllImport("BritezaAllLibrariesDll.dll")]
   	public static extern IntPtr Imx6Wdg_Init(string portName); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx6Wdg_Deinit(IntPtr hPort); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx6Wdg_Refresh(IntPtr hPort, uint timeMs); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Imx6Wdg_GetConfigInt(IntPtr hPort, string paramName, ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Imx6Wdg_SetConfigInt(IntPtr hPort, string paramName, uint value, BritezaCommon.ParamStorageType storageType);
[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void Imx6Wdg_GetVersion(ref BritezaCommon.tVersion ver);

}//class wdg_imx6
}//namespace
