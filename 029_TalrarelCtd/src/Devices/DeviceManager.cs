using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Messaging;

namespace Talrarel.Ctd.Devices
{
    /// <summary>
    /// Keeps the list of devices (listed by the user, known from files, or connected), watches
    /// for connected devices and runs device operations (refresh, download, format, firmware
    /// upgrade, factory reset, configuration) on worker threads through the instrument
    /// connection. Events are raised on the thread that created the manager.
    /// </summary>
    public sealed class DeviceManager : IDisposable
    {
        private const int DeviceScanIntervalMilliseconds = 2000;

        private readonly DatabaseConnector _databaseConnector;
        private readonly Logger _logger;
        private readonly CtdFileManager _ctdFileManager;
        private readonly string _downloadedFilesBackupFolder;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly object _syncRoot = new object();
        private readonly Timer _deviceScanTimer;
        private List<Device> _devices = new List<Device>();
        private List<Device> _devicesWithoutFirmware = new List<Device>();

        public DeviceManager(DatabaseConnector databaseConnector, Logger logger, CtdFileManager ctdFileManager, string downloadedFilesBackupFolder)
        {
            _databaseConnector = databaseConnector;
            _logger = logger;
            _ctdFileManager = ctdFileManager;
            _downloadedFilesBackupFolder = downloadedFilesBackupFolder;
            UpdateDevicesFromDatabase();
            _ctdFileManager.CtdFileUpdated += (sender, e) => UpdateDevicesFromDatabase();
            _deviceScanTimer = new Timer(o => ScanForConnectedDevices(), null, 0, DeviceScanIntervalMilliseconds);
        }

        public event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;
        public event EventHandler DevicesWithoutFirmwareChanged;

        public IEnumerable<Device> Devices
        {
            get { lock (_syncRoot) return _devices.ToList(); }
        }

        /// <summary>Connected devices whose firmware is missing; they can only be repaired.</summary>
        public IList<Device> DevicesWithoutFirmware
        {
            get { lock (_syncRoot) return _devicesWithoutFirmware.ToList(); }
        }

        public bool GetDeviceIsActive(Guid deviceId)
        {
            var device = Devices.FirstOrDefault(d => d.Id == deviceId);
            return device != null && device.IsActive;
        }

        public bool GetDeviceIsListed(Guid deviceId)
        {
            var device = Devices.FirstOrDefault(d => d.Id == deviceId);
            return device != null && device.IsListed;
        }

        #region Device list

