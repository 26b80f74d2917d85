using System;

namespace DRAROVIO
{
    /// <summary>
    /// Layback is the horizontal distance from the tow point back to the towfish. correction =
    /// anchor offset + sqrt(cable² - depth²). For example, cable 50, depth 30 and offset 5 give 5 +
    /// 40 = 45.
    /// </summary>
    class Layback
    {
        double towfish_depth;
        double towfish_cable;
        double towfish_anchor;

        // Calculate the layback correction
        public double correction { get; private set; }

        #region set_towfish_depth
        public void set_towfish_depth(double value, Geodesy geo)
        {
            towfish_depth = value;
            // correction is only recomputed while cable >= depth, so the square root never sees a
            // negative value. Otherwise the previous correction stays in place, and isValid
            // reports the state.
            if (towfish_cable >= towfish_depth)
                correction = towfish_anchor +
                    Math.Sqrt(towfish_cable * towfish_cable
                            - towfish_depth  * towfish_depth);
        }
        #endregion

        #region set_towfish_length
        public void set_towfish_length(double value, Geodesy geo)
        {
            towfish_cable = value;
            if (towfish_cable >= towfish_depth)
                correction = towfish_anchor +
                    Math.Sqrt(towfish_cable * towfish_cable
                            - towfish_depth  * towfish_depth);
        }
        #endregion

        #region set_towfish_offset
        public void set_towfish_offset(double value, Geodesy geo)
        {
            towfish_anchor = value;
            if (towfish_cable >= towfish_depth)
                correction = towfish_anchor +
                    Math.Sqrt(towfish_cable * towfish_cable
                            - towfish_depth  * towfish_depth);
        }
        #endregion

        #region isValid
        public bool isValid()
        {
            if (towfish_cable < towfish_depth)
                return false;
            else
                return true;
        }
        #endregion

        // Correct intermediate co-ordinates and save in UTM units
        public void doCorrection(Tracks tracks, SEGY segy, int xpos, out double northing, out double easting, 
            Geodesy geo, int channel, out double workN, out double workE)
        {
            doCorrection(tracks, segy, xpos, out northing, out easting, geo, channel);
            workN = northing;
            workE = easting;

            // The work-unit copies are converted, while northing and easting stay in position
            // units.
            geo.Pos2WorkUnits(ref workN);
            geo.Pos2WorkUnits(ref workE);
        }

