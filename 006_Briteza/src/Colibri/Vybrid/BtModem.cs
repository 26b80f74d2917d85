using System;
using System.Threading;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Briteza.Vyb.Imports;

namespace Colibri.Vybrid
{
/// <summary>
/// Drives a Bluetooth serial modem through AT commands over an RS232 stream.
/// </summary>
internal class BtModem
{
  private const int MODEM_PLUSPLUS_TIMEOUT = 1000;
  private const int COMMAND_RESPONSE_TIMEOUT = 1000;

  private const int MODEM_FACTORY_BAUD = 9600;

  CALDAREX.IO.ICommunicationStreamRS232 port;

  /// <summary>
  /// The owning board's Bluetooth power switch, port and reset line, so the older board and the
  /// Vybrid board share this driver.
  /// </summary>
  readonly Action<bool> powerBluetooth;
  readonly Func<CALDAREX.IO.ICommunicationStreamRS232> openBluetoothPort;
  readonly Action bluetoothFactoryReset;

  internal BtModem(Action<bool> powerBluetooth, Func<CALDAREX.IO.ICommunicationStreamRS232> openBluetoothPort, Action bluetoothFactoryReset)
  {
    this.powerBluetooth = powerBluetooth;
    this.openBluetoothPort = openBluetoothPort;
    this.bluetoothFactoryReset = bluetoothFactoryReset;
  }

  /// <summary>
  /// Tries the desired baud first; only when the modem does not answer, or a reset is forced, does
  /// it factory reset and reprogram the UART speed.
  /// </summary>
  public void BluetoothModemSetBaudRate(int desiredBaudRate, bool forceFactoryReset)
  {
    // Power must be on before opening the port, since enabling it remaps the UART pins.
    powerBluetooth(true); // will remap UART pinmuxes
    port = openBluetoothPort();

    port.BaudRate = desiredBaudRate;

    if (forceFactoryReset || !PutModemInAtMode())
    {
      bluetoothFactoryReset();
      port.BaudRate = MODEM_FACTORY_BAUD;

      // After a factory reset, the BT modem UART is always at 9600.  If we have a host that can
      // use a higher baud rate, let's configure the modem to use that instead.

      Thread.Sleep(200);   // when the BT chip is initialized at 9600, we shouldn't try to immediately access it, wait the delay

      ClearReadBuffer();

      //
      // Before we force change the baud rate, let's make sure a modem of the correct type
      // is connected.  Otherwise, there's the chance that the baud rate could be destructively 
      // changed on something that is not expected to be a BT modem.
      //

      if (!PutModemInAtMode())
        throw new IOException("Compatible BT modem not found.");

      // Output is flushed with a throwaway line so the following command starts on a clean line.
      WriteLine("Test");   // no response expected

      ReadLine(MODEM_PLUSPLUS_TIMEOUT);

      //
      // Disable echoing so the command names don't get echoed back.
      //

      WriteLine("ATS10=1");

      ReadLine(MODEM_PLUSPLUS_TIMEOUT);

      //
      // Terminate modem operations that might still be running.
      //

      SendCommandAndWaitOKOrError("ATH");          // hangup BT call if any

      SendCommandAndWaitOKOrError("AT+BTCANCEL");

      //
      // Set the new UART configuration.
      //

      SendCommandAndWaitOK("AT+UARTCONFIG," + desiredBaudRate.ToString(NumberFormatInfo.InvariantInfo) + ",N,1,1");

      // restore
      WriteLine("ATS10=0");

      // 
      // Command the radio to reset so that the baud rate change takes effect.
      //

      WriteLine("ATZ");

      // ATZ must leave the host completely before the host baud changes, or it is sent at the
      // wrong speed.
      port.FlushWriteBuffer();

      ClearReadBuffer();

      //
      // The BT modem is running at the new baud rate now, so our host must also use this baudrate when checking the modem
      //
      port.BaudRate = desiredBaudRate;

      ReadLine(100);          // response is not expected here

      //
      // Check to see if there is a modem responding at the new baud rate:
      //

      if (!PutModemInAtMode())
        throw new IOException("BT modem failed to change baud rate to " + desiredBaudRate.ToString() + ".");

      port.FlushWriteBuffer();
      ReadLine(100);          // response is not expected here
    }
  }

  public void BluetoothModemConfigure(CALDAREX.IO.ICommunicationStreamRS232 port, string btDeviceName)
  {
    this.port = port;

    //
    // Reset and configure the modem
    //

    if (!PutModemInAtMode())
      throw new IOException("BT modem not responding.");

    WriteLine("ATS10=1"); // disable AT cmd echo
    ReadLine(MODEM_PLUSPLUS_TIMEOUT);
    
    SendCommandAndWaitOKOrError("ATH");      // hangup any BT voice call

    SendCommandAndWaitOK("AT+MULTI,0");
    SendCommandAndWaitOKOrError("AT+BTCANCEL");

    // Quotes and carriage returns are stripped so the name cannot end the quoted argument or the
    // command line.
    string safeName = btDeviceName == null ? null : btDeviceName.Replace("\"", "").Replace("\r", "");
    SendCommandAndWaitOK("AT+BTNAME=\"" + safeName + "\"");
    SendCommandAndWaitOKOrError("AT+BTCANCEL");

    SendCommandAndWaitOK("AT+BTMODE,3"); // modem operating mode, is persistent

    WriteLine("ATS10=0");           // restore
    WriteLine("ATZ");               // reset all and read configuration from NVRAM
    port.FlushWriteBuffer(); // no response after writing before reset

    do
    {
    } while (ReadLine(100) != null);    // wait for the modem to settle after reset
  }

