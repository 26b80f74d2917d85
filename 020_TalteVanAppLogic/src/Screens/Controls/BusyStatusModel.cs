using System;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.AppLogic.Screens.Controls
{
    public class BusyStatusModel : ModelBase
    {
        /// <summary>
        /// Starts at -1, the indeterminate value, until a caller reports progress.
        /// </summary>
        private double _progressPercent = -1;

        /// <summary>
        /// Value indicating if the app is consumed in a long operation
        /// </summary>
        public bool IsBusy => Message != null;

        /// <summary>
        /// The message to display to the user while processing the long operation
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// The progress percentage, expressed between 0 and 100, to display to
        /// the user while processing a long operation. Indeterminate progress
        /// is indicated with a value of -1.
        /// </summary>
        public double ProgressPercent
        {
            get => _progressPercent;
            set => SetProperty(ref _progressPercent, value);
        }

        private bool _allowCancel;

        /// <summary>
        /// Value indicating if the app should provide a cancel button for
        /// the long operation
        /// </summary>
        public bool AllowCancel
        {
            get => _allowCancel;
            private set => SetProperty(ref _allowCancel, value);
        }

        private bool _isCanceled;

        /// <summary>
        /// Value indicating if the long operation has been canceled
        /// </summary>
        public bool IsCanceled
        {
            get => _isCanceled;
            private set => SetProperty(ref _isCanceled, value);
        }

        private Action _cancelCallback;

        /// <summary>
        /// Update the message displayed to the user while a long operation
        /// is running. Calling this function is only valid while a long
        /// operation is running (when IsBusy is true).
        /// </summary>
        public void SetMessage(string message)
        {
            if (!IsBusy)
                throw new InvalidOperationException("No active long operation");

            // This checks the current Message, not the new one, so passing null is not rejected
            // here.
            if (Message == null)
                throw new ArgumentException("Message cannot be null");

            if (Message == message)
                return;

            // Once canceled, only the canceling text may replace the message, so progress updates
            // from the running work cannot overwrite it.
            if (IsCanceled && message != Localization.Lang.Common_Canceling)
                return;

            Message = message;

            // Message has a plain setter, so the change is raised by hand.
            NotifyPropertyChanged(nameof(Message));
        }

        /// <summary>
        /// Sets the initial message and indicates the app is consumed in a
        /// long operation. Invokers must also call FinishUIBlockingOperation to
        /// conclude a long operation.
        /// </summary>
        /// <param name="initialMessage">Initial message to display to the user</param>
        /// <param name="allowCancel">Whether or not to allow a cancel request while a long operation is ongoing</param>
        /// <param name="cancelCallback">Callback to process a cancel request when allowCancel is true</param>
        public void StartUIBlockingOperation(string initialMessage, bool allowCancel = false, Action cancelCallback = null)
        {
            // Only one long operation may run at a time; a second start before finishing throws.
            if (IsBusy)
                throw new InvalidOperationException("Last long operation not completed");

            // Cancel state and progress are reset for every new operation, so nothing carries over
            // from the previous one.
            IsCanceled = false;
            AllowCancel = allowCancel;
            _cancelCallback = cancelCallback;
            ProgressPercent = -1;

            Message = initialMessage;

            NotifyPropertyChanged(nameof(Message));
            // IsBusy is derived from Message and has no setter, so its change must be raised
            // explicitly after Message is set.
            NotifyPropertyChanged(nameof(IsBusy));
        }

        /// <summary>
        /// Process a cancel request for a long operation. Operation of this
        /// function is only valid while a long operation is running and the
        /// AllowCancel property is true.
        /// </summary>
        public void ProcessCancelRequest()
        {
            if (!IsBusy)
                throw new InvalidOperationException("No active long operation");

            if (!_allowCancel)
                throw new InvalidOperationException("Cancel not allowed");

            // IsCanceled is set before the message so SetMessage accepts the canceling text.
            IsCanceled = true;
            SetMessage(Localization.Lang.Common_Canceling);

            _cancelCallback?.Invoke();
            // The callback is cleared after use so a repeated cancel request cannot invoke it
            // twice.
            _cancelCallback = null;
        }

        /// <summary>
        /// Indicates that a long operation has concluded
        /// Properties updated:
        ///  IsBusy
        /// </summary>
        public void FinishUIBlockingOperation()
        {
            // IsCanceled is left as it was, so callers can still read whether the finished
            // operation was canceled.
            _cancelCallback = null;
            Message = null;

            NotifyPropertyChanged(nameof(Message));
            NotifyPropertyChanged(nameof(IsBusy));
        }
    }

    /// <summary>
    /// Disposable IDisposable implementation for wrapping a long operation
    /// on BusyStatusModel between StartUIBlockingOperation and FinishUIBlockingOperation
    /// </summary>
    public sealed class UIBlockingOperation : IDisposable
	{
		private readonly BusyStatusModel _busyStatus;

		public bool IsDisposed = false;

		public UIBlockingOperation(BusyStatusModel busyStatus, string initialMessage, bool allowCancel = false, Action cancelCallback = null)
		{
			_busyStatus = busyStatus;
			_busyStatus.StartUIBlockingOperation(initialMessage, allowCancel, cancelCallback);
		}

		/// <summary>
		/// See BusyStatusModel.SetMessage
		/// </summary>
		public void SetMessage(string message)
		{
			_busyStatus.SetMessage(message);
		}

		/// <summary>
		/// See BusyStatusModel.ProgressPercent
		/// </summary>
		public double ProgressPercent
		{
			get => _busyStatus.ProgressPercent;
			set => _busyStatus.ProgressPercent = value;
		}

		/// <summary>
		/// See BusyStatusModel.IsCanceled
		/// </summary>
		public bool IsCanceled => _busyStatus.IsCanceled;

		/// <summary>
		/// See BusyStatusModel.ProcessCancelRequest
		/// </summary>
		public void ProcessCancelRequest()
		{
			_busyStatus.ProcessCancelRequest();
		}

		/// <summary>
		/// See BusyStatusModel.FinishUIBlockingOperation
		/// </summary>
		public void Dispose()
		{
			// Repeated Dispose calls finish the operation only once, so a later operation on the
			// same model is not ended by accident.
			if (IsDisposed)
				return;

			IsDisposed = true;
			_busyStatus.FinishUIBlockingOperation();
		}
	}
}
