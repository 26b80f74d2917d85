namespace Colibri
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The Windows CE system calls both boards use, from coredll.dll.
	/// </summary>
	internal unsafe class CoreDll
	{
		private const uint EVENT_RESET = 2;
		private const byte VK_SHIFT = 0x10;
		private const uint KEYEVENTF_KEYUP = 0x0002;

		[DllImport("coredll.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateEvent(uint lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern uint WaitForSingleObject(uint hHandle, uint dwMilliseconds);

		[DllImport("coredll.dll", SetLastError = true)]
		private static extern bool EventModify(uint hEvent, uint func);

		/// <summary>
		/// ResetEvent is no export of coredll but EventModify with EVENT_RESET.
		/// </summary>
		internal static bool ResetEvent(uint hEvent)
		{
			return EventModify(hEvent, EVENT_RESET);
		}

		/// <summary>
		/// True masks the system interrupt, false lets it through again.
		/// </summary>
		[DllImport("coredll.dll")]
		internal static extern void InterruptMask(uint idInt, bool fDisable);

		[DllImport("coredll.dll")]
		private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);

		/// <summary>
		/// Presses and releases one virtual key, with Shift held around it when withShift is set.
		/// </summary>
		internal static void SendKey(byte virtualKey, bool withShift)
		{
			if (withShift) keybd_event(VK_SHIFT, 0, 0, 0);
			keybd_event(virtualKey, 0, 0, 0);
			keybd_event(virtualKey, 0, KEYEVENTF_KEYUP, 0);
			if (withShift) keybd_event(VK_SHIFT, 0, KEYEVENTF_KEYUP, 0);
		}

		[DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr hObject);

		/// <summary>
		/// hKey 0x80000002 is HKEY_LOCAL_MACHINE; 0 means success.
		/// </summary>
		[DllImport("coredll.dll")]
		internal static extern int RegFlushKey(uint hKey);

		[DllImport("coredll.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint SetSystemPowerState(string psState, int stateFlags, int options);

		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern bool KernelIoControl(uint dwIoControlCode, void* lpInBuf, int nInBufSize, void* lpOutBuf, int nOutBufSize, int* lpBytesReturned);
	}
}
