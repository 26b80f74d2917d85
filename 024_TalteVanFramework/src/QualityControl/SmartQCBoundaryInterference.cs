using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;

namespace TalteVan.Framework.QualityControl
{
    /// <summary>
    /// Evaluates the point measurements for boundary interference
    /// </summary>
    public class SmartQCBoundaryInterference
    {
        /// <summary>
        /// Checks the boundary avoidance status of the point measurement and returns a boundary interference warning if it is not the best status.
        /// </summary>
        /// <param name="pointMeasurement">
        /// The <see cref="PointMeasurement"/> to be checked
        /// </param>
        /// <returns>Boundary interference warning if the boundary avoidance status is not the best</returns>
        public static QualityControlWarnings CheckBoundaryInterference(PointMeasurement pointMeasurement)
        {
            QualityControlWarnings warnFlags = QualityControlWarnings.None;
            if (pointMeasurement != null && pointMeasurement.Calculations != null)
            {
                // Any status other than Best warns. A null measurement or null calculations yields
                // no warning.
                if (pointMeasurement.Calculations.BoundaryAvoidance != BoundaryAvoidanceStatus.Best)
                {
                    warnFlags |= QualityControlWarnings.BoundaryInterference;
                }
            }
            return warnFlags;
        }
    }
}
