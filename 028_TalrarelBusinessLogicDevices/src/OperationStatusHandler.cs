/*
 * Collects what a long-running device operation reports through the status, abort and error
 * handler interfaces, and relays each report to one callback supplied by the owner. Each report
 * appends a timestamped StatusMessage or updates the progress percent. It then calls the callback
 * with this handler and a report type, so the owner can read the current state. Only CheckAbort
 * uses the callback's boolean result. An FPGA upgrade error flagged by Error also makes CheckAbort
 * request an abort until ClearFpgaError resets the flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Talrarel.Globals.Localization;
using Components3;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Stores reported information about an operation handled by status handler.
    /// Also stores reported parameters of the operation.
    /// </summary>
    public class OperationStatusHandler : IStatusHandler, IAbortHandler, IErrorHandler
    {
        private readonly Func<OperationStatusHandler, OperationStatusHandlerReportType, bool> _reportProgressAndCheckAbortCallback;

        #region Constructor
        public OperationStatusHandler(Func<OperationStatusHandler, OperationStatusHandlerReportType, bool> reportProgressAndCheckAbortCallback)
        {
            _reportProgressAndCheckAbortCallback = reportProgressAndCheckAbortCallback;
            ReportedMessages = new List<StatusMessage>();
        }
        #endregion Constructor

        #region Properties
        public double ReportedProgressPercent { get; private set; }
        public IList<StatusMessage> ReportedMessages { get; private set; }

        public string FirstReportedError
        {
            get
            {
                // Returns the text of the earliest error in report order, or null when only
                // non-error messages have been recorded.
                var errorMessage = ReportedMessages.FirstOrDefault(m => m.IsError);
                if (errorMessage != null)
                {
                    return errorMessage.Message;
                }

                return null;
            }
        }

        public bool IsInvalidPathErrorsOnly
        {
            get
            {
                //invalid path errors in upload can be ignored, IF there were some succesful uploads
                //during this operation. we check this with a dumb method (count "Invalid path" and compare to total errors)
                var allErrors = ReportedMessages.Where(m => m.IsError).ToList();
                if (allErrors.Count == 0)
                {
                    return false;
                }

                // The match is case-sensitive and may appear anywhere in the message; a single
                // error without it makes the property false.
                var invalidPathErrors = ReportedMessages.Where(m => m.IsError && m.Message.Contains("Invalid path:")).ToList();
                if (allErrors.Count == invalidPathErrors.Count)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        #region Private methods
        private void AddMessage(string message, bool isError)
        {
            ReportedMessages.Add(new StatusMessage(message, DateTime.Now, isError));
        }
        #endregion Private methods

        #region IStatusHandler Members

        public bool CheckAbort(UInt32 dwMilliseconds)
        {
            if (dwMilliseconds > 0)
            {
                Thread.Sleep((int)dwMilliseconds);
            }

            // Abort is requested when the owner's callback says so or after an FPGA upgrade error;
            // both are checked after the optional sleep.
            return _reportProgressAndCheckAbortCallback(this, OperationStatusHandlerReportType.CheckAbort) || FpgaUpgradeErrorOccurred;
        }

        public void Done(bool bSuccess)
        {
            AddMessage(string.Format(Lang.StatusMessage_Done, bSuccess), false);

            ReportedProgressPercent = 100;
            _reportProgressAndCheckAbortCallback(this, OperationStatusHandlerReportType.ReportStatus);
        }

        public IErrorHandler ErrorHandler
        {
            get { return this; }
        }

        public void Progress(int nCurProgress, int nTotal)
        {
            // The cast forces floating-point division: 3 of 12 gives 25, and a total of zero gives
            // 0 instead of dividing by zero.
            ReportedProgressPercent = (nTotal == 0) ? 0 : (double)nCurProgress / nTotal * 100;
            _reportProgressAndCheckAbortCallback(this, OperationStatusHandlerReportType.ReportProgress);
        }

        public void StartOperation(string szName)
        {
            AddMessage(Lang.StatusMessage_Startoperation + " " + szName, false);
            _reportProgressAndCheckAbortCallback(this, OperationStatusHandlerReportType.ReportStatus);
        }

        public void StatusMessage(string sText)
        {
            AddMessage(sText, false);
            _reportProgressAndCheckAbortCallback(this, OperationStatusHandlerReportType.ReportStatus);
        }

        #endregion

        #region IErrorHandler Members
        public bool FpgaUpgradeErrorOccurred { get; private set; }

        public void ClearFpgaError()
        {
            FpgaUpgradeErrorOccurred = false;
        }

        public void Error(UInt32 nCode, string szMessage)
        {
            // Only code 6 with "FPGA" anywhere in the text, in any letter case, sets the flag; all
            // other errors are just recorded.
            if (nCode == 6 && szMessage.IndexOf("FPGA", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                FpgaUpgradeErrorOccurred = true;
            }

            // Stored as an error message with the code appended in parentheses, formatted with
            // invariant digits.
            AddMessage(szMessage + " (" + nCode.ToString(NumberFormatInfo.InvariantInfo) + ")", true);
            _reportProgressAndCheckAbortCallback(this, OperationStatusHandlerReportType.ReportStatus);
        }
        #endregion
    }
}
