using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;

namespace TalteVan.Framework.QualityControl
{
    /// <summary>
    /// Evaluates the fractional depth for each PointMeasurement.
    /// </summary>
    public class SmartQCFractionalDepth
    {
        /// <summary>
        /// Checks the range of the fractional depth of the <paramref name="pointMeasurement"/> and returns a warning if it is negative or greater than 1
        /// </summary>
        /// <param name="pointMeasurement"> The <see cref="PointMeasurement"/> to be checked</param>
        /// <returns>A warning is returned if the fractional depth is out of range</returns>
        public static QualityControlWarnings CheckRange(PointMeasurement pointMeasurement)
        {
            var warnFlags = QualityControlWarnings.None;
            // 0 and 1 are both accepted. A NaN depth fails both comparisons and never warns. A
            // null measurement throws here, unlike the boundary check.
            if (pointMeasurement.FractionalDepth < SmartQCConstants.FractionalDepthMinimumThreshold || pointMeasurement.FractionalDepth > SmartQCConstants.FractionalDepthMaximumThreshold)
                warnFlags |= QualityControlWarnings.FractionalDepthOutOfRange;
            return warnFlags;
        }
    }
}
