using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace DRAROVIO
{
	public class coAlldll {
		public const int MAXALL_TPTS = 256;
		public const int MAXALL_WAYPTS = 1024;

		public const int DCALL_POSITION = 15;
		public const int DCALL_ECHOSOUNDER = 16;

		/// <summary>
		/// HAS_ flags are bits tested against coAll.HasData, which is 64-bit; HAS_TOTALERROR needs
		/// the L suffix to stay a positive long.
		/// </summary>
		public const long HAS_EVENT = 0x00000001;
		public const long HAS_X = 0x00000002;
		public const long HAS_Y = 0x00000004;
		public const long HAS_TIMETAG = 0x00000008;
		public const long HAS_RD1 = 0x00000010;
		public const long HAS_RD2 = 0x00000020;
		public const long HAS_TDC = 0x00000040;
		public const long HAS_DC = 0x00000080;
		public const long HAS_HC = 0x00000100;
		public const long HAS_HEAVE = 0x00000200;
		public const long HAS_PITCH = 0x00000400;
		public const long HAS_ROLL = 0x00000800;
		public const long HAS_GPSLAT = 0x00001000;
		public const long HAS_GPSLON = 0x00002000;
		public const long HAS_GPSHEIGHT = 0x00004000;
		public const long HAS_GPSTIME = 0x00008000;
		public const long HAS_GPSMODE = 0x00010000;
		public const long HAS_GPSDOP = 0x00020000;
		public const long HAS_GPSSATS = 0x00040000;
		public const long HAS_STDERROR = 0x00080000;
		public const long HAS_HEADING = 0x00100000;
		public const long HAS_COG = 0x00200000;
		public const long HAS_DOL = 0x00400000;
		public const long HAS_DBL = 0x00800000;
		public const long HAS_SPEED = 0x01000000;
		public const long HAS_E1 = 0x02000000;
		public const long HAS_E2 = 0x04000000;
		public const long HAS_SEABEDID = 0x08000000;
		public const long HAS_IDCOLOR = 0x10000000;
		public const long HAS_DATUMSEP = 0x20000000;
		public const long HAS_GEOIDSEP = 0x40000000;
		public const long HAS_TOTALERROR = 0x80000000L;

		/// <summary>
		/// Pack = 1 with fixed SizeConst arrays and strings must match the native byte layout
		/// exactly. Changing a field's order, type or size shifts every later field.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coChnlPt {
			public double distance;		// Distance from transducer to seabed [m]
			public double depth;			// Depth of seabed [m]
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coDevinfo {
			public short DevNum;				// This is the device identifier, 0 It will be used to identify the device for all subsequent calls to functions referencing the device.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=34)]
			public string Name;				// The name of the device.
			public ushort Caps;				// Indicating the actions this device has recorded in a planned line file.
			public double X;					// The x coordinate in metres of the device.
			public double Y;					// The y coordinate in metres of the device.
			public double Z;					// The z coordinate in metres of the device.
			public double ZAdjust;			// The amount the z was adjusted after a tide.
			public double Yaw;				// The yaw (if positive slews the device to port).
			public double Roll;				// The roll (if positive slews the device to starboard).
			public double Pitch;				// The pitch (if positive slews the device bow up).
			public double Latency;			// The latency in seconds of the device.
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coPlannedline {
			public ushort NPoints;						// The number of waypoints in the X, Y and Az pointer arrays.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_WAYPTS)]
			public double[] X;							// Waypoints x coordinates of line in metres, the size is NPoints.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_WAYPTS)]
			public double[] Y;							// Waypoints y coordinates of line in metres, the size is NPoints.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_WAYPTS)]
			public float[] DBL;							// The distance in metres between the centres of adjacent trace lines.
			/// <summary>
			/// One azimuth per leg, so one fewer than the waypoint capacity.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_WAYPTS-1)]
			public float[] Az;							// The azimuth in degrees of each leg of the line.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string Name;							// Name of line
			public ushort NTPoints;						// The number of points on the depth template in the Dist and Depth array.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_TPTS)]
			public double[] Dist;						// The distance value in metres of the  template points from the starting (offline) point of the line.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_TPTS)]
			public double[] Depth;						// The depth in metres at each template waypoint.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_WAYPTS)]
			public double[] R;							// The radius in metres at each waypoint.
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coSurveyInfo {
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string Surveyor;				// Identification of the surveyor.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string Boat;					// Identification of the survey boat.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string Project;				// Project designation.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string Area;					// Area name.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
			public string Time;			 		// The local survey time when this session started.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=12)]
			public string Date;					// The date when this session started.
			public byte WorkUnits; 				// survey.meterUnits 0=imperial 1=US_survey 2=meters.
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coPROInfo {
			public double CentralMeridian;		// The Lo for WGS84 version or Spheroid for Local projection.
			public double ScaleFactor;			// The Scale Factor for WGS84 version or Latitude of Origin for Local projection.
			public double RefLat;					// Reference Latitude. Zero value invokes automatic calculation from depth.
			public double NorthPar;				// First Std Parallel.
			public double SouthPar;				// Second Std Parallel.
			public double FalseEast;				// FALSE EASTING.
			public double FalseNorth;			// FALSE NORTHING.
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coDTMInfo {
			public double dx;						// X datum shift.
			public double dy;						// Y datum shift.
			public double dz;						// Z datum shift.
			public double dsc;					// scale change 
			public double drx;					// X rotation.
			public double dry;					// Y rotation.
			public double drz;					// Z rotation.
		};
		
		[StructLayout(LayoutKind.Sequential, Pack =1)]
		public struct coGEOInfo {
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string File;					// Name of *.gff geoid file.
			public double HCorr;					// Geoid hull correction in metres.
		};
		
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coAll2Header
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=64)]
			public string Version;					// The version number of Echoscope server which was used to create this file.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string RawDataFile;				// Name of raw data file, not including .all extention.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string TideFile;					// Tide File name path included if appropriate.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string SVFile;					// SVP File name path included if appropriate.
			public coSurveyInfo Surveyinfo;				// This structure contains the surveyors name, boat name, project name, area name and start time and date of the dataset.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
			public string Ellipsoid;				// The name of the ellipsoid which is being used for this dataset, for NONE projection dataset this will be undefined.
			public double SemiMajorAxis;			// The semi major axis measured in meters.
			public double Flattening;				// The reciprocal of the flattening factor, for example if the flattening is given as 1/298.257223563 this member will have a value of 298.257223563.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
			public string Projection;				// The name of the projection that this dataset uses. To maintain internal consistency the NONE projection can be used but all members referring to it will be undefined.
			public int NumDevices;					// Number of devices installed.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
			public coDevinfo[] Devinfo;					// This is a structure that holds information on the type of positioning or mag device it is and its x, y and z offsets in metres from the transducer.
			public coPlannedline Pln;				// This structure holds the information relating to the predefined survey line, including waypoint information and depth template information.
			public double Tide;						// This variable contains the value of the tide correction if no tide file is used. A positive value represents water level above mean sea level.
			public double Draft;					// The initial draught of the survey vessel.
			public double SoundVel;					// Used if no SVP or TVG profiles are used the initial velocity in m/s to be used for volumetric array calculations.
			public coPROInfo PRO;					// This structure contains the information used for the initial projection of the project when NONE is selectd users can skip this member.
			public coDTMInfo DTM;					// Id datum shifts have been applied those amounts must be supplied here.
			public coGEOInfo GEO;					// Geoid file  information if available. Used for Ellipsoidal datum related to height datum surveys.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
			public string LLS;						// Name of .LLS file that contains limits for lat, lon coordinates.
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coAllRecord
		{
			public int	evtNum;					// Event number not sequential.
			public pt2D_t	pt;					// x, y position in meters.
			public double	rawDep1;			// Raw depth in meters secondary transducer 1.
			public double	rawDep2;			// Raw depth in meters secondary transducer 2.
			public double	rawPos1;			// Raw position in meters primary positioning system 0.
			public double	rawPos2;			// Raw position in meters secondary positioning system 1.
			public double	rawPos3;			// Raw position in meters reserved for future use.
			public double	rawPos4;			// Raw position in meters reserved for future use.
			public double	drftCor;			// draft variation correction.
			public double	tideCor;			// Tide correction in metres (positive means u-turn is to be applied).
			public double	surTime;			// The time of the current postion in SECONDS from midnight 1 Jan 1970.
			public int	dol;					// The distance off the planned line in centimetres.
			public int	dbl;					// The distance from the beginning of the line.
			public double	velCor1;			// Velocity correction in meters per second subtracted from the central vel profile to give the sensor 1 vel profile.
			public double	velCor2;			// Velocity correction in meters per second subtracted from the central vel profile to give the sensor 2 vel profile.
			public double	roxannE1;			// Roxann E1 value.
			public double	roxannE2;			// Roxann E2 value.
			public int	seabedId;				// An enumerated integer indicating the seabed type.
			public char	code;					// An ASCII character indicating the sonar performance; used in more recent surveys.
		};

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coAll1Header
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string mode;					// Type of data being logged MODEA/MODER/MODE3/MODE4.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string fileFormat;			// The literal 'ALL' for this dataset.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string projection;			// Projection name.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string surveyTime;			// Start time of survey.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string surveyDate;			// Start date of survey.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string fileName;				// Data file being logged to.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string surveyorName;			// Survey identification.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string boat;					// Identification of the survey boat.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string project;				// Surveyor project name.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
			public string area;					// Surveyor project area name.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
			public string navName;				// Positioning system.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
			public string SounderName;			// 1st sounder head.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
			public string navType;				// Transducer 1 type.
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
			public string ellipsoid;			// Ellipsoid name.
			[MarshalAs(UnmanagedType.I1)]
			public bool hasTemplate;			// Has planned line been loaded.
			public int chnlPtCnt;				// Number of depth points in chnlPts array.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAXALL_TPTS)]
			public coAlldll.coChnlPt[] chnlPts;	// Depth points.
			public int WayPtCnt;				// Number of waypoints in wayPts array.
			/// <summary>
			/// Native pointer; the waypoint data is not copied into this struct.
			/// </summary>
			public IntPtr wayPts;				// Array of planned way point positions = Pln.X/Pln.Y/Pln.R.
		};
		
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coAllOvrRec {
			public double X;
			public double Y;
			public double DBL;
			public double DOL;
			public double CorrDepth;
		};
		
		// DLL imports
		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllVersionCheck")]
        private static extern int VersionCheck_32([MarshalAs(UnmanagedType.LPStr)] string filename);
		
		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllVersionCheck")]
        private static extern int VersionCheck_64([MarshalAs(UnmanagedType.LPStr)] string filename);
	
		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadOpenW")]
		private static extern IntPtr ReadOpenW_32([MarshalAs(UnmanagedType.LPWStr)] string filename, ref int rec_count);

		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadOpenW")]
		private static extern IntPtr ReadOpenW_64([MarshalAs(UnmanagedType.LPWStr)] string filename, ref int rec_count);

		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadClose")]
		private static extern void ReadClose_32(IntPtr h);

		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadClose")]
		private static extern void ReadClose_64(IntPtr h);

		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadHeader1")]
		private static extern Boolean AllReadHeader1_32(IntPtr h, ref coAll1Header rec);

		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadHeader1")]
		private static extern Boolean AllReadHeader1_64(IntPtr h, ref coAll1Header rec);

		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadHeader2")]
		private static extern bool AllReadHeader2_32(IntPtr h, ref coAll2Header rec);

		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadHeader2")]
		private static extern bool AllReadHeader2_64(IntPtr h, ref coAll2Header rec);

		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadRecord1")]
		private static extern bool AllReadRecord1_32(IntPtr h, ref coAllRecord rec);

		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadRecord1")]
		private static extern bool AllReadRecord1_64(IntPtr h, ref coAllRecord rec);

		[DllImport("coAll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadRecord2")]
		private static extern bool AllReadRecord2_32(IntPtr h, ref coAll rec);

		[DllImport("coAll64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.None, EntryPoint = "AllReadRecord2")]
		private static extern bool AllReadRecord2_64(IntPtr h, ref coAll rec);
		
		// mapped DLL functions
		public static int VersionCheck([MarshalAs(UnmanagedType.LPStr)] string filename) {
			// The same entry points are exported by a 32-bit and a 64-bit library. The process
			// bitness picks one, because a process can load only a library matching its own
			// bitness.
			if (!Environment.Is64BitProcess) {
				return VersionCheck_32(filename);
			}
			else {
				return VersionCheck_64(filename);
			}
		}

		public static IntPtr ReadOpenW([MarshalAs(UnmanagedType.LPStr)] string filename, ref int rec_count) {
			if (!Environment.Is64BitProcess) {
				return ReadOpenW_32(filename, ref rec_count);
			}
			else {
				return ReadOpenW_64(filename, ref rec_count);
			}
		}
		
		public static void ReadClose(IntPtr h) {
			if (Environment.Is64BitProcess) {
				ReadClose_64(h);
			}
			else {
				ReadClose_32(h);
			}
		}
		
		public static bool AllReadHeader1(IntPtr h, ref coAll1Header rec) {
			if (!Environment.Is64BitProcess) {
				bool ret = AllReadHeader1_32(h, ref rec);
				return ret;
			}
			else {
				bool ret = AllReadHeader1_64(h, ref rec);
				return ret;
			}
		}

		public static bool AllReadHeader2(IntPtr h, ref coAll2Header rec) {
			if (!Environment.Is64BitProcess) {
				bool ret = AllReadHeader2_32(h, ref rec);
				return ret;
			}
			else {
				bool ret = AllReadHeader2_64(h, ref rec);
				return ret;
			}
		}
		
		public static bool AllReadRecord1(IntPtr h, ref coAllRecord rec) {
			if (!Environment.Is64BitProcess) {
				bool ret = AllReadRecord1_32(h, ref rec);
				return ret;
			}
			else {
				bool ret = AllReadRecord1_64(h, ref rec);
				return ret;
			}
		}
		
		public static bool AllReadRecord2(IntPtr h, ref coAll rec) {
			if (!Environment.Is64BitProcess) {
				bool ret = AllReadRecord2_32(h, ref rec);
				return ret;
			}
			else {
				bool ret = AllReadRecord2_64(h, ref rec);
				return ret;
			}
		}
		
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct coAll
		{
			public int		Event;									// Setting bit 0 causes Rejected to be ignored.
			public double	X, Y;									// Ship position in X and Y coordinates of the chosen projection in meters.
			public double	Timetag;								// Timetag, meaning depends on position system settings but
																	// is never less than some base time value.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
			public float[] RD;												// Raw depths from secondary transducers 0=sec1, 1=sec2.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
			public short[] Flag;											// Flags indicating How raw depth from the secondary transducer was derived.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=2, ArraySubType=UnmanagedType.I1)]
			public bool[] Modified;													// True indicates that this depth has been modified.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
			public float[] SVC;												// Sound Velocity Correction in meters per second subtracted from the central sound velocity profile, 0=Sec1, 1=Sec2.
			public float	TDC, DC, HC;							// Tide , Draught and headvariation corrections in meters.
			public float	Heave;										// Heave in meters, positive means transducer is above mean surface level.
			public float	Pitch, Roll;							// Vessel pitch and roll in degrees.
			public double	GpsLat;									// GPS position Latitude, in degrees, North is positive.
			public double	GpsLon;									// GPS position Longitude, in degrees, West is negative.
			public double	GpsHeight;								// GPS height above the WGS84 reference ellipsoid, in metres.
			public double	GpsTime;								// GPS time tag, SECONDS from midnight 1st Jan 1970.
			public short	GpsMode;								// GPS mode, e.g. SPS or DGPS.
			public float	GpsDop;									// GPS Dilution of Precision.
			public short	GpsSats;								// Number of GPS satellites used for fix.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
			public float[] StdError;										// Standard error ratio between data XYZ errorfrom VCV matrix, 0 X, 1 Y, 2 Z.
			public float	Heading, COG;							// Magnetic HEADING in degrees, and Course Over Ground in degrees.
			public double	DOL, DBL;								// Distance Off the Line and Distance Between lines in metres.
			public float	Speed;									// Speed over ground in metres per second.
			public float	E1, E2;									// Roxann derived E1 and E2 if Roxann connected.
			public short	SeabedId;								// An enumerated integer indicating seabed type.
			public short	IdColor;								// An enumerated integer indicating the colour of seabed type.
			public float	DatumSep, GeoidSep;						// The difference in metres between survey datum height and WGS84 ellipsoid, and Geoid to ellipsoid separations.
			public float	TotalError;								// Total vertical error in meters.
			/// <summary>
			/// Each bit matches one of the coAlldll.HAS_ constants; a field is meaningful only when
			/// its bit is set.
			/// </summary>
			public long HasData;						// A set bit indicates that field has data in it and are valid.
			public short PosFlag;							// Position resulted from interpolation or extrapolationor other methods.
			public double	RawX, RawY;								// Raw unadjusted by survey datum x, y position and tide in metres.
			public float	RawTDC;
			public float	RCX, RCY;								// Raw positional accuracies of X and Y in meters.
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=2)]
			public float[] RCZ;												// Raw positional accuracies of Z in meters 0=primary 1= secondary.
			public short	Bin;									// Which bin the data point was allocated to.
			[MarshalAs(UnmanagedType.I1)]
			public bool		Presort;								// Data is from the presort.
			public short	Seg;									// Segment number.
			public short	RecordFlag;								// Flag indicating if a record was written.
			public float	MinLimit, MaxLimit;						// Depth limits for the preceeding 25 ping interval.
		};
	};	// end class coAlldll

	/// <summary>
	/// Wraps one open survey file handle. The version found by VersionCheck decides which header
	/// and record layout are read; any version other than 1 or 2 reads nothing and leaves the
	/// outputs unchanged.
	/// </summary>
	public class All
	{
		public int version;
		public int rec_count;
		private IntPtr ptr = IntPtr.Zero;
		
		public All()
		{
		}
		
		/// <summary>
		/// The finalizer closes a handle that was left open. CloseRead sets ptr to zero, so the
		/// handle is not closed a second time here.
		/// </summary>
		~All()
		{
			if (ptr != IntPtr.Zero) {
				coAlldll.ReadClose(ptr);
			}
		}
		
		public int VersionCheck(string filename)
		{
			version = coAlldll.VersionCheck(filename);
			return version;
		}
		
		public void OpenRead(string filename)
		{
			version = coAlldll.VersionCheck(filename);     // get the ALL version
			ptr = coAlldll.ReadOpenW(filename, ref rec_count);             // open the ALL file for reading
		}
		
		public void ReadHeader()
		{
			if (version == 1) {
				coAlldll.coAll1Header header;
				header = new coAlldll.coAll1Header();
				coAlldll.AllReadHeader1(ptr, ref header);                  // read the ALL header
			}
			else if (version == 2) {
				coAlldll.coAll2Header header;
				header = new coAlldll.coAll2Header();
				coAlldll.AllReadHeader2(ptr, ref header);             // read the ALL header
			}
		}

		/// <summary>
		/// Record layout 1 gives position in pt and time as surTime; layout 2 gives X, Y and
		/// Timetag. Both are returned as time, easting and northing.
		/// </summary>
		public void ReadRecord(ref double time, ref double easting, ref double northing)
		{
			if (version == 1) {
				coAlldll.coAllRecord r;
				r = new coAlldll.coAllRecord();
				coAlldll.AllReadRecord1(ptr, ref r);             // read a record
				easting = r.pt.x;
				northing = r.pt.y;
				time = r.surTime;
			}
			else if (version == 2) {
				coAlldll.coAll r;
				r = new coAlldll.coAll();
				coAlldll.AllReadRecord2(ptr, ref r);             // read a record
				easting = r.X;
				northing = r.Y;
				time = r.Timetag;
			}
		}
		
		public void CloseRead()
		{
			coAlldll.ReadClose(ptr);          // close the ALL file
			ptr = IntPtr.Zero;
			return;
		}
	}

	class Annotation {
		public int annotation_width = 150;
		
		public int pos_current;												// X position of the current annotation.
		private int pos_current_proj;
		private List<int> label_pos_current_proj;
		private List<string> label_text_current_proj;
		
		public List<List<int>> pos_proj;										// Projected screen coordinates for annotations.
		public List<List<List<int>>> label_pos_proj;
		public List<List<List<string>>> label_text_proj;
		
		private int currLineIdx = 0;
		
		public Annotation() {
			pos_current = -1;
			pos_current_proj = -1;
			label_pos_current_proj = new List<int>();
			label_text_current_proj = new List<string>();
			
			pos_proj = new List<List<int>>();
			label_pos_proj = new List<List<List<int>>>();
			label_text_proj = new List<List<List<string>>>();
		}
		
		/// <summary>
		/// Grows the three per-line lists until currLineIdx exists, then appends the values
		/// prepared by Set, so all three stay the same length per line.
		/// </summary>
		public void Add() {
			while (pos_proj.Count <= currLineIdx) {
				pos_proj.Add(new List<int>());
			}
			while (label_pos_proj.Count <= currLineIdx) {
				label_pos_proj.Add(new List<List<int>>());
			}
			while (label_text_proj.Count <= currLineIdx) {
				label_text_proj.Add(new List<List<string>>());
			}
			pos_proj[currLineIdx].Add(pos_current_proj);
			// The list object itself is stored, not a copy. Set replaces it with a new list, but
			// two Add calls without a Set between them store the same list twice.
			label_pos_proj[currLineIdx].Add(label_pos_current_proj);
			label_text_proj[currLineIdx].Add(label_text_current_proj);
		}
		
		/// <summary>
		/// Removes only when proj_ind is valid in all three lists, so they stay parallel. Otherwise
		/// nothing happens.
		/// </summary>
		public void Delete(int proj_ind) {
			if (currLineIdx < pos_proj.Count && proj_ind < pos_proj[currLineIdx].Count &&
			    currLineIdx < label_pos_proj.Count && proj_ind < label_pos_proj[currLineIdx].Count &&
			    currLineIdx < label_text_proj.Count && proj_ind < label_text_proj[currLineIdx].Count) {
				pos_proj[currLineIdx].RemoveAt(proj_ind);
				label_pos_proj[currLineIdx].RemoveAt(proj_ind);
				label_text_proj[currLineIdx].RemoveAt(proj_ind);
			}
		}
		
		/// <summary>
		/// Stores the raw X and converts it to a projected screen X. Each label position is
		/// converted as a Y value, and only the projected Y is kept.
		/// </summary>
		public void Set(frmMain main_form, int X, int[] label_pos_new, string[] label_text_new, int lineNum) {
			currLineIdx = lineNum;
			
			pos_current = X;
			int y1, y2;
			ConvertCoord.convert(main_form, X, 0, out pos_current_proj, out y2, false, true, false);
			
			// ToList copies the caller's array, so later changes to label_pos_new do not reach the
			// stored labels.
			label_pos_current_proj = label_pos_new.ToList();								// label.X = trace number e.g. 1800.
			for (int i = 0; i < label_pos_current_proj.Count(); i++) {
				ConvertCoord.convert(main_form, 0, label_pos_current_proj[i], out y1, out y2, false, true, false);
				label_pos_current_proj[i] = y2;
			}
			
			label_text_current_proj = label_text_new.ToList();
		}
		
		/// <summary>
		/// Returns the index of the annotation on line lineNum whose projected X is nearest to x.
		/// dist receives the squared pixel distance, and sameX receives the last index with exactly
		/// the same X, or -1.
		/// </summary>
		public int FindNearest(int x, out double dist, out int sameX, int lineNum) {
			currLineIdx = lineNum;
			
			sameX = -1;
			dist = (double)1.0e99;
			
			// With no annotations on the line, this returns 0 with dist 1e99, so callers must
			// check dist before using the index.
			if (pos_proj == null || pos_proj.Count <= currLineIdx || pos_proj[currLineIdx].Count == 0) {
				return 0;
			}
			
			dist = (x - pos_proj[currLineIdx][0])*(x - pos_proj[currLineIdx][0]);

			if (x == pos_proj[currLineIdx][0]) {
				sameX = 0;
			}

			int idx = 0;
			for (int i = 1; i < pos_proj[currLineIdx].Count(); i++) {
				if (x == pos_proj[currLineIdx][i]) {
					sameX = i;
				}

				double newdist = (x - pos_proj[currLineIdx][i])*(x - pos_proj[currLineIdx][i]);
				// The strict < keeps the earliest index when two annotations are equally near.
				if (newdist < dist)
				{
					dist = newdist;
					idx = i;
				}
			}

			return idx;
		}
	}	// end class annotation

	class Border
	{
		public int[] limits = { -1, -1 };
		public int[] image_limits = { -1, -1 };
		private double[] x = null, y = null;
		private string filename;
		public int num_points;

		// filename may be empty, if so display the file dialog
		public bool init(string fname, frmMain main_form)
		{
			// An empty name opens the file dialog. If the dialog is cancelled or the file is
			// missing, "" comes back, nothing is read, and the result depends on any points
			// already loaded.
			if (fname.Length == 0) {
				fname = selectFile(main_form);
			}
			if (File.Exists(fname)) {
				main_form.settings.border_file = fname;
				main_form.settings.WriteSettings();
				readBorder(fname);
			}
			// x still holds the points from any earlier successful read, because a failed read
			// leaves x and y unchanged.
			if (x != null && x.Length > 2) {
				main_form.frmSet.chkBorderDisplay.Enabled = true;
				main_form.frmSet.chkBorderEDT.Enabled = true;
				main_form.frmSet.chkBorderXYZ.Enabled = true;
				main_form.frmSet.chkBorderFence.Enabled = true;
				return true;
			}
			else {
				main_form.frmSet.chkBorderDisplay.Enabled = false;
				main_form.frmSet.chkBorderEDT.Enabled = false;
				main_form.frmSet.chkBorderXYZ.Enabled = false;
				main_form.frmSet.chkBorderFence.Enabled = false;
				return false;
			}
		}

		// returns a file name
		private string selectFile(frmMain main_form)
		{
			string project_path = main_form.settings.projectPath;
			// The project's border directory, when available and non-empty, replaces the settings
			// path as the dialog's start folder.
			if (coRTL.dll.pIProject != null) {
				string str = Marshal.PtrToStringAnsi(coRTL.dll.pIProject.GetProjDir(dir_id.dir_brd, false));		// get the default directory for borders
				if (str.Length > 0) {
					project_path = str;
				}
			}

			var openBrd = new OpenFileDialog();                   
			openBrd.DefaultExt = ".bdr";
			// TrimEnd removes the trailing '|' after the joined filters; OpenFileDialog rejects a
			// filter string that ends with a separator.
			openBrd.Filter = (Defines.msg["IDS_BRDFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] {'|'});   // Border files|*.bdr|All files|*.*
			openBrd.InitialDirectory = project_path;          // the border file directory
			if (openBrd.ShowDialog() == DialogResult.Cancel) {
				return "";
			}
			if (File.Exists(openBrd.FileName)) {
				main_form.frmSet.txtBorderFile.Text = openBrd.FileName;
				return openBrd.FileName;
			}
			else {
				Defines.MessageBox_Top(string.Format(Defines.msg["IDS_ERRORFINDFILE1"], openBrd.FileName),
				               		Defines.msg["IDS_ERRORFINDFILE"],	// Error finding file
				               		MessageBoxButtons.OK,
				               		MessageBoxIcon.Error);
			}
			return "";
		}

		// Read in the file for borders
		private void readBorder(string fname)
		{
			string[] lines;
			try {
				lines = File.ReadAllLines(fname);
			}
			catch (IOException e) {
				Defines.MessageBox_Top(string.Format(Defines.msg["IDS_UNABLEREAD"], fname, e.ToString()),
				               		Defines.msg["IDS_ERRORREAD"],	// Error reading
				               		MessageBoxButtons.OK,
				               		MessageBoxIcon.Error);
				return;
			}
			filename = fname;
			List<double> xs = new List<double>();
			List<double> ys = new List<double>();
			for (int i = 0; i < lines.Length; i++) {
				string[] vals = lines[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				double xi, yi;
				if (vals.Length >= 2 && double.TryParse(vals[0], out xi) && double.TryParse(vals[1], out yi)) {
					xs.Add(xi);
					ys.Add(yi);
				}
			}
			x = xs.ToArray();
			y = ys.ToArray();
		}

		// get the limits that are inside the border area
		public void calculateLimits(frmMain main_form)
		{
			List<int> saved_inds = new List<int>();
			for (int i = 0; i < main_form.segy.ntraces[main_form.segy.active_channel_index]; i++) {
				double lon, lat;

				// isInside takes longitude as X and latitude as Y, so border files are read as x =
				// longitude and y = latitude.
				main_form.geo.getLatLonInterp(main_form.vt.tracks, main_form.segy.active_channel_index, i, Path.GetFileName(main_form.segy.fname), ref main_form.segy.traces[i], out lat, out lon);
				if (isInside(lon, lat))
					saved_inds.Add(i);
			}
			// If fewer than two traces fall inside, the full trace range is kept rather than an
			// empty or one-trace range.
			limits[0] = 0;
			limits[1] = main_form.segy.ntraces[main_form.segy.active_channel_index] - 1;
			if (saved_inds.Count > 1) {
				limits[0] = saved_inds.First();
				limits[1] = saved_inds.Last();
			}
			// image_limits is the same range counted from the other end of the trace list.
			// Example: with 1000 traces and limits 100..800, image_limits are 999-800 = 199 and
			// 999-100 = 899, and num_points is 701.
			image_limits[0] = main_form.segy.ntraces[main_form.segy.active_channel_index] - 1 - limits[1];
			image_limits[1] = main_form.segy.ntraces[main_form.segy.active_channel_index] - 1 - limits[0];
			num_points = limits[1] - limits[0] + 1;
		}

		private bool isInside(double X, double Y)
		{
			return (winding_number(X, Y) != 0);
		}

		/// <summary>
		/// Winding-number test: each edge that crosses the horizontal line through (X, Y) adds +1
		/// when it goes upward with the point on its left, and -1 when it goes downward with the
		/// point on its right. A nonzero total means inside, so self-overlapping borders still
		/// count as covered.
		/// </summary>
		private int winding_number(double X, double Y)
		{
			int wn = 0;
			int xlength = x.Length;
			for (int i = 0; i < xlength; i++) {
				// The last vertex is joined back to the first, so the polygon is treated as closed
				// whether or not the file repeats the first point.
				int j = (i + 1 == xlength) ? 0 : i + 1;
				// The half-open test (y[i] <= Y and y[j] > Y, or the reverse) counts a vertex
				// lying exactly at height Y on one edge only, so a crossing through a vertex is
				// never counted twice. Horizontal edges never count.
				if (y[i] <= Y) {
					if (y[j] > Y) {
						if (posLine(x[i], y[i], x[j], y[j], X, Y) > 0)
							wn++;
					}
				}
				else {
					if (y[j] <= Y) {
						if (posLine(x[i], y[i], x[j], y[j], X, Y) < 0)
							wn--;
					}
				}
			}
			return wn;
		}

		/// <summary>
		/// Twice the signed area of the triangle (x0,y0), (x1,y1), (x2,y2). It is positive when
		/// point 2 lies left of the line from point 0 to point 1, negative when it lies right, and
		/// zero when the three points are collinear. Example: (0,0) to (1,0) with point (0,1) gives
		/// 1*1 - 0*0 = 1, so the point is on the left.
		/// </summary>
		private double posLine(double x0, double y0, double x1, double y1, double x2, double y2)
		{
			double ret = (x1 - x0) * (y2 - y0) - (x2 - x0) * (y1 - y0);
			return ret;
		}
		
		// draw the borders on the tracks window
		public void drawBordersOnTracksWindow(Graphics g, frmTracks vt)
		{
			Pen pen = new Pen(Color.RoyalBlue);
			int xlength = x.Length;
			// The last point read is not passed. DrawPolygon joins the final passed point back to
			// the first. This needs at least two points; x must not be null.
			Point[] points = new Point[xlength - 1];
			for (int k = 0; k < xlength - 1; k++) {
				points[k] = vt.transform(x[k], y[k]);
			}
			g.DrawPolygon(pen, points);
			pen.Dispose();
		}
	}	// end class border
}
