using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALDAREX.IO;
using CALDAREX.Ycp;

namespace CALDAREX.Connect.Scanners
{
	// Detects if there is instrument connected to the PC serial ports.
	public class SerialPortScanner: BaseConnectionScanner
	{
		/// <summary>
		/// Read on every enumeration pass, so a change takes effect within about one second.
		/// </summary>
		private bool excludeTaltevanBleDongles = false;                                           // If set, this will be used to exclude BLE modem ports.

		private Thread mainThread;
		private List<PortThread> portThreads = new List<PortThread>();							// Port list changed, update thread list and start/stop detect threads.

		/// <summary>
		/// State for one serial port's detect thread. The enumerator creates it, and the detect
		/// thread owns the events.
		/// </summary>
		private class PortThread
		{
			public Thread thread;																// Port detection thread instance.
			/// <summary>
			/// Ports missing from the latest enumeration keep an older ID and are stopped.
			/// </summary>
			public int scanId;																	// On every port scan cycle scanId will be increased. If port has old scanId - it's thread could be timed out.
			public ConnectionAddress connectionAddress;                                         // Port to detect. Use this description to open port.
			public ManualResetEvent stopEvent = new ManualResetEvent(false);                    // Stop event for port thread.
			public ManualResetEvent stoppedEvent = new ManualResetEvent(true);                  // Marks that port is not scanned. Detach all instruments connected to this port.
		}

		public SerialPortScanner() : base("COM") { }

		// Excludes BLE and S24 modem ports from the scan.
		public bool ExcludeTaltevanBleDongles
		{
			get
			{
				return excludeTaltevanBleDongles;
			}

			set
			{
				excludeTaltevanBleDongles = value;
			}
		}

		// Thread entry function.
		protected override bool InternalStart()
		{
			mainThread = new Thread(PortEnumeratorThread);
			mainThread.Name = GetType().Name + ".PortEnumeratorThread";
			mainThread.Start();
			return true;
		}

		// Called only from "PortEnumeratorThread" function.
		private PortThread FindPortThread(string portName)
		{
			int count = portThreads.Count;

			for (int i = 0; i < count; i++)
			{
				PortThread portThread = portThreads[ i ];

				if (portThread.connectionAddress.Address == portName)
					return portThread;
			}

			return null;
		}

		// List all exiting com ports and start thread for each of the found names.
		private void PortEnumeratorThread()
		{
			State = ScannerState.Running;

			int iterationNumber = 0;
			string[] foundNames = new string[] {};

			while (!StopEvent.WaitOne(1000))															// Wait task stop signal for 1 second.
			{
				string[] portNames = Platform.PortProvider.EnumSerialPorts();

				if (excludeTaltevanBleDongles)
				{
					var nonScanPorts = new List<string>();
					nonScanPorts.AddRange(Platform.PortProvider.EnumBleModemPorts());			// Exclude BLE dongles, that are not supported.
					nonScanPorts.AddRange(Platform.PortProvider.EnumS24ModemPorts());			// Exclude S24 modem.

					for (int pi = 0; pi < portNames.Length; pi++)
					{
						string sensorPortName = portNames[ pi ];

						for (int ei = 0; ei < nonScanPorts.Count; ei++)
						{
							if (string.Compare(sensorPortName, nonScanPorts[ ei ], true) == 0)
							{
								// Excluded ports become null entries. The list keeps its length,
								// and later loops skip the nulls.
								portNames[ pi ] = null;
								break;
							}
						}
					}
				}

				// Compared element by element in order, so a change in order also counts as a
				// change.
				if (!portNames.SequenceEqual(foundNames))												// Port names changed: some port has been added or removed, so threads need to be started or stopped.
				{
					foundNames = portNames;                                                             // Some names found or removed, update lists of ports.
					iterationNumber++;                                                                  // New scan ID.

					foreach (string portName in portNames)                                              // Figure out which port names need new threads started.
					{
						if (portName != null)
						{
							PortThread portThread = FindPortThread(portName);                           // Port thread running for specified port name? YES - if thread was found. NO - start new thread for this port.

							if (portThread == null)                                                     // Port name not found in currently running threads. Create and start new thread.
							{
								ConnectionAddress ca = new ConnectionAddress(ConnectionType.Serial, portName, 0, 0, "");
								
								portThread = new PortThread() { thread = new Thread(PortDetectThread), connectionAddress = ca };
								portThread.thread.Name = GetType().Name + ".PortDetectThread(" + ca.Address + ")";
								portThreads.Add(portThread);
								portThread.thread.Start(portThread);
							}

							portThread.scanId = iterationNumber;                                        // Update scan ID.
						}
					}

					int count = portThreads.Count;

					// Iterates backwards so RemoveAt does not skip entries.
					for (int i = count - 1; i >= 0; i--)                                                // Check all the current threads, we may need to stop their ports detection.
					{
						PortThread portThread = portThreads[ i ];

						if (portThread.scanId != iterationNumber)                                       // Scan ID not updated - port thread not detected. Report that as "port lost" and stop it.
						{
							portThread.stopEvent.Set();
							// The removed thread keeps its own copy of the address, taken at
							// start, so clearing this does not affect it.
							portThread.connectionAddress = null;
							portThreads.RemoveAt(i);
						}
					}
				}
			}

            ////////////////////////////////////////////////////////////////////////////////////////////////////////// Stopping.

            foreach (PortThread portThread in portThreads)											// Task stopped - stop detection thread of all ports.
				portThread.stopEvent.Set();

			// Each port is given up to 10 seconds. A thread that does not finish is left running.
			foreach (PortThread portThread in portThreads)											// Wait for all ports stopped.
				portThread.stoppedEvent.WaitOne(10000);

			State = ScannerState.Stopped;
		}

