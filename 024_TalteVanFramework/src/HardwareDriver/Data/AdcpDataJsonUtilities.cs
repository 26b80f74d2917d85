/*
 * Shared string constants that name record types and records, so code that writes these records
 * and code that reads them use one spelling.
 */
namespace TalteVan.Framework.HardwareDriver.Data
{
    public static class AdcpDataJsonUtilities
    {
        public const string InstrumentRawSessionInformationRecordType = "InstrumentRawSessionConfiguration";
        public const string RiverSampleRecordType = "RiverSample";
        public const string InstrumentMatrixFromRivrFileRecordName = "InstrumentMatrixFromRivrFile";
        public const string BeamSetFrequenciesFromRivrFileRecordName = "BeamSetFrequenciesFromRivrFile";
    }
}
