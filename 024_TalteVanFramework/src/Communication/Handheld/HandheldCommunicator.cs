/*
 * Runs framed request and reply exchanges with a handheld device over an input and an output
 * stream. Each command is sent as "\r\n$id$checksum$ payload\r\n". Reply bytes are then gathered
 * until a line end and must carry a "%id%checksum% " header that matches the request id and the
 * payload checksum. Only then are the fields handed to the command. Each outcome updates
 * DeviceStatus, which raises DeviceStatusChanged. A background thread started by the constructor
 * pings and reads device info once, then pings whenever the line has been quiet too long, and
 * every exchange holds _syncRoot.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Threading;
using TalteVan.Globals;
using TalteVan.Framework.Communication.Handheld.Commands;

namespace TalteVan.Framework.Communication.Handheld
{
  public sealed class HandheldCommunicator : IDisposable
  {
    /// <summary>
    /// Two seconds shorter than the utility maximum. The keep-alive loop wakes every 2000 ms to
    /// compare it with the time of the last received data.
    /// </summary>
    private static readonly TimeSpan KeepAliveInterval = CommunicationUtilities.KeepAliveMaxInterval.Add(TimeSpan.FromSeconds(-2));

    private readonly Stream _currentInStream;
    private readonly Stream _currentOutStream;
    private readonly object _syncRoot = new object();
    /// <summary>
    /// Shared by every call and only touched under _syncRoot; each send and each reply is limited
    /// to 32000 characters or bytes.
    /// </summary>
    private readonly byte[] _receiveBuffer = new byte[32000];
    private DeviceStatus _deviceStatus;
    /// <summary>
    /// Wraps before 65535, so every id fits in four hex digits.
    /// </summary>
    private int _nextCommandId = 0;
    private DateTime _lastReceivedDataTime;
    private readonly Action _additionalDisposeLogic;

    /// <summary>
    /// Counts failed commands with no usable reply; the third in a row sets NotConnected.
    /// </summary>
    private int _deviceNotRespondingOnConsecutiveCommandsCount = 0;

    public HandheldCommunicator(Stream inStream, Stream outStream, Action additionalDisposeLogic)
    {
      _currentInStream = inStream;
      _currentOutStream = outStream;
      _additionalDisposeLogic = additionalDisposeLogic;

      // The constructor returns before the handshake finishes, and status events may fire on this
      // background thread.
      new Thread(ConnectionKeepAliveAndGetInfo) { IsBackground = true }.Start();
    }

    public InfoCommandResult DeviceInfo { get; private set; }

    public DeviceStatus DeviceStatus
    {
      get
      {
        return _deviceStatus;
      }
      private set
      {
        if (_deviceStatus == value)
          return;

        _deviceStatus = value;

        var handler = DeviceStatusChanged;
        if (handler != null)
          handler(this, new EventArgs());
      }
    }

    public event EventHandler DeviceStatusChanged;

    private void ConnectionKeepAliveAndGetInfo()
    {
      // Holding the lock across both commands makes other callers wait until the handshake is
      // done. ProcessCommand takes the same lock again, which Monitor allows on the same thread.
      lock (_syncRoot)
      {
        ProcessCommand(new PingCommand());

        var infoCommand = new InfoCommand();
        ProcessCommand(infoCommand);
        // DeviceInfo stays null if INFO fails.
        if (infoCommand.CompletedSuccessfully)
          DeviceInfo = infoCommand.Result;
      }

      var pingFailCount = 0;
      while (!_isDisposed)
      {
        GlobalUtilities.SleepWithCancel(2000, () => _isDisposed);

        // _lastReceivedDataTime starts at DateTime.MinValue, so the first pass always pings.
        if (_lastReceivedDataTime + KeepAliveInterval >= DateTime.UtcNow)
          continue;

        var pingCommand = new PingCommand();

        ProcessCommand(pingCommand);

        if (pingCommand.CompletedSuccessfully)
        {
          pingFailCount = 0;
          continue;
        }

        pingFailCount++;

        // The loop ends on the fourth consecutive failed ping.
        if (pingFailCount <= 3)
          continue;

        DeviceStatus = DeviceStatus.NotConnected;
        break;
      }
    }

    public void ProcessCommand(CommandBase command)
    {
      lock (_syncRoot)
      {
        try
        {
          var id = _nextCommandId;
          _nextCommandId = (_nextCommandId + 1) % 65535;
          // The checksum is computed over this space-joined payload of the name and the encoded
          // parameters.
          var sendString = string.Join(" ", new object[] { command.Name }.Concat(command.Parameters).Select(CommunicationUtilities.EncodeObject).ToArray());
          // Example: id 10 gives the frame "\r\n$000A$<checksum>$ PING <name>\r\n".
          sendString = "\r\n$" + id.ToString("X4", NumberFormatInfo.InvariantInfo) +
            "$" + CommunicationUtilities.GetChecksum(sendString).ToString("X4", NumberFormatInfo.InvariantInfo) +
            "$ " + sendString + "\r\n";
          if (sendString.Length > 32000)
            throw new IOException("Command data too long");
          var sendData = Encoding.ASCII.GetBytes(sendString);
          // When the byte count is a multiple of 16, an extra CR LF is prepended, so the length is
          // no longer a multiple of 16.
          if (sendData.Length % 16 == 0)
            sendData = new byte[] { 13, 10 }.Concat(sendData).ToArray();
          _currentOutStream.Write(sendData, 0, sendData.Length);

          var endWaitTime = DateTime.UtcNow + CommunicationUtilities.MaxResponseWaitTime;

          var receivedLength = 0;

          while (endWaitTime > DateTime.UtcNow)
          {
            Thread.Sleep(0);

            int length;

            try
            {
              length = _currentInStream.Read(_receiveBuffer, receivedLength, 32000 - receivedLength);
            }
            catch (Exception)
            {
              // On a read failure with separate streams, the request is written again minus its
              // last byte and the read is retried once. A second failure escapes to the outer
              // catch.
              if (_currentInStream == _currentOutStream)
                throw;

              _currentOutStream.Write(sendData, 0, sendData.Length - 1);
              length = _currentInStream.Read(_receiveBuffer, receivedLength, 32000 - receivedLength);
            }

            if (length <= 0)
              continue;

            _lastReceivedDataTime = DateTime.UtcNow;

            var foundEnd = false;
            // Only the newly read bytes are scanned. A CR or LF must be one of the last two bytes,
            // and if it is the second-last, the last must also be CR or LF. For example, a chunk
            // ending "OK\r\n" passes, but one with "\rX" at its end fails the whole command.
            for (var index = 0; index < length; index++)
            {
              var c = _receiveBuffer[receivedLength + index];
              if (c != 13 && c != 10)
                continue;
              if (index < length - 2)
                throw new IOException("Invalid data");
              if (index < length - 1)
              {
                c = _receiveBuffer[receivedLength + index + 1];
                if (c != 13 && c != 10)
                  throw new IOException("Invalid data");
              }
              foundEnd = true;
              break;
            }

            receivedLength += length;

            if (!foundEnd)
              continue;

            // Trim strips the line end; a reply that is only blank lines clears the buffer and
            // keeps waiting.
            var receiveString = Encoding.ASCII.GetString(_receiveBuffer, 0, receivedLength).Trim();

            if (string.IsNullOrEmpty(receiveString))
            {
              receivedLength = 0;
              continue;
            }

            try
            {
              // The header is exactly 12 characters, for example "%000A%1F2C% PONG".
              if (receiveString.Length < 12 || receiveString[0] != '%' || receiveString[5] != '%' || receiveString[10] != '%' || receiveString[11] != ' ')
                throw new IOException("Invalid data");

              int receivedId;
              if (!GlobalUtilities.Int32TryParse(receiveString.Substring(1, 4), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out receivedId))
                throw new IOException("Invalid data");

              if (id != receivedId)
                throw new IOException("Invalid data");

              int receivedChecksum;
              if (!GlobalUtilities.Int32TryParse(receiveString.Substring(6, 4), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out receivedChecksum))
                throw new IOException("Invalid data");

              receiveString = receiveString.Substring(12);
              if (receivedChecksum != CommunicationUtilities.GetChecksum(receiveString))
                throw new IOException("Invalid data");
            }
            catch (IOException)
            {
              // A malformed reply or a reply to another id is discarded, and waiting continues
              // until the deadline.
              receivedLength = 0;
              continue;
            }

            // The throw routes "BUSY" into Error, so the finally block sets the Busy status.
            if (receiveString.Equals("BUSY", StringComparison.OrdinalIgnoreCase))
              throw new IOException("BUSY");

            var receiveFields = CommunicationUtilities.SplitParameters(receiveString);
            if (!receiveFields.Any())
              throw new IOException("Invalid data");

            // Exceptions from the command's own parsing also end up in Error.
            command.ProcessResponse(receiveFields);

            command.CompletedSuccessfully = true;

            return;
          }

          // This is reached only when the deadline passes without an accepted reply.
          throw new IOException("Invalid data");
        }
        catch (Exception ex)
        {
          command.Error = ex.Message;
        }
        finally
        {
          if (command.CompletedSuccessfully)
          {
            DeviceStatus = DeviceStatus.Ready;
          }
          else if (command.Error.Equals("BUSY", StringComparison.OrdinalIgnoreCase))
          {
            DeviceStatus = DeviceStatus.Busy;
          }
          else if (command.Error.StartsWith("COMMAND ERROR:"))
          {
            // Device-reported errors lose their prefix and leave the status as it was.
            command.Error = command.Error.Substring("COMMAND ERROR:".Length);
          }
          else
          {
            // Any other failure, such as a timeout or bad data, counts toward NotConnected.
            _deviceNotRespondingOnConsecutiveCommandsCount++;
            if (_deviceNotRespondingOnConsecutiveCommandsCount < 3)
              DeviceStatus = DeviceStatus.NotResponding;
            else
              DeviceStatus = DeviceStatus.NotConnected;
          }

          // Busy, Ready and NotConnected reset the counter. Because the third failure sets
          // NotConnected and so resets it, a fourth failure counts from 1 again.
          if (DeviceStatus != DeviceStatus.NotResponding && DeviceStatus != DeviceStatus.None)
            _deviceNotRespondingOnConsecutiveCommandsCount = 0;
        }
      }
    }

    #region IDisposable

    private bool _isDisposed = false;

    public void Dispose()
    {
      if (_isDisposed)
        return;
      // The flag stops the keep-alive loop at its next wake-up. Dispose touches neither stream and
      // leaves any closing to additionalDisposeLogic.
      _isDisposed = true;

      if (_additionalDisposeLogic != null)
        _additionalDisposeLogic();
    }

    #endregion
  }
}
