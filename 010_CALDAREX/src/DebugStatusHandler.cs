using System.Diagnostics;
using System.Threading;

namespace CALDAREX
{
    /// <summary>
    /// Status handler for code that runs without a user interface: status and errors go to the
    /// debug output, and progress steps too when logProgress is set. Nothing aborts it.
    /// </summary>
    public class DebugStatusHandler : IStatusHandler
    {
        private bool logProgress;
        private ManualResetEvent abortEvent = new ManualResetEvent(false);

        public DebugStatusHandler(bool logProgress)
        {
            this.logProgress = logProgress;
        }

        public void StartOperation(string name)
        {
            Debug.WriteLine("Start: " + name);
        }

        public void Progress(int current, int total)
        {
            if (logProgress)
                Debug.WriteLine("Progress: " + current + "/" + total);
        }

        public void Done(bool success)
        {
            Debug.WriteLine(success ? "Done" : "Failed");
        }

        public void StatusMessage(string message)
        {
            Debug.WriteLine(message);
        }

        public ErrorHandler ErrorHandler
        {
            get { return errorInfo => Debug.WriteLine("Error: " + errorInfo); }
        }

        public WaitHandle AbortEvent
        {
            get { return abortEvent; }
        }
    }
}
