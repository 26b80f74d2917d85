namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Reads a data file together with the detail records that its summaries refer to.
    /// </summary>
    public interface IDataFileCompleteReader
    {
        /// <summary>
        /// Get a fully loaded data file from the place where the
        /// reader is writing.
        /// </summary>
        /// <returns>The fully loaded data file.</returns>
        DataFile GetDataFile();

        /// <summary>
        /// Get the summarized point measurement details, useful for
        /// explaining how a complete measurement maps to the
        /// each sub-measurement.
        /// </summary>
        PointMeasurementDetails GetPointMeasurementDetails(PointMeasurement pointMeasurement);


        /// <summary>
        /// Get the actual beam check using the beam check summary as an
        /// input.
        /// </summary>
        BeamCheck GetBeamCheck(BeamCheckSummary beamCheckSummary);


        /// <summary>
        /// Check to see if the signature matches for the handheld file
        /// </summary>
        bool CheckHandheldSignatureIsValid();

    }
}
