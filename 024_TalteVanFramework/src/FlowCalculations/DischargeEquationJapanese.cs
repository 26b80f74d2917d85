using System;
using System.Collections.Generic;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.FlowCalculations
{
    /// <summary>
    /// Implementation of the Japanese Discharge Equation.
    /// 
    /// Edge panels contribute no discharge.  Each inner station gets the area
    /// of the two trapezoids between it and its neighbouring stations, and
    /// the depth averaged velocity of the station itself.
    /// </summary>
    public class DischargeEquationJapanese : DischargeEquationBase
    {
        #region Construction

        /// <summary>
        /// Initialize the discharge equation class.
        /// </summary>
        /// <param name="dischargeEquation">Information about the discharge equation.</param>
        /// <param name="stationLocationsIncrease">Whether station locations
        /// increase with the stations (true) or decrease (false).</param>
        public DischargeEquationJapanese(DischargeEquation dischargeEquation,
                                         bool stationLocationsIncrease)
            : base(dischargeEquation, stationLocationsIncrease)
        {
        }

        #endregion

        #region DischargeEquationBase Implementation

        /// <summary>
        /// Compute the edge discharge.  For this method the edge discharge
        /// is always zero.
        /// </summary>
        /// <param name="stations">The stations of the measurement.</param>
        /// <param name="thisIndex">The station index used to compute the edge
        /// discharge.</param>
        /// <returns>The edge discharge.</returns>
        public override Panel ComputeEdgeDischarge(IList<Station> stations, int thisIndex)
        {
            // With both indices in range the edge panel is all zeros; otherwise the panel is
            // returned as constructed. Inner stations carry the trapezoids that touch the edges,
            // so the edge adds nothing.
            EdgeInfo edgeInfo = ComputeEdgeDischargeEdgeInfo(stations, thisIndex);
            Panel edgeDischarge = new Panel();
            if (thisIndex >= 0 && thisIndex < stations.Count && edgeInfo.Adjacent >= 0 &&
                edgeInfo.Adjacent < stations.Count)
            {
                edgeDischarge.Width = 0;
                edgeDischarge.Area = 0;
                edgeDischarge.Velocity = new XyzData(0.0, 0.0, 0.0);
                edgeDischarge.Discharge = 0;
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
            // An index past the end yields the panel as constructed.
            if (thisIndex >= stations.Count)
                return discharge;

            // Flips the sign of location differences so widths and areas stay positive when
            // locations decrease along the stations.
            double direction = StationLocationsIncrease ? 1 : -1;
            // Depth-only stations get zero width, area and velocity, so the product below is zero
            // discharge. The last station takes the single trapezoid back to its predecessor.
            // There the area's sign comes from Width, which already includes direction. Example:
            // locations 10 and 12 with depths 2 and 1 give width 2 and area 3.
            if (stations[thisIndex].VelocityMethod == VelocityMethod.DepthOnly)
            {
                discharge.Width = 0;
                discharge.Area = 0;
                discharge.Velocity = new XyzData(0.0, 0.0, 0.0);
            }
            else if (thisIndex == stations.Count - 1)   // Edge only
            {
                // Compute width using station locations
                discharge.Width = direction *
                                  (stations[thisIndex].Location -
                                   stations[thisIndex - 1].Location);

                // Compute area of the trapezoid
                discharge.Area = (discharge.Width * (StationHelper.GetEffectiveDepth(stations[thisIndex]) +
                                                     StationHelper.GetEffectiveDepth(stations[thisIndex - 1]))) /
                                 2.0;

                // Velocity is the depth average of this station
                discharge.Velocity = stations[thisIndex].Calculations.MeanVelocityInVertical;
            }
            else if (thisIndex != 0)    // Not edge - middle
            {
                // Compute width using station locations
                discharge.Width = direction *
                                  (stations[thisIndex + 1].Location -
                                   stations[thisIndex - 1].Location);

                // Compute area of the 2 sections
                discharge.Area = ((stations[thisIndex].Location - stations[thisIndex - 1].Location)*
                                  (StationHelper.GetEffectiveDepth(stations[thisIndex]) +
                                   StationHelper.GetEffectiveDepth(stations[thisIndex - 1]))) / 2.0;

                // Both raw location differences share the sign of the location order, so direction
                // is applied once to the summed area. The width is the full span between the
                // neighbours, not half. Example: locations 0, 2, 5 and depths 1, 2, 1 give width 5
                // and area 3 + 4.5 = 7.5.
                discharge.Area += ((stations[thisIndex + 1].Location - stations[thisIndex].Location)*
                                   (StationHelper.GetEffectiveDepth(stations[thisIndex + 1]) +
                                    StationHelper.GetEffectiveDepth(stations[thisIndex]))) / 2.0;

                // Need to account for stations that are in decreasing order
                discharge.Area *= direction;

                // Velocity is the depth average of this station
                discharge.Velocity = stations[thisIndex].Calculations.MeanVelocityInVertical;
            }

            // Only the X component of the velocity enters the discharge.
            discharge.Discharge = discharge.Area*discharge.Velocity.X;
            return discharge;
        }

        #endregion
    }
}
