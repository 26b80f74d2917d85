namespace CALDAREX.Yss
{
    /// <summary>
    /// Constants for YSS sampling.
    /// </summary>
    public static class YssConstants
    {
        /// <summary>Timeout in milliseconds which is usually needed to be used when communicating with a YURP/YRDK node.</summary>
        public const int TimeoutMs = 4000;

        /// <summary>Sampling frames forever (or sample forever). Used when StartSamplingXXX() or StartSampleXXX is called.</summary>
        public const uint SampleUntilStop = 0xffffffff;
    }
}
