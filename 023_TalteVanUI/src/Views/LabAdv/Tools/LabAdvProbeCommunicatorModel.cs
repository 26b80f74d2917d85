/*
 * Wraps a probe communicator built from a configuration and exposes its latest driver message as a
 * bindable property. Each message is set on the dispatcher, stamped with a rising id, and cleared
 * after its timeout unless a newer message arrived. Dispose releases the communicator once.
 */
using System;
using System.Threading.Tasks;
using TalteVan.Framework.Communication.Probe;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.Data;

namespace TalteVan.UI.Views.LabAdv.Tools
{
    public class LabAdvProbeCommunicatorModel : ModelBase, IDisposable
    {
        private string _driverMessage;
        /// <summary>
        /// Counts messages so a delayed clear can tell whether its message is still the newest one.
        /// </summary>
        private long _messageId;
        private bool _isDisposed;

        public LabAdvProbeCommunicatorModel(LabAdvConfiguration configuration) 
        {
            Driver = LabAdvUtilities.GetProbeCommunicator(configuration, (message, timeout) =>
            {
                // Captured by the delay task below, which compares it with the message counter
                // when the timeout ends.
                long currentMessageId = 0;
                try
                {
                    AppContext.Dispatcher.Invoke(() =>
                    {
                        DriverMessage = message;
                        _messageId++;
                        currentMessageId = _messageId;
                    });

                    Task.Run(async () =>
                    {
                        // Example: message A gets id 1, then B gets id 2 before A's timeout ends;
                        // A's clear sees 2 ≠ 1 and leaves B shown.
                        await Task.Delay(timeout);
                        AppContext.Dispatcher.Invoke(() =>
                        {
                            //Only reset the driver messages if another response did not come in...
                            if (_messageId == currentMessageId)
                                DriverMessage = null;
                        });
                    });
                }
                catch (TaskCanceledException) { } //Dispatcher was shut down
            });
        }

        public ProbeCommunicator Driver
        {
            get; private set;
        }

        public string DriverMessage
        {
            get { return _driverMessage; }
            set { SetProperty(ref this._driverMessage, value, "DriverMessage"); }
        }
        
        public void Dispose()
        {
            // Repeat calls return here, so the driver is disposed at most once.
            if (_isDisposed) 
                return;
            _isDisposed = true;

            if (Driver != null) 
                Driver.Dispose();
        }
    }
}
