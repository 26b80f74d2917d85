/*
 * Passes log messages from UI code to MessageAdded subscribers and adds a localized
 * cancelled-by-user note when the exception is a TaskCanceledException.
 */
using System;
using System.Threading.Tasks;
using TalteVan.Localization;

namespace TalteVan.UI.Messaging
{
    public class MessageLogger
    {
        public event EventHandler<MessageLoggerAddMessageEventArgs> MessageAdded;

        public void ProcessLog(string component, string message, Exception exception = null)
        {
            // Must be called on the dispatcher thread, so handlers can update bound UI state
            // directly.
            AppContext.Dispatcher.VerifyAccess();

            if (exception is TaskCanceledException)
                message += " (" + Lang.SS_Common_CancelledByUser.ToLower() + ")";

            if (MessageAdded != null)
                MessageAdded(this, new MessageLoggerAddMessageEventArgs(component, message, exception));
        }
    }
}
