using System;
using System.Windows.Forms;
using System.IO;

namespace DRAROVIO
{
    //This class stores the current TVG data
    internal class TVG
    {
        public Line line;

        public TVG()
        {
            line = null;
        }

        /// <summary>
        /// Generate a mask of attenuation values on the amplitude to apply a TVG gain to the seismic data
        /// </summary>
        /// <param name="main_form">
        /// reference to the mainform
        /// </param>
        /// <param name="n">
        /// number of samples in the dataset
        /// </param>
        /// <param name="attenuate">
        /// Output array of attenuation values.
        /// </param>
        public void generate(frmMain main_form, int n, out double[] attenuate)
        {
            // Each value is a gain added per sample index, from 0 at the first sample up to g at
            // the last.
            attenuate = new double[n];
            int g = (int)main_form.frmSet.nudTVGGain.Value;
            if (main_form.frmSet.rdoTVGExponential.Checked)
            {
                int slope = (int)main_form.frmSet.nudTVGExp.Value;
                //an exponential gain function
                double c = Math.Exp(-1.0 * slope);
                for (int s = 0; s < n; s++)
                {
                    // The curve is normalised to the range 0 to 1: (e^(k*s/(n-1)) * e^-k - e^-k) /
                    // (1 - e^-k). With k=1, the value at the midpoint is (e^-0.5 - e^-1)/(1 -
                    // e^-1), about 0.38. n must be above 1, and the slope must be nonzero, or the
                    // result divides by zero.
                    double true_g = Math.Exp(((1.0 * slope) * s / (n - 1))) * c;
                    attenuate[s] = (g) * (true_g - c) / (1.0 - c);
                }
            }
            else
            {
                //linear interpolation of the user defined line
                if (line == null)
                {
                    initialiseUser(main_form, n);
                }

                // The line's Y values are percentages of the gain from 0 to 100, hence the 0.01
                // factor below. X is a sample index.
                int p = this.line.nodes.Count;
                double[] lx = new double[p];
                double[] ly = new double[p];
                for (int i = 0; i < p; i++)
                {
                    lx[i] = this.line.nodes[i].X;
                    ly[i] = this.line.nodes[i].Y;
                }
                double[] x = new double[n];
                for (int i = 0; i < n; i++)
                {
                    x[i] = i;
                }
                double[] A;

                Numerical.linear(lx, ly, x, out A);

                for (int s = 0; s < n; s++)
                {
                    attenuate[s] = 0.01 * g * A[s];
                }
            }
        }

        /// <summary>
        /// Initialises the 5 node user defined line based on the values of the other sliders/numericupdowns
        /// </summary>
        /// <param name="main_form"></param>
        public void initialiseUser(frmMain main_form, int n_samples)
        {
            if (!main_form.frmSet.rdoTVGUser.Checked)
            {
                line = null;
                return;
            }
            //display the same curve as the exponential by default
            main_form.frmSet.nudTVGExp.Enabled = false;
            // During startup configuration the line is left unbuilt, and generate builds it on
            // first use.
            if (main_form.startupConfig)
            {
                return;
            }

            if (this.line == null)
            {
                int slope = (int)main_form.frmSet.nudTVGExp.Value;
                double c = Math.Exp(-1.0 * slope);
                int n = 0;
                if (n_samples >= 0)
                {
                    n = n_samples;
                }
                else
                {
                    if (main_form.segy != null)
                    {
                        n = main_form.segy.maxsamps;
                    }
                }
                for (int i = 0; i < 5; i++)
                {
                    // Nodes fall at 0, n/4, n/2, 3n/4 and n. With n=1000 that is 0, 250, 500, 750
                    // and 1000.
                    int s = (int)Math.Round((double)i / 4 * n);//even spacing along the x-axis
                    double true_g = Math.Exp(((1.0 * slope) * s / (n - 1))) * c;
                    if (i == 0)
                    {
                        this.line = new Line(s, (int)Math.Round(100 * (true_g - c) / (1.0 - c)));
                    }
                    else
                    {
                        this.line.AddPoint(s, (int)Math.Round(100 * (true_g - c) / (1.0 - c)));
                    }
                }
            }
        }

        /// <summary>
        /// Save the current tvg settings and lines to a file
        /// </summary>
        /// <param name="main_form"></param>
        public void exportToFile(frmMain main_form)
        {

            //TVG file filter
            string filter = Defines.msg["IDS_TVGFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"];

            string filename = Path.GetFileNameWithoutExtension(main_form.segy.fname) + ".tvg";
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.FileName = filename;
                dlg.InitialDirectory = main_form.settings.projectPath + "\\DRAROVIO\\";
                // The concatenated filters end with a separator, and it is trimmed because the
                // dialog rejects a trailing '|'.
                dlg.Filter = filter.TrimEnd(new char[] { '|' });
                dlg.Title = Defines.msg["IDS_SAVETVG"];
                if (dlg.ShowDialog(main_form) != DialogResult.OK) return;

                filename = dlg.FileName;
            }

