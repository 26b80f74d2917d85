/*
 * Presents a FlowTracker1 import exactly as stored, without recalculation, through
 * IDataFileCompleteReader. Both constructors hand their inputs to the base class and then call
 * FillDataFile with the UTC offset. As a result, DataFile and the point-measurement dictionary are
 * filled before any getter can run.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Handheld;
using TalteVan.Globals;
using TalteVan.Localization;

using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    public class Ft1ImportAsIs : Ft1Import, IDataFileCompleteReader
    {
        public Ft1ImportAsIs(string wadFileName, double utcOffsetHours)
            : base(wadFileName)
        {
            FillDataFile(utcOffsetHours);
        }

        public Ft1ImportAsIs(DisReader dis, SumReader sum, CtlReader ctl, DatReader dat, double utcOffsetHours)
            : base(dis, sum, ctl, dat)
        {
            FillDataFile(utcOffsetHours);
        }

        /* INTERFACE IDataFileCompleteReader */
        public DataFile GetDataFile()
        {
            return DataFile;
        }

        public PointMeasurementDetails GetPointMeasurementDetails(PointMeasurement pointMeasurement)
        {
            PointMeasurementDetails result;
            // Lookup is by the measurement's Id; an Id missing from the dictionary throws
            // IOException instead of returning null.
            if (PointMeasurementDetailsDictionary.TryGetValue(pointMeasurement.Id, out result))
                return result;
            throw new System.IO.IOException();
        }

        public BeamCheck GetBeamCheck(BeamCheckSummary beamCheckSummary)
        {
            return null; //Ft1 probe does not support Beam Check
        }

        public bool CheckHandheldSignatureIsValid()
        {
            // No handheld signature is checked for these imports, so this always reports false.
            return false;
        }
    }
}
