/*
 * Passes the sample model whose configuration data changed to handlers of that event.
 */
using System;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    public class MovingBoatSampleConfigurationDataChangedEventArgs : EventArgs
    {
        public MovingBoatSampleConfigurationDataChangedEventArgs(MovingBoatSampleModel sample)
        {
            Sample = sample;
        }

        public MovingBoatSampleModel Sample { get; }
    }
}