  private bool CheckModemVersion()
  {
    WriteLine("AT+BTVER?");

    // Reads lines until one starts with "BCD" or a second passes with none; other lines are
    // skipped.
    for(string line = ReadLine(MODEM_PLUSPLUS_TIMEOUT); line != null; line = ReadLine(MODEM_PLUSPLUS_TIMEOUT))
    {
      if(line.StartsWith("BCD"))
        return true;
    }
    return false;
  }

  private bool PutModemInAtMode()
  {
    //
    // The modem can be in one of four states:
    //
    // 1.  Target baudrate, AT command mode
    // 2.  Target baudrate, data mode
    // 3.  Non-target baudrate, AT command mode
    // 4.  Non-target baudrate, data mode.
    //

    // Send "+++" twice and see if it gets a response.  This should support all
    // cases assuming the host has already set an appropriate baud rate.

    WriteLine("+++");
    ReadLine(500);

    if (CheckModemVersion())
      return true;

    WriteLine("+++");
    ReadLine(500);

    if (CheckModemVersion())
      return true;

    return false;
  }


  private void SendCommandAndWaitOK(string cmd)
  {
    // clear read buffer
    ClearReadBuffer();

    WriteLine(cmd);

    // Stops on the first "OK" line, compared case-insensitively; other lines are kept for the
    // error text.
    string resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);

    string last = resp;

    while (resp != null)
    {
      resp = resp.ToUpper();
      if (resp == "OK")
        return;
      last = resp;
      resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);
    }

    // ahh, little sloppy - but some modems send \n\r instead of\r\n so retry
    ClearReadBuffer();
    WriteLine(cmd);

    resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);

    last = resp;

    while (resp != null)
    {
      resp = resp.ToUpper();
      if (resp == "OK")
        return;
      last = resp;
      resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);
    }
    throw new IOException("Cmd failed:" + cmd + "\nresp=" + last);
  }

  private void SendCommandAndWaitOKOrError(string cmd)
  {
    ClearReadBuffer();
    WriteLine(cmd);

    string resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);

    string last = resp;

    while (resp != null)
    {
      resp = resp.ToUpper();
      // ERROR counts as completion here, for commands that fail harmlessly when nothing is active.
      if (resp == "OK" || resp =="ERROR")
        return;
      last = resp;
      resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);
    }

    // ahh, little sloppy - but some modems send \n\r instead of\r\n so retry
    ClearReadBuffer();
    WriteLine(cmd);

    resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);

    last = resp;

    while (resp != null)
    {
      resp = resp.ToUpper();
      if (resp == "OK" || resp == "ERROR")
        return;
      last = resp;
      resp = ReadLine(MODEM_PLUSPLUS_TIMEOUT);
    }
    throw new IOException("Cmd failed:" + cmd + "\nresp=" + last);
  }

  private void WriteLine(string line)
  {
    // Clear read buffer - we have to read any old responses
    ClearReadBuffer();

    char[] chars = line.ToCharArray();
    int remain = chars.Length;
    int charStart = 0;
    while (remain > 0)
    {
      int maxWrite = remain;
      if (maxWrite > buffer.Length)
        maxWrite = buffer.Length;
      for (int i = 0; i < maxWrite; i++)
      {
        // Characters are narrowed to one byte each, so only ASCII goes out unchanged.
        this.buffer[i] = (byte)chars[charStart];
        charStart++;
      }
      port.WriteBuffer(this.buffer, 0, maxWrite);
      remain -= maxWrite;
    }

    this.buffer[0] = (byte)'\r';
    port.WriteBuffer(this.buffer, 0, 1);  // message terminator
  }

  private string ReadLine(int timeoutMs)
  {
    // try to read whatever we can from the already read buffers
    string line = ReadLineFromQueue();
    if (line != null)
      return line;

    int tickCount = Environment.TickCount;
    while (true)
    {
      // At most 256 bytes per read, the size of the shared buffer.
      int readCount = port.ReadNow(buffer, 0, 256);  // max read 256
      if (readCount > 0)
      {
        ParseAscii(buffer, readCount);
        line = ReadLineFromQueue();
        if (line != null)
          return line;
      }
      // Timeout is checked only after a read, so even a zero timeout polls the port once.
      if (Environment.TickCount - tickCount >= timeoutMs)
        return null;
      port.WaitForData(1, 1);  // wait briefly for data to show up (saves CPU)
    }
  }

  private void ParseAscii(byte[] buffer, int readCount)
  {
    StringBuilder sb = this.sb;
    for (int i = 0; i < readCount; i++)
    {
      char c = (char)buffer[i];
      if (c == '\r')
      {
        lock (lines)
        {
          // A carriage return ends a line; empty lines are queued too.
          lines.Enqueue(sb.ToString());
        }
        sb = new StringBuilder();
        this.sb = sb;
      }
      else if (c == '\n')
      {
        // ignore - in case the modem gets confused and sends \n\r
      }
      else
      {
        sb.Append(c);
        // A line over 1024 characters starts a new builder locally, but this.sb keeps the old one.
        if (sb.Length > 1024)
        {
          // begin again
          sb = new StringBuilder();
        }
      }
    }
  }

  private string ReadLineFromQueue()
  {
    string line = null;
    lock (lines)
    {
      if (lines.Count > 0)
      {
        line = lines.Dequeue();
      }
    }
    return line;
  }

  private void ClearReadBuffer()
  {
    lock (lines)
    {
      lines.Clear();
    }
    port.ClearReadBuffer();
  }

  private byte[] buffer = new byte[256];
  private StringBuilder sb = new StringBuilder();
  private Queue<string> lines = new Queue<string>();
}
}
