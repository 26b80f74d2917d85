/*
 * Describes one elevation band of a calibration grid: its start and end elevation, its azimuth
 * step, and one CalCell per azimuth column. CalMap builds each band through the three-argument
 * constructor, and points are later added straight into Cells.
 */
using System;
using System.Collections.Generic;
using G4CompassMath.Utils;

namespace G4CompassMath.Data
{
    public class CalBand
    {
        public double StartElevation
        {
            get;
            set;
        }

        public double EndElevation
        {
            get;
            set;
        }

        public double AzimuthStep
        {
            get;
            set;
        }

        public List<CalCell> Cells
        {
            get;
            set;
        }

        public CalBand(double startElevation, double endElevation, double azimuthStep, List<CalCell> cells)
        {
            StartElevation = startElevation;
            EndElevation = endElevation;
            AzimuthStep = azimuthStep;
            Cells = cells;
        }

        public CalBand(double startElevation, double endElevation, double azimuthStep)
        {
            Init(startElevation, endElevation, azimuthStep);
        }

        /// <summary>
        /// The column count is 2π divided by the step, rounded, so a step of 2π/12 gives 12 empty
        /// cells. The list is created with that capacity, which CalMap.AddPoint reads when it
        /// clamps the column index.
        /// </summary>
        public void Init(double startElevation, double endElevation, double azimuthStep)
        {
            StartElevation = startElevation;
            EndElevation = endElevation;
            AzimuthStep = azimuthStep;
            var numberOfColumns = (int)(Math.Round(Trig.k2PI / azimuthStep));
            Cells = new List<CalCell>(numberOfColumns);
            for (var c = 0; c < numberOfColumns; c++)
                Cells.Add(new CalCell());
            return;
        }
    }
}
