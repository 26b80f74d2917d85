using System;
using System.Globalization;

namespace TalteVan.UI.Mvvm.SharedModels
{
    /// <summary>
    /// Runs one user-visible task at a time: its name, progress and message are shown by the status
    /// bar, and a cancel request is handed to the callback the task was started with.
    /// </summary>
    public class UserInterfaceTaskManager : ModelBase
    {
        private UserInterfaceTask _currentTask;

        public UserInterfaceTask CurrentTask
        {
            get { return _currentTask; }
            private set { SetProperty(ref _currentTask, value); }
        }

        public UserInterfaceTask StartTask(string name, Action cancellationCallback)
        {
            AppContext.Dispatcher.VerifyAccess();
            CurrentTask = new UserInterfaceTask(this, name, cancellationCallback);
            return CurrentTask;
        }

        public void RequestTaskCancellation()
        {
            var task = CurrentTask;
            if (task == null)
                return;
            task.CancellationRequested = true;
            task.CancellationCallback?.Invoke();
        }

        /// <summary>
        /// "3/10" in the current culture.
        /// </summary>
        public static string FormatProcessedItemsOfTotalText(int processedItems, int totalItems)
        {
            return processedItems.ToString(NumberFormatInfo.CurrentInfo) + "/" + totalItems.ToString(NumberFormatInfo.CurrentInfo);
        }

        internal void EndTask(UserInterfaceTask task)
        {
            if (ReferenceEquals(CurrentTask, task))
                CurrentTask = null;
        }
    }

    public class UserInterfaceTask : ModelBase
    {
        private readonly UserInterfaceTaskManager _manager;
        private double _progressPercent = -1;
        private string _progressMessage;

        internal UserInterfaceTask(UserInterfaceTaskManager manager, string name, Action cancellationCallback)
        {
            _manager = manager;
            Name = name;
            CancellationCallback = cancellationCallback;
        }

        public string Name { get; private set; }

        /// <summary>
        /// -1 until the task reports progress.
        /// </summary>
        public double ProgressPercent
        {
            get { return _progressPercent; }
            private set { SetProperty(ref _progressPercent, value); }
        }

        public string ProgressMessage
        {
            get { return _progressMessage; }
            private set { SetProperty(ref _progressMessage, value); }
        }

        public bool CancellationRequested { get; internal set; }

        internal Action CancellationCallback { get; private set; }

        /// <summary>
        /// May be called from any thread; the values are set on the UI thread.
        /// </summary>
        public void ReportProgress(double progressPercent, string progressMessage = null)
        {
            AppContext.Dispatcher.BeginInvoke((Action)(() =>
            {
                ProgressPercent = progressPercent;
                ProgressMessage = progressMessage;
            }));
        }

        public void EndTask()
        {
            _manager.EndTask(this);
        }
    }
}
