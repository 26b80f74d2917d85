/*
 * Drives the instrument's sensor sampling services over a YCP master connection. Yss2Master talks
 * on service type 11 and YssMaster on the YssPacket type. Each control call writes one request and
 * blocks until a status reply, turning Fail or PreStartError replies into C4Exception. YssMaster
 * also builds a YssSensorInfo snapshot from system info, structure names and types, current
 * structure values, sample tables and stream timings, reloading only what instrument changes
 * require. Several queries send all requests first and then read the replies in the same order, so
 * the remote must answer in request order. The status structs decode payload fields in wire order.
 */
using System;

namespace CALDAREX.Yss
{
    public class Yss2Master
    {
        /// <summary>
        /// Type byte used for every Yss2 request and for every reply awaited by
        /// InternalWaitForStatus.
        /// </summary>
        const byte Yss2ServiceType = 11;

        CALDAREX.Ycp.YcpMaster ycp;
        Yss2Status sensorStatus;
        
        public Yss2Master(CALDAREX.Ycp.YcpMaster ycp)
        {
            this.ycp = ycp;
        }

        public CALDAREX.Ycp.YcpMaster Ycp
        {
            get { return ycp; }
        }

        public Yss2Status Status
        {
            get { return sensorStatus; }
        }

        /// <summary>
        /// The read buffer is cleared before the request so an earlier queued packet is not read as
        /// this reply.
        /// </summary>
        public void ReadStatus(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.ClearReadBuffer();
            this.ycp.WritePacket(Yss2ServiceType, (byte)Yss2PacketType.Status, (byte[])null, 0);
            this.InternalWaitForStatus(YssConstants.TimeoutMs, abortHandler);
        }

        public void PreStart(System.Threading.WaitHandle abortEvent)
        {
            this.ycp.WritePacket(Yss2ServiceType, (byte)Yss2PacketType.PreStart, (byte[])null, 0);
            this.InternalWaitForStatus(YssConstants.TimeoutMs, abortEvent);
        }

        /// <summary>
        /// Payload is sampleCount then outputFlags, both uint; sampleCount defaults to
        /// uint.MaxValue. The reply must be a Status packet.
        /// </summary>
        public void Start(uint sampleCount = uint.MaxValue, uint outputFlags = 0, System.Threading.WaitHandle abortEvent = null)
        {
            var packet = new CALDAREX.Ycp.YcpPacket(Yss2ServiceType, (byte)Yss2PacketType.Start, 0);
            packet.Data.Write<uint>(sampleCount);
            packet.Data.Write<uint>(outputFlags);
            this.ycp.WritePacket(packet);
            this.InternalWaitForStatus(YssConstants.TimeoutMs, abortEvent);
        }

        public void Stop(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.WritePacket(Yss2ServiceType, (byte)Yss2PacketType.Stop, (byte[])null, 0);
            this.InternalWaitForStatus(YssConstants.TimeoutMs, abortHandler);
        }

        /// <summary>
        /// Waits for a YdfFramePacket, separate from service type 11, with no abort handle.
        /// </summary>
        internal CALDAREX.Ycp.YcpPacket WaitYdfPacket(int msTimeout)
        {
            return this.ycp.WaitForPacket((byte)CALDAREX.Ycp.YcpPacketType.YdfFramePacket, msTimeout, (System.Threading.WaitHandle)null);
        }

