using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Settings;

namespace Talrarel.Ctd.CtdFiles
{
    public static class BusinessLogicUtilities
    {
        /// <summary>
        /// Time exists for raw samples only; depth only for processed (binned) samples.
        /// </summary>
        public static bool CheckIsValidMeasurementForSampleListType(ICtdMeasurement ctdMeasurement, SampleListType sampleListType)
        {
            if (ctdMeasurement == CtdTimeMeasurement.Instance)
                return sampleListType == SampleListType.Raw;
            if (ctdMeasurement == CtdDepthMeasurement.Instance)
                return sampleListType != SampleListType.Raw;
            return true;
        }
    }

    public static class BusinessLogicConstants
    {
        /// <summary>Service mode also charts the binned samples with the down and up casts.</summary>
        public static bool IsServiceModeEnabled
        {
            get { return AppSettings.IsServiceModeEnabled; }
        }
    }
}
