using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
/// <summary>
/// Vybrid GPIO service declarations; the handle from VybGpio_Init is opened before the gpio calls
/// use it, and closed before it is deinitialised.
/// </summary>
internal class gpio_vyb
{

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern IntPtr VybGpio_Init(string registryPath);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool VybGpio_Deinit(IntPtr hGpio);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool VybGpio_Open(IntPtr hGpio);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool VybGpio_Close(IntPtr hGpio);
}//class gpio_vyb
}//namespace