        /// <summary>Lists the device, adding its record when the database has none.</summary>
        public void AddNewDevice(string serialNumber, bool isListed)
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                var record = model.Devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
                if (record == null)
                    model.InsertDevice(new Data.CtdDevice { Id = Guid.NewGuid(), SerialNumber = serialNumber, IsListed = isListed });
                else
                    record.IsListed = isListed;
                model.SubmitChanges();
            }
            UpdateDevicesFromDatabase();
        }

        /// <summary>Takes the device off the list; its record stays for the files it recorded.</summary>
        public void RemoveDevice(string serialNumber)
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                var record = model.Devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
                if (record == null)
                    return;
                record.IsListed = false;
                model.SubmitChanges();
            }
            UpdateDevicesFromDatabase();
        }

        private void UpdateDevicesFromDatabase()
        {
            List<Data.CtdDevice> records;
            using (var model = _databaseConnector.GetCtdDatabaseModel())
                records = model.Devices.ToList();
            var changed = new List<Device>();
            lock (_syncRoot)
            {
                var devices = _devices.ToList();
                foreach (var record in records)
                {
                    var device = devices.FirstOrDefault(d => d.Id == record.Id);
                    if (device == null)
                    {
                        device = new Device(record.Id, record.SerialNumber, record.IsListed);
                        devices.Add(device);
                        changed.Add(device);
                    }
                    else if (device.IsListed != record.IsListed)
                    {
                        device.IsListed = record.IsListed;
                        changed.Add(device);
                    }
                }
                _devices = devices;
            }
            changed.ForEach(NotifyDeviceUpdated);
        }

        private void ScanForConnectedDevices()
        {
            IList<DeviceConnection> connections;
            try
            {
                connections = DeviceConnection.FindConnectedDevices();
            }
            catch (IOException ex)
            {
                _logger.LogError(ex.Message);
                return;
            }

            var changed = new List<Device>();
            bool withoutFirmwareChanged = false;
            lock (_syncRoot)
            {
                foreach (var device in _devices.Where(d => d.Connection != null && !d.IsBusy && !connections.Any(c => c.SerialNumber == d.SerialNumber)))
                {
                    device.Connection = null;
                    changed.Add(device);
                }
                foreach (var connection in connections)
                {
                    DeviceStatusImmutable status;
                    try
                    {
                        status = connection.ReadStatus();
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    if (status.FirmwareVersion == 0)
                    {
                        if (!_devicesWithoutFirmware.Any(d => d.SerialNumber == connection.SerialNumber))
                        {
                            _devicesWithoutFirmware.Add(new Device(Guid.NewGuid(), connection.SerialNumber, false) { Connection = connection, DeviceStatus = status });
                            withoutFirmwareChanged = true;
                        }
                        continue;
                    }
                    // A repaired device leaves the list of devices without firmware.
                    withoutFirmwareChanged |= _devicesWithoutFirmware.RemoveAll(d => d.SerialNumber == connection.SerialNumber && !d.IsBusy) > 0;
                    var device = _devices.FirstOrDefault(d => d.SerialNumber == connection.SerialNumber);
                    if (device == null)
                    {
                        AddNewDevice(connection.SerialNumber, true);
                        device = _devices.First(d => d.SerialNumber == connection.SerialNumber);
                    }
                    if (device.Connection == null)
                    {
                        device.Connection = connection;
                        device.DeviceStatus = status;
                        changed.Add(device);
                    }
                }
                int before = _devicesWithoutFirmware.Count;
                _devicesWithoutFirmware = _devicesWithoutFirmware.Where(d => d.IsBusy || connections.Any(c => c.SerialNumber == d.SerialNumber)).ToList();
                withoutFirmwareChanged |= before != _devicesWithoutFirmware.Count;
            }
            changed.ForEach(NotifyDeviceUpdated);
            if (withoutFirmwareChanged)
                NotifyDevicesWithoutFirmwareChanged();
        }

        #endregion

        #region Operations

        public void RefreshInfo(Device device)
        {
            RunOperation(device, DeviceOperation.RefreshingInfo, connection => { });
        }

        /// <summary>Downloads the new files into the backup folder and adds them to the database.</summary>
        public void DownloadNewFiles(Device device)
        {
            RunOperation(device, DeviceOperation.DownloadingFiles, connection =>
                {
                    Directory.CreateDirectory(_downloadedFilesBackupFolder);
                    foreach (var file in connection.DownloadNewFiles(_downloadedFilesBackupFolder))
                    {
                        if (device.IsCancelRequested)
                            break;
                        _ctdFileManager.ImportDownloadedFile(file);
                        _logger.LogMessage(device.SerialNumber + ": " + Path.GetFileName(file));
                    }
                });
        }

        public void FormatMemory(Device device)
        {
            RunOperation(device, DeviceOperation.FormattingMemory, connection => connection.FormatMemory());
        }

        public void ResetFactoryDefaults(Device device)
        {
            RunOperation(device, DeviceOperation.ResettingFactoryDefaults, connection => connection.ResetFactoryDefaults());
        }

        /// <summary>Upgrades (or, for a device without firmware, repairs) the firmware.</summary>
        public void UpgradeFirmware(Guid deviceId, string firmwareFile)
        {
            var device = Devices.Concat(DevicesWithoutFirmware).FirstOrDefault(d => d.Id == deviceId);
            if (device == null)
                return;
            RunOperation(device, DeviceOperation.UpgradingFirmware, connection => connection.UpgradeFirmware(File.ReadAllBytes(firmwareFile)));
        }

        /// <summary>Writes the "name=value" lines of a configuration (.ini) file to the device.</summary>
        public void ProgramConfigurationFile(Device device, string configurationFile)
        {
            var values = File.ReadAllLines(configurationFile).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                             .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            WriteConfiguration(device, values);
        }

        public void WriteConfiguration(Device device, IDictionary<string, string> values)
        {
            RunOperation(device, DeviceOperation.ProgrammingConfiguration, connection => connection.WriteConfiguration(values));
        }

        public void CancelOperation(Device device)
        {
            device.IsCancelRequested = true;
        }

        private void RunOperation(Device device, DeviceOperation operation, Action<DeviceConnection> action)
        {
            lock (_syncRoot)
            {
                if (device.IsBusy || device.Connection == null)
                    return;
                device.IsBusy = true;
                device.IsCancelRequested = false;
            }
            if (device.DeviceStatus != null)
                device.DeviceStatus = device.DeviceStatus.WithOperation(operation, 0);
            NotifyDeviceUpdated(device);
            NotifyDevicesWithoutFirmwareChanged();

            var thread = new Thread(() =>
                {
                    try
                    {
                        action(device.Connection);
                        device.DeviceStatus = device.Connection.ReadStatus();
                    }
                    catch (IOException ex)
                    {
                        _logger.LogError(device.SerialNumber + ": " + ex.Message);
                    }
                    finally
                    {
                        device.IsBusy = false;
                        NotifyDeviceUpdated(device);
                        NotifyDevicesWithoutFirmwareChanged();
                    }
                }) { IsBackground = true };
            thread.Start();
        }

        #endregion

        private void NotifyDeviceUpdated(Device device)
        {
            Post(() =>
                {
                    var handler = DeviceUpdated;
                    if (handler != null)
                        handler(this, new DeviceUpdatedEventArgs(device));
                });
        }

        private void NotifyDevicesWithoutFirmwareChanged()
        {
            Post(() =>
                {
                    var handler = DevicesWithoutFirmwareChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                });
        }

        private void Post(Action action)
        {
            if (_context == null || _context == SynchronizationContext.Current)
                action();
            else
                _context.Post(o => action(), null);
        }

        public void Dispose()
        {
            _deviceScanTimer.Dispose();
        }
    }
}
