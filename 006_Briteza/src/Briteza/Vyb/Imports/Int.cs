using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
/// <summary>
/// Interrupt declarations; every call except Int_Init takes the handle it returns. A system
/// interrupt requested for an irq is bound to a kernel event by Int_InterruptInitialize.
/// </summary>
internal class Int
{

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern IntPtr Int_Init();

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool Int_Deinit(IntPtr hInt);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern uint Int_RequestSysInterrupt(IntPtr hInt, uint irq);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool Int_InterruptInitialize(IntPtr hInt, uint sysIntr, IntPtr hEvent, IntPtr data, int dataSize);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern void Int_InterruptDone(IntPtr hInt, uint sysIntr);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern void Int_InterruptDisable(IntPtr hInt, uint sysIntr);
}//class Int
}//namespace
