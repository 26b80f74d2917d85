/*
 * Loads a tide record as one reading per minute and returns the tide height at any time by linear
 * interpolation. readFile picks the layout from the first line. A line with '/' starts a multi-day
 * file where MM/dd/yyyy lines begin each day; otherwise the file covers one day, dated from the
 * file name or from a dialog. Readings are divided by 100 and passed through geo.Depth2meters, and
 * lines that do not parse become NaN, which getTide skips when bracketing. active is set once a
 * file loads, and SVP.ms2depth checks it before adding a height.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;

namespace DRAROVIO
{
    class Tide
    {
        public string filename { get; private set; }
        /// <summary>
        /// Parallel arrays: dates[i] is the minute of readings[i]. Both stay null until a file
        /// loads, and getTide returns 0 while they are null.
        /// </summary>
        private DateTime[] dates;
        private Double[] readings;
        public bool active;

        public Tide()
        {
            dates = null;
            readings = null;
            active = false;
        }
        /// <summary>
        /// Returns false and leaves active unchanged on a read or parse failure; filename is
        /// recorded before parsing and is the string readSingleDay searches for a date.
        /// </summary>
        public bool readFile(string fname,Geodesy geo)
        {
            String[] lines;
            bool res;
            try
            {
                lines = File.ReadAllLines(fname);
            }
            catch (IOException ix)
            {
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEREAD"], fname, ix.ToString()), Defines.msg["IDS_ERRORREAD"], MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            filename = fname;

            res = false;

            if (lines[0].Contains("/")) res = readMultiDay(lines,geo);
            else res = readSingleDay(lines,geo);
            if (res)
                active = true;

            return res;
        }

        private bool readSingleDay(String [] lines,Geodesy geo)
        {
            String[] regexes = new String[7];
            String[] formats = new String[7];

            //allow some flexibility in date format reading.
            formats[0] = "MM.dd.yyyy";
            // Patterns are tried in order and the first match that parses wins; '.' in a pattern
            // matches any character. The three 8-digit forms share one regex, so eight digits are
            // read month-first, then day-first, then year-first: a run whose first two digits
            // exceed 12 fails MMddyyyy and is tried as ddMMyyyy.
            regexes[0] = "\\d{2}.\\d{2}.\\d{4}";
            formats[1] = "MM-dd-yyyy";
            regexes[1] = "\\d{2}-\\d{2}-\\d{4}";
            formats[2] = "MMddyyyy";
            regexes[2] = "\\d{8}";
            formats[3] = "ddMMyyyy";
            regexes[3] = "\\d{8}";
            formats[4] = "yyyyMMdd";
            regexes[4] = "\\d{8}";
            formats[5] = "yyyy-MM-dd";
            regexes[5] = "\\d{4}-\\d{2}-\\d{2}";
            formats[6] = "yyyy.MM.dd";
            regexes[6] = "\\d{4}.\\d{2}.\\d{2}";


            DateTime d = DateTime.Today;
            bool found = false;

            for (int r = 0; r < regexes.Length; r++)
            {
                Regex rx = new Regex(regexes[r]);
                // The whole path in filename is searched, so digits in folder names can match as
                // well.
                foreach (Match match in rx.Matches(filename))
                {
                    if (DateTime.TryParseExact(match.Value, formats[r], null, DateTimeStyles.None, out d))
                    {
                        found = true;
                        break;
                    }
                }
                if (found) break;
            }

            if (!found)
            {
                // With no date in the name the user picks one; cancelling makes the load fail.
                frmDateSelect ds = new frmDateSelect();
                if (ds.ShowDialog() == DialogResult.OK)
                {
                    d = ds.dtpDate.Value;
                    found = true;
                }
                ds.Dispose();
            }

            if (!found) return false;
            // A single-day file fills a fixed 1440-minute grid from midnight: line l is minute l,
            // lines past 1440 are ignored, and missing or unparsable minutes stay NaN.
            dates = new DateTime[1440];
            readings = new Double[1440];
            for (int i = 0; i < 1440; i++)
            {
                dates[i] = new DateTime(d.Year, d.Month, d.Day, i / 60, i % 60, 0);
                readings[i] = Double.NaN;
            }

            for (int l = 0; l < Math.Min(lines.Length, 1440); l++)
            {
                Double r;
                if (Double.TryParse(lines[l], out r))
                {
                    // Raw values are divided by 100 before unit conversion, e.g. 152 becomes 1.52.
                    r = r / 100.0;
                    geo.Depth2meters(ref r);
                    readings[l] = r;
                }
            }
            return true;
        }

        /// <summary>
        /// Fails if the first line, or any later line containing '/', is not an MM/dd/yyyy date.
        /// Each date line restarts the minute counter, and minutes past 1440 in a day are skipped.
        /// An unparsable reading still takes its minute as NaN, so times stay aligned.
        /// </summary>
        private bool readMultiDay(String [] lines,Geodesy geo)
        {
            DateTime d;

            //get initial entry

            if (!DateTime.TryParseExact(lines[0],"MM/dd/yyyy",null,DateTimeStyles.None,out d))
            {
                return false;
            }

            int c = 0;

            List<DateTime> l_dates = new List<DateTime>();
            List<double> l_readings = new List<double>();

            for (int l = 1; l < lines.Length; l++)
            {
                if (lines[l].Contains("/"))
                {
                    if (!DateTime.TryParseExact(lines[l], "MM/dd/yyyy", null, DateTimeStyles.None, out d))
                    {
                        return false;
                    }
                    c = 0;
                    continue;
                }
                if (c >= 1440) continue;
                l_dates.Add(new DateTime(d.Year, d.Month, d.Day, c / 60, c % 60, 0));
                c++;
                Double r;
                if (Double.TryParse(lines[l], out r))
                {
                    r = r / 100.0;
                    geo.Depth2meters(ref r);
                    l_readings.Add(r);
                }
                else
                {
                    l_readings.Add(Double.NaN);
                }
            }

            dates = l_dates.ToArray();
            readings = l_readings.ToArray();
            return true;
        }

        /// <summary>
        /// Outside the loaded range, returns 0 when zero_outside is set, otherwise the first or
        /// last reading, or 0 if that reading is NaN.
        /// </summary>
        public double getTide(DateTime date, bool zero_outside = true)
        {
            if (dates == null) return 0.0;
            if (readings == null) return 0.0;

            if (date < dates[0])
            {
                if (zero_outside || Double.IsNaN(readings[0]))
                    return 0.0;
                else
                    return readings[0];
            }

            int l = dates.Length;

            if (date > dates[l-1])
            {
                if (zero_outside || Double.IsNaN(readings[l-1]))
                    return 0.0;
                else
                    return readings[l-1];
            }

            int i = 1;
            // i becomes the first sample from index 1 onward at or after date, which exists
            // because date is not after the last sample.
            for (i = 1; i < l; i++) if (dates[i] >= date) break;

            //if on the nose, return nearest value. if nan, let it drop through to interpolation

            if (date == dates[i])            
                if (!Double.IsNaN(readings[i]))
                    return readings[i];
            

            //interpolate. 
            //do a locked bracket; if we find a reading of nan, find the earlier/later dates


            double t2 = 0.0;
            double t1= 0.0;

             
            // Searches down from i-1 and up from i for the nearest non-NaN readings; if either
            // side has none, 0 is returned.
            DateTime d2 = DateTime.Today, d1 = DateTime.Today;

            //lower bracket
            int j = i - 1;
            for (; j >= 0; j--)
            {
                if (!Double.IsNaN(readings[j]))
                {
                    d1 = dates[j];
                     t1 = readings[j];
                    break;
                }
            }

            if (j == -1)
                return 0.0;

            //upper bracket
            j = i;
            for (; j < l; j++)
            {
                if (!Double.IsNaN(readings[j]))
                {
                    d2 = dates[j];
                    t2 = readings[j];
                    break;
                }
            }
            if (j == l)
                return 0.0;


            TimeSpan d = d2 - d1;
            TimeSpan d3 = date - d1;

            // Linear interpolation in seconds, e.g. 1.0 and 1.6 two minutes apart, queried 90 s
            // after the first, give 0.6/120*90 + 1.0 = 1.45; gaps from NaN minutes or between days
            // are bridged the same way.
            return (t2 - t1) / d.TotalSeconds * d3.TotalSeconds + t1;
            
        }

    }
}
