using System;

namespace CALDAREX.Ydff
{
	/// <summary>
	/// Internal message of the instrument
	/// </summary>
	public class YdffLogMessage : YdffItem
	{
		private DateTime time;
		private string message;

		/// <summary>
		/// Creates a log message item
		/// </summary>
		public YdffLogMessage(long fileOffset, DateTime time, string message, 
			CALDAREX.Collections.ByteArrayView rawHeader, CALDAREX.Collections.ByteArrayView rawData) : base(
			fileOffset, YdffMarker.LogMessage, rawHeader, rawData)
		{
			this.time = time;
			this.message = message;
		}

		/// <summary>
		/// Returns the time item
		/// </summary>
		/// <returns></returns>
		public DateTime Time
		{
			get
			{
				return time;
			}
		}

		/// <summary>
		/// Returns the internal message
		/// </summary>
		/// <returns></returns>
		public string Message
		{
			get
			{
				return message;
			}
		}

		/// <summary>
		/// To string
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return String.Format("0x{0:X8}:{1} Time={2} msg={3}", fileOffset, marker.ToString(), time, message);
		}
	}
}
