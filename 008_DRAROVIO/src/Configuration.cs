/*
 * Keeps the program's user settings and window layout between sessions as a text file of key=value
 * lines in the project directory. The constructor finds the project directory, builds the default
 * file path and reads it with ReadFromFile, which fills private fields named after the
 * settings-form controls they mirror. Load pushes those fields into the settings form, the main,
 * tracks and fence windows and a TVG curve. Update and UpdateChanged copy the current form state
 * back, and UpdateChanged calls WriteToFile only when some value differs. File paths are made
 * absolute on reading and, when they lie under the project directory, relative on writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace DRAROVIO
{
	/// <summary>
	/// One field per persisted setting, most named after the settings-form control whose value it
	/// holds, plus public fields for the last opened files and for the state, location and size of
	/// four windows.
	/// </summary>
	class Configuration
	{
        // configuration default values

        private bool chkTargetMode;         // Target mode on or off;
        private bool chkRangeMarkers;       // Display range markers
        /// <summary>
        /// Load copies this index into the units combo only when it equals the meters or
        /// nanoseconds entry of Defines.units; any other stored number leaves the combo as it was.
        /// </summary>
        private int cmbUnits;               // The index of selected range units

        private bool chkZoomY;              // Display enlarged trace and seabed
        private bool chkZoomToFitX;         // Zoom to fit to window horizontally
        private bool chkZoomToFitY;         // Zoom to fit to window vertically

        private bool chkShowSC;             // Show Swell Corrected Depth
        private bool chkNoDelay;            // Do not apply transducer delay correction

        private bool chkAnnotate;				// Add annotation to drawn lines

        private bool chkIsopachPolygon;         // Add numerical value to polygon area
        private int cmbCTable;                  // The index of the selected colour table

        private bool chkBlankWaterColumn;       // Display black water column
        /// <summary>
        /// Held as an int; Update and UpdateChanged keep the previous value when the form text does
        /// not parse as a whole number.
        /// </summary>
        private int txtDataOffset;              // Data offset
        private bool chkTVG;                    // Time Varying Gain
        /// <summary>
        /// Together with userTVGy it forms the x,y point pairs of a user-drawn TVG curve. After
        /// ReadFromFile both are null or both have the same nonzero length, and Load indexes them
        /// together on that basis.
        /// </summary>
        private int[] userTVGx;                 // User TVG curve
        /// <summary>
        /// Y values paired by index with userTVGx; written to the file only when not null.
        /// </summary>
        private int[] userTVGy;

        private bool chkBandPass;               // Bandpass on or off;
        private bool chkPickBottom;             // Manually pick the seabed
        private bool chkSwellCorrect;           // Calculate swell corrected depth
        private bool chkMedianSeabed;           // Median filter the seabed

        private bool chkSeabedUseRaw;           // Use unfiltered seabed

        private int txtBangDuration;            // Time after SB event to start recording
        private int txtIgnoreNLines;            // Ignore n lines at start of file

        private bool chkSVPFile;                // Use SV Profile File
        private bool chkTideFile;               // Use Tide File

        private bool chkVTLock;                 // Align scale left side with centre 0
        private bool chkVTForceZero;            // Force centre 0
        private bool chkLayback;                // Apply a delay between body depth and reflector depth

        /// <summary>
        /// Read from the file, copied from the settings form and written back like the other flags.
        /// </summary>
        private bool chkShowFence;
        private bool rdoFenceAlphaFixed;        // Constant fence alpha
        /// <summary>
        /// Kept as a decimal because it comes from a numeric up-down control and goes back into one
        /// in Load.
        /// </summary>
        private decimal nudFenceAlpha;
        private bool chkFenceWaterTransparent;  // Fence water background is transparent
        private bool chkFenceAxes;              // Display axes on the fence diagram

        private bool chkBorderDisplay;          // Adds border to the main display
        private bool chkBorderEDT;              // Adds border to the EDT display
        private bool chkBorderXYZ;              // Adds border to the XYZ display
        private bool chkBorderFence;            // Adds border to the Fence display

        /// <summary>
        /// ReadFromFile and WriteToFile both replace this when given a nonempty name, so a later
        /// call with an empty name reuses the last file named.
        /// </summary>
        public string defFileName;      // the default INI file name
		/// <summary>
		/// Absolute in memory; WriteToFile stores it relative to the project directory when it lies
		/// under it, and ReadFromFile resolves it back.
		/// </summary>
		public string xmlFile = "";     // Project file
        /// <summary>
        /// Handled like xmlFile: absolute in memory, relative in the file when it lies under the
        /// project directory.
        /// </summary>
        public string SEGYFile = "";

        /// <summary>
        /// Selected index of the reflector combo on the main form, taken from it in Update and
        /// UpdateChanged and saved as CurrentReflector.
        /// </summary>
        public int cmbReflector;
        /// <summary>
        /// The four window states start at the enum default, Normal, unless the file supplies a
        /// state name.
        /// </summary>
        public FormWindowState main_state;
        public FormWindowState settings_state;
        public FormWindowState tracks_state;
        public FormWindowState fence_state;
        /// <summary>
        /// Default positions used when the file has no location keys; Load applies them unchanged.
        /// </summary>
        public Point main_location = new Point(0, 10);
        /// <summary>
        /// A size of -1,-1 means no size has been saved; Load only resizes a window when both width
        /// and height are positive, so the designer size stays in force.
        /// </summary>
        public Size main_size = new Size(-1, -1);
        public Point settings_location = new Point(0, 610);
        public Size settings_size = new Size(-1, -1);
        public Point tracks_location = new Point(950, 10);
        public Size tracks_size = new Size(-1, -1);
        public Point fence_location = new Point(900, 10);
        public Size fence_size = new Size(-1, -1);
        /// <summary>
        /// True selects the stretch radio button in Load, false the align radio button; the file
        /// key is FitTraceToWindowHeight.
        /// </summary>
        private bool rdoTraceStretch = true;
        private decimal nudLineThickness = 1;
        private bool chkEventMarkers = true;
        private decimal nudTargetSize = 5;
        private decimal nudReflectorSize = 6;

        private decimal txtRangeSpacing = 10;

        private bool chkZoomX = true;
        private decimal nudZoomX = 1.0m;
        private decimal nudZoomY = 1.0m;

        private bool chkShowSeabed = true;
        /// <summary>
        /// The three isopach lists are parallel: entry i of each describes one polygon. Entry 0
        /// maps to the fixed controls on the settings form and entries from 1 on map to its
        /// isopach_controls list. ReadFromFile, Update and UpdateChanged all trim them to a common
        /// length, and WriteToFile and Load index them together on that basis.
        /// </summary>
        private List<int> cmbIsopachPolygonFrom = new List<int>();
        private List<int> cmbIsopachPolygonTo = new List<int>();
        private List<Color> lblIsopachPolygonCol = new List<Color>();

        /// <summary>
        /// Compared with the Clip and Rect members of rdoPolarityState; any other value selects the
        /// normal polarity radio button in Load.
        /// </summary>
        private int rdoPolarity = 1;
        private bool rdoTraceMode = true;
        /// <summary>
        /// Scale limits are kept as raw text exactly as typed, so no parsing or range check happens
        /// in this class.
        /// </summary>
        private string txtScaleMin = "0";
        private string txtScaleMax = "0";
        private bool rdoTVG = true;
        private decimal nudTVGExp = 1;
        private decimal nudTVGGain = 1;
        /// <summary>
        /// Band-pass limits are raw text; an empty string is stored and written as an empty value.
        /// </summary>
        private string txtLow = "", txtHigh = "";
        private decimal nudSharpness = 100;
        private int txtSmoothWidth = 5;

        /// <summary>
        /// Selected index of the seabed-method combo; Load assigns it to SelectedIndex without a
        /// range check.
        /// </summary>
        private int cmbSeabedMethod = 1;
        private bool chkFilterSeabed = true;
        /// <summary>
        /// Raw text from the threshold box; empty by default.
        /// </summary>
        private string txtSeabedThreshold = "";

        /// <summary>
        /// Absolute path of the sound-velocity profile file; Load turns chkSVPFile off when this is
        /// empty.
        /// </summary>
        private string txtSVPFile = "";

        private bool chkViewTracks = true;
        private decimal nudVTReflectorSize = 8;
        private bool chkShowTargets = true;
        private decimal nudVTTargetSize = 8;
        /// <summary>
        /// View-tracks scale limits, kept as raw text like txtScaleMin and txtScaleMax.
        /// </summary>
        private string txtVTScaleMin = "0";
        private string txtVTScaleMax = "1";
        /// <summary>
        /// Selected index of the reflector combo on the settings form, applied in Load without a
        /// range check.
        /// </summary>
        private int cmbShowReflector = 1;
        /// <summary>
        /// True selects the depth radio button in Load and false the isopach radio button.
        /// </summary>
        public bool rdoShowDepth = true;
        /// <summary>
        /// Layback values are raw text and are not parsed in this class.
        /// </summary>
        private string txtLaybackDepth = "0";
        private string txtLaybackLength = "0";
        private string txtLaybackOffset = "0";

        /// <summary>
        /// Opaque default fence background; it is saved as the signed int from ToArgb, which here
        /// is -4197633 because the alpha byte sets the top bit.
        /// </summary>
        private Color btnFenceColour = Color.FromArgb(255, 191,242,255);
        private decimal nudFenceThickness = 1;

        /// <summary>
        /// Project directory returned by the project interface; every relative path is resolved
        /// against it and every absolute one under it is shortened by it.
        /// </summary>
        private string projectPath = "";

        /// <summary>
        /// Sets the project path first because both the default config path and the path
        /// conversions during the read depend on it.
        /// </summary>
        public Configuration()
		{
            // Asks the project interface for the project directory and marshals the returned value
            // into a managed string.
            projectPath = coRTL.dll.MarshalA(coRTL.dll.pIProject.GetProjDir(dir_id.dir_prj, true));
            // The file name is appended with no separator, so the path is only well formed if
            // projectPath already ends with one.
            defFileName = projectPath + "DRAROVIO.config";
            // Read File
            ReadFromFile(defFileName);
		}

        /// <summary>
        /// Makes a path read from the config file absolute. A rooted path comes back as it is;
        /// anything else is joined to the project directory.
        /// </summary>
        private string ConvertFromRelOrAbsToAbs(string file)
        {
            if (!Path.IsPathRooted(file))
            {
                // For example "data\a.sgy" with a project path of "C:\Proj" becomes
                // "C:\Proj\data\a.sgy". An empty value is not rooted either, so it comes back as
                // the project path plus a backslash.
                return projectPath + "\\" + file;
            }
            return file;
        }

        /// <summary>
        /// Parses key=value lines into the fields, leaving any field whose key is absent at its
        /// current value. Unknown keys and lines with no '=' are skipped. After the loop it repairs
        /// the TVG arrays and the isopach lists so that paired data always has matching lengths.
        /// </summary>
        public void ReadFromFile(string fname)
        {
            // An empty name means read the current default; a nonempty one also becomes the
            // default for later reads and writes.
            if (fname.Length == 0)
            {
                fname = defFileName;
            }
            else
            {
                defFileName = fname;
            }
            // A missing file is not an error: every field keeps its default or earlier value.
            if (!File.Exists(fname))
            {
                return;
            }

            // The file is opened before the try block, so a failure to open it is not caught by
            // the handler below and reaches the caller.
            FileStream fin = null;
            fin = new FileStream(fname, FileMode.Open, FileAccess.Read);
            StreamReader sr = null;
            sr = new StreamReader(fin);
            // Common length of the three isopach lists, worked out after the loop.
            int items;
            try
            {
                string sLine; // Read lines from the file until the end
                // Reads to the end of the file one line at a time; key order in the file does not
                // matter except for the repeated isopach keys.
                while ((sLine = sr.ReadLine()) != null)
                {
                    string skey, sval;
                    int epos;
                    // Only the first '=' splits the line, so a value may itself contain '='; key
                    // and value are not trimmed.
                    epos = sLine.IndexOf('=');
                    if (epos != -1)
                    {
                        // Keys are matched exactly and case-sensitively, and a file whose key text
                        // differs from these strings leaves that setting at its default.
                        skey = sLine.Substring(0, epos);
                        sval = sLine.Substring(epos + 1);

                        if (skey.Equals("FitTraceToWindowHeight"))
                        {
                            // Any value other than "true" in any letter case gives false;
                            // WriteToFile writes "True" or "False", which this accepts.
                            rdoTraceStretch = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ReflectorLineThickness"))
                        {
                            // decimal.Parse uses the current culture, matching the culture
                            // WriteToFile formats with, so a file written under a culture with a
                            // different decimal separator throws here and ends the read.
                            nudLineThickness = decimal.Parse(sval);
                        }
                        else if (skey.Equals("MainShowTargets"))
                        {
                            chkEventMarkers = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("TargetEditingMode"))
                        {
                            chkTargetMode = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ShowRangeMarkers"))
                        {
                            chkRangeMarkers = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("MainTargetSize"))
                        {
                            nudTargetSize = decimal.Parse(sval);
                        }
                        else if (skey.Equals("MainReflectorSize"))
                        {
                            nudReflectorSize = decimal.Parse(sval);
                        }
                        else if (skey.Equals("Spacing"))
                        {
                            txtRangeSpacing = decimal.Parse(sval);
                        }
                        else if (skey.Equals("Units"))
                        {
                            cmbUnits = int.Parse(sval);
                        }
                        else if (skey.Equals("ZoomInX"))
                        {
                            chkZoomX = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ZoomInY"))
                        {
                            chkZoomY = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ZoomToFit"))
                        {
                            // The ZoomToFit key holds the horizontal flag while ZoomToFitY holds
                            // the vertical one.
                            chkZoomToFitX = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ZoomToFitY"))
                        {
                            chkZoomToFitY = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ZoomX"))
                        {
                            nudZoomX = decimal.Parse(sval);
                        }
                        else if (skey.Equals("ZoomY"))
                        {
                            nudZoomY = decimal.Parse(sval);
                        }
                        else if (skey.Equals("ShowSeabed"))
                        {
                            chkShowSeabed = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ShowSwellCorrection"))
                        {
                            chkShowSC = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("IgnoreDelay"))
                        {
                            chkNoDelay = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("AnnotationTool"))
                        {
                            chkAnnotate = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("IsopachPolygon"))
                        {
                            chkIsopachPolygon = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("IsopachPolygonStart"))
                        {
                            // Each occurrence appends, so a file with several polygons holds
                            // several Start, End and Colour lines, paired by their order of
                            // appearance.
                            cmbIsopachPolygonFrom.Add(int.Parse(sval));
                        }
                        else if (skey.Equals("IsopachPolygonEnd"))
                        {
                            cmbIsopachPolygonTo.Add(int.Parse(sval));
                        }
                        else if (skey.Equals("IsopachPolygonColour"))
                        {
                            // The colour is read back from the signed ARGB int that WriteToFile
                            // stores, alpha included.
                            lblIsopachPolygonCol.Add(Color.FromArgb(int.Parse(sval)));
                        }
                        else if (skey.Equals("Polarity"))
                        {
                            rdoPolarity = int.Parse(sval);
                        }
                        else if (skey.Equals("TraceRange"))
                        {
                            rdoTraceMode = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("Min"))
                        {
                            txtScaleMin = sval;
                        }
                        else if (skey.Equals("Max"))
                        {
                            txtScaleMax = sval;
                        }
                        else if (skey.Equals("ColourTable"))
                        {
                            cmbCTable = int.Parse(sval);
                        }
                        else if (skey.Equals("BlankWaterColumn"))
                        {
                            chkBlankWaterColumn = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("OffsetData"))
                        {
                            txtDataOffset = int.Parse(sval);
                        }
                        else if (skey.Equals("EnableTVG"))
                        {
                            chkTVG = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("TVGMode"))
                        {
                            rdoTVG = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("TVGSlope"))
                        {
                            nudTVGExp = decimal.Parse(sval);
                        }
                        else if (skey.Equals("TVGGain"))
                        {
                            nudTVGGain = decimal.Parse(sval);
                        }
                        else if (skey.Equals("UserTVGx"))
                        {
                            // Comma-separated integers, e.g. "0,50,100" gives {0, 50, 100}; one
                            // bad number throws and ends the read via the catch below.
                            userTVGx = (from n in sval.Split(',') select Convert.ToInt32(n)).ToArray();
                        }
                        else if (skey.Equals("UserTVGy"))
                        {
                            userTVGy = (from n in sval.Split(',') select Convert.ToInt32(n)).ToArray();
                        }
                        else if (skey.Equals("BandpassEnable"))
                        {
                            chkBandPass = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("BandPassLow"))
                        {
                            txtLow = sval;
                        }
                        else if (skey.Equals("BandPassHigh"))
                        {
                            txtHigh = sval;
                        }
                        else if (skey.Equals("BandPassSharpness"))
                        {
                            nudSharpness = decimal.Parse(sval);
                        }
                        else if (skey.Equals("ManuallyPickSeabed"))
                        {
                            chkPickBottom = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("SwellCorrect"))
                        {
                            chkSwellCorrect = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("SmoothingWidth"))
                        {
                            txtSmoothWidth = int.Parse(sval);
                        }
                        else if (skey.Equals("SeabedMethod"))
                        {
                            cmbSeabedMethod = int.Parse(sval);
                        }
                        else if (skey.Equals("MedianFilterSeabed"))
                        {
                            chkMedianSeabed = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("RemoveOutliers"))
                        {
                            chkFilterSeabed = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("UseUnfiltered"))
                        {
                            chkSeabedUseRaw = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("BangPulseDuration"))
                        {
                            txtBangDuration = int.Parse(sval);
                        }
                        else if (skey.Equals("SeabedThreshold"))
                        {
                            txtSeabedThreshold = sval;
                        }
                        else if (skey.Equals("IgnoreLines"))
                        {
                            txtIgnoreNLines = int.Parse(sval);
                        }
                        else if (skey.Equals("SVUseFile"))
                        {
                            chkSVPFile = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("SVFilename"))
                        {
                            // Resolved against the project directory if stored as a relative path.
                            txtSVPFile = ConvertFromRelOrAbsToAbs(sval);
                        }
                        else if (skey.Equals("TideUseFile"))
                        {
                            chkTideFile = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ViewTracks"))
                        {
                            chkViewTracks = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ReflectorSize"))
                        {
                            nudVTReflectorSize = decimal.Parse(sval);
                        }
                        else if (skey.Equals("ShowTargets"))
                        {
                            chkShowTargets = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("TargetSize"))
                        {
                            nudVTTargetSize = decimal.Parse(sval);
                        }
                        else if (skey.Equals("VTMin"))
                        {
                            txtVTScaleMin = sval;
                        }
                        else if (skey.Equals("VTMax"))
                        {
                            txtVTScaleMax = sval;
                        }
                        else if (skey.Equals("ShowReflectorNum"))
                        {
                            cmbShowReflector = int.Parse(sval);
                        }
                        else if (skey.Equals("Depth"))
                        {
                            rdoShowDepth = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("LockValues"))
                        {
                            chkVTLock = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("ForceZero"))
                        {
                            chkVTForceZero = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("LaybackCorrection"))
                        {
                            chkLayback = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("LaybackDepth"))
                        {
                            txtLaybackDepth = sval;
                        }
                        else if (skey.Equals("LaybackLength"))
                        {
                            txtLaybackLength = sval;
                        }
                        else if (skey.Equals("LaybackOffset"))
                        {
                            txtLaybackOffset = sval;
                        }
                        else if (skey.Equals("ShowFence"))
                        {
                            chkShowFence = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("FenceBackground"))
                        {
                            btnFenceColour = Color.FromArgb(int.Parse(sval));
                        }
                        else if (skey.Equals("FenceReflectorThickness"))
                        {
                            nudFenceThickness = decimal.Parse(sval);
                        }
                        else if (skey.Equals("FenceConstantAlpha"))
                        {
                            rdoFenceAlphaFixed = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("FenceAlpha"))
                        {
                            nudFenceAlpha = decimal.Parse(sval);
                        }
                        else if (skey.Equals("FenceWaterTransparent"))
                        {
                            chkFenceWaterTransparent = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("FenceAxes"))
                        {
                            chkFenceAxes = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("BorderDisplay"))
                        {
                            chkBorderDisplay = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("BorderEDT"))
                        {
                            chkBorderEDT = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("BorderXYZ"))
                        {
                            chkBorderXYZ = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        else if (skey.Equals("BorderFence"))
                        {
                            chkBorderFence = sval.Equals("true", StringComparison.OrdinalIgnoreCase);
                        }
                        // Last viewed values
                        else if (skey.Equals("CurrentReflector"))
                        {
                            cmbReflector = int.Parse(sval);
                        }
                        // Last viewed files
                        else if (skey.Equals("ProjectFile"))
                        {
                            // The project and SEG-Y file paths go through the same
                            // relative-to-absolute conversion as the profile path.
                            xmlFile = ConvertFromRelOrAbsToAbs(sval);
                        }
                        else if (skey.Equals("SEGYFile"))
                        {
                            SEGYFile = ConvertFromRelOrAbsToAbs(sval);
                        }
                        // Last window size/state
                        else if (skey.Equals("main_state"))
                        {
                            // The stored value is an enum name such as Maximized, as written by
                            // WriteToFile; an unknown name throws and ends the read.
                            main_state = (FormWindowState)Enum.Parse(typeof(FormWindowState), sval);
                        }
                        else if (skey.Equals("main_location"))
                        {
                            // Location and size values are "a,b" pairs; a missing second part
                            // throws an index error that the catch below handles.
                            string[] pair = sval.Split(',');
                            main_location = new Point(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("main_size"))
                        {
                            string[] pair = sval.Split(',');
                            main_size = new Size(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("settings_state"))
                        {
                            settings_state = (FormWindowState)Enum.Parse(typeof(FormWindowState), sval);
                        }
                        else if (skey.Equals("settings_location"))
                        {
                            string[] pair = sval.Split(',');
                            settings_location = new Point(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("settings_size"))
                        {
                            string[] pair = sval.Split(',');
                            settings_size = new Size(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("tracks_state"))
                        {
                            tracks_state = (FormWindowState)Enum.Parse(typeof(FormWindowState), sval);
                        }
                        else if (skey.Equals("tracks_location"))
                        {
                            string[] pair = sval.Split(',');
                            tracks_location = new Point(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("tracks_size"))
                        {
                            string[] pair = sval.Split(',');
                            tracks_size = new Size(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("fence_state"))
                        {
                            fence_state = (FormWindowState)Enum.Parse(typeof(FormWindowState), sval);
                        }
                        else if (skey.Equals("fence_location"))
                        {
                            string[] pair = sval.Split(',');
                            fence_location = new Point(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                        else if (skey.Equals("fence_size"))
                        {
                            string[] pair = sval.Split(',');
                            fence_size = new Size(int.Parse(pair[0]), int.Parse(pair[1]));
                        }
                    }
                }
            }
            catch
            {
                // Any parse error stops the loop at the bad line; fields read before it keep their
                // new values and later lines are not applied, and the user sees an error box.
                Defines.MessageBox_Top(Defines.msg["IDS_CONFIGREADERR"], Defines.msg["IDS_CONFIGREADERRTITLE"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Closed after the try and catch, so the streams are closed both after a clean read
            // and after a caught error.
            sr.Close();
            fin.Close();

            // If one of them is missing, discard both
            if (userTVGx == null)
            {
                userTVGy = null;
            }
            if (userTVGy == null)
            {
                userTVGx = null;
            }

            // Past the checks above, both arrays exist; the longer one is cut to the shorter. For
            // example 5 x values and 3 y values leave 3 pairs.
            if (userTVGx != null)
            {
                int minpoints = Math.Min(userTVGx.Length, userTVGy.Length);
                // A zero-length array on either side drops the whole curve.
                if (minpoints == 0)
                {
                    userTVGx = null;
                    userTVGy = null;
                }
                else
                {
                    if (userTVGx.Length > minpoints)
                    {
                        Array.Resize(ref userTVGx, minpoints);
                    }
                    if (userTVGy.Length > minpoints)
                    {
                        Array.Resize(ref userTVGy, minpoints);
                    }
                }
            }

            // Trims all three isopach lists to the shortest. With 3 Start lines, 2 End lines and 2
            // Colour lines, items is 2 and the third start index is removed.
            items = Math.Min(cmbIsopachPolygonFrom.Count, Math.Min(cmbIsopachPolygonTo.Count, lblIsopachPolygonCol.Count));
            if (cmbIsopachPolygonFrom.Count != items)
            {
                cmbIsopachPolygonFrom.RemoveRange(items, cmbIsopachPolygonFrom.Count - items);
            }
            if (cmbIsopachPolygonTo.Count != items)
            {
                cmbIsopachPolygonTo.RemoveRange(items, cmbIsopachPolygonTo.Count - items);
            }
            if (lblIsopachPolygonCol.Count != items)
            {
                lblIsopachPolygonCol.RemoveRange(items, lblIsopachPolygonCol.Count - items);
            }
        }

        /// <summary>
        /// Reverses ConvertFromRelOrAbsToAbs for writing: a rooted path that begins with the
        /// project path, and is longer than it, loses that prefix; anything else is returned
        /// unchanged.
        /// </summary>
        public string ConvertFromAbsToRelOrAbsPath(string file)
        {
            // For example "C:\Proj\data\a.sgy" with project path "C:\Proj" passes all three tests;
            // a relative or empty path fails the first and is returned as is.
            if (Path.IsPathRooted(file) && projectPath.Length < file.Length && (projectPath.CompareTo(file.Substring(0, projectPath.Length)) == 0))
            {
                // Trim strips separators from both ends, so the "\data\a.sgy" left after removing
                // the prefix becomes "data\a.sgy".
                return file.Substring(projectPath.Length).Trim('/', '\\');
            }
            return file;
        }

        /// <summary>
        /// Writes every setting as a key=value line, using the same keys ReadFromFile recognises,
        /// so the two must be changed together.
        /// </summary>
        public void WriteToFile(string fname)
        {
            // Same naming rule as ReadFromFile: empty means the current default, otherwise the
            // name becomes the new default.
            if (fname.Length == 0)
            {
                fname = defFileName;
            }
            else
            {
                defFileName = fname;
            }
            FileStream fout = null;
            // FileMode.Create replaces any existing file, so every write holds the full set of
            // settings.
            fout = new FileStream(fname, FileMode.Create, FileAccess.Write);
            StreamWriter sw = null;
            sw = new StreamWriter(fout);
            // Booleans are formatted as "True" or "False", which ReadFromFile's case-insensitive
            // comparison accepts.
            sw.WriteLine("FitTraceToWindowHeight={0}", rdoTraceStretch);
            // Decimals are formatted with the writer's format provider, which defaults to the
            // current culture, so the separator depends on the machine's regional settings.
            sw.WriteLine("ReflectorLineThickness={0}", nudLineThickness);
            sw.WriteLine("MainShowTargets={0}", chkEventMarkers);
            sw.WriteLine("MainTargetSize={0}", nudTargetSize);
            sw.WriteLine("MainReflectorSize={0}", nudReflectorSize);
            sw.WriteLine("TargetEditingMode={0}", chkTargetMode);
            sw.WriteLine("ShowRangeMarkers={0}", chkRangeMarkers);
            sw.WriteLine("Spacing={0}", txtRangeSpacing);
            sw.WriteLine("Units={0}", cmbUnits);
            sw.WriteLine("ZoomInX={0}", chkZoomX);
            sw.WriteLine("ZoomInY={0}", chkZoomY);
            sw.WriteLine("ZoomToFit={0}", chkZoomToFitX);
            sw.WriteLine("ZoomToFitY={0}", chkZoomToFitY);
            sw.WriteLine("ZoomX={0}", nudZoomX);
            sw.WriteLine("ZoomY={0}", nudZoomY);
            sw.WriteLine("ShowSeabed={0}", chkShowSeabed);
            sw.WriteLine("ShowSwellCorrection={0}", chkShowSC);
            sw.WriteLine("IgnoreDelay={0}", chkNoDelay);
            sw.WriteLine("AnnotationTool={0}", chkAnnotate);
            sw.WriteLine("IsopachPolygon={0}", chkIsopachPolygon);
            // Writes one Start, End and Colour line per polygon; the loop bound comes from the
            // from-list and indexes the other two, so all three must have the same count.
            for (int i = 0; i < cmbIsopachPolygonFrom.Count; i++)
            {
                sw.WriteLine("IsopachPolygonStart={0}", cmbIsopachPolygonFrom[i]);
                sw.WriteLine("IsopachPolygonEnd={0}", cmbIsopachPolygonTo[i]);
                // ToArgb keeps the alpha byte, so per-polygon transparency survives a save and
                // reload.
                sw.WriteLine("IsopachPolygonColour={0}", lblIsopachPolygonCol[i].ToArgb());
            }
            sw.WriteLine("Polarity={0}", rdoPolarity);
            sw.WriteLine("TraceRange={0}", rdoTraceMode);
            sw.WriteLine("Min={0}", txtScaleMin);
            sw.WriteLine("Max={0}", txtScaleMax);
            sw.WriteLine("ColourTable={0}", cmbCTable);
            sw.WriteLine("BlankWaterColumn={0}", chkBlankWaterColumn);
            sw.WriteLine("OffsetData={0}", txtDataOffset);
            sw.WriteLine("EnableTVG={0}", chkTVG);
            sw.WriteLine("TVGMode={0}", rdoTVG);
            sw.WriteLine("TVGSlope={0}", nudTVGExp);
            sw.WriteLine("TVGGain={0}", nudTVGGain);
            // A missing curve is written as no line at all, which ReadFromFile leaves as null.
            if (userTVGx != null)
            {
                sw.WriteLine("UserTVGx=" + string.Join(",", userTVGx));
            }
            if (userTVGy != null)
            {
                sw.WriteLine("UserTVGy=" + string.Join(",", userTVGy));
            }
            sw.WriteLine("BandpassEnable={0}", chkBandPass);
            sw.WriteLine("BandPassLow={0}", txtLow);
            sw.WriteLine("BandPassHigh={0}", txtHigh);
            sw.WriteLine("BandPassSharpness={0}", nudSharpness);
            sw.WriteLine("ManuallyPickSeabed={0}", chkPickBottom);
            sw.WriteLine("SwellCorrect={0}", chkSwellCorrect);
            sw.WriteLine("SmoothingWidth={0}", txtSmoothWidth);
            sw.WriteLine("SeabedMethod={0}", cmbSeabedMethod);
            sw.WriteLine("MedianFilterSeabed={0}", chkMedianSeabed);
            sw.WriteLine("RemoveOutliers={0}", chkFilterSeabed);
            sw.WriteLine("UseUnfiltered={0}", chkSeabedUseRaw);
            sw.WriteLine("BangPulseDuration={0}", txtBangDuration);
            sw.WriteLine("SeabedThreshold={0}", txtSeabedThreshold);
            sw.WriteLine("IgnoreLines={0}", txtIgnoreNLines);
            sw.WriteLine("SVUseFile={0}", chkSVPFile);
            // Stored relative to the project directory when possible so that the project folder
            // can be moved with its files.
            sw.WriteLine("SVFilename={0}", ConvertFromAbsToRelOrAbsPath(txtSVPFile));
            sw.WriteLine("TideUseFile={0}", chkTideFile);
            sw.WriteLine("ViewTracks={0}", chkViewTracks);
            sw.WriteLine("ReflectorSize={0}", nudVTReflectorSize);
            sw.WriteLine("ShowTargets={0}", chkShowTargets);
            sw.WriteLine("TargetSize={0}", nudVTTargetSize);
            sw.WriteLine("VTMin={0}", txtVTScaleMin);
            sw.WriteLine("VTMax={0}", txtVTScaleMax);
            sw.WriteLine("ShowReflectorNum={0}", cmbShowReflector);
            sw.WriteLine("Depth={0}", rdoShowDepth);
            sw.WriteLine("LockValues={0}", chkVTLock);
            sw.WriteLine("ForceZero={0}", chkVTForceZero);
            sw.WriteLine("LaybackCorrection={0}", chkLayback);
            sw.WriteLine("LaybackDepth={0}", txtLaybackDepth);
            sw.WriteLine("LaybackLength={0}", txtLaybackLength);
            sw.WriteLine("LaybackOffset={0}", txtLaybackOffset);
            sw.WriteLine("ShowFence={0}", chkShowFence);
            // Stored as a signed ARGB int like the isopach colours.
            sw.WriteLine("FenceBackground={0}", btnFenceColour.ToArgb());
            sw.WriteLine("FenceReflectorThickness={0}", nudFenceThickness);
            sw.WriteLine("FenceConstantAlpha={0}", rdoFenceAlphaFixed);
            sw.WriteLine("FenceAlpha={0}", nudFenceAlpha);
            sw.WriteLine("FenceWaterTransparent={0}", chkFenceWaterTransparent);
            sw.WriteLine("FenceAxes={0}", chkFenceAxes);
            // Last viewed values
            sw.WriteLine("CurrentReflector={0}", cmbReflector);
            sw.WriteLine("BorderDisplay={0}", chkBorderDisplay);
            sw.WriteLine("BorderEDT={0}", chkBorderEDT);
            sw.WriteLine("BorderXYZ={0}", chkBorderXYZ);
            sw.WriteLine("BorderFence={0}", chkBorderFence);
            // Last viewed files
            sw.WriteLine("ProjectFile={0}", ConvertFromAbsToRelOrAbsPath(xmlFile));
            // Same relative-path handling as the project file.
            sw.WriteLine("SEGYFile={0}", ConvertFromAbsToRelOrAbsPath(SEGYFile));
            // Last window size/state
            sw.WriteLine("main_state={0}", main_state);
            // Points and sizes are written as "a,b", the form the reader splits on a comma.
            sw.WriteLine("main_location={0},{1}", main_location.X, main_location.Y);
            sw.WriteLine("main_size={0},{1}", main_size.Width, main_size.Height);
            sw.WriteLine("settings_state={0}", settings_state);
            sw.WriteLine("settings_location={0},{1}", settings_location.X, settings_location.Y);
            sw.WriteLine("settings_size={0},{1}", settings_size.Width, settings_size.Height);
            sw.WriteLine("tracks_state={0}", tracks_state);
            sw.WriteLine("tracks_location={0},{1}", tracks_location.X, tracks_location.Y);
            sw.WriteLine("tracks_size={0},{1}", tracks_size.Width, tracks_size.Height);
            sw.WriteLine("fence_state={0}", fence_state);
            sw.WriteLine("fence_location={0},{1}", fence_location.X, fence_location.Y);
            sw.WriteLine("fence_size={0},{1}", fence_size.Width, fence_size.Height);

            // close the output stream
            sw.Close();
            // Closing the writer flushes buffered lines; without it the file could be left
            // incomplete.
            fout.Close();
        }

        /// <summary>
        /// Copies the stored settings into the controls and windows. Some values are checked
        /// against a range first and skipped when outside it; others are assigned directly, and a
        /// NumericUpDown or ComboBox throws if the value is outside its limits. Also rebuilds the
        /// user TVG curve and returns it through TVGline.
        /// </summary>
        public void Load(frmMain main_form, frmSettings frmSet, frmTracks tracks_form, frmFence fence_form, out Line TVGline)
        {
            // The two radio buttons share a group, so checking one clears the other.
            if (rdoTraceStretch == true)
            {
                frmSet.rdoTraceStretch.Checked = true;
            }
            else
            {
                frmSet.rdoAlignTrace.Checked = true;
            }

            // Thickness is applied only when strictly between 0 and 6; other stored values leave
            // the control as it was.
            if ((nudLineThickness > 0) && (nudLineThickness < 6))
                frmSet.nudLineThickness.Value = nudLineThickness;
            frmSet.chkEventMarkers.Checked = chkEventMarkers;

            frmSet.chkIsopachPolygon.Checked = chkIsopachPolygon;
            // Entry 0 of each isopach list feeds the fixed controls; each list is tested on its
            // own count, though after ReadFromFile they are equal.
            if (cmbIsopachPolygonFrom.Count > 0)
            {
                frmSet.cmbIsopachPolygonFrom.SelectedIndex = cmbIsopachPolygonFrom[0];
            }
            if (cmbIsopachPolygonTo.Count > 0)
            {
                frmSet.cmbIsopachPolygonTo.SelectedIndex = cmbIsopachPolygonTo[0];
            }
            if (lblIsopachPolygonCol.Count > 0)
            {
                frmSet.lblIsopachPolygonCol.BackColor = lblIsopachPolygonCol[0];
            }
            if (lblIsopachPolygonCol.Count > 0)
            {
                // The control shows transparency in percent, derived from alpha as 100 minus
                // alpha/2.55, rounded. Alpha 255 gives 0, alpha 128 gives 100 - round(50.2) = 50,
                // alpha 0 gives 100.
                frmSet.nudIsopachPolygonAlpha.Value = 100 - (int)Math.Round((double)lblIsopachPolygonCol[0].A / 2.55);
            }
            // Number of dynamic isopach rows to add or remove so that there is one per stored
            // entry after the first. With 4 entries and 1 existing row it is (4 - 1) - 1 = 2, so
            // two rows are added.
            int extra_controls = (cmbIsopachPolygonFrom.Count - 1) - frmSet.isopach_controls.Count;

            if (extra_controls > 0)
            {
                frmSet.AddIsopachControls(extra_controls);
            }
            else if (extra_controls < 0)
            {
                frmSet.DeleteIsopachControls(-extra_controls);
            }
            // Entry i goes to dynamic row i - 1, because entry 0 is already on the fixed controls.
            for (int i = 1; i < cmbIsopachPolygonFrom.Count; i++)
            {
                frmSet.isopach_controls[i - 1].from.SelectedIndex = cmbIsopachPolygonFrom[i];
                frmSet.isopach_controls[i - 1].to.SelectedIndex = cmbIsopachPolygonTo[i];
                frmSet.isopach_controls[i - 1].colour.BackColor = lblIsopachPolygonCol[i];
                frmSet.isopach_controls[i - 1].transparency_value.Value = 100 - (int)Math.Round(lblIsopachPolygonCol[i].A / 2.55);
            }

            frmSet.chkRangeMarkers.Checked = chkRangeMarkers;

            frmSet.nudTargetSize.Value = nudTargetSize;
            frmSet.nudReflectorSize.Value = nudReflectorSize;
            frmSet.txtRangeSpacing.Text = txtRangeSpacing.ToString();

            // Only the meters and nanoseconds entries are applied; any other stored index keeps
            // the combo's current selection.
            if ((cmbUnits == (int)Defines.units.meters) || (cmbUnits == (int)Defines.units.nanoseconds))
                frmSet.cmbUnits.SelectedIndex = cmbUnits;

            frmSet.chkZoomX.Checked = chkZoomX;
            frmSet.chkZoomY.Checked = chkZoomY;

            // Zoom values are applied only inside the ranges checked here, 0.1 to 4 for X and 0.01
            // to 4 for Y.
            if ((nudZoomX >= 0.1m) && (nudZoomX <= 4))
                frmSet.nudZoomX.Value = nudZoomX;
            if ((nudZoomY >= 0.01m) && (nudZoomY <= 4))
                frmSet.nudZoomY.Value = nudZoomY;

            frmSet.chkZoomToFitX.Checked = chkZoomToFitX;
            frmSet.chkZoomToFitY.Checked = chkZoomToFitY;

            frmSet.chkShowSeabed.Checked = chkShowSeabed;

            frmSet.chkShowSC.Checked = chkShowSC;
            frmSet.chkNoDelay.Checked = chkNoDelay;

            // Maps the stored polarity number back to one of three radio buttons.
            if (rdoPolarity == (int)rdoPolarityState.Clip)
            {
                frmSet.rdoPolarityClip.Checked = true;
            }
            else if (rdoPolarity == (int)rdoPolarityState.Rect)
            {
                frmSet.rdoPolarityRectified.Checked = true;
            }
            else
            {
                frmSet.rdoPolarityNormal.Checked = true;
            }

            if (rdoTraceMode == true)
            {
                frmSet.rdoTraceNormal.Checked = true;
            }
            else
            {
                frmSet.rdoTraceScaled.Checked = true;
            }

            frmSet.txtScaleMin.Text = txtScaleMin;
            frmSet.txtScaleMax.Text = txtScaleMax;

            frmSet.chkBlankWaterColumn.Checked = chkBlankWaterColumn;
            frmSet.txtDataOffset.Text = txtDataOffset.ToString();
            // Assigned without a range check; an index outside the combo's items throws.
            frmSet.cmbCTable.SelectedIndex = cmbCTable;
            frmSet.chkTVG.Checked = chkTVG;
            if (rdoTVG == true)
            {
                frmSet.rdoTVGExponential.Checked = true;
            }
            else
            {
                frmSet.rdoTVGUser.Checked = true;
            }
            // Starts as null so callers get null when no curve was saved.
            TVGline = null;
            if ((userTVGx != null) && (userTVGx.Length > 0))
            {
                // The first pair starts the line and the rest are appended in order; y is indexed
                // with x's index, which holds because ReadFromFile leaves both arrays the same
                // length.
                TVGline = new Line(userTVGx[0], userTVGy[0]);
                for (int i = 1; i < userTVGx.Length; i++)
                {
                    TVGline.AddPoint(userTVGx[i], userTVGy[i]);
                }
            }
            // Assigned directly; a value outside the control's Minimum and Maximum throws.
            frmSet.nudTVGExp.Value = nudTVGExp;
            frmSet.nudTVGGain.Value = nudTVGGain;

            frmSet.chkBandPass.Checked = chkBandPass;
            frmSet.txtLow.Text = txtLow;
            frmSet.txtHigh.Text = txtHigh;
            frmSet.nudSharpness.Value = nudSharpness;

            frmSet.chkSwellCorrect.Checked = chkSwellCorrect;
            frmSet.txtSmoothWidth.Text = txtSmoothWidth.ToString();

            frmSet.cmbSeabedMethod.SelectedIndex = cmbSeabedMethod;
            frmSet.chkMedianSeabed.Checked = chkMedianSeabed;

            frmSet.chkFilterSeabed.Checked = chkFilterSeabed;

            frmSet.chkSeabedUseRaw.Checked = chkSeabedUseRaw;

            frmSet.txtBangDuration.Text = txtBangDuration.ToString();

            frmSet.txtSeabedThreshold.Text = txtSeabedThreshold;
            frmSet.txtIgnoreNLines.Text = txtIgnoreNLines.ToString();

            frmSet.txtSVPFile.Text = txtSVPFile;
            // An empty profile path forces profile use off before it reaches both the checkbox and
            // the main form, whatever the file said.
            if (txtSVPFile.Length == 0)
            {
                chkSVPFile = false;
            }
            frmSet.chkSVPFile.Checked = chkSVPFile;
            // The main form's profile and tide objects are updated here as well as the checkboxes.
            main_form.svp.useSVProfile = chkSVPFile;

            frmSet.chkTideFile.Checked = chkTideFile;
            main_form.tide.active = chkTideFile;

            frmSet.chkViewTracks.Checked = chkViewTracks;
            frmSet.nudVTReflectorSize.Value = nudVTReflectorSize;
            frmSet.chkShowTargets.Checked = chkShowTargets;
            frmSet.nudVTTargetSize.Value = nudVTTargetSize;
            frmSet.txtVTScaleMin.Text = txtVTScaleMin;
            frmSet.txtVTScaleMax.Text = txtVTScaleMax;
            // Assigned without a range check, like the colour-table combo.
            frmSet.cmbShowReflector.SelectedIndex = cmbShowReflector;
            if (rdoShowDepth == true)
            {
                frmSet.rdoShowDepth.Checked = true;
            }
            else
            {
                frmSet.rdoIsopach.Checked = true;
            }
            frmSet.chkVTLock.Checked = chkVTLock;
            frmSet.chkVTForceZero.Checked = chkVTForceZero;
            frmSet.chkLayback.Checked = chkLayback;
            frmSet.txtLaybackDepth.Text = txtLaybackDepth;
            frmSet.txtLaybackLength.Text = txtLaybackLength;
            frmSet.txtLaybackOffset.Text = txtLaybackOffset;

            frmSet.btnFenceColour.BackColor = btnFenceColour;
            frmSet.nudFenceThickness.Value = nudFenceThickness;
            if (rdoFenceAlphaFixed == true)
            {
                frmSet.rdoFenceAlphaFixed.Checked = true;
            }
            else
            {
                frmSet.rdoFenceAlphaVariable.Checked = true;
            }
            frmSet.nudFenceAlpha.Value = nudFenceAlpha;
            frmSet.chkFenceWaterTransparent.Checked = chkFenceWaterTransparent;
            frmSet.chkFenceAxes.Checked = chkFenceAxes;

            frmSet.chkBorderDisplay.Checked = chkBorderDisplay;
            frmSet.chkBorderEDT.Checked = chkBorderEDT;
            frmSet.chkBorderXYZ.Checked = chkBorderXYZ;
            frmSet.chkBorderFence.Checked = chkBorderFence;

            // Last window size/state
            main_form.WindowState = main_state;
            // State, then location, then size; a saved size is applied only when both dimensions
            // are positive, so the -1,-1 default leaves the window's own size.
            main_form.Location = main_location;
            if ((main_size.Height > 0) && (main_size.Width > 0))
                main_form.Size = main_size;
            frmSet.WindowState = settings_state;
            frmSet.Location = settings_location;
            if ((settings_size.Height > 0) && (settings_size.Width > 0))
                frmSet.Size = settings_size;
            tracks_form.WindowState = tracks_state;
            tracks_form.Location = tracks_location;
            if ((tracks_size.Height > 0) && (tracks_size.Width > 0))
                tracks_form.Size = tracks_size;
            fence_form.WindowState = fence_state;
            fence_form.Location = fence_location;
            if ((fence_size.Height > 0) && (fence_size.Width > 0))
                fence_form.Size = fence_size;
        }

        /// <summary>
        /// Copies every control value back into the fields without comparing. Text boxes holding
        /// numbers keep the old field value when the text does not parse. Nothing is written to
        /// disk here; saving takes a separate WriteToFile call.
        /// </summary>
        public void Update(frmMain main_form, frmSettings frmSet, frmTracks tracks_form, frmFence fence_form, Line TVGline)
        {
            // Only the stretch button is read; false means the align button was selected.
            rdoTraceStretch = frmSet.rdoTraceStretch.Checked;
            nudLineThickness = frmSet.nudLineThickness.Value;
            chkEventMarkers = frmSet.chkEventMarkers.Checked;
            chkTargetMode = frmSet.chkTargetMode.Checked;
            chkAnnotate = frmSet.chkAnnotate.Checked;

            chkIsopachPolygon = frmSet.chkIsopachPolygon.Checked;
            // Slot 0 mirrors the fixed isopach controls; it is overwritten when it exists and
            // appended when the lists are empty. The overwrite indexes the to-list and colour list
            // too, so they must be at least as long as the from-list.
            if (cmbIsopachPolygonFrom.Count > 0)
            {
                cmbIsopachPolygonFrom[0] = frmSet.cmbIsopachPolygonFrom.SelectedIndex;
                cmbIsopachPolygonTo[0] = frmSet.cmbIsopachPolygonTo.SelectedIndex;
                lblIsopachPolygonCol[0] = frmSet.lblIsopachPolygonCol.BackColor;
            }
            else
            {
                cmbIsopachPolygonFrom.Add(frmSet.cmbIsopachPolygonFrom.SelectedIndex);
                cmbIsopachPolygonTo.Add(frmSet.cmbIsopachPolygonTo.SelectedIndex);
                lblIsopachPolygonCol.Add(frmSet.lblIsopachPolygonCol.BackColor);
            }
            // Each dynamic row i fills slot i + 1, overwriting where the lists already reach that
            // far and appending otherwise.
            for (int i = 0; i < frmSet.isopach_controls.Count; i++)
            {
                if (cmbIsopachPolygonFrom.Count > i + 1)
                {
                    cmbIsopachPolygonFrom[i + 1] = frmSet.isopach_controls[i].from.SelectedIndex;
                    cmbIsopachPolygonTo[i + 1] = frmSet.isopach_controls[i].to.SelectedIndex;
                    lblIsopachPolygonCol[i + 1] = frmSet.isopach_controls[i].colour.BackColor;
                }
                else
                {
                    cmbIsopachPolygonFrom.Add(frmSet.isopach_controls[i].from.SelectedIndex);
                    cmbIsopachPolygonTo.Add(frmSet.isopach_controls[i].to.SelectedIndex);
                    lblIsopachPolygonCol.Add(frmSet.isopach_controls[i].colour.BackColor);
                }
            }
            // Drops entries beyond the rows on the form. With 4 stored entries and 1 row, 4 - 1 -
            // 1 = 2 entries are removed from index 2, leaving 2.
            if (cmbIsopachPolygonFrom.Count > frmSet.isopach_controls.Count + 1)
            {
                cmbIsopachPolygonFrom.RemoveRange(frmSet.isopach_controls.Count + 1, cmbIsopachPolygonFrom.Count - frmSet.isopach_controls.Count - 1);
            }
            if (cmbIsopachPolygonTo.Count > frmSet.isopach_controls.Count + 1)
            {
                cmbIsopachPolygonTo.RemoveRange(frmSet.isopach_controls.Count + 1, cmbIsopachPolygonTo.Count - frmSet.isopach_controls.Count - 1);
            }
            if (lblIsopachPolygonCol.Count > frmSet.isopach_controls.Count + 1)
            {
                lblIsopachPolygonCol.RemoveRange(frmSet.isopach_controls.Count + 1, lblIsopachPolygonCol.Count - frmSet.isopach_controls.Count - 1);
            }

            chkRangeMarkers = frmSet.chkRangeMarkers.Checked;

            nudTargetSize = frmSet.nudTargetSize.Value;
            nudReflectorSize = frmSet.nudReflectorSize.Value;

            decimal t;
            // Spacing accepts any decimal text here; invalid text keeps the previous spacing.
            if (decimal.TryParse(frmSet.txtRangeSpacing.Text, out t) == true)
                txtRangeSpacing = t;

            cmbUnits = frmSet.cmbUnits.SelectedIndex;

            chkZoomX = frmSet.chkZoomX.Checked;
            chkZoomY = frmSet.chkZoomY.Checked;

            chkZoomToFitX = frmSet.chkZoomToFitX.Checked;
            chkZoomToFitY = frmSet.chkZoomToFitY.Checked;

            nudZoomX = frmSet.nudZoomX.Value;
            nudZoomY = frmSet.nudZoomY.Value;

            chkShowSeabed = frmSet.chkShowSeabed.Checked;

            chkShowSC = frmSet.chkShowSC.Checked;
            chkNoDelay = frmSet.chkNoDelay.Checked;

            // Radio buttons are tested in order and normal polarity is the fallback when neither
            // of the other two is checked.
            if (frmSet.rdoPolarityClip.Checked)
            {
                rdoPolarity = (int)rdoPolarityState.Clip;
            }
            else if (frmSet.rdoPolarityRectified.Checked)
            {
                rdoPolarity = (int)rdoPolarityState.Rect;
            }
            else
            {
                rdoPolarity = (int)rdoPolarityState.Normal;
            }

            // True when the normal trace radio button is checked, false for the scaled one.
            rdoTraceMode = frmSet.rdoTraceNormal.Checked;

            txtScaleMin = frmSet.txtScaleMin.Text;
            txtScaleMax = frmSet.txtScaleMax.Text;

            chkBlankWaterColumn = frmSet.chkBlankWaterColumn.Checked;
            int offset;
            if (int.TryParse(frmSet.txtDataOffset.Text, out offset) == true)
                txtDataOffset = offset;
            cmbCTable = frmSet.cmbCTable.SelectedIndex;
            chkTVG = frmSet.chkTVG.Checked;
            // True unless the user-curve radio button is checked, matching Load's mapping of true
            // to the exponential button.
            rdoTVG = !frmSet.rdoTVGUser.Checked;
            // Copies the X and Y of each node into fresh arrays of equal length, so the pairing
            // rule ReadFromFile keeps also holds here.
            if (TVGline != null)
            {
                userTVGx = new int[TVGline.nodes.Count];
                for (int i = 0; i < TVGline.nodes.Count; i++)
                {
                    userTVGx[i] = TVGline.nodes[i].X;
                }
                userTVGy = new int[TVGline.nodes.Count];
                for (int i = 0; i < TVGline.nodes.Count; i++)
                {
                    userTVGy[i] = TVGline.nodes[i].Y;
                }
            }
            else
            {
                // No curve clears both arrays, and WriteToFile then writes no curve lines.
                userTVGx = null;
                userTVGy = null;
            }
            nudTVGExp = frmSet.nudTVGExp.Value;
            nudTVGGain = frmSet.nudTVGGain.Value;

            chkBandPass = frmSet.chkBandPass.Checked;
            txtLow = frmSet.txtLow.Text;
            txtHigh = frmSet.txtHigh.Text;
            nudSharpness = frmSet.nudSharpness.Value;

            chkPickBottom = frmSet.chkPickBottom.Checked;

            chkSwellCorrect = frmSet.chkSwellCorrect.Checked;
            int mywidth;
            // Whole-number text boxes go through int.TryParse; a failed parse keeps the old value.
            if (int.TryParse(frmSet.txtSmoothWidth.Text, out mywidth) == true)
                txtSmoothWidth = mywidth;

            cmbSeabedMethod = frmSet.cmbSeabedMethod.SelectedIndex;

            chkMedianSeabed = frmSet.chkMedianSeabed.Checked;

            chkFilterSeabed = frmSet.chkFilterSeabed.Checked;

            chkSeabedUseRaw = frmSet.chkSeabedUseRaw.Checked;

            // The same temporary is reused for the next two parses; each value is written only on
            // success.
            if (int.TryParse(frmSet.txtBangDuration.Text, out mywidth) == true)
                txtBangDuration = mywidth;
            txtSeabedThreshold = frmSet.txtSeabedThreshold.Text;

            if (int.TryParse(frmSet.txtIgnoreNLines.Text, out mywidth) == true)
                txtIgnoreNLines = mywidth;

            chkSVPFile = frmSet.chkSVPFile.Checked;
            // Stored as typed; it becomes relative only when written, if it lies under the project
            // directory.
            txtSVPFile = frmSet.txtSVPFile.Text;

            chkTideFile = frmSet.chkTideFile.Checked;

            chkViewTracks = frmSet.chkViewTracks.Checked;
            nudVTReflectorSize = frmSet.nudVTReflectorSize.Value;
            chkShowTargets = frmSet.chkShowTargets.Checked;
            nudVTTargetSize = frmSet.nudVTTargetSize.Value;
            txtVTScaleMin = frmSet.txtVTScaleMin.Text;
            txtVTScaleMax = frmSet.txtVTScaleMax.Text;
            cmbShowReflector = frmSet.cmbShowReflector.SelectedIndex;
            rdoShowDepth = frmSet.rdoShowDepth.Checked;
            chkVTLock = frmSet.chkVTLock.Checked;
            chkVTForceZero = frmSet.chkVTForceZero.Checked;
            chkLayback = frmSet.chkLayback.Checked;
            txtLaybackDepth = frmSet.txtLaybackDepth.Text;
            txtLaybackLength = frmSet.txtLaybackLength.Text;
            txtLaybackOffset = frmSet.txtLaybackOffset.Text;

            chkShowFence = frmSet.chkShowFence.Checked;
            btnFenceColour = frmSet.btnFenceColour.BackColor;
            nudFenceThickness = frmSet.nudFenceThickness.Value;
            rdoFenceAlphaFixed = frmSet.rdoFenceAlphaFixed.Checked;
            nudFenceAlpha = frmSet.nudFenceAlpha.Value;
            chkFenceWaterTransparent = frmSet.chkFenceWaterTransparent.Checked;
            chkFenceAxes = frmSet.chkFenceAxes.Checked;

            chkBorderDisplay = frmSet.chkBorderDisplay.Checked;
            chkBorderEDT = frmSet.chkBorderEDT.Checked;
            chkBorderXYZ = frmSet.chkBorderXYZ.Checked;
            chkBorderFence = frmSet.chkBorderFence.Checked;

            // Last viewed values
            cmbReflector = main_form.cmbReflector.SelectedIndex;
            // Window state, location and size are taken as they are at the moment of the call.
            main_state = main_form.WindowState;
            main_location = main_form.Location;
            main_size = main_form.Size;
            settings_state = frmSet.WindowState;
            settings_location = frmSet.Location;
            settings_size = frmSet.Size;
            tracks_state = tracks_form.WindowState;
            tracks_location = tracks_form.Location;
            tracks_size = tracks_form.Size;
            fence_state = fence_form.WindowState;
            fence_location = fence_form.Location;
            fence_size = fence_form.Size;
        }

        /// <summary>
        /// Does the same copy as Update but compares each value first and sets a flag on any
        /// difference. Also takes the current project and SEG-Y file names. Writes the default file
        /// once at the end only if something changed, so repeated calls with no edits do not touch
        /// the disk.
        /// </summary>
        public void UpdateChanged(frmMain main_form, frmSettings frmSet, frmTracks tracks_form, frmFence fence_form, Line TVGline, string XMLFileName, string segyFileName)
        {
            // Set by any differing value; decides whether the file is written at the end.
            bool changed = false;
            if (rdoTraceStretch != frmSet.rdoTraceStretch.Checked)
            {
                rdoTraceStretch = frmSet.rdoTraceStretch.Checked;
                changed = true;
            }
            if (nudLineThickness != frmSet.nudLineThickness.Value)
            {
                nudLineThickness = frmSet.nudLineThickness.Value;
                changed = true;
            }
            if (chkEventMarkers != frmSet.chkEventMarkers.Checked)
            {
                chkEventMarkers = frmSet.chkEventMarkers.Checked;
                changed = true;
            }
            if (chkTargetMode != frmSet.chkTargetMode.Checked)
            {
                chkTargetMode = frmSet.chkTargetMode.Checked;
                changed = true;
            }
            if (chkAnnotate != frmSet.chkAnnotate.Checked)
            {
                chkAnnotate = frmSet.chkAnnotate.Checked;
                changed = true;
            }

            if (chkIsopachPolygon != frmSet.chkIsopachPolygon.Checked)
            {
                chkIsopachPolygon = frmSet.chkIsopachPolygon.Checked;
                changed = true;
            }
            // Empty lists are seeded with a placeholder so index 0 can be compared; the seed
            // counts as a change, so the first call after a file without isopach entries always
            // saves.
            if (cmbIsopachPolygonFrom.Count == 0)
            {
                cmbIsopachPolygonFrom.Add(-1);
                changed = true;
            }
            if (cmbIsopachPolygonFrom[0] != frmSet.cmbIsopachPolygonFrom.SelectedIndex)
            {
                cmbIsopachPolygonFrom[0] = frmSet.cmbIsopachPolygonFrom.SelectedIndex;
                changed = true;
            }
            if (cmbIsopachPolygonTo.Count == 0)
            {
                cmbIsopachPolygonTo.Add(-1);
                changed = true;
            }
            if (cmbIsopachPolygonTo[0] != frmSet.cmbIsopachPolygonTo.SelectedIndex)
            {
                cmbIsopachPolygonTo[0] = frmSet.cmbIsopachPolygonTo.SelectedIndex;
                changed = true;
            }
            if (lblIsopachPolygonCol.Count == 0)
            {
                // The colour seed is fully transparent black, which is then compared with the
                // fixed colour label like the other slot-0 values.
                lblIsopachPolygonCol.Add(Color.FromArgb(0, 0, 0, 0));
                changed = true;
            }
            if (lblIsopachPolygonCol[0] != frmSet.lblIsopachPolygonCol.BackColor)
            {
                lblIsopachPolygonCol[0] = frmSet.lblIsopachPolygonCol.BackColor;
                changed = true;
            }
            // Same slot mapping as Update: row i compares with slot i + 1, and rows beyond the
            // stored lists are appended and count as a change.
            for (int i = 0; i < frmSet.isopach_controls.Count; i++)
            {
                if (cmbIsopachPolygonFrom.Count > i + 1)
                {
                    if (cmbIsopachPolygonFrom[i + 1] != frmSet.isopach_controls[i].from.SelectedIndex)
                    {
                        cmbIsopachPolygonFrom[i + 1] = frmSet.isopach_controls[i].from.SelectedIndex;
                        changed = true;
                    }
                    if (cmbIsopachPolygonTo[i + 1] != frmSet.isopach_controls[i].to.SelectedIndex)
                    {
                        cmbIsopachPolygonTo[i + 1] = frmSet.isopach_controls[i].to.SelectedIndex;
                        changed = true;
                    }
                    if (lblIsopachPolygonCol[i + 1] != frmSet.isopach_controls[i].colour.BackColor)
                    {
                        lblIsopachPolygonCol[i + 1] = frmSet.isopach_controls[i].colour.BackColor;
                        changed = true;
                    }
                }
                else
                {
                    cmbIsopachPolygonFrom.Add(frmSet.isopach_controls[i].from.SelectedIndex);
                    cmbIsopachPolygonTo.Add(frmSet.isopach_controls[i].to.SelectedIndex);
                    lblIsopachPolygonCol.Add(frmSet.isopach_controls[i].colour.BackColor);
                    changed = true;
                }
            }
            // Trimming surplus entries counts as a change; same arithmetic as in Update.
            if (cmbIsopachPolygonFrom.Count > frmSet.isopach_controls.Count + 1)
            {
                cmbIsopachPolygonFrom.RemoveRange(frmSet.isopach_controls.Count + 1, cmbIsopachPolygonFrom.Count - frmSet.isopach_controls.Count - 1);
                changed = true;
            }
            if (cmbIsopachPolygonTo.Count > frmSet.isopach_controls.Count + 1)
            {
                cmbIsopachPolygonTo.RemoveRange(frmSet.isopach_controls.Count + 1, cmbIsopachPolygonTo.Count - frmSet.isopach_controls.Count - 1);
                changed = true;
            }
            if (lblIsopachPolygonCol.Count > frmSet.isopach_controls.Count + 1)
            {
                lblIsopachPolygonCol.RemoveRange(frmSet.isopach_controls.Count + 1, lblIsopachPolygonCol.Count - frmSet.isopach_controls.Count - 1);
                changed = true;
            }

            if (chkRangeMarkers != frmSet.chkRangeMarkers.Checked)
            {
                chkRangeMarkers = frmSet.chkRangeMarkers.Checked;
                changed = true;
            }
            if (nudTargetSize != frmSet.nudTargetSize.Value)
            {
                nudTargetSize = frmSet.nudTargetSize.Value;
                changed = true;
            }
            if (nudReflectorSize != frmSet.nudReflectorSize.Value)
            {
                nudReflectorSize = frmSet.nudReflectorSize.Value;
                changed = true;
            }
            int value;
            // This text is parsed as a whole number and compared with the decimal field through
            // implicit conversion; text that does not parse leaves the field as it is.
            if (int.TryParse(frmSet.txtRangeSpacing.Text, out value) == true)
                if (value != txtRangeSpacing)
                {
                    txtRangeSpacing = value;
                    changed = true;
                }
            if (cmbUnits != frmSet.cmbUnits.SelectedIndex)
            {
                cmbUnits = frmSet.cmbUnits.SelectedIndex;
                changed = true;
            }
            if (chkZoomX != frmSet.chkZoomX.Checked)
            {
                chkZoomX = frmSet.chkZoomX.Checked;
                changed = true;
            }
            if (chkZoomY != frmSet.chkZoomY.Checked)
            {
                chkZoomY = frmSet.chkZoomY.Checked;
                changed = true;
            }
            if (chkZoomToFitX != frmSet.chkZoomToFitX.Checked)
            {
                chkZoomToFitX = frmSet.chkZoomToFitX.Checked;
                changed = true;
            }
            if (chkZoomToFitY != frmSet.chkZoomToFitY.Checked)
            {
                chkZoomToFitY = frmSet.chkZoomToFitY.Checked;
                changed = true;
            }
            if (nudZoomX != frmSet.nudZoomX.Value)
            {
                nudZoomX = frmSet.nudZoomX.Value;
                changed = true;
            }
            if (nudZoomY != frmSet.nudZoomY.Value)
            {
                nudZoomY = frmSet.nudZoomY.Value;
                changed = true;
            }
            if (chkShowSeabed != frmSet.chkShowSeabed.Checked)
            {
                chkShowSeabed = frmSet.chkShowSeabed.Checked;
                changed = true;
            }
            if (chkShowSC != frmSet.chkShowSC.Checked)
            {
                chkShowSC = frmSet.chkShowSC.Checked;
                changed = true;
            }
            if (chkNoDelay != frmSet.chkNoDelay.Checked)
            {
                chkNoDelay = frmSet.chkNoDelay.Checked;
                changed = true;
            }
            // Polarity is worked out from the radio buttons into a temporary first, so it can be
            // compared before it is stored.
            int polarity;
            if (frmSet.rdoPolarityClip.Checked)
            {
                polarity = (int)rdoPolarityState.Clip;
            }
            else if (frmSet.rdoPolarityRectified.Checked)
            {
                polarity = (int)rdoPolarityState.Rect;
            }
            else
            {
                polarity = (int)rdoPolarityState.Normal;
            }
            if (rdoPolarity != polarity)
            {
                rdoPolarity = polarity;
                changed = true;
            }
            if (rdoTraceMode != frmSet.rdoTraceNormal.Checked)
            {
                rdoTraceMode = frmSet.rdoTraceNormal.Checked;
                changed = true;
            }
            if (!txtScaleMin.Equals(frmSet.txtScaleMin.Text))
            {
                txtScaleMin = frmSet.txtScaleMin.Text;
                changed = true;
            }
            if (!txtScaleMax.Equals(frmSet.txtScaleMax.Text))
            {
                txtScaleMax = frmSet.txtScaleMax.Text;
                changed = true;
            }
            if (chkBlankWaterColumn != frmSet.chkBlankWaterColumn.Checked)
            {
                chkBlankWaterColumn = frmSet.chkBlankWaterColumn.Checked;
                changed = true;
            }
            if (int.TryParse(frmSet.txtDataOffset.Text, out value) == true)
                if (txtDataOffset != value)
                {
                    txtDataOffset = value;
                    changed = true;
                }
            if (cmbCTable != frmSet.cmbCTable.SelectedIndex)
            {
                cmbCTable = frmSet.cmbCTable.SelectedIndex;
                changed = true;
            }
            if (chkTVG != frmSet.chkTVG.Checked)
            {
                chkTVG = frmSet.chkTVG.Checked;
                changed = true;
            }
            // Compared in the same inverted sense as Update assigns it.
            if (rdoTVG != !frmSet.rdoTVGUser.Checked)
            {
                rdoTVG = !frmSet.rdoTVGUser.Checked;
                changed = true;
            }
            // Tracks whether the curve differs: a curve now present where none was stored, a
            // different node count, or any node whose X or Y differs.
            bool tvg_changed = false;
            if (TVGline != null)
            {
                if (userTVGx == null)
                {
                    tvg_changed = true;
                }
                else if (userTVGx.Length != TVGline.nodes.Count)
                {
                    tvg_changed = true;
                }
                else
                {
                    for (int i = 0; i < TVGline.nodes.Count; i++)
                    {
                        if ((TVGline.nodes[i].X != userTVGx[i]) || (TVGline.nodes[i].Y != userTVGy[i]))
                        {
                            tvg_changed = true;
                            break;
                        }
                    }
                }
            }
            else if (userTVGx != null)
            {
                tvg_changed = true;
            }
            if (tvg_changed)
            {
                // A changed curve with no nodes is stored as no curve, the same as a missing
                // curve.
                if ((TVGline == null) || (TVGline.nodes.Count == 0))
                {
                    userTVGx = null;
                    userTVGy = null;
                }
                else
                {
                    userTVGx = new int[TVGline.nodes.Count];
                    for (int i = 0; i < TVGline.nodes.Count; i++)
                    {
                        userTVGx[i] = TVGline.nodes[i].X;
                    }
                    userTVGy = new int[TVGline.nodes.Count];
                    for (int i = 0; i < TVGline.nodes.Count; i++)
                    {
                        userTVGy[i] = TVGline.nodes[i].Y;
                    }
                }
                changed = true;
            }
            if (nudTVGExp != frmSet.nudTVGExp.Value)
            {
                nudTVGExp = frmSet.nudTVGExp.Value;
                changed = true;
            }
            if (nudTVGGain != frmSet.nudTVGGain.Value)
            {
                nudTVGGain = frmSet.nudTVGGain.Value;
                changed = true;
            }
            if (chkBandPass != frmSet.chkBandPass.Checked)
            {
                chkBandPass = frmSet.chkBandPass.Checked;
                changed = true;
            }
            if (!txtLow.Equals(frmSet.txtLow.Text))
            {
                txtLow = frmSet.txtLow.Text;
                changed = true;
            }
            if (!txtHigh.Equals(frmSet.txtHigh.Text))
            {
                txtHigh = frmSet.txtHigh.Text;
                changed = true;
            }
            if (nudSharpness != frmSet.nudSharpness.Value)
            {
                nudSharpness = frmSet.nudSharpness.Value;
                changed = true;
            }
            if (chkPickBottom != frmSet.chkPickBottom.Checked)
            {
                chkPickBottom = frmSet.chkPickBottom.Checked;
                changed = true;
            }
            if (chkSwellCorrect != frmSet.chkSwellCorrect.Checked)
            {
                chkSwellCorrect = frmSet.chkSwellCorrect.Checked;
                changed = true;
            }
            if (int.TryParse(frmSet.txtSmoothWidth.Text, out value) == true)
                if (txtSmoothWidth != value)
                {
                    txtSmoothWidth = value;
                    changed = true;
                }
            if (cmbSeabedMethod != frmSet.cmbSeabedMethod.SelectedIndex)
            {
                cmbSeabedMethod = frmSet.cmbSeabedMethod.SelectedIndex;
                changed = true;
            }
            if (chkMedianSeabed != frmSet.chkMedianSeabed.Checked)
            {
                chkMedianSeabed = frmSet.chkMedianSeabed.Checked;
                changed = true;
            }
            if (chkFilterSeabed != frmSet.chkFilterSeabed.Checked)
            {
                chkFilterSeabed = frmSet.chkFilterSeabed.Checked;
                changed = true;
            }
            if (chkSeabedUseRaw != frmSet.chkSeabedUseRaw.Checked)
            {
                chkSeabedUseRaw = frmSet.chkSeabedUseRaw.Checked;
                changed = true;
            }
            if (int.TryParse(frmSet.txtBangDuration.Text, out value) == true)
                if (txtBangDuration != value)
                {
                    txtBangDuration = value;
                    changed = true;
                }
            if (!txtSeabedThreshold.Equals(frmSet.txtSeabedThreshold.Text))
            {
                txtSeabedThreshold = frmSet.txtSeabedThreshold.Text;
                changed = true;
            }
            if (int.TryParse(frmSet.txtIgnoreNLines.Text, out value) == true)
                if (txtIgnoreNLines != value)
                {
                    txtIgnoreNLines = value;
                    changed = true;
                }
            if (chkSVPFile != frmSet.chkSVPFile.Checked)
            {
                chkSVPFile = frmSet.chkSVPFile.Checked;
                changed = true;
            }
            // Strings are compared exactly, so any edit to the path text, even to the same file,
            // counts as a change.
            if (!txtSVPFile.Equals(frmSet.txtSVPFile.Text))
            {
                txtSVPFile = frmSet.txtSVPFile.Text;
                changed = true;
            }
            if (chkTideFile != frmSet.chkTideFile.Checked)
            {
                chkTideFile = frmSet.chkTideFile.Checked;
                changed = true;
            }
            if (chkViewTracks != frmSet.chkViewTracks.Checked)
            {
                chkViewTracks = frmSet.chkViewTracks.Checked;
                changed = true;
            }
            if (nudVTReflectorSize != frmSet.nudVTReflectorSize.Value)
            {
                nudVTReflectorSize = frmSet.nudVTReflectorSize.Value;
                changed = true;
            }
            if (chkShowTargets != frmSet.chkShowTargets.Checked)
            {
                chkShowTargets = frmSet.chkShowTargets.Checked;
                changed = true;
            }
            if (nudVTTargetSize != frmSet.nudVTTargetSize.Value)
            {
                nudVTTargetSize = frmSet.nudVTTargetSize.Value;
                changed = true;
            }
            if (txtVTScaleMin != frmSet.txtVTScaleMin.Text)
            {
                txtVTScaleMin = frmSet.txtVTScaleMin.Text;
                changed = true;
            }
            if (txtVTScaleMax != frmSet.txtVTScaleMax.Text)
            {
                txtVTScaleMax = frmSet.txtVTScaleMax.Text;
                changed = true;
            }
            if (cmbShowReflector != frmSet.cmbShowReflector.SelectedIndex)
            {
                cmbShowReflector = frmSet.cmbShowReflector.SelectedIndex;
                changed = true;
            }
            if (rdoShowDepth != frmSet.rdoShowDepth.Checked)
            {
                rdoShowDepth = frmSet.rdoShowDepth.Checked;
                changed = true;
            }
            if (chkVTLock != frmSet.chkVTLock.Checked)
            {
                chkVTLock = frmSet.chkVTLock.Checked;
                changed = true;
            }
            if (chkVTForceZero != frmSet.chkVTForceZero.Checked)
            {
                chkVTForceZero = frmSet.chkVTForceZero.Checked;
                changed = true;
            }
            if (chkLayback != frmSet.chkLayback.Checked)
            {
                chkLayback = frmSet.chkLayback.Checked;
                changed = true;
            }
            if (txtLaybackDepth != frmSet.txtLaybackDepth.Text)
            {
                txtLaybackDepth = frmSet.txtLaybackDepth.Text;
                changed = true;
            }
            if (txtLaybackLength != frmSet.txtLaybackLength.Text)
            {
                txtLaybackLength = frmSet.txtLaybackLength.Text;
                changed = true;
            }
            if (txtLaybackOffset != frmSet.txtLaybackOffset.Text)
            {
                txtLaybackOffset = frmSet.txtLaybackOffset.Text;
                changed = true;
            }

            if (chkShowFence != frmSet.chkShowFence.Checked)
            {
                chkShowFence = frmSet.chkShowFence.Checked;
                changed = true;
            }
            if (btnFenceColour != frmSet.btnFenceColour.BackColor)
            {
                btnFenceColour = frmSet.btnFenceColour.BackColor;
                changed = true;
            }
            if (nudFenceThickness != frmSet.nudFenceThickness.Value)
            {
                nudFenceThickness = frmSet.nudFenceThickness.Value;
                changed = true;
            }
            if (rdoFenceAlphaFixed != frmSet.rdoFenceAlphaFixed.Checked)
            {
                rdoFenceAlphaFixed = frmSet.rdoFenceAlphaFixed.Checked;
                changed = true;
            }
            if (nudFenceAlpha != frmSet.nudFenceAlpha.Value)
            {
                nudFenceAlpha = frmSet.nudFenceAlpha.Value;
                changed = true;
            }
            if (chkFenceWaterTransparent != frmSet.chkFenceWaterTransparent.Checked)
            {
                chkFenceWaterTransparent = frmSet.chkFenceWaterTransparent.Checked;
                changed = true;
            }
            if (chkFenceAxes != frmSet.chkFenceAxes.Checked)
            {
                chkFenceAxes = frmSet.chkFenceAxes.Checked;
                changed = true;
            }
            if (chkBorderDisplay != frmSet.chkBorderDisplay.Checked)
            {
                chkBorderDisplay = frmSet.chkBorderDisplay.Checked;
                changed = true;
            }
            if (chkBorderEDT != frmSet.chkBorderEDT.Checked)
            {
                chkBorderEDT = frmSet.chkBorderEDT.Checked;
                changed = true;
            }
            if (chkBorderXYZ != frmSet.chkBorderXYZ.Checked)
            {
                chkBorderXYZ = frmSet.chkBorderXYZ.Checked;
                changed = true;
            }
            if (chkBorderFence != frmSet.chkBorderFence.Checked)
            {
                chkBorderFence = frmSet.chkBorderFence.Checked;
                changed = true;
            }

            // Last viewed values
            if (cmbReflector != main_form.cmbReflector.SelectedIndex)
            {
                cmbReflector = main_form.cmbReflector.SelectedIndex;
                changed = true;
            }
            // File names are stored as given; WriteToFile shortens them against the project
            // directory when saving.
            if (xmlFile != XMLFileName)
            {
                xmlFile = XMLFileName;
                changed = true;
            }
            if (SEGYFile != segyFileName)
            {
                SEGYFile = segyFileName;
                changed = true;
            }
            // Any move, resize or state change of the four windows counts as a change, so moving a
            // window is enough to cause a save.
            if (main_state != main_form.WindowState)
            {
                main_state = main_form.WindowState;
                changed = true;
            }
            if (main_location != main_form.Location)
            {
                main_location = main_form.Location;
                changed = true;
            }
            if (main_size != main_form.Size)
            {
                main_size = main_form.Size;
                changed = true;
            }
            if (settings_state != frmSet.WindowState)
            {
                settings_state = frmSet.WindowState;
                changed = true;
            }
            if (settings_location != frmSet.Location)
            {
                settings_location = frmSet.Location;
                changed = true;
            }
            if (settings_size != frmSet.Size)
            {
                settings_size = frmSet.Size;
                changed = true;
            }
            if (tracks_state != tracks_form.WindowState)
            {
                tracks_state = tracks_form.WindowState;
                changed = true;
            }
            if (tracks_location != tracks_form.Location)
            {
                tracks_location = tracks_form.Location;
                changed = true;
            }
            if (tracks_size != tracks_form.Size)
            {
                tracks_size = tracks_form.Size;
                changed = true;
            }
            if (fence_state != fence_form.WindowState)
            {
                fence_state = fence_form.WindowState;
                changed = true;
            }
            if (fence_location != fence_form.Location)
            {
                fence_location = fence_form.Location;
                changed = true;
            }
            if (fence_size != fence_form.Size)
            {
                fence_size = fence_form.Size;
                changed = true;
            }
            // Writes to the default file, the last name given to ReadFromFile or WriteToFile.
            if (changed == true)
                WriteToFile("");
        }
	}
}
