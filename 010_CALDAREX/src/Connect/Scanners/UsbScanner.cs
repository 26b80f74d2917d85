/*
 * USB scanner that never scans; starting it only records a not-supported error.
 */
using System;

namespace CALDAREX.Connect.Scanners
{
	public class UsbScanner: BaseConnectionScanner
	{
		public UsbScanner():base("USB")
		{
			
		}

		protected override bool InternalStart()
		{
			Error = new Exception("USB not supported.");
			return false;
		}
	}
}
