using System;

namespace CALDAREX.Peldetro
{
	/// <summary>
	/// Utility functions for parsing and formatting values, falling back to defaults on failure.
	/// </summary>
	internal static class PeldetroConvert
	{
		public static double ParseDouble(string val, double defaultVal)
		{
			try
			{
				return double.Parse(val);
			}
			catch
			{
				return defaultVal;
			}
		}

		public static int ParseInt(string val, int defaultVal)
		{
			try
			{
				// Any parse failure, including null and overflow, returns defaultVal instead of
				// throwing.
				return int.Parse(val);
			}
			catch
			{
				return defaultVal;
			}
		}

		public static DateTime ParseDateTime(string val, DateTime defaultVal)
		{
			try
			{
				// The format uses "HH" (24-hour), matching the form written by ToString below.
				return DateTime.ParseExact(val, @"yyyy/MM/dd HH:mm:ss.fff", null);
			}
			catch
			{
				return defaultVal;
			}
		}

		public static string ToString(DateTime val)
		{
			try
			{
				return val.ToString(@"yyyy/MM/dd HH:mm:ss.fff");
			}
			catch
			{
				return "";
			}
		}
	}
}
