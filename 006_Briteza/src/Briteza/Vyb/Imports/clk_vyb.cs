using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
/// <summary>
/// Vybrid clock service declarations.
/// </summary>
internal class clk_vyb
{

/// <summary>
/// Returns the handle that VybClk_Deinit later takes; the port name is marshalled as ANSI.
/// </summary>
[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern IntPtr VybClk_Init(string portName);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool VybClk_Deinit(IntPtr hClk);
}//class clk_vyb
}//namespace
