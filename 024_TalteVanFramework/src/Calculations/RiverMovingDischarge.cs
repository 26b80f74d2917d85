/*
 * Holds beam, cell, bottom and GPS velocity results plus a ProcessingResult; the constructor
 * creates only the result object, so Reset must run before the arrays are touched.
 */
using System;

namespace TalteVan.Framework.Calculations
{
    public class RiverMovingDischarge
    {
        public int NumberOfBeams { get; set; }
        public int NumberOfCells { get; set; }
        public bool ValidBt { get; set; }
        public bool ValidWt { get; set; }
        /// <summary>
        /// Reset leaves this unchanged, so it keeps its previous value.
        /// </summary>
        public DateTime SampleTime { get; set; }
        public TimeSpan Duration { get; set; }
        public TimeSpan GpsGgaDuration { get; set; } //Gps Duration(from Gga)
        public TimeSpan GpsVtgDuration { get; set; } // Gps Duration(from Vtg)

        // Calculated Value for MovingClass
        public double[,,] ProfileVelocity { get; set; }
        public double[,] BottomVelocity { get; set; }
        
        public double[] GpsGgaVelocity { get; set; } // GPS Velocities from GGA (distance / durat) 
        public double[] GpsVtgVelocity { get; set; }

        public ProcessingResult PResult { get; set; }

        public RiverMovingDischarge()
        {
            PResult = new ProcessingResult();
        }

        public void Reset()
        {
            NumberOfBeams = 0;
            NumberOfCells = 0;
            ValidBt = false;
            ValidWt = false;
            Duration = TimeSpan.Zero;
            GpsGgaDuration = TimeSpan.Zero;
            GpsVtgDuration = TimeSpan.Zero;
            // Array sizes are fixed at 4 by 4 by 128 and 4 by 4, whatever the beam and cell
            // counts, which Reset sets to zero.
            ProfileVelocity = new double[4, 4, 128];
            BottomVelocity = new double[4, 4];
            GpsGgaVelocity = new double[2];
            GpsVtgVelocity = new double[2];
            // Clears the existing result object in place rather than replacing it.
            PResult.Reset();
        }
    }
}
