using System;
using System.Collections.Generic;
using G4CompassMath.Utils;

namespace G4CompassMath.Data
{
    /// <summary>
    /// A CalMap is a single map separated into vertical bands of equal height, and each vertical band is 
    /// separated into several cells.  The number of cells in each vertical band depends on the 
    /// elevation of the vertical band.
    /// </summary>

    public class CalMap
    {
        public CalMap(double nominalCellSizeInDegrees)
        {
            InitMap(nominalCellSizeInDegrees);
        }

        public List<CalBand> Bands
        {
            get;
            set;
        }

        public double VerticalBandsInRads
        {
            get;
            set;
        }

        public void InitMap(double nominalCellSizeInDegrees)
        {
            VerticalBandsInRads = nominalCellSizeInDegrees * Trig.kDegToRad; // must be an exact meeting of 90 and -90 degrees
            // Truncating the band count and then recomputing the height makes the bands tile
            // exactly 180°. For example, 7° cells give 25 bands of 7.2°.
            int numBands = (int)(Trig.kPI / VerticalBandsInRads);
            VerticalBandsInRads = Trig.kPI / numBands;
            Bands = new List<CalBand>(numBands);

            //init the cal grid
            double elevationStart = -Trig.kHalfPI;
            for (var b = 0; b < numBands; b++)
            {
                //build a new band
                var startElevation = elevationStart;
                var endElevation = startElevation + VerticalBandsInRads;
                // Uses the band edge nearer the equator, where cos is largest, so the nominal step
                // is at least the band height. The band that straddles zero uses half a band
                // height.
                var centerElevation = Math.Abs(elevationStart);
                if (elevationStart < 0.0d)
                    centerElevation -= VerticalBandsInRads;
                var nominalAzimuthStep = VerticalBandsInRads;
                // Widening the step by 1/cos keeps cell areas similar. With 10° bands, the band
                // starting at 80° gets 10°/cos 80° ≈ 57.6°, which rounds to 6 columns of 60°.
                nominalAzimuthStep /= Math.Cos(centerElevation);
                int numberOfColumns = (int)(Math.Round(Trig.k2PI / nominalAzimuthStep));
                var azimuthStep = Trig.k2PI / numberOfColumns;
                var band = new CalBand(startElevation, endElevation, azimuthStep);

                Bands.Add(band);

                elevationStart += VerticalBandsInRads;
            }
        }

        public void AddPoint(CalPoint pt)
        {

            var azimuth = pt.Azimuth();
            var elevation = pt.Elevation();
            // Adding half the band count shifts -90° to index 0. The value is nonnegative, so the
            // cast floors it, and +90° lands one past the end and is clamped.
            var indx = (int)(((elevation / VerticalBandsInRads) + (Bands.Count / 2.0d)));
            if (indx < 0)
                indx = 0;
            if (indx >= Bands.Count)
                indx = Bands.Count - 1;

            var band = Bands[indx];
            // This uses truncation, not Round. An azimuth of exactly 360° gives the
            // column count itself, which the clamp moves to the last column.
            var indy = (int)(azimuth / band.AzimuthStep);
            if (indy >= band.Cells.Capacity)
                indy = band.Cells.Capacity - 1;

            Bands[indx].Cells[indy].Points.Add(pt);
            return;
        }

        /// <summary>
        /// Empty cells are skipped, so the list holds one mean per occupied cell, in band then
        /// column order.
        /// </summary>
        public void GetCellMeanMagnitudes(ref List<double> magnitudes)
        {
            magnitudes.Clear();

            int numBands = Bands.Count;
            for (var b = 0; b < numBands; b++)
            {
                var curBand = Bands[b];
                var numColumns = curBand.Cells.Count;
                for (var c = 0; c < numColumns; c++)
                {
                    var cell = curBand.Cells[c];
                    if (cell.Points.Count == 0)
                        continue;
                    var magnitude = cell.GetMeanMagnitude();
                    magnitudes.Add(magnitude);
                }
            }
        }

        public void GetCellMeanPoints(List<CalPoint> points)
        {
            points.Clear();

            int numBands = Bands.Count;
            for (var b = 0; b < numBands; b++)
            {
                var curBand = Bands[b];
                var numColumns = curBand.Cells.Count;
                for (var c = 0; c < numColumns; c++)
                {
                    var cell = curBand.Cells[c];
                    if (cell.Points.Count == 0)
                        continue;
                    var point = cell.GetMeanPoint();
                    points.Add(point);
                    cell.NumberOfPoints = cell.Points.Count;
                }
            }
        }
    }
}
