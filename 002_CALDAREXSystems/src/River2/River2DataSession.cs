/*
 * Wraps a SessionModel.DataSession recorded by an "RS2" instrument and gives typed access to it.
 * Table 0 holds river samples and table 1 holds station records, each read through its own parser.
 * The station collection turns each station record into a view over a slice of the sample table.
 * Implicit conversions go both ways: converting into River2DataSession builds a new wrapper, which
 * runs the instrument check again and may throw.
 */
using CALDAREX.Systems.Base;

namespace CALDAREX.Systems.River2 {
    /// <summary>
    /// Collection of River2 Data
    /// </summary>
    public class River2DataSession : BaseDataSession {
        /// <summary>
        /// Typed view over Tables[0], with each row decoded by sampleParser.
        /// </summary>
        BaseTable<Systems.River2.River2Sample> sampleTable;
        BaseTable<Systems.River2.StationSample> stationSampleTable;
        River2SampleParser sampleParser;
        StationSampleParser stationSampleParser;
        /// <summary>
        /// Built last in the constructor, because River2StationCollection reads StationTable from
        /// this session while it is being created.
        /// </summary>
        River2StationCollection stations;

        public River2DataSession(SessionModel.DataSession ydfDataSession) : base(ydfDataSession) {
            // Rejects any other instrument type before either table is touched, so a wrapper never
            // exists over the wrong layout.
            if (ydfDataSession.instrumentInfo.InstrumentType != "RS2")
                throw new CALDAREX.C4Exception(ErrorCode.NotSupported);
            // The table order is fixed: index 0 must be the river samples and index 1 the station
            // records, and both must exist.
            var sampleYdfTable = ydfDataSession.Tables[0];
            var stationYdfTable = ydfDataSession.Tables[1];
            sampleParser = new River2SampleParser(sampleYdfTable.Structure);
            stationSampleParser = new StationSampleParser(stationYdfTable.Structure);
            sampleTable = new BaseTable<River2Sample>(sampleYdfTable, sampleParser);
            stationSampleTable = new BaseTable<StationSample>(stationYdfTable, stationSampleParser);
            // Must follow the two table assignments; otherwise the collection would keep a null
            // station table.
            stations = new River2StationCollection(this);
        }

        /// <summary>
        /// SampleTable for the River Samples
        /// </summary>
        public BaseTable<Systems.River2.River2Sample> SampleTable { get { return sampleTable; } }

        /// <summary>
        /// SampleTable for the Station Samples
        /// </summary>
        public BaseTable<StationSample> StationTable { get { return stationSampleTable; } }

        /// <summary>
        /// River2 Station Collection
        /// </summary>
        public River2StationCollection Stations { get { return stations; } }

        /// <summary>
        /// Clears data in the wrapped session, which is the session the tables here were built
        /// over.
        /// </summary>
        public void RemoveAllData() {
            ydfDataSession.RemoveAllData();
        }

        /// <summary>
        /// Loads the file and then wraps it, so a file from another instrument type throws the same
        /// NotSupported error as the constructor.
        /// </summary>
        public static River2DataSession LoadYdffFile(string path) {
            var ydfDataSession = CALDAREX.SessionModel.DataSession.LoadYdffFile(path);
            return new River2DataSession(ydfDataSession);
        }

        /// <summary>
        /// Each conversion constructs a fresh wrapper with new parsers and tables, so two
        /// conversions of one session give distinct objects.
        /// </summary>
        public static implicit operator River2DataSession(SessionModel.DataSession dataSession) => new River2DataSession(dataSession);

        /// <summary>
        /// Returns the wrapped session field itself; no new session is created.
        /// </summary>
        public static implicit operator SessionModel.DataSession(River2DataSession riverDataSession) => riverDataSession.ydfDataSession;

    }
}
