using System;
using CALDAREX.Collections;
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.River2 {
    /// <summary>
    /// The River2 Station Collection
    /// </summary>
    public class River2StationCollection : ReadOnlyList<River2Station> {
        /// <summary>
        /// Keeps the session so each indexer call can reach the current sample table.
        /// </summary>
        River2DataSession dataSession;
        BaseTable<StationSample> stationTable;

        /// <summary>
        ///  Create a River2 Stations
        /// </summary>
        /// <param name="dataSession">Data session holding the station and sample tables</param>
        internal River2StationCollection(River2DataSession dataSession) {
            this.dataSession = dataSession;
            stationTable = dataSession.StationTable;
        }

        /// <summary>
        /// The number of Stations
        /// </summary>
        public override int Count => stationTable.SampleCount;

        /// <summary>
        /// Return a River2 Station
        /// </summary>
        /// <param name="index">Index into collection</param>
        public override River2Station this[int index] {
            // A new River2Station is built on every access; only the station record and the sample
            // table are passed in, no samples are read.
            get {
                var stationSample = stationTable[index];
                var sample = new River2Station(stationSample, dataSession.SampleTable);
                return sample;
            }
        }
    }
}
