// Stands in for IqFlowLib, the instrument's flow code wrapped for the PC:
// only the recorder-life estimate the programs call. The record sizes below are the
// stand-in's own estimates of what one flow sample, one subsample and one subsample's profiles
// take in the recorder.
using System;

namespace IqFlowLib
{
    public static class IqFlowCodeWrapper
    {
        private const double FlowSampleBytes = 512;
        private const double SubsampleBytes = 256;
        private const double SubsampleProfileBytes = 2048;

        /// <summary>
        /// How many days the free recorder space lasts: each sample interval records one flow
        /// sample and one record per subsample of the sample's duration, plus the subsamples'
        /// profiles when those are recorded (an Elite option). Intervals and duration in seconds.
        /// </summary>
        public static double GetRecorderLifeDays(double freeSpaceMb, double flowSampleInterval, ushort flowSampleDuration, double flowSubsampleInterval, double recordSubSampleProfiles, bool enableIqElite)
        {
            if (flowSampleInterval <= 0)
            {
                return 0;
            }

            var subsamples = flowSubsampleInterval > 0 ? Math.Floor(flowSampleDuration / flowSubsampleInterval) : 0;
            var profileBytes = enableIqElite && recordSubSampleProfiles != 0 ? SubsampleProfileBytes : 0;
            var bytesPerSample = FlowSampleBytes + subsamples * (SubsampleBytes + profileBytes);
            var bytesPerDay = bytesPerSample * (86400.0 / flowSampleInterval);
            return freeSpaceMb * 1048576.0 / bytesPerDay;
        }
    }
}
