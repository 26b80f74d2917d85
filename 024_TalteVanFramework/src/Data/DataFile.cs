/*
 * Holds one data file: its properties, configuration, handheld info, stations, calculations, beam
 * checks and air pressure readings, plus supplemental data records in Discharge mode only. It
 * converts to and from a PropertyBag. Loading first checks the stored serialization format and
 * rejects a foreign name or a newer version. It then reads each part and runs VerifyData.
 * Serialize runs VerifyData before writing, so time-ordering errors raise PersistenceException on
 * both load and save. The Add methods insert records at their time-sorted position, which keeps
 * the ordering that VerifyData checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Framework.Handheld;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
    public class DataFile : IPropertyBagSerializable
    {
        #region Serialization

        /// <summary>
        /// Identifies the file format. The loading constructor compares a stored format's Name and
        /// Version against this instance.
        /// </summary>
        public static readonly SerializationFormat SerializationFormat = new SerializationFormat("FT2", 1, 2);

        #endregion

        #region Private Data

        /// <summary>
        /// Backing field for HandheldInfo, so that the setter can reject null.
        /// </summary>
        private HandheldInfo _handheldInfo;

        #endregion

        #region Constructors

        public DataFile(DataFileProperties properties, DataCollectionConfiguration configuration)
        {
            Properties = properties;
            Configuration = configuration;
            HandheldInfo = HandheldInfo.Undefined;
            Stations = new List<Station>();
            Calculations = new DataFileCalculations();
            // Outside Discharge mode SupplementalData stays null. AddSupplementalDataRecord may
            // therefore only be called on Discharge-mode files.
            if (Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                SupplementalData = new List<SupplementalDataRecord>();
            }
            BeamChecks = new List<BeamCheckSummary>();
            AirPressureMeasurements = new List<PressureReading>();
        }

        public DataFile(PropertyBag propertyBag)
        {
            var format = propertyBag.GetSerializable("SerializationFormat", SerializationFormat.Deserialize);
            // Files of the same or an older version load. A newer version or a different format
            // name throws IOException before any other field is read.
            if (format.Name != SerializationFormat.Name || format.Version > SerializationFormat.Version)
            {
                throw new IOException("Unsupported format");
            }

            Properties = propertyBag.GetSerializable("Properties", DataFileProperties.Deserialize);
            HandheldInfo = propertyBag.GetSerializable("HandheldInfo", HandheldInfo.Deserialize, null);
            Configuration = new DataCollectionConfiguration(propertyBag.GetPropertyBag("Configuration"));
            Stations = new List<Station>(propertyBag.GetPropertyBagList("Stations").Select(Station.Deserialize));
            Calculations = propertyBag.GetSerializable("Calculations", DataFileCalculations.Deserialize);
            if (Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                SupplementalData = new List<SupplementalDataRecord>(propertyBag.GetPropertyBagList("SupplementalData").Select(SupplementalDataRecord.Deserialize));
            }
            BeamChecks = new List<BeamCheckSummary>(propertyBag.GetPropertyBagList("BeamChecks").Select(BeamCheckSummary.Deserialize));
            // Bags without an AirPressureMeasurements entry still load, and get an empty list.
            AirPressureMeasurements = new List<PressureReading>(propertyBag.Contains("AirPressureMeasurements")
                ? propertyBag.GetPropertyBagList("AirPressureMeasurements").Select(PressureReading.Deserialize)
                : new PressureReading[0]);

            // Out-of-order stations, supplemental data or air pressure readings make loading fail
            // with PersistenceException.
            VerifyData();
        }

        #endregion

        #region Properties

        public DataFileProperties Properties { get; private set; }

        public DataCollectionConfiguration Configuration { get; private set; }

        public HandheldInfo HandheldInfo
        {
            get { return _handheldInfo; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException();
                }
                _handheldInfo = value;
            }
        }

        public List<Station> Stations { get; private set; }

        [PropertyBagOptionalSerialization]
        public List<SupplementalDataRecord> SupplementalData { get; private set; }

        public DataFileCalculations Calculations { get; private set; }

        public List<BeamCheckSummary> BeamChecks { get; private set; }

        public List<PressureReading> AirPressureMeasurements { get; private set; }
        
        #endregion

        #region Methods

        /// <summary>
        /// Inserts at an index equal to the number of records with an earlier time, which keeps the
        /// list sorted ascending. For example, inserting time 3 into times 1, 3, 5 counts one
        /// earlier record and inserts at index 1, so it goes before the existing 3. This assumes
        /// the list is already sorted.
        /// </summary>
        public void AddSupplementalDataRecord(SupplementalDataRecord supplementalDataRecord)
        {
            SupplementalData.Insert(SupplementalData.Count(r => r.Time < supplementalDataRecord.Time), supplementalDataRecord);
        }

        public void AddAirPressureMeasurement(PressureReading airPressureMeasurement)
        {
            AirPressureMeasurements.Insert(AirPressureMeasurements.Count(r => r.Time < airPressureMeasurement.Time), airPressureMeasurement);
        }

        #endregion

        #region Serialization

        public PropertyBag Serialize()
        {
            // Verifying first means a file with out-of-order data is never written; the
            // PersistenceException propagates to the caller.
            VerifyData();

            var propertyBag = new PropertyBag();

            propertyBag.SetSerializable("SerializationFormat", SerializationFormat);
            propertyBag.SetSerializable("Properties", Properties);
            propertyBag.SetSerializable("HandheldInfo", HandheldInfo);
            propertyBag.SetSerializable("Configuration", Configuration);
            propertyBag.SetSerializableList("Stations", Stations);
            propertyBag.SetSerializable("Calculations", Calculations);
            // SupplementalData is written only in Discharge mode, which mirrors the loading
            // constructor.
            if (Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                propertyBag.SetSerializableList("SupplementalData", SupplementalData);
            }
            propertyBag.SetSerializableList("BeamChecks", BeamChecks);
            propertyBag.SetSerializableList("AirPressureMeasurements", AirPressureMeasurements);

            return propertyBag;
        }

        private void VerifyData()
        {
            bool result;
            
            // All ordering checks apply only to files computed with the FlowTracker2 calculations
            // engine. Other files pass without checks.
            if (Properties.CalculationsEngine != CalculationsEngine.FlowTracker2)
            {
                return;
            }

            if (Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                result = DataFileHelper.VerifyDischargeStationsOrder(Stations);
                if (!result)
                {
                    throw new PersistenceException(Lang.SS_DataFile_Issues_StationsOutOfOrder);
                }
                for (int i = 1; i < SupplementalData.Count; i++)
                {
                    // Uses a strict less-than comparison, so consecutive records with equal times
                    // are accepted.
                    if (SupplementalData[i].Time < SupplementalData[i - 1].Time)
                    {
                        throw new PersistenceException(Lang.SS_DataFile_Issues_SupplementalDataOutOfOrder);
                    }
                }
            }

            for (int i = 1; i < AirPressureMeasurements.Count; i++)
            {
                if (AirPressureMeasurements[i].Time < AirPressureMeasurements[i - 1].Time)
                {
                    throw new PersistenceException(Lang.SS_DataFile_Issues_AirPressureDataOutOfOrder);
                }
            }

            foreach (var station in Stations)
            {
                // Each station is then checked by its own VerifyData, which runs after all the
                // file-level ordering checks.
                station.VerifyData();
            }
        }

        public static DataFile Deserialize(PropertyBag propertyBag)
        {
            return new DataFile(propertyBag);
        }

        #endregion

        #region Clone

        /// <summary>
        /// Properties, Configuration, Calculations, each Station and each supplemental record are
        /// copied with Clone. HandheldInfo is assigned directly, and BeamChecks and
        /// AirPressureMeasurements items are added to the new lists without calling Clone on them.
        /// </summary>
        public DataFile Clone()
        {
            var rv = new DataFile(Properties.Clone(), Configuration.Clone())
            {
                HandheldInfo = HandheldInfo,
                Calculations = Calculations.Clone()
            };
            rv.BeamChecks.AddRange(BeamChecks);
            rv.Stations.AddRange(Stations.Select(s => s.Clone()));
            rv.AirPressureMeasurements.AddRange(AirPressureMeasurements);

            if (SupplementalData != null)
            {
                rv.SupplementalData.AddRange(SupplementalData.Select(sd => sd.Clone()));
            }
            return rv;
        }

        #endregion
    }
}
