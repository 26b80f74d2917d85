/*
 * Groups the instrument info, the sensor structure list and one YdfTable per given sample
 * structure, in the same order as the structures. RemoveAllData empties every table but keeps the
 * tables themselves.
 */
using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;

namespace CALDAREX.SessionModel
{
    public class DataSession
    {
        internal InstrumentInfo instrumentInfo;
        internal PeldetroStructureList sensorStructures;
        internal YdfTable[] tables;

        public DataSession(InstrumentInfo instrumentInfo, 
            PeldetroStructureList sensorStructures, 
            YdfSampleStructure[] tableStructures)
        {
            this.instrumentInfo = instrumentInfo;
            this.sensorStructures = sensorStructures;

            tables = new YdfTable[tableStructures.Length];
            // One empty table is created for each sample structure, so Tables[i] matches
            // tableStructures[i].
            for (int i = 0; i < tableStructures.Length; i++)
            {
                tables[i] = new YdfTable(tableStructures[i]);
            }
        }

        public InstrumentInfo InstrumentInfo { get { return instrumentInfo; } }
        public PeldetroStructureList SensorStructures { get { return sensorStructures; } }

        public YdfTable[] Tables { get { return tables; } }

        public void RemoveAllData()
        {
            // Tables is filled by the constructor, so this guard only matters if the field is set
            // to null elsewhere.
            if (tables == null) return;
            foreach (YdfTable table in tables)
            {
                table.RemoveAllData();
            }
        }

    }
}
