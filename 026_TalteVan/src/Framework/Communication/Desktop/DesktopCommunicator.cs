/*
 * Runs a line-based ASCII request/reply protocol for a desktop client over a USB serial port or
 * Bluetooth, and can instead bridge raw bytes between Bluetooth and the probe. The constructor
 * starts a background thread that test-opens both ports once and then loops on _mode. In
 * CommunicationOn it opens the ports, locks onto whichever first shows incoming bytes and calls
 * DataReceived. In BluetoothToProbeDirectOn it runs BluetoothToProbeDirect, and in any other mode
 * it closes the ports and waits on _modeChangeEvent, which the Mode setter signals. DataReceived
 * cuts the bytes into lines, ProcessRequest checks the optional id/checksum frame and hands the
 * command to CommandProcessor, and SendResponse writes the reply framed with the same id.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CALDAREX;
using CALDAREX.IO;
using TalteVan.Framework.Communication.Desktop.Commands;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using HardwareLibraryMappings = TalteVan.Globals.HardwareLibraryMappings;
using TalteVan.Localization;

namespace TalteVan.Framework.Communication.Desktop
{
    public sealed class DesktopCommunicator : IDisposable
    {
        /// <summary>
        /// Told which client, Communication or ProbeDirect, needs CPU speed as Mode changes; the
        /// port-only constructor leaves it unset.
        /// </summary>
        private readonly CpuSpeedDriver _cpuSpeedDriver;

        /// <summary>
        /// 32000 bytes; holds the unfinished line from index 0 up to _receiveBufferOffset.
        /// </summary>
        private readonly byte[] _receiveBuffer = new byte[0x7d00];
        /// <summary>
        /// 32000 bytes; SendResponse refuses any reply longer than this.
        /// </summary>
        private readonly byte[] _sendBuffer = new byte[0x7d00];
        /// <summary>
        /// Number of bytes of the current unfinished line kept at the start of _receiveBuffer.
        /// </summary>
        private int _receiveBufferOffset;
        /// <summary>
        /// UTC time of the last read chunk. It is used to drop a stale partial line after
        /// MaxPacketTransferTime and to drop the whole connection after KeepAliveMaxInterval.
        /// </summary>
        private DateTime _lastReceivedTime;
        /// <summary>
        /// Id of the request being answered when it came in a checksummed frame. It is reset to
        /// null for every request, so replies to plain requests are sent unframed.
        /// </summary>
        private int? _lastRequestId;
        private readonly CommandProcessor _commandProcessor;
        /// <summary>
        /// Port the client is using and the one SendResponse writes to; null until some port shows
        /// incoming bytes or after the connection is dropped.
        /// </summary>
        private ICommunicationStreamRS232 _currentSerialPort;
        private DesktopCommunicatorMode _mode;
        /// <summary>
        /// Auto-reset, so each Set releases one wait of the port thread while it idles outside the
        /// active modes.
        /// </summary>
        private readonly EventWaitHandle _modeChangeEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        private bool _isDisposed;

        public DesktopCommunicator(CpuSpeedDriver cpuSpeedDriver) : this(cpuSpeedDriver, false)
        {
        }

        public DesktopCommunicator(CpuSpeedDriver cpuSpeedDriver, bool disableBluetoothSupport)
        {
            _cpuSpeedDriver = cpuSpeedDriver;
            // Captured by the thread together with the disableBluetoothSupport parameter; once set
            // true, that port is never opened again by this thread.
            var disableUsbSupport = false;
            _commandProcessor = new CommandProcessor(this);
            new Thread(() =>
                {
                    // Pauses about 3000 ms before touching hardware, with _isDisposed passed as
                    // the cancel condition.
                    GlobalUtilities.SleepWithCancel(3000, () => _isDisposed);

                    // USB and Bluetooth ports owned by this thread; the finally block closes
                    // whichever is still open when the loop ends or throws.
                    ICommunicationStreamRS232 controlPort = null;
                    ICommunicationStreamRS232 bluetoothPort = null;
                    try
                    {
                        /* Test open USB */
                        try
                        {
                            // Opens and closes the port once just to learn whether USB works; any
                            // failure disables USB and posts a notification.
                            var tempUsbPort = OpenUsbPort();
                            GlobalHardwareControl.ClosePort(tempUsbPort);
                        }
                        catch
                        {
                            disableUsbSupport = true;
                            GlobalHardwareControl.SendSystemNotification("Unable to open USB port (#1001)");
                        }

                        /* Test open Bluetooth */
                        try
                        {
                            // On the desktop, Bluetooth always counts as unavailable: the thrown
                            // IOException lands in the catch, which disables it without a
                            // notification.
                            if (GlobalConstants.IsRunningOnDesktop)
                            {
                                throw new IOException();
                            }

                            var tempBluetoothPort = HardwareLibraryMappings.HardwareBridge.MainboardOpenBluetoothPort();
                            GlobalHardwareControl.ClosePort(tempBluetoothPort);
                        }
                        catch
                        {
                            disableBluetoothSupport = true;
                            if (!GlobalConstants.IsRunningOnDesktop)
                            {
                                GlobalHardwareControl.SendSystemNotification("Unable to open Bluetooth port (#1002)");
                            }
                        }

                        // Even when the port opens, Bluetooth stays disabled unless the initial
                        // check and configuration with the handheld's serial number succeeds.
                        if (!disableBluetoothSupport && !GlobalHardwareControl.BluetoothInitialCheckAndConfiguration(FrameworkSettings.GetHandheldInfo().SerialNumber))
                        {
                            disableBluetoothSupport = true;
                        }

                        // Each pass acts on the current _mode; the loop ends once Dispose sets
                        // _isDisposed.
                        while (!_isDisposed)
                        {
                            if (_mode == DesktopCommunicatorMode.BluetoothToProbeDirectOn)
                            {
                                // Blocks until the mode changes. On the device it closes the
                                // Bluetooth port and nulls bluetoothPort on exit, so
                                // CommunicationOn reopens it.
                                BluetoothToProbeDirect(ref bluetoothPort);
                            }
                            else if (_mode != DesktopCommunicatorMode.CommunicationOn)
                            {
                                // Outside both active modes, each open port is closed and powered
                                // down and the connection info is cleared. The thread then blocks
                                // until Mode is assigned; Dispose assigns Off, which wakes it to
                                // see _isDisposed and leave.
                                if (controlPort != null)
                                {
                                    ConnectedClientName = null;
                                    ConnectionType = ConnectionType.None;
                                    GlobalHardwareControl.ClosePort(controlPort);
                                    GlobalHardwareControl.PowerUsbOff();
                                    // The selected port is forgotten only if it is the one being
                                    // closed, so SendResponse never keeps a closed port.
                                    if (_currentSerialPort == controlPort)
                                    {
                                        _currentSerialPort = null;
                                    }
                                    controlPort = null;
                                }
                                if (bluetoothPort != null)
                                {
                                    ConnectedClientName = null;
                                    ConnectionType = ConnectionType.None;
                                    GlobalHardwareControl.ClosePort(bluetoothPort);
                                    HardwareLibraryMappings.HardwareBridge.MainboardPowerBluetooth = false;
                                    if (_currentSerialPort == bluetoothPort)
                                    {
                                        _currentSerialPort = null;
                                    }
                                    bluetoothPort = null;
                                }

                                _modeChangeEvent.WaitOne();
                            }
                            else
                            {
                                // Ports are powered and opened lazily on the first pass in
                                // CommunicationOn and stay open while the mode holds.
                                if (!disableUsbSupport && controlPort == null)
                                {
                                    GlobalHardwareControl.PowerUsbOn();
                                    controlPort = OpenUsbPort();
                                }
                                if (!disableBluetoothSupport && bluetoothPort == null)
                                {
                                    HardwareLibraryMappings.HardwareBridge.MainboardPowerBluetooth = true;
                                    bluetoothPort = HardwareLibraryMappings.HardwareBridge.MainboardOpenBluetoothPort();
                                }
                                // No client yet: the first port with unread bytes wins, and USB is
                                // checked before Bluetooth when both have data.
                                if (_currentSerialPort == null)
                                {
                                    if (controlPort != null && controlPort.BytesInReadBuffer > 0)
                                    {
                                        _currentSerialPort = controlPort;
                                        ConnectionType = ConnectionType.Usb;
                                    }
                                    else if (bluetoothPort != null && bluetoothPort.BytesInReadBuffer > 0)
                                    {
                                        _currentSerialPort = bluetoothPort;
                                        ConnectionType = ConnectionType.Bluetooth;
                                    }
                                }
                                // Once a port is chosen, input that arrives on the other port is
                                // discarded, so a second client's bytes don't pile up.
                                if (_currentSerialPort == controlPort)
                                {
                                    if (bluetoothPort != null)
                                    {
                                        bluetoothPort.ClearReadBuffer();
                                    }
                                }
                                else if (_currentSerialPort == bluetoothPort && controlPort != null)
                                {
                                    controlPort.ClearReadBuffer();
                                }

                                // Idle polling is 250 ms without a client and 10 ms with one.
                                if (_currentSerialPort == null)
                                {
                                    Thread.Sleep(250);
                                }
                                else
                                {
                                    if (_currentSerialPort.BytesInReadBuffer > 0)
                                    {
                                        DataReceived();
                                    }
                                    else
                                    {
                                        Thread.Sleep(10);
                                    }

                                    // After KeepAliveMaxInterval with no bytes, the client is
                                    // dropped but both ports stay open; the next port to show data
                                    // is selected afresh.
                                    if (_lastReceivedTime.Add(CommunicationUtilities.KeepAliveMaxInterval) < DateTime.UtcNow)
                                    {
                                        _currentSerialPort = null;
                                        ConnectedClientName = null;
                                        ConnectionType = ConnectionType.None;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Runs on every exit, including an exception while opening a port, so
                        // ports are closed and USB power is cut. Bluetooth power is touched only
                        // off the desktop.
                        if (controlPort != null)
                        {
                            GlobalHardwareControl.ClosePort(controlPort);
                        }
                        if (bluetoothPort != null)
                        {
                            GlobalHardwareControl.ClosePort(bluetoothPort);
                        }
                        if (!GlobalConstants.IsRunningOnDesktop)
                        {
                            HardwareLibraryMappings.HardwareBridge.MainboardPowerBluetooth = false;
                        }
                        GlobalHardwareControl.PowerUsbOff();
                    }
                })
            {IsBackground = true}.Start();
        }

        /// <summary>
        /// Serves a port the caller opened (an in-memory line in tests) instead of the USB and
        /// Bluetooth ports: no port thread runs, the caller calls DataReceived when data arrives.
        /// </summary>
        internal DesktopCommunicator(ICommunicationStreamRS232 port)
        {
            _commandProcessor = new CommandProcessor(this);
            _currentSerialPort = port;
            // Assigns the field directly, bypassing the Mode setter, so no CpuSpeedDriver call is
            // made; this constructor never sets that driver.
            _mode = DesktopCommunicatorMode.CommunicationOn;
        }

        /// <summary>
        /// Returns an open port on the client's USB serial line; the thread treats any exception
        /// from here as USB being unavailable.
        /// </summary>
        private static ICommunicationStreamRS232 OpenUsbPort()
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                var comPort = new ComPort
                                  {
                                      BaudRate = 115200
                                  };
                // Open reports a port it can't open by returning false; the caller expects an
                // exception then, as from the handheld's port.
                if (!comPort.Open("COM200"))
                {
                    comPort.Dispose();
                    throw new IOException("Cannot open serial port");
                }
                return comPort;
            }
            else
            {
                var comPort = new CALDAREX.Windows.ComPort();
                comPort.SetTimeout(200); // 200 ms
                comPort.Open("COM0");
                return comPort;
            }
        }

        /// <summary>
        /// A real change releases the CPU-speed client of the old mode and requests the one for the
        /// new mode. Example: CommunicationOn to BluetoothToProbeDirectOn calls
        /// ClientOff(Communication), then ClientOn(ProbeDirect); Off has no client.
        /// </summary>
        public DesktopCommunicatorMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value)
                {
                    if (_mode == DesktopCommunicatorMode.CommunicationOn)
                    {
                        _cpuSpeedDriver.ClientOff(CpuSpeedDriverClient.Communication);
                    }
                    else if (_mode == DesktopCommunicatorMode.BluetoothToProbeDirectOn)
                    {
                        _cpuSpeedDriver.ClientOff(CpuSpeedDriverClient.ProbeDirect);
                    }

                    _mode = value;

                    if (_mode == DesktopCommunicatorMode.CommunicationOn)
                    {
                        _cpuSpeedDriver.ClientOn(CpuSpeedDriverClient.Communication);
                    }
                    else if (_mode == DesktopCommunicatorMode.BluetoothToProbeDirectOn)
                    {
                        _cpuSpeedDriver.ClientOn(CpuSpeedDriverClient.ProbeDirect);
                    }
                }

                // Signalled even when the value is unchanged, so a waiting port thread wakes and
                // re-reads _mode.
                _modeChangeEvent.Set();
            }
        }

        public bool IsAdminModeOn { get; internal set; }

        /// <summary>
        /// Set by the port thread when it chooses a port and reset to None when the connection is
        /// dropped or the port is closed.
        /// </summary>
        public ConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// Set by the Ping command and cleared whenever the connection is dropped.
        /// </summary>
        public string ConnectedClientName { get; internal set; }

        /// <summary>
        /// Reads everything waiting on _currentSerialPort and appends it to the partial line,
        /// submitting finished lines to ProcessRequest. Any exception is saved as an assert report
        /// and swallowed, so the port thread keeps running.
        /// </summary>
        internal void DataReceived()
        {
            try
            {
                while (_currentSerialPort.BytesInReadBuffer > 0)
                {
                    // A partial line older than MaxPacketTransferTime is abandoned before new
                    // bytes are appended.
                    if (_lastReceivedTime + CommunicationUtilities.MaxPacketTransferTime < DateTime.UtcNow)
                    {
                        _receiveBufferOffset = 0;
                    }
                    // A line that fills all 32000 bytes without ending is discarded, and ERROR
                    // Request too long is sent; reading then continues into an empty buffer.
                    if (_receiveBufferOffset == _receiveBuffer.Length)
                    {
                        _receiveBufferOffset = 0;
                        SendError("Request too long");
                    }
                    var bytesToRead = _currentSerialPort.BytesInReadBuffer;
                    // Capped to the free space, so ReadNow never writes past the buffer end.
                    if (bytesToRead > _receiveBuffer.Length - _receiveBufferOffset)
                    {
                        bytesToRead = _receiveBuffer.Length - _receiveBufferOffset;
                    }
                    bytesToRead = _currentSerialPort.ReadNow(_receiveBuffer, _receiveBufferOffset, bytesToRead);
                    for (var i = 0; i < bytesToRead; i++)
                    {
                        var b = _receiveBuffer[_receiveBufferOffset + i];
                        var removeCharacter = false;
                        if (b == '\n' || b == '\r')
                        {
                            // A line ending submits only when it is the chunk's last byte, or its
                            // second-to-last byte followed by another CR or LF. Example:
                            // "PING\r\n" read at offset 0 has '\r' at i=4, the second-to-last
                            // byte, followed by '\n', so "PING" (bytes 0 to 3) goes to
                            // ProcessRequest.
                            if (i == bytesToRead - 1 || (i == bytesToRead - 2 && (_receiveBuffer[_receiveBufferOffset + bytesToRead - 1] == '\n' || _receiveBuffer[_receiveBufferOffset + bytesToRead - 1] == '\r')))
                            {
                                var request = Encoding.ASCII.GetString(_receiveBuffer, 0, _receiveBufferOffset + i).Trim();
                                ProcessRequest(request);
                            }
                            // Any CR or LF, submitted or not, resets the line, like any other
                            // control or non-ASCII byte. The bytes before it are dropped, and the
                            // rest of the chunk moves to index 0 with the offset back at zero.
                            removeCharacter = true;
                        }
                        else if (b < 32 || b > 127)
                        {
                            removeCharacter = true;
                        }
                        if (removeCharacter)
                        {
                            if (i + 1 < bytesToRead)
                            {
                                Buffer.BlockCopy(_receiveBuffer, _receiveBufferOffset + i + 1, _receiveBuffer, 0, bytesToRead - i - 1);
                            }
                            _receiveBufferOffset = 0;
                            bytesToRead -= i + 1;
                            i = 0;
                        }
                    }
                    // Bytes left after the scan stay as the partial line, and the timestamp starts
                    // its expiry clock.
                    _receiveBufferOffset += bytesToRead;
                    _lastReceivedTime = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                GlobalUtilities.SaveAssertReport(ex);
            }
        }

        /// <summary>
        /// A request starting with '$' must be framed as "$IIII$CCCC$ payload", with a hex id in
        /// characters 1 to 4, a hex checksum in 6 to 9, '$' at 10, a space at 11 and the payload
        /// from 12. The checksum must equal GetChecksum of the payload. Example: "$002A$CCCC$ PING"
        /// gives id 42 and payload "PING". Malformed or mismatched frames get no reply at all.
        /// </summary>
        private void ProcessRequest(string request)
        {
            try
            {
                // Cleared first so that neither a plain request nor a rejected frame reuses the
                // previous request's id.
                _lastRequestId = null;

                var checksumRequired = request.StartsWith("$");
                
                if (checksumRequired)
                {
                    if (request.Length < 12 || request[5] != '$' || request[10] != '$' || request[11] != ' ')
                    {
                        return;
                    }

                    int requestId;
                    if (!GlobalUtilities.Int32TryParse(request.Substring(1, 4), System.Globalization.NumberStyles.HexNumber, System.Globalization.NumberFormatInfo.InvariantInfo, out requestId))
                    {
                        return;
                    }
                    int requestChecksum;
                    if (!GlobalUtilities.Int32TryParse(request.Substring(6, 4), System.Globalization.NumberStyles.HexNumber, System.Globalization.NumberFormatInfo.InvariantInfo, out requestChecksum))
                    {
                        return;
                    }

                    request = request.Substring(12);
                    var correctRequestChecksum = CommunicationUtilities.GetChecksum(request);
                    if (requestChecksum != correctRequestChecksum)
                    {
                        return;
                    }

                    _lastRequestId = requestId;
                }

                // Checked after framing, so BUSY carries the request's id; every mode other than
                // CommunicationOn answers BUSY.
                if (Mode != DesktopCommunicatorMode.CommunicationOn)
                {
                    SendResponse("BUSY");
                    return;
                }

                // The first field is the command name and the rest are its parameters; an empty
                // request is ignored.
                var requestParameters = CommunicationUtilities.SplitParameters(request);
                if (requestParameters.Length == 0)
                {
                    return;
                }
                var command = requestParameters[0];
                requestParameters = requestParameters.Skip(1).ToArray();

                _commandProcessor.ProcessCommand(command, requestParameters);

            }
            catch (ArgumentException e)
            {
                // An ArgumentException becomes "ERROR <message>"; any other exception becomes
                // "ERROR Internal Error <message>".
                SendError(e.GetCompactFrameworkDisplayInfo());
            }
            catch (Exception e)
            {
                SendInternalError(e.GetCompactFrameworkDisplayInfo());
            }
        }

        /// <summary>
        /// Encodes each field with EncodeObject and joins them with spaces. When the request was
        /// framed, the reply is "%IIII%CCCC% payload", with the same id and a checksum over the
        /// payload; for id 42 it starts "%002A%". CRLF ends every reply, and nothing is sent after
        /// Dispose.
        /// </summary>
        internal void SendResponse(params object[] responseFields)
        {
            try
            {
                if (_isDisposed)
                {
                    return;
                }

                var response = string.Join(" ", responseFields.Select(o => CommunicationUtilities.EncodeObject(o)).ToArray());
                if (_lastRequestId.HasValue)
                {
                    response = "%" + _lastRequestId.Value.ToString("X4", System.Globalization.NumberFormatInfo.InvariantInfo) + "%" + CommunicationUtilities.GetChecksum(response).ToString("X4", System.Globalization.NumberFormatInfo.InvariantInfo) + "% " + response;
                }
                response += "\r\n";
                // The character count is compared with the buffer size, which holds because ASCII
                // encodes one byte per character.
                if (response.Length > _sendBuffer.Length)
                {
                    SendInternalError("Response Too Long");
                    return;
                }

                // The field is read once here, because the port thread can set it to null at any
                // time.
                var serialPort = _currentSerialPort;
                var responseLength = Encoding.ASCII.GetBytes(response, 0, response.Length, _sendBuffer, 0);
                serialPort.WriteBuffer(_sendBuffer, 0, responseLength);
            }
            catch (ArgumentException e)
            {
                SendInternalError(e.GetCompactFrameworkDisplayInfo());
            }
        }

        /// <summary>
        /// Swallows every exception, so reporting an error can't fail the caller.
        /// </summary>
        private void SendError(string error)
        {
            try
            {
                SendResponse("ERROR", error);
            }
            catch
            {
            }
        }

        internal void SendInternalError(string error)
        {
            SendError("Internal Error " + error);
        }

        /// <summary>
        /// Bridges raw bytes between Bluetooth and the probe until the mode leaves
        /// BluetoothToProbeDirectOn. A helper thread moves probe input into probeInBuffer and
        /// drains pcInBuffer to the probe, while this thread moves Bluetooth input into pcInBuffer
        /// and drains probeInBuffer to Bluetooth. On the desktop it only notifies and sleeps 1 s,
        /// and the main loop calls it again while the mode holds.
        /// </summary>
        private void BluetoothToProbeDirect(ref ICommunicationStreamRS232 bluetoothPort)
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                GlobalHardwareControl.SendSystemNotification(Lang.HH_Other_NotImplementedForTheDesktopEmulator, 1000);
                Thread.Sleep(1000);
                return;
            }

            // Probe and Bluetooth power come on here; the finally block turns both off.
            GlobalHardwareControl.ProbePowerOn();
            HardwareLibraryMappings.HardwareBridge.MainboardPowerBluetooth = true;

            ICommunicationStreamRS232 probePort = null;
            try
            {
                if (bluetoothPort == null)
                {
                    bluetoothPort = HardwareLibraryMappings.HardwareBridge.MainboardOpenBluetoothPort();
                }
                probePort = HardwareLibraryMappings.HardwareBridge.MainboardOpenAdvPort();
                var localBluetoothPort = bluetoothPort;

                // Each direction has a 16,777,216-byte queue whose filled length is the matching
                // position variable.
                var probeInBuffer = new byte[0x1000000];
                var probeInBufferPosition = 0;

                var pcInBuffer = new byte[0x1000000];
                var pcInBufferPosition = 0;

                var probeToPcThread = new Thread(() =>
                {
                    try
                    {
                        var localBuffer = new byte[1024];

                        while (_mode == DesktopCommunicatorMode.BluetoothToProbeDirectOn)
                        {
                            // The probe is read only while at least 1024 bytes are free; otherwise
                            // the pass counts as an empty read and goes on to writing.
                            var bytesRead = probeInBufferPosition >= probeInBuffer.Length - 1024 ? 0 : probePort.ReadNow(localBuffer, 0, 1024);
                            if (bytesRead > 0)
                            {
                                lock (probeInBuffer)
                                {
                                    Buffer.BlockCopy(localBuffer, 0, probeInBuffer, probeInBufferPosition, bytesRead);
                                    probeInBufferPosition += bytesRead;
                                }
                            }
                            else
                            {
                                var bytesToWrite = Math.Min(pcInBufferPosition, 1024);
                                // At most 1024 queued bytes are written per pass, and only once
                                // the port's write buffer is empty. The rest shifts to the front
                                // of the queue under the lock.
                                if (bytesToWrite > 0 && probePort.BytesInWriteBuffer == 0)
                                {
                                    lock (pcInBuffer)
                                    {
                                        Buffer.BlockCopy(pcInBuffer, 0, localBuffer, 0, bytesToWrite);
                                        pcInBufferPosition -= bytesToWrite;
                                        if (pcInBufferPosition > 0)
                                        {
                                            Buffer.BlockCopy(pcInBuffer, bytesToWrite, pcInBuffer, 0, pcInBufferPosition);
                                        }
                                    }
                                    probePort.WriteBuffer(localBuffer, 0, bytesToWrite);
                                }

                                if (bytesRead == 0 && bytesToWrite == 0)
                                {
                                    // Sleeps 5 ms only when the pass neither read nor wrote
                                    // anything.
                                    Thread.Sleep(5);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalHardwareControl.SendSystemNotification(ex.GetCompactFrameworkDisplayInfo());
                    }
                });
                probeToPcThread.Start();

                var buffer = new byte[1024];
                while (_mode == DesktopCommunicatorMode.BluetoothToProbeDirectOn)
                {
                    var bytesRead = pcInBufferPosition >= pcInBuffer.Length - 1024 ? 0 : localBluetoothPort.ReadNow(buffer, 0, 1024);
                    if (bytesRead > 0)
                    {
                        lock (pcInBuffer)
                        {
                            Buffer.BlockCopy(buffer, 0, pcInBuffer, pcInBufferPosition, bytesRead);
                            pcInBufferPosition += bytesRead;
                        }
                    }
                    else
                    {
                        var bytesToWrite = Math.Min(probeInBufferPosition, 1024);
                        if (bytesToWrite > 0 && localBluetoothPort.BytesInWriteBuffer == 0)
                        {
                            lock (probeInBuffer)
                            {
                                Buffer.BlockCopy(probeInBuffer, 0, buffer, 0, bytesToWrite);
                                probeInBufferPosition -= bytesToWrite;
                                if (probeInBufferPosition > 0)
                                {
                                    Buffer.BlockCopy(probeInBuffer, bytesToWrite, probeInBuffer, 0, probeInBufferPosition);
                                }
                            }
                            localBluetoothPort.WriteBuffer(buffer, 0, bytesToWrite);
                        }

                        if (bytesRead == 0 && bytesToWrite == 0)
                        {
                            Thread.Sleep(5);
                        }
                    }
                }
                // Waits for the helper thread to see the mode change and exit before the finally
                // block closes its probe port.
                probeToPcThread.Join();
            }
            catch (Exception ex)
            {
                // Failures are shown as a system notification, and the finally block still
                // releases both ports and the power.
                GlobalHardwareControl.SendSystemNotification(ex.GetCompactFrameworkDisplayInfo());
            }
            finally
            {
                if (probePort != null)
                {
                    GlobalHardwareControl.ClosePort(probePort);
                }
                // The Bluetooth port is closed and the caller's reference is cleared, so the
                // main loop opens a fresh port afterwards.
                if (bluetoothPort != null)
                {
                    GlobalHardwareControl.ClosePort(bluetoothPort);
                    if (_currentSerialPort == bluetoothPort)
                    {
                        _currentSerialPort = null;
                    }
                    bluetoothPort = null;
                }
                HardwareLibraryMappings.HardwareBridge.MainboardPowerBluetooth = false;
                GlobalHardwareControl.ProbePowerOff();
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Set before Mode so that the port thread loop and SendResponse stop. Assigning Off
            // then releases the CPU client and wakes the waiting thread, which exits and closes
            // its ports in its finally block.
            _isDisposed = true;

            Mode = DesktopCommunicatorMode.Off;
        }
    }
}
