using System;

namespace TalteVan.Framework.HardwareDriver.C4Lib
{
    /// <summary>
    /// Type of operation status to be received.
    /// Sometime operations have more than one progress status, this enum allows
    /// distinguish between multiple events without adding more parameters to the handler.
    /// </summary>
    public enum OperationStatusHandlerReportType
    {
        /// <summary>
        /// Asks the handler whether the running operation should be aborted.
        /// </summary>
        CheckAbort,
        ReportProgress,
        ReportStatus
    }
}
