/*
 * Opens and releases the shared native handles in a fixed order: clock, then system info, then
 * GPIO and interrupts through GpioPin. Initialize has to run before GetSerialNumber and before any
 * GpioPin use.
 */
using System;
using System.IO;
using Briteza.Vyb.Imports;

namespace Colibri.Vybrid
{
class Common
{
	private static bool _initialized = false;
	private static IntPtr _clkHandle = IntPtr.Zero;
	private static IntPtr _sysHandle = IntPtr.Zero;
	
	public static bool Initialize()
	{
		// Once setup has succeeded, later calls skip it and simply return true.
		if (!_initialized)
		{
			_clkHandle = clk_vyb.VybClk_Init(string.Empty);

			// A failure throws IOException before _initialized is set, so the next call tries the
			// whole setup again.
			if (_clkHandle == IntPtr.Zero)
				throw new IOException("VybClk_Init failed");

		   	_sysHandle = Sysinfo.Sys_Init();

			if (_sysHandle == IntPtr.Zero)
				throw new IOException("Sys_Init failed");

			GpioPin.InitGPIO();
			_initialized = true;
		}
		return _initialized;
	}

	public static void DeInitialize()
	{
		if (_clkHandle != IntPtr.Zero)
			clk_vyb.VybClk_Deinit(_clkHandle);
		if (_sysHandle != IntPtr.Zero)
			Sysinfo.Sys_Deinit(_sysHandle);
		GpioPin.DeInitGPIO();
	}

	public static string GetSerialNumber()
	{
		uint value = 0;
		// Returns an empty string if no system handle exists or the native query returns zero.
		if(_sysHandle!=IntPtr.Zero && Sysinfo.Sys_GetConfigInt(_sysHandle, "Serial8", ref value)!=0)
		    return value.ToString();

		return string.Empty;
	}
}//Common
}//Colibri.Vybrid
