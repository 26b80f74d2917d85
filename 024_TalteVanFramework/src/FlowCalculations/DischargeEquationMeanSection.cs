using System;
using System.Collections.Generic;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.FlowCalculations
{
    /// <summary>
    /// Implementation of the Discharge Equation based on the mean-section method.
    ///
    /// Each panel lies between two adjacent stations.  Its area is the
    /// trapezoid formed by the two station depths and its velocity is the
    /// mean of the two depth averaged velocities.
    /// </summary>
    public class DischargeEquationMeanSection : DischargeEquationBase
    {
        #region Construction

        public DischargeEquationMeanSection(DischargeEquation dischargeEquation,
                                            bool stationLocationsIncrease)
            : base(dischargeEquation, stationLocationsIncrease)
        {
        }

        #endregion

        #region DischargeEquationBase Implementation

        /// <summary>
        /// Compute the edge discharge.  Note that the discharge calculations
        /// are different for the start edge compared to the end edge, so
        /// this method has to handle both cases.
        /// </summary>
        /// <param name="stations">The stations of the measurement.</param>
        /// <param name="thisIndex">The station index used to compute the edge
        /// discharge.</param>
        /// <returns>The edge discharge.</returns>
        public override Panel ComputeEdgeDischarge(IList<Station> stations, int thisIndex)
        {
            // The start edge gets the trapezoid to its adjacent station, and the end edge always
            // gets a zero panel. An adjacent index of 0 or below, or any index out of range,
            // returns the panel as constructed.
            EdgeInfo edgeInfo = ComputeEdgeDischargeEdgeInfo(stations, thisIndex);
            Panel edgeDischarge = new Panel();
            if (thisIndex >= 0 && thisIndex < stations.Count && edgeInfo.Adjacent > 0 &&
                edgeInfo.Adjacent < stations.Count)
            {
                // For Mean Section, the adjacent station is always inside the
                // edge.
                if (edgeInfo.EndEdge)
                {
                    edgeDischarge.Width = 0;
                    edgeDischarge.Area = 0;
                    edgeDischarge.Velocity = new XyzData(0.0, 0.0, 0.0);
                    edgeDischarge.Discharge = 0;
                }
                else
                {
                    // Compute width using station locations
                    double width = (edgeInfo.Adjacent > thisIndex ? 1 : -1);
                    // The first factor follows the step from this station to the adjacent one, and
                    // the second undoes decreasing locations. Together they keep the width
                    // positive. Example: edge index 0 at 8 m, adjacent index 1 at 5 m, decreasing:
                    // 1 * -1 * (5 - 8) = 3.
                    width *= (StationLocationsIncrease ? 1 : -1);
                    edgeDischarge.Width = width *
                                          (stations[edgeInfo.Adjacent].Location -
                                           stations[thisIndex].Location);

                    // Compute area of the trapezoid
                    edgeDischarge.Area = (edgeDischarge.Width *
                                          (StationHelper.GetEffectiveDepth(stations[thisIndex]) +
                                          StationHelper.GetEffectiveDepth(stations[edgeInfo.Adjacent]))) / 2.0;

                    // Velocity is mean between the depth averages
                    edgeDischarge.Velocity = (stations[thisIndex].Calculations.MeanVelocityInVertical +
                                              stations[edgeInfo.Adjacent].Calculations.MeanVelocityInVertical) / 2.0;

                    // Uses the X component of the mean of the two station velocities.
                    edgeDischarge.Discharge = edgeDischarge.Area*edgeDischarge.Velocity.X;
                }
            }
            return edgeDischarge;
        }

        /// <summary>
        /// Compute a non-edge discharge.
        /// </summary>
        /// <param name="stations">The stations of the measurement.</param>
        /// <param name="thisIndex">The station index used to compute the non-
        /// edge discharge.</param>
        /// <returns>The non-edge discharge.</returns>
        public override Panel ComputeNonEdgeDischarge(IList<Station> stations, int thisIndex)
        {
            Panel discharge = new Panel();
            // The last station has no following station, so its panel has zero width, area and
            // discharge.
            if (thisIndex == stations.Count - 1)
            {
                discharge.Width = 0;
                discharge.Area = 0;
                discharge.Discharge = 0;
            }
            else
            {
                // Panel i spans station i to station i+1. Example: locations 2 and 4, depths 1 and
                // 3, velocities 0.5 and 0.7 give width 2, area 4, velocity 0.6 and discharge 2.4.
                double direction = (StationLocationsIncrease ? 1 : -1);

                // Compute width using station locations
                discharge.Width = direction*(stations[thisIndex + 1].Location -
                                             stations[thisIndex].Location);

                // Compute area of the trapezoid
                discharge.Area = (discharge.Width *
                                  (StationHelper.GetEffectiveDepth(stations[thisIndex + 1]) +
                                   StationHelper.GetEffectiveDepth(stations[thisIndex]))) / 2.0;

                // Velocity is mean between the depth averages
                discharge.Velocity = (stations[thisIndex + 1].Calculations.MeanVelocityInVertical +
                                      stations[thisIndex].Calculations.MeanVelocityInVertical) / 2.0;

                discharge.Discharge = discharge.Area*discharge.Velocity.X;
            }

            return discharge;
        }

        #endregion
    }
}
