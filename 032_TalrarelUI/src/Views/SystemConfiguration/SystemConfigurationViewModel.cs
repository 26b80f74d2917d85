/*
 * Holds the configuration state shared by the view and its editors. DeviceInfoSnapshot is built
 * from a configuration file when AppContext.FilePath is set, and read from the live connection
 * otherwise. Every new snapshot is pushed into the status display model. SaveChanges follows the
 * same file or device split and then refreshes. Busy state and operation progress are notifying
 * properties the view binds to, with ReportProgressAndCheckAbort as the progress callback for long
 * device operations. The constructor subscribes to settings and AppContext changes, and Dispose
 * unsubscribes once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.UserControls.SystemStatusDisplay;
using Talrarel.UI.Views.SystemConfiguration.Editors;

namespace Talrarel.UI.Views.SystemConfiguration
{
    public sealed class SystemConfigurationViewModel : ControlModelBase, IDisposable, ISystemConfigurationEditorViewModel
    {
        /// <summary>
        /// Follows AppSettings.SystemConfigurationBackground, reapplied whenever the settings raise
        /// SettingsUpdated.
        /// </summary>
        private SystemConfigurationViewBackground _systemConfigurationViewBackground;

        private DeviceInfoSnapshot _deviceInfoSnapshot;

        private bool _isBusy;
        private string _busyMessage;
        private double _operationProgressPercentage;

        /// <summary>
        /// Recomputed at the end of each refresh that has a snapshot.
        /// </summary>
        private bool _isRecordSubsampleProfilesVisible;

        public SystemConfigurationViewModel(IResolver resolver)
            : base(resolver)
        {
            _systemConfigurationViewBackground = AppSettings.SystemConfigurationBackground;

            // AppContext
            AppContext = Resolver.Resolve<AppContextModel>();

            // SystemStatusDisplayControlModel
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            SystemStatusDisplayControlModel = new SystemStatusDisplayControlModel(Resolver, false,
                                                                                  AppContext.FilePath != null,
                                                                                  AppContext.FilePath == null,
                                                                                  false,
                                                                                  false,
                                                                                  AppContext.FilePath == null);
            // ReSharper restore ConditionIsAlwaysTrueOrFalse

            RefreshDeviceInfoSnapshot(false);

            // Event Subscriptions
            AppSettings.SettingsUpdated += AppSettingsUpdated;
            // These handlers are attached only after the initial refresh returns. If that refresh
            // throws, construction fails with no handler attached.
            AppContext.PropertyChanged += AppContextPropertyChanged;
        }

        #region Properties

        public AppContextModel AppContext { get; private set; }

        public SystemStatusDisplayControlModel SystemStatusDisplayControlModel { get; private set; }

        public DeviceInfoSnapshot DeviceInfoSnapshot
        {
            get { return _deviceInfoSnapshot; }
            set
            {
                // Only a different instance counts as a change. Reassigning the same object raises
                // no notification and leaves the status display as it is.
                if (ReferenceEquals(_deviceInfoSnapshot, value))
                {
                    return;
                }

                _deviceInfoSnapshot = value;
                NotifyPropertyChanged("DeviceInfoSnapshot");

                // Keeps the status display on the same snapshot as this model.
                SystemStatusDisplayControlModel.DeviceInfoSnapshot = DeviceInfoSnapshot;

            }
        }

        public SystemConfigurationViewBackground SystemConfigurationViewBackground
        {
            get
            {
                return _systemConfigurationViewBackground;
            }
            set
            {
                if (_systemConfigurationViewBackground == value)
                {
                    return;
                }

                _systemConfigurationViewBackground = value;
                NotifyPropertyChanged("SystemConfigurationViewBackground");
            }
        }

        #endregion

        /// <summary>
        /// In file mode the snapshot has false flags, zero counters, an empty file list and a
        /// configuration loaded from the file path. Otherwise it comes from the connection, and the
        /// busy indicator shows during the query.
        /// </summary>
        public void RefreshDeviceInfoSnapshot(bool skipRefresh)
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (AppContext.FilePath != null)
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
            {
                DeviceInfoSnapshot = new DeviceInfoSnapshot(false, false, false, 0, 0, 0, 0, default(InstrumentBoardVersion), new List<DeviceFileInfo>(),
                                                            new DeviceConfiguration(AppContext.FilePath));
            }
            else
            {
            AppContext.SetBusy(Lang.BusyMessage_Communicating);

            try
            {
                    if (AppContext.Connection.DeviceInfo != null)
                    {
                        // When skipRefresh is true or the recorder is full, the connection's
                        // current DeviceInfo is reused without querying the device.
                        if (!skipRefresh && !AppContext.IsRecorderFull)
                        {
                            AppContext.Connection.RefreshDeviceInfoSnapshot();
                        }
                        DeviceInfoSnapshot = AppContext.Connection.DeviceInfo;
                    }
                    else
                    {
                        // The early return skips the visibility calculation below, which would
                        // dereference the null snapshot.
                        DeviceInfoSnapshot = null;
                        AppContext.ClearBusy();
                        return;
                    }
            }
            // If the refresh fails assume the connection is lost
            catch (Exception)
            {
                // Any failure clears the snapshot and is rethrown as a
                // NonfatalApplicationException, which the view's wrapper passes to the shared
                // handler.
                DeviceInfoSnapshot = null;
                AppContext.ClearBusy();
                throw new NonfatalApplicationException(Lang.Exceptions_RecorderError);
            }

            finally
            {
                AppContext.ClearBusy();
            }
            }

            // Visible when service mode is on, the elite option is enabled, or the stored value
            // differs from its default. For example, with neither mode on and the value equal to
            // the default, the option is hidden.
            IsRecordSubsampleProfilesVisible = AppContext.IsServiceModeEnabled ||
                                               DeviceInfoSnapshot.DeviceConfiguration.IsEliteOptionEnabled ||
                                               DeviceInfoSnapshot.DeviceConfiguration.RecordSubsampleProfiles !=
                                               DeviceInfoSnapshot.DeviceConfiguration.RecordSubsampleProfilesDefaultValue;
        }

        #region Busy

        public string BusyMessage
        {
            get { return _busyMessage; }
            set
            {
                if (_busyMessage == value)
                {
                    return;
                }
                _busyMessage = value;
                NotifyPropertyChanged("BusyMessage");
            }
        }

        /// <summary>
        /// Only SetBusy and ClearBusy change this. The view reads it to refuse closing
        /// mid-operation.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                NotifyPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Written by ReportProgressAndCheckAbort during long device operations.
        /// </summary>
        public double OperationProgressPercentage
        {
            get { return _operationProgressPercentage; }
            set
            {
                if (_operationProgressPercentage == value)
                {
                    return;
                }
                _operationProgressPercentage = value;
                NotifyPropertyChanged("OperationProgressPercentage");
            }
        }

        #endregion

        public bool IsRecordSubsampleProfilesVisible
        {
            get { return _isRecordSubsampleProfilesVisible; }
            private set
            {
                if (_isRecordSubsampleProfilesVisible == value)
                {
                    return;
                }
                _isRecordSubsampleProfilesVisible = value;
                NotifyPropertyChanged("IsRecordSubsampleProfilesVisible");
            }
        }

        /// <summary>
        /// File mode writes the configuration to the file. Device mode switches to the original
        /// baud rate, uploads the configuration, and switches back to 9600 baud. Busy state is
        /// cleared in the finally.
        /// </summary>
        public void SaveChanges()
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (AppContext.FilePath != null)
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
            {
                DeviceInfoSnapshot.DeviceConfiguration.SaveToFile(AppContext.FilePath);
            }
            else
            {
            // show busy ui
            AppContext.SetBusy(Lang.BusyMessage_Communicating);

            try
            {
                if (AppContext.Connection.ChangeBaudRateToOriginalBaudRate())
                {
                    AppContext.ChangeConnectionDescription();
                }

                AppContext.Connection.UpdateDeviceConfiguration();

                if (AppContext.Connection.ChangeBaudRateTo9600())
                {
                    AppContext.ChangeConnectionDescription();
                }
            }
            finally
            {
                AppContext.ClearBusy();
            }
            }

            // Both branches end with a refresh, so DeviceInfoSnapshot reflects what was just
            // saved.
            RefreshDeviceInfoSnapshot(false);
        }

        #region Helper Methods

        private void AppSettingsUpdated(object sender, EventArgs e)
        {
            SystemConfigurationViewBackground = AppSettings.SystemConfigurationBackground;
        }

        private void AppContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsServiceModeEnabled":
                    // Service mode feeds IsRecordSubsampleProfilesVisible, so a change triggers a
                    // full refresh. In device mode that refresh queries the recorder.
                    RefreshDeviceInfoSnapshot(false);
                    break;
            }
        }

        /// <summary>
        /// The callback copies the handler's percentage for progress and status reports and ignores
        /// other report types. It pumps UI events in the finally so bindings repaint during the
        /// synchronous operation. It returns false on every call.
        /// </summary>
        public bool ReportProgressAndCheckAbort(OperationStatusHandler operationStatusHandler, OperationStatusHandlerReportType reportType)
        {
            bool result;

            try
            {
                switch (reportType)
                {
                    case OperationStatusHandlerReportType.ReportProgress:
                    case OperationStatusHandlerReportType.ReportStatus:
                        OperationProgressPercentage = operationStatusHandler.ReportedProgressPercent;
                        break;
                }

                result = false;
            }
            finally
            {
                UiUtilities.DoEvents();
            }

            return result;
        }


        #region Busy Indicator

        /// <summary>
        /// The message is set before the flag, and ClearBusy reverses that order.
        /// </summary>
        public void SetBusy(string busyMessage)
        {
            BusyMessage = busyMessage;
            IsBusy = true;
        }

        public void ClearBusy()
        {
            IsBusy = false;
            BusyMessage = "";
        }

        #endregion



        #endregion


        #region IDisposable

        private bool _disposed;

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. Only the event handlers are
        /// detached, and AppContext itself is left alone.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            AppSettings.SettingsUpdated -= AppSettingsUpdated;
            AppContext.PropertyChanged -= AppContextPropertyChanged;
        }

        #endregion
    }
}
