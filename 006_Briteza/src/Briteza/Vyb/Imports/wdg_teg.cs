/*
 * Declares the watchdog entry points with the TegWdg_ prefix, with the same six signatures as wdg.
 * TegWdg_Init opens a named port and returns the handle that the other calls except
 * TegWdg_GetVersion use. TegWdg_Deinit ends that handle's use, and Refresh takes milliseconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class wdg_teg
{
[DllImport("BritezaAllLibrariesDll.dll")]
   	public static extern IntPtr TegWdg_Init(string portName); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool TegWdg_Deinit(IntPtr hPort); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool TegWdg_Refresh(IntPtr hPort, uint timeMs); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint TegWdg_GetConfigInt(IntPtr hPort, string paramName, ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool TegWdg_SetConfigInt(IntPtr hPort, string paramName, uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void TegWdg_GetVersion(ref BritezaCommon.tVersion ver);

}//class wdg_teg
}//namespace
