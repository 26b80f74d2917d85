/*
 * Shows each message from the application MessageLogger in a popup. Every message replaces the
 * text with the component, a colon and the message on the next line, then sets HasNewError and
 * reopens the popup. The view closes the popup and clears the flag. Dispose unsubscribes so the
 * logger no longer holds this model.
 */
using System;
using TalteVan.UI.Messaging;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Main
{
    public sealed class StatusMessagesPopupControlModel : ModelBase, IDisposable
    {
        private readonly MessageLogger _messageLogger;
        private MessageLoggerAddMessageEventArgs _lastMessageReceived;
        private string _popupMessage;
        private bool _isPopupOpen;
        private bool _hasNewError;
        private bool _isDisposed;

        public StatusMessagesPopupControlModel()
        {
            // Subscribed for the model's lifetime; Dispose removes the handler.
            _messageLogger = AppContext.MessageLogger;
            _messageLogger.MessageAdded += MessageLoggerMessageAdded;
        }

        private void MessageLoggerMessageAdded(object sender, MessageLoggerAddMessageEventArgs message)
        {
            // Closing first lets an already open popup be shown again for the new message.
            IsPopupOpen = false;
            _lastMessageReceived = message;
            PopupMessage = _lastMessageReceived.Component + ":\r\n" + _lastMessageReceived.Message;
            HasNewError = true;
            IsPopupOpen = true;
        }

        public string PopupMessage
        {
            get { return _popupMessage; }
            private set { SetProperty(ref _popupMessage, value, "PopupMessage"); }
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set { SetProperty(ref _isPopupOpen, value, "IsPopupOpen"); }
        }

        public bool HasNewError
        {
            get { return _hasNewError; }
            set
            {
                // Notifies only when the value actually changes.
                if (_hasNewError == value) return;
                _hasNewError = value;
                NotifyPropertyChanged("HasNewError");
            }
        }

        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            // Guarded by the flag so the handler is removed only once.
            _messageLogger.MessageAdded -= MessageLoggerMessageAdded;
        }
    }
}
