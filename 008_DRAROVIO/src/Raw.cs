using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Positions from the RAW logger file. Its header declares each device as
    /// "DEV number caps "name"" and ends with "EOH"; position records follow as
    /// "POS device time-of-day-seconds x y".
    /// </summary>
    static class Raw
    {
        /// <summary>
        /// Asks which positioning device to use when the file has several; one device is taken
        /// without asking. Returns -1 when there is none or the choice is cancelled.
        /// </summary>
        public static int selectPOSDevice(frmMain main_form, string raw_fname, int raw_nav_device)
        {
            List<string> devices = posDevices(raw_fname);
            if (devices.Count == 0)
                return -1;
            if (devices.Count == 1)
                return int.Parse(devices[0].Split(' ')[1]);
            using (frmChoosePOSDevice dlg = new frmChoosePOSDevice())
            {
                dlg.setDevices(devices);
                if (dlg.ShowDialog(main_form) == DialogResult.OK)
                    return dlg.getDevice();
            }
            return -1;
        }

        /// <summary>
        /// The first device that logged positions, or -1.
        /// </summary>
        public static int selectFirstPOSDevice(frmMain main_form, string raw_fname)
        {
            List<string> devices = posDevices(raw_fname);
            return devices.Count == 0 ? -1 : int.Parse(devices[0].Split(' ')[1]);
        }

        public static void getPositions(string raw_fname, int raw_nav_device, out double[] time, out double[] easting, out double[] northing)
        {
            List<double> t = new List<double>(), x = new List<double>(), y = new List<double>();
            bool header = true;
            foreach (string line in File.ReadLines(raw_fname))
            {
                string[] s = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length == 0)
                    continue;
                if (header)
                {
                    header = !s[0].Equals("EOH", StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                double ti, xi, yi;
                if (s.Length >= 5 && s[0].Equals("POS", StringComparison.OrdinalIgnoreCase) && s[1] == raw_nav_device.ToString()
                    && double.TryParse(s[2], out ti)
                    && double.TryParse(s[3], out xi)
                    && double.TryParse(s[4], out yi))
                {
                    t.Add(ti);
                    x.Add(xi);
                    y.Add(yi);
                }
            }
            time = t.ToArray();
            easting = x.ToArray();
            northing = y.ToArray();
        }

        /// <summary>
        /// The DEV lines of the devices that have POS records, in header order.
        /// </summary>
        private static List<string> posDevices(string raw_fname)
        {
            List<string> devices = new List<string>();
            HashSet<string> logged = new HashSet<string>();
            bool header = true;
            foreach (string line in File.ReadLines(raw_fname))
            {
                string[] s = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length == 0)
                    continue;
                if (header)
                {
                    if (s[0].Equals("EOH", StringComparison.OrdinalIgnoreCase))
                        header = false;
                    else if (s[0].Equals("DEV", StringComparison.OrdinalIgnoreCase) && s.Length >= 3)
                        devices.Add(string.Join(" ", s));
                }
                else if (s[0].Equals("POS", StringComparison.OrdinalIgnoreCase) && s.Length >= 2)
                    logged.Add(s[1]);
            }
            devices.RemoveAll(d => !logged.Contains(d.Split(' ')[1]));
            return devices;
        }
    }
}
