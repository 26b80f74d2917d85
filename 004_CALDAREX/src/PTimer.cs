using System.Diagnostics; 

namespace CALDAREX
{
	/// <summary>
	/// Wraps a Stopwatch that starts running as soon as the timer is constructed; every property
	/// reports time since construction or the last Reset.
	/// </summary>
	class PTimer
	{
		/// <summary>
		/// 可以用于计时，分辨率很高。精确到微妙。
		/// </summary>
		Stopwatch sw = new Stopwatch();
		public PTimer()
		{
			sw.Reset();
			sw.Start();
		}
		public void Reset()
		{
			sw.Reset(); sw.Start(); 
		}
		/// <summary>
		/// Elapsed Milliseconds since last PTimer.Reset()
		/// </summary>
		public int Milliseconds
		{
			get
			{
                return (int)sw.ElapsedMilliseconds;
			}
		}
		/// <summary>
		/// Time elapsed since last PTimer.Reset()/ Not for precise timing.
		/// </summary>
		public int Seconds
		{
			get
			{
				return (int)((double)sw.Elapsed.TotalMilliseconds/1000);
			}
		}
		public int Microseconds
		{
			get
			{
				// Ticks are scaled to microseconds by Stopwatch.Frequency; the multiply happens in
				// long before dividing, so precision is kept, and the int cast wraps after roughly
				// 35 minutes.
				return (int)(((long)sw.ElapsedTicks)*1000000/Stopwatch.Frequency);
			}
		}
		
	}
}
