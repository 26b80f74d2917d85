/*
 * A YDFF log entry that carries a timestamp and message text under the YdffMarker.HeaderItem
 * marker.
 */
using System;
using CALDAREX.Collections;

namespace CALDAREX.Ydff
{
	public class YdffLogMessage : YdffItem
	{
        private DateTime time;
        private string message;

        public YdffLogMessage(long fileOffset, DateTime time, string message, 
            ByteArrayView rawHeader, ByteArrayView rawData)
            : base(fileOffset, YdffMarker.HeaderItem, rawHeader, rawData)
        {
            this.time = time;
            this.message = message;
        }

        public DateTime Time
        {
            get { return time; }
        }
        
        public string Message
        {
            get { return message; }
        }

        public override string ToString()
        {
            // The file offset is printed as eight hex digits, so offset 4096 appears as
            // 0x00001000.
            return string.Format("0x{0:X8}:{1} Time={2} msg={3}", this.fileOffset, this.marker.ToString(),
                this.time, this.message);
        }
	}
}
