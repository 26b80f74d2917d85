/*
 * Holds which kinds of scanner to enable and the rescan interval. A new instance enables every
 * kind and waits 2 seconds between scans. Setting MultiConnectionScanner.Options copies these
 * flags onto its scanners.
 */
using System;

namespace CALDAREX.Connect.Scanners
{
	public class ScanOptions
	{
		public bool ScanSerialPorts { get; set; }
		public bool ScanTcpSockets { get; set; }
		public bool ScanBluetooth { get; set; }
		public bool ScanBluetoothLe { get; set; }
		public bool ScanTaltevan24 { get; set; }
		public bool ScanUsb { get; set; }
		public TimeSpan ScanInterval { get; set; }

		public ScanOptions()
		{
			ScanSerialPorts = true;
			ScanTcpSockets = true;
			ScanBluetooth = true;
			ScanBluetoothLe = true;
			ScanTaltevan24 = true;
			ScanUsb = true;
			ScanInterval = TimeSpan.FromSeconds(2);                                     // Wait 2 seconds between each scan (if scanner will support such delay).
		}
	}
}
