/*
 * Backs a ribbon group for adding and removing devices: it holds the sorted serial numbers of
 * listed devices, a candidate serial number that is revalidated whenever it changes, and a serial
 * number chosen for removal. The list is loaded in the constructor and reloaded each time the
 * device manager raises DeviceUpdated. Additions and removals go through the device manager rather
 * than touching the list, so the list only changes through that event. Validation uppercases and
 * trims the input, allows only digits, A–Z, space, hyphen and underscore, and then asks the
 * database whether a listed device already has that serial number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Ribbon.Devices
{
    [Component]
    public sealed class DevicesRibbonGroupModel : INotifyPropertyChanged
    {
        private readonly DatabaseConnector _databaseConnector;
        private readonly DeviceManager _deviceManager;

        /// <summary>
        /// Starts as an empty string rather than null, so validation can call ToUpperInvariant on
        /// it before the user has typed anything.
        /// </summary>
        private string _newDeviceSerialNumber = "";
        private bool _isNewDeviceSerialNumberValid;
        private List<string> _devices = new List<string>();
        private string _removeDeviceSerialNumber;

        public DevicesRibbonGroupModel(DatabaseConnector databaseConnector, DeviceManager deviceManager)
        {
            _databaseConnector = databaseConnector;
            _deviceManager = deviceManager;

            // The list is filled before subscribing, so the group shows current devices from
            // construction on; later changes arrive only through the event.
            UpdateDevices();
            _deviceManager.DeviceUpdated += DeviceUpdatedEventHandler;
        }

        public string AddDeviceDropDownLabel
        {
            get { return UiUtilities.RibbonDropDownLabelAdjuster(Lang.MainWindow_Devices_AddDevice); }
        }
        public string RemoveDeviceDropDownLabel
        {
            get { return UiUtilities.RibbonDropDownLabelAdjuster(Lang.MainWindow_Devices_RemoveDevice); }
        }

        public List<String> Devices
        {
            get { return _devices; }
            // List<string> raises no change events of its own, so the UI is refreshed by replacing
            // the whole list and raising the Devices notification.
            private set { _devices = value; NotifyPropertyChanged("Devices"); }
        }

        public String NewDeviceSerialNumber
        {
            get { return _newDeviceSerialNumber; }
            set
            {
                // The equality guard skips both the notification and the database query when the
                // same value is assigned again.
                if (_newDeviceSerialNumber != value)
                {
                    _newDeviceSerialNumber = value;
                    NotifyPropertyChanged("NewDeviceSerialNumber");

                    // Every distinct value triggers a full revalidation, including a database
                    // query.
                    UpdateNewDeviceNameValidity();
                }
            }
        }

        public bool IsNewDeviceSerialNumberValid
        {
            get { return _isNewDeviceSerialNumberValid; }
            // Only the validation method writes this, and a notification is raised only when the
            // result actually flips.
            private set
            {
                if (_isNewDeviceSerialNumberValid != value)
                {
                    _isNewDeviceSerialNumberValid = value;
                    NotifyPropertyChanged("IsNewDeviceSerialNumberValid");
                }
            }
        }

        public String RemoveDeviceSerialNumber
        {
            get { return _removeDeviceSerialNumber; }
            set
            {
                if (_removeDeviceSerialNumber != value)
                {
                    _removeDeviceSerialNumber = value;
                    NotifyPropertyChanged("RemoveDeviceSerialNumber");
                }
            }
        }

        public bool AddNewDevice()
        {
            // Validity also depends on database contents, so the cached flag may be stale by the
            // time the add is requested; it is rechecked first.
            UpdateNewDeviceNameValidity();
            if (!IsNewDeviceSerialNumberValid) return false;

            // The serial number is uppercased here, matching the uppercased form that validation
            // compared against the database.
            _deviceManager.AddNewDevice(_newDeviceSerialNumber.ToUpperInvariant(), true);
            return true;
        }

        private void DeviceUpdatedEventHandler(object sender, DeviceUpdatedEventArgs e)
        {
            UpdateDevices();
        }

        private void UpdateDevices()
        {
            // Only devices marked as listed are shown, ordered by serial number with the default
            // string comparer.
            Devices = _deviceManager.Devices.Where(d => d.IsListed).Select(d => d.SerialNumber).OrderBy(sn => sn).ToList();
        }

        private void UpdateNewDeviceNameValidity()
        {
            // Uppercasing first lets lowercase input pass the A–Z check; for example " ab-12 "
            // becomes "AB-12" and is valid unless a listed device already has it.
            String serialNumber = _newDeviceSerialNumber.ToUpperInvariant().Trim();
            // Null-or-empty is tested after trimming, so input made only of spaces is rejected.
            if (String.IsNullOrEmpty(serialNumber))
            {
                IsNewDeviceSerialNumberValid = false;
                return;
            }

            // Check for invalid characters
            foreach (char c in serialNumber)
            {
                // The first disallowed character ends the check: "AB#1" is rejected at '#' without
                // any database query.
                if (c >= '0' && c <= '9') continue;
                if (c >= 'A' && c <= 'Z') continue;
                switch (c)
                {
                    case ' ':
                    case '-':
                    case '_':
                        continue;
                    default:
                        IsNewDeviceSerialNumberValid = false;
                        return;
                }
            }

            // Check if it already exists
            using (CtdDatabaseModel ctdDatabaseModel = _databaseConnector.GetCtdDatabaseModel())
                IsNewDeviceSerialNumberValid = !ctdDatabaseModel.Devices.Any(
                    d => d.IsListed && d.SerialNumber == serialNumber);
        }

        public void RemoveDevice()
        {
            _deviceManager.RemoveDevice(_removeDeviceSerialNumber);
            // The selection is cleared after removal so the removed serial number does not stay
            // selected, and bindings are notified.
            RemoveDeviceSerialNumber = null;
        }
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name strings passed here must match the property names exactly, or bindings will not
        /// refresh.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
