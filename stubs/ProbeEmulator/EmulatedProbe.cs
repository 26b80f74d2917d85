// Stand-in for the ADV probe's firmware side of the YCP/YSS conversation that the handheld's
// probe communicator (024 Communication/Probe/ProbeCommunicator.cs) holds over the serial line:
// system info, the configuration variables, the sensor structures and sample tables, sensor
// status, and the sample frames while sampling. Packets go through CALDAREX's own YcpMaster.
using System;
using System.Collections.Generic;
using System.Threading;
using CALDAREX;
using CALDAREX.Collections;
using CALDAREX.IO;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;
using CALDAREX.Ydf;
using CALDAREX.Yss;

namespace ProbeEmulator
{
    public class EmulatedProbe
    {
        const byte ResultFail = 0x01, ResultVarName = 0x02, ResultErrorCode = 0x04, ResultFirst = 0x40, ResultLast = 0x80;
        const int AuxSampleDelayMs = 500;
        const string SerialNumber = "EMU0019";

        readonly YcpMaster _ycp;
        readonly Water _water;
        readonly PeldetroValue _setup = ProbeStructures.CreateSetup();
        readonly PeldetroValue[] _variables;
        readonly YdfSampleStructure _samplesTable = ProbeStructures.CreateSamplesTable();
        readonly YdfSampleStructure _auxTable = ProbeStructures.CreateAuxTable();
        readonly object _syncRoot = new object();
        DateTime _configTime = DateTime.Now;

        YssStatus _status = YssStatus.Stopped;
        bool _continuous;
        DateTime _samplingStart;
        DateTime _nextSampleTime;
        uint _sampleNumber;

        public EmulatedProbe(ICommunicationStream port, Water water)
        {
            _ycp = new YcpMaster(port);
            _water = water;
            _variables = new[] { ProbeStructures.CreateInfo(), _setup };
        }

