/*
 * Declares the watchdog functions of BritezaAllLibrariesDll.dll. Wdg_Init opens a port by name and
 * returns the handle that Refresh, GetConfigInt and SetConfigInt take until Wdg_Deinit. Refresh
 * takes a time in milliseconds, and integer settings are the only kind these functions read or
 * write.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class wdg
{

[DllImport("BritezaAllLibrariesDll.dll")]
   	public static extern IntPtr Wdg_Init(string portName); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Wdg_Deinit(IntPtr hPort); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Wdg_Refresh(IntPtr hPort, uint timeMs); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Wdg_GetConfigInt(IntPtr hPort, string paramName, ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Wdg_SetConfigInt(IntPtr hPort, string paramName, uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void Wdg_GetVersion(ref BritezaCommon.tVersion ver);

}//class wdg
}//namespace
