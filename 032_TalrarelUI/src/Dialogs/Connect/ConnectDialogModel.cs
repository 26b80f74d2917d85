using System.Collections.Generic;
using System.Collections.ObjectModel;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Dialogs.Connect
{
    /// <summary>
    /// The instruments found on the serial ports, and the one chosen to connect to.
    /// </summary>
    public sealed class ConnectDialogModel : ControlModelBase
    {
        private ConnectionInfo _selectedDevice;
        private string _statusText;
        private bool _isSearching;

        public ConnectDialogModel(IResolver resolver, int? manualComPortNumber)
            : base(resolver)
        {
            ManualComPortNumber = manualComPortNumber;
            Devices = new ObservableCollection<ConnectionInfo>();
        }

        public int? ManualComPortNumber { get; private set; }

        public ObservableCollection<ConnectionInfo> Devices { get; private set; }

        public ConnectionInfo SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                if (_selectedDevice == value) return;
                _selectedDevice = value;
                NotifyPropertyChanged("SelectedDevice");
            }
        }

        /// <summary>
        /// The device to connect to, set when the dialog closes with OK; null when nothing was
        /// found or the dialog was cancelled.
        /// </summary>
        public ConnectionInfo SelectedDeviceDialogResult { get; set; }

        /// <summary>
        /// True when the instrument answered from its boot loader rather than its firmware.
        /// </summary>
        public bool DetectSystemInYBoot { get; set; }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                if (_isSearching == value) return;
                _isSearching = value;
                NotifyPropertyChanged("IsSearching");
            }
        }

        public string StatusText
        {
            get { return _statusText; }
            set
            {
                if (_statusText == value) return;
                _statusText = value;
                NotifyPropertyChanged("StatusText");
            }
        }

        public bool IsCancelled { get; set; }

        public void SetFoundDevices(IList<ConnectionInfo> devices)
        {
            Devices.Clear();
            foreach (var device in devices)
            {
                Devices.Add(device);
            }
            SelectedDevice = Devices.Count > 0 ? Devices[0] : null;
        }
    }
}
