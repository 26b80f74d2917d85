/*
 * Loads and saves a project's settings as an XML file. It holds reflector names and colours, the
 * unit system, active channel, profile, tide and border file paths, latency, the two speeds, and
 * the seismic data files with per-file navigation options. The constructor fills defaults, then
 * reads the XML if it exists (recording a failure in bad_read) or else writes the defaults out.
 * Reading streams through the document once, matching element names, and accepts both a nested
 * layout (File and Reflector elements with children) and a flat layout (elements such as File1 or
 * Reflector3). Paths inside projectPath are stored relative to it and turned back into absolute
 * paths when read.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace DRAROVIO
{
    public class Settings
    {
        /// <summary>
        /// Number of reflector slots; reflector_name and reflector_colour have this length, and
        /// reflector numbers in the XML are 1-based up to it.
        /// </summary>
        private int nReflectors;

        public string SVP_file;
        public int active_channel_index;
        public double latency;
        public double sv_water;
        public double sv_sediment;
        public string tide_file;
        public string border_file;
        /// <summary>
        /// use_nav_from and raw_nav_device are parallel to SEGY_files: entry i of each belongs to
        /// data file i, and both reading paths append to all three lists together.
        /// </summary>
        public List<int> use_nav_from;
        public List<int> raw_nav_device;
        public string[] reflector_name { get; private set; }
        public Color[] reflector_colour { get; private set; }
        public string XMLFileName { get; private set; }
        public string projectPath { get; private set; }
        public List<string> SEGY_files { get; private set; }

        /// <summary>
        /// Set to false only by a Units element reading "imperial" in any case.
        /// </summary>
        public bool metric = true;

        /// <summary>
        /// True when the XML existed but ReadSettings failed; values read before the failure stay
        /// in place.
        /// </summary>
        public bool bad_read { get; private set; }

        /// <summary>
        /// projectDirectory overrides the folder that relative paths resolve against; when it is
        /// empty, the XML file's own folder is used.
        /// </summary>
        public Settings(int n, string fname, string projectDirectory = "")
        {
            metric = true;
            nReflectors = n;
            reflector_name = new string[nReflectors];
            reflector_colour = new Color[nReflectors];

            XMLFileName = fname;
            if (projectDirectory.Length == 0){
                projectPath = Path.GetDirectoryName(fname);
            } else {
                projectPath = projectDirectory;
            }
            // Trailing separators are trimmed so that joining with "\\" and the prefix test in
            // ConvertFromAbsToRelOrAbsPath meet exactly one separator.
            projectPath = projectPath.TrimEnd(new char[] { '/', '\\' });

            bad_read = false;

            SVP_file = "";
            active_channel_index = 0;
            latency = 0.0;
            sv_water = 0.0;
            sv_sediment = 0.0;
            tide_file = "";
            border_file = "";

            if (SEGY_files == null)
                SEGY_files = new List<string>();
            else
                SEGY_files.Clear();

            if (use_nav_from == null)
                use_nav_from = new List<int>();
            else
                use_nav_from.Clear();

            if (raw_nav_device == null)
                raw_nav_device = new List<int>();
            else
                raw_nav_device.Clear();

            // Default colours fill slots 0 to 19, so n must be at least 20 or these assignments
            // throw; slots past 19 keep the default Color value until a Reflector element sets
            // them.
            reflector_colour[0] = Color.Red;
            reflector_colour[1] = Color.Orange;
            reflector_colour[2] = Color.Yellow;
            reflector_colour[3] = Color.Lime;
            reflector_colour[4] = Color.Aqua;
            reflector_colour[5] = Color.Blue;
            reflector_colour[6] = Color.BlueViolet;
            reflector_colour[7] = Color.Violet;
            reflector_colour[8] = Color.DarkRed;
            reflector_colour[9] = Color.OrangeRed;
            reflector_colour[10] = Color.Gold;
            reflector_colour[11] = Color.Green;
            reflector_colour[12] = Color.SkyBlue;
            reflector_colour[13] = Color.RoyalBlue;
            reflector_colour[14] = Color.Purple;
            reflector_colour[15] = Color.HotPink;
            reflector_colour[16] = Color.Fuchsia;
            reflector_colour[17] = Color.GreenYellow;
            reflector_colour[18] = Color.Aquamarine;
            reflector_colour[19] = Color.SpringGreen;

            // A missing file is created at once with the defaults; an existing file is only read
            // here, not rewritten.
            if (File.Exists(XMLFileName))
                bad_read = !ReadSettings();
            else
                WriteSettings();
        }

        /// <summary>
        /// Relative paths are joined with a backslash, e.g. projectPath "C:\p" and "tide.txt" give
        /// "C:\p\tide.txt"; rooted paths pass through unchanged.
        /// </summary>
        private string ConvertFromRelOrAbsToAbs(string file)
        {
            if (!Path.IsPathRooted(file))
                return projectPath + "\\" + file;
            else return file;
        }

        /// <summary>
        /// Returns false if the file is missing or any exception is raised while reading, showing a
        /// message box in the latter case. Elements may come in any order, and unknown elements are
        /// ignored.
        /// </summary>
        private bool ReadSettings()
        {
            if (!File.Exists(XMLFileName))
                return false;
            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(XMLFileName);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        //read units

                        if (reader.Name.Equals("Units"))
                        {
                            // Each simple element is read by stepping once onto its text node. An
                            // empty element leaves the reader on another node with an empty Value,
                            // so Units falls back to metric and numeric fields keep their values.
                            reader.Read();
                            if (reader.Value.Equals("imperial", StringComparison.OrdinalIgnoreCase))
                                metric = false;
                            else
                                metric = true;
                        }

                        if (reader.Name.Equals("Channel"))
                        {
                            reader.Read();
                            int channel;
                            // int.TryParse and double.TryParse here use the current culture,
                            // matching the ToString calls in WriteSettings, and leave the field
                            // unchanged when the text does not parse.
                            if(int.TryParse(reader.Value, out channel))
                            {
                                active_channel_index = channel;
                            }
                        }

                        // Path fields are set only from a real text node, so an empty element
                        // keeps the default empty string.
                        if (reader.Name.Equals("SVPFile"))
                        {
                            reader.Read();
                            if (reader.NodeType == XmlNodeType.Text)
                                SVP_file = ConvertFromRelOrAbsToAbs(reader.Value);
                        }

                        if (reader.Name.Equals("TideFile"))
                        {
                            reader.Read();
                            if (reader.NodeType == XmlNodeType.Text)
                                tide_file = ConvertFromRelOrAbsToAbs(reader.Value);
                        }

                        if (reader.Name.Equals("BorderFile"))
                        {
                            reader.Read();
                            if (reader.NodeType == XmlNodeType.Text)
                                border_file = ConvertFromRelOrAbsToAbs(reader.Value);
                        }

                        if (reader.Name.Equals("Latency"))
                        {
                            reader.Read();
                            double l;
                            if (double.TryParse(reader.Value, out l))
                                latency = l;
                        }

                        if (reader.Name.Equals("SVWater"))
                        {
                            reader.Read();
                            double w;
                            if (double.TryParse(reader.Value, out w))
                                sv_water = w;
                        }

                        if (reader.Name.Equals("SVSediment"))
                        {
                            reader.Read();
                            double s;
                            if (double.TryParse(reader.Value, out s))
                                sv_sediment = s;
                        }

                        //new file format
                        if (reader.Name.Equals("File"))
                            readFilename(reader);

                        //old file format
                        if (reader.Name.Length >= 5 && reader.Name.Substring(0, 4) == "File")
                        {
                            // Flat layout: an element such as File1 holds just a path, which gets
                            // navigation source 0 and raw device -1. The nested File element has a
                            // name of length 4, so the length test skips it, including after
                            // readFilename leaves the reader on its end tag. Relative paths here
                            // are joined with Path.Combine.
                            reader.Read();
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                string fn = reader.Value;
                                if (!Path.IsPathRooted(fn))
                                    fn = Path.Combine(projectPath, fn);
                                SEGY_files.Add(fn);
                                use_nav_from.Add(0);
                                raw_nav_device.Add(-1);
                            }
                        }

                        if (reader.Name.Equals("Reflector"))
                            readReflector(reader);

                        // Flat layout: Reflector3 names slot 2. The suffix must be an integer or
                        // int.Parse throws into the catch below and fails the whole read. The
                        // nested Reflector element is excluded by the length test, also after
                        // readReflector leaves the reader on its end tag.
                        if (reader.Name.Length >= 10 && reader.Name.Substring(0, 9) == "Reflector")
                        {
                            int r = int.Parse(reader.Name.Substring(9));
                            if (r <= nReflectors)
                            {
                                reader.Read();
                                if (reader.NodeType == XmlNodeType.Text)
                                    reflector_name[r - 1] = reader.Value;
                            }
                        }
                    }
                }
                reader.Close();
            }
            catch
            {
                // Any exception while streaming lands here, including int.Parse on bad text in the
                // helpers; the reader is closed and the constructor sets bad_read.
                Defines.MessageBox_Top(Defines.msg["IDS_UNABLEREADPROJ"], Defines.msg["IDS_ERRORREADPROJ"], MessageBoxButtons.OK, MessageBoxIcon.Stop);
                if (reader != null) reader.Close();
                return false;
            }
            return true;
        }
        //scan for all parameters recorded in a file description node
        private void readFilename(XmlReader reader)
        {
            // Consumes the reader up to the matching end of File, so the main loop resumes after
            // it. Missing children keep the defaults 0 and -1, and an entry without a Name is
            // dropped so the three lists stay parallel.
            string fn = "";
            int use_from = 0;
            int rawID = -1;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("File"))
                    break;
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Name"))
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        fn = reader.Value;
                        if (!Path.IsPathRooted(fn))
                            fn = Path.Combine(projectPath, fn);
                    }
                }
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("UseNavigationFrom"))
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        // A number that is not a defined Navigation.USE_NAV_FROM value falls back
                        // to 0; text that is not a number makes int.Parse throw, which fails the
                        // whole read.
                        use_from = int.Parse(reader.Value);
                        if (!Enum.IsDefined(typeof(Navigation.USE_NAV_FROM), use_from))
                            use_from = 0;
                    }
                }
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("RAWNavigationDevice"))
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                    {
                        rawID = int.Parse(reader.Value);
                    }
                }
            }
            if (fn.Length > 0)
            {
                SEGY_files.Add(fn);
                use_nav_from.Add(use_from);
                raw_nav_device.Add(rawID);
            }

               
        }

        //scan for all parameters recorded in a reflector description
        private void readReflector(XmlReader reader)
        {
            // Starting past the last slot means a Reflector without a Number is read but not
            // stored; name defaults to empty and colour to red when those children are missing.
            int index = nReflectors + 1;
            string name = "";
            Color col = Color.Red;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("Reflector"))
                    break;
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Number"))
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                        index = int.Parse(reader.Value);
                }
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Name"))
                {
                    reader.Read();
                    if (reader.NodeType == XmlNodeType.Text)
                        name = reader.Value;
                }
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("Colour"))
                {
                    reader.Read();
                    // Colour holds the signed ARGB integer written by ToArgb, so opaque red
                    // round-trips as -65536.
                    if (reader.NodeType == XmlNodeType.Text)
                        col = Color.FromArgb(int.Parse(reader.Value));
                }
            }
            // Numbers are 1-based, so Number 1 fills slot 0; numbers above nReflectors are
            // ignored.
            if (index <= nReflectors)
            {
                reflector_name[index - 1] = name;
                reflector_colour[index - 1] = col;
            }
        }

        /// <summary>
        /// Makes the path relative when it lies in projectPath, e.g. "C:\proj\a.sgy" becomes
        /// "a.sgy". The prefix test is case-sensitive ordinal and must end at a separator, so
        /// "C:\proj2\a.sgy" stays absolute.
        /// </summary>
        public string ConvertFromAbsToRelOrAbsPath(string file)
        {
            //only make relative if in the same drive as the project path
            if (Path.IsPathRooted(file) && projectPath.Length < file.Length && projectPath.CompareTo(file.Substring(0, projectPath.Length)) == 0
                && (file[projectPath.Length] == '/' || file[projectPath.Length] == '\\'))
                return file.Substring(projectPath.Length).Trim(new char[] {'/', '\\' } );
            else
                return file;
        }
        
        /// <summary>
        /// Overwrites XMLFileName in the nested layout: one Reflector per slot, then the scalar
        /// values, then a SEGY_files element holding one File per data file. Each path goes through
        /// ConvertFromAbsToRelOrAbsPath, so files inside the project folder are stored relative to
        /// it.
        /// </summary>
        public void WriteSettings()
        {
            //open file stream
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create(XMLFileName,settings);
            //write file
            writer.WriteStartDocument();
            writer.WriteComment("This file is generated by DRAROVIO.");
            writer.WriteStartElement("Settings");
            // reflectors
            for (int i = 0; i < nReflectors; i++)
            {
                writer.WriteStartElement("Reflector");
                // Written 1-based to match index - 1 in readReflector.
                writer.WriteElementString("Number", string.Format("{0}", i + 1));
                writer.WriteElementString("Name", reflector_name[i]);
                writer.WriteElementString("Colour", reflector_colour[i].ToArgb().ToString());
                writer.WriteEndElement();
            }

            writer.WriteElementString("Units", metric ? "metric" : "imperial");
            writer.WriteElementString("Channel", active_channel_index.ToString());
            writer.WriteElementString("SVPFile", ConvertFromAbsToRelOrAbsPath(SVP_file));
            writer.WriteElementString("TideFile", ConvertFromAbsToRelOrAbsPath(tide_file));
            writer.WriteElementString("BorderFile", ConvertFromAbsToRelOrAbsPath(border_file));
            // The current culture's ToString is used here, and ReadSettings parses the values back
            // with the current culture.
            writer.WriteElementString("Latency", latency.ToString());
            writer.WriteElementString("SVWater", sv_water.ToString());
            writer.WriteElementString("SVSediment", sv_sediment.ToString());
            writer.WriteStartElement("SEGY_files");
            for (int i = 0; i < SEGY_files.Count; i++)
            {
                writer.WriteStartElement("File");
                writer.WriteElementString("Name", ConvertFromAbsToRelOrAbsPath(SEGY_files[i]));
                //navigation data
                if (use_nav_from.Count > i)
                    writer.WriteElementString("UseNavigationFrom", use_nav_from[i].ToString());
                else
                    writer.WriteElementString("UseNavigationFrom", "");
                // Both navigation fields are written even when a parallel list is short; an empty
                // element reads back as the default 0 or -1.
                if (raw_nav_device.Count > i)
                    writer.WriteElementString("RAWNavigationDevice", raw_nav_device[i].ToString());
                else
                    writer.WriteElementString("RAWNavigationDevice", "");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteEndDocument();

            //close file stream
            writer.Flush();
            writer.Close();
        }
    }
}
