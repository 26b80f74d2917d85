/*
 * Shows a window whose progress bar is driven by a BackgroundWorker that starts when the window
 * loads. The Loaded handler attaches the DoWork and ProgressChanged handlers and starts the
 * worker. DoWork reports 50 percent once and finishes, and the progress event writes that value
 * into the bar on the UI thread. CloseWorkerThread lets the owner request cancellation of the same
 * worker.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Interaction logic for FilesViewBusyIndicator.xaml
    /// </summary>
    public partial class FilesViewBusyIndicator : Window
    {
        /// <summary>
        /// ReportProgress throws InvalidOperationException unless WorkerReportsProgress is true, so
        /// worker_DoWork depends on this initializer.
        /// </summary>
        BackgroundWorker _worker = new BackgroundWorker()
        {
            WorkerSupportsCancellation = true,
            WorkerReportsProgress = true
        };
        
        /// <summary>
        /// constructor , to initialize resource
        /// </summary>
        public FilesViewBusyIndicator()
        {
            InitializeComponent();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The sender is the worker that raised DoWork; the null check keeps the handler from
            // failing if the sender is not a BackgroundWorker.
            var backgroundWorkerInstance = sender as BackgroundWorker;
            if (backgroundWorkerInstance != null)
                backgroundWorkerInstance.ReportProgress(50);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised through the context captured when RunWorkerAsync ran in the Loaded handler,
            // so the bar can be set without dispatcher calls; the single report makes the value
            // 50.
            this.FileLoadingProgressBar.Value = e.ProgressPercentage;
        }

        public void CloseWorkerThread()
        {
            // Only sets CancellationPending on the worker; it neither stops a thread nor closes
            // this window.
            _worker.CancelAsync();
        }

        private void FilesViewBusyIndicator_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached before RunWorkerAsync, so the first progress report already
            // has a listener.
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            _worker.RunWorkerAsync();
        }

    }
}
