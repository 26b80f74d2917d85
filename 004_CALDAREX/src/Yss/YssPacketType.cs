namespace CALDAREX.Yss
{
    /// <summary>
    /// Command packets use values from 0x01 to 0x21. Data and response packets start at 0x64.
    /// </summary>
    public enum YssPacketType
    {
        // Command packets
        PreStartSampling = 0x01,
        StartSampling = 0x0B,
        StartSamplingPolled = 0x0C,
        StartSample = 0x0D,
        StartSampleEx = 0x0E,
        StartSamplePolled = 0x0F,
        StartSamplePolledEx = 0x10,
        WarmupSampling = 0x11,
        CoolDownSampling = 0x12,
        RequestSample = 0x15,
        ResendSamples = 0x16,
        GetSamplingStatus = 0x17,
        GetStreamSamplingStatus = 0x18,
        StopSampling = 0x1F,
        SensorPowerOff = 0x20, // Note that this will be removed in future YC v2 releases!

        AbortCurrentSamples = 0x21,

        // Data packets
        SensorStatus = 0x64,
        StreamStatus = 0x6E,

        // Fail is used to indicate fail responses on PreStartSampling and StartSampling[Polled]
        Fail = 0x65,

        // SampleNotReady is only used to indicate failed RequestSample and ResendSample responses.
        SampleNotReady = 0x66,
        // PreStartError is only used to indicate a failed response to GetSamplingStatus.
        PreStartError = 0x67
    }
}
