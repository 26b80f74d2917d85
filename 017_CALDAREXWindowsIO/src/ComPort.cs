using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32.SafeHandles;
using CALDAREX.IO;

namespace CALDAREX.Windows.IO
{
	/// <summary>
	/// Provides a serial port wrapper. 
	/// </summary>
	public sealed class ComPort : ICommunicationStreamRS232
	{
		/// <summary>
		/// Raised after the port's baud rate is written, outside the lock, so handlers may touch
		/// the port again without deadlocking.
		/// </summary>
		public event Action BaudRateChanged;

		public override string ToString()
		{
			return $"Com:{portName},handle:0x{handle:X}";
		}

		#region Data
		int receivedByteCount;
		/// <summary>
		/// INVALID_HANDLE_VALUE marks the port as closed; IsOpen and Close both test against it.
		/// </summary>
		nint handle = Win32Api.INVALID_HANDLE_VALUE;
		string portName = "";
		object sec = new object();//the sync object. Note: not object itself since it's sloppier.
		/// <summary>
		/// Scratch buffer shared by reads, writes and ClearReadBuffer; only touched under the lock
		/// or on the caller's thread, so concurrent callers must not interleave its use.
		/// </summary>
		byte[] buf16 = new byte[16];//temp buffer
		int transmitedByteCount;

		#endregion

		#region Initialization / disposal

		/// <summary>
		/// Initialize the port with the given port name and settings. We would rather only open
		/// the port when actually want to use it because this will faciliate better error handling.
		/// </summary>
		/// <param name="portName"></param>
		/// <param name="baudRate"></param>
		/// <param name="rtsControl"></param>
		/// <param name="useCtsOutputFlowControl"></param>
		/// <param name="rxBufferSize"></param>
		/// <param name="txBufferSize"></param>
		public ComPort(string portName = "", int baudRate = 9600, Win32Api.RtsControl rtsControl = Win32Api.RtsControl.Disable, bool useCtsOutputFlowControl = false, uint rxBufferSize = 16384, uint txBufferSize = 16384)
		{
			//do the open
			if (portName != "")
			{
				Open(portName, baudRate, rtsControl, useCtsOutputFlowControl, rxBufferSize, txBufferSize);
			}

			receivedByteCount = 0;
			transmitedByteCount = 0;
		}

