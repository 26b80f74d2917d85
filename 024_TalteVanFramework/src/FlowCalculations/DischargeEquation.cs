namespace TalteVan.Framework.FlowCalculations
{
    using System;
    using System.Collections.Generic;
    using Framework.Configuration;
    using Framework.Data;

    /// <summary>
    /// Result of the edge lookup. Adjacent is the index of the neighbouring station to pair with.
    /// The flags say which side the edge faces and whether it borders an island.
    /// </summary>
    public class EdgeInfo
    {
        public int Adjacent = 0;
        public bool StartEdge = false;
        public bool EndEdge = false;
        public bool Island = false;
    }

    public abstract class DischargeEquationBase
    {
        protected DischargeEquationBase(DischargeEquation dischargeEquation, bool stationLocationsIncrease)
        {
            DischargeEquation = dischargeEquation;
            StationLocationsIncrease = stationLocationsIncrease;
        }

        /// <summary>
        /// Specifies which discharge equation to use (Mid-Section, etc...)
        /// </summary>
        public DischargeEquation DischargeEquation { get; private set; }

        /// <summary>
        /// True if the station locations start at the left edge of the channel,
        /// and increase towards the right edge.  False if they start at the right edge, and
        /// decrease towards the left edge.
        /// </summary>
        public bool StationLocationsIncrease { get; private set; }

        /// <summary>
        /// Finds the neighbour for an edge station. A list with one station or an out-of-range
        /// index returns all defaults with Adjacent 0.
        /// </summary>
        protected EdgeInfo ComputeEdgeDischargeEdgeInfo(IList<Station> stations, int thisIndex)
        {
            EdgeInfo info = new EdgeInfo();
            info.Adjacent = 0;
            info.StartEdge = false;
            info.EndEdge = false;
            info.Island = false;
            // Needs at least two stations so that a neighbour exists.
            if (thisIndex < 0 || thisIndex >= stations.Count || stations.Count <= 1)
                return info;

            //Find my adjacent and if it is an start/end edge
            if (thisIndex == 0)
            {
                info.Adjacent = 1; //right
                info.StartEdge = true;
            }
            else if (thisIndex == stations.Count - 1)
            {
                info.Adjacent = (thisIndex - 1); //left
                info.EndEdge = true;

                //See if I surrounded by an island
                if (stations[info.Adjacent].StationType == StationType.IslandEdge)
                {
                    // A last station whose left neighbour is an island edge pairs with itself,
                    // because it has no open-water neighbour.
                    info.Adjacent = thisIndex;
                    info.Island = true;
                }
            }
            else
            {
                //See if the left station is not an island edge
                if (stations[thisIndex - 1].StationType != StationType.IslandEdge)
                {
                    info.Adjacent = (thisIndex - 1); //left
                    info.EndEdge = true;
                    info.Island = true;
                }
                else
                {
                    //Check on the right if possible
                    if (thisIndex + 1 < stations.Count && stations[thisIndex + 1].StationType != StationType.IslandEdge)
                    {
                        info.Adjacent = (thisIndex + 1); //right
                        info.StartEdge = true;
                        info.Island = true;
                    }
                }
            }

            return info;
        }

        public abstract Panel ComputeEdgeDischarge(IList<Station> stations, int thisIndex);

        public abstract Panel ComputeNonEdgeDischarge(IList<Station> stations, int thisIndex);
    }
}
