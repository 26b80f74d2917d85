using System;
using System.Windows.Threading;

namespace Talrarel.Globals
{
    /// <summary>
    /// Constants of the flow meter program (Talrarel.UI).
    /// </summary>
    public static partial class GlobalConstants
    {
        /// <summary>
        /// The latest sample time the data views accept; later times are treated as invalid, like
        /// times before UswMinDate.
        /// </summary>
        public static readonly DateTime UswMaxDate = new DateTime(2100, 1, 1);

        /// <summary>
        /// The caption of the program's message boxes.
        /// </summary>
        public const string MessageBoxCaption = "TalteVan IQ: Intelligent Flow";

        private static Dispatcher _dispatcher;

        /// <summary>
        /// The dispatcher of the user interface thread. The program sets it at its start; until
        /// then it is the dispatcher of the thread that first asks.
        /// </summary>
        public static Dispatcher Dispatcher
        {
            get { return _dispatcher ?? (_dispatcher = Dispatcher.CurrentDispatcher); }
            set { _dispatcher = value; }
        }
    }
}
