/*
 * Drives a device's flash loader over a YcpMaster to install and check firmware. UpgradeFirmware
 * runs the whole sequence: force the loader with EnterLoaderMode, check for the Sensor service,
 * send the file with WriteFirmware, compare it with VerifyFirmware, enable auto-run, start the
 * firmware and wait for a system packet. Each step clears the read buffer, sends a named command,
 * get or set, and waits for a result packet; bulk data moves through ValvazoMaster on the same
 * YcpMaster. EnterLoaderMode may change a serial stream's baud rate, and it leaves the stream at
 * that rate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALDAREX.IO;
using CALDAREX.Ycp;
using CALDAREX.Valvazo;
using CALDAREX.Peldetro;
using CALDAREX.Collections;

namespace CALDAREX.Fls
{
    public class FirmwareLoader
    {
        private YcpMaster ycp;
        /// <summary>
        /// Two bytes written straight to the stream ahead of each ForceLoaderMode packet in
        /// TryEnterLoader.
        /// </summary>
        private byte[] wkupBuf = new byte[] { 0xFF, 0xFF };

        public FirmwareLoader(YcpMaster ycp)
        {
            this.ycp = ycp;
        }

        public void UpgradeFirmware(string firmwareFilePath, IStatusHandler statusHandler = null)
        {
            this.EnterLoaderMode(statusHandler?.AbortEvent);
            // Read after entering the loader; if the Sensor service is missing, the upgrade stops
            // before anything is written.
            var sysInfo = ycp.GetSystemInfo(1000, statusHandler?.AbortEvent, 1000);
            if (!sysInfo.SupportedServices.Contains(YcpServiceCode.Sensor))
                throw new C4Exception(ErrorCode.Fls_TargetNotSupported);

            // An empty device name is sent as is; write and verify both take the firmware name
            // from the file name without its extension.
            WriteFirmware(firmwareFilePath, "", statusHandler);
            VerifyFirmware(firmwareFilePath, statusHandler);
            SetAutoRun(true, statusHandler?.AbortEvent);
            RunFirmware("", statusHandler?.AbortEvent);
            // Waits up to 2000 ms for a system packet after the run command, then reads system
            // info once more.
            ycp.WaitForPacket((byte)YcpPacketType.SystemPacket, 2000, statusHandler?.AbortEvent);

            sysInfo = ycp.GetSystemInfo(1000, statusHandler?.AbortEvent, 1000);
        }

        public void EnterLoaderMode(WaitHandle abortEvent)
        {
            // The first attempt uses the stream's current settings; only RS232 streams get the
            // baud-rate sweep.
            if (TryEnterLoader(1500, abortEvent))
                return;
            if (ycp.Stream is ICommunicationStreamRS232)
            {
                ICommunicationStreamRS232 stream = ycp.Stream as ICommunicationStreamRS232;
                foreach (int br in defaultFlsBaudRates)
                {
                    stream.BaudRate = br;
                    // A rate that reads back as different was not taken by the stream and is
                    // skipped.
                    if (stream.BaudRate == br)
                    {
                        // Example: 57600 baud gives 400000 / 57600 = 6 by integer division, plus
                        // 400, so 406, and the retry passes 812; 2000000 baud gives 400 and 800.
                        int timeoutMs = (400000 / br) + 400;
                        if (TryEnterLoader(timeoutMs, abortEvent))
                            return;
                        if (TryEnterLoader(timeoutMs * 2, abortEvent))
                            return;
                    }
                }
            }
            // Reached when no attempt got a system packet; a serial stream keeps whatever rate the
            // last assignment produced.
            throw new C4Exception(ErrorCode.ResponseTimeout);
        }

        public string[] GetDeviceNames(WaitHandle abortEvent)
        {
            ycp.ClearReadBuffer();
            ycp.SendCommand("FlsDeviceNames");
            var pkt = ycp.WaitForResultPacket(PeldetroDataType.String, 3000, abortEvent);
            List<string> list = new List<string>();
            // The result holds consecutive strings and is read until empty, so a result with no
            // strings gives an empty array.
            while (pkt.Data.BytesLeft > 0)
            {
                string name = pkt.Data.Read<string>();
                list.Add(name);
            }
            return list.ToArray();
        }

        public void VerifyFirmware(IFileStream fileStream, string name, IStatusHandler statusHandler)
        {
            this.ycp.ClearReadBuffer();
            this.ycp.SendCommand("FlsReadFirmware", name);

            YcpPacket packet;
            // On any failure the command is sent once more without clearing the buffer; a second
            // failure propagates.
            try
            {
                packet = this.ycp.WaitForResultPacket(PeldetroDataType.NoData, 3000, statusHandler?.AbortEvent);
            }
            catch
            {
                this.ycp.SendCommand("FlsReadFirmware", name);
                packet = this.ycp.WaitForResultPacket(PeldetroDataType.NoData, 3000, statusHandler?.AbortEvent);
            }
            PeldetroDataType fileType = packet.ResultDataType;
            UInt64 localFileSize = 0;
            // The result must carry a size as a 32- or 64-bit value; any other result type is
            // rejected.
            if (fileType == PeldetroDataType.DWord)
                localFileSize = packet.Data.Read<UInt32>();
            else if (fileType == PeldetroDataType.QWord)
                localFileSize = packet.Data.Read<UInt64>();
            else
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse, "Invalid response to 'FlsReadFirmware'.");

            ValvazoTransferOptions valvazoOptions = new ValvazoTransferOptions();
            // Verification uses 16384-byte chunks with at most four outstanding, over the local
            // file size cast to uint.
            valvazoOptions.maxChunkSize = 16384;
            valvazoOptions.maxPendingChunks = 4;
            ValvazoMaster valvazoMaster = new ValvazoMaster(this.ycp);
            valvazoMaster.VerifyStream(name, fileStream, 0, (uint)fileStream.Size, statusHandler, valvazoOptions);
        }

        public void VerifyFirmware(string path, IStatusHandler statusHandler)
        {
            using (IFileStream fileStream = StreamWrapper.OpenFileForRead(path))
            {
                // The name sent to the device is the file name without directory or extension, for
                // example "sensor" for a path ending in "sensor.bin".
                this.VerifyFirmware(fileStream, Path.GetFileNameWithoutExtension(path), statusHandler);
            }
        }

        public void WriteFirmware(string path, string deviceName, IStatusHandler statusHandler)
        {
            using (IFileStream fileStream = StreamWrapper.OpenFileForRead(path))
            {
                this.WriteFirmware(deviceName, fileStream, Path.GetFileNameWithoutExtension(path), statusHandler);
            }
        }

        private void WriteFirmware(string deviceName, IFileStream fileStream, string name, IStatusHandler statusHandler)
        {
            this.ycp.ClearReadBuffer();
            if (deviceName == null)
                deviceName = "";
            this.ycp.SendCommand("FlsWriteFirmware", name, deviceName);
            var packet = this.ycp.WaitForResultPacket(PeldetroDataType.NoData, 3000, statusHandler?.AbortEvent);
            ValvazoTransferOptions valvazoOptions = new ValvazoTransferOptions();
            // A Word result is the loader's chunk size and replaces the default; any other result
            // type keeps the ValvazoTransferOptions defaults.
            if (packet.ResultDataType == PeldetroDataType.Word) // chunk size
                valvazoOptions.maxChunkSize = packet.Data.Read<UInt16>();
            ValvazoMaster valvazoMaster = new ValvazoMaster(this.ycp);
            valvazoMaster.WriteStream(fileStream, (uint)fileStream.Size, statusHandler, valvazoOptions);
        }

        private bool TryEnterLoader(int timeoutMs, WaitHandle abortEvent)
        {
            // Checked before each attempt, so a set abort event stops the baud sweep at once with
            // ErrorCode.Aborted.
            if (abortEvent != null && abortEvent.WaitOne(0))
                throw new C4Exception(ErrorCode.Aborted);
            ycp.Stream.WriteBuffer(wkupBuf, 0, 2);
            // A 10 ms pause separates the wake bytes from the loader packet.
            Task.Delay(10).Wait();
            ycp.WritePacket((byte)YcpPacketType.FlsPacket, (byte)FlsPacketType.ForceLoaderMode, null, 0);
            YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.SystemPacket, 1500, abortEvent);
            // A null packet from WaitForPacket counts as no answer.
            return packet != null;
        }

        public void RunFirmware(string name, WaitHandle abortEvent)
        {
            ycp.ClearReadBuffer();
            // A null or empty name sends the command with no argument. No result is awaited here;
            // UpgradeFirmware waits for the system packet itself.
            if (name == null || name == "")
            {
                ycp.SendCommand("FlsRunFirmware");
            }
            else {
                ycp.SendCommand("FlsRunFirmware", name);
            }
        }
  
        private string GetFirmwareName(WaitHandle abortEvent)
        {
            ycp.ClearReadBuffer();
            ycp.SendGet("FlsFirmwareName");
            var packet = ycp.WaitForResultPacket(PeldetroDataType.String, 3000, abortEvent);
            string name = packet.Data.Read<string>();
            string val = packet.Data.Read<string>();
            // The result echoes the variable name before its value, and a mismatch throws
            // Ycp_InvalidResponse.
            if (string.Compare(name, "FlsFirmwareName", StringComparison.OrdinalIgnoreCase) != 0)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
            return val;
        }

        private bool GetAutoRun(WaitHandle abortEvent)
        {
            ycp.ClearReadBuffer();
            ycp.SendGet("FlsAutoRun");
            var packet = ycp.WaitForResultPacket(PeldetroDataType.Byte, 3000, abortEvent);
            string name = packet.Data.Read<string>();
            byte val = packet.Data.Read<byte>();
            if (string.Compare(name, "FlsAutoRun", StringComparison.OrdinalIgnoreCase) != 0)
                throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
            // Any non-zero byte means auto-run is on.
            return val != 0;
        }

        public void SetAutoRun(bool autoRun, WaitHandle abortEvent)
        {
            ycp.ClearReadBuffer();
            var buffer = new ByteArrayView(1);
            // Auto-run is sent as a single byte, 1 or 0.
            buffer.Write<byte>(0, (byte)(autoRun ? 1 : 0));
            ycp.SendSet("FlsAutoRun", PeldetroDataType.Byte, buffer);
            ycp.WaitForResultPacket(PeldetroDataType.NoData, 3000, abortEvent);
        }

        /// <summary>
        /// Tried in this order after the attempt at the current rate, with two attempts per rate.
        /// </summary>
        static int[] defaultFlsBaudRates = new[] { 57600, 9600, 2000000, 921600, 460800, 250000, 230400, 38400, 19200 };

    }
}
