/*
 * Static access point for handheld hardware: LCD and CPU power, soft reset, memory split and
 * memory report, disk flush, SD formatting, system time, probe power and Bluetooth modem setup.
 * Most members return early or give a fixed result when GlobalConstants.IsRunningOnDesktop is set,
 * so the same calls run without the device. The _deinitialized flag set by DeInitialize is shared
 * with the Bluetooth code, whose waits stop once it is set. User-visible messages go out through
 * SystemNotificationEvent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using TalteVan.Globals.HardwareLibraryMappings;
using TalteVan.Globals.Common;



namespace TalteVan.Globals
{
	public static class GlobalHardwareControl
	{
		public static readonly IList<int> KeypadColumnPins = Array.AsReadOnly(new [] {
			133, 55, 63,
			69, 73 });
		
		public static readonly IList<int> KeypadRowPins = Array.AsReadOnly(new [] {
			75, 77, 93,
			95, 99 });

		public const int KeypadCombinedKeyDownPin = 127;

		/// <summary>
		/// Invoked by SendSystemNotification with a null sender; handlers receive the message and a
		/// timeout.
		/// </summary>
		public static EventHandler<SystemNotificationEventArgs> SystemNotificationEvent;

		private static bool _deinitialized;
		private static bool _isAsleep;



		public static void SendSystemNotification(String message)
		{
			// Default timeout of 3000 for short notices; SoftReset uses 10000 for its first
			// message.
			SendSystemNotification(message, 3000);
		}

		public static void SendSystemNotification(String message, int timeout)
		{
			// The delegate is copied first, so a handler removed on another thread between the
			// null check and the call cannot cause a null reference.
			var eventInstance = SystemNotificationEvent;
			if(eventInstance != null)
			{
				eventInstance(null, new SystemNotificationEventArgs(message, timeout));
			}
		}

		public static void Initialize()
		{
			Initialize(false);
		}

		public static void Initialize(Boolean minimal)
		{
			ConfigureMemoryAllocation();
		}

		public static void DeInitialize()
		{
			// Runs once; later calls return immediately. The flag also makes pending Bluetooth
			// waits throw and cuts the Bluetooth power-up delay short.
			if(_deinitialized) return;
			_deinitialized = true;

			if(GlobalConstants.IsRunningOnDesktop)
				return;

			HardwareBridge.MainboardOnAppExit();
		}
		
		/// <summary>
		/// Packs an I/O control code: device type from bit 16 up, access at bit 14, function at bit
		/// 2 and method in the low bits. Example: device 0x22, function 1, method 0 and access 0
		/// give 0x220004.
		/// </summary>
		public static UInt32 CtlCode(UInt32 deviceType, UInt32 function, UInt32 method, UInt32 access)
		{
			return ((deviceType << 16) | (access << 14) | (function << 2) | method);
		}
		
		/// <summary>
		/// Set by SetIsPoweringOff or SoftReset and never cleared in this class.
		/// </summary>
		public static Boolean IsPoweringOffGlobalIndicator { get; private set; }
		
		public static void SetIsPoweringOff()
		{
			IsPoweringOffGlobalIndicator = true;
		}
		
		public static Boolean IsAsleep
		{
			get
			{
				return _isAsleep;
			}
			set
			{
				// On the desktop the setter is ignored, so IsAsleep stays false there.
				if(GlobalConstants.IsRunningOnDesktop)
					return;

				// Setting the current value again does nothing; otherwise the LCD is powered
				// exactly when not asleep.
				if(_isAsleep == value) return;
				_isAsleep = value;

				HardwareBridge.MainboardPowerLcd = _isAsleep == false;
			}
		}

		public static void Sleep()
		{
			// On the device only the LCD is switched off and IsAsleep is left unchanged; on the
			// desktop the application exits instead.
			if(GlobalConstants.IsRunningOnDesktop)
			{
				System.Windows.Forms.Application.Exit();
			}
			else
			{
				HardwareBridge.MainboardPowerLcd = false;
			}
		}

		/// <summary>
		/// Order matters. The powering-off flag and a 10000 notice come first, and disks are
		/// flushed before anything is reset. On the device the CPU is then raised to High, the LCD
		/// turned off and the reset issued between 500 ms pauses. The application exits last. On
		/// the desktop the flush alone blocks for ten seconds.
		/// </summary>
		public static void SoftReset(String message)
		{
			IsPoweringOffGlobalIndicator = true;
			SendSystemNotification(message, 10000);
			FlushDisks();

			if(GlobalConstants.IsRunningOnDesktop)
			{
				SendSystemNotification("SoftReset requested");
			}
			else
			{
				HardwareBridge.MainboardCpuMode = MainboardCpuPowerMode.High;
				HardwareBridge.MainboardPowerLcd = false;
				Thread.Sleep(500);
				HardwareBridge.MainboardCpuReset(true);
				Thread.Sleep(500);
			}

			System.Windows.Forms.Application.Exit();
		}
		
		#region RAM Memory Allocation
		
		[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "GetSystemMemoryDivision", SetLastError = true)]
		private static extern Boolean GetSystemMemoryDivision(ref UInt32 lpdwStorePages, ref UInt32 lpdwRamPages, ref UInt32 lpdwPageSize);

		[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SetSystemMemoryDivision", SetLastError = true)]
		private static extern UInt32 SetSystemMemoryDivision(UInt32 dwStorePages);

		/// <summary>
		/// Computes the page count for 15 MiB at the reported page size (4096-byte pages give 3840)
		/// and passes it as the store page count. A failed query or a zero page size leaves the
		/// division unchanged.
		/// </summary>
		private static void ConfigureMemoryAllocation()
		{
			// Adjust MEMORY allocation
			UInt32 storePages = 0, ramPages = 0, pageSize = 0;
			if(!GetSystemMemoryDivision(ref storePages, ref ramPages, ref pageSize))
				return;
			if(pageSize == 0) return;

			UInt32 desiredRam = 15 * 1024 * 1024 / pageSize;
			SetSystemMemoryDivision(desiredRam);
		}

		#endregion
		
		#region Memory Info
		
		[System.Runtime.InteropServices.DllImport("CoreDll.dll", EntryPoint = "GlobalMemoryStatus")]
		private extern static void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);

		/// <summary>
		/// Returns n/a on the desktop, and an error text if the memory division query fails. The
		/// values from that query do not appear in the report.
		/// </summary>
		public static String GetMemoryUsageReport(Boolean summaryMemoryReport)
		{
			if(GlobalConstants.IsRunningOnDesktop)
				return "n/a";

			UInt32 storePages = 0, ramPages = 0, pageSize = 0;
			if(!GetSystemMemoryDivision(ref storePages, ref ramPages, ref pageSize))
				return "Error getting info";
			
			// Memory status
			var memStatus = new MEMORYSTATUS();
			GlobalMemoryStatus(ref memStatus);


			var stringBuilder = new System.Text.StringBuilder();
			if(summaryMemoryReport)
			{
				// Shows used and total physical memory in whole MiB by integer division: 64 MiB
				// total with 20 MiB free prints Memory MB: 44 / 64.
				stringBuilder.Append("Memory MB: " + (((memStatus.dwTotalPhys - memStatus.dwAvailPhys) / 1048576)).ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + " / " + ((memStatus.dwTotalPhys / 1048576)).ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
			}
			else
			{
				// The detailed form puts each MEMORYSTATUS value on its own line, with invariant
				// thousands separators such as 67,108,864.
				stringBuilder.Append("Memory Load: " + memStatus.dwMemoryLoad.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "%\r\n");
				stringBuilder.Append("Total Physical: " + memStatus.dwTotalPhys.ToString("#,##0", System.Globalization.NumberFormatInfo.InvariantInfo) + "\r\n");
				stringBuilder.Append("Avail Physical: " + memStatus.dwAvailPhys.ToString("#,##0", System.Globalization.NumberFormatInfo.InvariantInfo) + "\r\n");
				stringBuilder.Append("Total Page File: " + memStatus.dwTotalPageFile.ToString("#,##0", System.Globalization.NumberFormatInfo.InvariantInfo) + "\r\n");
				stringBuilder.Append("Avail Page File: " + memStatus.dwAvailPageFile.ToString("#,##0", System.Globalization.NumberFormatInfo.InvariantInfo) + "\r\n");
				stringBuilder.Append("Total Virtual: " + memStatus.dwTotalVirtual.ToString("#,##0", System.Globalization.NumberFormatInfo.InvariantInfo) + "\r\n");
				stringBuilder.Append("Avail Virtual: " + memStatus.dwAvailVirtual.ToString("#,##0", System.Globalization.NumberFormatInfo.InvariantInfo) + "\r\n");
			}
			
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Fields go to the native call in declaration order, so their order and UInt32 widths must
		/// not change.
		/// </summary>
		private struct MEMORYSTATUS
		{
			public UInt32 dwLength;
			public UInt32 dwMemoryLoad;
			public UInt32 dwTotalPhys;
			public UInt32 dwAvailPhys;
			public UInt32 dwTotalPageFile;
			public UInt32 dwAvailPageFile;
			public UInt32 dwTotalVirtual;
			public UInt32 dwAvailVirtual;
		}

		public static String GetCpuSerialNumber()
		{
			// A fixed text on the desktop, so callers there get a non-null serial.
			if(GlobalConstants.IsRunningOnDesktop)
				return "EmulatorCPU_v1.6.7";
			
			return HardwareBridge.MainboardColibriSerialNumber;
		}

		#endregion


		
		#region Flush Disk(s)
		
		/// <summary>
		/// SoftReset and the installer call this before a reset so that written data reaches
		/// storage first; on the desktop it only blocks the calling thread.
		/// </summary>
		public static void FlushDisks()
		{
			if(GlobalConstants.IsRunningOnDesktop)
			{
				// Wait for 10 seconds...
				Thread.Sleep(10000);
			}
			else
			{
				HardwareBridge.MainboardFlushDisks();
			}
		}
		
		#endregion



		#region Format Drive
		
		/// <summary>
		/// Returns null on success and on the desktop, where nothing is formatted. An exception
		/// from formatting is turned into display text instead of being thrown.
		/// </summary>
		public static String FormatStorageDrive()
		{
			if(GlobalConstants.IsRunningOnDesktop)
				return null;

			try
			{
				HardwareBridge.MainboardFormatSdCard();
				return null;
			}
			catch(Exception ex)
			{
				return GlobalUtilities.GetCompactFrameworkDisplayInfo(ex);
			}
		}
		
		#endregion



		#region Set Time
		
		[System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "SetSystemTime")]
		private static extern UInt32 SetSystemTime(ref SYSTEMTIME lpSystemTime);
		
		/// <summary>
		/// Laid out field by field for the native call. SetSystemTime leaves wDayOfWeek at zero.
		/// </summary>
		private struct SYSTEMTIME
		{
			public UInt16 wYear;
			public UInt16 wMonth;
			public UInt16 wDayOfWeek;
			public UInt16 wDay;
			public UInt16 wHour;
			public UInt16 wMinute;
			public UInt16 wSecond;
			public UInt16 wMilliseconds;
		}
		
		/// <summary>
		/// Copies the date and time fields without any time zone conversion and drops milliseconds.
		/// The Windows SetSystemTime call reads them as UTC, so callers must pass a UTC time.
		/// </summary>
		public static void SetSystemTime(DateTime time)
		{
			if(GlobalConstants.IsRunningOnDesktop) return;

			var sysTime = new SYSTEMTIME();
			sysTime.wYear = (UInt16)time.Year;
			sysTime.wMonth = (UInt16)time.Month;
			sysTime.wDay = (UInt16)time.Day;
			sysTime.wHour = (UInt16)time.Hour;
			sysTime.wMinute = (UInt16)time.Minute;
			sysTime.wSecond = (UInt16)time.Second;
			sysTime.wMilliseconds = 0;

			SetSystemTime(ref sysTime);
		}
		
		#endregion



		#region Bluetooth

		/// <summary>
		/// Builds the module name that VerifyBluetoothConfiguration later looks for, upper-cased. A
		/// null serial becomes NO_SERIAL.
		/// </summary>
		public static String BluetoothGetName(String deviceSerialNumber)
		{
			return "TalteVan:" + (deviceSerialNumber ?? "NO_SERIAL");
		}

		private static void BluetoothSendCommandAndWaitForResponse(NativeSerialPortTextCommunicator serialPort, String command)
		{
			BluetoothSendCommandAndWaitForResponse(serialPort, command, null);
		}

		/// <summary>
		/// Sends one command line, then polls every 50 ms for up to 3000 ms, appending upper-cased
		/// replies to text that starts with the port's NewLine. Without a verifier, success means
		/// an OK line appears; the leading NewLine lets an OK at the very start match. With a
		/// verifier, it is asked after each poll that received data. On timeout it is called once
		/// with an empty string, so verifiers that accept empty text never fail.
		/// </summary>
		private static void BluetoothSendCommandAndWaitForResponse(NativeSerialPortTextCommunicator serialPort, String command, Func<String, Boolean> verifyResponse)
		{
			const Int32 waiteTimeInMillisecondsMaximum = 3000;

			// A null command only listens. Otherwise stale input and output are discarded first,
			// so earlier replies cannot satisfy this check.
			if(command != null)
			{
				serialPort.ClearReadBuffer();
				serialPort.ClearWriteBuffer();
				serialPort.ReadExisting();
				serialPort.WriteLine(command);
			}

			var initialTime = DateTime.UtcNow;
			var maximumTime = initialTime.AddMilliseconds(waiteTimeInMillisecondsMaximum);
			var newLine = serialPort.NewLine;

			// The lower bound ends the wait if the clock moves backwards.
			while(DateTime.UtcNow >= initialTime && DateTime.UtcNow < maximumTime)
			{
				if(_deinitialized) throw new InvalidOperationException("Deinitiliazed");
				Thread.Sleep(50);

				if(serialPort.BytesToRead != 0)
				{
					newLine += GlobalUtilities.ToUpperInvariant(serialPort.ReadExisting());

					if(verifyResponse == null)
					{
						if(newLine.Contains(serialPort.NewLine + "OK" + serialPort.NewLine)) return;
					}
					else
					{
						if(verifyResponse(newLine))
							return;
					}
				}
			}

			// Reached only on timeout. The IOException thrown here reaches the generic catch in
			// BluetoothInitialCheckAndConfiguration and triggers reconfiguration.
			if(verifyResponse == null || (verifyResponse("") == false))
				throw new System.IO.IOException("Bluetooth not responding as expected");
		}

		/// <summary>
		/// Throws IOException at the first setting that differs: the baud rate, the module name and
		/// MODE3, single connection mode, register 28 reading 43 and register 10 reading 0. With a
		/// non-empty NewLine, the opening three-quote step never sees empty text, so it passes only
		/// through the final empty-string call after the full 3000 ms wait.
		/// </summary>
		private static void VerifyBluetoothConfiguration(NativeSerialPortTextCommunicator serialPort, String deviceSrialNumber)
		{
			// Verify existing baud rate
			if(serialPort.BaudRate != HardwareBridge.MainboardBluetoothOperatingBaudRate)
			{	// Found the device in the expected port and configured to the wrong baud rate. 
				throw new System.IO.IOException("Modem not configured");
			}

			// "forward" all pending transmissions
			BluetoothSendCommandAndWaitForResponse(serialPort, "\"\"\"", String.IsNullOrEmpty);

			// check module name
			BluetoothSendCommandAndWaitForResponse(serialPort, "AT+BTINFO?", response =>
			{	// respone example: "OK,JT,MODE3,\"TalteVan:15481590001\",FFFFFF:FFFFFFFFF"
			    if(String.IsNullOrEmpty(response)) return false;
				response = GlobalUtilities.ToUpperInvariant(response);
				// The name must appear quoted between commas, exactly as BluetoothGetName builds
				// it.
				if(response.Contains(",\"" + GlobalUtilities.ToUpperInvariant(BluetoothGetName(deviceSrialNumber)) + "\",")==false) return false;
				if(response.Contains(",MODE3,")==false) return false;
				return true;
			});

			BluetoothSendCommandAndWaitForResponse(serialPort, "AT+MLIST?", response =>
			{// respone example: "OK,SLAVE,MASTER,SINGLE CONNECTION MODE,1234" //FOR 0012T SINGLE CONNECTION SO 0/1 AFTER NAME IS NOT SEEN
				if(String.IsNullOrEmpty(response)) return false;
				return GlobalUtilities.ToUpperInvariant(response).Contains("SINGLE CONNECTION MODE");
			});
			
			BluetoothSendCommandAndWaitForResponse(serialPort, "ATS28?", response =>
			{	// To see register storage
				// The value must stand on its own line. CRLF is normalised to LF first, so both
				// line endings match.
				return response.Replace("\r\n", "\n").Contains("\n43\n");
			});

			BluetoothSendCommandAndWaitForResponse(serialPort, "ATS10?", response =>
			{// To see register storage
				return response.Replace("\r\n", "\n").Contains("\n0\n");
			});

			// Accepts any reply, so this step cannot fail on what the module answers.
			BluetoothSendCommandAndWaitForResponse(serialPort, "ATZ", response => true); // to write to storage
		}

		/// <summary>
		/// Configures the bluetooth modem in port, typically COM1
		/// </summary>
		/// <remarks>Assumes proper port is already configured with normal connection baud rate</remarks>
		public static Boolean BluetoothInitialCheckAndConfiguration(String deviceSerialNumber)
		{
			// Power Up needed for initial detection, but not needed if later functionality failed
			HardwareBridge.MainboardPowerBluetooth = true;

			// The module needs power and 2000 ms before it answers. The wait ends early, and the
			// method returns false, if DeInitialize runs meanwhile.
			GlobalUtilities.SleepWithCancel(2000, () => _deinitialized);
			if(_deinitialized) return false;

			try
			{
				// Loader and BT module must use the same baud rate (typically 115200)
				var serialPort = HardwareBridge.MainboardOpenBluetoothPort();
				var nativeTextCommunicator = new NativeSerialPortTextCommunicator(serialPort);
				try
				{	// Initial configuration or try with sandbox current device factory configuration (unknown configuration)
					try
					{	// use== verify current configuration
						VerifyBluetoothConfiguration(nativeTextCommunicator, deviceSerialNumber);
						return true;
					}
					catch(Win32Exception)
					{
						// A serial port Win32 error is reported with the last error code, and the
						// method returns false without reconfiguring.
						SendSystemNotification("BT serial port Win32 error #" + System.Runtime.InteropServices.Marshal.GetLastWin32Error().ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
						return false;
					}
					catch
					{	// Configuring signature based in the information of factory reset or 0011 Jet program/function overload 
						// Any other failure, including a mismatch found by the checks, leads to
						// full reconfiguration. The port is reopened at the operating baud rate
						// and command mode is entered. The name, single connection, MODE3 and
						// registers 28 and 10 are written, then ATZ resets the module, and after
						// 500 ms everything is verified again.
						try
						{	
							// Note : After issue the reset command, BT IC will send "55 55 55 +OK\r\n" to specify UART server is ready.
							// To enter the UART mode, please issue "+++" command again when BT IC is ready. 
							// Or, the time interval between two commands is smaller than 200ms, 
							// it will go into UART mode directly (Master/Slave mode).

							SendSystemNotification("BT Factory Reset");
							HardwareBridge.MainboardOpenBtModemAndSetBaudRate(HardwareBridge.MainboardBluetoothOperatingBaudRate, true);
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "test", r => true);
							
							// When the module is activated, the command "+++" must be issued to transits to the command mode.
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "+++", r => true);
							// Register 10 is set to 1 around the writes and back to 0 before ATZ,
							// the value the verification expects.
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "ATS10=1", r => true);

							// These writes use the default verifier, so each must answer OK within
							// 3000 ms or the reconfiguration fails with a notification.
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "AT+BTNAME=\"" + BluetoothGetName(deviceSerialNumber) + "\"");// requires reset and rejoin
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "AT+MULTI,0");// requires reset and rejoin
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "AT+BTMODE,3");
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "ATS28=43");
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "ATS10=0", r => true);
							BluetoothSendCommandAndWaitForResponse(nativeTextCommunicator, "ATZ", r => true);
							Thread.Sleep(500);

							VerifyBluetoothConfiguration(nativeTextCommunicator, deviceSerialNumber);
							SendSystemNotification("BT Factory Reset successful");
							return true;
						}
						catch(Exception ex)
						{
							SendSystemNotification("BT Factory Reset failed: " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex));
							return false;
						}
					}

					// Normal response from BT module, no display needed:
					// forward:					OK,DISCONNECT,L2CAP
					// name:					OK,ch,"TalteVan:###########"
					// master/slave mode:		OK,JT,MODE3,"TalteVan:###########"
					// wake up:					OK,ch,BUF,FF:FF-FF:FFFFDD017
					// disconnect:				OK,ch
				}
				finally
				{
					// The port is closed on every outcome, including success.
					ClosePort(serialPort);
				}
			}
			catch(Exception ex)
			{
				SendSystemNotification("BT internal failure: " + GlobalUtilities.GetCompactFrameworkDisplayInfo(ex));
				return false;
			}
			finally
			{
				// Bluetooth power is switched off in every case, so the module is powered only
				// during this check.
				HardwareBridge.MainboardPowerBluetooth = false;
			}
		}
		
		public static void ProbePowerOn()
		{
			if(GlobalConstants.IsRunningOnDesktop) return;

			// Probe power and probe serial power switch together.
			HardwareBridge.MainboardPowerProbe = true;
			HardwareBridge.MainboardPowerProbeSerial = true;
		}
		
		public static void ProbePowerOff()
		{
			if(GlobalConstants.IsRunningOnDesktop) return;

			HardwareBridge.MainboardPowerProbe = false;
			HardwareBridge.MainboardPowerProbeSerial = false;
		}
		
		public static Boolean CheckProbeAttached()
		{
			// On the desktop a probe always counts as attached.
			if(GlobalConstants.IsRunningOnDesktop) return true;
			return HardwareBridge.MainboardIsAdvAttached;
		}
		#endregion

		public static void ClosePort(CALDAREX.IO.ICommunicationStreamRS232 port)
		{
			// Device ports are closed through HardwareBridge and the other ComPort type directly;
			// any other implementation throws IOException.
			if(port is CALDAREX.Windows.ComPort)
			{
				HardwareBridge.MainboardClosePort(port);
			}
			else
			{
				var desktopPort = port as CALDAREX.ComPort;
				if(desktopPort == null) throw new System.IO.IOException("Unknown ICommunicationStreamRS232 type");
				desktopPort.Close();
			}
		}

		public static void PowerUsbOn()
		{
			if(GlobalConstants.IsRunningOnDesktop) return;
		}
		
		public static void PowerUsbOff()
		{
			if(GlobalConstants.IsRunningOnDesktop) return;
		}
	}
}
