using System;
using System.ComponentModel;
using Talrarel.Ctd.Messaging;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.UserControls.ErrorPopups
{
    /// <summary>
    /// Shows an error icon once an error has been logged; opening its popup sends the user to the
    /// log (FocusLogger) and clears the icon.
    /// </summary>
    [Component(Lifestyle.Singleton)]
    public sealed class ErrorPopupsControlModel : ControlModelBase, IDisposable
    {
        private readonly Logger _logger;
        private bool _hasErrors;
        private string _lastError;

        public ErrorPopupsControlModel(IResolver resolver, Logger logger)
            : base(resolver)
        {
            _logger = logger;
            // Unsubscribed in Dispose.
            _logger.MessageLogged += LoggerMessageLogged;
        }

        public event EventHandler FocusLogger;

        public bool HasErrors
        {
            get { return _hasErrors; }
            private set { if (_hasErrors != value) { _hasErrors = value; NotifyPropertyChanged("HasErrors"); } }
        }

        public string LastError
        {
            get { return _lastError; }
            private set { if (_lastError != value) { _lastError = value; NotifyPropertyChanged("LastError"); } }
        }

        public bool IsPopupOpen
        {
            // Always false, so opening the popup works only as a trigger and can be repeated; each
            // opening clears the icon and raises FocusLogger.
            get { return false; }
            set
            {
                // Closing does nothing.
                if (!value)
                    return;
                HasErrors = false;
                var handler = FocusLogger;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        private void LoggerMessageLogged(object sender, LogMessageEventArgs e)
        {
            // Only errors count. LastError keeps the latest one even after the icon is cleared.
            if (!e.IsError)
                return;
            LastError = e.Message;
            HasErrors = true;
        }

        public void Dispose()
        {
            _logger.MessageLogged -= LoggerMessageLogged;
        }
    }
}
