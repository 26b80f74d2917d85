using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace PingDSPConverter
{
    ///<summary>
    ///Geo32 DLL C# wrappers
    ///</summary>
    public class geo32dll
	{
        // enum used to determine error state of Geodesy API
        public enum  geoerr
        {
	        /// <summary>
	        /// Members keep their default ordinals from zero, so GEOERR_OK is 0; the order must
	        /// match the native error codes and new members go only at the end.
	        /// </summary>
	        GEOERR_OK,		
	        GEOERR_UNKN,	
	        GEOERR_HGEO,	
	        GEOERR_FLAT,	
	        GEOERR_UNIT,	
	        GEOERR_PROJ,	
	        GEOERR_SNGL,	
	        GEOERR_PARM,
	        GEOERR_UNDL,	
	        GEOERR_GEOM,	
	        GEOERR_DOMAIN,
	        GEOERR_NCONV,	
	        GEOERR_NONAME,
	        GEOERR_DEMO,
	        GEOERR_VDAT,	// vertical datum not defined in the geodesy parameters structure
	        GEOERR_VLIM 	// vertical limits not defined in the geodesy parameters structure
        };

        /// <summary>
        /// Identifiers passed to GetLocalName to pick which text the library returns; numbering
        /// starts at 1 and must match the native values.
        /// </summary>
        public enum  geonam
        {
            /// <summary>
            /// Explicit 1 so the rest count up from it; the plural unit name is 2, which
            /// GetWorkUnitsName requests.
            /// </summary>
            GEONAM_HUNIT_SINGULAR = 1,
            GEONAM_HUNIT_PLURAL,
            GEONAM_HUNIT_ABBREV,

            GEONAM_VUNIT_SINGULAR,
            GEONAM_VUNIT_PLURAL,
            GEONAM_VUNIT_ABBREV,

            GEONAM_XAXIS,
            GEONAM_XAXIS_ABBREV,
            GEONAM_YAXIS,
            GEONAM_YAXIS_ABBREV,
        }

        // Structure defining geodesy parameters.
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct tag_GEOPARAMS
        { 
	        /*! Major semiaxis parameter (semimajor axis of the ellipsoid).
	         \note Specified in meters.**/
            public double	a;
	        //! Ellipsoid flattenning 1/
            public double	f_1;
	        //! Projection identifier
	        public int	projid;		
	        //! Unit of value (0.3048 for US survey feet)
            public double	unit;		
	        //! Scale factor
            public double	scale;		
	        //! Longitude (lon0) of origin of the natural coord.system
            public double	reflon;	
	        //! Latitude (lat0) of origin of the natural coord. system
            public double	reflat;		
	        //! North standard parallel
            public double   northpar;		
	        //! South standard parallel
            public double	southpar;		
	        //! Azimuth/skew
            public double	azskew;		
	        //! False easting value
            public double	feast;		
	        //! False northing value
            public double	fnorth;		
        }

        // Function used to pass geodesic parameters (initialization)
        [DllImport("geo32.dll", EntryPoint = "CreateGeodesy")]
		public static extern IntPtr CreateGeodesy(IntPtr geoparams); 
        // Function used to return the geodesy version
        [DllImport("geo32.dll", EntryPoint = "GetGeodesyVersion")]
		public static extern int GetGeodesyVersion();
        // Function used to return last error
        [DllImport("geo32.dll", EntryPoint = "GetGeodesyError")]
		public static extern geoerr GetGeodesyError();
        // Function used to inquire geodesy parameters from file
        [DllImport("geo32.dll", EntryPoint = "CreateFileGeodesy")]
		public static extern IntPtr CreateFileGeodesy(
            [MarshalAs(UnmanagedType.LPStr)]  string filename, [MarshalAs(UnmanagedType.LPStr)] string section);
        // Function used to make geodesy instance unavailable
        [DllImport("geo32.dll", EntryPoint = "DestroyGeodesy")]
		public static extern bool     	DestroyGeodesy(IntPtr geo); 
		// Converts system plane cartesian coordinates into geodetic coordinates
        [DllImport("geo32.dll", EntryPoint = "XYGeo")]
		public static extern bool      	XYGeo(IntPtr geo, double X, double Y, ref double lat, ref double lon);
		// Converts geodetic coordinates into system plane cartesian coordinates
        [DllImport("geo32.dll", EntryPoint = "GeoXY")]
        public static extern bool GeoXY(IntPtr geo, ref double X, ref double Y, double lat, double lon);
		// Converts geodetic coordinates on geodesy DATUM into WGS84
        [DllImport("geo32.dll", EntryPoint = "WGS84Conv")]
        public static extern bool WGS84Conv(IntPtr geo, ref double lat, ref double lon, ref double height);
		// Converts geodetic coordinates on WGS84 into local used geodetic system
        [DllImport("geo32.dll", EntryPoint = "InvWGS84Conv")]
        public static extern bool InvWGS84Conv(IntPtr geo, ref double lat, ref double lon, ref double height);
		// Converts the values relative to vertical between metric and units that os used by model
        [DllImport("geo32.dll", EntryPoint = "VConvert")]
        public static extern bool VConvert(IntPtr geo, ref double value, bool to_meters);
		// Converts the values relative to horizontal between metric and units that os used by model
        [DllImport("geo32.dll", EntryPoint = "HConvert")]
        public static extern bool HConvert(IntPtr geo, ref double value, bool to_meters);
        /// <summary>
        /// Fills name with up to sz characters of the requested text in the given language; sz must
        /// not exceed the StringBuilder capacity.
        /// </summary>
        [DllImport("geo32.dll", EntryPoint = "GetLocalName")]
        public static extern bool GetLocalName(IntPtr geo, geonam id,
            [MarshalAs(UnmanagedType.LPStr)] string lang, StringBuilder name, uint sz);

	}
}
