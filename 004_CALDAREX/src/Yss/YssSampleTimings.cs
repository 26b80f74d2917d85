/*
 * Holds a sample's duration and the time between consecutive samples as ints.
 */
namespace CALDAREX.Yss
{
    public struct YssSampleTimings
    {
        public int sampleDuration;
        public int timeBetweenSamples;
    }
}
