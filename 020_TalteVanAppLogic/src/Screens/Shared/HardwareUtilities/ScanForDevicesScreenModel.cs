/*
 * Holds bindable state for a device scan screen: an observable list of serial-number strings, a
 * string-keyed dictionary of long values, and a selected serial number whose setter raises change
 * notification through SetProperty. Nothing here fills these collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    public class ScanForDevicesScreenModel : ScreenModelBase
    {
        public ObservableCollection<string> DetectedSerialNumbers { get; } = new ObservableCollection<string>();

        public Dictionary<string, long> DetectedBluetoothAddresses { get; } = new Dictionary<string, long>();

        private string _selectedSerialNumber;

        public string SelectedSerialNumber
        {
            get => _selectedSerialNumber;
            set => SetProperty(ref _selectedSerialNumber, value);
        }

        public ScanForDevicesScreenModel()
            : base(Lang.ScanForDevices_Title)
        {
        }
    }
}
