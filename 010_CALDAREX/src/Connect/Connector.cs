/*
 * Turns a ConnectionAddress into an open Connection and tears it down again, choosing the
 * transport by address type. Serial and TCP open a stream directly, and Gate goes through an
 * existing connection's YGS. BluetoothLE opens a modem link, wraps it in a TaltevanBleModem and
 * hands that modem's YcpMaster to the new Connection. Closing mirrors this: the YcpMaster is
 * unhooked from the stream first, then the stream is closed according to its own type.
 */
using CALDAREX;
using CALDAREX.Collections;
using CALDAREX.Connect;
using CALDAREX.Connect.Modems;
using CALDAREX.IO;
using CALDAREX.Ycp;
using CALDAREX.Peldetro;
using System;
using System.Collections.Concurrent;
using CALDAREX.Ygs;

namespace CALDAREX.Connect
{
    /// <summary>
    /// Opens and closes links by address type. USB, Bluetooth and Taltevan24 are refused as not
    /// supported.
    /// </summary>
    public static class Connector
    {
        /// <summary>
        /// Opens a connection to the given address or throws on failure
        /// </summary>
        public static Connection Connect(ConnectionAddress connectionAddress, ConnectionAddress modemAddress=null, Connection gateServer=null)
        {
            // A null address is reported as InvalidParameter rather than surfacing as a
            // NullReferenceException.
            if (connectionAddress == null)
                throw new C4Exception(ErrorCode.InvalidParameter);
            if (connectionAddress.Type == ConnectionType.Serial)
                return Connection.Create(ConnectSerial(connectionAddress.Address, connectionAddress.BaudRate, connectionAddress.FlowControl), connectionAddress);
            if (connectionAddress.Type == ConnectionType.Usb)
                throw new C4Exception(ErrorCode.NotSupported);
            if (connectionAddress.Type == ConnectionType.Tcp)
                return Connection.Create(ConnectTcp(connectionAddress.Address, connectionAddress.PortNumber), connectionAddress);
            if (connectionAddress.Type == ConnectionType.Bluetooth)
                throw new C4Exception(ErrorCode.NotSupported);
            if (connectionAddress.Type == ConnectionType.Gate)
            {
                if (gateServer == null)
                    throw new C4Exception(ErrorCode.InvalidParameter, "GateServer must be present.");
                // The gate opens with an empty password and no abort event, and gateServer becomes
                // the new connection's parent.
                return gateServer.ConnectGate(connectionAddress.Address);
            }
            if (connectionAddress.Type == ConnectionType.BluetoothLE)
            {
                ICommunicationStream modemStream = null;
                // Without a modem address, TaltevanBleModem.OpenUsbModem opens the modem and also
                // fills modemAddress, which is later stored on the Connection.
                if (modemAddress == null)
                    modemStream = TaltevanBleModem.OpenUsbModem(out modemAddress);
                else
                    modemStream = ConnectSerial(modemAddress.Address, modemAddress.BaudRate, modemAddress.FlowControl);
                YcpMaster ycp = new YcpMaster(modemStream, true);
                // The modem talks through this YcpMaster, and Connection.Create receives the same
                // one, so no second YcpMaster is built on the same stream.
                CALDAREX.Connect.Modems.TaltevanBleModem c4BleModem =new TaltevanBleModem(ycp, true);

                try
                {
                    // Queried before connecting; an exception here reaches the catch, which closes
                    // the modem stream.
                    TaltevanBleModem.ModemInfo mi= c4BleModem.GetModemInfo(null);

                    // Three seconds is the per-request timeout passed to the modem's Connect.
                    ICommunicationStream w = ConnectBle(c4BleModem, connectionAddress.Address, 3);
                    return Connection.Create(w, connectionAddress, ModemType.TaltevanBleDongle, c4BleModem, modemAddress, ycp);
                }
                catch
                {
                    // Unhooks the modem and the YcpMaster from the stream before closing it, then
                    // rethrows the original exception.
                    c4BleModem.Ycp = null;
                    ycp.Stream = null;
                    Connector.Close(modemStream);
                    throw;
                }
            }
            if (connectionAddress.Type == ConnectionType.Taltevan24)
                throw new C4Exception(ErrorCode.NotSupported);
            if (connectionAddress.Type == ConnectionType.Invalid)
                throw new C4Exception(ErrorCode.InvalidParameter);
            throw new C4Exception(ErrorCode.NotSupported);
        }

