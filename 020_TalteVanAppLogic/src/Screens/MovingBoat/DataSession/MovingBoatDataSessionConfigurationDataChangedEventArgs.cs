/*
 * Wraps a MovingBoatDataSessionModel in EventArgs so event handlers receive that session through a
 * read-only property.
 */
using System;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    public class MovingBoatDataSessionConfigurationDataChangedEventArgs : EventArgs
    {
        public MovingBoatDataSessionConfigurationDataChangedEventArgs(MovingBoatDataSessionModel session)
        {
            // No null check is done, so the reference is stored as passed.
            Session = session;
        }
        public MovingBoatDataSessionModel Session { get; }
    }
}
