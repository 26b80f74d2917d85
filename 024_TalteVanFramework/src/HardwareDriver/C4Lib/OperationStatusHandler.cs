/*
 * Bridges C4 library status calls to a single callback supplied by the caller. Each report first
 * updates ReportedStatusMessage or ReportedProgressPercent and then invokes the callback with the
 * handler and a report type, so the callback reads the new value from the handler. Library errors
 * arrive through the ErrorHandler delegate and are turned into status messages with the code
 * appended. Abort signals an auto-reset event exposed as AbortEvent.
 */
using System;
using System.Globalization;
using System.Threading;
using CALDAREX;

namespace TalteVan.Framework.HardwareDriver.C4Lib
{
    #region OperationStatusHandler
    public class OperationStatusHandler : IStatusHandler
    {
        #region Private Data Members
        private readonly Action<OperationStatusHandler, OperationStatusHandlerReportType> _reportProgressCallBack;
        #endregion

        #region Constructors
        public OperationStatusHandler(Action<OperationStatusHandler, OperationStatusHandlerReportType> reportProgressCallBack)
        {
            this._reportProgressCallBack = reportProgressCallBack;
            // Routes library error info into Error, so errors reach the callback as status
            // reports.
            this._errorHandler = errorInfo =>
            {
                Error(errorInfo.ErrorCode, errorInfo.ErrorMessage);
            };
        }

        /// <summary>
        /// Auto-reset: one successful wait on AbortEvent consumes the signal, so a later waiter
        /// sees it only after another Abort.
        /// </summary>
        private readonly EventWaitHandle _abortEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        #endregion

        #region Public Methods

        public Double ReportedProgressPercent { get; private set; }

        public String ReportedStatusMessage { get; private set; }

        public void StartOperation(String name)
        {
            this.ReportedStatusMessage = name;
            this._reportProgressCallBack(this, OperationStatusHandlerReportType.ReportStatus);
        }

        public void Progress(int current, int total)
        {
            // Example: 25 of 200 gives 12.5. A total of 0 gives 0 instead of dividing by zero, and
            // current above total gives more than 100.
            this.ReportedProgressPercent = (total == 0) ? 0 : ((double)current / (double)total) * 100;
            this._reportProgressCallBack(this, OperationStatusHandlerReportType.ReportProgress);
        }

        public void Done(bool success)
        {
            // Reports 100 percent and the message Done whatever success is, and sends only a
            // progress report type.
            this.ReportedProgressPercent = 100;
            this.ReportedStatusMessage = "Done";
            this._reportProgressCallBack(this, OperationStatusHandlerReportType.ReportProgress);
        }
        public void StatusMessage(String message)
        {
            this.ReportedStatusMessage = message;
            this._reportProgressCallBack(this, OperationStatusHandlerReportType.ReportStatus);
        }

        public WaitHandle AbortEvent => _abortEvent;

        public void Abort() => this._abortEvent.Set();

        private readonly ErrorHandler _errorHandler;
        /// <summary>
        /// Explicit interface member returning the delegate built in the constructor.
        /// </summary>
        ErrorHandler IStatusHandler.ErrorHandler => this._errorHandler;

        public void Error(uint code, String message)
        {
            // Example: code 7 with message Timeout gives "Timeout(7)", with no space before the
            // parenthesis and the code formatted invariantly.
            StatusMessage(message + "(" + code.ToString(NumberFormatInfo.InvariantInfo) + ")");
        }
        #endregion
    }
    #endregion
}