        #region Closing

        public static void Close(ICommunicationStream stream)
        {
            // TCP sockets and gate streams close themselves; any other stream goes to
            // Platform.PortProvider, which also opens the serial ports in ConnectSerial.
            if (stream is TcpSocket)
            {
                (stream as TcpSocket).Close();
            }
            else if (stream is YgsGateStream)
            {
                (stream as YgsGateStream).Close();
            }
            else
                Platform.PortProvider.ClosePort(stream);
        }

        public static void Close(Connection connection)
        {
            ConnectionType type = connection.ConnectionAddress.Type;
            YcpMaster ycp = connection.Ycp;
            ICommunicationStream stream = connection.Stream;

            // Serial, TCP and Gate share one sequence: detach the YcpMaster so it no longer uses
            // the stream, then close the stream.
            if (type == ConnectionType.Serial)
            {
                if (ycp != null)
                    ycp.Stream = null;
                Connector.Close(stream);
            }
            else if (type == ConnectionType.Tcp)
            {
                if (ycp != null)
                    ycp.Stream = null;
                Connector.Close(stream);
            }
            else if (type == ConnectionType.Gate)
            {
                if (ycp != null)
                    ycp.Stream = null;
                Connector.Close(stream);
            }
            else if (type == ConnectionType.BluetoothLE && connection.ModemType == ModemType.TaltevanBleDongle)
            {
                TaltevanBleModem mi = connection.Modem as TaltevanBleModem;
                // A BLE connection without a TaltevanBleModem returns without closing anything.
                if (mi == null)
                    return;
                try
                {
                    // When the modem's YcpMaster differs from the connection's, the connection's
                    // one is detached, and a modem YcpMaster without a stream is given the stream
                    // before the final cleanup.
                    if (mi.Ycp != ycp)
                    {
                        ycp.Stream = null;
                    }
                    if (mi.Ycp != null)
                    {
                        if (mi.Ycp.Stream == null)
                            mi.Ycp.Stream = stream;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // Runs even when the try block throws: both YcpMasters are detached, the modem
                    // loses its YcpMaster, and a non-null stream is closed.
                    if (ycp != null)
                        ycp.Stream = null;
                    YcpMaster modemYcp = mi.Ycp;
                    if (modemYcp != null)
                    {
                        modemYcp.Stream = null;
                        mi.Ycp = null;
                    }
                    if (stream != null)
                        Close(stream);
                }
            }
            else if (type == ConnectionType.Taltevan24)
            {
                // Taltevan24, and every type without a branch such as Usb, Bluetooth and Invalid,
                // throws NotSupported.
                throw new C4Exception(ErrorCode.NotSupported);
            }
            else
            {
                throw new C4Exception(ErrorCode.NotSupported);
            }
        }
        #endregion

        #region Functions
        public static ICommunicationStreamRS232 ConnectSerial(string portName, int baudRate, bool flowControl=false)
        {
            // The returned stream is also an ICommunicationStreamRS232, which is what lets
            // FirmwareLoader.EnterLoaderMode change its baud rate.
            return Platform.PortProvider.OpenSerialPort(portName, baudRate, flowControl);
        }

        public static ICommunicationStream ConnectTcp(string peerAddress, ushort portNumber)
        {
            return new TcpSocket(peerAddress, portNumber);
        }

        public static ICommunicationStream ConnectBle(TaltevanBleModem modem, string peerAddress, byte requestTimeoutSeconds = 3)
        {
            modem.Connect(peerAddress, requestTimeoutSeconds, true, null);
            // After Connect, the stream to the peer is the one the modem's YcpMaster holds, and
            // that is what is returned.
            return modem.Ycp.Stream;
        }
        #endregion
    }
}
