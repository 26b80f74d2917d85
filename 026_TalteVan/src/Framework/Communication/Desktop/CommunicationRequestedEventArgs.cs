using System;

namespace TalteVan.Framework.Communication.Desktop
{
    /// <summary>
    /// Provides data for communcation requested
    /// </summary>
    public class CommunicationRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isAutomatedCommunication">Indicates whethter the communication request was automated</param>
        public CommunicationRequestedEventArgs(bool isAutomatedCommunication)
        {
            // Set only here, so the value cannot change after construction.
            IsAutomatedCommunication = isAutomatedCommunication;
        }

        /// <summary>
        /// Indicates whether it's an automated communication request
        /// </summary>
        public bool IsAutomatedCommunication { get; private set; }
    }
}
