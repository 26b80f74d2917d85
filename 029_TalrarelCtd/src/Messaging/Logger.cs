/*
 * Stamps each log message with the time of the call and raises it through MessageLogged. The
 * synchronization context captured when the logger is built decides which thread the event is
 * raised on. A call from another thread is posted to that context, so it returns before any
 * handler runs. A call on the same thread, or from a logger built where there was no context,
 * raises the event at once.
 */
using System;
using System.Threading;

namespace Talrarel.Ctd.Messaging
{
    /// <summary>
    /// Collects the program's log messages (device operations, file processing errors) and hands
    /// them to the log view on the thread that created the logger.
    /// </summary>
    public sealed class Logger
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public event EventHandler<LogMessageEventArgs> MessageLogged;

        public void LogMessage(string message)
        {
            Log(message, false);
        }

        public void LogError(string message)
        {
            Log(message, true);
        }

        private void Log(string message, bool isError)
        {
            var e = new LogMessageEventArgs(DateTime.Now, message, isError);
            if (_context == null || _context == SynchronizationContext.Current)
                Raise(e);
            else
                _context.Post(o => Raise(e), null);
        }

        private void Raise(LogMessageEventArgs e)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            var handler = MessageLogged;
            if (handler != null)
                handler(this, e);
        }
    }

    public sealed class LogMessageEventArgs : EventArgs
    {
        public LogMessageEventArgs(DateTime time, string message, bool isError)
        {
            Time = time;
            Message = message;
            IsError = isError;
        }

        public DateTime Time { get; private set; }
        public string Message { get; private set; }
        public bool IsError { get; private set; }
    }
}