            using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(string.Format("TVG Gain={0}", main_form.frmSet.nudTVGGain.Value));
                    sw.WriteLine(string.Format("TVG Slope={0}", main_form.frmSet.nudTVGExp.Value));
                    if (main_form.frmSet.rdoTVGExponential.Checked)
                    {
                        sw.WriteLine("TVG Mode=exponential");
                    }
                    else
                    {
                        sw.WriteLine("TVG Mode=user");
                        //write the nodes of the user defined curve
                        for (int n = 0; n < this.line.nodes.Count; n++)
                        {
                            // Node lines have no '=' in them, which is how importFromFile tells
                            // them apart from the key=value lines.
                            sw.WriteLine(string.Format("{0},{1}", this.line.nodes[n].X, this.line.nodes[n].Y));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read back a previously saved tvg config. If gain or slope are out of range then they aren't changed
        /// </summary>
        /// <param name="main_form"></param>
        public void importFromFile(frmMain main_form)
        {
            //TVG file filter
            string filter = Defines.msg["IDS_TVGFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"];

            string filename = Path.GetFileNameWithoutExtension(main_form.segy.fname) + ".tvg";
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.FileName = filename;
                dlg.InitialDirectory = main_form.settings.projectPath + "\\DRAROVIO\\";
                dlg.Filter = filter.TrimEnd(new char[] { '|' });
                dlg.Title = Defines.msg["IDS_OPENTVG"];
                if (dlg.ShowDialog() != DialogResult.OK) return;

                filename = dlg.FileName;
            }

            // Both default to 1 when the key is missing or not an integer. A value outside a
            // control's range is also ignored, which leaves the current setting.
            int gain = 1;
            int slope = 1;
            bool user = false;
            Line tmp = null;

            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        //This file is simple so no fancy parsing is required and we can read it directly
                        string[] bits = line.Split('=');
                        if (bits.Length == 2)
                        {
                            //gain
                            if (bits[0].Equals("TVG Gain"))
                            {
                                int g = 0;
                                if (int.TryParse(bits[1], out g))
                                {
                                    gain = g;
                                }
                            }


                            if (bits[0].Equals("TVG Slope"))
                            {
                                int s = 0;
                                if (int.TryParse(bits[1], out s))
                                {
                                    slope = s;
                                }
                            }

                            if (bits[0].Equals("TVG Mode") && bits[1].Equals("user"))
                            {
                                user = true;
                            }
                        }
                        else
                        {
                            bits = line.Split(',');
                            if (bits.Length == 2)
                            {
                                int x = 0, y = 0;
                                if (int.TryParse(bits[0], out x) && int.TryParse(bits[1], out y))
                                {
                                    if (tmp == null)
                                    {
                                        tmp = new Line(x, y);
                                    }
                                    else
                                    {
                                        tmp.AddPoint(x, y);
                                    }

                                }
                            }
                        }

                    }
                }
            }

            //Set the UI to the correct level
            
            //gain
            if ((decimal)gain >= main_form.frmSet.nudTVGGain.Minimum && (decimal)gain <= main_form.frmSet.nudTVGGain.Maximum)
            {
                main_form.frmSet.nudTVGGain.Value = gain;
            }

            //slope
            if ((decimal)slope >= main_form.frmSet.nudTVGExp.Minimum && (decimal)slope <= main_form.frmSet.nudTVGExp.Maximum)
            {
                main_form.frmSet.nudTVGExp.Value = slope;
            }

            //User line
            if (user == true)
            {
                main_form.frmSet.rdoTVGUser.Checked = true;
                // When no node lines were read, tmp is null. The line is then rebuilt from the
                // slope the next time it is generated.
                this.line = tmp;
            }
            else
            {
                main_form.frmSet.rdoTVGExponential.Checked = true;
            }

            //Ensure the UI state is corrected
            if (main_form.frmSet.chkTVG.Checked)
            {
                main_form.ApplyTVG();
            }
            else
            {
                // Checking the box raises its change handler, which applies TVG. Calling ApplyTVG
                // here as well would apply it twice.
                main_form.frmSet.chkTVG.Checked = true; //since this function changes the value of the current display this updates the UI and applies TVG
            }
        }
    }
}
