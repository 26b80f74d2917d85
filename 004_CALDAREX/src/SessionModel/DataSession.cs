using CALDAREX.Ydf;
using CALDAREX.Peldetro;
using CALDAREX.Ydff;
using CALDAREX.Ycp;

namespace CALDAREX.SessionModel
{
    /// <summary>
    /// A collection of data tables of ocean sensor data, which may come from the ocean through a console, or could come from a logfile.
    /// </summary>
    public class DataSession
    {
        internal InstrumentInfo instrumentInfo;
        internal PeldetroStructureList sensorStructures;
        internal YdfTable[] tables;

        /// <summary>
        /// Construct an ocean data session of from a PELDETRO standard and a set of YDF sample data definitions.
        /// </summary>
        public DataSession(InstrumentInfo instrumentInfo, PeldetroStructureList sensorStructures, YdfSampleStructure[] tableStructures)
        {
            this.instrumentInfo = instrumentInfo;
            this.sensorStructures = sensorStructures;
            this.tables = new YdfTable[tableStructures.Length];
            for (int i = 0; i < tableStructures.Length; i++)
            {
                tables[i] = new YdfTable(tableStructures[i]);
            }
        }

        /// <summary>
        /// Instrument this data session is associated with.
        /// </summary>
        public InstrumentInfo InstrumentInfo { get { return instrumentInfo; } }

        /// <summary>
        /// PELDETRO standard for the data session.
        /// </summary>
        public PeldetroStructureList SensorStructures { get { return sensorStructures; } }

        /// <summary>
        /// Collection of data tables holding sample data for the session.
        /// </summary>
        public YdfTable[] Tables { get { return tables; } }

        /// <summary>
        /// Release all data samples held in the session.
        /// </summary>
        public void RemoveAllData()
        {
            // Each table empties itself; the tables and structures themselves are kept.
            if (tables == null)
            {
                return;
            }
            foreach (YdfTable table in tables)
            {
                table.RemoveAllData();
            }
        }
    }
}