        /// <summary>
        /// Answers packets until the process ends; samples go out from a thread of their own.
        /// </summary>
        public void Run()
        {
            new Thread(SampleLoop) { IsBackground = true }.Start();
            while (true)
            {
                var packet = _ycp.WaitForPacket(0, 1000);
                if (packet == null) continue;
                try
                {
                    switch ((YcpPacketType)packet.Type)
                    {
                        case YcpPacketType.SystemPacket: OnSystemPacket(packet); break;
                        case YcpPacketType.CommandPacket: OnCommand(packet); break;
                        case YcpPacketType.YssPacket: OnYssPacket(packet); break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Packet {0}.{1}: {2}", packet.Type, packet.SubType, e.Message);
                }
            }
        }

        #region System info

        void OnSystemPacket(YcpPacket request)
        {
            var answer = new YcpPacket((byte)YcpPacketType.SystemPacket, (byte)(request.SubType + 1), 0);
            switch ((YcpSystemPacketCodes)request.SubType)
            {
                case YcpSystemPacketCodes.WhoIsThere:
                    answer.Data.Write("ADV");
                    answer.Data.Write((ushort)19);
                    answer.Data.Write(SerialNumber);
                    answer.Data.Write(0u);
                    lock (_syncRoot) answer.Data.Write((ushort)_status);
                    answer.Data.Write(_configTime);
                    answer.Data.Write(DateTime.Now);
                    answer.Data.Write(0u);
                    break;
                case YcpSystemPacketCodes.GetSystemInfo:
                    answer.Data.Write("TalteVan");
                    answer.Data.Write("ADV");
                    answer.Data.Write("Mini");
                    answer.Data.Write("Probe emulator");
                    answer.Data.Write(SerialNumber);
                    answer.Data.Write((ushort)19);
                    break;
                case YcpSystemPacketCodes.GetServiceList:
                    answer.Data.Write((byte)YcpServiceCode.Sensor);
                    break;
                default:
                    return;
            }
            _ycp.WritePacket(answer);
        }

        #endregion

        #region Commands and variables

        void OnCommand(YcpPacket command)
        {
            var name = command.Data.Read<string>();
            switch (command.CommandType)
            {
                case YcpCommandType.GetVarInfo:
                    var type = FindVariable(name)?.Type;
                    if (type == null) { Fail(ErrorCode.Peldetro_DataNotFound, name); return; }
                    int infoSize = 0, namesSize = 0;
                    PeldetroHelp.CalculatePeldetroInfoSize(type, ref infoSize, ref namesSize);
                    var typeDefinition = new ByteArrayView(infoSize + namesSize);
                    PeldetroHelp.SaveTypeDef(type, new PeldetroBuffer(typeDefinition, infoSize));
                    Result(PeldetroDataType.DataInfo, ResultFirst | ResultLast | ResultVarName, name, typeDefinition);
                    return;
                case YcpCommandType.Get:
                    var value = FindVariable(name);
                    if (value == null) { Fail(ErrorCode.Peldetro_DataNotFound, name); return; }
                    lock (_syncRoot) Result(PeldetroDataType.CustomData, ResultFirst | ResultLast | ResultVarName, name, new ByteArrayView(value.RawData.ToByteArray()));
                    return;
                case YcpCommandType.Set:
                    var target = FindVariable(name);
                    if (target == null || command.Data.BytesLeft != target.DataSize) { Fail(ErrorCode.InvalidParameter, name); return; }
                    lock (_syncRoot)
                    {
                        target.RawData.Write(0, command.Data.BufferLeft);
                        _configTime = DateTime.Now;
                    }
                    Result(PeldetroDataType.NoData, ResultFirst | ResultLast);
                    return;
                case YcpCommandType.Command:
                    OnNamedCommand(name);
                    return;
                default:
                    Fail(ErrorCode.NotSupported, name);
                    return;
            }
        }

        void OnNamedCommand(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "getsensorstructures":
                    // First the count, then one name a packet, then the count again.
                    Result(PeldetroDataType.Word, ResultFirst, (ushort)_variables.Length);
                    foreach (var variable in _variables)
                        Result(PeldetroDataType.String, 0, variable.StructTypeName);
                    Result(PeldetroDataType.Word, ResultLast, (ushort)_variables.Length);
                    return;
                case "getsampleinfo":
                    // Every structure on its own: tables, the sub-samples packed in them, bursts.
                    var structures = new List<YdfSampleStructure>();
                    foreach (var table in new[] { _samplesTable, _auxTable })
                    {
                        structures.Add(table);
                        structures.AddRange(table.SubStructures ?? new YdfSampleStructure[0]);
                        structures.AddRange(table.BurstStructures ?? new YdfSampleStructure[0]);
                    }
                    Result(PeldetroDataType.Word, ResultFirst, (ushort)structures.Count);
                    foreach (var structure in structures)
                    {
                        var buffer = new BinaryStreamBuffer();
                        structure.WriteToBuffer(buffer);
                        Result(PeldetroDataType.CustomData, ResultVarName, "SampleInfo", buffer.Data);
                    }
                    Result(PeldetroDataType.NoData, ResultLast);
                    return;
                case "getstreamtiming":
                    // Sample duration and interval, then warm-up, duration and interval limits (ms).
                    var intervalMs = SampleIntervalMs();
                    Result(PeldetroDataType.CustomData, ResultFirst | ResultLast, intervalMs, intervalMs, 0u, 100u, 10000u, 10u, 10000u);
                    return;
                case "systemaccess":
                case "savecfg":
                case "flsrunfirmware":
                    Result(PeldetroDataType.NoData, ResultFirst | ResultLast);
                    return;
                default:
                    _ycp.WritePacket((byte)YcpPacketType.ResultPacket, (byte)(ResultFail | ResultVarName), name);
                    return;
            }
        }

        PeldetroValue FindVariable(string name)
        {
            foreach (var variable in _variables)
                if (string.Equals(variable.StructTypeName, name, StringComparison.OrdinalIgnoreCase)) return variable;
            return null;
        }

        void Result(PeldetroDataType dataType, int flags, params object[] data)
        {
            var packet = new YcpPacket((byte)YcpPacketType.ResultPacket, (byte)(flags | ((int)dataType << 2)), 0);
            foreach (var item in data) packet.Data.Write(item);
            _ycp.WritePacket(packet);
        }

        void Fail(ErrorCode code, string text)
        {
            _ycp.WritePacket((byte)YcpPacketType.ResultPacket, (byte)(ResultFail | ResultErrorCode), (uint)code, text);
        }

        #endregion

        #region Sampling