		/// <summary>
		/// Open and configure the comm port. If something
		/// fails, throws an exception. Any port that is already open is closed first.
		/// </summary>
		/// <param name="portName">"COM1" - provide COMn where n is the port number</param>
		/// <param name="baudRate">You can specify 0 as the number for default = 9600b</param>
		/// <param name="rtsControl"></param>
		/// <param name="useCtsOutputFlowControl"></param>
		/// <param name="rxBufferSize">In-memory software receive buffer size</param>
		/// <param name="txBufferSize">In-memory software transmit buffer size</param>
		public void Open(string portName, int baudRate = 9600, Win32Api.RtsControl rtsControl = Win32Api.RtsControl.Disable, bool useCtsOutputFlowControl = false, uint rxBufferSize = 16384, uint txBufferSize = 16384)
		{
			//apply defaults
			if (baudRate == 0)
			{
				baudRate = 9600;
			}

			//always force out the port just in case.
			Close();

			bool succ = true;
			// Only the handle setup is locked; the counter resets and the failure Close run
			// afterwards outside it.
			lock (sec)//lock around the handle creation or anything that will make the handle kernel object mutated
			{
				// Clearing the cache makes the BaudRate getter read the rate back from the driver.
				cachedBaudRate = 0;
				string csPortNameRef = portName;

				//prefix the port if we haven't specified a full address.
				if (portName.StartsWith("COM", StringComparison.InvariantCultureIgnoreCase))
				{
					// The \\.\ device prefix lets names such as COM10 and above open; names not
					// starting with COM are passed through as given.
					csPortNameRef = @"\\.\" + portName;
				}

				// Retry the open every 50 ms for about two seconds, since a port just closed or
				// just plugged in can briefly refuse access. The unchecked subtraction stays
				// correct when TickCount wraps.
				int tickAtStart = Environment.TickCount;
				do
				{
					handle = Win32Api.CreateFileW(csPortNameRef,
							Win32Api.EFileAccess.GenericRead | Win32Api.EFileAccess.GenericWrite,
							Win32Api.EFileShare.None,
							IntPtr.Zero,
							Win32Api.ECreationDisposition.OpenExisting,
							(Win32Api.EFileAttributes)0,
							IntPtr.Zero);

					if (handle != Win32Api.INVALID_HANDLE_VALUE)
					{
						break;
					}

					//sleep for a while before retrying.
					System.Threading.Thread.Sleep(50);

				} while (unchecked(Environment.TickCount - tickAtStart) < 2000);

				if (handle == Win32Api.INVALID_HANDLE_VALUE)
				{
					// The open failed for the whole two-second window, so no handle exists and
					// Close need not run.
					throw new C4Exception(ErrorCode.ComPortOpenError);
				}

				Win32Api.DCB dcb = new Win32Api.DCB();
				// The DCB length field is set to the structure's 40-byte size before the driver
				// reads or writes it.
				dcb.DCBLength = 40;

				// Reading the current state first keeps every DCB field not set below as the
				// driver had it. Each step is chained on succ so the first failure skips the rest.
				succ = succ && Win32Api.GetCommState(handle, ref dcb);
				dcb.BaudRate = (uint)baudRate;
				dcb.ByteSize = 8;
				dcb.Parity = Win32Api.Parity.None;
				dcb.CheckParity = false;
				dcb.StopBits = Win32Api.StopBits.One;

				dcb.RtsControl = rtsControl;
				// DTR is held asserted while the port is open.
				dcb.DtrControl = Win32Api.DtrControl.Enable;
				dcb.OutxCtsFlow = useCtsOutputFlowControl;
				succ = succ && Win32Api.SetCommState(handle, ref dcb);


				//set in/out buffer sizes
				succ = succ && Win32Api.SetupComm(handle, rxBufferSize, txBufferSize);

				//set no mask on comm events
				succ = succ && Win32Api.SetCommMask(handle, 0);

				//set timeouts
				Win32Api.COMMTIMEOUTS timeouts = new Win32Api.COMMTIMEOUTS();

				// With these values a read of n bytes waits at most 10000 + 10000*n ms in total,
				// e.g. 16 bytes gives 170 s; SetTimeout replaces this with a fixed limit.
				timeouts.ReadIntervalTimeout = 100000;
				timeouts.ReadTotalTimeoutMultiplier = 10000;
				timeouts.ReadTotalTimeoutConstant = 10000;
				// A write of n bytes may take up to 500 + 100*n ms, e.g. 16 bytes gives 2.1 s,
				// before WriteFile returns short.
				timeouts.WriteTotalTimeoutConstant = 500;
				timeouts.WriteTotalTimeoutMultiplier = 100;

				succ = succ && Win32Api.SetCommTimeouts(handle, ref timeouts);
				if (succ)
				{
					// portName is only recorded when every setting was applied.
					this.portName = portName;
				}
			}

			receivedByteCount = 0;
			transmitedByteCount = 0;

			//dispose if we failed to init.
			if (!succ)
			{
				Close();
				throw new C4Exception(ErrorCode.ComPortOpenError);
			}
		}

		/// <summary>
		/// Sets a new read timeout value (in ms) for the port in question. It is 
		/// good practice prior to sending/starting event driven reads to set it properly.
		/// </summary>
		public void SetTimeout(int timeoutMs)
		{
			// The total read limit becomes exactly timeoutMs with no per-byte part; the result of
			// SetCommTimeouts is not checked.
			Win32Api.COMMTIMEOUTS timeouts = new Win32Api.COMMTIMEOUTS();

			timeouts.ReadIntervalTimeout = 10000;
			timeouts.ReadTotalTimeoutMultiplier = 0;
			// A negative timeoutMs wraps to a very large unsigned value.
			timeouts.ReadTotalTimeoutConstant = (uint)timeoutMs;
			timeouts.WriteTotalTimeoutConstant = 500;
			timeouts.WriteTotalTimeoutMultiplier = 100;

			Win32Api.SetCommTimeouts(handle, ref timeouts);

		}

		/// <summary>
		/// The name of the port. i.e COM1.
		/// </summary>
		public string PortName
		{
			get
			{
				return portName;
			}
		}




		/// <summary>
		/// Enumerate System.IO.Ports.SerialPort's known ports.
		/// Used to quickly determine what we can access. It doesn't do a full check.
		/// </summary>
		/// <returns></returns>
		public static string[] EnumeratePortNames()
		{
			return System.IO.Ports.SerialPort.GetPortNames();
		}

