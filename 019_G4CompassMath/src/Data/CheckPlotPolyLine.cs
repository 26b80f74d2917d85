/*
 * Holds the points of one plot line in order, starting with an empty list rather than null.
 */
using System.Collections.Generic;

namespace G4CompassMath.Data
{
    public class CheckPlotPolyLine
    {
        public List<CheckPlotPoint> CheckPlotPolyLineList
        {
            get;
            set;
        }

        public CheckPlotPolyLine()
        {
            CheckPlotPolyLineList = new List<CheckPlotPoint>();
        }
    }
}
