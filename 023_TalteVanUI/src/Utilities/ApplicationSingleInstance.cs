using System;
using System.Threading;
using System.Windows;

namespace TalteVan.UI.Utilities
{
    /// <summary>
    /// Keeps one running copy per machine: the first instance owns a named event, and later ones
    /// signal it and exit.
    /// </summary>
    public static class ApplicationSingleInstance
    {
        /// <summary>
        /// The name of the event used to determine if another instance of the application is running
        /// </summary>
        private static readonly string EventName = (Environment.MachineName + "-TalteVan-FlowTracker2").Replace('\\', '-');

        /// <summary>
        /// This event is used to determine if another instance of the application is running
        /// </summary>
        private static EventWaitHandle _eventWaitHandle;
        
        /// <summary>
        /// A registered wait handle used to bring the other instance of the application to the front when triggered
        /// </summary>
        private static RegisteredWaitHandle _registeredWaitHandle;

        // MakeSingleInstance
        internal static void Register(Application app)
        {
            // Register may run only once per process; a second call throws rather than replacing
            // the handles.
            if (_eventWaitHandle != null || _registeredWaitHandle != null)
            {
                throw new InvalidOperationException("MakeSingleInstance already called.");
            }

            bool createdNew;
            try
            {
                // Opening succeeds only if another process already created the named event, which
                // means an instance is already running.
                _eventWaitHandle = EventWaitHandle.OpenExisting(EventName);
                createdNew = false;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                createdNew = true;
            }

            // Try to open the existing _eventWaitHandle - there should be one if there is another instance of this 
            // application already running.
            if (createdNew)
            {
                // No existing _eventWaitHandle found. Create a new _eventWaitHandle.
                _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, EventName);
                
                // Waits on a thread-pool thread with no timeout and keeps waiting after each
                // signal, so every later launch brings this window forward again.
                _registeredWaitHandle = ThreadPool.RegisterWaitForSingleObject(_eventWaitHandle, WaitOrTimerCallback, app, Timeout.Infinite, false);
            }
            else
            {
                // Signal the original application that a new instance is starting
                _eventWaitHandle.Set();

                //Shut down this new instance since we already found another instance.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Unregister for new waithandle notifications
        /// </summary>
        public static void Unregister()
        {
            //If we haven't registered return
            if (_eventWaitHandle == null)
            {
                return;
            }

            //Unregister and close our wait handle
            _registeredWaitHandle.Unregister(_eventWaitHandle);
            // Both fields are set to null after closing so a later Unregister returns early and
            // Register can run again.
            _eventWaitHandle.Close();
            _eventWaitHandle = null;
            _registeredWaitHandle = null;
        }

        /// <summary>
        /// This waithandle is called on a seperate thread when a new handle is signaled.
        /// This will be triggered when another instance of this application is created.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="timedOut"></param>
        private static void WaitOrTimerCallback(object state, bool timedOut)
        {
            // This function is called on a ThreadPool thread when the _eventWaitHandle is signaled.
            // We're taking advantage of this thread to signal the application to bring the other
            // running instance of the application to the front.
            var myApp = (Application)state;

            // Do the work on the UI thread.
            myApp.Dispatcher.BeginInvoke((Action)delegate
            {
                // Runs through the dispatcher because window calls must happen on the UI thread,
                // not the thread-pool thread that received the signal.
                AppContext.MainWindow.BringToFrontAndActivate();  // bring main window to the front.
            }, null);
        }
    }
}
