using System;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Spatial track object.
    /// </summary>
    public class SpatialResults
    {
        /// <summary>
        /// Gets or sets the starting track location (m).
        /// </summary>
        public double[] StartLocationInM { get; set; }

        /// <summary>
        /// Gets or sets the ending track location (m).
        /// </summary>
        public double[] EndLocationInM { get; set; }

        /// <summary>
        /// Gets or sets the start BT location (m).
        /// </summary>
        public double[] StartLocationBtInM { get; set; }

        /// <summary>
        /// Gets or sets the end BT location (m).
        /// </summary>
        public double[] EndLocationBtInM { get; set; }

        /// <summary>
        /// Gets or sets the start GGA location (m).
        /// </summary>
        public double[] StartLocationGgaInM { get; set; }

        /// <summary>
        /// Gets or sets the end GGA location (m).
        /// </summary>
        public double[] EndLocationGgaInM { get; set; }

        /// <summary>
        /// Gets or sets the distance travelled at start (m).
        /// </summary>
        public double StartDistanceTravelledInM { get; set; }

        /// <summary>
        /// Gets or sets the distance travelled at end (m).
        /// </summary>
        public double EndDistanceTravelledInM { get; set; }
      
        /// <summary>
        /// Gets or sets the distance made good (m).
        /// </summary>
        public double DmgInM { get; set; }

        /// <summary>
        /// Gets or sets the total distance made good in z direction (m).
        /// </summary>
        public double DmgVerticalInM { get; set; }

        /// <summary>
        /// Gets or sets the start distance made good (m).
        /// </summary>
        public double StartDmgInM { get; set; }

        /// <summary>
        /// Gets or sets the Sampler system timestamp start of sample.
        /// </summary>
        public DateTime SystemTimeStampStart { get; set; }

        /// <summary>
        /// Gets or sets the UTC start of sample.
        /// </summary>
        public double UtcStart { get; set; }

        /// <summary>
        /// Gets or sets the latitude start of sample.
        /// </summary>
        public double LatitudeStart { get; set; }

        /// <summary>
        /// Gets or sets the longitude start of sample.
        /// </summary>
        public double LongitudeStart { get; set; }

        /// <summary>
        /// Gets or sets the Sampler system timestamp end of sample.
        /// </summary>
        public DateTime SystemTimeStampEnd { get; set; }

        /// <summary>
        /// Gets or sets the UTC end of sample.
        /// </summary>
        public double UtcEnd { get; set; }

        /// <summary>
        /// Gets or sets the latitude end of sample.
        /// </summary>
        public double LatitudeEnd { get; set; }

        /// <summary>
        /// Gets or sets the longitude end of sample.
        /// </summary>
        public double LongitudeEnd { get; set; }

        /// <summary>
        /// Gets or sets the elapsed time (s).
        /// </summary>
        public double ElapsedTimeInSec { get; set; }

        /// <summary>
        /// Gets or sets the UTM start (m).
        /// </summary>
        public double UtmStartX { get; set; }

        /// <summary>
        /// Gets or sets the UTM start (m).
        /// </summary>
        public double UtmStartY { get; set; }

        /// <summary>
        /// Gets or sets the UTM end (m).
        /// </summary>
        public double UtmEndX { get; set; }

        /// <summary>
        /// Gets or sets the UTM end (m).
        /// </summary>
        public double UtmEndY { get; set; }

        /// <summary>
        /// Gets or sets the UTM designator.
        /// </summary>
        public string UtmDesignator { get; set; }

        /// <summary>
        /// Gets or sets the UTM zone number.
        /// </summary>
        public short UtmZoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the velocity reference:
        /// -1 = GPS/DGPS (WGS84)
        /// +0 = Undefined
        /// +1 = Bottom
        /// +2 = External
        /// </summary>
        public int VelReference { get; set; }

        /// <summary>
        /// Gets or sets the coordinate velocities computed by the water tracks.
        /// </summary>
        public double[] VelocityInMs { get; set; }

        /// <summary>
        /// Reset the SpatialResults.
        /// </summary>
        public void Reset()
        {
            // Location arrays hold two elements each, and ResetNavigation depends on that size.
            this.StartLocationInM = new double[2];
            this.EndLocationInM = new double[2];
            this.StartLocationBtInM = new double[2];
            this.EndLocationBtInM = new double[2];
            this.StartLocationGgaInM = new double[2];
            this.EndLocationGgaInM = new double[2];
            this.StartDistanceTravelledInM = 0.0;
            this.EndDistanceTravelledInM = 0.0;
            this.DmgInM = 0.0;
            this.DmgVerticalInM = 0.0;
            this.StartDmgInM = 0.0;
            this.UtcStart = 0;
            this.LatitudeStart = 0;
            this.LongitudeStart = 0;
            this.UtcEnd = 0;
            this.LatitudeEnd = 0;
            this.LongitudeEnd = 0;
            this.ElapsedTimeInSec = 0.0;
            this.UtmStartX = 0;
            this.UtmStartY = 0;
            this.UtmEndX = 0;
            this.UtmEndY = 0;
            this.UtmDesignator = "";
            this.UtmZoneNumber = 0;
            this.VelReference = 0;
            // Four velocity components are reserved; SmbaMethod reads only indices 0 and 1.
            this.VelocityInMs = new double[4];
        }

        /// <summary>
        /// Reset the SpatialResults navigation only.
        /// </summary>
        public void ResetNavigation()
        {
            // Writes in place, so Reset must have run first or these arrays are null and this
            // throws.
            this.StartLocationInM[0] = this.StartLocationInM[1] = 0.0;
            this.EndLocationInM[0] = this.EndLocationInM[1] = 0.0;
            this.StartLocationBtInM[0] = this.StartLocationBtInM[1] = 0.0;
            this.EndLocationBtInM[0] = this.EndLocationBtInM[1] = 0.0;
            this.StartLocationGgaInM[0] = this.StartLocationGgaInM[1] = 0.0;
            this.EndLocationGgaInM[0] = this.EndLocationGgaInM[1] = 0.0;
            this.StartDistanceTravelledInM = 0.0;
            this.EndDistanceTravelledInM = 0.0;
            this.DmgInM = 0.0;
            this.DmgVerticalInM = 0.0;
            this.ElapsedTimeInSec = 0.0;
            // Unlike Reset, this keeps the start DMG, times, lat and lon, UTM zone and velocity
            // reference.
            this.UtmStartX = this.UtmStartY = 0.0;
            this.UtmEndX = this.UtmEndY = 0.0;
        }

        /// <summary>
        /// Reset the GPS (WSG-84) navigation.
        /// </summary>
        public void ResetGpsNavigation()
        {
            // Clears only the WGS-84 positions and leaves the metre based locations untouched.
            this.LatitudeStart = this.LatitudeEnd = 0.0;
            this.LongitudeStart = this.LongitudeEnd = 0.0;
        }      
    }
}