		// One per PC serial port - scans and retries if scan fails.
		private void PortDetectThread(object param)
		{
			PortThread myThread = (PortThread)param;
			// Reset here rather than when the thread is created, so the enumerator can see that
			// the port is being scanned.
			myThread.stoppedEvent.Reset();

			ConnectionAddress connectionAddress = myThread.connectionAddress;

			ConnectionInfo connectionInfo = new ConnectionInfo(connectionAddress, DateTime.Now, ConnectionState.Detecting, null);
			ScanConnectionHandler?.Invoke(connectionInfo);

			ICommunicationStreamRS232 comStream = null;
			int retryDelay = 1000;

			do
			{
				string portName = connectionAddress.Address;
				retryDelay = 1000;

				try
				{
					comStream = Platform.PortProvider.OpenSerialPort(portName, 0, false);
				}
				catch (Exception ex)
				{
					connectionInfo.Update(DateTime.Now, ConnectionState.Error, "", "", "", ex, 0, 0, false);	// Show error state.
					ScanConnectionHandler?.Invoke(connectionInfo);
					// continue jumps to the loop condition, so the 1-second retry delay still
					// applies after an open failure.
					continue;                                                                                       // Open attempt failed - retry.
				}

				try
				{
					if ((!DetectSerialModem(comStream, connectionInfo, myThread.stopEvent)) &&                      // Attempt modem detection.
						 (!DetectSerialYcpDevice(comStream, 200, connectionInfo, myThread.stopEvent)) &&
						 (!DetectSerialYcpDevice(comStream, 1200, connectionInfo, myThread.stopEvent)))
					{
						connectionInfo.Update(DateTime.Now, ConnectionState.SensorNotFound, "", "", "", null, 0, 0, false);
						retryDelay = 3000;
					}
				}
				catch (Exception ex)
				{
					connectionInfo.Update(DateTime.Now, ConnectionState.Error, "", "", "", ex, 0, 0, false);	// Show error state.
				}
				finally
				{
					// The port is always closed between attempts, so other programs can open it in
					// the gap.
					Platform.PortProvider.ClosePort(comStream);
				}

				ScanConnectionHandler?.Invoke(connectionInfo);

			} while (!myThread.stopEvent.WaitOne(retryDelay));																// Done detection or stop signal received.

			myThread.stoppedEvent.Set();                                                                                    // Mark port thread as stopped. Port no longer scanned.
		}

		// Attempt to sense and decode old modem protocol.
		private bool DetectSerialModem(ICommunicationStreamRS232 comStream, ConnectionInfo ci, System.Threading.WaitHandle abortEvent)
		{
			if (abortEvent == null) return false;
			if (abortEvent.WaitOne(0)) return false;																// Abort event set.

			return false;																							// Mo modem was scanned.
		}

		// Attempt to sense and decode YCP device responses. This may be any YCP compatible instrument or some modems capable of YCP.
		private bool DetectSerialYcpDevice(ICommunicationStreamRS232 comStream, int fixedTimeoutMs, ConnectionInfo ci, System.Threading.WaitHandle abortEvent)
		{
			// The common rates are tried first. Each rate costs a full timeout when nothing
			// answers.
			int[] baudRates = new int[] { 57600, 460800, 921600, 230400, 2000000, 250000, 115200, 9600 };							// Attempt all possible rates we can. This list can be extended if some modems or instruments use other YCP rates.

			YcpMaster ycp = new YcpMaster(null, false);

			try
			{
				ycp.Stream = comStream;

				foreach (int baudRate in baudRates)
				{
					if (abortEvent != null)
					{
						if (abortEvent.WaitOne(0))
							return false;
					}

					// Example: 500000/57600 + 200 = 208 ms, and 500000/9600 + 1200 = 1252 ms.
					int timeoutMs = 500000 / baudRate + fixedTimeoutMs;															// Set reasonable timeout for each rate. Slower rates require more time to be checked.
					comStream.BaudRate = baudRate;

					ycp.ClearReadBuffer();																						// Make sure we won't get old data packets on next detection loop.
					// The request carries the baud rate being tried.
					ycp.WritePacket(1, 1, (uint)baudRate);																		// Request system info.
					YcpPacket packet = ycp.WaitForPacket(1, timeoutMs);                                                         // Wait for responce packet.

					if (packet != null)																							// Some data received from this rate.
					{
						try
						{
							YcpSystemInfo systemInfo = YcpSystemInfo.FromPacket(packet);

							bool isModem = false;

							// An "RS2" instrument type is flagged as a modem rather than a sensor.
							if (systemInfo.InstrumentType.ToUpperInvariant() == "RS2")
								isModem = true;

							ci.Update(DateTime.Now, ConnectionState.SensorFound, systemInfo.InstrumentType, systemInfo.InstrumentSubType,
									  systemInfo.SerialNumber, null, 0, baudRate, isModem);

							return true;
						}
						catch (Exception ex)																					// Decoding error.
						{
							
						}
					}
				}
			}
			catch (Exception ex)
			{
				return false;
			}
			finally
			{
				ycp.Stream = null;
				ycp = null;
			}

			return false;
		}
	}
}