		/// <summary>
		/// Close the comm port.
		/// </summary>
		public void Close()
		{
			lock (sec)
			{
				if (handle != Win32Api.INVALID_HANDLE_VALUE)
				{
					Win32Api.CloseHandle(handle);
					handle = Win32Api.INVALID_HANDLE_VALUE;
				}
				portName = "";
			}

			receivedByteCount = 0;
			transmitedByteCount = 0;
			cachedBaudRate = 0;
		}

		/// <summary>
		/// Indicates if the comm port is open.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return handle != Win32Api.INVALID_HANDLE_VALUE;
			}
		}

		#endregion

		bool _isDisposed = false;

		#region Properties

		int cachedBaudRate = 0;

		/// <summary>
		/// Get the baud-rate currently set on the comm port.
		/// </summary>
		public int BaudRate
		{
			get
			{
				lock (sec)
				{
					// Zero means not cached, so the driver is asked each time until a rate is
					// cached.
					if (this.cachedBaudRate != 0)
					{
						return cachedBaudRate;
					}
					Win32Api.DCB dcb = new Win32Api.DCB();

					if (!Win32Api.GetCommState(handle, ref dcb))
						throw new Win32Exception();

					return (int)dcb.BaudRate;
				}
			}

			set
			{
				lock (sec)
				{
					// A repeat of the cached rate skips the driver call and the event.
					if (value == cachedBaudRate && cachedBaudRate != 0) return;

					Win32Api.DCB dcb = new Win32Api.DCB();
					if (!Win32Api.GetCommState(handle, ref dcb)) throw new Win32Exception();
					dcb.BaudRate = (uint)value;
					if (!Win32Api.SetCommState(handle, ref dcb)) throw new Win32Exception();
					// The cache is cleared rather than set, so the next get reads the applied rate
					// from the driver.
					cachedBaudRate = 0;
				}

				BaudRateChanged?.Invoke();
			}

		}

		/// <summary>
		/// Set the given comm options on the port.
		/// Can throw Win32 Exception.
		/// </summary>
		/// <param name="rparity"></param>
		/// <param name="rdataBits"></param>
		/// <param name="rstopBits"></param>
		public void SetCommOptions(Parity rparity, int rdataBits, int rstopBits)
		{
			Win32Api.Parity parity = Win32Api.Parity.None;
			if (rparity == Parity.Even) parity = Win32Api.Parity.Even;
			if (rparity == Parity.Mark) parity = Win32Api.Parity.Mark;
			if (rparity == Parity.Space) parity = Win32Api.Parity.Space;
			if (rparity == Parity.Odd) parity = Win32Api.Parity.Odd;

			// Any value other than 2 gives one stop bit.
			Win32Api.StopBits smode = (rstopBits == 2) ? Win32Api.StopBits.Two : Win32Api.StopBits.One;

			Win32Api.DCB dcb = new Win32Api.DCB();

			lock (sec)
			{
				if (!Win32Api.GetCommState(handle, ref dcb)) throw new Win32Exception();
				dcb.Parity = parity;
				// Parity checking is turned on for every parity but None.
				dcb.CheckParity = parity == 0 ? false : true;
				dcb.ByteSize = (byte)rdataBits;
				dcb.StopBits = smode;

				if (!Win32Api.SetCommState(handle, ref dcb)) throw new Win32Exception();
			}
		}


		/// <summary>
		/// Get the number of bytes that are queued in the read-buffer.
		/// This includes the data that is in the software receive buffer and does not include data that is sitting
		/// in the serial port hardware buffer.
		/// </summary>
		public int BytesInReadBuffer
		{
			get
			{
				lock (sec)
				{
					uint errors;
					Win32Api.COMSTAT cs = new Win32Api.COMSTAT();

					// Returns 0 instead of throwing when the status query fails, e.g. on a closed
					// port, so polling loops just see no data.
					return Win32Api.ClearCommError(handle, out errors, out cs) ? (int)(cs.cbInQue) : 0;
				}
			}
		}


		/// <summary>
		/// Get the number of bytes that are queued in the write-buffer.
		/// This includes the data that is in the software transmit buffer but does not include data that is sitting 
		/// in the serial port hardware buffer.
		/// </summary>
		public int BytesInWriteBuffer
		{
			get
			{
				lock (sec)
				{
					uint errors;
					Win32Api.COMSTAT cs = new Win32Api.COMSTAT();

					// Unlike BytesInReadBuffer, a failed status query throws here, which also ends
					// FlushWriteBuffer's wait.
					if (!Win32Api.ClearCommError(handle, out errors, out cs)) throw new Win32Exception();

					return (int)cs.cbOutQue;
				}
			}
		}

		public int ReceivedByteCount { get { return receivedByteCount; } }

		public int TransmittedByteCount { get { return transmitedByteCount; } }

		#endregion

		#region Methods

		/// <summary>
		/// Clear the input pipe on the driver
		/// </summary>
		public void ClearReadBuffer()
		{
			// Reads only what is queued now, in chunks of up to 16 bytes, so it never blocks on
			// the read timeout; bytes arriving meanwhile stay in the queue.
			int bytesInBuffer = BytesInReadBuffer;
			if (bytesInBuffer == 0) return;

			do
			{
				int delta = bytesInBuffer;
				if (bytesInBuffer > buf16.Length)
				{
					delta = buf16.Length;
				}
				int nread = ReadNow(buf16, 0, delta);
				// ReadNow returns what the driver delivered; if it is zero nothing more can be
				// taken now, so the loop ends.
				if (nread == 0) break;
				bytesInBuffer -= nread;
			}
			while (bytesInBuffer > 0);
		}

		/// <summary>
		/// Wait for the write buffer to be flushed.
		/// </summary>
		public void FlushWriteBuffer()
		{
			lock (sec)
			{
				Win32Api.FlushFileBuffers(handle);
			}

			// FlushFileBuffers returns once the driver has the data; this polls the output queue
			// until it is empty too.
			while (BytesInWriteBuffer > 0)
				System.Threading.Thread.Sleep(1);
		}


		/// <summary>
		/// Blocks until either timeout or the given bytes are received.
		/// </summary>
		/// <param name="nBytesToWaitFor"></param>
		/// <param name="nTimeoutInMs"></param>
		/// <returns></returns>
		public bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs)
		{
			if (nTimeoutInMs == 0)
			{
				// A zero timeout is a single check with no sleep.
				return BytesInReadBuffer >= nBytesToWaitFor;
			}

			int tickAtStart = Environment.TickCount;
			do
			{
				if (BytesInReadBuffer >= nBytesToWaitFor) return true;

				System.Threading.Thread.Sleep(1);

			} while (unchecked(Environment.TickCount - tickAtStart) < nTimeoutInMs);
			return BytesInReadBuffer >= nBytesToWaitFor;
		}

		/// <summary>
		/// Reads as many bytes as can be read right now. Does no waiting.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public int ReadNow(byte[] buffer, int offset, int count)
		{
			int availableNow = BytesInReadBuffer;
			// Capping count at the queued amount means the ReadFile below finds its bytes already
			// waiting.
			if (count > availableNow)
				count = availableNow;

			return ReadBuffer(buffer, offset, count);
		}

		/// <summary>
		/// Clears the write-buffer. Currently does nothing.
		/// </summary>
		public void ClearWriteBuffer()
		{
		}

		/// <summary>
		/// Write the buffer out the serial port. This blocks until the write is completed,
		/// or timeout occurs. The write is guaranteed to succeed completely.
		/// May throw exceptions.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		public void WriteBuffer(byte[] buffer, int offset, int count)
		{
			//ensure valid port exists
			if (buffer == null) throw new ArgumentNullException();
			if (IsOpen == false) throw new InvalidOperationException();
			if (offset < 0 || count < 0 || count > buffer.Length - offset)
			{
				throw new ArgumentOutOfRangeException();
			}

			lock (sec)
			{
				// At offset zero the buffer goes to WriteFile directly; otherwise data is copied
				// through the 16-byte scratch buffer, 16 bytes per call, e.g. 40 bytes become
				// writes of 16, 16 and 8.
				if (offset == 0)
				{
					uint written_bytes;
					// A short write, such as one hitting the write timeout, is treated as a
					// failure and throws.
					if (Win32Api.WriteFile(handle, buffer, (uint)count, out written_bytes, IntPtr.Zero) == false || (int)written_bytes != count)
					{
						throw new Win32Exception();
					}

					transmitedByteCount += (int)written_bytes;
				}
				else
				{
					while (count > 0)
					{
						int batchSize = buf16.Length;
						if (batchSize > count)
						{
							batchSize = count;
						}

						Array.Copy(buffer, offset, buf16, 0, batchSize);
						offset += batchSize;

						uint written_bytes;
						if (Win32Api.WriteFile(handle, buf16, (uint)batchSize, out written_bytes, IntPtr.Zero) == false || (int)written_bytes != batchSize)
						{
							throw new Win32Exception();
						}

						transmitedByteCount += (int)written_bytes;

						count -= batchSize;
					}
				}
			}
		}



		/// <summary>
		/// Reads into buffer from current buffer start to end until count bytes or there are no more bytes to read.
		/// If there are no bytes available to read, it will block until count bytes are available or a timeout occurs.
		/// Returns # of bytes read; if the read times out, it returns the number of bytes it has read
		/// thus far. if an error occurs along the way, an exception is thrown.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		/// <returns>
		/// <c>bytes read</c>
		/// </returns>
		public int ReadBuffer(byte[] buffer, int offset, int count)
		{
			if (count == 0)
			{
				return 0;
			}
			uint n, bytes_read = 0;

			lock (sec)
			{
				bytes_read = 0;
				// At offset zero one ReadFile fills the caller's buffer directly and may return
				// fewer than count bytes on timeout.
				if (offset == 0)
				{
					if (!Win32Api.ReadFile(handle, buffer, (uint)count, out n, IntPtr.Zero))
					{
						throw new Win32Exception();
					}

					receivedByteCount += (int)n;
					return (int)n;
				}
				else
				{
					while (count > 0)
					{
						int batchSize = buf16.Length;
						if (batchSize > count)
						{
							batchSize = count;
						}

						if (!Win32Api.ReadFile(handle, buf16, (uint)batchSize, out n, IntPtr.Zero))
						{
							throw new Win32Exception();
						}

						receivedByteCount += (int)n;
						Array.Copy(buf16, 0, buffer, offset, (int)n);
						offset += (int)n;
						count -= (int)n;
						bytes_read += n;

						// A short batch means the read timeout elapsed, so the bytes gathered so
						// far are returned rather than waiting again.
						if (n != batchSize)
						{
							//short read, assume a timeout event.
							return (int)bytes_read;
						}
					}

					return (int)bytes_read;
				}
			}
		}

		/// <summary>
		/// Sets the break-line state of the underlying serial port.
		/// </summary>
		/// <param name="set"></param>
		public void SetBreak(bool set)
		{
			lock (sec)
			{
				if (set)
					Win32Api.SetCommBreak(handle);
				else
					Win32Api.ClearCommBreak(handle);
			}
		}

		/// <summary>
		/// Toggle the Request-To-Send line of the serial port. See the RtsControl property as well. The port must already be running.
		/// You will only have a usable RTS line if you disable RTS flow control (the RtsControl property must be set to disable).
		/// Exceptions can be thrown if the port is already set to disable RTS flow control or if the port is not currently running.
		/// </summary>
		/// <returns></returns>
		public void RtsManualControl(bool state)
		{
			lock (sec)
			{
				Win32Api.ExtendedCommFunctions cf = Win32Api.ExtendedCommFunctions.SETRTS;
				if (state == false)
					cf = Win32Api.ExtendedCommFunctions.CLRRTS;
				// EscapeCommFunction fails, for example, when the port is not open.
				if (!Win32Api.EscapeCommFunction(handle, cf)) throw new IOException();
			}
		}

		/// <summary>
		/// When set, the driver will process the flow control information received by the port to
		/// allow hardware driven flow control.
		/// </summary>
		public bool UseCtsOutputFlowControl
		{
			get
			{
				lock (sec)
				{
					Win32Api.DCB dcb = new Win32Api.DCB();
					if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
					return dcb.OutxCtsFlow;
				}
			}
			set
			{
				lock (sec)
				{
					Win32Api.DCB dcb = new Win32Api.DCB();
					if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
					dcb.OutxCtsFlow = value;
					if (!Win32Api.SetCommState(handle, ref dcb)) throw new IOException();
				}
			}

		}
		/// <summary>
		/// Sets the RTS (Request to send) mode for the serial port.
		/// </summary>
		public Win32Api.RtsControl RtsControl
		{
			get
			{
				lock (sec)
				{
					Win32Api.DCB dcb = new Win32Api.DCB();
					if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
					return dcb.RtsControl;
				}
			}
			set
			{
				lock (sec)
				{
					Win32Api.DCB dcb = new Win32Api.DCB();
					if (!Win32Api.GetCommState(handle, ref dcb)) throw new IOException();
					dcb.RtsControl = value;
					if (!Win32Api.SetCommState(handle, ref dcb)) throw new IOException();
				}
			}
		}

		#endregion

		/// <summary>
		/// Closes the port once.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			// The flag is set before Close so a second Dispose does nothing.
			_isDisposed = true;
			Close();
		}
	}
}
