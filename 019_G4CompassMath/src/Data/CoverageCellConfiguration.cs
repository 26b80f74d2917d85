namespace G4CompassMath.Data
{
    /* Information about a particular configuration of cells such as 
     * the maximum tilt span (MaxTiltSpan) and height of a band (CellHeight).
     */
    public class CoverageCellConfiguration
    {
        public double MaxTiltSpan
        {
            get;
            set;
        }

        public double CellHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Both values are stored as given; nothing checks their range or how they relate.
        /// </summary>
        public CoverageCellConfiguration(double maxTiltSpan, double cellHeight)
        {
            MaxTiltSpan = maxTiltSpan;
            CellHeight = cellHeight;
        }
    }
}
