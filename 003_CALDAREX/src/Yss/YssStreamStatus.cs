using CALDAREX.Ycp;
using CALDAREX.Collections;

namespace CALDAREX.Yss
{
    public struct YssStreamStatus
    {
        /// <summary>
        /// The stream number is related to the internal sampling controllers at the sensor.
        /// </summary>
        ushort streamNumber;
        YssStatus samplingStatus;

        uint timeTillSampleReadyMs;

        /// <summary>
        /// Sample number of the next sample that will be read.
        /// </summary>
        uint sampleNumber;

        /// <summary>
        /// Guarenteed number of samples in the stream buffer.
        /// </summary>
        ushort samplesInBuffer;
        public ushort StreamNumber { get { return streamNumber; } }
        public YssStatus SamplingStatus { get { return samplingStatus; } }
        public uint TimeTillSampleReadyMs { get { return timeTillSampleReadyMs; } }
        public uint SampleNumber { get { return sampleNumber; } }
        public ushort SamplesInBuffer { get { return samplesInBuffer; } }

        /// <summary>
        /// The fields are read in declaration order from the packet's current position: 2+2+4+4+2 =
        /// 14 bytes are consumed.
        /// </summary>
        public static YssStreamStatus FromPacket(YcpPacket packet)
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

}
