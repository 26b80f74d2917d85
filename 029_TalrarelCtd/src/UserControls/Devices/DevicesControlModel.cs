using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Talrarel.Ctd.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.UserControls.Devices
{
    /// <summary>Configuration values changed on the devices page and not yet written to the device.</summary>
    public sealed class DeviceConfigurationModel
    {
        public DeviceConfigurationModel()
        {
            ChangedVariables = new Dictionary<string, string>();
        }

        public Dictionary<string, string> ChangedVariables { get; private set; }

        public void ClearVariables()
        {
            // Cleared only after the values have been handed to the device manager.
            ChangedVariables.Clear();
        }
    }

    /// <summary>One device of the devices page.</summary>
    public sealed class DeviceModel : INotifyPropertyChanged
    {
        public DeviceModel(Device device)
        {
            Device = device;
            DeviceConfigurationModel = new DeviceConfigurationModel();
        }

        public Device Device { get; private set; }
        public string SerialNumber { get { return Device.SerialNumber; } }
        public DeviceStatusImmutable DeviceStatus { get { return Device.DeviceStatus; } }
        public bool IsActive { get { return Device.IsActive; } }
        public bool IsBusy { get { return Device.IsBusy; } }

        /// <summary>True until the device's state has been read; nothing can be sent to it before.</summary>
        public bool IsCommunicationDisabled { get { return Device.DeviceStatus == null; } }

        public string OperationText
        {
            // Empty when the status is unread or the device is idle.
            get { return Device.DeviceStatus == null || !Device.IsBusy ? "" : Device.DeviceStatus.Operation.Translate(); }
        }

        public DeviceConfigurationModel DeviceConfigurationModel { get; private set; }

        internal void NotifyUpdated()
        {
            // An empty name tells bindings that every property changed, since all of them read
            // through Device.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(string.Empty));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>The devices page: the listed and connected devices and what can be done with them.</summary>
    [Component(Lifestyle.Singleton)]
    public sealed class DevicesControlModel : ControlModelBase, IDisposable
    {
        private readonly DeviceManager _deviceManager;

        public DevicesControlModel(IResolver resolver, DeviceManager deviceManager)
            : base(resolver)
        {
            _deviceManager = deviceManager;
            Devices = new ObservableCollection<DeviceModel>();
            // Filled from the current devices before updates are subscribed to.
            UpdateDevices();
            _deviceManager.DeviceUpdated += DeviceManagerDeviceUpdated;
        }

        public ObservableCollection<DeviceModel> Devices { get; private set; }

        private void DeviceManagerDeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
            UpdateDevices();
        }

        private void UpdateDevices()
        {
            // Shown devices are those listed or active, ordered by serial number.
            var devices = _deviceManager.Devices.Where(d => d.IsListed || d.IsActive).OrderBy(d => d.SerialNumber).ToList();
            // Models of devices still shown are kept, so their bindings stay intact. ToList is
            // needed because the loop removes from Devices.
            foreach (var model in Devices.Where(m => !devices.Contains(m.Device)).ToList())
                Devices.Remove(model);
            foreach (var device in devices.Where(d => !Devices.Any(m => m.Device == d)))
                Devices.Insert(devices.IndexOf(device), new DeviceModel(device));
            // Every model is refreshed, not just new ones, because status changes come through the
            // same event.
            foreach (var model in Devices)
                model.NotifyUpdated();
        }

        public void DownloadNewFiles(DeviceModel model) { _deviceManager.DownloadNewFiles(model.Device); }
        public void RefreshInfo(DeviceModel model) { _deviceManager.RefreshInfo(model.Device); }
        public void FormatMemory(DeviceModel model) { _deviceManager.FormatMemory(model.Device); }
        public void CancelOperation(DeviceModel model) { _deviceManager.CancelOperation(model.Device); }
        public void ResetFactoryDefaults(DeviceModel model) { _deviceManager.ResetFactoryDefaults(model.Device); }
        public void UpgradeFirmware(DeviceModel model, string firmwareFile) { _deviceManager.UpgradeFirmware(model.Device.Id, firmwareFile); }
        public void ProgramConfigurationFile(DeviceModel model, string configurationFile) { _deviceManager.ProgramConfigurationFile(model.Device, configurationFile); }

        public void SaveConfigurationChanges(DeviceModel model)
        {
            // A copy is passed, so the clear below can't empty what WriteConfiguration received.
            _deviceManager.WriteConfiguration(model.Device, new Dictionary<string, string>(model.DeviceConfigurationModel.ChangedVariables));
            model.DeviceConfigurationModel.ClearVariables();
        }

        public void Dispose()
        {
            // Unsubscribes from the device manager when disposed.
            _deviceManager.DeviceUpdated -= DeviceManagerDeviceUpdated;
        }
    }
}
