using System;
using System.Threading;

namespace CALDAREX.Connect.Scanners
{
    /// <summary>
    /// A base for scanners. Stop only sets the stop event. A subclass sets State to Running while
    /// it works and back to Stopped when it ends, and this is the state that WaitStopped waits on.
    /// </summary>
    public abstract class BaseConnectionScanner
    {
        #region Variables
        private DateTime lastScanTime;
        private DateTime stopTime = DateTime.Now;

        private string name;

        private bool enabled = true;

        private Exception error = null;

        ManualResetEvent stoppedEvent = new ManualResetEvent(true);
        #endregion

        ManualResetEvent stopEvent = new ManualResetEvent(false);
        protected ManualResetEvent StopEvent { get { return this.stopEvent; } }

        #region Properties
        protected enum ScannerState { Stopped = 0, Running };
        protected ScannerState State
        {
            get
            {
                // The stopped event is set while the scanner is idle, so it starts in the Stopped
                // state.
                if (stoppedEvent.WaitOne(0))
                    return ScannerState.Stopped;
                return ScannerState.Running;
            }
            set
            {
                if (value == ScannerState.Running) 
                {
                    this.stoppedEvent.Reset();
                    return;
                }
                this.stoppedEvent.Set();
            }
        }
        /// <summary>
        /// Indicates if the scanner is scanning
        /// </summary>
        public bool IsScanning { get { return !this.stoppedEvent.WaitOne(0); } }

        /// <summary>
        /// Name of the scanner
        /// </summary>
        public string Name { get { return this.name; } }

        /// <summary>
        /// Detailed error message of the last call to Start()
        /// </summary>
        public Exception Error
        {
            get { return this.error; }
            protected set { this.error = value; }
        }

        /// <summary>
        /// Indicates if the scanner is enabled
        /// </summary>
        public bool Enabled { get { return this.enabled; } set { this.enabled = value; if (value == false && IsScanning) this.Stop(); } }

        /// <summary>
        /// Last scan time
        /// </summary>
        public DateTime LastScanTime { get { return lastScanTime; } protected set { lastScanTime = value; } }

        #endregion

        #region Construction/Destruction

        protected BaseConnectionScanner(string name)
        {
            this.name = name;
            this.lastScanTime = new DateTime(2000, 01,01);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Starts the scanner
        /// </summary>
        public bool Start()
        {
            // The stop event is cleared before the start, so an earlier Stop does not end the new
            // scan at once.
            this.StopEvent.Reset();
            this.LastScanTime = System.DateTime.Now;

            return InternalStart();
        }

        protected abstract bool InternalStart();

        /// <summary>
        /// Stops the scanner
        /// </summary>
        public void Stop()
        {
            stopTime = DateTime.Now;
            this.stopEvent.Set();
        }

        /// <summary>
        /// Waits for the scanner to actually stop
        /// </summary>
        /// <returns>false if timed out</returns>
        public bool WaitStopped() { return this.stoppedEvent.WaitOne(30000); }

        public ScanConnectionHandler ScanConnectionHandler { get; set; }
        #endregion
    }

}
