/*
 * Keeps a live, newest-first list of logger messages for a logs view, capped at a fixed number of
 * records. The constructor subscribes to the logger's MessageLogged event, each message is
 * inserted at the top, and Dispose unsubscribes so the logger stops referencing this model.
 */
using System;
using System.Collections.ObjectModel;
using Talrarel.Ctd.Messaging;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.UserControls.Logs
{
    [Component]
    public sealed class LogsControlModel : IDisposable, Talrarel.Framework.UI.IControlModel
    {
        /// <summary>Handed in by the container; the view base classes ask for it.</summary>
        [Unity.Dependency]
        public Talrarel.Framework.Ioc.IResolver Resolver { get; set; }

        private const int MaxLogRecords = 1000;
        private readonly Logger _logger;

        /// <summary>
        ///     Gets logger records
        /// </summary>
        public ObservableCollection<LogMessageEventArgs> Logs { get; private set; }

        public LogsControlModel(Logger logger)
        {
            _logger = logger;
            Logs = new ObservableCollection<LogMessageEventArgs>();
            _logger.MessageLogged += LoggerMessageLogged;
        }

        private void LoggerMessageLogged(object sender, LogMessageEventArgs e)
        {
            Logs.Insert(0, e);

            // One record is added per event, so removing the last and oldest record keeps the
            // count at no more than 1000; for example, the 1001st message drops the first one
            // logged.
            if (Logs.Count > MaxLogRecords)
            {
                Logs.RemoveAt(Logs.Count - 1);
            }
        }

        public void Dispose()
        {
            _logger.MessageLogged -= LoggerMessageLogged;
        }
    }
}
