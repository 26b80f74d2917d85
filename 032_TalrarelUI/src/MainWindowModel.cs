namespace Talrarel.UI {
    using System.Globalization;
    using Talrarel.BusinessLogic.Devices;
    using Talrarel.Framework.Ioc;
    using Talrarel.Framework.UI;

    /// <summary>
    /// The view model of the main window: the application context and the progress report used by
    /// the instrument operations the main window starts.
    /// </summary>
    [Component(Lifestyle.Singleton)]
    public class MainWindowModel : ControlModelBase {
        private string _progressBaseMessage;
        private string _lastProgressMessage;

        public MainWindowModel(IResolver resolver, AppContextModel appContext)
            : base(resolver) {
            AppContext = appContext;
        }

        public AppContextModel AppContext { get; private set; }

        /// <summary>
        /// Shows the reported progress after the current busy message and keeps the window
        /// responsive. Operations started here are not aborted from the user interface.
        /// </summary>
        public bool ReportProgressAndCheckAbort(OperationStatusHandler operationStatusHandler, OperationStatusHandlerReportType reportType) {
            if(reportType == OperationStatusHandlerReportType.ReportProgress) {
                if(AppContext.BusyMessage != _lastProgressMessage) {
                    _progressBaseMessage = AppContext.BusyMessage;
                }
                _lastProgressMessage = _progressBaseMessage + " (" + operationStatusHandler.ReportedProgressPercent.ToString("F2", NumberFormatInfo.CurrentInfo) + "%)";
                AppContext.SetBusy(_lastProgressMessage);
            }
            UiUtilities.DoEvents();
            return false;
        }
    }
}
