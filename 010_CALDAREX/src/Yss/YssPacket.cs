/*
 * YSS sampling definitions: sensor status, packet types for two protocol generations, a
 * sample-timing pair and shared constants.
 */
using CALDAREX.Collections;

namespace CALDAREX.Yss
{
    public enum YssStatus
    {
        Stopped       = 0, // Sensor is not powered or is in stop sampling state
        Ready         = 1, // Sensor is warmup and ready for sampling
        Sampling      = 2,
    }

    /// <summary>
    /// Requests are grouped by tens: prestart at 1, start variants at 11 to 18, requests and status
    /// queries at 21 to 24, stop at 31 to 33. Replies use 100 and above.
    /// </summary>
    public enum YssPacketType
    {
        PreStartSampling = 1,

        StartSampling          = 11,
        StartSamplingPolled    = 12,
        StartSample            = 13,
        StartSampleEx          = 14,
        StartSamplePolled      = 15,
        StartSamplePolledEx    = 16,
        WarmupSampling         = 17,
        CoolDownSampling       = 18,

        RequestSample = 21,
        ResendSamples = 22,

        GetSamplingStatus = 23,
        GetStreamSamplingStatus = 24,

        StopSampling = 31,
        SensorPowerOff = 32,
        AbortCurrentSamples = 33,

        SensorStatus = 100,
        StreamStatus = 110,

        Fail = 101,
        SampleNotReady = 102,
        PreStartError = 103
    }

    /// <summary>
    /// This second packet set keeps its requests at 1 to 4 and its replies at 10 to 12.
    /// </summary>
    public enum Yss2PacketType
    {
        PreStart = 1,
        Start = 2,
        Stop = 3,
        RequestFrames = 4,
        Status = 10,
        Fail = 11,
        FramesResponse = 12,
    }

    public struct YssSampleTimings
    {
        public int sampleDuration;
        public int timeBetweenSamples;
    }

    public static class YssConstants
    {
        /// <summary>
        /// SampleUntilStop equals uint.MaxValue, so a sample count can never exceed it.
        /// </summary>
        public const uint SampleUntilStop = 0xFFFFFFFF; // sample until sensor was stopped (via StopSampling packet)
        public const int TimeoutMs = 4000;
    }
}
