/*
 * Converts seismic two-way travel times in milliseconds into depths and layer thicknesses. It can
 * use either constant water and sediment speeds or a sound velocity profile loaded from a text
 * file. readFile builds per-sample depth, speed, layer gradient, intercept and cumulative one-way
 * travel time arrays, then sets useSVProfile. ms2isopach and ms2depth invert those cumulative
 * times to find the depth reached at a given time, and use the Sediment speed below the seabed.
 * Results go through the Geodesy object, and ms2depth also adds the tide height when the Tide
 * object is active.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

namespace DRAROVIO
{
    class SVP
    {
        public string filename { get; private set; }
        public double WaterColumn {get;private set;}
        public double Sediment { get; private set; }
        public bool useSVProfile;

        /// <summary>
        /// Parallel arrays indexed by profile sample. svmeters is the sample depth and svspeed its
        /// speed. sv_m and sv_c are the gradient and intercept of the linear speed v = m*z + c
        /// between samples i-1 and i, with index 0 left at 0. svseconds is the cumulative one-way
        /// travel time from the surface down to sample i.
        /// </summary>
        private Double[] svmeters, svspeed,sv_m,sv_c,svseconds;

        public SVP()
        {
            // Defaults used until updateWaterColumn or updateSediment change them; with the 0.001
            // and /2 scaling below, 100 ms of two-way time at 1500 gives 75.
            WaterColumn = 1500.0;
            Sediment = 1600.0;
            useSVProfile = false;
        }

        public void updateWaterColumn(double s)
        {
            WaterColumn = s;
        }
        public void updateSediment(double s)
        {
            Sediment = s;
        }

        /// <summary>
        /// Returns false on an IOException, a first line not starting with "FTP NEW", a row with
        /// fewer than two fields or an unparsable number. filename is set before the rows are
        /// parsed, so a failed parse still records the new name while useSVProfile keeps its
        /// earlier value.
        /// </summary>
        public bool readFile(string fname,Geodesy geo)
        {
            String[] lines;
            try
            {
                lines = File.ReadAllLines(fname);
            }
            catch (IOException ix)
            {
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEREAD"], fname, ix.ToString()), Defines.msg["IDS_ERRORREAD"], MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            if (!lines[0].StartsWith("FTP NEW"))
            {
                return false;
            }
            filename = fname;
            // Every line after the header becomes one sample, so a trailing blank line gives a row
            // with no fields and fails the whole read.
            int nc = lines.Length - 1;

            svmeters = new Double[nc];
            svspeed = new Double[nc];
            sv_m = new Double[nc];
            sv_c = new Double[nc];
            svseconds = new Double[nc];

            char[] split_chars = {'\r','\n',' '};

            for (int i = 0; i < nc; i++)
            {
                String[] parts = lines[i+1].Split(split_chars,StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2)
                {
                    return false;
                }
                
                // Numbers are parsed with the invariant culture, so the decimal separator is '.'
                // whatever the machine settings.
                if (!Double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out svmeters[i]))
                {
                    return false;
                }
                geo.Depth2meters(ref svmeters[i]);
                if (!Double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out svspeed[i]))
                {
                    return false;
                }
                if (i == 0)
                {
                    // Above the first sample the speed is taken as the constant svspeed[0], so the
                    // time is depth over speed; for example, 10 at 1500 gives about 0.00667 s.
                    svseconds[i] = svmeters[i] / svspeed[i];
                }
                else
                {
                    // Speed varies linearly across the layer. The one-way time through it is the
                    // integral of dz/(m*z + c), which is (1/m)*ln(v_i/v_(i-1)) for nonzero m and
                    // thickness/c when m is 0.
                    sv_m[i] = (svspeed[i] - svspeed[i - 1]) / (svmeters[i] - svmeters[i - 1]);
                    sv_c[i] = svspeed[i] - sv_m[i]*svmeters[i];
                    if (sv_m[i] == 0)
                    {
                        svseconds[i] = (svmeters[i] - svmeters[i - 1]) / sv_c[i];
                    }
                    else
                    {
                        svseconds[i] = 1.0 / sv_m[i] * Math.Log( (sv_m[i] * svmeters[i] + sv_c[i]) / (sv_m[i] * svmeters[i - 1] + sv_c[i]) );
                    }
                    // Accumulate so that each entry is the total time from the surface, which the
                    // interpolation in ms2isopach and ms2depth searches.
                    svseconds[i] += svseconds[i - 1];
                }
            }
            useSVProfile = true;

            return true;
        }

        /// <summary>
        /// Returns the thickness between the seabed and a horizon, both given as two-way
        /// milliseconds. Below the seabed it is half the time difference times Sediment, e.g. depth
        /// 200, seabed 100, Sediment 1600 gives 100/2*1600*0.001 = 80. Otherwise both times are
        /// turned into depths through the profile and the seabed depth is subtracted, so a horizon
        /// above the seabed gives a negative value.
        /// </summary>
        public double ms2isopach(double depth, double seabed,Geodesy geo)
        {
            double res;

            if (useSVProfile)
            {
                if (depth > seabed)
                {
                    res = (depth - seabed)/2.0 * Sediment * 0.001;
                }
                else
                {
                    // Two-way milliseconds become one-way seconds so they compare with svseconds.
                    double isoseconds = depth;
                    isoseconds *= 0.001;
                    isoseconds /= 2.0;

                    int n = svseconds.Length;

                    // Three cases: before the first sample use svspeed[0], after the last
                    // extrapolate at the last speed, otherwise invert the travel time of the layer
                    // that holds it.
                    if (isoseconds <= svseconds[0])
                    {
                        res = isoseconds * svspeed[0];
                    }
                    else if (isoseconds > svseconds[n - 1])
                    {
                        res = svmeters[n - 1] + (isoseconds - svseconds[n - 1]) * svspeed[n - 1];
                    }
                    else
                    {
                        // Finds the first sample whose cumulative time reaches isoseconds; this
                        // branch has isoseconds above svseconds[0] and at most svseconds[n-1], so
                        // j lands in 1..n-1.
                        int j = 1;
                        for (; j < n; j++)
                        {
                            if (isoseconds <= svseconds[j])
                            {
                                break;
                            }
                        }
                        if (sv_m[j] == 0)
                        {
                            res = svmeters[j - 1] + sv_c[j] * (isoseconds - svseconds[j - 1]);
                        }
                        else
                        {
                            // Solves t - t0 = (1/m)ln((m*z+c)/(m*z0+c)) for z, giving z =
                            // ((m*z0+c)*exp(m*(t-t0)) - c)/m, where z0 and t0 are the depth and
                            // time of the layer top.
                            res = ((sv_m[j] * svmeters[j - 1] + sv_c[j]) * Math.Exp(sv_m[j] * (isoseconds - svseconds[j - 1])) - sv_c[j]) / sv_m[j];
                        }
                    }

                    // The same conversion is repeated for the seabed time, and its depth is
                    // subtracted from the horizon depth.
                    isoseconds = seabed * 0.001 / 2.0;

                    if (isoseconds <= svseconds[0])
                    {
                        res -= isoseconds * svspeed[0];
                    }
                    else if (isoseconds > svseconds[n - 1])
                    {
                        res -= (svmeters[n - 1] + (isoseconds - svseconds[n - 1]) * svspeed[n - 1]);
                    }
                    else
                    {
                        int j = 1;
                        for (; j < n; j++)
                        {
                            if (isoseconds <= svseconds[j])
                            {
                                break;
                            }
                        }
                        if (sv_m[j] == 0)
                        {
                            res -= (svmeters[j - 1] + sv_c[j] * (isoseconds - svseconds[j - 1]));
                        }
                        else
                        {
                            res -= (((sv_m[j] * svmeters[j - 1] + sv_c[j]) * Math.Exp(sv_m[j] * (isoseconds - svseconds[j - 1])) - sv_c[j]) / sv_m[j]);
                        }
                    }
                }
            }
            else
            {
                if (depth > seabed)
                {
                    res = (depth-seabed)/2.0 * Sediment * 0.001;
                }
                else
                {
                    // Without a profile the whole difference uses WaterColumn, giving zero or a
                    // negative thickness above the seabed.
                    res = (depth - seabed) / 2.0 * WaterColumn * 0.001;
                }
            }
            geo.Depth2WorkUnits(ref res);
            return res;
        }

        /// <summary>
        /// Returns the depth for a two-way time. The water part is interpolated only down to the
        /// seabed time, and any time below the seabed adds thickness at Sediment speed. The sum
        /// goes through geo.Depth2WorkUnits, and if the tide is active the tide at date is added,
        /// with edge readings held outside the tide range. For example, without a profile, depth
        /// 150, seabed 100, WaterColumn 1500 and Sediment 1600 give 75 + 40 = 115 before unit
        /// conversion.
        /// </summary>
        public double ms2depth(double depth, double seabed,Tide tide,DateTime date,Geodesy geo)
        {
            double res;
            //convert raw data into isopach and then depth

            if (useSVProfile && svseconds!=null ) 
            {

                // The svseconds null check sends a useSVProfile set true without a loaded profile
                // to the constant-speed branch instead.
                double isoseconds = depth>seabed ? seabed : depth; //only interpolate to the seabed
                isoseconds *= 0.001;
                isoseconds /= 2.0;

                int n = svseconds.Length;

                if (isoseconds <= svseconds[0])
                {
                    res = isoseconds * svspeed[0];
                }
                else if (isoseconds > svseconds[n - 1])
                {
                    res = svmeters[n - 1] + (isoseconds - svseconds[n - 1]) * svspeed[n - 1];
                }
                else
                {
                    int j = 1;
                    for (; j < n; j++)
                    {
                        if (isoseconds <= svseconds[j])
                        {
                            break;
                        }
                    }
                    if (sv_m[j] == 0)
                    {
                        res = svmeters[j - 1] + sv_c[j] * (isoseconds - svseconds[j - 1]);
                    }
                    else
                    {
                        res = ((sv_m[j] * svmeters[j - 1] + sv_c[j]) * Math.Exp(sv_m[j] * (isoseconds - svseconds[j - 1])) - sv_c[j]) / sv_m[j];
                    }
                }
            }
            else
            {
                //ignore SVP data and assume the water column is at WaterColumn speed
                if (depth > seabed)
                {
                    // The water part stops at the seabed; the sediment part is added below.
                    res = seabed / 2.0 * WaterColumn * 0.001;
                }
                else
                {
                    res = depth / 2.0 * WaterColumn * 0.001;
                }
            }

            if (depth > seabed)
                res += (depth - seabed) / 2.0 * Sediment * 0.001;


            geo.Depth2WorkUnits(ref res);

            if (tide.active)
                res += tide.getTide(date, false);

            return res;

        }

    }
}
