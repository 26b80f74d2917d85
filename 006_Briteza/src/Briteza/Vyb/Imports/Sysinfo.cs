/*
 * Declares P/Invoke entry points for the system-information functions in
 * BritezaAllLibrariesDll.dll, plus two four-byte overlay structs. Sys_Init returns the handle that
 * the other Sys_ calls take and that Sys_Deinit releases, and Common treats a zero handle as
 * failure.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class Sysinfo
{

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern IntPtr Sys_Init(); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern bool Sys_Deinit(IntPtr hSys); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Sys_GetConfigString(IntPtr hSys, string paramName, StringBuilder pValue, uint maxBytes); 

/// <summary>
/// Common reads the serial number through this call and treats a zero return as no value.
/// </summary>
[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern uint Sys_GetConfigInt(IntPtr hSys, string paramName, ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void Sys_GetVersion(ref BritezaCommon.tVersion ver);

	/// <summary>
	/// The uint value starts at offset 0 and spans all four bytes, so it overlays every byte field
	/// at once.
	/// </summary>
	[StructLayout(LayoutKind.Explicit) ]
public struct PID
{
  [FieldOffset(0)] public byte variant;
  [FieldOffset(1)] public byte minVer;
  [FieldOffset(1)] public byte majVer;
  [FieldOffset(2)] public ushort prodID;

  [FieldOffset(0)] public uint value; // for easy setting and comparsion
}


	/// <summary>
	/// value covers the same four bytes as the byte fields, so one assignment sets all of them.
	/// </summary>
	[StructLayout(LayoutKind.Explicit) ]
public struct version
{
  [FieldOffset(0)] public byte BSPID;
  [FieldOffset(0)] public byte FormID;
  [FieldOffset(1)] public byte Beta;
  [FieldOffset(2)] public byte MinVer;
  [FieldOffset(3)] public byte MajVer;

  [FieldOffset(0)] public uint value; // for easy setting and comparsion
}

}//class Sysinfo
}//namespace
