using System;

namespace TalteVan.Framework.Device
{
    /// <summary>
    /// Event arguments for usage with the <see cref="BatteryDriver"/> class.
    /// </summary>
    public class BatteryDriverEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryDriverEventArgs"/> class.
        /// </summary>
        /// 
        /// <param name="millivolts">
        /// The number of millivolts for the event.
        /// </param>
        public BatteryDriverEventArgs(int millivolts)
        {
            // Millivolts is set only here, so the value an event carries cannot change after the
            // event is raised.
            Millivolts = millivolts;
        }

        /// <summary>
        /// Gets the number of millivolts for the event.
        /// </summary>
        public int Millivolts
        {
            // The private setter keeps handlers from altering the voltage seen by later
            // subscribers of the same event.
            get; private set;
        }
    }

}
