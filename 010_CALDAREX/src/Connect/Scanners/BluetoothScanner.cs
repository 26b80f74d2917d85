/*
 * Bluetooth scanner that never scans; starting it only records a not-supported error.
 */
using System;

namespace CALDAREX.Connect.Scanners
{
	public class BluetoothScanner: BaseConnectionScanner
	{
		public BluetoothScanner():base("BT")
		{

		}

		protected override bool InternalStart()
		{
			Error = new Exception("BT not supported.");
			return false;
		}
	}
}
