/*
 * Carries the measurement model whose configuration data changed, so event handlers can read it
 * from the arguments.
 */
using System;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    public class MovingBoatAdcpMeasurementConfigurationDataChangedEventArgs : EventArgs
    {
        public MovingBoatAdcpMeasurementConfigurationDataChangedEventArgs(MovingBoatAdcpMeasurementModel measurement)
        {
            Measurement = measurement;
        }

        public MovingBoatAdcpMeasurementModel Measurement { get; }
    }
}
