using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
/// <summary>
/// Generic GPIO declarations; every call takes the handle opened by VybGpio_Init and VybGpio_Open.
/// A pin is named by a uIo: its number and what the number counts (32 for SODIMM pins).
/// </summary>
internal class gpio
{
	/// <summary>
	/// Passed by value as one 32-bit word: number in the low half, type in the high half, so type 32
	/// gives the 0x200000 SODIMM flag.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct uIo
	{
		public ushort number;
		public ushort type;
	}

	public enum tIoLevel : int
	{
		Low = 0, High = 1
	};

	public enum tIoDirection : int
	{
		Input = 0, Output = 1
	};

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern void Gpio_ConfigureAsGpio(IntPtr hGpio, uIo io);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern void Gpio_SetDir(IntPtr hGpio, uIo io, tIoDirection dir);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern tIoDirection Gpio_GetDir(IntPtr hGpio, uIo io);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern void Gpio_SetLevel(IntPtr hGpio, uIo io, tIoLevel level);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern tIoLevel Gpio_GetLevel(IntPtr hGpio, uIo io);
}//class gpio
}//namespace
