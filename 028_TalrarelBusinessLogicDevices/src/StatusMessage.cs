/*
 * Holds one reported status line: its text, the time it was recorded and whether it reports an
 * error.
 */
using System;

namespace Talrarel.BusinessLogic.Devices
{
    public class StatusMessage
    {
        public string Message { get; private set; }
        public DateTime Time { get; private set; }
        public bool IsError { get; private set; }

        public StatusMessage(string message, DateTime time, bool isError)
        {
            Message = message;
            Time = time;
            IsError = isError;
        }
    }
}
