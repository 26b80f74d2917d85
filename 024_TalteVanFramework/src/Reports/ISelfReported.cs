namespace TalteVan.Framework.Reports {
    /// <summary>
    /// Interface for deriving items that self report their own reports builds
    /// </summary>
    public interface ISelfReported {
        /// <summary>
        /// Returns a <see cref="Report"/> built in the <see cref="ReportFormat"/> requested
        /// </summary>
        /// <param name="reportFormat">ReportFormat</param>
        Report GetReport(ReportFormat reportFormat);
    }
}
