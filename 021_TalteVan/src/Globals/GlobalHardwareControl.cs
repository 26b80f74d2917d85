/*
 * Static hardware facade that combines native Windows CE calls from coredll.dll with
 * HardwareBridge members. It covers power, memory division, clock, disk flushing and formatting,
 * probe power, port closing and Bluetooth modem setup. Many members check
 * GlobalConstants.IsRunningOnDesktop first and then do nothing, return a fixed value or exit, so
 * the same code runs without hardware. The shared _deinitialized flag, set once by DeInitialize,
 * stops later Bluetooth work: the response wait throws and the initial check returns false after
 * its delay. User messages leave through SystemNotificationEvent via SendSystemNotification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CALDAREX;
using TalteVan.Globals.Common;
using TalteVan.Globals.HardwareLibraryMappings;

namespace TalteVan.Globals
{
    public static class GlobalHardwareControl
    {
        #region Native Imports
        /// <summary>
        /// Field order and 32-bit widths mirror the native MEMORYSTATUS layout that
        /// GlobalMemoryStatus fills; reordering the fields would shift every value read back.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
        /// <summary>
        /// Follows the native SYSTEMTIME field order, so the fields must stay in this sequence for
        /// the struct passed by ref to line up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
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
        [DllImport("coredll.dll",SetLastError=true)]private static extern bool GetSystemMemoryDivision(ref UInt32 lpdwStorePages,ref UInt32 lpdwRamPages,ref UInt32 lpdwPageSize);
        [DllImport("coredll.dll", SetLastError = true)]private static extern UInt32 SetSystemMemoryDivision(UInt32 dwStorePages);
        [DllImport("CoreDll.dll")] private static extern void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);
        [DllImport("coredll.dll")]private static extern UInt32 SetSystemTime(ref SYSTEMTIME lpSystemTime);
        #endregion

        public const int KeypadCombinedKeyDownPin = 127;
        /// <summary>
        /// Wrapped in ReadOnlyCollection so callers cannot add, remove or replace pin numbers; such
        /// attempts throw NotSupportedException.
        /// </summary>
        public static readonly IList<int> KeypadColumnPins = new ReadOnlyCollection<int>(new[] { 133, 55, 63, 69, 73 });
        public static readonly IList<int> KeypadRowPins = new ReadOnlyCollection<int>(new[] { 75, 77, 93, 95, 99 });
        /// <summary>
        /// Public delegate field read by SendSystemNotification; handlers always receive a null
        /// sender.
        /// </summary>
        public static EventHandler<SystemNotificationEventArgs> SystemNotificationEvent;

        /// <summary>
        /// Set by DeInitialize and never cleared in this class; the Bluetooth wait loop and the
        /// initial check read it to stop early.
        /// </summary>
        private static bool _deinitialized;
        private static bool _isAsleep;

        #region GeneralFunctions
        // General Functions
        public static void SendSystemNotification(string message)
        {
            SendSystemNotification(message, 3000);
        }

        public static void SendSystemNotification(string message, int timeout)
        {
            // Copying the field to a local keeps the null check and the call on the same delegate
            // even if the field is reassigned in between.
            EventHandler<SystemNotificationEventArgs> caller = SystemNotificationEvent;
            if (caller != null)
            {
                caller(null, new SystemNotificationEventArgs(message, timeout));
            }
        }

        public static void Initialize()
        {
            Initialize(false);
        }

        public static void Initialize(bool minimal)
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            // On a device, initialization consists of the memory division step only.
            ConfigureMemoryAllocation();
        }

        public static void DeInitialize()
        {
            if (_deinitialized)
            {
                return;
            }
            // The flag is set before the desktop check, so a second call returns at once on both
            // platforms and Bluetooth code sees the flag on either.
            _deinitialized = true;
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            HardwareBridge.MainboardOnAppExit();
        }

        public static uint CtlCode(uint deviceType, uint function, uint method, uint access)
        {
            // Packs the fields into one control code: device type from bit 16 up, access at bit
            // 14, function at bit 2, and method in the low bits. For example, deviceType 0x22,
            // function 1, method 0 and access 0 give 0x220000 | 0x4 = 0x220004.
            return
                (deviceType << 16) |
                (access << 14) |
                (function << 2) |
                method;
        }

        public static bool IsPoweringOffGlobalIndicator { get; private set; }
        public static void SetIsPoweringOff()
        {
            // One-way latch: nothing in this class sets the indicator back to false.
            IsPoweringOffGlobalIndicator = true;
        }
        public static bool IsAsleep
        {
            get
            {
                return _isAsleep;
            }
            set
            {
                if (GlobalConstants.IsRunningOnDesktop)
                {
                    return;
                }
                // Assigning the current value again skips the hardware call; the LCD is powered
                // exactly when the device is not asleep.
                if (_isAsleep == value)
                {
                    return;
                }
                _isAsleep = value;
                HardwareBridge.MainboardPowerLcd = !_isAsleep;
            }
        }
        public static void Sleep()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                Application.Exit();
                return;
            }
            // Turns off the LCD only; _isAsleep keeps its value, so IsAsleep still reports the
            // earlier state.
            HardwareBridge.MainboardPowerLcd = false;
        }
        public static void SoftReset(string message)
        {
            // The order is: set the latch and notify, flush disks, then either reset the board or
            // just notify on desktop. Application.Exit runs on both paths.
            IsPoweringOffGlobalIndicator = true;
            SendSystemNotification(message, 10000);
            FlushDisks();
            if (GlobalConstants.IsRunningOnDesktop)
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
            Application.Exit();
        }
        private static void ConfigureMemoryAllocation()
        {
            UInt32 dwStorePages = 0;
            UInt32 dwRamPages = 0;
            UInt32 dwPageSize = 0;
            if (!GetSystemMemoryDivision(ref dwStorePages, ref dwRamPages, ref dwPageSize))//Get
            {
                return;
            }
            // A zero page size would make the division below throw DivideByZeroException, so the
            // method returns instead.
            if (dwPageSize == 0)
            {
                return;
            }
            // Asks for 15 MB worth of store pages; for example, with 4096-byte pages, 15,728,640 /
            // 4096 = 3840 pages.
            UInt32 requestedNumberOfPages = (15 * 1024 * 1024) / dwPageSize;
            UInt32 dwStorePages_RamAvailable = SetSystemMemoryDivision(requestedNumberOfPages);
        }

        public static string GetMemoryUsageReport(bool summaryMemoryReport)
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return "n/a";
            }
            uint storePages = 0, ramPages = 0, pageSize = 0;
            if (!GetSystemMemoryDivision(ref storePages, ref ramPages, ref pageSize))
            {
                return "Error getting info";
            }
            MEMORYSTATUS memStat = new MEMORYSTATUS();
            GlobalMemoryStatus(ref memStat);
            var builder = new StringBuilder();
            if (summaryMemoryReport)
            {
                // Integer division truncates to whole megabytes. For example, 67,108,864 total and
                // 16,777,216 available bytes give "Memory MB: 48 / 64".
                builder.Append("Memory MB: " + ((memStat.dwTotalPhys - memStat.dwAvailPhys)/1024/1024).ToString(NumberFormatInfo.InvariantInfo) + " / " + (memStat.dwTotalPhys/1024/1024).ToString(NumberFormatInfo.InvariantInfo));
            }
            else
            {
                // The detailed form lists every MEMORYSTATUS field except the length, each on its
                // own CRLF-ended line, with byte counts grouped by thousands.
                builder.Append("Memory Load: " + memStat.dwMemoryLoad.ToString(NumberFormatInfo.InvariantInfo) + "%\r\n");
                builder.Append("Total Physical: " + memStat.dwTotalPhys.ToString("#,##0", NumberFormatInfo.InvariantInfo) + "\r\n");
                builder.Append("Avail Physical: " + memStat.dwAvailPhys.ToString("#,##0", NumberFormatInfo.InvariantInfo) + "\r\n");
                builder.Append("Total Page File: " + memStat.dwTotalPageFile.ToString("#,##0", NumberFormatInfo.InvariantInfo) + "\r\n");
                builder.Append("Avail Page File: " + memStat.dwAvailPageFile.ToString("#,##0", NumberFormatInfo.InvariantInfo) + "\r\n");
                builder.Append("Total Virtual: " + memStat.dwTotalVirtual.ToString("#,##0", NumberFormatInfo.InvariantInfo) + "\r\n");
                builder.Append("Avail Virtual: " + memStat.dwAvailVirtual.ToString("#,##0", NumberFormatInfo.InvariantInfo) + "\r\n");
            }
            return builder.ToString();
        }
        #endregion


        #region ColibriFunctions
        public static string GetCpuSerialNumber()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return "EmulatorCPU_v1.6.3";
            }
            return HardwareBridge.MainboardColibriSerialNumber;
        }

        public static void FlushDisks()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                // On desktop the flush is replaced by a 10-second pause, which also delays
                // SoftReset and the installer there.
                Thread.Sleep(10000);
                return;
            }
            HardwareBridge.MainboardFlushDisks();
        }

        // FormatStorageDrive
        public static string FormatStorageDrive()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                // A null result means success, including on desktop where nothing is formatted;
                // Installer treats null as success.
                return null;
            }
            try
            {
                HardwareBridge.MainboardFormatSdCard();
                return null;
            }
            catch (Exception exc)
            {
                // Failures come back as display text rather than being thrown.
                return exc.GetCompactFrameworkDisplayInfo();
            }
        }

        public static void SetSystemTime(DateTime time)
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            // Only date and time-of-day fields are copied, so day of week and milliseconds stay 0;
            // the native call reads the fields as UTC regardless of DateTime.Kind.
            SYSTEMTIME systemTime = new SYSTEMTIME();
            systemTime.wYear = (ushort) time.Year;
            systemTime.wMonth = (ushort) time.Month;
            systemTime.wDay = (ushort) time.Day;
            systemTime.wHour = (ushort) time.Hour;
            systemTime.wMinute = (ushort) time.Minute;
            systemTime.wSecond = (ushort) time.Second;
            SetSystemTime(ref systemTime);
        }
        #endregion

        #region BluetoothFunctions
        // Bluetooth Functions

        // BluetoothGetName
        public static string BluetoothGetName(string deviceSerialNumber)
        {
            // A null serial gives "TalteVan:NO_SERIAL". Configuration and verification compare
            // against this name, so both must be given the same serial.
            return "TalteVan:" + (deviceSerialNumber ?? "NO_SERIAL");
        }

        // BluetoothSendCommandAndWaitForResponse
        private static void BluetoothSendCommandAndWaitForResponse(NativeSerialPortTextCommunicator serialPort, string command)
        {
            //if verifyResponse == null, uses the default which is the responder has to reply "OK" and nothing else
            BluetoothSendCommandAndWaitForResponse(serialPort, command, null);
        }
        private static void BluetoothSendCommandAndWaitForResponse(NativeSerialPortTextCommunicator serialPort, string command, Func<string, bool> verifyResponse)
        {
            if (command != null)
            {
                // Buffers are cleared and pending input drained before sending, so text from
                // earlier commands cannot satisfy this command's check; a null command only waits.
                serialPort.ClearReadBuffer();
                serialPort.ClearWriteBuffer();
                serialPort.ReadExisting();
                serialPort.WriteLine(command);
            }
            DateTime now = DateTime.UtcNow;
            const int waitTimeMs = 3000;
            DateTime failureTimeout = now.AddMilliseconds(waitTimeMs);
            // Starting with NewLine lets a reply that begins with OK still match the
            // NewLine+OK+NewLine pattern.
            string responseString = serialPort.NewLine;
            // Polls every 50 ms for up to 3000 ms; the first condition also ends the wait if the
            // clock moves backwards.
            while (DateTime.UtcNow >= now && DateTime.UtcNow < failureTimeout)
            {
                if (_deinitialized)
                {
                    throw new InvalidOperationException("Deinitiliazed");
                }
                Thread.Sleep(50);
                if (serialPort.BytesToRead == 0)
                {
                    continue;
                }
                // Input is upper-cased as it accumulates, so checks compare against upper-case
                // text.
                responseString += GlobalUtilities.ToUpperInvariant(serialPort.ReadExisting());
                if (verifyResponse == null && responseString.Contains(serialPort.NewLine + "OK" + serialPort.NewLine))
                {
                    return;
                }
                if (verifyResponse != null && verifyResponse(responseString))
                {
                    return;
                }
            }
            // After a timeout, a custom check gets one more call with an empty string. If it
            // accepts empty input, the silence counts as success; otherwise IOException is thrown.
            // The default OK check always throws here.
            if (verifyResponse == null || !verifyResponse(""))
            {
                throw new IOException("Bluetooth not responding as expected");
            }
        }

        // VerifyBluetoothConfiguration
        private static void VerifyBluetoothConfiguration(NativeSerialPortTextCommunicator serialPort, string deviceSrialNumber)
        {
            // A wrong baud rate throws IOException before any command is sent, which the caller
            // answers with the factory reset.
            if (serialPort.BaudRate != HardwareBridge.MainboardBluetoothOperatingBaudRate)
            {
                throw new IOException("Modem not configured");
            }

            // With String.IsNullOrEmpty as the check, the gathered text never passes inside the
            // loop as long as NewLine is non-empty. This step therefore lasts the full 3 s and
            // then succeeds through the empty-string call.
            BluetoothSendCommandAndWaitForResponse(serialPort, ("\"\"\""), String.IsNullOrEmpty);
            // The name is matched in quotes between commas, so the reported name must equal
            // BluetoothGetName exactly, ignoring case; ",MODE3," must also appear.
            BluetoothSendCommandAndWaitForResponse(serialPort, "AT+BTINFO?", delegate(string response)
                {
                    if(String.IsNullOrEmpty(response))
                        return false;
                    response = GlobalUtilities.ToUpperInvariant(response);
                    if(!response.Contains(",\""+GlobalUtilities.ToUpperInvariant(BluetoothGetName(deviceSrialNumber))+"\","))
                        return false;
                    if(!response.Contains(",MODE3,"))
                        return false;
                    return true;
                });
            BluetoothSendCommandAndWaitForResponse(serialPort, "AT+MLIST?", delegate(string response)
            {
                return (!String.IsNullOrEmpty(response) && GlobalUtilities.ToUpperInvariant(response).Contains("SINGLE CONNECTION MODE"));
            });
            BluetoothSendCommandAndWaitForResponse(serialPort, "ATS28?", delegate(string response)
            {
                // CRLF is folded to LF, so the value must appear on a line of its own: "\n43\n"
                // matches, while "143" on a line does not.
                return response.Replace("\r\n", "\n").Contains("\n43\n");
            });
            BluetoothSendCommandAndWaitForResponse(serialPort, "ATS10?", delegate(string response)
            {
                return response.Replace("\r\n", "\n").Contains("\n0\n");
            });

            // Accepts any reply, and through the timeout rule silence too, so this step fails only
            // on deinitialization or a port error.
            BluetoothSendCommandAndWaitForResponse(serialPort, "ATZ", delegate{ return true; });
        }

        // BluetoothInitialCheckAndConfiguration
        public static bool BluetoothInitialCheckAndConfiguration(string deviceSerialNumber)
        {
            // The module stays powered for the whole check and is powered off again in the outer
            // finally, on success as well as on failure.
            HardwareBridge.MainboardPowerBluetooth = true;
            // SleepWithCancel gets a 2000 ms delay and a check on _deinitialized; if the flag is
            // set afterwards, the port is never opened.
            GlobalUtilities.SleepWithCancel(2000, () => _deinitialized);
            if (_deinitialized)
            {
                return false;
            }
            try
            {
                ICommunicationStreamRS232 serialPort = HardwareBridge.MainboardOpenBluetoothPort();
                var serialPortWrapper = new NativeSerialPortTextCommunicator(serialPort);
                try
                {
                    try
                    {
                        VerifyBluetoothConfiguration(serialPortWrapper, deviceSerialNumber);
                        return true;//We're good
                    }
                    catch (Win32Exception)
                    {
                        // A Win32 error only reports the last error code and returns false; no
                        // factory reset is tried.
                        SendSystemNotification("BT serial port Win32 error #" + Marshal.GetLastWin32Error().ToString(NumberFormatInfo.InvariantInfo));
                        return false;
                    }
                    catch
                    {
                        // Any other failure, including a failed verification step, leads to the
                        // factory reset on the same open port.
                        try
                        {
                            SendSystemNotification("BT Factory Reset");
                            HardwareBridge.MainboardOpenBtModemAndSetBaudRate(HardwareBridge.MainboardBluetoothOperatingBaudRate, true);
                            // The first three commands and the last two accept any reply or none,
                            // while the name, multi, mode and S28 commands need an OK reply. The
                            // name, mode 3, S28 43 and S10 0 written here are values that
                            // VerifyBluetoothConfiguration checks.
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "test", delegate(string r) { return true; });
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "+++", delegate(string r) { return true; });
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "ATS10=1", delegate(string r) { return true; });
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "AT+BTNAME=\"" + BluetoothGetName(deviceSerialNumber) + "\"");
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "AT+MULTI,0");
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "AT+BTMODE,3");
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "ATS28=43");
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "ATS10=0", delegate(string r) { return true; });
                            BluetoothSendCommandAndWaitForResponse(serialPortWrapper, "ATZ", delegate(string r) { return true; });
                            // Pauses 500 ms after ATZ before verifying again; a failure there
                            // falls to the catch below.
                            Thread.Sleep(500);
                            VerifyBluetoothConfiguration(serialPortWrapper, deviceSerialNumber);
                            SendSystemNotification("BT Factory Reset successful");
                            return true;
                        }
                        catch (Exception exc)
                        {
                            // Failure is only reported; both finally blocks run and control
                            // reaches the final return false.
                            SendSystemNotification("BT Factory Reset failed: " + exc.GetCompactFrameworkDisplayInfo());
                        }
                    }
                }
                finally
                {
                    // The port is closed before the outer finally powers the module down.
                    ClosePort(serialPort);
                }
            }
            catch (Exception exc)
            {
                // Catches failures opening or closing the port and anything else escaping the
                // inner handlers.
                SendSystemNotification("BT internal failure: " + exc.GetCompactFrameworkDisplayInfo());
                return false;
            }
            finally
            {
                HardwareBridge.MainboardPowerBluetooth = false;
            }
            return false;
        }

        #endregion

        #region ProbeFunctions
        // Probe Functions
        public static void ProbePowerOn()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            // Probe power and probe serial power are always switched together, on and off alike.
            HardwareBridge.MainboardPowerProbe = true;
            HardwareBridge.MainboardPowerProbeSerial = true;
        }
        public static void ProbePowerOff()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            HardwareBridge.MainboardPowerProbe = false;
            HardwareBridge.MainboardPowerProbeSerial = false;
        }

        public static bool CheckProbeAttached()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                // Desktop runs always report a probe as attached.
                return true;
            }
            return HardwareBridge.MainboardIsAdvAttached;
        }
        #endregion

        #region GeneralPort
        public static void ClosePort(ICommunicationStreamRS232 port)
        {
            // Windows ports are closed through HardwareBridge and CALDAREX.ComPort instances
            // directly; any other implementation throws IOException.
            if(port is CALDAREX.Windows.ComPort)
            {
                HardwareBridge.MainboardClosePort(port);
                return;
            }
            var posixPort = port as CALDAREX.ComPort;
            if(posixPort == null) throw new IOException("Unknown ICommunicationStreamRS232 type");
            posixPort.Close();
        }
        #endregion

        #region UsbFunctions
        public static void PowerUsbOn()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
        }
        public static void PowerUsbOff()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
        }
        #endregion
    }
}
