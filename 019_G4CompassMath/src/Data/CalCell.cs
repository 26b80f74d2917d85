/*
 * Holds the calibration points that fall in one grid cell and reduces them to a mean vector or a
 * mean magnitude. NumberOfPoints is a separate counter kept by the constructors and AddNewPoint.
 * Code that adds to Points directly leaves it stale until GetMeanPoint or the caller sets it
 * again.
 */
using System.Collections.Generic;

namespace G4CompassMath.Data
{
    public class CalCell
    {
        public List<CalPoint> Points
        {
            get;
            set;
        }

        public int NumberOfPoints
        {
            get;
            set;
        }

        public CalCell(List<CalPoint> points)
        {
            Points = points;
            NumberOfPoints = points.Count;
        }

        public CalCell()
        {
            Points = new List<CalPoint>();
            NumberOfPoints = 0;
        }

        /// <summary>
        /// Returns the direction of the summed points scaled to their mean length. For example,
        /// (2,0,0) and (0,4,0) sum to (2,4,0) and have a mean magnitude of 3, which gives about
        /// (1.342, 2.683, 0). An empty cell gives (0,0,0), and points that sum to zero give NaN
        /// components.
        /// </summary>
        public CalPoint GetMeanPoint()
        {
            var meanPoint = new CalPoint();

            if (Points.Count == 0)
                return meanPoint;

            NumberOfPoints = Points.Count;

            double meanMagnitude = 0;
            for (var iPoint = 0; iPoint < Points.Count; iPoint++)
            {
                var calPoint = Points[iPoint];
                meanPoint += calPoint;
                meanMagnitude += calPoint.Magnitude();
            }

            var unit = meanPoint / NumberOfPoints;
            var rawMean = unit / unit.Magnitude() * (meanMagnitude / NumberOfPoints);
            return rawMean;
        }

        public void AddNewPoint(CalPoint calPoint)
        {
            Points.Add(calPoint);
            NumberOfPoints += 1;
        }

        public double GetMeanMagnitude()
        {
            if (Points.Count == 0)
                return 0;

            double mean = 0;
            for (var c = 0; c < Points.Count; c++)
            {
                var p = Points[c];
                mean += p.Magnitude();
            }

            return mean / Points.Count;
        }
    }
}
