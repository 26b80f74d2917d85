/*
 * Holds the mutable state of one device entry: its address, optional modem address and modem type,
 * reported instrument identity, state, last error, signal strength and the time of the last
 * change. The internal Update methods overwrite these from a fresh observation, one for a plain
 * instrument and one for a modem, and both rebuild the address when the reported baud rate
 * differs. UpdateFromConnection and the copy constructor copy all fields except Tag. The extension
 * methods look entries up by address using ConnectionAddress equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALDAREX.Connect
{
    public class ConnectionInfo
    {
        #region Variables

        private ConnectionAddress address;
        private ConnectionAddress modemAddress;
        /// <summary>
        /// Identity strings start empty so ToString can skip them until an update fills them in.
        /// </summary>
        private string instrumentType = "";
        private string instrumentSubType = "";
        private string serialNumber = "";

        private ModemType modemType;

        private ConnectionState state;
        private Exception error;
        private int rssi;
        private DateTime updateTime;
        #endregion

        #region Properties
        /// <summary>
        /// Last update time
        /// </summary>
        public DateTime UpdateTime { get { return this.updateTime; } }

        public ConnectionAddress ConnectionAddress { get { return this.address; } }

        public ConnectionAddress ModemAddress { get { return this.modemAddress; } }

        public ConnectionState State { get { return this.state; } }
        public string InstrumentType { get { return this.instrumentType; } }
        public string InstrumentSubType { get { return this.instrumentSubType; } }
        public string SerialNumber { get { return this.serialNumber; } }
        public Exception Error { get { return this.error; } }
        public int Rssi { get { return this.rssi; } }

        public ConnectionType Type
        {
            // Reads through the address, so it follows any address replaced by the update methods.
            get { return this.address.Type; }
        }
        public ModemType ModemType { get { return this.modemType; } }

        public object Tag { get; set; }
        #endregion

        #region Construction/Destruction
        public ConnectionInfo(ConnectionAddress address, DateTime updateTime, ConnectionState state, ConnectionAddress modemAddress = null)
        {
            this.address = address;
            this.modemAddress = modemAddress;
            this.state = state;
            this.updateTime = updateTime;
            this.modemType = ModemType.Invalid;
        }

        public ConnectionInfo(ConnectionInfo sourceConnectionInfo)
        {
            // All fields come from UpdateFromConnection; Tag stays null because that method does
            // not touch it.
            this.UpdateFromConnection(sourceConnectionInfo);
        }

        #endregion

        #region Methods
        internal void InternalUpdateModem(DateTime updateTime, string modemName, string modemSubType, string modemSerialNumber, ModemType modemType, int baudRate, bool flowControl)
        {
            // The modem's own name, subtype and serial go into the instrument fields, while error
            // and RSSI are cleared.
            this.state = ConnectionState.ModemFound;
            this.instrumentType = modemName;
            this.instrumentSubType = modemSubType;
            this.serialNumber = modemSerialNumber;
            this.error = null;
            this.rssi = 0;
            this.modemType = modemType;
            this.updateTime = updateTime;

            // A ConnectionAddress cannot be changed, so a different baud rate yields a new address
            // that keeps type, address, port and radio; flowControl is applied only in that case.
            // Example: an address at baud 0 updated with 115200 becomes one at 115200 with the
            // given flow control.
            if (this.address.BaudRate != baudRate)
                this.address = new ConnectionAddress(this.address.Type, this.address.Address, this.address.PortNumber, baudRate, this.address.RadioName, flowControl);
        }

        internal void Update(DateTime updateTime, ConnectionState state, string instrumentType, string instrumentSubType, string serialNumber, Exception error, int rssi, int baudRate=0, bool flowControl = false)
        {
            this.state = state;
            this.instrumentType = instrumentType;
            this.instrumentSubType = instrumentSubType;
            this.serialNumber = serialNumber;
            this.error = error;
            this.rssi = rssi;
            this.updateTime = updateTime;
            // A plain instrument update drops any modem type that an earlier InternalUpdateModem
            // set.
            this.modemType = ModemType.Invalid;

            if (this.address.BaudRate != baudRate)
                this.address = new ConnectionAddress(this.address.Type, this.address.Address, this.address.PortNumber, baudRate, this.address.RadioName, flowControl);
        }

        /// <summary>
        /// Copies references, so both infos then share the same ConnectionAddress and Exception
        /// objects.
        /// </summary>
        public void UpdateFromConnection(ConnectionInfo ci)
        {
            this.modemAddress = ci.modemAddress;
            this.modemType = ci.modemType;
            this.address = ci.address;
            this.state = ci.state;
            this.instrumentType = ci.instrumentType;
            this.instrumentSubType = ci.instrumentSubType;
            this.serialNumber = ci.serialNumber;
            this.error = ci.error;
            this.rssi = ci.rssi;
            this.updateTime = ci.updateTime;
        }

        public ConnectionInfo ChangeBaudRate(int newBaudRate)
        {
            ConnectionAddress newAddress = this.address;
            newAddress = new ConnectionAddress(newAddress.Type, newAddress.Address, newAddress.PortNumber, newBaudRate, newAddress.RadioName, false);

            ConnectionInfo ci = new ConnectionInfo(newAddress, this.updateTime, this.state);
            ci.Update(this.updateTime, this.state, this.InstrumentType, this.instrumentSubType, this.serialNumber, this.error, this.rssi);
            return ci;

        }

        public override string ToString()
        {
            // Example: state ModemFound, address "Serial:COM4:baud=9600:flowControl=False", modem
            // type TaltevanBleDongle, type "A", subtype "B" and serial "42" give
            // "ModemFound:Serial:COM4:baud=9600:flowControl=False (TaltevanBleDongle) A-B 42".
            string retVal = string.Format("{0}:{1} ", this.State, this.address);
            if (this.modemType != ModemType.Invalid)
                retVal += string.Format("({0}) ", this.modemType);
            if (!string.IsNullOrEmpty(this.instrumentType))
                retVal = retVal + this.instrumentType;
            if (!string.IsNullOrEmpty(this.instrumentSubType))
                retVal = retVal + "-" + this.instrumentSubType;
            if (!string.IsNullOrEmpty(this.serialNumber))
                retVal = retVal + " " + this.serialNumber;
            return retVal;
        }
        #endregion
    }

    public static class ConectionInfoExtensions
    {
        public static ConnectionInfo FindByAddressOrNull(this IEnumerable<ConnectionInfo> list, ConnectionAddress address)
        {
            // Returns the first entry whose address matches by type and case-insensitive address
            // text, so port or baud-rate differences do not prevent a match; returns null when
            // none matches.
            foreach (ConnectionInfo ci in list)
                if (ci.ConnectionAddress == address)
                    return ci;
            return null;
        }

        public static int FindIndexByAddress(this IEnumerable<ConnectionInfo> list, ConnectionAddress address)
        {
            int i = 0;
            foreach (ConnectionInfo ci in list)
            {
                if (ci.ConnectionAddress == address)
                    return i;
                i++;
            }
            // Returns -1 when no entry matches; the index counts positions in enumeration order.
            return -1;
        }
    }
}
