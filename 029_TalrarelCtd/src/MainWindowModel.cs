/*
 * Exposes the injected ribbon, view, device and data models to the main window and adds a few
 * state flags the window binds to. A file-update event stamps the time and starts a 500 ms
 * dispatcher timer, which keeps IsFileUpdateInProgress true for about a second after the most
 * recent update. A device-list event recomputes whether firmware-less devices exist and whether
 * one is busy, along with its progress. Both events are subscribed in the constructor and released
 * in Dispose.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Devices;
using Talrarel.Ctd.Ribbon.Charts;
using Talrarel.Ctd.Ribbon.Devices;
using Talrarel.Ctd.Ribbon.Filter;
using Talrarel.Ctd.Ribbon.Projects;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.UserControls.ErrorPopups;
using Talrarel.Ctd.Views.Data;
using Talrarel.Ctd.Views.Devices;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd
{
    public sealed class MainWindowModel : INotifyPropertyChanged, IDisposable
    {
        private bool _hasDevicesWithoutFirmware;
        private bool _isUpgradingDeviceWithoutFirmware;
        private int _upgradingDeviceWithoutFirmwareProgress;
        /// <summary>
        /// Starts far in the past so that IsFileUpdateInProgress is false until the first file
        /// update.
        /// </summary>
        private DateTime _timeOfLastFileUpdate = new DateTime(2000, 1, 1);
        /// <summary>
        /// Created on the first file update and reused afterwards; it only stops once the
        /// one-second window has passed.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// The two event subscriptions below make the managers hold a reference to this model until
        /// Dispose removes them.
        /// </summary>
        public MainWindowModel(IResolver resolver, DatabaseConnector databaseConnector, CtdFileManager ctdFileManager, DataFilter dataFilter, ProjectsRibbonGroupModel projectsRibbonGroupModel, 
            FilterRibbonGroupModel filterRibbonGroupModel, DataViewModel dataViewModel, DeviceManager deviceManager, DevicesViewModel devicesViewModel, DevicesRibbonGroupModel devicesRibbonGroupModel,
            ChartsRibbonGroupModel chartsRibbonGroupModel, ErrorPopupsControlModel errorPopupsControlModel)
        {
            Resolver = resolver;
            DataFilter = dataFilter;
            DatabaseConnector = databaseConnector; 
            CtdFileManager = ctdFileManager;
            DataViewModel = dataViewModel;
            ProjectsRibbonGroupModel = projectsRibbonGroupModel;
            FilterRibbonGroupModel = filterRibbonGroupModel;
            ChartsRibbonGroupModel = chartsRibbonGroupModel;
            DeviceManager = deviceManager;
            DevicesViewModel = devicesViewModel; 
            DevicesRibbonGroupModel = devicesRibbonGroupModel;
            ErrorPopupsControlModel = errorPopupsControlModel;

            CtdFileManager.CtdFileUpdated += CtdFileManagerFileUpdated;
            DeviceManager.DevicesWithoutFirmwareChanged += DevicesWithoutFirmwareChanged;
        }

        public IResolver Resolver { get; private set; }

        public DataFilter DataFilter { get; private set; }

        public DatabaseConnector DatabaseConnector { get; private set; }

        public CtdFileManager CtdFileManager { get; private set; }

        public DataViewModel DataViewModel { get; private set; }

        public ProjectsRibbonGroupModel ProjectsRibbonGroupModel { get; private set; }

        public FilterRibbonGroupModel FilterRibbonGroupModel { get; private set; }

        public ChartsRibbonGroupModel ChartsRibbonGroupModel { get; private set; }

        public DeviceManager DeviceManager { get; private set; }

        public DevicesViewModel DevicesViewModel { get; private set; }

        public DevicesRibbonGroupModel DevicesRibbonGroupModel { get; private set; }

        public ErrorPopupsControlModel ErrorPopupsControlModel { get; private set; }

        /// <summary>
        /// Reads and writes the static AppSettings value directly, so a change made to AppSettings
        /// without this setter raises no notification.
        /// </summary>
        public bool IsServiceModeEnabled
        {
            get { return AppSettings.IsServiceModeEnabled; } 
            set
            {
                if (AppSettings.IsServiceModeEnabled != value)
                {
                    AppSettings.IsServiceModeEnabled = value;
                    NotifyPropertyChanged("IsServiceModeEnabled");
                }
            }
        }

        public bool HasDevicesWithoutFirmware
        {
            get { return _hasDevicesWithoutFirmware; }
            private set
            {
                if (_hasDevicesWithoutFirmware != value)
                {
                    _hasDevicesWithoutFirmware = value;
                    NotifyPropertyChanged("HasDevicesWithoutFirmware");
                }
            }
        }

        public bool IsUpgradingDeviceWithoutFirmware
        {
            get { return _isUpgradingDeviceWithoutFirmware; }
            private set
            {
                if (_isUpgradingDeviceWithoutFirmware != value)
                {
                    _isUpgradingDeviceWithoutFirmware = value;
                    NotifyPropertyChanged("IsUpgradingDeviceWithoutFirmware");
                }
            }
        }

        public int UpgradingDeviceWithoutFirmwareProgress
        {
            get { return _upgradingDeviceWithoutFirmwareProgress; }
            private set
            {
                if (_upgradingDeviceWithoutFirmwareProgress != value)
                {
                    _upgradingDeviceWithoutFirmwareProgress = value;
                    NotifyPropertyChanged("UpgradingDeviceWithoutFirmwareProgress");
                }
            }
        }

        /// <summary>
        /// Computed from the clock rather than stored, so bindings only refresh when something
        /// raises a notification for it, which the handler and the timer do.
        /// </summary>
        public bool IsFileUpdateInProgress
        {
            get
            {
                return (DateTime.Now - _timeOfLastFileUpdate).TotalSeconds < 1;
            }
        }

        private void CtdFileManagerFileUpdated(object sender, CtdFileUpdatedEventArgs e)
        {
            // Each update pushes the one-second window forward, so a burst of updates keeps the
            // flag true throughout.
            _timeOfLastFileUpdate = DateTime.Now;
            NotifyPropertyChanged("IsFileUpdateInProgress");
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                _timer.Tick += (a, b) =>
                {
                    // For example, with an update at t=0, the tick at 0.5 s still sees the flag as
                    // true. The tick at about 1.0 s or 1.5 s finds at least a second has elapsed,
                    // stops the timer and notifies that the flag is now false.
                    if (!IsFileUpdateInProgress)
                    {
                        _timer.Stop();
                        NotifyPropertyChanged("IsFileUpdateInProgress");
                    }
                };
            }
            _timer.Start();
        }

        private void DevicesWithoutFirmwareChanged(object sender, EventArgs e)
        {
            // Throws InvalidOperationException when called off the application's UI thread,
            // because the property changes below drive bindings.
            Application.Current.Dispatcher.VerifyAccess();
            HasDevicesWithoutFirmware = DeviceManager.DevicesWithoutFirmware.Any();
            // Only the first busy device is reported, even if several firmware-less devices are
            // busy.
            var deviceBeingUpgraded = DeviceManager.DevicesWithoutFirmware.FirstOrDefault(d => d.IsBusy);
            if (deviceBeingUpgraded == null)
            {
                // Progress keeps its last value here; only the upgrading flag is cleared.
                IsUpgradingDeviceWithoutFirmware = false;
            }
            else
            {
                IsUpgradingDeviceWithoutFirmware = true;
                // -1 signals that no status is available yet, which is distinct from a real 0
                // percent.
                UpgradingDeviceWithoutFirmwareProgress = deviceBeingUpgraded.DeviceStatus == null ? -1 : deviceBeingUpgraded.DeviceStatus.OperationCompletionPercentage;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool _disposed;
        public void Dispose()
        {
            if (!_disposed)
            {
                // Setting the flag first makes repeated Dispose calls do nothing instead of
                // unsubscribing again.
                _disposed = true;
                CtdFileManager.CtdFileUpdated -= CtdFileManagerFileUpdated;
                DeviceManager.DevicesWithoutFirmwareChanged -= DevicesWithoutFirmwareChanged;
            }
        }
    }
}
