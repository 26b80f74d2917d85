/*
 * Read-only payload for MessageAdded, carrying component, message text and optional exception,
 * stamped with the time the args were built.
 */
using System;

namespace TalteVan.UI.Messaging
{
    public class MessageLoggerAddMessageEventArgs : EventArgs
    {
        public MessageLoggerAddMessageEventArgs(string component, string message, Exception exception = null)
        {
            // Local time at construction, not UTC.
            Time = DateTime.Now;
            Component = component;
            Message = message;
            Exception = exception;
        }

        public DateTime Time { get; private set; }
        public string Component { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
    }
}
