/*
 * Finds the port names of present devices whose hardware ID contains a given USB vendor and
 * product ID. EnumUsbPorts opens a SetupAPI device set for one interface class and hands it to
 * EnumPorts_FromDevSet. That method walks each device from GetDeviceInfos, reads its hardware ID,
 * and, when it matches, reads the PortName value from the device's registry key. The device set
 * stays open for all these per-device calls and is destroyed only at the end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;

namespace CALDAREX.Windows.IO
{
    public static class PortEnumerator
    {
        public static string[] EnumUsbPorts(ushort vid, ushort pid)
        {
            // Both IDs become four uppercase hex digits; for example, vid 0x1695 and pid 0xA004
            // give "vid_1695&pid_A004".
            var deviceIdString = @"vid_" + vid.ToString("X4") + "&pid_" + pid.ToString("X4");
            var serialComClassId = new Guid("86E0D1E0-8089-11D0-9CE4-08003E301F73");
            // DIGCF_PRESENT limits the set to devices currently attached, and
            // DIGCF_DEVICEINTERFACE treats the GUID as a device interface class.
            var deviceInfoSet = Win32Api.SetupDiGetClassDevs(ref serialComClassId, IntPtr.Zero, IntPtr.Zero, Win32Api.DiGetClassFlags.DIGCF_PRESENT | Win32Api.DiGetClassFlags.DIGCF_DEVICEINTERFACE);
            if (deviceInfoSet == Win32Api.INVALID_HANDLE_VALUE)
            {
                // A set that can't be opened yields an empty array rather than an exception.
                return new string[0];
            }

            try
            {
                return EnumPorts_FromDevSet(deviceInfoSet, deviceIdString).ToArray();
            }
            finally
            {
                // Runs even when enumeration throws, so the device set is released on every path
                // once it was opened.
                Win32Api.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }
        }


        /// <summary>
        /// Get a list of com ports from a device set in device manager.
        /// </summary>
        /// <param name="deviceInfoSet"></param>
        /// <param name="deviceIdString"></param>
        /// <returns></returns>
        private static string[] EnumPorts_FromDevSet(IntPtr deviceInfoSet, string deviceIdString)
        {
            var list = GetDeviceInfos(deviceInfoSet);
            var result = new List<string>();
            for (int idx = list.Count, i = 0; i < idx; i++)
            {
                var item = list[i];
                var devInfoData = item;

                // Returns null when the property can't be read into the 1024-character buffer, and
                // such devices are skipped below.
                string enumerator =
                    GetDeviceRegistryPropertyString(deviceInfoSet, ref devInfoData,
                                                    Win32Api.SPDRP.SPDRP_HARDWAREID);

                // Substring match with case ignored, so "VID_1695&PID_A004" in the hardware ID
                // matches "vid_1695&pid_A004".
                if (enumerator != null
                    && enumerator.IndexOf(deviceIdString, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var portName = GetDevicePortName(deviceInfoSet, ref devInfoData);
                    // An empty name means the PortName value couldn't be read, so that device adds
                    // nothing.
                    if (portName.Length > 0)
                    {
                        result.Add(portName);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Get information structures for all devices.
        /// </summary>
        /// <param name="pDeviceInfoSet"></param>
        /// <returns></returns>
        private static List<Win32Api.SP_DEVINFO_DATA> GetDeviceInfos(IntPtr pDeviceInfoSet)
        {
            var result = new List<Win32Api.SP_DEVINFO_DATA>();

            if (pDeviceInfoSet == Win32Api.INVALID_HANDLE_VALUE)
            {
                return result;
            }

            uint dev_num = 0;
            var devInfo = new Win32Api.SP_DEVINFO_DATA();
            devInfo.SetSize();
            // Indexes run from 0 upward, and the loop ends at the first index where the call
            // returns false.
            while (Win32Api.SetupDiEnumDeviceInfo(pDeviceInfoSet, dev_num, ref devInfo))
            {
                ++dev_num;

                //add a copy.
                result.Add(devInfo);
            }

            return result;
        }

        private static string GetDeviceRegistryPropertyString(IntPtr deviceInfoSet,
                                                              ref Win32Api.SP_DEVINFO_DATA deviceInfoData,
                                                              Win32Api.SPDRP prop)
        {
            uint desiredSettingType;
            var tempBuf = new System.Text.StringBuilder(1024);
            uint sizeRequired;
            if (!Win32Api.SetupDiGetDeviceRegistryProperty(deviceInfoSet,
                                                     ref deviceInfoData,
                                                     (uint)prop,
                                                     out desiredSettingType,
                                                     tempBuf,
                                                     (uint)tempBuf.Capacity,
                                                     out sizeRequired))
            {
                return null;
            }

            return tempBuf.ToString();
        }

        /// <summary>
        /// Get the "port name" for this device by finding the device registry key
        /// that corresponds to it's device-specific configuration.
        /// </summary>
        /// <param name="pDevInfoSet"></param>
        /// <param name="deviceInfoData"></param>
        /// <returns></returns>
        private static string GetDevicePortName(IntPtr pDevInfoSet, ref Win32Api.SP_DEVINFO_DATA deviceInfoData)
        {
            var retval = "";

            var phkDev = Win32Api.SetupDiOpenDevRegKey(pDevInfoSet, ref deviceInfoData, Win32Api.DICS_FLAG_GLOBAL, 0,
                                                       Win32Api.DIREG_DEV, 1);
            if (phkDev == IntPtr.Zero)
            {
                // This exception is outside the try below, so it leaves EnumUsbPorts; the finally
                // there still frees the device set.
                throw new Exception("Failed to open a registry key for device-specific configuration information");
            }
            var tempBuf = new StringBuilder(256);
            try
            {
                uint valueType;
                var requiredBytes = (uint)tempBuf.Capacity;
                // The call returns 0 on success and a Win32 error code otherwise; requiredBytes
                // goes in as the buffer capacity.
                int requiredBytesToAdequateRetrieval = Win32Api.RegQueryValueEx(phkDev, "PortName", 0, out valueType,
                                                                                tempBuf, ref requiredBytes);
                if (requiredBytesToAdequateRetrieval != 0)
                {
                    throw new Exception("Can not read registry value PortName for device " +
                                        deviceInfoData.ClassGuid.ToString());
                }

                retval = tempBuf.ToString();
            }
            catch
            {
            }
            finally
            {
                // Runs on every path once the key has been opened.
                Win32Api.RegCloseKey(phkDev);
            }

            // The empty catch discards the exception thrown above and any other error, so a
            // missing or unreadable PortName returns "".
            return retval;
        }
    }
}
