/*
 * Computes each station's panel width, cross-section area and discharge for a discharge
 * measurement. A station's panel reaches halfway to each neighbour, except that it reaches all the
 * way to a neighbour that is a bank or island. Edge stations get a zeroed panel. Non-edge stations
 * get trapezoidal areas built from effective depths, multiplied by the station's mean velocity. A
 * sign factor handles station locations that run in either direction.
 */
namespace TalteVan.Framework.FlowCalculations
{
    using System.Collections.Generic;
    using Data;

    public class DischargeEquationJapaneseNarrow : DischargeEquationBase
    {
        public DischargeEquationJapaneseNarrow(Configuration.DischargeEquation dischargeEquation, bool stationLocationsIncrease)
            : base(dischargeEquation, stationLocationsIncrease)
        {
        }

        public override Panel ComputeEdgeDischarge(IList<Station> stations, int thisIndex)
        {
            var edgeInfo = ComputeEdgeDischargeEdgeInfo(stations, thisIndex);
            var panel = new Panel();

            // The fields are zeroed only when both this index and the adjacent index from the edge
            // info are in range; otherwise the panel is returned as newly constructed.
            if (thisIndex >= 0 && thisIndex < stations.Count && edgeInfo.Adjacent >= 0 && edgeInfo.Adjacent < stations.Count)
            {
                panel.Width = 0;
                panel.Area = 0;
                panel.Velocity = new XyzData(0d, 0d, 0d);
                panel.Discharge = 0;
            }

            return panel;
        }

        public override Panel ComputeNonEdgeDischarge(IList<Station> stations, int thisIndex)
        {
            var panel = new Panel();

            if (thisIndex >= stations.Count)
            {
                return panel;
            }

            double thisDepth, lastDepth, nextDepth;
            // Multiplying location differences by -1 when locations decrease keeps widths and
            // areas from going negative.
            var stationLocationFactor = StationLocationsIncrease ? 1 : -1;

            // last station ignoring the QAS
            if (thisIndex == (stations.Count - 1))
            {
                // This case is tested before the bank branches, which read stations[thisIndex +
                // 1]. The panel spans only from the midpoint back to the previous station, with
                // the midpoint depth as one side of the trapezoid.
                panel.Width = stationLocationFactor * (stations[thisIndex].Location - stations[thisIndex - 1].Location) / 2;
                thisDepth = stations[thisIndex].GetEffectiveDepth();
                lastDepth = (stations[thisIndex].GetEffectiveDepth() + stations[thisIndex - 1].GetEffectiveDepth()) / 2;
                panel.Area = panel.Width * (lastDepth + thisDepth) / 2;
            }

            // ice left edge
            else if (thisIndex > 0 && stations[thisIndex - 1].StationType.IsBankOrIsland())
            {
                // The previous station is a bank or island, so the panel covers the whole gap back
                // to it plus half the gap forward. If both neighbours are banks, this branch wins.
                var width1 = stationLocationFactor * (stations[thisIndex].Location - stations[thisIndex - 1].Location);
                var width2 = stationLocationFactor * (stations[thisIndex + 1].Location - stations[thisIndex].Location) / 2;
                panel.Width = width1 + width2;

                thisDepth = stations[thisIndex].GetEffectiveDepth();
                lastDepth = stations[thisIndex - 1].GetEffectiveDepth();
                nextDepth = (stations[thisIndex].GetEffectiveDepth() + stations[thisIndex + 1].GetEffectiveDepth()) / 2;
                panel.Area = width1 * (lastDepth + thisDepth) / 2 + width2 * (thisDepth + nextDepth) / 2;
            }

            // ice right edge
            else if (thisIndex > 0 && stations[thisIndex + 1].StationType.IsBankOrIsland())
            {
                // This mirrors the left edge: half the gap back to the midpoint, and the whole gap
                // forward to the bank or island.
                var width1 = stationLocationFactor * (stations[thisIndex].Location - stations[thisIndex - 1].Location) / 2;
                var width2 = stationLocationFactor * (stations[thisIndex + 1].Location - stations[thisIndex].Location);
                panel.Width = width1 + width2;

                thisDepth = stations[thisIndex].GetEffectiveDepth();
                lastDepth = (stations[thisIndex].GetEffectiveDepth() + stations[thisIndex - 1].GetEffectiveDepth()) / 2;
                nextDepth = stations[thisIndex + 1].GetEffectiveDepth();
                panel.Area = width1 * (lastDepth + thisDepth) / 2 + width2 * (thisDepth + nextDepth) / 2;
            }

            // not a bank or ice edge
            else if (thisIndex != 0)
            {
                // For locations 2, 4, 7 with effective depths 1, 2, 3, the width is (7-2)/2 = 2.5
                // and the area is 1×1.75 + 1.5×2.25 = 5.125.
                panel.Width = stationLocationFactor * (stations[thisIndex + 1].Location - stations[thisIndex - 1].Location) / 2;

                thisDepth = stations[thisIndex].GetEffectiveDepth();
                lastDepth = (stations[thisIndex].GetEffectiveDepth() + stations[thisIndex - 1].GetEffectiveDepth()) / 2;
                nextDepth = (stations[thisIndex].GetEffectiveDepth() + stations[thisIndex + 1].GetEffectiveDepth()) / 2;
                panel.Area = (stations[thisIndex].Location - stations[thisIndex - 1].Location) / 2 * (lastDepth + thisDepth) / 2;
                panel.Area += (stations[thisIndex + 1].Location - stations[thisIndex].Location) / 2 * (thisDepth + nextDepth) / 2;
                // The sign is applied once, after both half-trapezoids are summed.
                panel.Area *= stationLocationFactor;
            }

            // At index 0, when it isn't the last station, no branch runs, so Width and Area stay
            // as a new Panel leaves them.
            panel.Velocity = stations[thisIndex].Calculations.MeanVelocityInVertical;
            // Only the X component of the mean velocity enters the discharge.
            panel.Discharge = panel.Area * panel.Velocity.X;
            return panel;
        }
    }
}