        // Correct intermediate co-ordinates
        public void doCorrection(Tracks tracks, SEGY segy, int xpos, out double northing, out double easting, 
            Geodesy geo, int channel)
        {
            geo.getLatLonInterp(tracks, channel, xpos, System.IO.Path.GetFileName(segy.fname),
                                ref segy.traces[xpos], out northing, out easting);

            double x = easting;
            double y = northing;
            double x1, y1; // Position of next towfish 

            // The first trace has no earlier track to walk back along. It looks ahead to the first
            // trace whose position differs and uses the forward heading. The full layback is then
            // subtracted, which places the fish behind the ship.
            if (xpos == 0)
            {
                // Get the first value where the towfish changes
                y1 = y;
                x1 = x;
                int index = 0;
                while (y1 == y && x1 == x)
                {
                    index++;
                    if (index == segy.traces.Length)
                        break;
            
                    geo.getLatLonInterp(tracks, channel, index, System.IO.Path.GetFileName(segy.fname),
                                        ref segy.traces[index], out y1, out x1);
                }

                // When every trace has the same position, there is no heading. northing and
                // easting are left as the uncorrected position.
                if (index < segy.traces.Length)
                {

                    // Determine angle segment makes
                    double angle = Math.Atan2(x1 - x, y1 - y);
                    // Get layback along those x and y axes
                    y1 = correction * Math.Cos(angle);
                    x1 = correction * Math.Sin(angle);
                    northing = y - y1;
                    easting  = x - x1;
                    return;
                }
            }
            else
            {
                // Start moving along track accumulating distance correcting where layback has been 
                // reached
                double walked_dist = 0;
                // The track is walked back one trace at a time, summing segment lengths. On the
                // segment where the sum reaches correction, the remainder is placed along that
                // segment. With layback 45 and steps of 20, 20 and 10, the point is 5 units into
                // the third step.
                for (int i = xpos-1; i >= 0; i--)
                {
                    // Get the position of closest towfish
                    geo.getLatLonInterp(tracks, channel, i, System.IO.Path.GetFileName(segy.fname),
                                        ref segy.traces[i], out y1, out x1);

                    double distToPrev = Math.Sqrt((y1 - y) * (y1 - y) +
                                         (x1 - x) * (x1 - x));

                    if (distToPrev + walked_dist >= correction)
                    {
                        // We've gone enough far along the track to get to layback distance
                    
                        // Determine angle segment makes
                        double angle = Math.Atan2(x1 - x, y1 - y);
                        // Get layback along those x and y axes
                        y1 = (correction - walked_dist) * Math.Cos(angle);
                        x1 = (correction - walked_dist) * Math.Sin(angle);
                        northing = y + y1;
                        easting  = x + x1;
                        return;
                    }
                    else
                    {
                        // Haven't gone enough distance so add distance travelled and hold coords
                        walked_dist += distToPrev;
                    }
                    // The walk moves on from the previous point, so each distToPrev is one segment
                    // and not a distance from the start. When the walk runs out of track before
                    // reaching the layback, the last interpolated start is not updated into the
                    // outputs, and the uncorrected position stays.
                    y = y1;
                    x = x1;
                }
            }
        }

        // Correct supplied co-ordinates
        public void doCorrection(double[] y, double[] x, int pos, out double northing, out double easting, 
            Geodesy geo)
        { 
            northing = y[pos];
            easting = x[pos];

            double x_bef3 = easting;
            double y_bef3 = northing;
            double x1, y1; // Position of next towfish 

            if (pos == 0)
            {
                // Get the first value where the towfish changes
                y1 = y_bef3;
                x1 = x_bef3;
                int index = 0;
                while (y1 == y_bef3 && x1 == x_bef3)
                {
                    index++;
                    if (index == x.Length)
                        break;
            
                    y1 = y[index];
                    x1 = x[index];
                }

                if (index < x.Length)
                {

                    // Determine angle segment makes
                    double angle = Math.Atan2(x1 - x_bef3, y1 - y_bef3);
                    // Get layback along those x and y axes
                    y1 = correction * Math.Cos(angle);
                    x1 = correction * Math.Sin(angle);
                    northing = y_bef3 - y1;
                    easting  = x_bef3 - x1;
                    return;
                }
            }
            else
            {
                // Start moving along track accumulating distance correcting where layback has been 
                // reached
                double walked_dist = 0;
                for (int i = pos-1; i >= 0; i--)
                {
                    // Get the position of closest towfish
                    y1 = y[i];
                    x1 = x[i];

                    double distToPrev = Math.Sqrt((y1 - y_bef3) * (y1 - y_bef3) +
                                         (x1 - x_bef3) * (x1 - x_bef3));

                    if (distToPrev + walked_dist >= correction)
                    {
                        // We've gone enough far along the track to get to layback distance
                    
                        // Determine angle segment makes
                        double angle = Math.Atan2(x1 - x_bef3, y1 - y_bef3);
                        // Get layback along those x and y axes
                        y1 = (correction - walked_dist) * Math.Cos(angle);
                        x1 = (correction - walked_dist) * Math.Sin(angle);
                        northing = y_bef3 + y1;
                        easting  = x_bef3 + x1;
                        return;
                    }
                    else
                    {
                        // Haven't gone enough distance so add distance travelled and hold coords
                        walked_dist += distToPrev;
                    }
                    y_bef3 = y1;
                    x_bef3 = x1;
                }
            }
        }

    }
}
