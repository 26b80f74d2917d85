using System;
using System.Collections.Generic;
using System.Threading;
using CALDAREX.IO;
using CALDAREX.Ycp;

namespace CALDAREX.Connect.Scanners
{
	/// <summary>
	/// Probes each configured TCP address on its own thread. The scanner stops when the last thread
	/// finishes.
	/// </summary>
	public class SocketScanner: BaseConnectionScanner
	{
		private ConnectionAddress[] scanAddresses;													// Addresses to scan for.
		private int threadsRunning;																	// Number of threads running.

		private List<ConnectionInfo> connections = new List<ConnectionInfo>();						// Total list of connection infos for all threads.
		private List<Thread> threads = new List<Thread>();											// Threads that are currently scanning.
		private object sharedDataLock = new object();

		public SocketScanner() : base("TCP") { }

		// Connections to scan for (currently only IP addresses are supported).
		public ConnectionAddress[] ScanAddresses
		{
			get
			{
				return scanAddresses;
			}

			set
			{
				scanAddresses = value;
			}
		}

		// Thread entry function.
		protected override bool InternalStart()
		{
			lock (sharedDataLock)																	// Just in case if multiple threads are simultanousily calling this function.
			{
				if (scanAddresses == null || scanAddresses.Length == 0)								// No addresses. Scanner failed to start.
				{
					Error = new Exception("No connections.");
					return false;
				}

				Error = null;

				// Counts Tcp entries only, as threads are started only for those.
				threadsRunning = 0;																	// Number of threads running.

				threads.Clear();
				connections.Clear();

				State = ScannerState.Running;

                foreach (ConnectionAddress address in scanAddresses)
				{
					if (address.Type == ConnectionType.Tcp)
					{
						Thread thread = new Thread(SocketProc);										// Create and start HOST detection thread.
						thread.Name = GetType().Name + ".SocketProc(" + address.Address + ")";
						ConnectionInfo ci = new ConnectionInfo(address, DateTime.Now, ConnectionState.Detecting, null);

						connections.Add(ci);
						threads.Add(thread);

						// Detecting is reported before the thread starts, so the final result
						// always follows it.
						ScanConnectionHandler?.Invoke(ci);
						threadsRunning++;
						thread.Start(ci);
					}
				}

				if (threadsRunning == 0)
				{
					State = ScannerState.Stopped;
				}
			}

			return true;
		}

		// Runs in separate thread for each socket.
		private void SocketProc(object o)
		{
			ConnectionInfo ci = (ConnectionInfo)o;

			ICommunicationStream comStream = null;													// TCP.
			YcpMaster ycp = new YcpMaster(null, false);                 							// Scan works without callbacks.

			try
			{
				comStream = Connector.ConnectTcp(ci.ConnectionAddress.Address, ci.ConnectionAddress.PortNumber);
				ycp.Stream = comStream;

				// Allows 4 seconds for the system-info reply. Any failure is reported as
				// SensorNotFound.
				YcpSystemInfo systemInfo = ycp.GetSystemInfo(4000);								// Detect device is connected to IP:port.
				ci.Update(DateTime.Now, ConnectionState.SensorFound, systemInfo.InstrumentType, systemInfo.InstrumentSubType, systemInfo.SerialNumber, null, 0);
			}
			catch (Exception ex)																	// Some error. Don't show exception, just report the scan is done.
			{
				ci.Update(DateTime.Now, ConnectionState.SensorNotFound, "", "", "", null, 0);
			}
			finally
			{
				ycp.Stream = null;

				if (comStream != null)
				{
					Connector.Close(comStream);
					comStream = null;
				}

				ycp = null;
			}

			ScanConnectionHandler?.Invoke(ci);							                        // Just in case if multiple threads are simultaniously calling this function (they do).

			lock (sharedDataLock)
			{
				// Only the thread that brings the count to zero marks the scanner stopped.
				threadsRunning--;																	// Keep this lock protected. This is the only place where sock_threadsRunning can be reduced.

				if (threadsRunning == 0)
				{
					State = ScannerState.Stopped; 
				}
			}
		}
	}
}
