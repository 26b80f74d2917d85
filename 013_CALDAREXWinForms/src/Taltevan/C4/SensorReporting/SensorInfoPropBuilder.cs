using CALDAREX;
using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;
using CALDAREX.Yss;
using CALDAREX.WinForms.Diagnostics;

namespace Taltevan.C4.SensorReporting
{
    /// <summary>
    /// Builds the tables the object browser shows for sessions, sensor infos and structures: the
    /// instrument identity as a read-only node, then one node per configuration structure.
    /// </summary>
    internal static class SensorInfoPropBuilder
    {
        public static BrowsableAdapter DataSessionToPropTable(DataSession dataSession)
        {
            Collection info = InstrumentInfoTable(dataSession.InstrumentInfo);
            info.Add("FilePath", dataSession.FilePath ?? "");
            return Table("DataSession", info, dataSession.SensorConfiguration, false);
        }

        public static BrowsableAdapter SensorInfoToPropTable(YssSensorInfo sensorInfo)
        {
            Collection info = InstrumentInfoTable(InstrumentInfo.FromYcp(sensorInfo.SystemInfo, sensorInfo.updateTime));
            return Table("SensorInfo", info, sensorInfo.SensorConfiguration, false);
        }

        public static BrowsableAdapter SensorConfigurationToReadOnlyPropTable(PeldetroStructureList structures)
        {
            return Table("SensorConfiguration", null, structures, true);
        }

        public static BrowsableAdapter PeldetroStructureToPropTable(PeldetroValue value, string name, bool readOnly)
        {
            return new BrowsableAdapter(new BrowsableItem(name, value, readOnly));
        }

        public static BrowsableAdapter CollectionToPropTable(Collection collection, string name, bool readOnly)
        {
            return new BrowsableAdapter(new BrowsableItem(name, collection, readOnly));
        }

        static Collection InstrumentInfoTable(InstrumentInfo instrumentInfo)
        {
            var info = new Collection();
            if (instrumentInfo != null) {
                info.Add("InstrumentFamily", instrumentInfo.InstrumentFamily);
                info.Add("InstrumentType", instrumentInfo.InstrumentType);
                info.Add("InstrumentSubType", instrumentInfo.InstrumentSubType);
                info.Add("InstrumentFullName", instrumentInfo.InstrumentFullName);
                info.Add("InstrumentVersion", instrumentInfo.InstrumentVersion);
                info.Add("SerialNumber", instrumentInfo.SerialNumber);
                info.Add("StartTime", instrumentInfo.StartTime);
            }
            return info;
        }

        static BrowsableAdapter Table(string name, Collection info, PeldetroStructureList structures, bool readOnly)
        {
            return new BrowsableAdapter(new BrowsableItem(name, new StructureTable { info = info, structures = structures }, readOnly));
        }

        /// <summary>
        /// The info collection stays read-only, under a name no configuration structure takes (a
        /// recording's own "Info" structure shows beside it); the structures are edited in place
        /// through their own PeldetroValue nodes.
        /// </summary>
        class StructureTable : IBrowsable
        {
            internal Collection info;
            internal PeldetroStructureList structures;

            void IBrowsable.EnumChildren(BrowsableItem parent)
            {
                if (info != null)
                    parent.Node("InstrumentInfo", info, "", true);
                if (structures != null)
                    foreach (PeldetroValue structure in structures)
                        parent.Node(structure.StructTypeName, structure, "", false);
            }

            void IBrowsable.SetChildValue(PeldetroVariant index, PeldetroVariant value)
            {
                // only nodes are listed, and each node takes its own values
            }
        }
    }
}