        void OnYssPacket(YcpPacket packet)
        {
            lock (_syncRoot)
            {
                switch ((YssPacketType)packet.SubType)
                {
                    case YssPacketType.GetSamplingStatus:
                    case YssPacketType.PreStartSampling:
                        break;
                    case YssPacketType.StopSampling:
                        _continuous = false;
                        _status = YssStatus.Stopped;
                        break;
                    case YssPacketType.StartSampling:
                        StartSampling(true);
                        break;
                    case YssPacketType.StartSample:
                        // One diagnostics sample, answered with the stream's status.
                        StartSampling(false);
                        var streamStatus = new YcpPacket((byte)YcpPacketType.YssPacket, (byte)YssPacketType.StreamStatus, 0);
                        streamStatus.Data.Write(packet.Data.Read<ushort>());
                        streamStatus.Data.Write((ushort)_status);
                        streamStatus.Data.Write((uint)AuxSampleDelayMs);
                        streamStatus.Data.Write(_sampleNumber);
                        streamStatus.Data.Write((ushort)0);
                        _ycp.WritePacket(streamStatus);
                        return;
                    default:
                        _ycp.WritePacket((byte)YcpPacketType.YssPacket, (byte)YssPacketType.Fail, (uint)ErrorCode.NotSupported, "Not supported");
                        return;
                }
                var sensorStatus = new YcpPacket((byte)YcpPacketType.YssPacket, (byte)YssPacketType.SensorStatus, 0);
                sensorStatus.Data.Write((ushort)_status);
                sensorStatus.Data.Write(_configTime);
                sensorStatus.Data.Write(_status == YssStatus.Sampling ? (uint)(_nextSampleTime - DateTime.UtcNow).TotalMilliseconds : 0u);
                _ycp.WritePacket(sensorStatus);
            }
        }

        void StartSampling(bool continuous)
        {
            _continuous = continuous;
            _status = YssStatus.Sampling;
            _samplingStart = DateTime.UtcNow;
            _nextSampleTime = _samplingStart.AddMilliseconds(continuous ? SampleIntervalMs() : AuxSampleDelayMs);
        }

        uint SampleIntervalMs()
        {
            lock (_syncRoot) return (uint)Math.Round(1000 / _setup["UserSetup.SamplingRate"].Get<float>("Hz"));
        }

        /// <summary>
        /// Sends each sample when it is due: ADV samples at the set sampling rate while sampling
        /// continuously, or one auxiliary sample, with its profile burst, for a single sample.
        /// </summary>
        void SampleLoop()
        {
            while (true)
            {
                Thread.Sleep(5);
                lock (_syncRoot)
                {
                    if (_status != YssStatus.Sampling || DateTime.UtcNow < _nextSampleTime) continue;
                    _sampleNumber++;
                    if (_continuous)
                    {
                        var sample = ProbeStructures.CreateSample(_samplesTable, _sampleNumber, (uint)(_nextSampleTime - _samplingStart).TotalMilliseconds, _setup, _water);
                        _ycp.WritePacket((byte)YcpPacketType.YdfFramePacket, (byte)sample.Structure.Sin, sample.RawData);
                        _nextSampleTime = _nextSampleTime.AddMilliseconds(SampleIntervalMs());
                    }
                    else
                    {
                        WriteComplexSample(ProbeStructures.CreateAuxSample(_auxTable, _sampleNumber, _setup, _water));
                        _status = YssStatus.Ready;
                    }
                }
            }
        }

        /// <summary>
        /// A sample with bursts goes out as a complex sample: a start frame with the master
        /// sample, one child-table frame a burst, and an end frame.
        /// </summary>
        void WriteComplexSample(YdfSample sample)
        {
            var control = new BinaryStreamBuffer();
            control.Write((byte)sample.Structure.Sin);
            control.Write((byte)sample.Bursts.Length);
            var start = new BinaryStreamBuffer();
            start.Write(control.Data);
            start.Write(sample.RawData);
            _ycp.WritePacket((byte)YcpPacketType.YdfFramePacket, (byte)YdfFrameCode.ComplexSampleStart, start.Data);
            foreach (var burst in sample.Bursts)
            {
                var childTable = new BinaryStreamBuffer();
                childTable.Write(burst.Structure.Sin);
                childTable.Write(sample.Structure.Sin);
                childTable.Write(sample.RawData.Read<uint>(0));
                childTable.Write((ushort)burst.Count);
                childTable.Write(burst.RawData);
                _ycp.WritePacket((byte)YcpPacketType.YdfFramePacket, (byte)YdfFrameCode.ChildTable, childTable.Data);
            }
            _ycp.WritePacket((byte)YcpPacketType.YdfFramePacket, (byte)YdfFrameCode.ComplexSampleEnd, control.Data);
        }

        #endregion
    }
}
