/*
 * Describes where a link goes: a connection type plus a type-dependent address string and optional
 * port, baud rate, radio name and flow-control setting, none of which change after construction.
 * Equality and hashing look only at type and address, ignoring case, so two addresses that differ
 * just in port or baud rate compare equal and land on the same hash. ToString writes a
 * colon-separated form, and Parse builds a new instance from a colon- or semicolon-separated
 * string.
 */
using System;
using CALDAREX.IO;


namespace CALDAREX.Connect
{
    public class ConnectionAddress
    {
        #region Static
        /// <summary>
        /// Loopback TCP on port 7040; it can be shared because no member changes its fields after
        /// the constructor.
        /// </summary>
        public static readonly ConnectionAddress LocalAddress = new ConnectionAddress(ConnectionType.Tcp, "127.0.0.1", 7040);
        #endregion

        #region Variables

        ConnectionType type;
        string address;
        ushort portNumber;
        int baudRate;
        string radioName;
        bool flowControl;

        #endregion

        #region Properties

        public ConnectionType Type
        {
            get { return this.type; }
        }

        /// <summary>
        /// Depending on type Serial(ttyS3 or COM4), USB(instrument serial number), Tcp(ip/host address), BluetoothLE(ble instrument address) or Taltevan Radio (default, ble gateway, taltevan serial)
        /// </summary>
        public string Address
        {
            get { return this.address; }
        }

        /// <summary>
        /// Taltevan (adv, binary), Gysd (port 2001), Tcp Server(port 2001)
        /// </summary>
        public ushort PortNumber
        {
            get { return this.portNumber; }
        }
        public int BaudRate
        {
            get { return this.baudRate; }
        }
        public string RadioName
        {
            get { return this.radioName; }
        }
        public bool FlowControl
        {
            get { return this.flowControl; }
        }
        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Unused values default to 0, an empty radio name and no flow control; ConnectionInfo
        /// builds a new instance when a baud rate changes instead of modifying one.
        /// </summary>
        public ConnectionAddress(ConnectionType type, string address, ushort portNumber = 0, int baudRate = 0, string radioName = "", bool flowControl=false)
        {
            this.type = type;
            this.address = address;
            this.portNumber = portNumber;
            this.baudRate = baudRate;
            this.radioName = radioName;
            this.flowControl = flowControl;
        }
        #endregion

        #region Methods

        public bool Equals(ConnectionAddress a)
        {
            // If parameter is null return false.
            if ((object)a == null)
            {
                return false;
            }
            // Return true if the fields match:
            if (a.type != this.type)
                return false;
            // string.Compare with ignoreCase uses the current culture, matching the comparer in
            // GetHashCode. Port, baud rate, radio and flow control are not compared, so
            // "Serial:COM4:baud=9600" equals "serial:com4:baud=115200".
            if (string.Compare(a.address, this.address, true) != 0)
                return false;
            return true;
        }

        public override bool Equals(object obj)
        {
            // If parameter cannot be cast to ConnectionAddress return false.
            ConnectionAddress p = obj as ConnectionAddress;
            if ((object)p == null)
            {
                return false;
            }
            return Equals(p);
        }

        public override int GetHashCode()
        {
            // Combines the type with the address, ignoring case, so that it follows Equals.
            int hash = this.type.GetHashCode();
            // A null address leaves only the type hash, consistent with Equals treating two null
            // addresses as equal.
            if (this.address != null)
                hash = hash * 31 + StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.address);
            return hash;
        }

        public static bool operator ==(ConnectionAddress a, ConnectionAddress b)
        {
            // Identical references, including two nulls, are equal before any field is read.
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(ConnectionAddress a, ConnectionAddress b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // Examples: Tcp with port 7040 gives "Tcp:<address>:port=7040"; Gate with baud 0 gives
            // "Gate:<name>:baud=AUTO". Serial always appends both baud and flowControl, and other
            // types get only type and address plus any radio name.
            string retVal = string.Format("{0}:{1}", this.type, this.address);

            if (type == ConnectionType.Serial)
            {
                retVal += string.Format(":baud={0}", baudRate);
                retVal += string.Format(":flowControl={0}", flowControl);
            }
            if (type == ConnectionType.Gate)
            {
                if (baudRate == 0)
                    retVal += ":baud=AUTO";
                else
                    retVal += string.Format(":baud={0}", baudRate);
            }

            if (type == ConnectionType.Tcp)
                retVal += string.Format(":port={0}", portNumber);

            if (radioName != "")
                retVal += ":radio=" + radioName;
            return retVal;
        }

        public static ConnectionAddress Parse(string addressString)
        {
            ConnectionType connectionType;
            string address;
            ushort portNumber = 0;
            int baudRate = 0;
            string radioName = "";
            bool flowControl = false;
            // Both ':' and ';' separate fields, so an address containing either character is split
            // apart. Example: "Serial;COM4;baud=9600;flowControl=true" gives type Serial, address
            // COM4, baud 9600 and flow control on.
            string[] arr = addressString.Split(new char[] { ':', ';' });
            if (arr == null || arr.Length < 2)
                throw new FormatException();
            // Type names match enum members ignoring case; an unknown name throws FormatException.
            if (!System.Enum.TryParse<ConnectionType>(arr[0], true, out connectionType))
                throw new FormatException();
            address = arr[1];
            for (int i = 2; i < arr.Length; i++)
            {
                string arg = arr[i];
                string[] args = arg.Split(new char[] { '=' });
                // Every field after the address must be exactly key=value. Keys other than port,
                // baud, radio and flowControl are accepted and ignored, and a later duplicate key
                // overwrites an earlier one.
                if (args.Length != 2)
                    throw new FormatException();
                string key = args[0];
                string value = args[1];

                if (string.Compare("port", key, true) == 0)
                    if (!ushort.TryParse(value, out portNumber))
                        throw new FormatException();

                if (string.Compare("baud", key, true) == 0)
                    if (!int.TryParse(value, out baudRate))
                        throw new FormatException();

                if (string.Compare("radio", key, true) == 0)
                    radioName = value;

                if (string.Compare("flowControl", key, true) == 0)
                    if (!bool.TryParse(value, out flowControl))
                        throw new FormatException();
            }

            return new ConnectionAddress(
                connectionType,
                address,
                portNumber,
                baudRate,
                radioName,
                flowControl
                );
        }
        #endregion
    }
}
