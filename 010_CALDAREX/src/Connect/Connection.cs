/*
 * Bundles one open communication stream with the protocol layers built on it: a YcpMaster, plus a
 * YgsMaster and an AsciiLineStream that both sit on that same YcpMaster. It also keeps the address
 * and, for modem links, the modem object and its address. Instances come only from Create, or from
 * ConnectGate, which opens a nested gate connection through this connection's Ygs and links back
 * to it as parent. Close hands teardown to Connector.Close and then Detach clears the references,
 * after which IsOpen reports false.
 */
using CALDAREX.Ycp;
using CALDAREX.Ygs;
using CALDAREX.Connect.Modems;
using System.Threading;
using CALDAREX.IO;
using CALDAREX.Peldetro;
using CALDAREX.Valvazo;
using CALDAREX.Collections;

namespace CALDAREX.Connect
{
    // container class for storing stream, ycp, ygs and ascii objects
    public class Connection : System.IDisposable
    {
        #region Variables

        /// <summary>
        /// Null after Detach; IsOpen reads only this field, so a connection counts as open until
        /// Close or Detach runs.
        /// </summary>
        private ICommunicationStream stream;
        private YcpMaster ycp;
        private YgsMaster ygs;
        private AsciiLineStream ascii;
        private ConnectionAddress address;

        /// <summary>
        /// Kept as object; Connector.Close casts it to TaltevanBleModem for BluetoothLE links whose
        /// ModemType is TaltevanBleDongle.
        /// </summary>
        private object modem;
        private ModemType modemType = ModemType.Invalid;

        /// <summary>
        /// Cleared only by ConnectGate for the GPS gate, whose YcpMaster is told to ignore YCP
        /// packets.
        /// </summary>
        private bool isYcpSupported = true;

        /// <summary>
        /// Set by ConnectGate to the connection whose Ygs opened the gate; null for connections
        /// built directly by Create.
        /// </summary>
        private Connection parentConnection = null;

        private ConnectionAddress modemAddress;

        #endregion

        #region Properties

        public Connection ParentConnection
        {
            get { return this.parentConnection; }
        }

        public ICommunicationStream Stream
        {
            get { return this.stream; }
        }
        public ConnectionAddress ConnectionAddress
        {
            get { return this.address; }
        }

        public ModemType ModemType
        {
            get { return this.modemType; }
        }
        public YcpMaster Ycp
        {
            get { return this.ycp; }
        }

        public YgsMaster Ygs
        {
            get { return this.ygs; }
        }

        public AsciiLineStream Ascii
        {
            get { return this.ascii; }
        }

        public ConnectionAddress ModemAddress
        {
            get { return this.modemAddress; }
        }

        public object Modem
        {
            get { return this.modem; }
        }

        public bool IsOpen
        {
            get { return this.stream != null; }
        }

        public bool IsYcpSupported
        {
            get { return this.isYcpSupported; }
        }

        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Private, so instances come only from Create, which sets every field.
        /// </summary>
        Connection() { }

        public static Connection Create(ICommunicationStream stream, ConnectionAddress address, ModemType modemType = ModemType.Invalid, object modem = null, ConnectionAddress modemAddress=null, YcpMaster ycp = null)
        {
            // A caller-supplied YcpMaster is kept, as Connector does for BLE links that reuse the
            // modem's YcpMaster; otherwise a new one wraps the stream.
            if (ycp == null)
                ycp = new YcpMaster(stream, true);
            YgsMaster ygs = new YgsMaster(ycp);
            AsciiLineStream ascii = new AsciiLineStream(ycp);
            return new Connection()
            {
                stream = stream,
                address = address,
                modemType = modemType,
                modem = modem,
                modemAddress = modemAddress,
                ycp = ycp,
                ascii = ascii,
                ygs = ygs,
                isYcpSupported = true,
                parentConnection = null,
            };
        }

        #endregion

        #region Methods

        public static Connection Connect(ConnectionAddress connectionAddress, ConnectionAddress modemAddress = null, Connection gateServer = null)
        {
            return Connector.Connect(connectionAddress, modemAddress, gateServer);
        }

        public Connection ConnectGate(string gateName, string password = "", WaitHandle abortEvent=null)
        {
            YgsGateStream gateStream = this.Ygs.Connect(gateName, password, abortEvent);
            YcpMaster ycp = null;
            bool isYcpSupported = true;
            // For "GPS" in any letter case, the YcpMaster is made without a stream and set to
            // ignore YCP packets before the gate stream is attached. Other gates get a default
            // YcpMaster from Create.
            if (string.Compare(gateName, "GPS", true) == 0)
            {
                ycp = new YcpMaster(null, true);
                ycp.Reader.IgnoreYcpPackets = true;
                ycp.Stream = gateStream;
                isYcpSupported = false;
            }

            ConnectionAddress connectionAddress = new ConnectionAddress(ConnectionType.Gate, gateName);
            Connection connection = Create(gateStream, connectionAddress, ModemType.Invalid, null, null, ycp: ycp);
            // Create always sets isYcpSupported to true and parentConnection to null, so both are
            // overwritten here afterwards.
            connection.isYcpSupported = isYcpSupported;
            connection.parentConnection = this;
            return connection;
        }

        public void Close()
        {
            // Connector.Close reads Ycp and Stream from this object, so it must run before Detach
            // clears them.
            Connector.Close(this);
            Detach();
        }

        /// <summary>
        /// Unhooks the stream from the YcpMaster without closing it. It may be called more than
        /// once; ycp is null after the first call.
        /// </summary>
        public void Detach()
        {
            if (this.ycp != null)
                this.ycp.Stream = null;
            this.ycp = null;
            this.stream = null;
            this.modem = null;
            // Ygs, both addresses and the modem type are left as they are, so ConnectionAddress
            // stays readable after closing.
            this.ascii = null;
        }

        public void Dispose()
        {
            // Disposing runs the full Close, including the type-specific Connector.Close.
            Close();
        }
        #endregion 
    }
}
