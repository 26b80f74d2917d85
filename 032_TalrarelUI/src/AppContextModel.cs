/*
 * Holds the application-wide state the UI binds to: the open device connection or file, the busy
 * indicator and its message, ribbon enablement, and flags derived from the connected device.
 * Connect builds a Connection, may offer to format the recorder after a recorder error, then sets
 * IsRecorderFull from memory and file counts. Disconnect disposes the Connection. Setting
 * Connection or FilePath rewrites OpenFileOrConnectionDescription, and IsBusy drives
 * IsRibbonDisabled. Long operations are wrapped in SetBusy and ClearBusy with try/finally, so the
 * busy state is cleared even when the call throws.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;

namespace Talrarel.UI
{
    /// <summary>
    /// The singleton lifestyle means every consumer that resolves this model from the container
    /// shares one instance and one state.
    /// </summary>
    [Component(Lifestyle.Singleton)]
    public class AppContextModel : ModelBase
    {
        #region Fields

        /// <summary>
        /// This is the starting text, so BusyMessage is not empty before the first SetBusy call.
        /// </summary>
        private string _busyMessage = Lang.BusyMessage_Communicating;
        private IControlModel _activeViewModel;
        private Connection _connection;
        private string _filePath;
        private string _openFileOrConnectionDescription;
        private bool _isServiceModeEnabled;
        private bool _isBusy;
        private bool _isRibbonDisabled;
        /// <summary>
        /// This flag is read only through its getter, and changing it raises no property-changed
        /// notification.
        /// </summary>
        private bool _isInitializeSiteMemory;
        private bool _isConnected;
        private bool _isIqBoxHas4To20mA;
        /// <summary>
        /// The constructor sets this to true. It is passed into every new Connection, Connect
        /// recomputes it after connecting, and Disconnect resets it to false.
        /// </summary>
        private bool _isRecorderFull;

        #endregion

        #region Construction

        public AppContextModel()
        {
            // VerifyAccess throws InvalidOperationException when called off the dispatcher's
            // thread, so the model must be constructed on the UI thread.
            Globals.GlobalConstants.Dispatcher.VerifyAccess();
            // This default stays in effect until Connect evaluates the device memory, and it is
            // what the first Connection receives.
            IsRecorderFull = true;
        }

        #endregion

        #region AppContextModel Members

        #region Model
        /// <summary>
        /// The setter is private, so only Connect and Disconnect replace the connection, and every
        /// replacement refreshes the description, IsConnected and IsIqBoxHas4To20mA.
        /// </summary>
        public Connection Connection
        {
            get { return _connection; }
            private set
            {
                if (_connection == value) return;
                _connection = value;
                NotifyPropertyChanged("Connection");
                ChangeConnectionDescription();
                IsConnected = null != _connection;
                // The flag is reset first, so a null connection, or one without device info or
                // configuration, reports false.
                IsIqBoxHas4To20mA = false;
                if (_connection != null && _connection.DeviceInfo != null && _connection.DeviceInfo.DeviceConfiguration != null)
                {
                    // This is true only when the configuration reports an IQ box and that box has
                    // 4-20 mA output.
                    IsIqBoxHas4To20mA = _connection.DeviceInfo.DeviceConfiguration.IsIqBoxPresent && _connection.DeviceInfo.DeviceConfiguration.IsIqBoxHas4To20;
                }                
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;
                NotifyPropertyChanged("IsConnected");
            }
        }

        public bool IsIqBoxHas4To20mA
        {
            get { return _isIqBoxHas4To20mA; }
            set
            {
                if (_isIqBoxHas4To20mA == value) return;
                _isIqBoxHas4To20mA = value;
                NotifyPropertyChanged("IsIqBoxHas4To20mA");
            }
        }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath == value) return;
                _filePath = value;
                NotifyPropertyChanged("FilePath");
                // The description mirrors the path and becomes null when the file closes. Because
                // the Connection setter also writes the description, whichever of the two is set
                // last wins.
                OpenFileOrConnectionDescription = (_filePath);
            }
        }
        public IControlModel ActiveViewModel
        {
            get { return _activeViewModel; }
            set
            {
                if (_activeViewModel == value) return;
                _activeViewModel = value;
                NotifyPropertyChanged("ActiveViewModel");
            }
        }

        public bool IsServiceModeEnabled
        {
            get  {  return _isServiceModeEnabled; }
            set
            {
                if (_isServiceModeEnabled == value) return;
                _isServiceModeEnabled = value;
                NotifyPropertyChanged("IsServiceModeEnabled");
            }
        }
        #endregion Model

        #region View
        public string BusyMessage
        {
            get { return _busyMessage; }
            set
            {
                if (_busyMessage == value) return;
                _busyMessage = value;
                NotifyPropertyChanged("BusyMessage");
            }
        }
        /// <summary>
        /// Setting this also sets IsRibbonDisabled to the same value, so the ribbon is disabled
        /// exactly while busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                NotifyPropertyChanged("IsBusy");
                IsRibbonDisabled = _isBusy;
                if (_isBusy)
                {
                    // Sometimes when this property is changed the UI doesn't finish updating the view. So just queue up 
                    // a no-op action twice and sleep a little to finish off the rendering.
                    Globals.GlobalConstants.Dispatcher.Invoke(DispatcherPriority.Loaded, ((NoArgDelegate)(() => {})));
                    // A Loaded-priority Invoke runs only after pending higher-priority dispatcher
                    // work such as rendering. This sleep blocks the calling thread for 100 ms
                    // every time busy switches on.
                    System.Threading.Thread.Sleep(100);
                    Globals.GlobalConstants.Dispatcher.Invoke(DispatcherPriority.Loaded, ((NoArgDelegate)(()=>{})));
                }
                
            }
        }

        public bool IsRibbonDisabled
        {
            get { return _isRibbonDisabled; }
            set
            {
                if (_isRibbonDisabled == value) return;
                _isRibbonDisabled = value;

                NotifyPropertyChanged("IsRibbonDisabled");
            }
        }
        public bool IsRecorderFull
        {
            get { return _isRecorderFull; }
            set
            {
                if (_isRecorderFull == value) return;
                _isRecorderFull = value;
                NotifyPropertyChanged("IsRecorderFull");
            }
        }
        public bool IsInitializeSiteMemory
        {
            get { return _isInitializeSiteMemory; }
            set
            {
                if (_isInitializeSiteMemory == value) return;
                _isInitializeSiteMemory = value;
            }
        }
        #endregion View

        /// <summary>
        /// The message is set before IsBusy, so bound views already hold the new text when the
        /// indicator appears. Calling it while already busy only updates the text.
        /// </summary>
        public void SetBusy(string busyMessage)
        {
            BusyMessage = busyMessage;
            IsBusy = true;
        }
        /// <summary>
        /// The message is emptied rather than restored to its initial communicating text.
        /// </summary>
        public void ClearBusy()
        {
            IsBusy = false;
            BusyMessage = "";
        }

        public string OpenFileOrConnectionDescription
        {
            get { return _openFileOrConnectionDescription; }
            set
            {
                if (_openFileOrConnectionDescription == value) return;
                _openFileOrConnectionDescription = value;
                NotifyPropertyChanged("OpenFileOrConnectionDescription");
            }
        }

        /// <summary>
        /// This is the progress callback for Connection.FormatMemory. It returns false for every
        /// report type, and UiUtilities.DoEvents runs after each report even if SetBusy throws.
        /// </summary>
        public bool FormatRecorderReportProgressAndCheckAbort(OperationStatusHandler operationStatusHandler, OperationStatusHandlerReportType reportType)
        {
            try
            {
                switch (reportType)
                {
                    case OperationStatusHandlerReportType.ReportProgress:
                    case OperationStatusHandlerReportType.ReportStatus:
                        // The percentage is formatted with the current culture and two decimals,
                        // so 37.5 appears as "(37.50%)" or "(37,50%)" depending on the locale.
                        SetBusy(Lang.Common_FormatRecorder + " (" + operationStatusHandler.ReportedProgressPercent.ToString("F2", System.Globalization.NumberFormatInfo.CurrentInfo) + "%)");
                        break;
                    default:
                        break;
                }
                return false;
            }
            finally
            {
                UiUtilities.DoEvents();
            }
        }
		
        /// <summary>
        /// When connectionInfo is null, no connection is made, but the recorder-full check still
        /// runs against any existing Connection, and IsInitializeSiteMemory becomes true anyway.
        /// </summary>
        public void Connect(ConnectionInfo connectionInfo, bool detectSystemInYBoot)
        {
            SetBusy(Lang.BusyMessage_Communicating);
            try
            {
                if (connectionInfo != null)
                {
                   
                    // IsRecorderFull is the value from before this connect: true after
                    // construction and false after Disconnect.
                    Connection = new Connection(AppSettings.DownloadedFilesFolder, connectionInfo, AppSettings.ConnectionMaxBaudRate, detectSystemInYBoot, IsRecorderFull);
                    // The format offer needs a detected recorder error, an enabled recorder in the
                    // configuration, and a confirmation in each of three dialogs. Because &&
                    // short-circuits, answering No or Cancel stops the dialogs that follow.
                    if (Connection.IsRecorderErrorDetected &&
                        Connection.DeviceInfo != null &&
                        Connection.DeviceInfo.DeviceConfiguration != null &&
                        Connection.DeviceInfo.DeviceConfiguration.IsRecorderEnabled &&
                        MessageBoxResult.Yes == MessageBox.Show(Lang.Exceptions_RecorderErrorAskToFormatRecorder, Lang.Common_Error, MessageBoxButton.YesNo, MessageBoxImage.Error) &&
                        MessageBoxResult.OK == MessageBox.Show(Lang.WarningMessage_FirmwareUpgrade_LongFormat_Warning1, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question) &&
                        MessageBoxResult.OK == MessageBox.Show(Lang.WarningMessage_FirmwareUpgrade_LongFormat_Warning2, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OKCancel, MessageBoxImage.Question)
                        )
                        {
                            OperationStatusHandler operationStatusHandler = new OperationStatusHandler(FormatRecorderReportProgressAndCheckAbort);
                            SetBusy(Lang.Common_FormatRecorder);
                            bool success = Connection.FormatMemory(operationStatusHandler);
                            // The outer finally calls ClearBusy again, which is harmless because
                            // the setters ignore unchanged values.
                            ClearBusy();
                            if (success)
                            {
                                MessageBox.Show(Lang.Common_Status_FinishedSuccessfully, Lang.Common_FormatRecorder, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                MessageBox.Show(operationStatusHandler.FirstReportedError, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            //close and reopen the port so that the system resets the port's timeout.
                            Connection.Dispose();
                            // Assigning through the setter again refreshes the description and the
                            // device flags for the reopened port.
                            Connection = new Connection(AppSettings.DownloadedFilesFolder, connectionInfo, AppSettings.ConnectionMaxBaudRate, detectSystemInYBoot, IsRecorderFull);
                        }

                }
                // The recorder counts as full when free memory is below 0.10 or there are more
                // than 1000 new files. For example, 0.08 gives full, 0.5 with 1200 files gives
                // full, and 0.5 with exactly 1000 files gives not full.
                if (Connection != null && Connection.DeviceInfo != null && (Connection.DeviceInfo.FreeMemoryPercent < 0.10 || Connection.DeviceInfo.NewFiles.Count > 1000))
                {                             
                    IsRecorderFull = true;      
                }
                else
                {
                    IsRecorderFull = false;
                }
                IsInitializeSiteMemory = true;
            }
            finally
            {
                ClearBusy();
            }
        }

        /// <summary>
        /// Both flags are reset even when nothing is connected. Setting Connection to null clears
        /// IsConnected, the IQ box flag and the description.
        /// </summary>
        public void Disconnect()
        {
            IsInitializeSiteMemory = false;
            IsRecorderFull = false;
            if (Connection == null) return;
            Connection.Dispose();
            Connection = null;
        }

        /// <summary>
        /// This throws while a connection or another file is open, so callers must Disconnect or
        /// CloseFile first.
        /// </summary>
        public void OpenFile(string filePath)
        {
            if (Connection != null || FilePath != null) throw new InvalidOperationException();
            FilePath = (filePath);
        }

        public void CloseFile()
        {
            if (FilePath == null) return;
            FilePath = (null);
        }

        /// <summary>
        /// This requires an open Connection. Busy is cleared whether StartDaq returns or throws.
        /// </summary>
        public bool StartDaq(OperationStatusHandler statusHandler)
        {
            SetBusy(Lang.BusyMessage_Startingthesystem);
            try
            {
                return Connection.StartDaq(statusHandler);
            }
            finally
            {
                ClearBusy();
            }
        }

        /// <summary>
        /// Like StartDaq, this needs an open Connection and shows its own busy message only for the
        /// duration of the call.
        /// </summary>
        public void StopDaq()
        {
            SetBusy(Lang.BusyMessage_Stoppingthesystem);
            try
            {
                Connection.StopDaq();
            }
            finally
            {
                ClearBusy();
            }
        }

        /// <summary>
        /// For example, serial number "A1" on COM port 3 at 115200 baud gives "A1 (COM3,115200
        /// baud)", and a null connection gives null.
        /// </summary>
        public void ChangeConnectionDescription()
        {
            OpenFileOrConnectionDescription = (_connection == null)? null: _connection.ConnectionInfo.SerialNumber + " (COM" + _connection.ConnectionInfo.ComportNumber + "," + _connection.ComPort.BaudRate + " baud)";
        }

        #endregion

        #region Delegates

        /// <summary>
        /// The empty lambdas are cast to this type because Dispatcher.Invoke takes a Delegate, and
        /// a lambda cannot convert to the abstract Delegate type directly.
        /// </summary>
        private delegate void NoArgDelegate(); 

        #endregion
    }
}
