using System;
using System.Collections.Generic;
using System.Threading;

namespace CALDAREX.Connect.Scanners
{
	/// <summary>
	/// Runs all enabled scanners and restarts idle ones after options.ScanInterval. Every result is
	/// forwarded through OnConnection.
	/// </summary>
	public class MultiConnectionScanner
	{
		private const int scanThreadIntervalMs	= 250;							// Delay between each automatic rescan.
		private const int stopTimeoutMs = 10000;                                // Wait for 10 seconds for scan to stop.

		private Thread thread;													// Controls all the scanners, needed to have every time consistent scan results (group same results together and keep history for some time in case of scan timeout).
		private BaseConnectionScanner[] scanners;								// Specific scanner classes.
		private ScanOptions options = new ScanOptions();
		private ManualResetEvent stopEvent = new ManualResetEvent(false);       // Set to stop all scanners.
		/// <summary>
		/// Starts signalled, so a new instance reports IsScanning as false.
		/// </summary>
		private ManualResetEvent stoppedEvent = new ManualResetEvent(true);     // Set when all scanners have stopped.

		private SocketScanner socketScanner = new SocketScanner();
		private SerialPortScanner serialPortScanner = new SerialPortScanner();
		private UsbScanner usbScanner = new UsbScanner();
		private BluetoothScanner bluetoothScanner = new BluetoothScanner();
		private BluetoothLeScanner bluetoothLeScanner = new BluetoothLeScanner();
		private Taltevan24Scanner taltevan24Scanner = new Taltevan24Scanner();

		private List<ConnectionInfo> modemConnections = new List<ConnectionInfo>();

		public MultiConnectionScanner()
		{
			scanners = new BaseConnectionScanner[]													// New scanners should be added here.
				{
					serialPortScanner,
					socketScanner,
					usbScanner,
					bluetoothScanner,
					bluetoothLeScanner,
					taltevan24Scanner
				};

			// All the callbacks used to listen scan results.
			foreach (BaseConnectionScanner scanner in scanners)
				scanner.ScanConnectionHandler = new ScanConnectionHandler(ConnectionHandler);
		}

		// Access to all scanners.
		public BaseConnectionScanner[] Scanners
		{
			get
			{
				return scanners;
			}
		}

		public SocketScanner SocketScanner
		{
			get
			{
				return socketScanner;
			}
		}

		public SerialPortScanner SerialPortScanner
		{
			get
			{
				return serialPortScanner;
			}
		}

		public UsbScanner UsbScanner
		{
			get
			{
				return usbScanner;
			}
		}

		public BluetoothScanner BluetoothScanner
		{
			get
			{
				return bluetoothScanner;
			}
		}

		public BluetoothLeScanner BluetoothLeScanner
		{
			get
			{
				return bluetoothLeScanner;
			}
		}

		public Taltevan24Scanner Taltevan24Scanner
		{
			get
			{
				return taltevan24Scanner;
			}
		}

		// User callback interface.
		public event ScanConnectionHandler OnConnection;
		
		public ScanOptions Options
		{
			get
			{
				return options;
			}

			set
			{
			    options = value;
				// This uses the BLE Enabled value from before the new options are applied. Start
				// recomputes it.
				serialPortScanner.ExcludeTaltevanBleDongles = bluetoothLeScanner.Enabled;
				bluetoothLeScanner.Enabled = options.ScanBluetoothLe;
				serialPortScanner.Enabled = options.ScanSerialPorts;
				socketScanner.Enabled = options.ScanTcpSockets;
				bluetoothScanner.Enabled = options.ScanBluetooth;
				usbScanner.Enabled = options.ScanUsb;
				taltevan24Scanner.Enabled = options.ScanTaltevan24;
			}
		}

		// Start continuous scanning.
		public bool Start()
		{
			// The stop and stopped events are reset here on the caller's thread. ScanThread sets
			// the stopped event only when it ends.
			if (IsScanning) return true;														// Already running.

			stopEvent.Reset();
			stoppedEvent.Reset();

			serialPortScanner.ExcludeTaltevanBleDongles = bluetoothLeScanner.Enabled;

			thread = new Thread(ScanThread);
			thread.Name = GetType().Name + ".ScanThread";
			thread.Start();
			return true;
		}

		// Stop continuous scanning.
		public bool Stop(bool wait)
		{
			if (!IsScanning) return true;														// Already stopped.

			stopEvent.Set();                                                                    // Tell all scanners stop.

			if (!wait) return true;																// Don't wait for scanners to stop.

			// Returns false if the scanners did not stop within 10 seconds.
			return stoppedEvent.WaitOne(stopTimeoutMs);											// Wait for all scanners to stop. If there is problem, something went really wrong, as every next scan attempt will fail.
		}

		// Is currently scanning or not.
		public bool IsScanning
		{
			get
			{
			    // A zero wait only tests the event. Scanning lasts from Start until ScanThread
			    // sets the stopped event.
			    return !stoppedEvent.WaitOne(0);
			}
		}

		// Get specific scanner by its address.
		public BaseConnectionScanner GetScannerByTypeOrNull(ConnectionType type)
		{
			if (type == ConnectionType.Serial) return serialPortScanner;
			if (type == ConnectionType.Bluetooth) return bluetoothScanner;
			if (type == ConnectionType.BluetoothLE) return bluetoothLeScanner;
			if (type == ConnectionType.Tcp) return socketScanner;
			if (type == ConnectionType.Taltevan24) return taltevan24Scanner;
			if (type == ConnectionType.Usb) return usbScanner;

			return null;
		}

