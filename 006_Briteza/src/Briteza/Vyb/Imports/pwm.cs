using System;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
/// <summary>
/// PWM declarations; a channel ("PWM1" to "PWM4") is opened by Pwm_Init and Pwm_Open and takes its
/// frequency in Hz and its duty cycle out of 65536 with Pwm_SetPwm.
/// </summary>
internal class pwm
{

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern IntPtr Pwm_Init(string portName);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool Pwm_Deinit(IntPtr hPort);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool Pwm_Open(IntPtr hPort);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool Pwm_Close(IntPtr hPort);

[DllImport("BritezaAllLibrariesDll.dll")]
	public static extern bool Pwm_SetPwm(IntPtr hPort, uint frequency, uint dutyCycle);
}//class pwm
}//namespace
