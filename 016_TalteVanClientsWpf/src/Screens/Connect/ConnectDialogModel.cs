using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using TalteVan.AppLogic;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Connect
{
    
    /// <summary>
    /// Represents the model (on the M-V-VM scale) being displayed while the ConnectionDialog is opened.
    /// </summary>
    public class ConnectDialogModel : ModelBase
    {
        #region Fields

        private bool _isConnecting;
        private string _log;
        
        private string _bluetoothSerialNumber;
        private long _bluetoothAddress;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="clientCanWorkWithSimulatedConnections">Can this app workflow be carried out with a simulated device,
        /// or does it require a real connection?</param>
        public ConnectDialogModel(bool clientCanWorkWithSimulatedConnections)
        {
            string[] bluetoothSerialNumberList = new string[] { };
            string lastUsedBluetoothSerialNumber = null;
            string lastWindows7SerialPort = null;
            // The same major-version-10 boundary decides that InternalBle is offered here and that
            // the dongle serial port field is shown on older systems.
            bool isOsVersion10OrHigher = (Environment.OSVersion.Version.Major >= 10);

            // TalteVanBle is always offered. Simulated is offered only when
            // AllowSimulatedConnections is set, and InternalBle only on version 10 or higher.
            ConnectionType = new EnumSelectionField<ConnectionType>(
                Lang.Common_ConnectionType, GlobalUtilities.EnumGetValues<ConnectionType>()
                .Where((ct)=>{
                    if (ct==global::TalteVan.Clients.Wpf.Screens.Connect.ConnectionType.TalteVanBle){
                        return true;
                    }else if (AppLogicSettings.AllowSimulatedConnections&&ct==global::TalteVan.Clients.Wpf.Screens.Connect.ConnectionType.Simulated){
                        return true;
                    }else if (isOsVersion10OrHigher&&ct==global::TalteVan.Clients.Wpf.Screens.Connect.ConnectionType.InternalBle){
                        return true;
                    }
                        
                    return false;
                }));

            // When the client needs a real device, TalteVanBle is preselected. Below version 10
            // the selector is then disabled, so the user cannot change it.
            if (!clientCanWorkWithSimulatedConnections)
            {
                ConnectionType.SelectedNativeValue = global::TalteVan.Clients.Wpf.Screens.Connect.ConnectionType.TalteVanBle;
                ConnectionType.IsEnabled = isOsVersion10OrHigher;
            }

            // If reading the settings throws an exception that IsCommonException accepts, the
            // defaults above stay in place: an empty history, no last serial number and address 0.
            try
            {
                BluetoothAddressHistory = new Dictionary<string, long>();

                PropertyBag propertyBag = AppLogicSettings.LocalSettings.GetPropertyBag("ConnectDialogModel", null);
                
                if (propertyBag != null)
                {
                    ConnectionType serializedConnectionType = propertyBag.GetEnum("ConnectionType", global::TalteVan.Clients.Wpf.Screens.Connect.ConnectionType.TalteVanBle);
                    // When the client cannot work with simulated devices, a stored type is
                    // restored only on version 10 or higher and never when it is Simulated.
                    // Otherwise the preselected TalteVanBle stays.
                    if (clientCanWorkWithSimulatedConnections)
                    {
                        ConnectionType.SelectedNativeValue = serializedConnectionType;
                    }
                    else if (isOsVersion10OrHigher)
                    {
                        if (serializedConnectionType != global::TalteVan.Clients.Wpf.Screens.Connect.ConnectionType.Simulated)
                        {
                            ConnectionType.SelectedNativeValue = serializedConnectionType;
                        }
                    }

                    // Entries are trimmed and upper-cased like the last-used serial number on the
                    // next line, so dictionary lookups and the Contains check match. For example,
                    // " ab12 " becomes "AB12".
                    bluetoothSerialNumberList = propertyBag.GetStringArray("SerialNumbersHistory", bluetoothSerialNumberList)
                        .Select((sn) => sn.Trim().ToUpperInvariant()).OrderBy(sn=>sn).ToArray();

                    lastUsedBluetoothSerialNumber = propertyBag.GetString("SerialNumber", "").Trim().ToUpperInvariant();
                    lastWindows7SerialPort = propertyBag.GetString("Windows7SerialPort", "");

                    // A missing address bag becomes empty, so every serial number then maps to -1.
                    PropertyBag btAddressHistory = propertyBag.GetPropertyBag("BluetoothAddressHistory", new PropertyBag());
                    long tempBluetoothAddress;
                    foreach (string tempSerialNumber in bluetoothSerialNumberList)
                    {
                        // -1 marks a serial number with no stored address. IsValidBluetoothAddress
                        // rejects it.
                        long tempBluetoothAddressValue = btAddressHistory.GetLong(tempSerialNumber, -1);
                        
                        BluetoothAddressHistory[tempSerialNumber] = tempBluetoothAddressValue;
                    }
                    // If the last serial number is not in the history, the address stays 0, which
                    // means unknown.
                    if (BluetoothAddressHistory.TryGetValue(lastUsedBluetoothSerialNumber, out tempBluetoothAddress))
                    {
                        _bluetoothAddress = tempBluetoothAddress; 
                    }
                }
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e))
            {
                //nothing
            }

            // Empty entries are dropped. The last serial number is selected only if it is still
            // listed, so an empty stored value is never selected.
            SerialNumbersHistory = new ObservableCollection<string>(bluetoothSerialNumberList.Where((sn) => !string.IsNullOrEmpty(sn)));
            if (SerialNumbersHistory.Contains(lastUsedBluetoothSerialNumber))
            {
                _bluetoothSerialNumber = lastUsedBluetoothSerialNumber;
            }

            // The selector is hidden when it offers only one choice.
            ConnectionType.IsVisible = (ConnectionType.Items.Count>1);

            List<string> serialPortNames = SerialPort.GetPortNames().ToList();
            // A placeholder item keeps the list from being empty. It can be selected and saved
            // like a real port name.
            if (!serialPortNames.Any())
            {
                serialPortNames.Add(NoSerialPortsDetectedItemText);
            }
            Windows7SerialPort = new SelectionField<string>(Lang.Common_TalteVanBleDongleSerialPort, serialPortNames.Select((sp) => new SelectionFieldItem<string>(sp, sp)));
            Windows7SerialPort.IsVisible = (Environment.OSVersion.Version.Major < 10);
            if (!string.IsNullOrWhiteSpace(lastWindows7SerialPort))
            {
                // The previous port is restored only if that exact name is still detected.
                string serialPort = Windows7SerialPort.Items.FirstOrDefault(v => v == lastWindows7SerialPort);
                if (serialPort != null)
                {
                    Windows7SerialPort.SelectedNativeValue = serialPort; 
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the connection type of the ADCP.
        /// </summary>
        public EnumSelectionField<ConnectionType> ConnectionType
        {
            get;
        }
        
        /// <summary>
        /// Gets the ADCP bluetooth serial numbers of all ADCPs this user has used before.
        /// </summary>
        public ObservableCollection<string> SerialNumbersHistory
        {
            get;
        }

        /// <summary>
        /// Gets a dictionary of ADCP bluetooth serial numbers to ADCP bluetooth address as 64-bit integer.
        /// </summary>
        public Dictionary<string, long> BluetoothAddressHistory
        {
            get;
        }
        
        /// <summary>
        /// Gets the serial port to use to connect to the TalteVan Bluetooth USB Dongle on Windows 7.
        /// </summary>
        public SelectionField<string> Windows7SerialPort
        {
            get;
        }
        
        public string NoSerialPortsDetectedItemText {
            get
            {
                return "<"+Lang.Common_NoSerialPortsDetected+">";
            }
        }
        
        /// <summary>
        /// Gets or sets the serial number of the ADCP to connect. Only used
        /// if <see cref="ConnectionType"/> is set to <see cref="Clients.Wpf.Screens.Connect.ConnectionType.TalteVanBle"/>
        /// or  <see cref="Clients.Wpf.Screens.Connect.ConnectionType.InternalBle"/>.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _bluetoothSerialNumber;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Input is cut to at most 20 characters. A 25-character entry keeps its first
                    // 20.
                    value = value.Substring(0, Math.Min(value.Length, 20)); 
                }
                SetProperty(ref _bluetoothSerialNumber, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the bluetooth address of the ADCP to connect. Only used
        /// if <see cref="ConnectionType"/> is set to <see cref="Clients.Wpf.Screens.Connect.ConnectionType.TalteVanBle"/>
        /// or <see cref="Clients.Wpf.Screens.Connect.ConnectionType.InternalBle"/>.
        /// <para/>
        /// This property is set if the user has connected to an ADCP with the specified serial
        /// number before. Can be <c>0</c> to indicate that the address is not known.
        /// </summary>
        public long BluetoothAddress
        {
            get
            {
                return _bluetoothAddress;
            }
            set 
            { 
                SetProperty(ref _bluetoothAddress, value); 
            }
        }

        /// <summary>
        /// Gets or sets a bool indicating whether the application is currently connecting to the ADCP.
        /// </summary>
        public bool IsConnecting
        {
            get
            {
                return _isConnecting;
            }
            set 
            { 
                SetProperty(ref _isConnecting, value); 
            }
        }

        /// <summary>
        /// Gets the text in the log box that shows the connection progress to the ADCP.
        /// </summary>
        public string Log
        {
            get
            {
                return _log;
            }
            private set { SetProperty(ref _log, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Add a message to the log.
        /// </summary>
        /// <param name="message"></param>
        public void AddMessageToLog(string message)
        {
            // On the first call Log is null, and string concatenation treats it as empty. Each
            // message ends with CRLF, and 1000 is passed to TruncateTopLines to bound the log.
            Log = GlobalUtilities.TruncateTopLines(Log + message + "\r\n", 1000);
        }

        /// <summary>
        /// Clears the connection log.
        /// </summary>
        public void ClearLog()
        {
            Log = "";
        }

        /// <summary>
        /// Saves the <see cref="ConnectionType"/>, <see cref="SerialNumber"/>, and <see cref="BluetoothAddress"/>
        /// value to the local settings.
        /// <para/>
        /// The properties saved are scoped by the name of this type.
        /// </summary>
        public void SaveSettings()
        {
            PropertyBag propertyBag = new PropertyBag();

            // Upper-casing keeps the saved value in the same form as the history keys on reload.
            // It also turns null into an empty string.
            SerialNumber = (SerialNumber ?? "").ToUpperInvariant();
            
            propertyBag.SetEnum("ConnectionType", ConnectionType.SelectedNativeValue);
            propertyBag.SetStringArray("SerialNumbersHistory", SerialNumbersHistory.Where((sn)=>!string.IsNullOrEmpty(sn)).ToArray());
            propertyBag.SetString("Windows7SerialPort", Windows7SerialPort.SelectedNativeValue);
            propertyBag.SetString("SerialNumber", SerialNumber);

            PropertyBag btAddressHistory = new PropertyBag();
            // Addresses are saved only for serial numbers in the history. Entries without a
            // dictionary value are skipped, while -1 values are written back.
            foreach (var tempSerialNumber in SerialNumbersHistory)
            {
                long tempBluetoothAddressValue;
                if (BluetoothAddressHistory.TryGetValue(tempSerialNumber, out tempBluetoothAddressValue))
                {
                    btAddressHistory.SetLong(tempSerialNumber, tempBluetoothAddressValue); 
                }
            }
            propertyBag.SetPropertyBag("BluetoothAddressHistory", btAddressHistory);
            
            // The scope name must match the one the constructor reads.
            AppLogicSettings.LocalSettings.SetPropertyBag("ConnectDialogModel", propertyBag);
            AppLogicSettings.Save();
        }

        /// <summary>
        /// Returns whether the specified <paramref name="bluetoothAddress"/> is valid to be used
        /// in <see cref="BluetoothAddress"/>.
        /// <para/>
        /// Currently only checks that it is a 48-bit int value.
        /// </summary>
        /// <param name="bluetoothAddress">The bluetooth address.</param>
        /// <returns><c>true</c> if it is valid, <c>false</c> otherwise.</returns>
        public bool IsValidBluetoothAddress(long bluetoothAddress)
        {
            // The valid range is 1 to 0xFFFFFFFFFFFF (48 bits). Zero (unknown) and -1 (not stored)
            // fail, and so does 2^48, which is 0x1000000000000.
            if (bluetoothAddress <= 0) return false;
            if (bluetoothAddress > 0xFFFFFFFFFFFF) return false;

            return true;
        }

        #endregion

    }
}
