using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Talrarel.Ctd.CommonControls.Progress
{
    /// <summary>
    /// A dialog that runs one piece of work on a worker thread and shows its progress; the work
    /// gets a callback to report progress and a function telling whether Cancel was pressed.
    /// </summary>
    public class ProgressWindow : Window
    {
        private readonly ProgressPanel _panel = new ProgressPanel { Margin = new Thickness(8) };
        private bool _isCanceled;

        protected ProgressWindow(string title)
        {
            Title = title;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = _panel;
            // Cancel only sets a flag the work has to poll. The status stays Canceling until the
            // work returns.
            _panel.CancelClick += (s, e) => { _isCanceled = true; _panel.Status = ProcessingStatus.Canceling; };
            _panel.ErrorClick += (s, e) => Close();
            _panel.SuccessClick += (s, e) => Close();
            // The window cannot be closed, even from its title bar, while work runs or cancels.
            Closing += (s, e) => e.Cancel = _panel.Status == ProcessingStatus.Running || _panel.Status == ProcessingStatus.Canceling;
        }

        protected void RunWork(Action<Action<int>, Func<bool>> work)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            // The work runs off the UI thread. Progress should be 0 to 100, the bar's range.
            worker.DoWork += (s, e) => work(worker.ReportProgress, () => _isCanceled);
            worker.ProgressChanged += (s, e) => _panel.Progress = e.ProgressPercentage;
            worker.RunWorkerCompleted += (s, e) =>
                {
                    // Only an exception makes the result Error. Work that returns after a cancel
                    // ends as Success.
                    _panel.ErrorMessage = e.Error == null ? null : e.Error.Message;
                    _panel.Status = e.Error != null ? ProcessingStatus.Error : ProcessingStatus.Success;
                };
            // Set before the worker starts so closing is already blocked. ShowDialog then blocks
            // the caller until the window is closed.
            _panel.Status = ProcessingStatus.Running;
            worker.RunWorkerAsync();
            ShowDialog();
        }
    }
}
