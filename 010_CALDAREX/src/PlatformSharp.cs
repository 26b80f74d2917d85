namespace CALDAREX
{
	using System;

	public class PlatformSharp
	{
		/// <summary>
		/// Number of .NET ticks in one microsecond.
		/// </summary>
		private const long ticksPerMicrosecond = 10;

		/// <summary>
		/// When this .NET Ticks value is subtracted from any DateTime instance, it
		/// constitutes a value which is comparable to the Neo Time64 type.
		/// 
		/// It's possible to jam the RALLEZO Neo time conversion into the
		/// "normal" TimeSpan subtraction, refer to "C55/20080303 Un-initialized Time" for
		/// details. The risk with merging the RallezoTime64 into the normal DateTIme calculations
		/// is reported to be problematic, so this value is instead made visible to RallezoTime64.
		/// </summary>
		private static readonly long ticks2000 = new DateTime (2000, 1, 1).Ticks;
		
		/// <summary>
		/// Converts a platform-native value to an implicit Time64
		/// </summary>
		/// <param name="dt">platform-native value</param>
		/// <returns>DateTime value in time64</returns>
		public static long ConvertDateTimeToTime64 (DateTime dt)
		{
			// Time64 counts microseconds from 2000-01-01. Integer division truncates toward zero,
			// so dates before 2000 round up toward the epoch. The DateTime Kind is ignored.
			var value = dt.Ticks - ticks2000;

			return (value / ticksPerMicrosecond);
		}
		
		public static long ConvertTimeSpanToTime64 (TimeSpan span)
		{
			var value = span.Ticks;
			return (value / ticksPerMicrosecond);
		}
		
		public static DateTime ConvertTime64ToDateTime (long t64)
		{
			// Time64 values that are very large can overflow the multiplication and wrap before
			// the range checks below.
			long ticks = t64*ticksPerMicrosecond + ticks2000;

			// fall back to the 2000 epoch when out of range so it doesn't overflow
			if (ticks < DateTime.MinValue.Ticks)
			{
				// Values out of range map to the 2000 epoch rather than throwing, so a result of
				// exactly 2000-01-01 can mean bad input.
				ticks = ticks2000;
			}
			else if (ticks > DateTime.MaxValue.Ticks)
			{
				ticks = ticks2000;
			}

			return new DateTime (ticks);
		}

		public static DateTime ConvertTime32ToDateTime (long t32)
		{
			// Time32 counts milliseconds from 2000-01-01. For example, 1000 gives 00:00:01 on that
			// date.
			long ticks = t32*1000*ticksPerMicrosecond + ticks2000;

			// fall back to the 2000 epoch when out of range so it doesn't overflow
			if (ticks < DateTime.MinValue.Ticks)
			{
				ticks = ticks2000;
			}
			else if (ticks > DateTime.MaxValue.Ticks)
			{
				ticks = ticks2000;
			}

			return new DateTime (ticks);
		}
	}
}
