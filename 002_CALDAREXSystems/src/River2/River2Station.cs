using CALDAREX.Collections;
using CALDAREX.Systems.Base;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALDAREX.Systems.River2 {
    /// <summary>
    /// An individual River2 Station
    /// </summary>
    public class River2Station : ReadOnlyList<River2Sample> {
        /// <summary>
        /// The station record gives the window of the sample table that belongs to this station.
        /// </summary>
        internal StationSample stationSample;
        internal BaseTable<River2Sample> sampleTable;

        /// <summary>
        ///  Create a River2 Station
        /// </summary>
        /// <param name="stationSample">Station record</param>
        /// <param name="sampleTable">SampleTable</param>
        internal River2Station(StationSample stationSample, BaseTable<River2Sample> sampleTable) {
            this.stationSample = stationSample;
            this.sampleTable = sampleTable;

        }

        /// <summary>
        /// Return a string representation of the sample
        /// </summary>
        public override string ToString() {
            // The range is inclusive. For example, startSample 100 with SampleCount 5 prints
            // samples=100-104.
            var sb = $"Station({StationNumber}) : {Type} samples={stationSample.startSample}-{stationSample.startSample+SampleCount-1}";
            return sb;
        }

        /// <summary>
        /// Station number
        /// </summary>
        public uint StationNumber { get { return stationSample.sampleNumber; } }

        /// <summary>
        /// Station type
        /// </summary>
        public RiverStationType Type { get { return (RiverStationType)stationSample.stationType; } }

        /// <summary>
        /// Sample Count
        /// </summary>
        public int SampleCount { get { return (int)(stationSample.sampleCount); } }

        /// <summary>
        /// Enumerates the station's samples through the indexer, one sample at a time.
        /// </summary>
        public IEnumerable<River2Sample> Samples { get { foreach (var sample in this) { yield return sample; } } }

        /// <summary>
        /// Number of samples in the station
        /// </summary>
        public override int Count => SampleCount;

        /// <summary>
        /// Index is relative to the station. Index 0 maps to table row startSample, so with
        /// startSample 100, this[3] reads row 103. No bound check against Count is made here.
        /// </summary>
        public override River2Sample this[int index] { get { return sampleTable[index + (int)(stationSample.startSample)]; } }

    }
}
