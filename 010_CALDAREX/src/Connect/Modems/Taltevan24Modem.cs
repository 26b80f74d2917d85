/*
 * Drives a serial modem over a YcpMaster packet link: it finds and opens the modem's port,
 * performs a hello handshake, and reads the modem's name and firmware version. An instance
 * attaches two packet filters to its current YcpMaster, one for radio frames and one for state
 * packets. State packets raise OnStateUpdated with no payload, both through the filter and while
 * WaitPacketOrNull is polling. The static members work on a port or master the caller supplies and
 * need no instance. Reassigning Ycp moves the filters to the new master, and Dispose detaches
 * them.
 */
using CALDAREX.IO;
using CALDAREX.Ycp;
using System;
using System.Threading;

namespace CALDAREX.Connect.Modems
{
    public class Taltevan24Modem : IDisposable
    {
        public const string ModemName = "Son:St24Modem";

        /// <summary>
        /// Used for both steps of the static DetectModem handshake, so a port without a modem is
        /// rejected quickly.
        /// </summary>
        private const int detectResponseTimeoutMs = 150;
        /// <summary>
        /// Reply timeout for requests on an open connection, such as GetModemInfo.
        /// </summary>
        private const int responseTimeoutMs = 1000;

        /// <summary>
        /// Used by DetectModem and DetectModemPort. OpenUsbModem opens its ports at its own rate
        /// instead.
        /// </summary>
        public const int ModemBaudRate = 1000000;

        private YcpMaster ycp;
        private bool usePacketFilters;

        public event Action OnStateUpdated;

        /// <summary>
        /// Each filter matches one packet type plus one subtype. Its handler is subscribed in the
        /// constructor, and the filter is registered with a master through the Ycp setter.
        /// </summary>
        private YcpPacketFilter s24FramePacketFilter = new YcpPacketFilter(YcpPacketType.Taltevan24ModemPacket, (byte)Taltevan24ModemPacketType.RadioFrame);
        private YcpPacketFilter s24StatePacketFilter = new YcpPacketFilter(YcpPacketType.Taltevan24ModemPacket, (byte)Taltevan24ModemPacketType.State);

        public Taltevan24Modem(YcpMaster ycp, bool usePacketFilters = true)
        {
            this.usePacketFilters = usePacketFilters;

            // Handlers are subscribed before Ycp is assigned, so the filters are complete by the
            // time the setter registers them.
            s24FramePacketFilter.OnPacket += OnRadioFramePacket;
            s24StatePacketFilter.OnPacket += OnStatePacket;

            Ycp = ycp;
        }

        private void OnStatePacket(YcpPacket packet)
        {
            OnStateUpdated?.Invoke();
        }

        public YcpMaster Ycp
        {
            get { return ycp; }
            // Removes the filters from the old master before adding them to the new one.
            // usePacketFilters is fixed at construction, so every add is matched by a remove.
            // Assigning the same master again removes and then re-adds both filters.
            set
            {
                if (ycp != null)
                {
                    if (usePacketFilters)
                    {
                        ycp.RemovePacketFilter(s24FramePacketFilter);
                        ycp.RemovePacketFilter(s24StatePacketFilter);
                    }
                }

                ycp = value;

                if (ycp != null)
                {
                    if (usePacketFilters)
                    {
                        ycp.AddPacketFilter(s24FramePacketFilter);
                        ycp.AddPacketFilter(s24StatePacketFilter);
                    }
                }
            }
        }

        private void OnRadioFramePacket(YcpPacket packet)
        {
            // Not used currently.
        }

        /// <summary>
        /// Needs a non-null Ycp. It clears the read buffer first so that an old ModemInfo reply
        /// still queued cannot answer this request. It throws ResponseTimeout if no reply arrives
        /// within 1000 ms.
        /// </summary>
        public ModemInfo GetModemInfo(WaitHandle abortEvent = null)
        {
            ycp.ClearReadBuffer();

            ycp.WritePacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)Taltevan24ModemPacketType.ModemInfo, null, 0);

            YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)Taltevan24ModemPacketType.ModemInfo, responseTimeoutMs, abortEvent);
            if (packet == null)
            {
                throw new C4Exception(ErrorCode.ResponseTimeout);
            }

            // Fields are read in the order the reply carries them: the name string first, then a
            // ushort version.
            string name = packet.Data.Read<string>();
            ushort firmwareVer = packet.Data.Read<ushort>();

            return new ModemInfo()
            {
                ModemName = name,
                FirmwareVersion = firmwareVer
            };
        }

        /// <summary>
        /// Polls for a modem packet until the deadline. It returns the first packet whose subtype
        /// equals packetType, or null on timeout or when Ycp has become null. For example, with
        /// timeoutMs 1000 starting at tick 5000, the end is 6000, and at tick 6001 the remaining
        /// time is -1, so it returns null.
        /// </summary>
        private YcpPacket WaitPacketOrNull(Taltevan24ModemPacketType packetType, int timeoutMs, WaitHandle abortEvent)
        {
            int startTime = Environment.TickCount;
            int endTime = startTime + timeoutMs;

            while (true)
            {
                int millisecondsTimeout = endTime - Environment.TickCount;
                if (millisecondsTimeout < 0) return null;

                int pollMs = 10;
                if (millisecondsTimeout < pollMs)
                {
                    pollMs = millisecondsTimeout;
                }

                // Ycp is copied to a local on each pass so that a concurrent reassignment cannot
                // turn it null between the check and the call.
                YcpMaster ycpNow = ycp;
                if (ycpNow == null)
                {
                    return null;
                }

                YcpPacket packet = ycpNow.WaitForPacket((byte)YcpPacketType.Taltevan24ModemPacket, millisecondsTimeout, abortEvent);
                if (packet == null) continue;

                if (packet.SubType == (byte)packetType)
                {
                    return packet;
                }

                // State packets that arrive while waiting are passed on as state updates. Packets
                // of any other unmatched subtype are dropped.
                if (packet.SubType == (byte)Taltevan24ModemPacketType.State)
                {
                    OnStatePacket(packet);
                    continue;
                }

                if (packet.SubType == (byte)Taltevan24ModemPacketType.Error)
                {
                    // The uint is read only to advance past it to the message string that follows.
                    uint syncPoint = packet.Data.Read<uint>();
                    string errorMessage = packet.Data.Read<string>();
                    throw new C4Exception(ErrorCode.NoError, errorMessage);
                }
            }
        }

        /// <summary>
        /// The YcpMaster is disposed when the using block ends, even if detection throws. The baud
        /// rate is set on the stream before the handshake is sent.
        /// </summary>
        public static ModemInfo DetectModem(ICommunicationStreamRS232 comStream, WaitHandle abortEvent = null)
        {
            YcpMaster ycp = new YcpMaster(comStream, false);
            using (ycp)
            {
                comStream.BaudRate = ModemBaudRate;
                return DetectModem(ycp, abortEvent);
            }
        }

        /// <summary>
        /// Scans every serial port repeatedly until one answers detection, checking for abort and
        /// timeout after each port and after each full pass. With the default 30000 ms, a check at
        /// 30001 ms elapsed throws C4_Connect_Timeout. If no ports exist, it keeps re-enumerating
        /// until that limit. The probe stream is closed before returning, so the caller gets only
        /// an address to reopen.
        /// </summary>
        public static ConnectionAddress DetectModemPort(int timeoutMs = 30000, WaitHandle abortEvent = null)
        {
            int startTime = Environment.TickCount;

            while (true)
            {
                string[] ports = Platform.PortProvider.EnumSerialPorts();

                foreach (var port in ports)
                {
                    ICommunicationStreamRS232 stream = null;
                    try
                    {
                        stream = Connector.ConnectSerial(port, ModemBaudRate, flowControl: true);
                        // Any exception from connecting or detecting is swallowed, and the scan
                        // moves on to the next port.
                        TaltevanBleModem.DetectModem(stream, abortEvent);

                        var address = new ConnectionAddress(ConnectionType.Serial, port, 0, stream.BaudRate, "", true);

                        Connector.Close(stream);
                        return address;
                    }
                    catch
                    {
                        if (stream != null) Connector.Close(stream);
                    }

                    if (abortEvent != null && abortEvent.WaitOne(0))
                    {
                        throw new C4Exception(ErrorCode.Aborted);
                    }

                    if ((Environment.TickCount - startTime) > timeoutMs)
                    {
                        throw new C4Exception(ErrorCode.C4_Connect_Timeout);
                    }
                }

                if (abortEvent != null && abortEvent.WaitOne(0))
                {
                    throw new C4Exception(ErrorCode.Aborted);
                }

                if ((Environment.TickCount - startTime) > timeoutMs)
                {
                    throw new C4Exception(ErrorCode.C4_Connect_Timeout);
                }
            }
        }

        /// <summary>
        /// Handshake: the modem must answer the hello with kSt24_Ok before its info is
        /// asked for. Each step waits only detectResponseTimeoutMs, so a port without a modem fails
        /// fast.
        /// </summary>
        public static ModemInfo DetectModem(YcpMaster ycp, WaitHandle abortEvent)
        {
            // The two steps must run in this order: a timeout on the hello throws before the info
            // request is sent.
            ycp.WritePacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)kTaltevan24ModemSubPackets.kSt24_HostReady, null, 0);

            YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)kTaltevan24ModemSubPackets.kSt24_Ok, detectResponseTimeoutMs, abortEvent);
            if (packet == null)
            {
                throw new C4Exception(ErrorCode.ResponseTimeout);
            }

            // Get modem info
            ycp.WritePacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)Taltevan24ModemPacketType.ModemInfo, null, 0);

            packet = ycp.WaitForPacket((byte)YcpPacketType.Taltevan24ModemPacket, (byte)Taltevan24ModemPacketType.ModemInfo, detectResponseTimeoutMs, abortEvent);
            if (packet == null)
            {
                throw new C4Exception(ErrorCode.ResponseTimeout);
            }

            int dataLen = packet.Data.Size;
            string name = packet.Data.Read<string>();
            ushort firmwareVer = packet.Data.Read<ushort>();

            return new ModemInfo()
            {
                ModemName = name,
                FirmwareVersion = firmwareVer
            };
        }

        /// <summary>
        /// Setting Ycp to null detaches the filters from the master but does not dispose the
        /// master.
        /// </summary>
        public void Dispose()
        {
            this.Ycp = null;
        }

        /// <summary>
        /// Returns the first port that opens at 2000000 baud without flow control, and no handshake
        /// is done. The address records baud 0. Because an empty list throws up front, reaching the
        /// final throw means every port failed, and lastException holds the last failure.
        /// </summary>
        public static ICommunicationStream OpenUsbModem(out ConnectionAddress modemAddress)
        {
            string[] commStreamNames = Platform.PortProvider.EnumBleModemPorts();
            if (commStreamNames.Length == 0)
            {
                throw new C4Exception(ErrorCode.C4_PortNotFound, "Modem not found.");
            }

            Exception lastException = null;
            foreach (var comName in commStreamNames)
            {
                try
                {
                    ICommunicationStreamRS232 usbCommStream = Connector.ConnectSerial(comName, 2000000, flowControl: false);
                    {
                        modemAddress = new ConnectionAddress(ConnectionType.Serial, comName, 0, 0, "", flowControl: false);
                        return usbCommStream;
                    }
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }
            }

            throw lastException;
        }

        /// <summary>
        /// The setters are internal, so only code inside the assembly fills these values. ToString
        /// prints the version as a plain number; for example, name M with version 3 gives "M v3".
        /// </summary>
        public struct ModemInfo
        {
            public string ModemName { get; internal set; }
            public ushort FirmwareVersion { get; internal set; }

            public override string ToString()
            {
                return $"{ModemName} v{FirmwareVersion}";
            }
        }

        /// <summary>
        /// Has no fields, and ToString always returns the same fixed text.
        /// </summary>
        public struct S24ModemState
        {
            public override string ToString() => "ModemState=N/A";
        }
    }
}