        /// <summary>
        /// Accepts only a Status reply. A Fail reply carries a uint error code and a message
        /// string, which become the exception. Any other subtype gives Ycp_InvalidResponse, and no
        /// reply gives Ycp_ResponseTimeout.
        /// </summary>
        CALDAREX.Ycp.YcpPacket InternalWaitForStatus(int timeoutMs, System.Threading.WaitHandle abortEvent)
        {
            var packet = this.ycp.WaitForPacket(Yss2ServiceType, YssConstants.TimeoutMs, abortEvent);
            if (packet == null)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_ResponseTimeout);
            if (packet.SubType != (byte)Yss2PacketType.Status)
            {
                if (packet != null && packet.SubType == (byte)Yss2PacketType.Fail)
                {
                    uint e = packet.Data.Read<uint>();
                    string s = packet.Data.Read<string>();
                    throw new CALDAREX.C4Exception((ErrorCode)e, s);
                }
                else
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);
            }
            return packet;
        }
    }

    public struct Yss2Status
    {
        YssStatus samplingStatus;
        uint lastSampleId;
        uint timeTillSampleReadyMs;

        public YssStatus SamplingStatus { get { return samplingStatus; } }
        public uint LastSampleId { get { return lastSampleId; } }
        public uint TimeTillSampleReadyMs { get { return timeTillSampleReadyMs; } }

        /// <summary>
        /// Reads, in order, a ushort status, a uint last sample id and a uint time until the next
        /// sample, 10 bytes in all.
        /// </summary>
        public static Yss2Status FromPacket(Ycp.YcpPacket packet)
        {
            return new Yss2Status
            {
                samplingStatus = (YssStatus)packet.Data.Read<ushort>(),
                lastSampleId = packet.Data.Read<uint>(),
                timeTillSampleReadyMs = packet.Data.Read<uint>()
            };
        }

        public override string ToString()
        {
            return string.Format("{0} LastSampleId={1} TimeToSample(ms)={2}", samplingStatus, lastSampleId, timeTillSampleReadyMs);
        }
    }

    public struct YssSensorStatus
    {
        YssStatus samplingStatus;
        DateTime sensorConfigTime;
        uint timeTillSampleReadyMs;

        public YssStatus SamplingStatus { get { return samplingStatus; } }
        public DateTime SensorConfigTime { get { return sensorConfigTime; } }
        public uint TimeTillSampleReadyMs { get { return timeTillSampleReadyMs; } }

        /// <summary>
        /// Reads, in order, a ushort status, a DateTime config time and a uint time until a sample
        /// is ready.
        /// </summary>
        public static YssSensorStatus FromPacket(Ycp.YcpPacket packet)
        {
            return new YssSensorStatus {
                samplingStatus = (YssStatus)packet.Data.Read<ushort>(),
                sensorConfigTime = packet.Data.Read<DateTime>(),
                timeTillSampleReadyMs = packet.Data.Read<uint>()
            };
        }

        public override string ToString()
        {
            return string.Format("{0} CfgTime={1} TimeToSample(ms)={2}", samplingStatus, sensorConfigTime, timeTillSampleReadyMs);
        }
    }

    public struct YssStreamStatus
    {
        ushort streamNumber;
        YssStatus samplingStatus;
        uint timeTillSampleReadyMs;
        uint sampleNumber;
        ushort samplesInBuffer;

        public ushort StreamNumber { get { return streamNumber; } }
        public YssStatus SamplingStatus { get { return samplingStatus; } }
        public uint TimeTillSampleReadyMs { get { return timeTillSampleReadyMs; } }
        public uint SampleNumber { get { return sampleNumber; } }
        public ushort SamplesInBuffer { get { return samplesInBuffer; } }

        /// <summary>
        /// Layout: ushort stream number, ushort status, uint time until ready, uint sample number,
        /// ushort samples in buffer, 2+2+4+4+2 = 14 bytes.
        /// </summary>
        public static YssStreamStatus FromPacket(Ycp.YcpPacket packet)
        {
            return new YssStreamStatus
            {
                streamNumber = packet.Data.Read<ushort>(),
                samplingStatus = (YssStatus)packet.Data.Read<ushort>(),
                timeTillSampleReadyMs = packet.Data.Read<uint>(),
                sampleNumber = packet.Data.Read<uint>(),
                samplesInBuffer = packet.Data.Read<ushort>()
            };
        }
    }

    public class YssMaster
    {
        Ycp.YcpMaster ycp;
        /// <summary>
        /// Last status decoded by InternalWaitForSensorStatus; every call that awaits a
        /// SensorStatus reply overwrites it.
        /// </summary>
        YssSensorStatus sensorStatus;
        
        public YssMaster(Ycp.YcpMaster ycp)
        {
            this.ycp = ycp;
        }

        public CALDAREX.Ycp.YcpMaster Ycp
        {
            get { return ycp; }
        }

        public YssSensorStatus SensorStatus
        {
            get { return sensorStatus; }
        }

        /// <summary>
        /// Refreshes sensorStatus, which the SensorStatus property then returns.
        /// </summary>
        public void ReadSensorStatus(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.ClearReadBuffer();
            this.ycp.WritePacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, (byte)YssPacketType.GetSamplingStatus, (byte[])null, 0);
            this.InternalWaitForSensorStatus(YssConstants.TimeoutMs, abortHandler);
        }
        
	    /// <summary>
	    /// Sends the command and parses its result; GetSampleInfoResponse can also be called on its
	    /// own once the command has been sent.
	    /// </summary>
	    public Ydf.YdfSampleStructure[] GetSampleInfo(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.ClearReadBuffer();
            this.ycp.SendCommand("GetSampleInfo");
            return GetSampleInfoResponse(abortHandler);
        }

        /// <summary>
        /// Parses a multi-packet result: a first Word packet with the sample count, one NoData
        /// packet per sample named SampleInfo, then a packet flagged last. For example, count 2
        /// takes four packets in total. Any flag or name out of place throws Ycp_InvalidResponse.
        /// </summary>
        public Ydf.YdfSampleStructure[] GetSampleInfoResponse(System.Threading.WaitHandle abortHandler)
        {
            var packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.Word, YssConstants.TimeoutMs, abortHandler);
            int sampleCount = packet.Data.Read<ushort>();
            // The count packet must open the result without closing it, because per-sample packets
            // follow.
            if (!packet.IsResultFirst || packet.IsResultLast)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);

            var arrSiList = new Ydf.YdfSampleStructure [sampleCount];
            for (int i = 0; i < sampleCount; i++)
            {
                packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, YssConstants.TimeoutMs, abortHandler);
                if (packet.IsResultFirst || packet.IsResultLast || !packet.HasResultVarName) 
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);

                var varName = packet.Data.Read<string>();
                // The variable name is compared case-insensitively, so "sampleinfo" is accepted.
                if (String.Compare (varName, "SampleInfo", StringComparison.OrdinalIgnoreCase) != 0)
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);

                var typeSampleInfo = Ydf.YdfSampleStructure.ReadFromBuffer(packet.Data.BufferLeft);
                arrSiList [i] = typeSampleInfo;

                // done with this one, get the next (until result last).
            }

            // wait for result last ...
            packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, YssConstants.TimeoutMs, abortHandler);
            if (!packet.IsResultLast)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);

            // create organized array with smallest table ids first, and redundant tables behind.
            var arrSiListOrdered = Ydf.YdfSampleStructure.OrganizeDataStructures(arrSiList);
            return arrSiListOrdered;
        }

        /// <summary>
        /// Builds a fresh snapshot; with no previous SystemInfo, every part is loaded.
        /// </summary>
        public YssSensorInfo GetSensorInfo(System.Threading.WaitHandle abortHandler = null)
        {
            var sensorInfo = new YssSensorInfo();
            UpdateSensorInfo(sensorInfo, abortHandler);
            return sensorInfo;
        }

        /// <summary>
        /// update sensor info if necessary (on first call, or when versions have changed)
        /// </summary>
        /// <param name="sensorInfo"></param>
        /// <param name="abortHandler"></param>
        public void UpdateSensorInfo(YssSensorInfo sensorInfo, System.Threading.WaitHandle abortHandler = null)
        {
            this.ycp.ClearReadBuffer();
            var systemInfo = this.ycp.GetSystemInfo(YssConstants.TimeoutMs, abortHandler, 1000);
            this.ycp.ClearReadBuffer();
            // The snapshot's previous system info, null on first use; it decides how much is
            // reloaded.
            var oldCompareInfo = sensorInfo.SystemInfo;

            // if same versions and build name and we have tables, don't reload anything
            if (oldCompareInfo != null && systemInfo.InstrumentVersion == oldCompareInfo.InstrumentVersion
                && systemInfo.BuildTime == oldCompareInfo.BuildTime && systemInfo.ConfigTime == oldCompareInfo.ConfigTime
                && systemInfo.SerialNumber == oldCompareInfo.SerialNumber)
            {
                // With the same version, build time, config time and serial number, only
                // systemInfo is refreshed, and only if sample tables are already loaded or
                // sampling is stopped. For example, a repeat call with 3 tables loaded sends just
                // the system info request.
                if (sensorInfo.sampleTables.Length != 0 || systemInfo.SensorStatus == YssStatus.Stopped)
                {
                    sensorInfo.systemInfo = systemInfo;
                    return;
                }
            }

            // Without the sensor service, the snapshot keeps only system info, fresh timing
            // objects and a timestamp; typeSet, structures and tables become null.
            if (!systemInfo.CheckIsServiceSupported(YcpServiceCode.Sensor))
            {
                // no sensor available
                sensorInfo.systemInfo = systemInfo;
                sensorInfo.typeSet = null;
                sensorInfo.configurationStructures = null;
                sensorInfo.sampleTables = null;
                sensorInfo.timingLimits = new YssSampleTimingLimits();
                sensorInfo.masterTimings = new YssSampleTimings();
                sensorInfo.updateTime = DateTime.Now;
                return;
            }

            var typeSet = sensorInfo.typeSet;
            bool loadTypeSet = false;
            // The type set is reloaded only for a new version or build time, or when none is
            // cached. A change of config time or serial number alone reuses the cached typeSet
            // while values and tables are read again.
            if (oldCompareInfo == null || systemInfo.InstrumentVersion != oldCompareInfo.InstrumentVersion || systemInfo.BuildTime != oldCompareInfo.BuildTime
                || sensorInfo.typeSet == null || sensorInfo.typeSet.Count == 0)
                loadTypeSet = true;

            if (loadTypeSet)
            {
                this.ycp.ClearReadBuffer();
                var structuresNames = GetStructureNames(abortHandler);
                this.ycp.ClearReadBuffer();
                typeSet = GetStructuresTypeSet(structuresNames, abortHandler);
                this.ycp.ClearReadBuffer();
            }

            // Tables, structure values and timings are reloaded on every path that reaches here.
            // Values are read against typeSet, so the type set must be settled first.
            var sampleTableInfos = GetSampleInfo(abortHandler);
            var configSetValues = ReadSensorStructures (typeSet, abortHandler);
            GetSampleTimingsAndLimits(abortHandler, out YssSampleTimings timings, out YssSampleTimingLimits limits);

            // write all back
            sensorInfo.systemInfo = systemInfo;
            // The snapshot fields are written only after every query has succeeded, so an
            // exception leaves the previous contents in place.
            sensorInfo.typeSet = typeSet;
            sensorInfo.configurationStructures = configSetValues;
            sensorInfo.sampleTables = sampleTableInfos;
            sensorInfo.timingLimits = limits;
            sensorInfo.masterTimings = timings;
            sensorInfo.updateTime = DateTime.Now;
        }

        /// <summary>
        /// Sets the timings of stream 0, with both durations cast to uint. The reply is awaited,
        /// but its content is not checked.
        /// </summary>
        public void SetSampleTimings(YssSampleTimings newTimings, System.Threading.WaitHandle abortHandler)
        {
            ycp.SendCommand("SetStreamTiming", (ushort)0, (uint)newTimings.sampleDuration, (uint)newTimings.timeBetweenSamples);
            ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, YssConstants.TimeoutMs, abortHandler);
        }

        public void PreStartSampling(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.WritePacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, (byte)YssPacketType.PreStartSampling, (byte[])null, 0);
            this.InternalWaitForSensorStatus(YssConstants.TimeoutMs, abortHandler);
        }

        public void StartSampling(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.WritePacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, (byte)YssPacketType.StartSampling, (byte[])null, 0);
            this.InternalWaitForSensorStatus(YssConstants.TimeoutMs, abortHandler);
        }

        /// <summary>
        /// Payload: ushort stream 0, uint sampleCount, uint duration, uint pause. A StreamStatus
        /// reply must be consumed first; then ReadSensorStatus sends its own status request, so
        /// sensorStatus reflects the state after the start.
        /// </summary>
        public void StartSampleEx(uint sampleCount, YssSampleTimings sampleTimings, System.Threading.WaitHandle abortHandler)
        {
            var packet = new Ycp.YcpPacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, (byte)YssPacketType.StartSampleEx, 0);
            packet.Data.Write<ushort>(0);
            packet.Data.Write<uint>(sampleCount);
            packet.Data.Write<uint>((uint)sampleTimings.sampleDuration);
            packet.Data.Write<uint>((uint)sampleTimings.timeBetweenSamples);
            this.ycp.WritePacket(packet);
            this.InternalWaitForStreamStatus(YssConstants.TimeoutMs, abortHandler);
            this.ReadSensorStatus(abortHandler);
        }

        /// <summary>
        /// Starts the given stream, with the same reply sequence as StartSampleEx: a StreamStatus
        /// reply, then a fresh sensor status.
        /// </summary>
        public void StartSample(ushort streamId, System.Threading.WaitHandle abortHandler)
        {
            var packet = new Ycp.YcpPacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, (byte)YssPacketType.StartSample, 0);
            packet.Data.Write<ushort>(streamId);
            this.ycp.WritePacket(packet);
            this.InternalWaitForStreamStatus(YssConstants.TimeoutMs, abortHandler);
            this.ReadSensorStatus(abortHandler);
        }

        public void StopSampling(System.Threading.WaitHandle abortHandler)
        {
            this.ycp.WritePacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, (byte)YssPacketType.StopSampling, (byte[])null, 0);
            this.InternalWaitForSensorStatus(YssConstants.TimeoutMs, abortHandler);
        }

        internal Ycp.YcpPacket WaitYdfPacket(int msTimeout)
        {
            return this.ycp.WaitForPacket((byte)CALDAREX.Ycp.YcpPacketType.YdfFramePacket, msTimeout, (System.Threading.WaitHandle)null);
        }

        /// <summary>
        /// Returns the reply only if its subtype matches. Otherwise it gathers consecutive
        /// PreStartError packets and an optional closing Fail. A Fail alone throws with its own
        /// code and message. For example, two PreStartError packets followed by a Fail throw
        /// Yss_PrestartError with three ErrorInfo entries. Any other mismatch gives
        /// Ycp_InvalidResponse.
        /// </summary>
        CALDAREX.Ycp.YcpPacket InternalWaitForYssPacket(YssPacketType subType, int timeoutMs, System.Threading.WaitHandle abortHandler)
        {
            var packet = this.ycp.WaitForPacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, YssConstants.TimeoutMs, abortHandler);
            if (packet == null)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_ResponseTimeout);
            if (packet.SubType != (byte)subType)
            {
                var errors = new System.Collections.Generic.List<ErrorInfo>();
                // Each PreStartError holds a uint error code and a message string; collection
                // stops at the first other packet or when the wait returns null.
                while (packet != null && packet.SubType == (byte)YssPacketType.PreStartError)
                {
                    uint e = packet.Data.Read<uint>();
                    string s = packet.Data.Read<string>();
                    errors.Add(new ErrorInfo((ErrorCode)e, s));
                    packet = this.ycp.WaitForPacket((byte)CALDAREX.Ycp.YcpPacketType.YssPacket, YssConstants.TimeoutMs, abortHandler);
                }
                if (packet != null && packet.SubType == (byte)YssPacketType.Fail)
                {
                    uint e = packet.Data.Read<uint>();
                    string s = packet.Data.Read<string>();
                    if (errors.Count == 0)
                        throw new CALDAREX.C4Exception((ErrorCode)e, s);
                    else
                        errors.Add(new ErrorInfo((ErrorCode)e, s));
                }
                // Collected errors take precedence over the generic invalid-response error.
                if (errors.Count > 0)
                    throw new CALDAREX.C4Exception(ErrorCode.Yss_PrestartError, errors.ToArray());
                else
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);
            }
            return packet;
        }

        YssStreamStatus InternalWaitForStreamStatus(int timeoutMs, System.Threading.WaitHandle abortHandler)
        {
            var packet = InternalWaitForYssPacket(YssPacketType.StreamStatus, timeoutMs, abortHandler);
            return YssStreamStatus.FromPacket(packet);
        }

        YssSensorStatus InternalWaitForSensorStatus(int timeoutMs, System.Threading.WaitHandle abortHandler)
        {
            var packet = InternalWaitForYssPacket(YssPacketType.SensorStatus, timeoutMs, abortHandler);

            sensorStatus = YssSensorStatus.FromPacket(packet);
            return sensorStatus;
        }

        /// <summary>
        /// Result layout: a first Word packet with a count, that many String packets, then a last
        /// Word packet repeating the count.
        /// </summary>
        string [] GetStructureNames(System.Threading.WaitHandle abortHandler)
        {
            ycp.SendCommand("GetSensorStructures");
            var packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.Word, YssConstants.TimeoutMs, abortHandler);
            if (!packet.IsResultFirst || packet.ResultDataType != Peldetro.PeldetroDataType.Word)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);
            ushort count = packet.Data.Read<ushort>();

            var structureNames = new System.Collections.Generic.List<string>();
            for (ushort structureNum = 0; structureNum < count; structureNum++)
            {
                packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.String, YssConstants.TimeoutMs, abortHandler);
                if (packet.IsResultLast)
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);
                // One String packet can hold several names, read until its data is exhausted, so
                // the array can hold more entries than count.
                for (int i = 0; packet.Data.BytesLeft > 0; i++)
                {
                    string name = packet.Data.Read<string>();
                    structureNames.Add(name);
                }
            }

            // The closing packet must be flagged last and repeat the count, e.g. 5 and 5; a
            // mismatch rejects the whole list.
            packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.Word, YssConstants.TimeoutMs, abortHandler);
            if (!packet.IsResultLast)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);
            ushort count2 = packet.Data.Read<ushort>();
            if (count2 != count)
                throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);

            return structureNames.ToArray();
        }

        /// <summary>
        /// Sends all GetInfo requests first, then reads one DataInfo reply per name in the same
        /// order. Each reply must name the same structure, compared case-insensitively, and
        /// describe a Structure type.
        /// </summary>
        Peldetro.PeldetroTypeSet GetStructuresTypeSet(string [] names, System.Threading.WaitHandle abortHandler)
        {
            var set = new Peldetro.PeldetroTypeSet();
            foreach (string name in names)
            {
                ycp.SendGetInfo (name);
            }
            foreach (string name in names)
            {
                var packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.DataInfo, YssConstants.TimeoutMs, abortHandler);
                var varName = packet.Data.Read<string>();
                if (String.Compare (varName, name, StringComparison.OrdinalIgnoreCase) != 0) 
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse); 
                // The type description is decoded from the bytes that follow the variable name.
                var type = Peldetro.PeldetroType.FromBuffer(packet.data.BufferLeft); 
                if (type.DataType != Peldetro.PeldetroDataType.Structure) 
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse); 
                set.Add((Peldetro.PeldetroStructureType)type); 
            }

            return set;
        }

        /// <summary>
        /// Reads the current value of every type in typeSet, sending all get requests before
        /// reading any reply. Replies must come back in typeSet order, each naming its structure
        /// case-insensitively.
        /// </summary>
        Peldetro.PeldetroStructureList ReadSensorStructures(Peldetro.PeldetroTypeSet typeSet, System.Threading.WaitHandle abortHandler)
        {
            // first send all get commands
            int count = typeSet.Count;

            // create valvazo list
            var values = new Peldetro.PeldetroStructureList();
            // first step: send all get commands
            for (int i = 0; i < count; i++)
            {
                var type = typeSet[i];
                string name = type.TypeName; 
                ycp.SendGet(name);
            }

            // second step: receive responses
            for (int i = 0; i < count; i++)
            {
                var type = typeSet[i];
                string name = type.TypeName;
                var packet = this.ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, YssConstants.TimeoutMs, abortHandler);
                var varName = packet.Data.Read<string>();
                if (String.Compare (varName, name, StringComparison.OrdinalIgnoreCase) != 0) 
                    throw new CALDAREX.C4Exception(ErrorCode.Ycp_InvalidResponse);

                Peldetro.PeldetroValue value;
 
                // A reply flagged last holds the whole value, so exactly type.DataSize bytes after
                // the name are taken. Otherwise HandleMultiPacketVarValue assembles the value from
                // follow-up packets.
                if (CALDAREX.Ycp.YcpHelp.YCP_RESULT_IS_LAST(packet.subType))
                {
                    var source = packet.Data.ReadByteArray(type.DataSize);
                    value = new Peldetro.PeldetroValue(source, type);
                }
                else
                {
                    value = ycp.HandleMultiPacketVarValue(packet, YssConstants.TimeoutMs, type, abortHandler);
                }
                values.Add(value);	
            }
            return values;
        }

        /// <summary>
        /// Queries stream 0 and waits 1000 ms without the abort handle. The reply holds seven uints
        /// in order: duration, time between samples, warm-up, min and max duration, and min and max
        /// time between samples, each cast to int.
        /// </summary>
        void GetSampleTimingsAndLimits(System.Threading.WaitHandle abortHandler, out YssSampleTimings timings, out YssSampleTimingLimits limits)
        {
            ycp.SendCommand("GetStreamTiming", (ushort)0);
            var packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, 1000, null);
            timings = new YssSampleTimings();
            timings.sampleDuration = (int)packet.Data.Read<uint>();
            timings.timeBetweenSamples = (int)packet.Data.Read<uint>();
            limits = new YssSampleTimingLimits();
            limits.warmupTime = (int)packet.Data.Read<uint>();
            limits.minSampleDuration = (int)packet.Data.Read<uint>();
            limits.maxSampleDuration = (int)packet.Data.Read<uint>();
            limits.minTimeBetweenSamples = (int)packet.Data.Read<uint>();
            limits.maxTimeBetweenSamples = (int)packet.Data.Read<uint>();
        }

    }
}
