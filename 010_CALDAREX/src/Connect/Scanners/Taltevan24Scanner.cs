/*
 * ST24 scanner that never scans; starting it only records a not-supported error.
 */
using System;

namespace CALDAREX.Connect.Scanners
{
	public class Taltevan24Scanner: BaseConnectionScanner
	{
		public Taltevan24Scanner():base("ST24")
		{
			
		}

		protected override bool InternalStart()
		{
			Error = new Exception("ST24 not supported.");
			return false;
		}
	}
}
