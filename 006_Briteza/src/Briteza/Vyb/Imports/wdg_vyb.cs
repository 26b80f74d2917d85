/*
 * Declares the watchdog entry points with the VybWdg_ prefix, matching wdg's signatures.
 * VybWdg_Init returns a handle for the named port, and Refresh, GetConfigInt and SetConfigInt take
 * that handle until VybWdg_Deinit. Integer settings pass through a ref uint when read.
 */
using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class wdg_vyb
{

[DllImport("BritezaAllLibrariesDll.dll")]
  	public static extern IntPtr VybWdg_Init(string portName); 

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool VybWdg_Deinit(IntPtr hPort); 

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool VybWdg_Refresh(IntPtr hPort, uint timeMs); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint VybWdg_GetConfigInt(IntPtr hPort, string paramName, ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool VybWdg_SetConfigInt(IntPtr hPort, string paramName, uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
  	public static extern void VybWdg_GetVersion(ref BritezaCommon.tVersion ver);
}//class wdg_vyb
}//namespace
