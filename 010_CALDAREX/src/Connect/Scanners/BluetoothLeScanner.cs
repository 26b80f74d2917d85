/*
 * Finds sensors through a BLE dongle on a serial port. OpenModem picks the port, which is the
 * configured one, the first enumerated one that opens, or one found by detection, and binds a
 * YcpMaster to it; the modem then runs passive scans whose results become ConnectionInfo records.
 * ScanThread repeats this on its own thread until StopEvent is set, while InternalScan does one
 * bounded scan. foundModemAddress is shared: OpenModem resets and sets it, and every result
 * carries it as the modem address.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALDAREX.Connect.Modems;
using CALDAREX.IO;
using CALDAREX.Ycp;

namespace CALDAREX.Connect.Scanners
{
	// Scans for TalteVan's custom BLE dongle or BLE devices for TalteVan custom equipment.
	public class BluetoothLeScanner: BaseConnectionScanner
	{
		private const int modemScanAccessTimeoutMs = 4000;											// Timeout to check results from BLE modem when device scan is in progress.
		/// <summary>
		/// Peer names must start with this, case-insensitive, to count as sensors; the rest holds
		/// the type, an optional subtype and the serial number.
		/// </summary>
		private const string taltevanBleRadioPreffix = "Son:";

		private TaltevanBleModem modem;
		private ConnectionAddress userModemAddress;													// Configured modem serial port.
		private ConnectionAddress foundModemAddress;												// Actual needed modem configuration (complete set of parameters)
		private YcpMaster ycp = new YcpMaster(null, true);          								// BLE Modem scanner. This modem does command scan on its own.
		private Thread scanThread;																	// Will run scan workflow.

		public BluetoothLeScanner():base("BLE")
		{
			modem = new TaltevanBleModem(null, true);
		}

		protected override bool InternalStart()
		{
			scanThread = new Thread(ScanThread);
			scanThread.Name = GetType().Name + ".ScanThread";
			scanThread.Start();

			return false;
		}

		/// <summary>
		/// Parses prefix + type[-subtype][ serial]: "Son:ABC-X1 12345" gives type "ABC", subtype
		/// "X1", serial "12345", and "Son:ABC 12345" gives type "ABC" with an empty subtype.
		/// Returns null when no modem address is known or the prefix is missing.
		/// </summary>
		public static ConnectionInfo ConnectionInfoOrNullFromScanResult(TaltevanBleModem.ScanResult scanResult, ConnectionAddress modemAddress)
		{
			if (modemAddress == null)
				return null;

			string name = scanResult.PeerName;

			if (name.StartsWith(taltevanBleRadioPreffix, StringComparison.OrdinalIgnoreCase) == false)
				return null;

			name = name.Substring(taltevanBleRadioPreffix.Length);

			int sDashPos = name.IndexOf('-');
			int sSpacePos = name.IndexOf(' ');
			int typeEnd = name.Length;

			// A dash ends the type even when a space comes before it; the space only counts when
			// there is no dash.
			if (sDashPos >= 0)
				typeEnd = sDashPos;

			if (sSpacePos >= 0 && sDashPos < 0)
				typeEnd = sSpacePos;

			string type = name.Substring(0, typeEnd);
			string subType = "";
			string sn = "";

			name = name.Substring(typeEnd);

			if (name.StartsWith("-"))
			{
				sSpacePos = name.IndexOf(' ');

				if (sSpacePos < 0)
				{
					subType = name.Substring(1);
					name = "";
				}
				else
				{
					subType = name.Substring(1, sSpacePos - 1);
					name = name.Substring(sSpacePos + 1);
				}
			}

			// What is left after the type and subtype becomes the serial number, trimmed; it is
			// empty when the name stops after the type.
			sn = name.Trim();

			ConnectionAddress addr = new ConnectionAddress(ConnectionType.BluetoothLE, scanResult.PeerAddress, 0, 0, scanResult.PeerName);
			ConnectionInfo result = new ConnectionInfo(addr, DateTime.Now, ConnectionState.SensorFound, modemAddress);
			result.Update(DateTime.Now, ConnectionState.SensorFound, type, subType, sn, null, scanResult.RssiDbm, 0, false);
			return result;
		}

		/// <summary>
		/// Runs action up to maxAttempts times: earlier failures are swallowed, and the final call
		/// is unguarded, so its exception reaches the caller. With 12 there are eleven guarded
		/// tries before the last one; with 1 or less only the unguarded call runs.
		/// </summary>
		private void Retry(int maxAttempts, Action action)
		{
			int n = maxAttempts;

			while (--n > 0)
			{
				try
				{
					action();
				}
				catch (Exception)
				{
					continue;
				}

				return;
			}

			action();
		}

		private void ScanThread()
		{
			State = ScannerState.Running;

			DateTime startupTimeUtc = DateTime.Now;
			DateTime operationTimeout = DateTime.Now;

			try
			{
				OpenModem();
				Error = null;

				// If all 12 attempts fail, the exception lands in the catch below, which records
				// Error and ends the thread.
				Retry(12, () => modem.Scan(TaltevanBleModem.ScanMode.Passive, "", 6, 30));

				DateTime scanRefreshInterval = DateTime.Now;

				while (StopEvent.WaitOne(10) == false)
				{
					DateTime now = DateTime.Now;

					// CloseModem clears modem.Ycp, so this ends the loop once the modem has been
					// closed.
					if (modem.Ycp == null)
						break;

					TaltevanBleModem.ScanResult entry = modem.ReadScanResult(0);

					while (entry != null)
					{	// Gather everything we currently have (non blocking call).
						// ci is null for unrelated peers, and the handler is still invoked with
						// it.
						ConnectionInfo ci = ConnectionInfoOrNullFromScanResult(entry, foundModemAddress);
						ScanConnectionHandler?.Invoke(ci);
						entry = modem.ReadScanResult(0);                                            // Process all available.
					}

					if ((now - scanRefreshInterval).TotalMilliseconds > modemScanAccessTimeoutMs)   // Answers will required response terminator, so we should restart service from time to time.
					{
						// Unlike the first start, this reissue is not retried, so a failure here
						// ends scanning through the catch.
						modem.Scan(TaltevanBleModem.ScanMode.Passive, null, 6, 30, StopEvent);
						scanRefreshInterval = DateTime.Now;
					}
				}
			}
			catch (Exception ex)
			{
				Error = ex;
				// Closing here makes the CloseModem below a no-op, because Ycp is already null.
				CloseModem();
				foundModemAddress = null;
			}

			CloseModem();
			State = ScannerState.Stopped;
		}

		/// <summary>
		/// Collects results until the modem is Idle with nothing queued, or until durationSeconds
		/// have passed and a 10 ms read returns nothing. Errors go to Error instead of being
		/// thrown, and the list may hold nulls for unrelated peers.
		/// </summary>
		private ConnectionInfo[] InternalScan(byte durationSeconds = 5)
		{
			List<ConnectionInfo> result = new List<ConnectionInfo>();

			try
			{
				OpenModem();
				Error = null;

				Retry(2, () => modem.Scan(TaltevanBleModem.ScanMode.Passive, "", durationSeconds, 30));

				DateTime startedTime = DateTime.Now;
				DateTime endTime = startedTime.AddSeconds(durationSeconds);

				while (true)
				{
					DateTime now = DateTime.Now;
					TaltevanBleModem.ModemState pendingState = modem.State.ModemState;
					TaltevanBleModem.ScanResult entry = modem.ReadScanResult(0);

					if (entry == null)
					{
						if (pendingState == TaltevanBleModem.ModemState.Idle)
							break;

						// With durationSeconds 0, as InstantScan passes, endTime equals the start,
						// so the first empty 10 ms read ends the scan.
						if (now > endTime)
						{
							entry = modem.ReadScanResult(10);

							if (entry == null)
								break;
						}
					}

					if (entry != null)
					{
						ConnectionInfo ci = ConnectionInfoOrNullFromScanResult(entry, foundModemAddress);
						result.Add(ci);
					}
					else
					{
						if (pendingState == TaltevanBleModem.ModemState.Idle)
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Error = ex;
			}

			CloseModem();
			return result.ToArray();
		}

		/// <summary>
		/// Uses a throwaway scanner for one synchronous scan and rethrows any recorded error.
		/// </summary>
		public static ConnectionInfo[] InstantScan()
		{
			BluetoothLeScanner bleScanner = new BluetoothLeScanner();
			ConnectionInfo[] result = bleScanner.InternalScan(0);

			if (bleScanner.Error != null)
				throw bleScanner.Error;

			return result;
		}

		/// <summary>
		/// Prefers the address actually opened; the setter only takes effect at the next OpenModem.
		/// </summary>
		public ConnectionAddress ModemAddress
		{
			get
			{
				if (foundModemAddress != null)
					return foundModemAddress;

				return userModemAddress;
			}

			set
			{
				userModemAddress = value;
			}
		}

		/// <summary>
		/// A configured address is opened and probed with DetectModem. Otherwise every enumerated
		/// BLE port is reported as ModemFound and the first that opens is kept. FindModem searches
		/// only when no port is enumerated; ports that exist but all fail to open give "BLE modem
		/// busy."
		/// </summary>
		private void OpenModem()
		{
			// Cleared first so a failed open leaves no stale address for results or ModemAddress.
			foundModemAddress = null;

			ICommunicationStreamRS232 instrumentStream = null;				                        // Known serial port or first found.

			if (userModemAddress != null)
			{
				instrumentStream = Connector.ConnectSerial(userModemAddress.Address, userModemAddress.BaudRate, true);

				try
				{

					TaltevanBleModem.DetectModem(instrumentStream, null);
					foundModemAddress = userModemAddress;
				}
				catch (Exception ex)
				{
					// The stream is not yet attached to ycp, so it must be closed here; CloseModem
					// would not reach it.
					Connector.Close(instrumentStream);
					throw new Exception("BLE modem not found.", ex);
				}
			}
			else
			{
				string[] portNames = Platform.PortProvider.EnumBleModemPorts();

				foreach (string portName in portNames)                                              // Currently BLE modem requires ans explicit call to identify its serial number. 
				{
					ConnectionAddress ca = new ConnectionAddress(ConnectionType.Serial, portName, 0, 0, "");
					
					ConnectionInfo connectionInfo = new ConnectionInfo(ca, DateTime.Now, ConnectionState.ModemFound, null);
					connectionInfo.InternalUpdateModem(DateTime.Now, "Son:BleModem", "", "", ModemType.TaltevanBleDongle, 2000000, false);
					ScanConnectionHandler?.Invoke(connectionInfo);

					// Later ports are still reported but not opened.
					if (instrumentStream == null)
					{
						try
						{
							instrumentStream = Connector.ConnectSerial(ca.Address, ca.BaudRate, true);
							foundModemAddress = ca;
						}
						catch
						{
						}
					}
				}

				if (instrumentStream == null)
				{
					if (portNames.Length == 0)														// Not found, we must scan.
					{
						ConnectionAddress ca = FindModem();

						if (ca == null)
							throw new Exception("BLE modem not found.");

						ConnectionInfo connectionInfo = new ConnectionInfo(ca, DateTime.Now, ConnectionState.ModemFound, null);
						connectionInfo.InternalUpdateModem(DateTime.Now, "Son:BleModem", "", "", ModemType.TaltevanBleDongle, 2000000, false);
						ScanConnectionHandler?.Invoke(connectionInfo);

						try 
						{ 
							instrumentStream = Connector.ConnectSerial(ca.Address, ca.BaudRate, true); 
							foundModemAddress = ca;
						} 
						catch 
						{ 
							throw new Exception("BLE modem busy."); 
						}
					}
					else
					{
						throw new Exception("BLE modem busy.");
					}
				}
			}

			// Ycp must be set before Stream, because the next statement writes through modem.Ycp.
			modem.Ycp = ycp;
			modem.Ycp.Stream = instrumentStream;
		}

		/// <summary>
		/// The stream is detached before it is closed. Clearing modem.Ycp also stops the ScanThread
		/// loop and makes repeated calls harmless.
		/// </summary>
		private void CloseModem()
		{
			if (modem.Ycp != null)
			{
				ICommunicationStream cs = modem.Ycp.Stream;

				modem.Ycp.Stream = null;

				if (cs != null)
					Connector.Close(cs);
					
				modem.Ycp = null;
			}
		}

		public static ConnectionAddress FindModem(int timeoutMs = 30000, System.Threading.WaitHandle abortEvent = null)
		{
			return TaltevanBleModem.DetectModemPort(timeoutMs, abortEvent);
		}

		public static Connection ConnectToSystem(string instrumentTypeMatch, string serialNumberMatchString, int timeoutMs = 5000, IStatusHandler statusHandler = null)
		{
			if (statusHandler == null) statusHandler = new DebugStatusHandler(false);

			ConnectionAddress systemAddress = null;

			statusHandler.StatusMessage("Looking for BLE system...");							// Status: Start scanning for instrument.

			BluetoothLeScanner ble = new BluetoothLeScanner();
			// Runs on the scanner's thread and keeps only the latest matching address, which the
			// loop below polls every 10 ms.
			ble.ScanConnectionHandler = (ConnectionInfo connectionInfo) =>                      // We will call this function once we decoded each complete packet.
				{
					if (connectionInfo != null
					 && connectionInfo.State == ConnectionState.SensorFound
					 && connectionInfo.InstrumentType.Match(instrumentTypeMatch)
					 && connectionInfo.SerialNumber.Match(serialNumberMatchString))
						systemAddress = connectionInfo.ConnectionAddress;                       // Use all found parameters to contact with our system.
				};
			ble.Start();

			int startTime = Environment.TickCount;

			while (systemAddress == null)
			{
				Thread.Sleep(10);

				if (ble.Error != null)
					throw ble.Error;

				if (Environment.TickCount - startTime > timeoutMs)
				{
					ble.Stop();
					throw new C4Exception(ErrorCode.C4_Connect_Timeout);
				}
			}

			// The sensor's address alone is not enough: Connection.Connect also needs the modem it
			// was seen through.
			ConnectionAddress modemAddress = ble.foundModemAddress;

			ble.Stop();
			// Waits for the scan thread to close the modem before connecting.
			ble.WaitStopped();

			statusHandler.StatusMessage("Found BLE system.");								// Status: Instrument found.
			statusHandler.StatusMessage("Connecting...");

			Connection connection = Connection.Connect(systemAddress, modemAddress, null);			// Connect.
			return connection;
		}
	}
}