		// Is running inside of scan thread.
		private void ScanThread()
		{
			foreach (BaseConnectionScanner scanner in scanners)									// Start all enabled scanners.
			{
				if (scanner.Enabled)
					scanner.Start();
			}

			// Checks every 250 ms, so a restart happens at most that long after ScanInterval has
			// elapsed.
			while (stopEvent.WaitOne(scanThreadIntervalMs) == false)                            // Wait until stop requested (or interval set by user).
			{
				DateTime now = DateTime.Now;

				foreach (BaseConnectionScanner scanner in scanners)
				{
					// A scanner is restarted only if it is enabled, has stopped, and its last scan
					// is older than the interval.
					if (scanner.Enabled && scanner.IsScanning == false && ((now - scanner.LastScanTime) > options.ScanInterval))
					{
						scanner.Start();
					}
				}
			}

			foreach (BaseConnectionScanner scanner in scanners)									// Stop all currently running scanners.
			{
				if (scanner.IsScanning)
					scanner.Stop();
			}

			// All scanners are told to stop first and then waited for, so they shut down in
			// parallel.
			foreach (BaseConnectionScanner scanner in scanners)									// Wait all currently running scanners to stop.
			{
				if (scanner.IsScanning)
					scanner.WaitStopped();
			}

			thread = null;
			// Set last, so Stop(true) returns only after every scanner has been waited for.
			stoppedEvent.Set();																	// Mark all stopped.
		}

		// BLE Scanner discovered BLE modem.
		private void HandleModemFound(ConnectionInfo connectionInfo)
		{
			ModemType modemType = connectionInfo.ModemType;

		}

		// All BLE modems have disappeared (may be caused by instrument error).
		private void ModemCloseHandler(ConnectionAddress modemAddress)
		{
			int index = modemConnections.FindIndexByAddress(modemAddress);

			if (index < 0) return;

			modemConnections.RemoveAt(index);
		}

		// Triggered by each scanner each time it has a result (or error).
		private void ConnectionHandler(ConnectionInfo connectionInfo)
		{
			// Results that arrive after a stop request are dropped.
			if (stopEvent.WaitOne(0)) return;													// Do not report any more events, because all resources may be disposed.

			// The BLE scanner reports peers without the Taltevan prefix as null.
			if (connectionInfo == null) return;

			if (connectionInfo.State == ConnectionState.Error)
			{
				// An error on an address already known as a modem is replaced by the earlier modem
				// result.
				ConnectionInfo previousConnectionInfo = modemConnections.FindByAddressOrNull(connectionInfo.ConnectionAddress);

				if (previousConnectionInfo != null)												//  BLE modem was previously discovered, use its results and ignore new error.
					connectionInfo = previousConnectionInfo;
			}

			if (connectionInfo.State == ConnectionState.ModemFound)
				HandleModemFound(connectionInfo);

			OnConnection?.Invoke(connectionInfo);
		}

		/// <summary>
		/// Scans every transport and connects to the first matching sensor. With no options given,
		/// everything is scanned with a 1-second interval.
		/// </summary>
		public static Connection ConnectToSystem(string instrumentTypeMatch, string serialNumberMatchString, int timeoutMs = 15000, ScanOptions scanOptions = null, IStatusHandler statusHandler = null)
		{
			if (statusHandler == null) statusHandler = new DebugStatusHandler(false);

			statusHandler.StatusMessage("Scanning for instrument...");											// Status: Start scanning for instrument.

			MultiConnectionScanner scanner = new MultiConnectionScanner();

			if (scanOptions == null)
			{
				scanOptions = new ScanOptions
				{
					ScanBluetooth = true,
					ScanBluetoothLe = true,
					ScanSerialPorts = true,
					ScanTaltevan24 = true,
					ScanTcpSockets = true,
					ScanUsb = true,
					ScanInterval = TimeSpan.FromSeconds(1)
				};
			}
			
			scanner.Options = scanOptions;

			ConnectionInfo targetConnectionInfo = null;

			// Runs on the scanner threads. A later match may overwrite an earlier one before the
			// polling loop sees it.
			scanner.OnConnection += (ConnectionInfo connectionInfo) =>                          // We will call this function once we decoded each complete packet.
				{
					if (connectionInfo.State == ConnectionState.SensorFound || connectionInfo.State == ConnectionState.ModemFound)
						statusHandler.StatusMessage($"{connectionInfo}");

					if (connectionInfo.State == ConnectionState.SensorFound
						&& connectionInfo.InstrumentType.Match(instrumentTypeMatch) 
						&& connectionInfo.SerialNumber.Match(serialNumberMatchString))
					{
						targetConnectionInfo = connectionInfo;
					}
				};

			scanner.Start();

			int startTime = Environment.TickCount;

			do
			{
				Thread.Sleep(10);

				if (Environment.TickCount - startTime > timeoutMs)
				{
					scanner.Stop(true);
					throw new C4Exception(ErrorCode.C4_Connect_Timeout);
				};

			} while (targetConnectionInfo == null);

			// Waits for all scanners to stop, so no port is still held when connecting.
			scanner.Stop(true);

			statusHandler.StatusMessage("Connecting...");										// Status: Connecting.

			Connection connection = Connection.Connect(targetConnectionInfo.ConnectionAddress, targetConnectionInfo.ModemAddress);					// Connect.
			return connection;
		}
	}
}
