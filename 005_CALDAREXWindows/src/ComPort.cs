using System;
using System.IO;
using System.Threading;
using System.IO.Ports;
using CALDAREX.IO;
using Parity = CALDAREX.IO.Parity;
using System.ComponentModel;
namespace CALDAREX.Windows
{
/// <summary>
/// Wraps one native serial handle; every operation that touches the handle or buf16 takes the sec
/// lock, so a single instance can be shared across threads.
/// </summary>
public sealed class ComPort : ICommunicationStreamRS232, IDisposable
{
bool _isDisposed;
IntPtr handle = Win32Api.INVALID_HANDLE_VALUE;
string portName = "";
object sec = new object();
/// <summary>
/// Scratch buffer for chunked reads and writes at a non-zero offset, where the native call can only
/// take the start of an array.
/// </summary>
byte[] buf16 = new byte[16];
int receivedByteCount;
int transmittedByteCount;

/// <summary>
/// Open the specified port using standard serial port settings
/// 
/// Standard Serial Port Settings
/// 9600 baud, 8 data bits, No parity, 1 start bit, 1 stop bit and no flow control. 
/// </summary>
public bool Open(string portName)
{
// Default is 9600 baud, 8 data bits, no parity, one stop bit, RTS disabled and no CTS flow
// control.
return this.Open(portName, 9600, Win32Api.RtsControl.Disable, false);
}
/// <summary>
/// Open the specified port with 8N1 settings and the given baudRate
/// </summary>
public bool Open(string portName, int baudRate)
{
return this.Open(portName, baudRate, Win32Api.RtsControl.Disable, false);
}
/// <summary>
/// Open the specified port with 8N1 settings, the given baudRate, 
/// and custom RTS and CTS flow control
/// </summary>
/// <param name="portName">   The name of the port to open. This can be for example "COM1", "COM2" or "IRDA"</param>
/// <param name="baudRate">   The baud-rate to use with the port.</param>
/// <param name="rtsControl">Specify how the RTS output line of the port should be managed.</param>
/// <param name="useCtsOutputFlowControl">Specify whether to use the CTS input line to stop the flow of outgoing data</param>
/// <returns>True if the port was successfully opened otherwise</returns>
/// <exception cref="Win32Exception">Thrown if the port could not be opened for any reason. See Win32 UMDF standard</exception>
public bool Open(string portName, int baudRate, Win32Api.RtsControl rtsControl, bool useCtsOutputFlowControl)
{
// Close Port
this.Close();
// Each setup step runs only while every earlier step has succeeded, so the first failure skips the
// rest and falls into the Close and throw below.
bool success = true;
lock(sec)
{
// This value is overwritten at once; CE device names take the form "COM1:".
String file_name = @"\\.\" + portName;
file_name = portName + ":";

// try and open the port
int tryStart = Environment.TickCount;
// Retries every 50 ms for about 2 seconds, since the port may still be busy after another user
// releases it; the TickCount subtraction still works when the counter wraps.
do
{
handle = Win32Api.CreateFileW(file_name,
		Win32Api.EFileAccess.GenericRead | Win32Api.EFileAccess.GenericWrite, 
		Win32Api.EFileShare.None,
		IntPtr.Zero,
		Win32Api.ECreationDisposition.OpenExisting,
		0,
		IntPtr.Zero);
if ( handle != Win32Api.INVALID_HANDLE_VALUE ) break;
Thread.Sleep(50);
} while ( Environment.TickCount - tryStart < 2000 );

// A port that never opens returns false rather than throwing; only setup failures after it opens
// raise Win32Exception.
if ( handle == Win32Api.INVALID_HANDLE_VALUE) return false;

// Get and store the serial port DCB (device control block)
Win32Api.DCB dcb = new Win32Api.DCB();
// Length set before GetCommState so the driver receives a sized structure; the fields not changed
// below keep the driver's current values.
dcb.DCBLength = 40;
success = success && Win32Api.GetCommState(handle, ref dcb);
dcb.BaudRate = (uint)baudRate;
dcb.ByteSize = 8;
dcb.Parity = Win32Api.Parity.None;
dcb.CheckParity = false;
dcb.StopBits = Win32Api.StopBits.One;
dcb.RtsControl = rtsControl;
dcb.OutxCtsFlow = useCtsOutputFlowControl; // flow control
success = success && Win32Api.SetCommState(handle, ref dcb);

// Register event flags. zero needed for compatibility
success = success && Win32Api.SetCommMask(handle, 0);

// Read timeout is 10000 * n + 10000 ms for n requested bytes, for example 10 bytes allows 110 s; a
// write of n bytes may take 100 * n + 500 ms.
Win32Api.COMMTIMEOUTS cto;
cto.ReadIntervalTimeout = 100000;
cto.ReadTotalTimeoutMultiplier = 10000;
cto.ReadTotalTimeoutConstant = 10000;
cto.WriteTotalTimeoutConstant = 500;
cto.WriteTotalTimeoutMultiplier = 100;

// Set the port timeouts
success = success && Win32Api.SetCommTimeouts(handle, ref cto);

if (success)
this.portName = portName;
}
// The failure path runs outside the lock; Close takes the lock again itself.
if (!success)
{
Close();
throw new Win32Exception();
}
return success;
}
/// <param name="timeoutMs">Read timeout in milliseconds</param>
public void SetTimeout(int timeoutMs)
{
// Read total is just timeoutMs, with no per-byte part; a 10 s gap between bytes also ends a read.
Win32Api.COMMTIMEOUTS cto;
cto.ReadIntervalTimeout = 10000;
cto.ReadTotalTimeoutMultiplier = 0;
cto.ReadTotalTimeoutConstant = (uint)timeoutMs;
cto.WriteTotalTimeoutConstant = 500;
cto.WriteTotalTimeoutMultiplier = 100;
// Set the port timeouts
Win32Api.SetCommTimeouts(handle, ref cto);
}

public string PortName { get { return portName; } }

/// <summary>
/// Lists the names of all available serial ports on the host computer.
/// </summary>
public static string[] EnumeratePortNames()
{
return SerialPort.GetPortNames();
}

/// <summary>
/// Closes the com port.
/// </summary>
public void Close()
{
// lock all functions from other instances
lock(sec)
{
// Close the port handle
if (handle != Win32Api.INVALID_HANDLE_VALUE)
{
Win32Api.CloseHandle(handle);
handle = Win32Api.INVALID_HANDLE_VALUE;
}
portName = "";
}
}

public bool IsOpen
{
// If the handle is invalid then it is closed
get { return handle != Win32Api.INVALID_HANDLE_VALUE; }
}

/// <summary>
/// Gets/Sets the current baud-rate of the port.
/// </summary>
/// <remarks>Although the port will be unreliable after calling this 
/// function is it useful for experimentation </remarks> 
/// <exception cref="Win32Exception">Thrown during get/set if unsucessful for any reason. See Win32 UMDF standard</exception>
public int BaudRate
{
get
{
lock(sec)
{
Win32Api.DCB dcb = new Win32Api.DCB();
if (!Win32Api.GetCommState(handle, ref dcb))
throw new Win32Exception();
return (int)dcb.BaudRate;
}
}
set
{
lock(sec)
{
Win32Api.DCB dcb = new Win32Api.DCB();
if (!Win32Api.GetCommState(handle, ref dcb))
throw new Win32Exception();
dcb.BaudRate = (uint)value;
if (!Win32Api.SetCommState(handle, ref dcb))
throw new Win32Exception();
}
}
}

/// <exception cref="Win32Exception">Thrown during get/set if unsucessful for any reason. See Win32 UMDF standard</exception>
public bool SetCommOptions(Parity rparity, Int32 rdataBits, Int32 rstopBits)
{
// Values not listed here map to no parity; the two Parity enums differ in type, so they are
// compared one by one.
Win32Api.Parity parity = Win32Api.Parity.None;
if (rparity == Parity.Even) parity = Win32Api.Parity.Even;
if (rparity == Parity.Mark) parity = Win32Api.Parity.Mark;
if (rparity == Parity.Space) parity = Win32Api.Parity.Space;
if (rparity == Parity.Odd) parity = Win32Api.Parity.Odd;
Win32Api.StopBits stopBits;
// Any value other than 2, including 1.5 given as an integer, gives one stop bit.
if (rstopBits == 2) stopBits = Win32Api.StopBits.Two;
else stopBits = Win32Api.StopBits.One;

Win32Api.DCB dcb = new Win32Api.DCB();
lock(sec)
{
if (!Win32Api.GetCommState(handle, ref dcb))
throw new Win32Exception();
dcb.Parity = parity;
dcb.CheckParity = parity != Win32Api.Parity.None;
dcb.ByteSize = (byte)rdataBits;
dcb.StopBits = stopBits;
if (!Win32Api.SetCommState(handle, ref dcb))
throw new Win32Exception();
return true;
}
}

void ICommunicationStreamRS232.SetCommOptions(Parity parity, int dataBits, int stopBits)
{
SetCommOptions(parity, dataBits, stopBits);
}

public int ReceivedByteCount { get { return receivedByteCount; } }

public int TransmittedByteCount { get { return transmittedByteCount; } }

/// <summary>
/// Returns the number of bytes that are ready to be read from the input buffer.
/// </summary>
public int BytesInReadBuffer
{
get
{
lock(sec)
{
uint uErrors;
Win32Api.COMSTAT comStat = new Win32Api.COMSTAT();
// ClearCommError also clears any pending line error. On failure, such as a closed port, this
// reports 0 rather than throwing, so polling loops simply see no data.
if (!Win32Api.ClearCommError(handle, out uErrors, out comStat))
return 0;
return (int)comStat.cbInQue;
}
}
}

/// <summary>
/// Returns the number of bytes that are in the output buffer.
/// </summary>
/// <exception cref="Win32Exception">Thrown during get/set if unsucessful for any reason. See Win32 UMDF standard</exception>
public int BytesInWriteBuffer
{
get
{
lock(sec)
{
uint uErrors;
Win32Api.COMSTAT comStat = new Win32Api.COMSTAT();
if (!Win32Api.ClearCommError(handle, out uErrors, out comStat))
throw new Win32Exception();
return (int)comStat.cbOutQue;
}
}
}

/// <exception cref="Win32Exception">Thrown if unsucessful for any reason. See Win32 UMDF standard</exception>
public void ClearReadBuffer()
{
// Drains by reading in 16-byte chunks up to the count present at the start; bytes arriving during
// the drain may remain.
int totalBytes = this.BytesInReadBuffer;
if ( totalBytes == 0 ) return;
do
{
int toread = totalBytes;
if ( toread > buf16.Length ) toread = buf16.Length;
// ReadNow caps each read at what is buffered, so every pass reads only data already queued.
int ntoread = ReadNow(buf16, 0, toread);
if ( ntoread == 0 ) break;
totalBytes -= ntoread;
} while ( totalBytes > 0 );
}
public void FlushWriteBuffer()
{
lock(sec)
{
// flush the buffer
Win32Api.FlushFileBuffers(handle);
}
// wait for ouput buffer to empty
while(this.BytesInWriteBuffer > 0) Thread.Sleep(1);
}
public bool WaitForData(Int32 nBytesToWaitFor, Int32 nTimeoutInMs)
{
// if no timeout, then exit immediately
if ( nTimeoutInMs == 0 ) return this.BytesInReadBuffer >= nBytesToWaitFor;

int tryStart = Environment.TickCount;
do
{
// check
if ( this.BytesInReadBuffer >= nBytesToWaitFor ) 
{
return true;
}
// pause 1 ms since we are in a spin loop
Thread.Sleep(1);
} while ( Environment.TickCount - tryStart < nTimeoutInMs );
// check once more
return this.BytesInReadBuffer >= nBytesToWaitFor;
}
/// <summary>
/// Never asks for more than is already buffered, so the read returns without waiting on the
/// timeouts; it returns 0 when nothing is queued.
/// </summary>
public int ReadNow(byte[] buffer, Int32 offset, Int32 count)
{
int totalBytesInReadBuffer = this.BytesInReadBuffer;
if ( count > totalBytesInReadBuffer ) count = totalBytesInReadBuffer;
return ReadBuffer(buffer, offset, count);
}

public void ClearWriteBuffer()
{
}
public void WriteBuffer(byte[] buffer, Int32 offset, Int32 count)
{
if (buffer == null) throw new ArgumentNullException();
if (!IsOpen) throw new InvalidOperationException();
if (offset < 0 || count < 0 || count > buffer.Length - offset)
{
throw new ArgumentOutOfRangeException();
}
lock(sec) 
{
// write the entire buffer all at once
if (offset == 0)
{
uint bytes;
// A short write is treated as an error, so a write timeout surfaces as Win32Exception.
if (!Win32Api.WriteFile(handle, buffer, (uint)count, out bytes, IntPtr.Zero)
|| bytes != (uint)count) 
throw new Win32Exception();
transmittedByteCount += count;
return;
}
 
while ( count > 0 )
{
int ncopy = buf16.Length;
if ( ncopy > count ) ncopy = count;
Array.Copy(buffer, offset, buf16, 0, ncopy);
offset += ncopy;
uint bytes;
if (!Win32Api.WriteFile(handle, buf16, (uint)ncopy, out bytes, IntPtr.Zero)
|| bytes != (uint)ncopy)
throw new Win32Exception();
transmittedByteCount += ncopy;
count -= ncopy;
}
}
}

/// <summary>
/// Returns how many bytes arrived, which can be fewer than requested when the read timeout ends it.
/// </summary>
public int ReadBuffer(byte[] buffer, Int32 offset, Int32 count)
{
if ( count == 0 ) return 0;
uint bytesRead, totalBytesRead;
int ret;
lock(sec)
{
totalBytesRead = 0;
// if we are reading all bytes into b, skip the extra copying
if (offset == 0)
{
if (!Win32Api.ReadFile(handle, buffer, (uint)count, out bytesRead, IntPtr.Zero))
throw new Win32Exception();
ret = ((int)bytesRead);
}
else
{
while ( count > 0 )
{
int ncopy = buf16.Length;
if ( ncopy > count ) ncopy = count;
if (!Win32Api.ReadFile(handle, buf16, (uint)ncopy, out bytesRead, IntPtr.Zero))
throw new Win32Exception();
Array.Copy(buf16, 0, buffer, offset, (int)bytesRead);
offset += (int)bytesRead;
count -= (int)bytesRead;
totalBytesRead += bytesRead;
// if we arrive here then either the requested number of bytes were read, 
// or the port is out of bytes.
if ((uint)ncopy != bytesRead)
{
ret = (int)totalBytesRead;
break;
}
}
ret = (int)totalBytesRead;
}
receivedByteCount += ret;
}
return ret;
}
public void SetBreak(bool set)
{
lock(sec)
{
if (set) Win32Api.SetCommBreak(handle);
else Win32Api.ClearCommBreak(handle);
}
}

/// <summary>
/// Set/Clear RTS Line directly
/// </summary>
/// <param name="state"></param>
/// <exception cref="IOException">If function failed</exception>
public void RtsManualControl(bool state)
{
lock(sec)
{
// set up the flags for RTS. Just copied from MSDN
Win32Api.ExtendedCommFunctions flags;
flags = Win32Api.ExtendedCommFunctions.SETRTS;
if (!state) flags = Win32Api.ExtendedCommFunctions.CLRRTS;
if (!Win32Api.EscapeCommFunction(handle, flags)) throw new IOException();
}
}

/// <exception cref="IOException">If function failed</exception>
public bool UseCtsOutputFlowControl
{
get 
{
Win32Api.DCB dcb;
bool ret;
lock(sec)
{
dcb = new Win32Api.DCB();
if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
ret = dcb.OutxCtsFlow;
}
return ret;
}
set 
{
Win32Api.DCB dcb;
lock(sec)
{
dcb = new Win32Api.DCB();
if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
dcb.OutxCtsFlow = value;
if (!Win32Api.SetCommState(handle, ref dcb)) throw new IOException();
}
}
}

/// <exception cref="IOException">If function failed</exception>
public Win32Api.RtsControl RtsControl
{
get 
{
Win32Api.DCB dcb;
Win32Api.RtsControl ret;
lock(sec)
{
dcb = new Win32Api.DCB();
if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
ret = dcb.RtsControl;
}
return ret;
}
set 
{
Win32Api.DCB dcb;
lock(sec)
{
dcb = new Win32Api.DCB();
if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
dcb.RtsControl = value;
if (!Win32Api.SetCommState(handle, ref dcb)) throw new IOException();
}
}
}
/// <summary>
/// Dispose runs Close only once; a later Open on the same instance is still allowed.
/// </summary>
public void Dispose()
{
if (_isDisposed) return;
_isDisposed = true;
Close();
}
} // ComPort

} // namespace
