using System;
using System.Collections.Generic;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.FlowCalculations
{
    /// <summary>
    /// Implementation of the Discharge Equation based on the mid-section method:
    /// 
    /// Q = V * d * W,
    /// 
    /// Where:
    /// 
    /// d  = depth of the station
    /// V  = depth averaged velocity of the station
    /// W  = half the distance between the neighbouring stations
    /// </summary>
    public class DischargeEquationMidSection : DischargeEquationBase
    {
        #region Construction

        public DischargeEquationMidSection(DischargeEquation dischargeEquation,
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
            EdgeInfo edgeInfo = ComputeEdgeDischargeEdgeInfo(stations, thisIndex);
            Panel edgeDischarge = new Panel();
            if (thisIndex >= 0 && thisIndex < stations.Count && edgeInfo.Adjacent >= 0 &&
                edgeInfo.Adjacent < stations.Count)
            {
                // Compute width using station locations
                double width = (edgeInfo.Adjacent > thisIndex ? 1 : -1);
                // Width is half the gap to the adjacent station, made positive by the two sign
                // factors. Area uses only the edge station's depth.
                width *= (StationLocationsIncrease ? 1 : -1);
                edgeDischarge.Width = (width *
                                       (stations[edgeInfo.Adjacent].Location -
                                        stations[thisIndex].Location)) / 2;

                // Compute area of the panel
                edgeDischarge.Area = edgeDischarge.Width*
                                     (StationHelper.GetEffectiveDepth(stations[thisIndex]));

                // Velocity is velocity of the adjacent station (plus coefficient for edge station)
                double coeff = (double.IsNaN(stations[thisIndex].CorrectionFactor)) ? 1 : stations[thisIndex].CorrectionFactor;
                // A NaN correction factor counts as 1. Example: edge at 0 m with depth 0.4 and
                // factor 0.7, adjacent at 2 m with velocity 0.5. These give width 1, area 0.4,
                // velocity 0.35 and discharge 0.14.
                edgeDischarge.Velocity = coeff * stations[edgeInfo.Adjacent].Calculations.MeanVelocityInVertical;
                edgeDischarge.Discharge = edgeDischarge.Area * edgeDischarge.Velocity.X;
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
            // End stations take half the gap to their single neighbour, and inner stations take
            // half the span between both neighbours. A lone station gets zero width, so
            // stations[1] is never read. Example: locations 2, 4, 7 give the middle station width
            // 2.5. With depth 1.2 that is area 3.
            Panel discharge = new Panel();

            // Compute difference of the station locations divide by 2
            if (thisIndex == 0)     // Start Edge Station
                discharge.Width = (stations.Count == 1) ? 0 :
                    (stations[thisIndex + 1].Location - stations[thisIndex].Location) / 2;
            else if (thisIndex == stations.Count - 1)   // End Edge Station
                discharge.Width = (stations[thisIndex].Location - stations[thisIndex - 1].Location) / 2;
            else
                discharge.Width = (stations[thisIndex + 1].Location - stations[thisIndex - 1].Location) / 2;

            // Need to account for stations that are in decreasing order
            double direction = (StationLocationsIncrease ? 1 : -1);
            discharge.Width *= direction;

            // Compute area of the panel
            discharge.Area = discharge.Width*StationHelper.GetEffectiveDepth(stations[thisIndex]);

            // Velocity is velocity of the station
            discharge.Velocity = stations[thisIndex].Calculations.MeanVelocityInVertical;
            // Only the X component of the velocity enters the discharge.
            discharge.Discharge = discharge.Area*discharge.Velocity.X;
            return discharge;
        }

        #endregion
    }
}
